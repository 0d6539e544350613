/*
 * Draws an IMGUI health bar above the top-left corner of an enemy sprite. Setting isShow starts a
 * 90-frame counter in Update. OnGUI shows the bar while that counter runs, and always shows it
 * once health drops to 60% or below.
 */
using UnityEngine;

public class HealthProgressBar : MonoBehaviour {
    public int pixelOffset = 4;
    public int barHeight =  5;
    public int barWidth =   50;
    public int barSpacing =  4;
    public int borderSize =  1;
    public Color borderColor =  Color.white;
	
	public bool isShow;
	
    public Color[] colors;
    public Texture2D baseTexture;
	
	public UnitEnemy unitEnemy;
	
	private int counterTimerStart;
	private int counterTimerEnd;
	
	void Start(){
		unitEnemy = GetComponent<UnitEnemy>();
		
		counterTimerStart = 0;
		counterTimerEnd = 0;
	}
	
	void Update(){
		// isShow is a one-shot trigger. It clears itself and restarts the countdown, so setting it
		// again keeps the bar visible for another 90 frames.
		if(isShow){
			isShow = false;
			counterTimerStart = 0;
			counterTimerEnd = 90;
		}
		
		if(counterTimerStart != counterTimerEnd){
			counterTimerStart++;
		}
		
	}
	
	void OnGUI()
	{
		int colorId = 0;
		// Above 60% uses colors[0], above 30% up to 60% uses colors[1], and 30% or below uses
		// colors[2]. Example: 45 of 100 gives 45%, so colors[1] is used with a fill of 50*0.45 =
		// 22.5 pixels.
		float healthCurPercent = (unitEnemy.HealthCurrent  / unitEnemy.HealthFull) * 100;
		if (healthCurPercent <= 100 && healthCurPercent > 60)
		{
			colorId = 0;
		}
		else if (healthCurPercent <= 60 && healthCurPercent > 30)
		{
			colorId = 1;
		}
		else if (healthCurPercent <= 30)
		{
			colorId = 2;
		}
		
		// At the start both counters are 0, so an undamaged unit shows no bar until isShow is set.
		if(counterTimerStart == counterTimerEnd && colorId == 0)
			return;
		
		// Get the corner of the renderer's Bounding Box and change it into screen space.
			Vector3 vertexPosition = unitEnemy.sprite.GetComponent<Renderer>().bounds.extents;
				    Vector3 point = Camera.main.WorldToScreenPoint(new Vector3(unitEnemy.transform.position.x, unitEnemy.transform.position.y, 0) + new Vector3(-vertexPosition.x, vertexPosition.y, 0));
				    
				    // Create your health rectangles
				    var r1 = new Rect(point.x - pixelOffset, Screen.height - point.y - pixelOffset, barWidth, barHeight);
				    GUI.color = borderColor;
				    // The border rectangle extends borderSize past the bar on every side. It is
				    // drawn first in borderColor, then the full bar and the colored fill are drawn
				    // over it.
				    var r2 = new Rect(r1.x - borderSize, r1.y - borderSize, (r1.width + (borderSize * 2)), (r1.height + (borderSize * 2)));
				    GUI.DrawTexture(r2, baseTexture);
				    GUI.DrawTexture(r1, baseTexture);
				    GUI.color = colors[colorId];
				    r1.width *= (unitEnemy.HealthCurrent  / unitEnemy.HealthFull);
				    GUI.DrawTexture(r1, baseTexture);
				    
				    r1.y += barHeight + barSpacing;
	}
}
