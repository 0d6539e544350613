/*
 * Pans this object with a mouse or touch drag. On each fixed step while the button is held, it
 * moves 0.5 units in the direction the pointer moved since the last step, however far the pointer
 * went. The first held step only records the pointer position.
 */
using UnityEngine;

public class MoveCamera : MonoBehaviour {

	private	float Velosity = 0.5f;
	
	private const float x_left =  15.61681f;
	private const float y_up  =  39.65347f;
	private const float x_right = 48.35313f;
	private const float y_down =  8.02067f;


	public Vector3 positionCamera;

	public Vector3 mousePos;
	
	private Transform myTransform;
	
	public int Counter;
	public int FrameCount;
	public bool firstTap;

	void Awake()
	{
		myTransform = transform;
	}

	// Use this for initialization
	void Start () {
		Counter = 0;
		FrameCount = 0;
		firstTap = true;
	}
	
	void FixedUpdate () {
		// Counts fixed steps and adds one to FrameCount every 60 steps.
		Counter++;
		if (Counter == 60)
		{
			Counter = 0;
			FrameCount++;
		}

		if (Input.GetMouseButton(0))
		{
			Vector3 newMousePos = Input.mousePosition;
			if (firstTap == false) {

				Vector3 vectorVelosity = newMousePos - mousePos;

				float div = Vector3.Distance( newMousePos, mousePos);

				float moveX = 0;
				float moveY = 0;

				// Dividing by the distance keeps only the direction: a delta of (30, 40) has
				// distance 50 and gives a move of (0.3, 0.4). A pointer that has not moved gives
				// no move, which also avoids dividing by zero.
				if (div != 0) {
					moveX = vectorVelosity.x * Velosity / div;
					moveY = vectorVelosity.y * Velosity / div;
				} else {
					moveX = moveY = 0;
				}
				// z is kept, so only x and y follow the drag.
				myTransform.position = new Vector3(transform.position.x + moveX, transform.position.y + moveY, transform.position.z);
			} else {
				firstTap = false;
			}

			mousePos = newMousePos;

		} 

		if (Input.GetMouseButtonDown(0))
		{
			firstTap = false;
		}
			
		// Releasing the button sets firstTap again, so the next press starts from a fresh position
		// and does not jump.
		if (!Input.GetMouseButton(0))
		{
			firstTap = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

}
