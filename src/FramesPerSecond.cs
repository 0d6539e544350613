using UnityEngine;

public class FramesPerSecond : MonoBehaviour
{
	private float accum = 0f; // FPS accumulated over the interval
	private float frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private tk2dTextMesh textMesh;
 
	private float updateInterval = 0.5F;
 
	void Start()
	{
		textMesh = GetComponent<tk2dTextMesh>();
		
		timeleft = updateInterval;  
	}
 
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Sums instantaneous FPS per frame, scaled by timeScale so a paused or sped game changes
		// the reading; a frame with zero deltaTime counts as 0.
		accum += Time.deltaTime > 0 ? Time.timeScale/Time.deltaTime : 0;
		++frames;
 
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			textMesh.text =  "" + (accum / frames).ToString("f2");
			
			textMesh.Commit();
			
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
