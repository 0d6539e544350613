using UnityEngine;

/// <summary>
/// Disables its own GameObject after timeActive seconds and restarts the countdown each time it is
/// re-enabled.
/// </summary>
public class AutoDisableObject : MonoBehaviour {
	public float timeActive = 0.1f;
	float timeActiveCounter;
	
	void Start(){
		timeActiveCounter = timeActive;
	}
	
	void Update(){
		timeActiveCounter -= Time.deltaTime;
		// A timeActive of zero or less disables the object on its first Update.
		if (timeActiveCounter <= 0) {
			gameObject.SetActive(false);
		}
	}
	
	//If the object is set back to active, set the timeActiveCounterr back to its original value.
	void OnEnable(){
		timeActiveCounter = timeActive;
	}

}
