/*
 * Runs the main menu: on start it finds or creates the DataManager, then sets the music source and
 * the sound, music, GPS and cheats buttons to match the DataManager flags. Button handlers either
 * change those flags at once or pick an animation by setting StatusButton. Update then plays that
 * animation a frame at a time, sliding the menu (this object) down and the options or cloud panel
 * up, or the reverse, until a position limit returns StatusButton to DEFAULT_STATUS.
 * currStatusButton remembers the last panel opened or closed, so Escape can close that panel, or
 * quit when none is open. Update also spins the ring and keeps the background sized to the camera.
 */
using UnityEngine;

public class MenuScene : MonoBehaviour {

	private const int QUALITY_LOW_INT = 7;
	private const int QUALITY_HI_INT = 8;

	/// <summary>
	/// Values of StatusButton and currStatusButton; each non-default value selects one case of the
	/// animation switch in Update.
	/// </summary>
	private const int DEFAULT_STATUS = 0;
	private const int START_GAME_BUTTON = 1;
	private const int OPTIONS_BUTTON = 2;
	private const int BACK_BUTTON = 3;
	private const int CLOUD_BUTTON = 4;
	private const int BACK_CLOUD_BUTTON = 5;

	/// <summary>
	/// Speed that the slide animations restart from; Acceleration is added each frame while the
	/// first object moves away and subtracted while the second one comes in.
	/// </summary>
	private const float StartVelosity = 0.15f;
	
	public GameObject FadeCameraPrefab;
	public GameObject DataManagerPrefab;

    private DataManager dataManager;
	
	private Transform myTransform;
	
	public AudioClip SOUND_BUTTON;

    private tk2dSprite spriteRing;
    private GameObject optionsMenu;
    private GameObject optionsCloud;

    /// <summary>
    /// StatusButton drives the animation in Update and goes back to DEFAULT_STATUS when it ends.
    /// currStatusButton is read only by the Escape handling and keeps its value after the animation
    /// ends.
    /// </summary>
    private int StatusButton;
    private int currStatusButton;
    private float Velosity;
    private GameObject Buy_Button;
    private tk2dSprite bg;

    public tk2dButton btnGPS;
    public tk2dSprite spriteGPS;

    public GameObject GPSObject;
    private AudioSource[] audioSourceArray;

    /// <summary>
    /// Ring rotation in degrees, lowered by 0.5 each frame and wrapped back to 360.
    /// </summary>
    private float ringAngle = 360;
    private float Acceleration = 0.01f;

    public GameObject ButtonExitObject;
    public GameObject ButtonWWWObject;

    public GameObject ButtonCloud;

    public GameObject CheatsButtonObject;

    public int iQuality = QUALITY_HI_INT;


	// Use this for initialization
	void Awake()
	{
        myTransform = transform;
        // Keeps the screen from dimming or locking while the menu is shown, and asks for 60 frames
        // per second.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Application.targetFrameRate = 60;

	}

