/*
 * Shows a health bar whose sprite is 10 units wide at full progress and shrinks with it, coloured
 * green, orange or red by band. Update hides the bar once Time.time passes time while progress is
 * 0.6 or more, and keeps the sprite unrotated every frame.
 */
using UnityEngine;

public class ProgressBarHealth : MonoBehaviour {

	public tk2dSprite sprite;
	public float progress;
    public float time;
	
	void Start () {
		progress = 1;
		if (sprite != null) {
			sprite.transform.localPosition = new Vector3(-0.05f, 0, -4);
			sprite.transform.rotation = Quaternion.identity;
		}
	}

	public void ShowProgress() {
		if (this.gameObject.activeSelf == true) {
			if (sprite != null) {
				// Progress 0.45 gives width 4.5 and the orange colour; values above 1 widen the
				// bar but change no colour.
				sprite.scale = new Vector3(10.0f * progress, 10.0f, 10.0f);
				if ((progress <= 1) && (progress >= 0.6f))
				{
					sprite.color = new Color(0, 1, 0, 0.6f);
				}
				if ((progress < 0.6f) && (progress >= 0.3f))
				{
					sprite.color = new Color(1, 0.7f, 0, 0.6f);
				}
				if (progress < 0.3f)
				{
					sprite.color = new Color(1, 0, 0, 0.6f);
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {
        if (this.gameObject.activeSelf == true)
        {
            if ((progress <= 1) && (progress >= 0.6f) &&
                (Time.time > time))
            {
                this.gameObject.SetActive(false);
            }

            if (sprite != null) {
                sprite.transform.rotation = Quaternion.identity;
            }
        }
	}
}
