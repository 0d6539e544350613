using UnityEngine;

/// <summary>
/// The blast of a rocket or shell (child of a weapon prefab, isWeapon) or the death sound of a unit
/// (child of the unit prefab). A unit's one leaves the dying unit and goes when its clip ends.
/// </summary>
public class SoundExplosion : MonoBehaviour {
	private const int TOWER_ROCKET_LAUNCHER  = 102;
	private const int TOWER_HOWITZER         = 106;
	private const int UNIT_TYPE_2            = 2;

	public bool isWeapon;
	public AudioClip[] soundRocket;
	public AudioClip[] soundHowitzer;
	public AudioClip[] soundUnit;

	gameEngine gEngine;
	bool isPlayExplosionUnit                 = false;

	/// <summary>
	/// isWeapon: towerType is the tower (Weapon has checked the sound and counts the weapon slot).
	/// Otherwise towerType is the dying unit's type, and the unit slots are counted here.
	/// </summary>
	public void playSoundExplosion(int towerType) {
		AudioSource sndFX = GetComponent<AudioSource>();
		if(isWeapon) {
			if(towerType == TOWER_ROCKET_LAUNCHER) {
				sndFX.clip = soundRocket[Random.Range(0 , soundRocket.Length)];
			} else if(towerType == TOWER_HOWITZER) {
				sndFX.clip = soundHowitzer[Random.Range(0 , soundHowitzer.Length)];
			} else {
				return;
			}
			sndFX.Play();
			return;
		}

		gEngine = GameObject.FindGameObjectWithTag("Engine").GetComponent<gameEngine>();
		if(isPlayExplosionUnit || gEngine.counterSoundExplosionUnit >= gEngine.maxCounterSoundExplosionUnit) {
			return;
		}
		gEngine.counterSoundExplosionUnit++;
		isPlayExplosionUnit = true;
		if(towerType <= UNIT_TYPE_2) {
			AudioClip[] blood = { gEngine.SOUND_BLOOD_01 , gEngine.SOUND_BLOOD_02 , gEngine.SOUND_BLOOD_03 , gEngine.SOUND_BLOOD_04 ,
				gEngine.SOUND_BLOOD_05 , gEngine.SOUND_BLOOD_06 , gEngine.SOUND_BLOOD_07 };
			sndFX.clip = blood[Random.Range(0 , blood.Length)];
		} else {
			sndFX.clip = soundUnit[Random.Range(0 , soundUnit.Length)];
		}
		sndFX.Play();
		// The unit goes at once: the sound stays on the engine until its clip ends.
		transform.parent = gEngine.transform;
		Destroy(gameObject , sndFX.clip.length);
	}

	void OnDestroy() {
		if(isPlayExplosionUnit) gEngine.counterSoundExplosionUnit--;
	}
}