	// Use this for initialization
	void Start()
	{
        StatusButton = DEFAULT_STATUS;
        currStatusButton = DEFAULT_STATUS;
        Velosity = StartVelosity;
        Velosity = 0.5f;
        spriteRing = GameObject.Find("Ring").GetComponent<tk2dSprite>();
        optionsMenu = GameObject.Find("OptionsMenu");
        optionsCloud = GameObject.Find("OptionsCloud");
        Buy_Button = GameObject.Find("Buy_Button");

        // Reuses a DataManager already in the scene, found by tag, and instantiates the prefab
        // only when none is found, so an existing one is not duplicated.
        GameObject objDataManager = GameObject.FindGameObjectWithTag("DataManager");
        if (objDataManager == null) {
            objDataManager = Instantiate(DataManagerPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        }

        if (objDataManager != null)
        {
            dataManager = objDataManager.GetComponent<DataManager>();
        }
        else
        {
            // Debug.Break pauses the player in the editor so that the missing object is noticed.
            Debug.Log("ERROR: Dont create DataManager Object!");
            Debug.Break();
        }
        // Music is the second AudioSource on the main camera: index 1 is the source started and
        // stopped by the music flag, both here and in ButtonClick_Music, so the camera needs at
        // least two sources.
        audioSourceArray = Camera.main.GetComponents<AudioSource>();
        if (dataManager.isMusic == false)
        {
            audioSourceArray[1].Stop();
        }
        else {
            audioSourceArray[1].Play();
        }

        GPSObject.SetActive(false);

        optionsCloud.SetActive(false);

        ButtonCloud.SetActive(false);

        // The cloud panel and its button stay hidden unless DataManager reports a connection.
        if (dataManager.isConnected())
        {
            optionsCloud.SetActive(true);
            ButtonCloud.SetActive(true);
        }
        GPSObject.SetActive(true);
        // The GPS button reuses the SD and HD quality sprites to show the off and on states of
        // isGPS.
        if (dataManager.isGPS == false)
        {
            btnGPS.buttonDownSprite = "btnQualitySD_press";
            btnGPS.buttonUpSprite = "btnQualitySD";
            btnGPS.buttonPressedSprite = "btnQualitySD";
            spriteGPS.spriteId = spriteGPS.GetSpriteIdByName("btnQualitySD");

        }
        else
        {
            btnGPS.buttonDownSprite = "btnQualityHD_press";
            btnGPS.buttonUpSprite = "btnQualityHD";
            btnGPS.buttonPressedSprite = "btnQualityHD";
            spriteGPS.spriteId = spriteGPS.GetSpriteIdByName("btnQualityHD");
        }
        btnGPS.Commit();

        bg = GameObject.Find("BG").GetComponent<tk2dSprite>();
        // Background scale follows the camera: x is the half-width divided by 1.5, and y is the
        // half-height. With orthographicSize 5 and aspect 16:9, x = 5 × 1.778 / 1.5 ≈ 5.93 and y =
        // 5.
        float cameraSize = Camera.main.orthographicSize;
        float xCameraSize = (cameraSize * Camera.main.aspect);
        bg.scale = new Vector3(xCameraSize / 1.5f, cameraSize, Camera.main.orthographicSize);
        bg.gameObject.isStatic = true;

        GameObject.Find("PlateRing").isStatic = true;

        // SOUND
        tk2dButton objSound = GameObject.Find("Sound_Button").GetComponent<tk2dButton>();
        tk2dSprite objSpriteSound = GameObject.Find("Sound_Button").GetComponent<tk2dSprite>();
        // Each toggle button gets all three tk2dButton sprite names for its current state, and
        // Commit applies them; the visible sprite is also set directly so it shows the right state
        // at once.
        if (dataManager.isSound == true)
        {
            objSound.buttonDownSprite = "sound_on_but_press";
            objSound.buttonUpSprite = "sound_on_but";
            objSound.buttonPressedSprite = "sound_on_but";
            objSound.Commit();
            objSpriteSound.spriteId = objSpriteSound.GetSpriteIdByName("sound_on_but");
        }
        else
        {
            objSound.buttonDownSprite = "sound_off_but_press";
            objSound.buttonUpSprite = "sound_off_but";
            objSound.buttonPressedSprite = "sound_off_but";
            objSound.Commit();
            objSpriteSound.spriteId = objSpriteSound.GetSpriteIdByName("sound_off_but");
        }

        // MUSIC
        tk2dButton objMusic = GameObject.Find("Music_Button").GetComponent<tk2dButton>();
        tk2dSprite objSpriteMusic = GameObject.Find("Music_Button").GetComponent<tk2dSprite>();
        if (dataManager.isMusic == true)
        {
            objMusic.buttonDownSprite = "music_on_but_press";
            objMusic.buttonUpSprite = "music_on_but";
            objMusic.buttonPressedSprite = "music_on_but";
            objMusic.Commit();
            objSpriteMusic.spriteId = objSpriteMusic.GetSpriteIdByName("music_on_but");
        }
        else
        {
            objMusic.buttonDownSprite = "music_off_but_press";
            objMusic.buttonUpSprite = "music_off_but";
            objMusic.buttonPressedSprite = "music_off_but";
            objMusic.Commit();
            objSpriteMusic.spriteId = objSpriteMusic.GetSpriteIdByName("music_off_but");
        }

        if (dataManager.isConnected()){
            // Passes the value of START_GAME_BUTTON, 1, to DataManager, and only when connected.
            dataManager.SetEStartUp(START_GAME_BUTTON);
        }

        CheatsButtonObject.SetActive(true);

        tk2dButton objCheats = CheatsButtonObject.GetComponent<tk2dButton>();
        tk2dSprite objSpriteCheats = CheatsButtonObject.GetComponent<tk2dSprite>();
        // The cheats button shows IS_UNITY_ADS, which ButtonClick_Cheats flips and stores in
        // PlayerPrefs.
        if (dataManager.IS_UNITY_ADS == true)
        {
            objCheats.buttonDownSprite = "btn_Cheats_ON_press";
            objCheats.buttonUpSprite = "btn_Cheats_ON";
            objCheats.buttonPressedSprite = "btn_Cheats_ON";
            objSpriteCheats.spriteId = objSpriteCheats.GetSpriteIdByName("btn_Cheats_ON");
            objCheats.Commit();
        }
        else
        {
            objCheats.buttonDownSprite = "btn_Cheats_OFF_press";
            objCheats.buttonUpSprite = "btn_Cheats_OFF";
            objCheats.buttonPressedSprite = "btn_Cheats_OFF";
            objSpriteCheats.spriteId = objSpriteCheats.GetSpriteIdByName("btn_Cheats_OFF");
            objCheats.Commit();
        }
        
	}

	// Update is called once per frame
	void Update()
	{
		// Escape acts as back: it closes whichever panel currStatusButton says was opened last,
		// and otherwise saves and quits. While an animation runs, the back handlers return without
		// effect. After a back animation, currStatusButton holds BACK_BUTTON or BACK_CLOUD_BUTTON,
		// so the next Escape quits. Starting the game leaves currStatusButton unchanged.
		if (Input.GetKeyUp( KeyCode.Escape ))
		{
            if (currStatusButton == OPTIONS_BUTTON) {
                ButtonClick_Back();
            } else if (currStatusButton == CLOUD_BUTTON) {
                ButtonClick_Cloud_Back();
            }
            else
            {
                ButtonClick_ExitGame();
            }
		}

        // Refreshed every frame, so the buy button appears or hides as soon as IS_DEMO_APP
        // changes.
        Buy_Button.SetActive(dataManager.IS_DEMO_APP);

        // Repeats the sizing done in Start on every frame, so the background keeps up with changes
        // to the camera size or aspect.
        bg = GameObject.Find("BG").GetComponent<tk2dSprite>();
        float cameraSize = Camera.main.orthographicSize;
        float xCameraSize = (cameraSize * Camera.main.aspect);
        bg.scale = new Vector3(xCameraSize / 1.5f, cameraSize, Camera.main.orthographicSize);

        ringAngle -= 0.5f;

        if (ringAngle <= 0) {
            ringAngle = 360;
        }
        spriteRing.transform.eulerAngles = new Vector3(0, 0, ringAngle);

        // The opening and back cases each have two phases. First the outgoing object slides down,
        // speeding up by Acceleration each frame, until its local y is 20 or more away from 0.
        // Then the incoming object slides up at the same speed, now slowing, until its local y
        // reaches 0.
        switch (StatusButton) {

            case START_GAME_BUTTON:
                // Starting from 0.15 and adding 0.01 per frame, the menu moves 0.16 + 0.17 + … and
                // passes 20 after 50 frames (0.15 × 50 + 0.01 × 50 × 51 / 2 = 20.25), assuming no
                // rotation or scaling.
                if (Mathf.Abs(myTransform.localPosition.y) < 20)
                {
                    Velosity += Acceleration;
                    myTransform.Translate(new Vector3(0, -1 * Velosity, 0));
                }
                else
                {
                    StatusButton = DEFAULT_STATUS;
                    // StatusButton is reset first, so this branch runs once: it spawns the fade
                    // camera and tells it, by message, to fade into LevelScene.
                    GameObject objFade = Instantiate(FadeCameraPrefab) as GameObject;
                    objFade.SendMessage("startFade", "LevelScene");
                }
            break;

            case OPTIONS_BUTTON:
                if (Mathf.Abs(myTransform.localPosition.y) < 20)
                {
                    Velosity += Acceleration;
                    myTransform.Translate(new Vector3(0, -1 * Velosity, 0));
                } else {
                    // The speed built up on the way down carries over, so the options panel rises
                    // fast and slows by Acceleration each frame until its local y reaches 0.
                    Velosity -= Acceleration;

                    optionsMenu.transform.Translate(new Vector3(0, Velosity, 0));
                    if (optionsMenu.transform.localPosition.y >= 0) {
                        StatusButton = DEFAULT_STATUS;
                    }
                } 
                break;

            case CLOUD_BUTTON:
                if (Mathf.Abs(myTransform.localPosition.y) < 20)
                {
                    Velosity += Acceleration;
                    myTransform.Translate(new Vector3(0, -1 * Velosity, 0));
                }
                else
                {
                    Velosity -= Acceleration;

                    optionsCloud.transform.Translate(new Vector3(0, Velosity, 0));
                    if (optionsCloud.transform.localPosition.y >= 0)
                    {
                        StatusButton = DEFAULT_STATUS;
                    }
                }
            break;

            case BACK_CLOUD_BUTTON:
                // Reverse of CLOUD_BUTTON: the cloud panel leaves downward, then the menu returns
                // up to local y 0.
                if (Mathf.Abs(optionsCloud.transform.localPosition.y) < 20)
                {
                    Velosity += Acceleration;
                    optionsCloud.transform.Translate(new Vector3(0, -1 * Velosity, 0));
                }
                else
                {
                    Velosity -= Acceleration;

                    myTransform.Translate(new Vector3(0, Velosity, 0));
                    if (myTransform.localPosition.y >= 0)
                    {
                        StatusButton = DEFAULT_STATUS;
                    }
                }
            break;

            case BACK_BUTTON:
                // Reverse of OPTIONS_BUTTON: the options panel leaves downward, then the menu
                // comes back up.
                if (Mathf.Abs(optionsMenu.transform.localPosition.y) < 20)
                {
                    Velosity += Acceleration;
                    optionsMenu.transform.Translate(new Vector3(0, -1 * Velosity, 0));
                }
                else
                {
                    Velosity -= Acceleration;

                    myTransform.Translate(new Vector3(0, Velosity, 0));
                    if (myTransform.localPosition.y >= 0)
                    {
                        StatusButton = DEFAULT_STATUS;
                    }
                }
            break;
        
        }
    }

	private void ButtonClick_ExitGame()
	{
        // User data is saved before quitting so that changes made in the menu are kept.
        dataManager.SaveUserData();
		Application.Quit();
	}

    /// <summary>
    /// The clicked object is passed in. Its tk2dButton gets the sprites of the new state, the flag
    /// is flipped, and music source 1 is stopped or played to match.
    /// </summary>
    private void ButtonClick_Music(GameObject spriteObject)
    {
        tk2dButton buttonMusic = spriteObject.GetComponent<tk2dButton>();
        if (dataManager.isMusic == true)
        {
            buttonMusic.buttonDownSprite = "music_off_but_press";
            buttonMusic.buttonUpSprite = "music_off_but";
            buttonMusic.buttonPressedSprite = "music_off_but";
            buttonMusic.Commit();
            dataManager.isMusic = false;
            audioSourceArray[1].Stop();

        }
        else
        {
            buttonMusic.buttonDownSprite = "music_on_but_press";
            buttonMusic.buttonUpSprite = "music_on_but";
            buttonMusic.buttonPressedSprite = "music_on_but";
            buttonMusic.Commit();
            dataManager.isMusic = true;
            audioSourceArray[1].Play();
        }
    }

    /// <summary>
    /// Works like ButtonClick_Music but only flips isSound; no audio source is touched here.
    /// </summary>
    private void ButtonClick_Sound(GameObject spriteObject)
    {
        tk2dButton buttonSound = spriteObject.GetComponent<tk2dButton>();
        if (dataManager.isSound == true)
        {
            buttonSound.buttonDownSprite = "sound_off_but_press";
            buttonSound.buttonUpSprite = "sound_off_but";
            buttonSound.buttonPressedSprite = "sound_off_but";
            buttonSound.Commit();
            dataManager.isSound = false;

        } else {
            buttonSound.buttonDownSprite = "sound_on_but_press";
            buttonSound.buttonUpSprite = "sound_on_but";
            buttonSound.buttonPressedSprite = "sound_on_but";
            buttonSound.Commit();
            dataManager.isSound = true;
        }
    }

    /// <summary>
    /// Turning GPS off signs out and turning it on signs in, with the button sprites swapped before
    /// each call.
    /// </summary>
    private void ButtonClick_GPS()
    {
        if (dataManager.isGPS == true)
        {
            btnGPS.buttonDownSprite = "btnQualitySD_press";
            btnGPS.buttonUpSprite = "btnQualitySD";
            btnGPS.buttonPressedSprite = "btnQualitySD";
            spriteGPS.spriteId = spriteGPS.GetSpriteIdByName("btnQualitySD");

            btnGPS.Commit();
            dataManager.isGPS = false;
            dataManager.SignOut();
        } else {
            btnGPS.buttonDownSprite = "btnQualityHD_press";
            btnGPS.buttonUpSprite = "btnQualityHD";
            btnGPS.buttonPressedSprite = "btnQualityHD";
            spriteGPS.spriteId = spriteGPS.GetSpriteIdByName("btnQualityHD");
            dataManager.isGPS = true;
            dataManager.SignIn();
        }
        btnGPS.Commit();
    }

    /// <summary>
    /// Opens the cloud panel by restarting the speed at StartVelosity and setting both state
    /// fields; Update does the sliding.
    /// </summary>
    private void ButtonClick_Cloud()
    {
        Velosity = StartVelosity;
        StatusButton = CLOUD_BUTTON;
        currStatusButton = CLOUD_BUTTON;
    }

    private void ButtonClick_Cloud_Back()
    {
        // Ignored while any animation runs, so a back press cannot cut into a slide that is
        // already moving.
        if (StatusButton != DEFAULT_STATUS) return;
        Velosity = StartVelosity;
        StatusButton = BACK_CLOUD_BUTTON;
        currStatusButton = BACK_CLOUD_BUTTON;
    }

    private void ButtonClick_Options()
    {
        Velosity = StartVelosity;
        StatusButton = OPTIONS_BUTTON;
        currStatusButton = OPTIONS_BUTTON;
    }

    private void ButtonClick_Back()
    {
        if (StatusButton != DEFAULT_STATUS) return;
        Velosity = StartVelosity;
        StatusButton = BACK_BUTTON;
        currStatusButton = BACK_BUTTON;
    }

    /// <summary>
    /// Logs a Unity Analytics custom event carrying the store URL, then opens that same URL.
    /// </summary>
    private void ButtonClick_BuyApp() {
        string eventName = "ButtonClick_BuyApp";
        var eventData = new System.Collections.Generic.Dictionary<string, object>();
        eventData.Add("OpenURL", dataManager.Get_URL_STORE() );
        UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent(eventName, eventData);
        Application.OpenURL(dataManager.Get_URL_STORE());
    }

    /// <summary>
    /// Same pattern as ButtonClick_BuyApp, using the DZ2 store URL.
    /// </summary>
    private void ButtonClick_DZ2() {
        string eventName = "ButtonClick_DZ2";
        var eventData = new System.Collections.Generic.Dictionary<string, object>();
        eventData.Add("OpenURL", dataManager.Get_URL_STORE_DZ2());
        UnityEngine.Cloud.Analytics.UnityAnalytics.CustomEvent(eventName, eventData);
        Application.OpenURL(dataManager.Get_URL_STORE_DZ2());
    }

    private void ButtonClick_About()
    {
        GameObject aboutPanel = GameObject.FindGameObjectWithTag("About");
        // Toggles the About panel's z between -1 and 1; a panel at any other z is moved to -1.
        if (aboutPanel.transform.position.z == -1)
        {
            aboutPanel.transform.position = new Vector3(aboutPanel.transform.position.x, aboutPanel.transform.position.y, 1);
        }
        else
        {
            aboutPanel.transform.position = new Vector3(aboutPanel.transform.position.x, aboutPanel.transform.position.y, -1);
        }
    }

    /// <summary>
    /// Sets only StatusButton, so currStatusButton, and with it the Escape behaviour, is unchanged
    /// during the slide out.
    /// </summary>
    private void ButtonClick_StartGame()
    {
        Velosity = StartVelosity;
        StatusButton = START_GAME_BUTTON;
    }

    private void ButtonClick_WWW()
    {
        Application.OpenURL("http://www.game-site.example");
    }

    private void ButtonClick_CloudLoad()
    {
        // Resets isLoadCloudDone before asking DataManager to load; nothing happens without a
        // connection.
        if (dataManager.isConnected())
        {
            dataManager.isLoadCloudDone = false;
            dataManager.LoadUserDataCloud();
        }
    }
    private void ButtonClick_CloudSave()
    {
        // Same as the cloud load, but with the save flag and the save call.
        if (dataManager.isConnected())
        {
            dataManager.isSaveCloudDone = false;
            dataManager.SaveUserDataCloud();
        }
    }

    private void ButtonClick_Cheats(GameObject spriteObject)
    {
        // Flips the flag first, then redraws the clicked button from the new value and stores it
        // in PlayerPrefs as 1 or 0; PlayerPrefs.Save writes it out at once.
        dataManager.IS_UNITY_ADS = !dataManager.IS_UNITY_ADS;
        tk2dButton objCheats = spriteObject.GetComponent<tk2dButton>();
        if (dataManager.IS_UNITY_ADS == true)
        {
            objCheats.buttonDownSprite = "btn_Cheats_ON_press";
            objCheats.buttonUpSprite = "btn_Cheats_ON";
            objCheats.buttonPressedSprite = "btn_Cheats_ON";
            objCheats.Commit();
        }
        else
        {
            objCheats.buttonDownSprite = "btn_Cheats_OFF_press";
            objCheats.buttonUpSprite = "btn_Cheats_OFF";
            objCheats.buttonPressedSprite = "btn_Cheats_OFF";
            objCheats.Commit();
        }

        if (dataManager.IS_UNITY_ADS == true)
        {
            PlayerPrefs.SetInt("IS_UNITY_ADS", 1);
        }
        else
        {
            PlayerPrefs.SetInt("IS_UNITY_ADS", 0);
        }

        PlayerPrefs.Save();

    }
}
