/*
 * Runs a horizontally scrolling level-select screen. Start finds the DataManager object by tag, or
 * creates it from a prefab if none exists. It then collects named scene objects into arrays
 * indexed by level and shows each level's lock state and its per-difficulty health and score. Each
 * frame, Update turns a mouse or touch drag that began on a level icon into horizontal movement of
 * this object. After release it lets the strip coast and snap so the icon nearest the parent
 * becomes dataManager.currentlevel. The button handlers read and write the same DataManager
 * fields, chiefly currentlevel, levelDifficultyValue and levelState, and StartGame uses them to
 * choose whether to leave the scene.
 */
using UnityEngine;

public class LevelScene : MonoBehaviour {

	/// <summary>
	/// Length of every per-level array built in Start; the scene needs one object for each name
	/// numbered 01 through 21 in every group.
	/// </summary>
	const int MAX_COUNT_LEVELS = 21;
	
	public GameObject FadeCameraPrefab;
	/// <summary>
	/// The inspector values of speedTouche and speedMouse are replaced in Start, so changing them
	/// in the editor has no effect.
	/// </summary>
	public float speedTouche = 1.5f;
	public float speedMouse = 1.0f;
	/// <summary>
	/// Amount taken off the coasting speed each frame until it falls to Velosity; at 0.0001,
	/// slowing a 2.0 step to 0.5 takes 15000 frames.
	/// </summary>
	public float Acceleration = 0.0001f;
	public GameObject DataManagerPrefab;
	private DataManager dataManager;
	
	private Transform myTransform;
	
	//------------
	public Vector3 newPos;
	/// <summary>
	/// Index of the icon nearest the parent's position, or -1 while a press is held.
	/// </summary>
	public int iObject = -1;
	public GameObject[] arrIconObject;
	/// <summary>
	/// Receives each icon's offset from the parent every time GetNumberObjectCenterIcon runs.
	/// </summary>
	public Vector3[] truePosList;
	/// <summary>
	/// Serves both as the minimum coasting speed and as the tolerance for snapping onto an icon.
	/// </summary>
	private float Velosity = 0.5f;
	/// <summary>
	/// The strip's x must stay above -minX_VALUE and below 9; the value also caps how far an icon
	/// may be from centre and still be chosen.
	/// </summary>
	private float minX_VALUE = 370f;
	/// <summary>
	/// Set on every held frame and cleared only when the strip snaps exactly onto an icon; while it
	/// is true, the release branch keeps moving the strip.
	/// </summary>
	bool isMoved = false;
	
	//-----------------

	private tk2dSprite buttonSpriteEasy;
	private tk2dSprite buttonSpriteMedium;
	private tk2dSprite buttonSpriteHard;
	
	public AudioClip SOUND_BUTTON;
	
	private tk2dSprite bg;
	
	private tk2dSprite[] levelsIconSprite;
	
	public tk2dButton ContinueButton;
	public tk2dSprite ContinueButtonSprite;

	private GameObject[] levelsAwardEasy;
	private GameObject[] levelsAwardMedium;
	private GameObject[] levelsAwardHard;
		
	private AudioSource[] audioSourceArray;
	
	public GameObject Achievements_Button;
	public GameObject LeaderBoard_Button;
	
	/// <summary>
	/// True once the current press has hit a level icon, so the raycast loop runs only until a hit
	/// and dragging is allowed only after one.
	/// </summary>
	bool isClickIcon = false;
	
	/// <summary>
	/// Local position when the press began; on release, the sign of the total drag picks the
	/// coasting direction.
	/// </summary>
	Vector3 dragStartPosition = new Vector3(0,0,0);
	
