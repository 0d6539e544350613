/*
 * Records the screen width, height and their ratio on every frame, in the editor too; 1920 by 1080
 * gives about 1.778.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PanelAutoResize : MonoBehaviour {

	public float width;
    public float height;
    public float scalePr;
    public float scale1;

    void Start()
    {
        
    }
	

	// Update is called once per frame
	void Update()
    {
        width = Screen.width;
        height = Screen.height;
        scalePr = width / height;
	}
}
