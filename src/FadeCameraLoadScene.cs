/*
 * Fades a full-screen overlay from transparent to opaque and then loads a scene, which covers a
 * scene change. Awake only attaches the overlay and makes it invisible. Nothing fades until
 * startFade is given a level name.
 */
using UnityEngine;
using System.Collections;

public class FadeCameraLoadScene : MonoBehaviour {

	int alphaStart = 0; //0 in, 1 out
	/// <summary>
	/// An empty name means the coroutine destroys the overlay instead of loading a scene.
	/// </summary>
	string levelName = string.Empty;
	
	void Awake () 
	{
		GameObject panelCamera = GameObject.FindGameObjectWithTag("PanelCamera");
		 if(panelCamera == null)
		{
		  panelCamera = GameObject.FindGameObjectWithTag("MainCamera");
		}
		
		transform.parent = panelCamera.transform;
		transform.localPosition = new Vector3(0, 10, 0);
		transform.localEulerAngles = new Vector3(-90, 0, 0);
		transform.localScale = new Vector3(30, 30, 30);  
		
		Material mymaterial = GetComponentInChildren<Renderer>().material; 
		mymaterial.SetColor ("_Color", new Color(1, 1, 1, alphaStart));
		
	}
	
	/// <summary>
	/// Stores the scene name for the coroutine to read once the fade finishes. With alphaStart at 0
	/// this always starts the fade-in.
	/// </summary>
	void startFade(string s){
		
		levelName = s;
		
		if(alphaStart == 0)
			StartCoroutine(Blackout(false));
		
		if(alphaStart == 1)
			StartCoroutine(Blackout(true));
		
	}
	
	IEnumerator Blackout (bool inverse)
	{
		Material tempMaterial = GetComponentInChildren<Renderer>().material;
		Color   tempColor = tempMaterial.GetColor("_Color");
		
		if (!inverse)
		{
			while (tempColor.a < 1)
			{
								
				yield return new WaitForEndOfFrame();
				tempColor.a += 0.05f;
				tempMaterial.SetColor ("_Color", tempColor);
			}
		} 
		else if (inverse)
		{
			while (tempColor.a > 0)
			{
								
				yield return new WaitForEndOfFrame();
				tempColor.a -= 0.05f;
				tempMaterial.SetColor ("_Color", tempColor);
			}
		}
		
		yield return new WaitForEndOfFrame();
		// The scene loads only after the overlay is fully opaque.
		if(levelName.Length != 0)
		{
			Application.LoadLevel(levelName);
		} else
		  	Destroy(gameObject);
		
	}
	
}