	void Awake()
	{
		// Cached here and again in Start; the frame cap and no-sleep setting apply for as long as
		// the app runs, not only to this scene.
		myTransform = transform;
		isMoved = false;	
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	// Use this for initialization
	void Start () {
		myTransform = transform;
		// Starts disabled so Continue stays off until setContinueButton at the end of Start checks
		// for saved state.
		ContinueButton.enabled = false;
		
		speedMouse = 0.8f;
		speedTouche = 0.055f;
		speedTouche = 0.055f;
		
		// Reuses a DataManager already in the scene by tag and instantiates the prefab only when
		// none is found.
		GameObject objDataManager = GameObject.FindGameObjectWithTag("DataManager");
		
		if (objDataManager == null)
		{			   
			objDataManager = Instantiate(DataManagerPrefab,new Vector3(0,0,0),Quaternion.identity) as GameObject;
		}

		if (objDataManager != null)
		{
			dataManager = objDataManager.GetComponent<DataManager>();
		}
		else
		{
			Debug.Log("ERROR: Dont create DataManager Object!");
			Debug.Break();
		}

		// Music is expected on the second AudioSource of the main camera, so the camera needs at
		// least two sources.
		audioSourceArray = Camera.main.GetComponents<AudioSource>();
		if (!dataManager.isMusic)
		{
			audioSourceArray[1].Stop();	
		}
		else
		{
			audioSourceArray[1].Play();	
		}
		
		Velosity = 0.5f;
		
		// Cached so each ButtonClick_ difficulty handler can swap between pressed and normal art.
		GameObject buttonObject = GameObject.Find("Easy_Button");
		buttonSpriteEasy = buttonObject.GetComponent<tk2dSprite>();
		
		buttonObject = GameObject.Find("Medium_Button");
		buttonSpriteMedium = buttonObject.GetComponent<tk2dSprite>();
		
		buttonObject = GameObject.Find("Hard_Button");
		buttonSpriteHard = buttonObject.GetComponent<tk2dSprite>();

		//award for easy---------------
		levelsAwardEasy = new GameObject[MAX_COUNT_LEVELS];
		// Element 0 corresponds to name 01, so array index = level number - 1, as in every group
		// below.
		levelsAwardEasy[0] = GameObject.Find("SpriteAward01_Easy");
		levelsAwardEasy[1] = GameObject.Find("SpriteAward02_Easy");
		levelsAwardEasy[2] = GameObject.Find("SpriteAward03_Easy");
		levelsAwardEasy[3] = GameObject.Find("SpriteAward04_Easy");
		levelsAwardEasy[4] = GameObject.Find("SpriteAward05_Easy");
		levelsAwardEasy[5] = GameObject.Find("SpriteAward06_Easy");
		levelsAwardEasy[6] = GameObject.Find("SpriteAward07_Easy");
		levelsAwardEasy[7] = GameObject.Find("SpriteAward08_Easy");
		levelsAwardEasy[8] = GameObject.Find("SpriteAward09_Easy");
		levelsAwardEasy[9] = GameObject.Find("SpriteAward10_Easy");
		levelsAwardEasy[10] = GameObject.Find("SpriteAward11_Easy");
		levelsAwardEasy[11] = GameObject.Find("SpriteAward12_Easy");
		levelsAwardEasy[12] = GameObject.Find("SpriteAward13_Easy");
		levelsAwardEasy[13] = GameObject.Find("SpriteAward14_Easy");
		levelsAwardEasy[14] = GameObject.Find("SpriteAward15_Easy");
		levelsAwardEasy[15] = GameObject.Find("SpriteAward16_Easy");
		levelsAwardEasy[16] = GameObject.Find("SpriteAward17_Easy");
		levelsAwardEasy[17] = GameObject.Find("SpriteAward18_Easy");
		levelsAwardEasy[18] = GameObject.Find("SpriteAward19_Easy");
		levelsAwardEasy[19] = GameObject.Find("SpriteAward20_Easy");
		levelsAwardEasy[20] = GameObject.Find("SpriteAward21_Easy");

		//award for medium---------------
		levelsAwardMedium = new GameObject[MAX_COUNT_LEVELS];
		levelsAwardMedium[0] = GameObject.Find("SpriteAward01_Medium");
		levelsAwardMedium[1] = GameObject.Find("SpriteAward02_Medium");
		levelsAwardMedium[2] = GameObject.Find("SpriteAward03_Medium");
		levelsAwardMedium[3] = GameObject.Find("SpriteAward04_Medium");
		levelsAwardMedium[4] = GameObject.Find("SpriteAward05_Medium");
		levelsAwardMedium[5] = GameObject.Find("SpriteAward06_Medium");
		levelsAwardMedium[6] = GameObject.Find("SpriteAward07_Medium");
		levelsAwardMedium[7] = GameObject.Find("SpriteAward08_Medium");
		levelsAwardMedium[8] = GameObject.Find("SpriteAward09_Medium");
		levelsAwardMedium[9] = GameObject.Find("SpriteAward10_Medium");
		levelsAwardMedium[10] = GameObject.Find("SpriteAward11_Medium");
		levelsAwardMedium[11] = GameObject.Find("SpriteAward12_Medium");
		levelsAwardMedium[12] = GameObject.Find("SpriteAward13_Medium");
		levelsAwardMedium[13] = GameObject.Find("SpriteAward14_Medium");
		levelsAwardMedium[14] = GameObject.Find("SpriteAward15_Medium");
		levelsAwardMedium[15] = GameObject.Find("SpriteAward16_Medium");
		levelsAwardMedium[16] = GameObject.Find("SpriteAward17_Medium");
		levelsAwardMedium[17] = GameObject.Find("SpriteAward18_Medium");
		levelsAwardMedium[18] = GameObject.Find("SpriteAward19_Medium");
		levelsAwardMedium[19] = GameObject.Find("SpriteAward20_Medium");
		levelsAwardMedium[20] = GameObject.Find("SpriteAward21_Medium");
		
		//award for hard---------------
		levelsAwardHard = new GameObject[MAX_COUNT_LEVELS];
		levelsAwardHard[0] = GameObject.Find("SpriteAward01_Hard");
		levelsAwardHard[1] = GameObject.Find("SpriteAward02_Hard");
		levelsAwardHard[2] = GameObject.Find("SpriteAward03_Hard");
		levelsAwardHard[3] = GameObject.Find("SpriteAward04_Hard");
		levelsAwardHard[4] = GameObject.Find("SpriteAward05_Hard");
		levelsAwardHard[5] = GameObject.Find("SpriteAward06_Hard");
		levelsAwardHard[6] = GameObject.Find("SpriteAward07_Hard");
		levelsAwardHard[7] = GameObject.Find("SpriteAward08_Hard");
		levelsAwardHard[8] = GameObject.Find("SpriteAward09_Hard");
		levelsAwardHard[9] = GameObject.Find("SpriteAward10_Hard");
		levelsAwardHard[10] = GameObject.Find("SpriteAward11_Hard");
		levelsAwardHard[11] = GameObject.Find("SpriteAward12_Hard");
		levelsAwardHard[12] = GameObject.Find("SpriteAward13_Hard");
		levelsAwardHard[13] = GameObject.Find("SpriteAward14_Hard");
		levelsAwardHard[14] = GameObject.Find("SpriteAward15_Hard");
		levelsAwardHard[15] = GameObject.Find("SpriteAward16_Hard");
		levelsAwardHard[16] = GameObject.Find("SpriteAward17_Hard");
		levelsAwardHard[17] = GameObject.Find("SpriteAward18_Hard");
		levelsAwardHard[18] = GameObject.Find("SpriteAward19_Hard");
		levelsAwardHard[19] = GameObject.Find("SpriteAward20_Hard");
		levelsAwardHard[20] = GameObject.Find("SpriteAward21_Hard");

		//level icons---------------
		arrIconObject = new GameObject[MAX_COUNT_LEVELS];
		// The BoxColliders of these icons are hit-tested in Update, and their world positions
		// choose the centred level.
		arrIconObject[0] = GameObject.Find("Level01_Button");
		arrIconObject[1] = GameObject.Find("Level02_Button");
		arrIconObject[2] = GameObject.Find("Level03_Button");
		arrIconObject[3] = GameObject.Find("Level04_Button");
		arrIconObject[4] = GameObject.Find("Level05_Button");
		arrIconObject[5] = GameObject.Find("Level06_Button");
		arrIconObject[6] = GameObject.Find("Level07_Button");
		arrIconObject[7] = GameObject.Find("Level08_Button");
		arrIconObject[8] = GameObject.Find("Level09_Button");
		arrIconObject[9] = GameObject.Find("Level10_Button");
		arrIconObject[10] = GameObject.Find("Level11_Button");
		arrIconObject[11] = GameObject.Find("Level12_Button");
		arrIconObject[12] = GameObject.Find("Level13_Button");
		arrIconObject[13] = GameObject.Find("Level14_Button");
		arrIconObject[14] = GameObject.Find("Level15_Button");
		arrIconObject[15] = GameObject.Find("Level16_Button");
		arrIconObject[16] = GameObject.Find("Level17_Button");
		arrIconObject[17] = GameObject.Find("Level18_Button");
		arrIconObject[18] = GameObject.Find("Level19_Button");
		arrIconObject[19] = GameObject.Find("Level20_Button");
		arrIconObject[20] = GameObject.Find("Level21_Button");

		//level icons sprites---------------
		levelsIconSprite = new tk2dSprite[MAX_COUNT_LEVELS];
		levelsIconSprite[0] = GameObject.Find("SpriteIcon01").GetComponent<tk2dSprite>();
		levelsIconSprite[1] = GameObject.Find("SpriteIcon02").GetComponent<tk2dSprite>();
		levelsIconSprite[2] = GameObject.Find("SpriteIcon03").GetComponent<tk2dSprite>();
		levelsIconSprite[3] = GameObject.Find("SpriteIcon04").GetComponent<tk2dSprite>();
		levelsIconSprite[4] = GameObject.Find("SpriteIcon05").GetComponent<tk2dSprite>();
		levelsIconSprite[5] = GameObject.Find("SpriteIcon06").GetComponent<tk2dSprite>();
		levelsIconSprite[6] = GameObject.Find("SpriteIcon07").GetComponent<tk2dSprite>();
		levelsIconSprite[7] = GameObject.Find("SpriteIcon08").GetComponent<tk2dSprite>();
		levelsIconSprite[8] = GameObject.Find("SpriteIcon09").GetComponent<tk2dSprite>();
		levelsIconSprite[9] = GameObject.Find("SpriteIcon10").GetComponent<tk2dSprite>();
		levelsIconSprite[10] = GameObject.Find("SpriteIcon11").GetComponent<tk2dSprite>();
		levelsIconSprite[11] = GameObject.Find("SpriteIcon12").GetComponent<tk2dSprite>();
		levelsIconSprite[12] = GameObject.Find("SpriteIcon13").GetComponent<tk2dSprite>();
		levelsIconSprite[13] = GameObject.Find("SpriteIcon14").GetComponent<tk2dSprite>();
		levelsIconSprite[14] = GameObject.Find("SpriteIcon15").GetComponent<tk2dSprite>();
		levelsIconSprite[15] = GameObject.Find("SpriteIcon16").GetComponent<tk2dSprite>();
		levelsIconSprite[16] = GameObject.Find("SpriteIcon17").GetComponent<tk2dSprite>();
		levelsIconSprite[17] = GameObject.Find("SpriteIcon18").GetComponent<tk2dSprite>();
		levelsIconSprite[18] = GameObject.Find("SpriteIcon19").GetComponent<tk2dSprite>();
		levelsIconSprite[19] = GameObject.Find("SpriteIcon20").GetComponent<tk2dSprite>();
		levelsIconSprite[20] = GameObject.Find("SpriteIcon21").GetComponent<tk2dSprite>();


		// Achievement and leaderboard buttons are shown only when the flag is set and a connection
		// is reported.
		if (dataManager.isGPS && dataManager.isConnected())
		{
			Achievements_Button.SetActive(true);
			LeaderBoard_Button.SetActive(true);
		}
		else
		{
			Achievements_Button.SetActive(false);
			LeaderBoard_Button.SetActive(false);
		}
		
		//set first level if it was passed is true
		dataManager.levelState[0] = 1;
		
		// levelState 0 means locked: the icon shows lock art and all three award objects move to
		// local (0,0,1). Otherwise the icon gets border art, and each difficulty with a nonzero
		// score shows its health and score, while a zero score hides that award the same way.
		for (int i = 0; i < levelsIconSprite.Length; i++)
		{
			if (dataManager.levelState[i] == 0)
			{
				levelsIconSprite[i].spriteId = levelsIconSprite[i].GetSpriteIdByName("lock_icon");
				
				levelsAwardEasy[i].transform.localPosition = new Vector3(0,0,1);
				levelsAwardMedium[i].transform.localPosition = new Vector3(0,0,1);
				levelsAwardHard[i].transform.localPosition = new Vector3(0,0,1);
			}
			else
			{
				levelsIconSprite[i].spriteId = levelsIconSprite[i].GetSpriteIdByName("map_border");
				// The two child text meshes are taken in GetComponentsInChildren order: the first
				// receives health and the second score, each capped at 10 characters and committed
				// to rebuild the mesh.
				if (dataManager.levelScoreEasy[i] != 0)
				{
					tk2dTextMesh[] scoreArray = levelsAwardEasy[i].GetComponentsInChildren<tk2dTextMesh>();
					if (scoreArray != null)
					{
						// Any other count of text meshes leaves the award visible with the text it
						// already has.
						if (scoreArray.Length == 2)
						{
							scoreArray[0].maxChars = 10;
							scoreArray[1].maxChars = 10;
							scoreArray[0].text = dataManager.levelHealthEasy[i].ToString();
							scoreArray[1].text = dataManager.levelScoreEasy[i].ToString();
							scoreArray[0].Commit();
							scoreArray[1].Commit();
						}
					}
				}
				else
				{
					levelsAwardEasy[i].transform.localPosition = new Vector3(0,0,1);
				}


				if (dataManager.levelScoreMedium[i] != 0)
				{
					tk2dTextMesh[] scoreArray = levelsAwardMedium[i].GetComponentsInChildren<tk2dTextMesh>();
					if (scoreArray != null)
					{
						if (scoreArray.Length == 2)
						{
							scoreArray[0].maxChars = 10;
							scoreArray[1].maxChars = 10;
							scoreArray[0].text = dataManager.levelHealthMedium[i].ToString();
							scoreArray[1].text = dataManager.levelScoreMedium[i].ToString();
							scoreArray[0].Commit();
							scoreArray[1].Commit();
						}
					}
				}
				else
				{
					levelsAwardMedium[i].transform.localPosition = new Vector3(0,0,1);
				}


				if (dataManager.levelScoreHard[i] != 0)
				{
					tk2dTextMesh[] scoreArray = levelsAwardHard[i].GetComponentsInChildren<tk2dTextMesh>();
					if (scoreArray != null)
					{
						if (scoreArray.Length == 2)
						{
							scoreArray[0].maxChars = 10;
							scoreArray[1].maxChars = 10;
							scoreArray[0].text = dataManager.levelHealthHard[i].ToString();
							scoreArray[1].text = dataManager.levelScoreHard[i].ToString();
							scoreArray[0].Commit();
							scoreArray[1].Commit();
						}
					}
				}
				else
				{
					levelsAwardHard[i].transform.localPosition = new Vector3(0,0,1);
				}

			}
		}

		// Must exist before the first release, because GetNumberObjectCenterIcon writes into it.
		truePosList = new Vector3[MAX_COUNT_LEVELS];
		
		
		bg = GameObject.Find("BG").GetComponent<tk2dSprite>();

		float cameraHeight = Camera.main.orthographicSize;

		// find the width of the orthographic camera
		float cameraWidth = cameraHeight * Camera.main.aspect;
		
		// Scales the background to the orthographic view: with orthographicSize 5 and aspect 1.6,
		// width is 8 and the scale becomes (5.33, 5, 5).
		bg.scale = new Vector3(cameraWidth/(1.5f),cameraHeight,Camera.main.orthographicSize);
		
		bg.gameObject.isStatic = true;
		
		// Reapplies the stored difficulty through the click handlers, which highlight the button
		// and refresh Continue; a value matching none of the three highlights nothing.
		if(dataManager.levelDifficultyValue == dataManager.DifficultyEasy)
		{
			ButtonClick_Easy();
		}
		if(dataManager.levelDifficultyValue == dataManager.DifficultyHard)
		{
			ButtonClick_Hard();
		}
		if(dataManager.levelDifficultyValue == dataManager.DifficultyMedium)
		{
			ButtonClick_Medium();
		}
	
		dragStartPosition = new Vector3(0,0,0);
		// Centres the current level's icon by placing the strip at -(currentlevel - 1) * 18; level
		// 3 gives x = -36, the same target the snap in Update uses.
		myTransform.localPosition = new Vector3(-((dataManager.currentlevel - 1)*18), 0, myTransform.localPosition.z);

		setContinueButton(dataManager.checkSaveStateData());
	}

	
	/// <summary>
	/// Does nothing if either reference is unassigned. Disabling leaves the object active with
	/// greyed art, while enabling also reactivates the object.
	/// </summary>
	private void setContinueButton(bool hasSaveState)
	{
		if (ContinueButton != null && ContinueButtonSprite != null)
		{
			if (!hasSaveState)
			{
				ContinueButton.enabled = false;
				ContinueButtonSprite.spriteId = ContinueButtonSprite.GetSpriteIdByName("continue_but_disable");
			}
			else
			{
				ContinueButton.enabled = true;
				ContinueButton.gameObject.SetActive(true);
				ContinueButtonSprite.spriteId = ContinueButtonSprite.GetSpriteIdByName("continue_but");
			}
		}	 
	}
	
	// Update is called once per frame
	void Update () {

		// Escape leaves for the menu scene through the same fade as ButtonClick_ExitGame.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			
			this.ButtonClick_ExitGame();
		}
		
		// With exactly four touches and at least one beginning this frame, a non-demo build
		// unlocks the current level in memory only and switches its icon to border art;
		// StartGame's SaveUserData message is the only save in this class.
		bool isFourFingerTap = false;
		if (Input.touchCount == 4)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				isFourFingerTap = true; 
			}
			if(Input.GetTouch(1).phase == TouchPhase.Began)
			{
				isFourFingerTap = true; 	
			}
			if(Input.GetTouch(2).phase == TouchPhase.Began)
			{
				isFourFingerTap = true; 	
			}
			if(Input.GetTouch(3).phase == TouchPhase.Began)
			{
				isFourFingerTap = true; 	
			}
			if (isFourFingerTap && !dataManager.IS_DEMO_APP && dataManager.levelState[dataManager.currentlevel - 1] == 0)
			{
				dataManager.levelState[dataManager.currentlevel - 1] = 1;
				levelsIconSprite[dataManager.currentlevel - 1].spriteId = levelsIconSprite[dataManager.currentlevel - 1].GetSpriteIdByName("map_border");
			}
		}
		
		// Unity reports the first touch as mouse button 0 by default, so this branch covers held
		// touches as well as the mouse.
		if (Input.GetMouseButton(0) == true)
		{
			// newPos is cleared every held frame, so a frame with no movement leaves a zero step;
			// this lets the release branch detect that the strip has stopped.
			newPos = new Vector3(0,0,0);
			isMoved = true;
			iObject = -1;

			// Scales drag speed down on wide screens: 1600 px gives 0.5, while 640 px gives 1.25,
			// which is capped to 1. The NaN and infinity guard covers a zero screen width.
			float referenceWidth = 800;
			float dragScale = referenceWidth / Screen.width;
			if (float.IsNaN(dragScale) || float.IsInfinity(dragScale) == true)
			{
				dragScale = 1;
			}
			
			if (dragScale > 1) dragScale = 1;
			
			if (isClickIcon == false)//вычисляем Iконку на которой сделан клик
			{
						// Casts a ray from the pointer at each icon's collider and stops at the
						// first hit; dragStartPosition is reset on every frame that has no hit
						// yet.
						for (int i = 0; i < arrIconObject.Length; i++)
						{
							BoxCollider box = arrIconObject[i].GetComponent<BoxCollider>();
							Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
							RaycastHit hit;
							isClickIcon = box.Raycast(ray,out hit,1e8f);
							if (isClickIcon ) break;
						}
				
				dragStartPosition = myTransform.localPosition;
			}
			
			// A press that has not hit an icon does not move the strip, but isMoved is already
			// set, so releasing it still runs the coast and snap.
			if (isClickIcon == false ) return;
			
			// A single touch moves only in its Moved phase, using the frame-corrected delta; with
			// no touches the mouse axes are used, and two or three touches leave the step at zero.
			if (Input.touchCount == 1)
			{	
				if (Input.touchCount > 0)
				{
					if (Input.GetTouch(0).phase == TouchPhase.Moved)
					{
						Vector2 TouchDelta = FixTouchDelta(Input.GetTouch(0));
						newPos = new Vector3(TouchDelta.x, TouchDelta.y, 0)*speedTouche * dragScale;
					}
				}								
			}
			else if (Input.touchCount == 0)
			{
				newPos = new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y") , 0) * speedMouse * dragScale;	
			}
			
			//if new value > minmax
			if (myTransform.localPosition.x + newPos.x <= -minX_VALUE || myTransform.localPosition.x + newPos.x >= 9)
			{
				newPos.x = 0;	
			}
			
			// Translate defaults to Space.Self, so the step runs along this object's own x axis.
			myTransform.Translate(newPos.x,0,0);
		}
		else
		{
			// The press has ended, so the next press has to hit-test the icons again.
			isClickIcon = false;
			// On release, or once the step is zero, a slow step is raised to Velosity in the
			// direction of the total drag. A drag from -36 to -40 gives delt -4 and a step of
			// -0.5, while a delt of 0 gives +0.5.
			if (Input.GetMouseButtonUp(0) || newPos.x == 0)
			{
				float delt = (myTransform.localPosition.x - dragStartPosition.x);
				
				if (Mathf.Abs(newPos.x) < Velosity)
				{
					if (delt < 0) 
					{
						newPos.x = -Velosity;
					}
					else 
					{
						newPos.x = Velosity;		
					}				
				}
			}
			if (isMoved)
			{
				// The icon nearest centre is rechecked every coasting frame and stored as a
				// 1-based level; with no icon within minX_VALUE of the parent the index is -1, so
				// currentlevel becomes 0.
				iObject = GetNumberObjectCenterIcon();
				dataManager.currentlevel = iObject+1;


				//if new value > minmax
				if (myTransform.localPosition.x + newPos.x <= -minX_VALUE)
				{
					newPos.x = Velosity;	
				}
				
				if (myTransform.localPosition.x + newPos.x >= 9)
				{
					newPos.x = Velosity;	
				}
				
				// A step faster than Velosity shrinks toward zero by Acceleration each frame while
				// still moving the strip, which keeps a fast flick going.
				if (Mathf.Abs(newPos.x) > Velosity)
				{
					if (newPos.x < 0)
					{
						newPos.x += Acceleration;
					}
					else
					{
						newPos.x -= Acceleration;
					}
					myTransform.Translate(newPos.x,0, 0);
				}
				else
				{
					// Snap target is x = -iObject * 18. With iObject 2 and Velosity 0.5, any |x|
					// between 35.5 and 36.5 snaps to -36, ends the motion and refreshes Continue.
					// The absolute value assumes x is at or below zero.
					float trueX = iObject * 18;
					float curX = Mathf.Abs(myTransform.localPosition.x);
					
					if(curX > trueX - Velosity && curX < trueX + Velosity)
					{
						myTransform.localPosition = new Vector3(-trueX,0, myTransform.localPosition.z);
						isMoved = false;
						setContinueButton(dataManager.checkSaveStateData());
					}
					else if (myTransform.localPosition.x + newPos.x <= -minX_VALUE)
					{
						myTransform.Translate(-newPos.x,0, 0);
					}
					else if (myTransform.localPosition.x + newPos.x > 0)
					{
						newPos.x = Mathf.Abs(newPos.x);
						myTransform.Translate(-newPos.x,0, 0);
					}
					else
					{
						myTransform.Translate(newPos.x,0, 0);
					}
				}
			}
		}
	}

	// Обрабатываем жесты ----------------------------------------------------------
	public static Vector2 FixTouchDelta (Touch aT) {
		// Scales the touch delta by frame time over touch time, so movement per rendered frame is
		// steady: a 0.0167 s frame with a 0.0333 s touch gives half the delta. A zero touch time
		// makes fix NaN or infinite, and it falls back to 1.
		float fix = Time.deltaTime / aT.deltaTime;
		if(float.IsNaN(fix) || float.IsInfinity(fix)) fix = 1;
		return aT.deltaPosition * fix;
	}

	/// <summary>
	/// Picks the icon whose x offset from this object's parent is smallest and strictly under
	/// minX_VALUE; ties keep the lower index, and -1 means none qualified. It needs a parent
	/// transform, and it records every offset into truePosList.
	/// </summary>
	private int GetNumberObjectCenterIcon()
	{
		float MinDelta = minX_VALUE;
		int index = -1;
		for(int i =0; i < arrIconObject.Length; i++)
		{
			Vector3 curPos = arrIconObject[i].transform.position - transform.parent.position;
			truePosList[i] = curPos;
			
			if (Mathf.Abs(MinDelta) > Mathf.Abs(curPos.x))
			{
				index = i;
				MinDelta = curPos.x;
			}			
		}
		return index;
	}
	
	private void ButtonClick_ExitGame()
	{
		// show the exit from scene
		GameObject tmp_fadeOutCamera = Instantiate(FadeCameraPrefab) as GameObject;
		// The fade prefab needs a startFade receiver, since SendMessage requires one by default;
		// the string is the name of the scene to fade to.
		tmp_fadeOutCamera.SendMessage("startFade", "MenuScene");

	}
	
	/// <summary>
	/// Deletes saved state and clears the flag before starting, so the level begins fresh.
	/// </summary>
	private void ButtonClick_PlayGame()
	{
		dataManager.deleteSaveStateData();
		dataManager.isSaveStateEnable = false;
		StartGame();
	}
	
	private void ButtonClick_ContinueGame()
	{
		// Keeps saved state and sets the flag before starting, for the next scene to read.
		dataManager.isSaveStateEnable = true;
		StartGame();		
	}
	
	private void StartGame()
	{
		// A demo build opens the store link for levels above 3 instead of starting. In both builds
		// a locked level does nothing, and an unlocked one saves user data, stops the music when
		// the camera has exactly two sources, and fades to LoadScene.
		if (dataManager.IS_DEMO_APP)
		{
			if (dataManager.currentlevel > 3)
			{
				Application.OpenURL(dataManager.Get_URL_STORE());
			}
			else 
			{
				if (dataManager.levelState[dataManager.currentlevel - 1] != 0)
				{
					dataManager.SendMessage("SaveUserData");   
					
					AudioSource[] audioSourceArray = GameObject.FindGameObjectWithTag("MainCamera").GetComponents<AudioSource>();
					if (audioSourceArray != null)
					if (audioSourceArray.Length == 2)
					{
						audioSourceArray[1].Stop();	
					}
					
					GameObject tmp_fadeOutCamera = Instantiate(FadeCameraPrefab) as GameObject;
					tmp_fadeOutCamera.SendMessage("startFade", "LoadScene");
				}
			}
		}
		else
		{
			if (dataManager.levelState[dataManager.currentlevel - 1] != 0)
			{
				dataManager.SendMessage("SaveUserData");   
				
				AudioSource[] audioSourceArray = GameObject.FindGameObjectWithTag("MainCamera").GetComponents<AudioSource>();
				if (audioSourceArray != null)
				if (audioSourceArray.Length == 2)
				{
					audioSourceArray[1].Stop();	
				}
				GameObject tmp_fadeOutCamera = Instantiate(FadeCameraPrefab) as GameObject;
				tmp_fadeOutCamera.SendMessage("startFade", "LoadScene");
			}
		}		
	}


	
	private void ButtonClick_Easy()
	{
		// Stores the difficulty, shows only this button as pressed, and rechecks Continue after
		// the change; the Medium and Hard handlers below follow the same steps.
		dataManager.levelDifficultyValue = dataManager.DifficultyEasy;
	
		buttonSpriteEasy.spriteId = buttonSpriteEasy.GetSpriteIdByName("easy_but_press");
		buttonSpriteMedium.spriteId = buttonSpriteMedium.GetSpriteIdByName("medium_but");
		buttonSpriteHard.spriteId = buttonSpriteHard.GetSpriteIdByName("hard_but");

		setContinueButton(dataManager.checkSaveStateData());			
	}
	
	private void ButtonClick_Medium()
	{
		dataManager.levelDifficultyValue = dataManager.DifficultyMedium;

		buttonSpriteEasy.spriteId = buttonSpriteEasy.GetSpriteIdByName("easy_but");
		buttonSpriteMedium.spriteId = buttonSpriteMedium.GetSpriteIdByName("medium_but_press");
		buttonSpriteHard.spriteId = buttonSpriteHard.GetSpriteIdByName("hard_but");	

		setContinueButton(dataManager.checkSaveStateData());
	}
	
	private void ButtonClick_Hard()
	{
		dataManager.levelDifficultyValue = dataManager.DifficultyHard;
			
		buttonSpriteEasy.spriteId = buttonSpriteEasy.GetSpriteIdByName("easy_but");
		buttonSpriteMedium.spriteId = buttonSpriteMedium.GetSpriteIdByName("medium_but");
		buttonSpriteHard.spriteId = buttonSpriteHard.GetSpriteIdByName("hard_but_press");	

		setContinueButton(dataManager.checkSaveStateData());
	}
	
	private void ButtonClick_Leaderboards()
	{
		// Maps difficulty to 0, 1 or 2 and passes it with the 1-based current level; a value
		// matching none of the three shows nothing.
		if (dataManager.levelDifficultyValue == dataManager.DifficultyEasy)
		{
			dataManager.DM_ShowLeaderboard(dataManager.currentlevel,0);
		}
		if (dataManager.levelDifficultyValue == dataManager.DifficultyMedium)
		{
			dataManager.DM_ShowLeaderboard(dataManager.currentlevel,1);
		}
		if (dataManager.levelDifficultyValue == dataManager.DifficultyHard)
		{
			dataManager.DM_ShowLeaderboard(dataManager.currentlevel,2);
		}
	}
	
	private void ButtonClick_Achievements()
	{
		// Uses the same difficulty-to-index mapping as ButtonClick_Leaderboards.
		if (dataManager.levelDifficultyValue == dataManager.DifficultyEasy)
		{
			dataManager.DM_ShowAchievements(dataManager.currentlevel,0);
		}
		if (dataManager.levelDifficultyValue == dataManager.DifficultyMedium)
		{
			dataManager.DM_ShowAchievements(dataManager.currentlevel,1);
		}
		if (dataManager.levelDifficultyValue == dataManager.DifficultyHard)
		{
			dataManager.DM_ShowAchievements(dataManager.currentlevel,2);
		}		
	}
}
