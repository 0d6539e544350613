/*
 * Fades a full-screen overlay from opaque to transparent and then destroys it. Awake attaches the
 * overlay's child renderer in front of the panel camera, or the main camera if no panel camera
 * exists. A coroutine then steps the material alpha once per frame.
 */
using UnityEngine;
using System.Collections;

public class FadeCamera : MonoBehaviour {

	int alphaStart = 1; //0 in, 1 out
	
	void Awake () 
	{
		GameObject panelCamera = GameObject.FindGameObjectWithTag("PanelCamera");
		 if(panelCamera == null)
		{
		  panelCamera = GameObject.FindGameObjectWithTag("MainCamera");
		}
		
		// Needs an object tagged PanelCamera or MainCamera. Without one, panelCamera is null here.
		transform.parent = panelCamera.transform;
		transform.localPosition = new Vector3(0, 10, 0);
		transform.localEulerAngles = new Vector3(-90, 0, 0);
		transform.localScale = new Vector3(30, 30, 30);  
		
		Material mymaterial = GetComponentInChildren<Renderer>().material; 
		mymaterial.SetColor ("_Color", new Color(1, 1, 1, alphaStart));
		
		// With alphaStart at 1, only the fade-out branch runs.
		if(alphaStart == 0)
			StartCoroutine(Blackout(false));
		
		if(alphaStart == 1)
			StartCoroutine(Blackout(true));
					
	}
	
	/// <summary>
	/// Changes alpha by 0.05 per frame, so a full fade takes about 20 frames. The object destroys
	/// itself after one more frame.
	/// </summary>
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
		
		Destroy(gameObject);
		
	}
	
}
