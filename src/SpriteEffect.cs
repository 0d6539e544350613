using UnityEngine;

/// <summary>
/// A sprite on the map: an animation that goes when it ends (isAnimate), or a still image
/// (imageName) that, when duration is not 0, fades out over durationFade seconds once duration has
/// run, and goes.
/// </summary>
public class SpriteEffect : MonoBehaviour {
	public bool isAnimate;
	public string animateName;
	public string imageName;
	public bool isRandomAngle;
	public float durationFade;

	float durationValue;
	float timeStamp;
	tk2dAnimatedSprite sprite;

	/// <summary>
	/// Seconds before the fade, counted from when it is set (from Start when set before it); 0
	/// keeps the sprite.
	/// </summary>
	public float duration {
		get { return durationValue; }
		set { durationValue = value; timeStamp = Time.time; }
	}

	void Start() {
		timeStamp = Time.time;
		sprite    = GetComponent<tk2dAnimatedSprite>();
		if(isAnimate) {
			sprite.Play(animateName);
		} else {
			sprite.spriteId = sprite.GetSpriteIdByName(imageName);
		}
		if(isRandomAngle) {
			transform.eulerAngles = new Vector3(0.0f , 0.0f , Random.Range(0.0f , 360.0f));
		}
	}

	void Update() {
		if(isAnimate && !sprite.isPlaying()) {
			Destroy(gameObject);
			return;
		}
		if(durationValue == 0.0f) {
			return;
		}
		float t = Time.time - timeStamp - durationValue;
		if(t >= durationFade) {
			Destroy(gameObject);
		} else if(t >= 0.0f) {
			Color c = sprite.color;
			c.a = 1.0f - t / durationFade;
			sprite.color = c;
		}
	}
}
