/*
 * Runs one level of a Unity tower-defence game. Start resolves scene buttons, labels, audio
 * sources and panels, loads LevelData and runs InitEngine, then either restores a save from
 * PlayerPrefs or starts the level fresh. FixedUpdate advances the game clock each fixed step and
 * calls gameLoopCreateUnits, which spawns enemies from per-path wave tables, runs the countdown
 * between waves and ends the level. Update handles camera shake, FPS sampling and the drag that
 * places new towers. Enemies, air enemies, weapons and towers share fixed slot arrays, and every
 * money change redraws the build buttons and any open tower panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Cloud.Analytics;

/// <summary>
/// Start fetches LevelData and Explosion with GetComponent, so both must sit on the same GameObject
/// as this component.
/// </summary>
public class gameEngine : MonoBehaviour {
	/// <summary>
	/// PlayerPrefs key suffixes, each appended to the prefix returned by
	/// dataManager.GenerateKeySave. Per-item keys also take a 1-based index, so the third saved
	/// tower lives under prefix + STR_TOWER + "3" and the matching count under prefix +
	/// STR_TOWER_COUNT.
	/// </summary>
	const string
	STR_TOWER_COUNT = "TC_1",
	STR_TOWER = "T_1",
	STR_UNIT_ENEMY_AIR = "UEA_1",
	STR_UNIT_ENEMY_AIR_COUNT = "UEAC_1",
	STR_UNIT_ENEMY = "UE_1",
	STR_UNIT_ENEMY_COUNT = "UEC_1",
	STR_PLAYER_DATA = "PD_1";

	const int IDEAL_AchievementId = 1433752;

	/// <summary>
	/// Build prices that checkTowerPaid and initTowerLabelPanel compare with MoneyCount, in the
	/// order machine gun, rocket launcher, nitrogen, lightning, flamethrower, howitzer. The money
	/// actually taken on placement is the placed tower's own Price, not these constants.
	/// </summary>
	const int iPrice1 = 20;
	const int iPrice2 = 50;
	const int iPrice3 = 30;
	const int iPrice4 = 60;
	const int iPrice5 = 120;
	const int iPrice6 = 200;

	/// <summary>
	/// gameCounter value that opens the spawn phase. Between waves the counter climbs from 0 one
	/// step at a time, and the countdown label divides the remainder by TIMEOUT_GAME_FRAME, so a
	/// fresh countdown first reads (330 - 1) / 30 = 10 seconds.
	/// </summary>
	const int TIME_WAIT_NEXT_WAVE = 330;
	/// <summary>
	/// Fixed steps the path cursors stay visible. Once the first wave has started, FixedUpdate
	/// counts this down and destroys every CursorPath-tagged object when it reaches zero.
	/// </summary>
	const int MAX_COUNTER_CURSOR_TARGET = 300;
	/// <summary>
	/// Divides counter steps into countdown seconds and sets the length, in fixed steps, of the
	/// explosion-counting window in FixedUpdate. Start uses the doubled value, 60, as the target
	/// frame rate.
	/// </summary>
	const int TIMEOUT_GAME_FRAME = 30;
	const int TIMEOUT_GAME_FRAME_2X = TIMEOUT_GAME_FRAME * 2;
	/// <summary>
	/// Number of alternative routes per path. Picks use the integer form of Random.Range(0,
	/// MAX_ALTERNATIVE_PATH), which returns 0 to 3.
	/// </summary>
	const int MAX_ALTERNATIVE_PATH = 4;
	/// <summary>
	/// Values of statusButtonWave. setButtonNextWave and setButtonNextWaveNone only touch the
	/// button and its sprite when the value changes.
	/// </summary>
	const int STATUS_BUTTON_WAVE_IS_NONE = 0;
	const int STATUS_BUTTON_WAVE_IS_NEXT_WAVE = 1;
	/// <summary>
	/// The saved player record carries exactly seven per-path indexes, cur_0 to cur_6, matching
	/// this count. Paths past the seventh are neither saved nor restored.
	/// </summary>
	const int MAX_PATH_LEVEL = 7;
	/// <summary>
	/// Values of Tower.isUpgrade. Both placement and the upgrade button set UPGRADE_STATUS_BEGIN,
	/// and ShowTowerInfo treats any nonzero value as busy.
	/// </summary>
	const int UPGRADE_STATUS_FREE = 0;
	const int UPGRADE_STATUS_BEGIN = 1;
	const int UPGRADE_STATUS_PROCESS = 2;
	/// <summary>
	/// The sale price shown in the panel is Price times 0.7, truncated, so a tower priced 50 shows
	/// "Sell 35 $".
	/// </summary>
	const float COEFFICIENT_SALE = 0.7f;
	const float COEFFICIENT_PRICE_UPGRADE = 2.0f;
	/// <summary>
	/// Fire-range growth shown in the upgrade preview: a FireRadius of 100 previews as (int)(100 *
	/// 1.1) = 110.
	/// </summary>
	const float COEFFICIENT_FIRE_RADIUS = 1.1f;
	const float COEFFICIENT_FIRE_RADIUS_INSIDE = COEFFICIENT_FIRE_RADIUS;
	const float COEFFICIENT_FIRE_RADIUS_WEAPON = COEFFICIENT_FIRE_RADIUS;
	/// <summary>
	/// Power growth shown in the upgrade preview: a PowerView of 15 previews as 30.
	/// </summary>
	const float COEFFICIENT_POWER = 2.0f;
	const float COEFFICIENT_TIME_ICE_FLAME = 2.0f;
	const float COEFFICIENT_FROZEN_VELOSITY = 1.1f;
	const float TIME_WAIT_UPGRADE = 2.0f;
	/// <summary>
	/// Targeting modes stored in Tower.typeSearchTarget. The Nearest, Strong and Weak buttons set
	/// them, and ShowTowerInfo highlights the matching label.
	/// </summary>
	const int TYPE_SEARCH_TARGET_DISTANCE = 1;
	const int TYPE_SEARCH_TARGET_STRONG = 2;
	const int TYPE_SEARCH_TARGET_WEAK = 3;
	/// <summary>
	/// Z depths used here: new units and path markers are placed at Z_LAYER_UNIT, and the tower
	/// being dragged is held at Z_LAYER_TOWER.
	/// </summary>
	const float Z_LAYER_MAP = 0;
	const float Z_LAYER_BLOOD = 0;
	const float Z_LAYER_UNIT = -1.0f;
	const float Z_LAYER_SPARKS = -2.0f;
	const float Z_LAYER_TOWER_MOUNT = -2.0f;
	const float Z_LAYER_TOWER_FLAMETHROWER = -3.0f;
	const float Z_LAYER_TOWER = -4.0f;
	const float Z_LAYER_MAP_TREES = -5.0f;
	const float Z_LAYER_UNIT_AIR_SHADOW = -6.0f;
	const float Z_LAYER_UNIT_AIR = -7.0f;
	const float Z_LAYER_WEAPON = Z_LAYER_UNIT_AIR;
	const float Z_LAYER_EXPLOSION = -8.0f;
	/// <summary>
	/// Tower type ids start at 101. TowerPrefab is indexed by UnitType - TOWER_TYPE_BASE - 1, so
	/// TOWER_HOWITZER (106) uses TowerPrefab[5], and the prefab array must follow this order.
	/// </summary>
	const int TOWER_TYPE_BASE = 100;
	const int TOWER_MACHINE_GUN = TOWER_TYPE_BASE + 1;
	const int TOWER_ROCKET_LAUNCHER = TOWER_TYPE_BASE + 2;
	const int TOWER_NITROGEN = TOWER_TYPE_BASE + 3;
	const int TOWER_LIGHTNING = TOWER_TYPE_BASE + 4;
	const int TOWER_FLAMETHROWER = TOWER_TYPE_BASE + 5;
	const int TOWER_HOWITZER = TOWER_TYPE_BASE + 6;
	/// <summary>
	/// Enemy type ids. gameLoopCreateUnits treats 11 to 15 as air units when choosing an array, and
	/// only types 1 and 2 keep their raw size in sizeCellPrevUnit.
	/// </summary>
	const int UNIT_TYPE_1 = 1;
	const int UNIT_TYPE_2 = 2;
	const int UNIT_TYPE_3 = 3;
	const int UNIT_TYPE_4 = 4;
	const int UNIT_TYPE_5 = 5;
	const int UNIT_TYPE_6 = 6;
	const int UNIT_TYPE_7 = 7;
	const int UNIT_TYPE_8 = 8;
	const int UNIT_TYPE_9 = 9;
	const int UNIT_TYPE_10 = 10;
	const int UNIT_TYPE_AIR_1 = 11;
	const int UNIT_TYPE_AIR_2 = 12;
	const int UNIT_TYPE_AIR_3 = 13;
	const int UNIT_TYPE_AIR_4 = 14;
	const int UNIT_TYPE_AIR_5 = 15;
	const int UNIT_TYPE_BOSS_1 = 16;
	const int UNIT_TYPE_BOSS_2 = 17;
	const int UNIT_TYPE_BOSS_3 = 18;
	const int UNIT_TYPE_19 = 19;
	const int UNIT_TYPE_20 = 20;
	const int UNIT_TYPE_21 = 21;
	const int UNIT_TYPE_22 = 22;
	const int UNIT_TYPE_23 = 23;
	const int UNIT_TYPE_24 = 24;
	/// <summary>
	/// Float copies of pi and pi/2, used by GetAngle, by marker rotation and by the
	/// radian-to-degree conversions.
	/// </summary>
	float M_PI = Mathf.PI;
	float M_PI_2 = Mathf.PI / 2f;
	/// <summary>
	/// Below this size GetAngle treats x as zero, and at or below it a unit's health counts as dead
	/// when saving.
	/// </summary>
	float EPSILON = 0.0001f;
	/// <summary>
	/// Capacities of the slot arrays allocated in Start. When an array is full, the set methods
	/// leave the item unrecorded and give no signal.
	/// </summary>
	public const int MAX_UNITS = 300;
	public const int MAX_UNITS_AIR = 30;
	public const int MAX_TOWERS = 100;
	public const int MAX_WEAPONS = 100;
	/// <summary>
	/// Number of precomputed camera positions per shake; Update applies one per rendered frame.
	/// </summary>
	const int COUNT_POINTS_FOR_SNAKE = 20;
	public GameObject FadeCameraPrefab;
	/// <summary>
	/// A null entry marks a free slot. Ground and air enemies are kept apart: isCollisionUnits
	/// reads the air array for path 0 and the ground array for every other path.
	/// </summary>
	public UnitEnemy[] arrayUnitEnemy;
	public UnitEnemy[] arrayUnitEnemyAir;
	public Weapon[] arrayWeapon;
	public Tower[] arrayTower;
	/// <summary>
	/// gameStartNextLevel grants the no-damage achievement only when this is 0 and health is full.
	/// </summary>
	int countRemoveBoss = 0;
	/// <summary>
	/// Fixed steps played this level, counted while the game is not paused, not in options and not
	/// ended. It drives the time bonus in gameStartNextLevel and is saved with the player record.
	/// </summary>
	int gameGlobalTime = 0;
	float frameInterval;
	/// <summary>
	/// Countdown for the path cursors. gameLoopCreateUnits draws cursors only while it is 0, then
	/// sets it to MAX_COUNTER_CURSOR_TARGET.
	/// </summary>
	int cursorTargetCounter = 0;
	/// <summary>
	/// Largest side of the last spawned unit, multiplied by pi/2 for every type other than 1 and 2.
	/// </summary>
	float sizeCellPrevUnit = 0;
	bool isScrollingBegin = false;
	public int countUnitsCreated;
	int countTimer = 0;
	/// <summary>
	/// Saved with the player record and submitted, halved, together with the score.
	/// </summary>
	private int gameTime = 0;
	Vector2 locationTouchBegan;
	Vector2 positionTouchBegan;
	Vector2 positionTouch2Began;
	private float ZoomFactor;
	float ZoomStartDistance;
	float initialScale;
	float initialDistance;
	int MapWidth = 0;
	int MapHeight = 0;
	public int countUnits = 0;
	public int CountWaves;
	public int CurrentWave;
	/// <summary>
	/// Step counter for the pause between waves. It stays at TIME_WAIT_NEXT_WAVE while a wave
	/// spawns and climbs only while no enemy is recorded. Any value above TIME_WAIT_NEXT_WAVE makes
	/// gameLoopCreateUnits advance to the next wave and reset the counter to 0.
	/// </summary>
	public int gameCounter = 0;
	int MoneyCount;
	int HealthFull;
	int HealthCurrent;
	/// <summary>
	/// Guard held for the whole of gameLoopCreateUnits. LoadGameState holds it true while
	/// rebuilding, and victory leaves it true so the loop never runs again.
	/// </summary>
	public bool gameLoopBusy = false;
	/// <summary>
	/// Set by the wave button. gameLoopCreateUnits consumes it to skip the countdown or to start a
	/// wave while enemies are still alive.
	/// </summary>
	public bool isStartNextWave = false;
	/// <summary>
	/// Set on victory by gameStartNextLevel and on defeat by FixedUpdate. It stops spawning, tower
	/// selection and further fixed-step play.
	/// </summary>
	public bool isEndLevel = false;
	public bool isPause = false;
	public bool isOptions = false;
	/// <summary>
	/// 1 at normal speed and 2 at double speed. When a saved record is applied, only the exact
	/// value 1 counts as normal.
	/// </summary>
	public float gameSpeedFloat;
	int TypeUnitsCreate = 0;
	/// <summary>
	/// Game coordinates (centerFloat, path points, targets) are world units times this factor, so
	/// world x 10 becomes 320. The placement grid covers 2048 by 1536 game points, which is 64 by
	/// 48 world units.
	/// </summary>
	public float scalePoints = 32.0f;
	public float mScale = 1.0f;
	float oldZoom = 0;
	Vector2 cgPointCenterSave;
	bool isToucheBeginOne = false;
	Vector2 prevStepPosition;
	bool isMenuShowRadius = false;
	/// <summary>
	/// True until the player starts the first wave. While it is set, the between-wave counter does
	/// not climb and the path cursors are not counted down.
	/// </summary>
	public bool isFirstWave;
	bool isRetina = false;
	int countLifeAirUnits = 0;
	int secTimeOut = 0;
	bool isVoiceStartWave;
	int countExplosion = 0;
	public int statusButtonWave = 0;
	public int scores = 0;
	int LeaderboardsId;
	public GameObject unitEnemyPrefab;
	public Explosion explosion;
	LevelData levelData;
	AutoResizePanel autoResizePanel;
	float updateInterval = 0.5f;
	public GameObject RadarTowerPrefab;
	public GameObject RadarLineTowerPrefab;
	public GameObject mapGridObject;
	public GameObject drawCursorPathPrefab;
	bool isDrawCursorCreated = false;
	public GameObject[] TowerPrefab;
	GameObject createdTowerObject;
	Tower createdTower;
	public Tower selectedTower = null;
	public int selectNumberTower = 0;
	public tk2dTextMesh label_Time;
	public tk2dTextMesh labelNearest;
	public tk2dTextMesh labelStrong;
	public tk2dTextMesh labelWeak;
	public tk2dTextMesh labelSale;
	public tk2dTextMesh labelUpgrade;
	public tk2dTextMesh labelActivate;
	public tk2dTextMesh labelTowerName;
	public tk2dTextMesh labelTowerInfo;
	public tk2dTextMesh label_Health;
	public tk2dTextMesh label_Info;
	public tk2dTextMesh label_Money;
	public tk2dTextMesh label_Wave;
	public tk2dTextMesh labelSound;
	public tk2dTextMesh labelMusic;
	public tk2dTextMesh label_Flamethrower;
	public tk2dTextMesh label_Howitzer;
	public tk2dTextMesh label_Lightning;
	public tk2dTextMesh label_MachineGun;
	public tk2dTextMesh label_Nitrogen;
	public tk2dTextMesh label_RocketLauncher;
	public tk2dSprite sprite_Flamethrower;
	public tk2dSprite sprite_Howitzer;
	public tk2dSprite sprite_Lightning;
	public tk2dSprite sprite_MachineGun;
	public tk2dSprite sprite_Nitrogen;
	public tk2dSprite sprite_RocketLauncher;
	public tk2dButton button_Flamethrower;
	public tk2dButton button_Howitzer;
	public tk2dButton button_Lightning;
	public tk2dButton button_MachineGun;
	public tk2dButton button_Nitrogen;
	public tk2dButton button_RocketLauncher;
	public tk2dSprite sprite_ButtonSpeed;
	public tk2dAnimatedSprite sprite_ButtonOptions;
	public tk2dAnimatedSprite sprite_ButtonWave;
	public tk2dButton buttonWave;
	public tk2dSprite sprite_ButtonPause;
	public tk2dSprite sprite_ProgressBar;
	public tk2dButton button_Upgrade;
	public tk2dButton button_Activate;
	public tk2dButton button_Sale;
	/// <summary>
	/// Placement bitmap from LevelData: one bit per 2 by 2 game-point cell, 1024 cells per row,
	/// eight cells per byte with the lowest bit first. A set bit means a tower base may stand
	/// there.
	/// </summary>
	byte[] bytesGrid;
	public bool isInitEngine = false;
	public DataManager dataManager;
	public AudioClip SOUND_BUTTON_TOWER_SELECTED;
	public AudioClip SOUND_SHOW_SETTINGS;
	public AudioClip SOUND_TIMEOUT_END;
	public AudioClip SOUND_TIMEOUT;
	public AudioClip SOUND_INVALID_SELECTED;
	public AudioClip SOUND_BUILDING;
	public AudioClip SOUND_PLACEMENT;
	public AudioClip VOICE_NEXT_WAVE;
	public AudioClip VOICE_NEAREST_TARGET;
	public AudioClip VOICE_STRONG_TARGET;
	public AudioClip VOICE_WEAK_TARGET;
	public AudioClip VOICE_UPDATE;
	public AudioClip VOICE_SALE;
	public AudioClip VOICE_UPDATE_COMPLETE;
	public AudioClip VOICE_CONSTRUCTION_COMPLETE;
	public AudioClip SOUND_UPGRADE_WAVE;
	public AudioClip SOUND_RICOCHET1;
	public AudioClip SOUND_RICOCHET2;
	public AudioClip SOUND_RICOCHET3;
	public AudioClip SOUND_BLOOD_01;
	public AudioClip SOUND_BLOOD_02;
	public AudioClip SOUND_BLOOD_03;
	public AudioClip SOUND_BLOOD_04;
	public AudioClip SOUND_BLOOD_05;
	public AudioClip SOUND_BLOOD_06;
	public AudioClip SOUND_BLOOD_07;
	public AudioClip MUSIC_CLIP;
	public AudioClip MUSIC_FINAL;
	/// <summary>
	/// Sources taken from the PanelCamera object: soundFx plays short effects, voiceFx plays voice
	/// lines and musicFx plays the level music. towerFx is only assigned here.
	/// </summary>
	AudioSource soundFx;
	AudioSource voiceFx;
	AudioSource musicFx;
	public AudioSource towerFx;
	public GameObject DataManagerPrefab;
	/// <summary>
	/// Shake request flag. Update starts a shake only when none is running, so a request made
	/// during a shake stays set and starts another shake once the current one ends.
	/// </summary>
	public bool isSnake = false;
	/// <summary>
	/// Frames of shake left; Update counts it down from COUNT_POINTS_FOR_SNAKE.
	/// </summary>
	int iCounterSnake = 0;
	Vector3[] arrShakePoints;
	Transform cameraTransform;
	/// <summary>
	/// FixedUpdate uses these two to turn more than three explosions within one window into a
	/// shake. counterExplosionTimer runs from 0 to TIMEOUT_GAME_FRAME, then both reset.
	/// </summary>
	int counterExplosionTimer = 0;
	public int countExplosionForSnake = 0;
	private float accum = 0; // FPS accumulated over the interval
	private float frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	public float FPS;
	public GameObject PanelDownPrefab;
	public GameObject PanelRightPrefab;
	public GameObject PanelSettingPrefab;
	public GameObject PanelUpPrefab;
	/// <summary>
	/// Public limits and running counts for explosion and fire sounds. InitEngine sets the limits
	/// and zeroes the counts.
	/// </summary>
	public int maxCounterSoundExplosionUnit;
	public int maxCounterSoundExplosionWeapon;
	public int maxCounterSoundFireWeapon;
	public int counterSoundExplosionUnit = 0;
	public int counterSoundExplosionWeapon = 0;
	public int counterSoundFireWeapon = 0;
	Camera cameraPanel;
	Camera cameraMain;
	/// <summary>
	/// Refreshed every three seconds by CoroutineCheckGameAds and on each options toggle. It
	/// decides whether the reward buttons show an ad and whether the options button animates.
	/// </summary>
	public bool isReadyUnityAds;
	/// <summary>
	/// Reentrancy flag around the tower-drag block in Update.
	/// </summary>
	bool isCheckTowerBusy = false;
	int frameCounter = 0;

	/// <summary>
	/// Unity entry point. It builds the panels, resolves scene objects by name or tag, loads the
	/// level and runs InitEngine, then restores a save or starts fresh. Each GameObject.Find here
	/// expects the named object to exist; a missing one leaves null, and the GetComponent call on
	/// it throws NullReferenceException.
	/// </summary>
	void Start() {
		// Targets 60 rendered frames per second; game logic runs on the fixed step set further
		// down.
		Application.targetFrameRate = TIMEOUT_GAME_FRAME_2X;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// The slot arrays must exist before anything records units, towers or weapons, including
		// LoadGameState below.
		arrayUnitEnemy = new UnitEnemy[MAX_UNITS];
		arrayUnitEnemyAir = new UnitEnemy[MAX_UNITS_AIR];
		arrayWeapon = new Weapon[MAX_WEAPONS];
		arrayTower = new Tower[MAX_TOWERS];
		// Starts the first FPS sampling window.
		timeleft = updateInterval;

		cameraMain = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		cameraPanel = GameObject.FindGameObjectWithTag("PanelCamera").GetComponent<Camera>();
		autoResizePanel = GameObject.FindGameObjectWithTag("PanelCamera").GetComponent<AutoResizePanel>();

		GameObject panels = GameObject.Find("Panels");
		if (panels != null) {
			// Each panel is placed at a fixed offset from the Panels object and parented to it, so
			// the panels move with that object.
			GameObject panelDown = (GameObject)Instantiate(PanelDownPrefab, new Vector3(panels.transform.position.x, panels.transform.position.y - 9.135037f, panels.transform.position.z + 1f), Quaternion.identity);
			panelDown.transform.parent = panels.transform;
			GameObject panelUp = (GameObject)Instantiate(PanelUpPrefab, new Vector3(panels.transform.position.x, panels.transform.position.y + 8.918777f, panels.transform.position.z + 1f), Quaternion.identity);
			panelUp.transform.parent = panels.transform;
			GameObject panelSetting = (GameObject)Instantiate(PanelSettingPrefab, new Vector3(panels.transform.position.x, panels.transform.position.y, panels.transform.position.z + 1.5f), Quaternion.identity);
			panelSetting.transform.parent = panels.transform;

			// The right panel's x offset follows the main camera's visible width. An orthographic
			// size of 10 at aspect 1.5 gives height 20 and width 30, so the offset is 15 - 3.2 =
			// 11.8.
			float height = 2f * cameraMain.orthographicSize;
			float width = height * cameraMain.aspect;
			float panelRightX	= width / 2f - 3.20f;
			GameObject panelRight = (GameObject)Instantiate(PanelRightPrefab, new Vector3(panels.transform.position.x + panelRightX, panels.transform.position.y + (4.661053f), panels.transform.position.z + 1.5f), Quaternion.identity);
			panelRight.transform.parent = panels.transform;
		}

		// An existing object tagged DataManager is reused; one is instantiated from the prefab
		// only when none exists.
		GameObject go_dataManager = GameObject.FindGameObjectWithTag("DataManager");
		if(go_dataManager == null) {
			go_dataManager = (GameObject)Instantiate(DataManagerPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		}
		if(go_dataManager != null) {
			dataManager = go_dataManager.GetComponent<DataManager>();
		} else {
			Debug.Log("ERROR: Dont create DataManager Object!");
			Debug.Break();
		}

		cameraTransform = cameraMain.transform;
		explosion = GetComponent<Explosion>();
		// LevelData must be initialised and loaded before bytesGrid is copied and before
		// InitEngine reads StartCash, Health and countWaves.
		levelData = GetComponent<LevelData>();
		levelData.InitUnitEnemyData();
		levelData.LoadLevel();
		bytesGrid = levelData.bytesGrid;

		// The PanelCamera object needs at least four AudioSources, in this order: effects, voice,
		// music, tower.
		AudioSource[] audioSources = GameObject.FindGameObjectWithTag("PanelCamera").GetComponents<AudioSource>();
		soundFx = audioSources[0];
		voiceFx = audioSources[1];
		musicFx = audioSources[2];
		towerFx = audioSources[3];
		arrShakePoints = new Vector3[COUNT_POINTS_FOR_SNAKE];

		// The placement grid stays hidden until a tower drag begins.
		mapGridObject = GameObject.FindGameObjectWithTag("MapGrid");
		if(mapGridObject != null) {
			mapGridObject.SetActive(false);
		}

		// Each button's targetObject points at this object, which holds the ButtonClick_*
		// handlers.
		tk2dButton tb;
		tb = GameObject.Find("ButtonExitGame").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("ButtonExitGameSave").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("ButtonRestartLevel").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("ButtonResumeGame").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("Music_Button").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("Sound_Button").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		buttonWave = GameObject.Find("Button_Wave").GetComponent<tk2dButton>();
		tb = GameObject.Find("Button_Speed").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("Button_Options").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("Button_Pause").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("Button_Wave").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("Button_Weak").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("Button_Strong").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		tb = GameObject.Find("Button_Nearest").GetComponent<tk2dButton>();
		tb.targetObject = gameObject;
		button_Activate = GameObject.Find("Button_Activate").GetComponent<tk2dButton>();
		button_Activate.targetObject = gameObject;
		button_Upgrade = GameObject.Find("Button_Upgrade").GetComponent<tk2dButton>();
		button_Upgrade.targetObject = gameObject;
		button_Sale = GameObject.Find("Button_Sale").GetComponent<tk2dButton>();
		button_Sale.targetObject = gameObject;
		button_Flamethrower = GameObject.Find("Button_Flamethrower").GetComponent<tk2dButton>();
		button_Flamethrower.targetObject = gameObject;
		button_Howitzer = GameObject.Find("Button_Howitzer").GetComponent<tk2dButton>();
		button_Howitzer.targetObject = gameObject;
		button_Lightning = GameObject.Find("Button_Lightning").GetComponent<tk2dButton>();
		button_Lightning.targetObject = gameObject;
		button_MachineGun = GameObject.Find("Button_MachineGun").GetComponent<tk2dButton>();
		button_MachineGun.targetObject = gameObject;
		button_Nitrogen = GameObject.Find("Button_Nitrogen").GetComponent<tk2dButton>();
		button_Nitrogen.targetObject = gameObject;
		button_RocketLauncher = GameObject.Find("Button_RocketLauncher").GetComponent<tk2dButton>();
		button_RocketLauncher.targetObject = gameObject;
		sprite_ProgressBar = GameObject.Find("progressUpgrade").GetComponent<tk2dSprite>();
		sprite_ButtonSpeed = GameObject.Find("Button_Speed").GetComponent<tk2dSprite>();
		sprite_ButtonOptions = GameObject.Find("Button_Options").GetComponent<tk2dAnimatedSprite>();
		sprite_ButtonPause = GameObject.Find("Button_Pause").GetComponent<tk2dSprite>();
		sprite_ButtonWave = GameObject.Find("Button_Wave").GetComponent<tk2dAnimatedSprite>();
		buttonWave = GameObject.Find("Button_Wave").GetComponent<tk2dButton>();
		button_Activate = GameObject.Find("Button_Activate").GetComponent<tk2dButton>();
		button_Upgrade = GameObject.Find("Button_Upgrade").GetComponent<tk2dButton>();
		button_Sale = GameObject.Find("Button_Sale").GetComponent<tk2dButton>();
		labelSound = GameObject.Find("labelSound").GetComponent<tk2dTextMesh>();
		labelMusic = GameObject.Find("labelMusic").GetComponent<tk2dTextMesh>();
		labelUpgrade = GameObject.Find("labelUpgrade").GetComponent<tk2dTextMesh>();
		labelActivate = GameObject.Find("labelActivate").GetComponent<tk2dTextMesh>();
		labelSale = GameObject.Find("labelSale").GetComponent<tk2dTextMesh>();
		labelTowerName = GameObject.Find("labelTowerName").GetComponent<tk2dTextMesh>();
		labelTowerInfo = GameObject.Find("labelTowerInfo").GetComponent<tk2dTextMesh>();
		labelNearest = GameObject.Find("labelNearest").GetComponent<tk2dTextMesh>();
		labelStrong = GameObject.Find("labelStrong").GetComponent<tk2dTextMesh>();
		labelWeak = GameObject.Find("labelWeak").GetComponent<tk2dTextMesh>();
		sprite_Flamethrower = GameObject.Find("Button_Flamethrower").GetComponent<tk2dSprite>();
		sprite_Howitzer = GameObject.Find("Button_Howitzer").GetComponent<tk2dSprite>();
		sprite_Lightning = GameObject.Find("Button_Lightning").GetComponent<tk2dSprite>();
		sprite_MachineGun = GameObject.Find("Button_MachineGun").GetComponent<tk2dSprite>();
		sprite_Nitrogen = GameObject.Find("Button_Nitrogen").GetComponent<tk2dSprite>();
		sprite_RocketLauncher = GameObject.Find("Button_RocketLauncher").GetComponent<tk2dSprite>();
		button_Flamethrower = GameObject.Find("Button_Flamethrower").GetComponent<tk2dButton>();
		button_Howitzer = GameObject.Find("Button_Howitzer").GetComponent<tk2dButton>();
		button_Lightning = GameObject.Find("Button_Lightning").GetComponent<tk2dButton>();
		button_MachineGun = GameObject.Find("Button_MachineGun").GetComponent<tk2dButton>();
		button_Nitrogen = GameObject.Find("Button_Nitrogen").GetComponent<tk2dButton>();
		button_RocketLauncher = GameObject.Find("Button_RocketLauncher").GetComponent<tk2dButton>();
		label_Flamethrower = GameObject.Find("label_Flamethrower").GetComponent<tk2dTextMesh>();
		label_Howitzer = GameObject.Find("label_Howitzer").GetComponent<tk2dTextMesh>();
		label_Lightning = GameObject.Find("label_Lightning").GetComponent<tk2dTextMesh>();
		label_MachineGun = GameObject.Find("label_MachineGun").GetComponent<tk2dTextMesh>();
		label_Nitrogen = GameObject.Find("label_Nitrogen").GetComponent<tk2dTextMesh>();
		label_RocketLauncher = GameObject.Find("label_RocketLauncher").GetComponent<tk2dTextMesh>();
		label_Health = GameObject.Find("Label_Health").GetComponent<tk2dTextMesh>();
		label_Info = GameObject.Find("Label_Info").GetComponent<tk2dTextMesh>();
		label_Money = GameObject.Find("Label_Money").GetComponent<tk2dTextMesh>();
		label_Wave = GameObject.Find("Label_Wave").GetComponent<tk2dTextMesh>();
		label_Time = GameObject.Find("Label_Time").GetComponent<tk2dTextMesh>();
		// Normal speed uses a fixed step of 0.04 s, which is 25 game steps per second.
		// ButtonClick_SPEED switches between this and 0.02 s.
		gameSpeedFloat = 1f;
		Time.fixedDeltaTime = 0.04f;
		sprite_ButtonSpeed.spriteId = sprite_ButtonSpeed.GetSpriteIdByName("btn_speed");
		// InitEngine needs the labels, buttons, levelData, dataManager and musicFx resolved above.
		InitEngine();
		sprite_ButtonOptions.Stop();
		sprite_ButtonOptions.spriteId = sprite_ButtonOptions.GetSpriteIdByName("btn_options");

		tk2dTextMesh textMesh = GameObject.Find("labelSound").GetComponent<tk2dTextMesh>();
		if(dataManager.isSound) {
			textMesh.text = "Sound ON";
		} else {
			textMesh.text = "Sound OFF";
		}
		textMesh.Commit();

		tk2dTextMesh textMesh1 = GameObject.Find("labelMusic").GetComponent<tk2dTextMesh>();
		if(dataManager.isMusic) {
			textMesh1.text = "Music ON";
		} else {
			textMesh1.text = "Music OFF";
		}
		textMesh1.Commit();

		// Short-circuit evaluation means LoadGameState runs only when saving is enabled.
		// AddMoneyCount(0) then redraws the money label and the build buttons from the restored
		// MoneyCount without changing it.
		if((dataManager.isSaveStateEnable == true) && (LoadGameState() == true)) {
			AddMoneyCount(0);
			initTowerLabelPanel();
			UnityAnalytics.CustomEvent("LoadGameState", new Dictionary<string, object> {
				{ "currentlevel", dataManager.currentlevel },
				{ "CurrentWave", CurrentWave },
				{ "gameGlobalTime", gameGlobalTime },
				{ "MoneyCount", MoneyCount },
				{ "HealthCurrent", HealthCurrent },
			});
		} else {
			AddMoneyCount(-642);
			AddMoneyCount(-iPrice2 * 100 - 2000);
			UnityAnalytics.CustomEvent("StartLevel", new Dictionary<string, object> {
				{ "currentlevel", dataManager.currentlevel }
			});
		}

		// With ads enabled, the readiness poll starts; otherwise any object tagged UnityAds is
		// destroyed.
		if(dataManager.IS_UNITY_ADS) {
			StartCoroutine(CoroutineCheckGameAds());
		} else {
			var unityAdsObject = GameObject.FindGameObjectWithTag("UnityAds");
			if(unityAdsObject != null) {
				Destroy(unityAdsObject);
			}
		}
	}

	/// <summary>
	/// Leaves isReadyUnityAds untouched when ads are disabled.
	/// </summary>
	private void CheckGameAds() {
		if(dataManager.IS_UNITY_ADS) {
			if(UnityAdsHelper.IsReady(UnityAdsHelper.IdRewardedVideoZone)) {
				isReadyUnityAds = true;
			} else {
				isReadyUnityAds = false;
			}
		}
	}

	/// <summary>
	/// Polls ad readiness every three seconds for as long as this object exists; Unity stops the
	/// coroutine when the object is destroyed.
	/// </summary>
	IEnumerator CoroutineCheckGameAds() {
		while(true) {
			CheckGameAds();
			yield return new WaitForSeconds(3.0f);
		}
	}

	/// <summary>
	/// Resets all per-level state from LevelData and is called by Start and by
	/// ButtonClick_RestartLevel. Afterwards the level waits on wave 1 with isFirstWave set, so
	/// nothing spawns until the wave button is pressed.
	/// </summary>
	void InitEngine() {
		maxCounterSoundExplosionUnit = 80;
		maxCounterSoundExplosionWeapon = 20;
		maxCounterSoundFireWeapon = 45;
		counterSoundExplosionUnit = 0;
		counterSoundExplosionWeapon = 0;
		counterSoundFireWeapon = 0;

		if(mapGridObject == null) {
			mapGridObject = GameObject.FindGameObjectWithTag("MapGrid");
		}
		if(mapGridObject != null) {
			mapGridObject.SetActive(false);
		}
		
		// Both side panels start hidden, and no tower is selected or being dragged.
		rightPanelHide();
		settingPanelHide();
		selectedTower = null;
		selectNumberTower = 0;
		isDrawCursorCreated = false;

		// Money, health and wave count come from the loaded level. A restored game overwrites them
		// later in PlayerDataFromString.
		MoneyCount = levelData.StartCash;
		HealthFull = levelData.Health;
		HealthCurrent = HealthFull;
		CountWaves = levelData.countWaves;
		isEndLevel = false;
		gameCounter = 0;
		// The status is set directly rather than through setButtonNextWaveNone, so the button
		// sprite is not touched here. The first pass of gameLoopCreateUnits then enables the
		// button through setButtonNextWave.
		statusButtonWave = STATUS_BUTTON_WAVE_IS_NONE;
		scores = 0;
		gameGlobalTime = 0;
		secTimeOut = 0;
		countRemoveBoss = 0;
		countLifeAirUnits = 0;
		isFirstWave = true;
		isStartNextWave = false;
		cursorTargetCounter = 0;
		sizeCellPrevUnit = 0;
		isVoiceStartWave = true;
		CurrentWave = 1;
		isPause = false;
		isOptions = false;
		gameLoopBusy = false;

		label_Health.text = "Health " + HealthCurrent.ToString();
		label_Money.text = MoneyCount.ToString() + "$";
		label_Money.Commit();
		label_Health.Commit();
		initTowerLabelPanel();
		showWaveLabel();
		// Path markers are drawn only for a fresh level; a restored level skips them.
		if(dataManager.isSaveStateEnable == false) {
			drawPathUnits();
		}
		isCheckTowerBusy = false;

		// The clip is reset here because victory swaps in MUSIC_FINAL with looping turned off.
		musicFx.clip = MUSIC_CLIP;
		musicFx.loop = true;
		if(dataManager.isMusic) {
			musicFx.Play();
		}
		updateSystemTime();
		// Opens the gates in FixedUpdate and gameLoopCreateUnits.
		isInitEngine = true;
	}

	/// <summary>
	/// Clears the time label. FixedUpdate calls this once per explosion-counting window.
	/// </summary>
	void updateSystemTime() {
		label_Time.text = string.Empty;
		label_Time.Commit();
	}

	/// <summary>
	/// Per-frame work: the escape key, camera shake, FPS sampling, the hellfire label, tower
	/// placement by drag, and the options button animation.
	/// </summary>
	void Update() {
		// Escape toggles the options panel exactly as the options button does.
		if(Input.GetKeyUp(KeyCode.Escape)) {
			ButtonClick_OPTIONS();
		}

		// Starts a shake with 20 positions, each jittered by up to 0.5 world units around the
		// current camera position.
		if(isSnake && iCounterSnake == 0) {
			isSnake = false;
			for(int i = 0; i < COUNT_POINTS_FOR_SNAKE; i++) {
				// The shake offsets are clamped to the 64 by 48 world so the camera never shows
				// past the map edges. The panel margins widen the allowed vertical range.
				Vector3 newPosition = new Vector3(cameraTransform.position.x + UnityEngine.Random.Range(-0.5f, 0.5f), cameraTransform.position.y + UnityEngine.Random.Range(-0.5f, 0.5f), cameraTransform.position.z);
				float bottomDown = 1.35f * cameraMain.orthographicSize / 10;
				float bottomUp = 1.80f * cameraMain.orthographicSize / 10;
				float height = 2f * cameraMain.orthographicSize;
				float width = height * cameraMain.aspect;
				float xMin	= width / 2f;
				float xMax	= 64.0f - width / 2f;
				float yMax	= 48.0f - height / 2f + bottomDown;
				float yMin	= height / 2f - bottomUp;
				if(newPosition.x < xMin) {
					newPosition.x = xMin;
				}
				if(newPosition.x > xMax) {
					newPosition.x = xMax;
				}
				if(newPosition.y < yMin) {
					newPosition.y = yMin;
				}
				if(newPosition.y > yMax) {
					newPosition.y = yMax;
				}
				arrShakePoints[i] = newPosition;
			}
			iCounterSnake = COUNT_POINTS_FOR_SNAKE;
		}
		if(iCounterSnake != 0) {
			// Positions are applied from last to first, one per frame. A shake therefore lasts 20
			// rendered frames, and the camera stays at arrShakePoints[0] afterwards.
			cameraTransform.position = arrShakePoints[iCounterSnake - 1];
			iCounterSnake--;
		}

		//show FPS
		timeleft = timeleft - Time.deltaTime;
		// Each frame adds its own rate scaled by timeScale, and after 0.5 s the average is
		// published. Thirty frames of 1/60 s add 60 apiece, giving an FPS of 60.
		accum = accum + (Time.deltaTime > 0 ? Time.timeScale/Time.deltaTime : 0);
		++frames;
		if(timeleft <= 0.0d) {
			FPS = accum/frames;
			timeleft = updateInterval;
			accum = 0;
			frames = 0;
		}

		// Keeps the hellfire percentage live while a tower is selected.
		if(selectedTower != null) {
			updateActivate();
		}

		// Drag-to-place. While mouse button 0 is held, the first frame creates the chosen tower
		// under the cursor and shows the grid; later frames move it and recolour its radius. On
		// release, a valid spot charges the tower's Price, starts construction and records the
		// tower; an invalid spot destroys it.
		if(selectNumberTower != 0 && isCheckTowerBusy == false) {
	        isCheckTowerBusy = true;
			if(Input.GetMouseButton(0)) {
				Vector3 point = Input.mousePosition;
	            // The screen point is projected with Z_LAYER_TOWER as its depth, and the resulting
	            // z is then replaced by Z_LAYER_TOWER.
	            Vector3 newPoint = cameraMain.ScreenToWorldPoint(new Vector3(point.x, point.y, Z_LAYER_TOWER));
				if(createdTowerObject == null) {
					createdTowerObject = (GameObject)Instantiate(TowerPrefab[selectNumberTower - TOWER_TYPE_BASE - 1], new Vector3(newPoint.x, newPoint.y, Z_LAYER_TOWER), Quaternion.identity);
					createdTowerObject.transform.parent = transform;
					createdTower = createdTowerObject.GetComponent<Tower>();
					createdTower.UnitType = selectNumberTower;
					createdTower.mountNumberPrefab = levelData.mountNumberPrefab;
					createdTower.Init();
					// The preview becomes selectedTower at once, so the hellfire label follows it
					// during the drag.
					selectedTower = createdTower;
					mapGridObject.SetActive(true);
				} else {
					createdTower.transform.position = new Vector3(newPoint.x, newPoint.y, Z_LAYER_TOWER);
					// centerFloat is kept in game points (world position times scalePoints)
					// because the overlap and grid checks work in those units.
					createdTower.centerFloat = new Vector2(createdTower.transform.position.x * scalePoints, createdTower.transform.position.y * scalePoints);
					checkSetTowerOnMap(createdTower);
				}
			} else {
				if(createdTowerObject != null && createdTower != null && selectNumberTower != 0) {
					// checkSetTowerOnMap returns false when the spot is free, so false here means
					// the tower is placed.
					if(checkSetTowerOnMap(createdTower) == false) {
						playSound(SOUND_PLACEMENT);
						AddMoneyCount(-(int)createdTower.Price);
						// Construction starts through the same status value that the upgrade
						// button sets.
						createdTower.isUpgrade = UPGRADE_STATUS_BEGIN;
						createdTower.isEnable = true;
						setTowerArray(createdTower);
						BoxCollider bc = createdTower.GetComponentInChildren<BoxCollider>();
						// The placed tower's collider grows by half in x and y, so a 2 by 2 box
						// becomes 3 by 3.
						bc.size = new Vector3(bc.size.x * 1.5f, bc.size.y * 1.5f, bc.size.z);
					} else {
						playSound(SOUND_INVALID_SELECTED);
						Destroy(createdTowerObject);
					}

				}
				// The drag state is cleared on every release, even when no tower was created.
				createdTowerObject = null;
				createdTower = null;
				selectNumberTower = 0;
				mapGridObject.SetActive(false);
			}
	        isCheckTowerBusy = false;
		}
		// The options button animates while an ad is ready and options are closed. Otherwise it is
		// stopped and reset to its still sprite every frame.
		if(isReadyUnityAds == true) {
			if((isOptions == false) && (!sprite_ButtonOptions.isPlaying())) {
				sprite_ButtonOptions.Play();
			}
		} else {
			if((sprite_ButtonOptions.isPlaying())) {
				sprite_ButtonOptions.Stop();
			}
			sprite_ButtonOptions.spriteId = sprite_ButtonOptions.GetSpriteIdByName("btn_options");
		}
	}

	/// <summary>
	/// Past the last wave the label is left unchanged, so it keeps showing the final "N/N".
	/// </summary>
	void showWaveLabel() {
		if(CurrentWave <= CountWaves) {
			label_Wave.text = "Wave " + CurrentWave.ToString() + "/" + CountWaves.ToString();
			label_Wave.Commit();
		}
	}

	/// <summary>
	/// Warns of the next wave that uses path 0. With CurrentWave 4 and path 0 first used by wave 6,
	/// the gap is 2 and the label reads "AIR raid in 2 waves". A gap of 0 or more than 3 clears the
	/// label, and finding no such wave leaves it alone. Either write happens only when label_Info
	/// holds fewer than two characters, so a running countdown is never overwritten.
	/// </summary>
	private void showAirRaid() {
		int wavesToAirRaid = -1;
		for(int i = CurrentWave; i <= CountWaves; i++) {
			// GetTheWavesPath takes a 0-based wave index, hence i - 1.
			if(levelData.GetTheWavesPath(i - 1, 0) == 1) {
				wavesToAirRaid = i - CurrentWave;
				break;
			}
		}
		if(wavesToAirRaid != -1) {
			if(wavesToAirRaid != 0 && wavesToAirRaid <= 3) {
				string strLabel = "";
				if(wavesToAirRaid != 1) {
					strLabel = "AIR raid in " + wavesToAirRaid.ToString() + " waves";
				} else {
					strLabel = "AIR raid in 1 wave";
				}
				if(label_Info.text.Length < 2) {
					label_Info.color = new Color(235.0f / 255.0f, 220.0f / 255.0f, 143.0f / 255.0f);
					label_Info.text = strLabel;
					label_Info.Commit();
				}
			} else {
				if(label_Info.text.Length < 2) {
					label_Info.text = string.Empty;
					label_Info.Commit();
				}
			}
		}
	}

	/// <summary>
	/// First-free-slot insert; when every slot is taken, the unit is not recorded.
	/// </summary>
	void setUnitEnemyArray(UnitEnemy unitEnemyItem, bool isAir) {
		if(isAir == false) {
			for(int i = 0; i < arrayUnitEnemy.Length; i++) {
				if(arrayUnitEnemy[i] == null) {
					arrayUnitEnemy[i] = unitEnemyItem;
					break;
				}
			}
		} else {
			for(int i = 0; i < arrayUnitEnemyAir.Length; i++) {
				if(arrayUnitEnemyAir[i] == null) {
					arrayUnitEnemyAir[i] = unitEnemyItem;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Removes by reference and picks the array from the unit's own isAir flag, so that flag must
	/// match the array the unit was inserted into.
	/// </summary>
	public void clearUnitEnemyArray(UnitEnemy unitEnemyItem) {
		if(unitEnemyItem.isAir == false) {
			for(int i = 0; i < arrayUnitEnemy.Length; i++) {
				if(arrayUnitEnemy[i] == unitEnemyItem) {
					arrayUnitEnemy[i] = null;
					break;
				}
			}
		} else {
			for(int i = 0; i < arrayUnitEnemyAir.Length; i++) {
				if(arrayUnitEnemyAir[i] == unitEnemyItem) {
					arrayUnitEnemyAir[i] = null;
					break;
				}
			}
		}
	}
	
	public void setWeaponArray(Weapon weaponItem) {
		for(int i = 0; i < arrayWeapon.Length; i++) {
			if(arrayWeapon[i] == null) {
				arrayWeapon[i] = weaponItem;
				break;
			}
		}
	}
	
	/// <summary>
	/// Live count across both arrays. gameLoopCreateUnits treats 0 as the wave being cleared.
	/// </summary>
	int getLengthArrayUnitEnemy() {
		int cntLen = 0;
		for(int i = 0; i < arrayUnitEnemy.Length; i++) {
			if(arrayUnitEnemy[i] != null) {
				cntLen++;
			}
		}
		for(int i = 0; i < arrayUnitEnemyAir.Length; i++) {
			if(arrayUnitEnemyAir[i] != null) {
				cntLen++;
			}
		}
		return cntLen;
	}

	/// <summary>
	/// Reports whether any live unit in the path's array covers a start point of that path; a
	/// covered start holds back the spawn counter. The start point is drawn at random from the four
	/// alternatives for each unit checked. A 30 by 40 unit has a 50-point diagonal, so it blocks a
	/// start point closer than 25 game points to its centre.
	/// </summary>
	bool isCollisionUnits(int indexOfPath) {
		bool isCollision = false;
		UnitEnemy unitEnemyItem = null;
		UnitEnemy[] array = arrayUnitEnemyAir;
		// Path 0 is checked against air units, every other path against ground units.
		if(indexOfPath != 0) {
			array = arrayUnitEnemy;
		}
		for(int i = 0; i < array.Length; i++) {
			if(array[i] == null) {
				continue;
			}
			unitEnemyItem = array[i];
			if(unitEnemyItem.isRemove == true) {
				continue;
			}
			int selectedPathRandom = UnityEngine.Random.Range(0, MAX_ALTERNATIVE_PATH);
			Vector2 point2 = levelData.PathMap[indexOfPath, selectedPathRandom].PointsPath[0];
			float radius = unitEnemyItem.width * unitEnemyItem.width + unitEnemyItem.height * unitEnemyItem.height;
			radius = Mathf.Sqrt(radius) / 2.0f;
			if(checkR(unitEnemyItem.centerFloat, point2, radius)) {
				isCollision = true;
				break;
			}
		}
		return isCollision;
	}
	
	/// <summary>
	/// First-free-slot insert for towers. checkSetTowerOnMap only sees towers recorded here.
	/// </summary>
	void setTowerArray(Tower towerItem) {
		for(int i = 0; i < arrayTower.Length; i++) {
			if(arrayTower[i] == null) {
				arrayTower[i] = towerItem;
				break;
			}
		}
	}

	/// <summary>
	/// Runs once per fixed step from FixedUpdate. When gameCounter equals TIME_WAIT_NEXT_WAVE the
	/// step spawns units for the current wave; otherwise it draws cursors for the upcoming wave. It
	/// then runs the between-wave countdown and wave button state, and advances the wave once
	/// gameCounter passes TIME_WAIT_NEXT_WAVE.
	/// </summary>
	void gameLoopCreateUnits() {
		if(!isInitEngine) {
			return;
		}
		if(isEndLevel) {
			return;
		}
		if(isPause == true) {
			return;
		}
		if(isOptions == true) {
			return;
		}
		if(gameLoopBusy) {
			return;
		}
		// Held true for the whole step. The spawn loop clears it whenever any path is still
		// waiting, which ends the step right after the air-raid check.
		gameLoopBusy = true;

		int[] arrayUnitType = null;
		int[] arrayUnitInterval = null;
		int[] arrayUnitCount = null;

		// Spawn phase. For each path active in this wave, the entry at currentIndex names a unit
		// type. The path's gameTimeCounter climbs by one per step while its start point is clear,
		// and one unit spawns when it reaches the entry's interval.
		if(gameCounter == TIME_WAIT_NEXT_WAVE) {//time wait next wave
			for(int pathIndex = 0; pathIndex < levelData.CountPathLevel; pathIndex++) {
				if(levelData.GetTheWavesPath(CurrentWave - 1, pathIndex) == 0) {
					continue;
				}
				//step up 1.
				arrayUnitType = levelData.arrayWaves[pathIndex].UnitType;
				arrayUnitInterval = levelData.arrayWaves[pathIndex].UnitInterval;
				arrayUnitCount = levelData.arrayWaves[pathIndex].UnitCount;
				int index = levelData.arrayWaves[pathIndex].currentIndex;
				// A type of 0 or less ends this path's list for the wave; such a path neither
				// spawns nor waits.
				TypeUnitsCreate = arrayUnitType[index];
				//step up 2
				if(TypeUnitsCreate > 0) {
					// When the counter reaches the interval it is reset by subtracting the
					// interval, one unit spawns, and the index moves to the next entry.
					if(levelData.arrayWaves[pathIndex].gameTimeCounter == arrayUnitInterval[index]) {
						levelData.arrayWaves[pathIndex].gameTimeCounter -= arrayUnitInterval[index];
						levelData.arrayWaves[pathIndex].currentIndex++;

						UnitEnemy unitEnemyItem = null;
						bool isAir = false;
						switch(TypeUnitsCreate) {
							case UNIT_TYPE_AIR_1:
							case UNIT_TYPE_AIR_2:
							case UNIT_TYPE_AIR_3:
							case UNIT_TYPE_AIR_4:
							case UNIT_TYPE_AIR_5:
							isAir = true;
							break;
						}
						// Each unit picks one of the four alternative routes at random.
						unitEnemyItem = createUnitEnemy(TypeUnitsCreate, pathIndex, UnityEngine.Random.Range(0, MAX_ALTERNATIVE_PATH));
						if(unitEnemyItem != null) {
							sizeCellPrevUnit = unitEnemyItem.width;
							if(unitEnemyItem.height > sizeCellPrevUnit) {
								sizeCellPrevUnit = unitEnemyItem.height;
							}
							if(TypeUnitsCreate != UNIT_TYPE_1 && TypeUnitsCreate != UNIT_TYPE_2) {
								sizeCellPrevUnit = sizeCellPrevUnit * M_PI_2;
							}
							setUnitEnemyArray(unitEnemyItem, isAir);
							if(isAir) {
								countLifeAirUnits++;
							}
						}
						// UnitCount repeats an entry: while the count is still nonzero after the
						// decrement, currentIndex steps back. An entry with count 3 and interval
						// 20 spawns three units at least 20 steps apart and leaves its count at 0
						// in levelData. A count of 0 spawns once.
						if(arrayUnitCount[index] != 0) {
							arrayUnitCount[index]--;
							if(arrayUnitCount[index] != 0) {
								levelData.arrayWaves[pathIndex].currentIndex--;
							}
						}
					} else {
						// While a live unit covers the start point the counter does not climb, so
						// a crowded start delays the next spawn.
						bool isCollision = isCollisionUnits(pathIndex);
						if(isCollision == false) {
							levelData.arrayWaves[pathIndex].gameTimeCounter++;
						}
						// Clearing the flag ends the step early, so the wave cannot be judged
						// finished while any path still waits to spawn.
						gameLoopBusy = false;
						continue;
					}
				}
			}
		} else if(cursorTargetCounter == 0 && CurrentWave < CountWaves) {
			if(isDrawCursorCreated == false) {
				for(int pathIndex = 0; pathIndex < levelData.CountPathLevel; pathIndex++) {
					if(levelData.GetTheWavesPath(CurrentWave - 1, pathIndex) == 0) {
						continue;
					}
					drawCursor(pathIndex);
				}
				cursorTargetCounter = MAX_COUNTER_CURSOR_TARGET;
				isDrawCursorCreated = true;
			}
		}

		// Live enemies across both arrays, counted once and reused below.
		int lenArrayUnitEnemy = getLengthArrayUnitEnemy();

		if(lenArrayUnitEnemy == 0 || isStartNextWave) {
			showAirRaid();
		}
		if(gameLoopBusy == false) {
			return;
		}
		// No enemies left. The counter climbs only after the first wave has started. A pending
		// wave request jumps the counter to TIME_WAIT_NEXT_WAVE, which starts spawning on the next
		// step, and on the very first wave it also fades the path markers.
		if(lenArrayUnitEnemy == 0) {
			if(isFirstWave == false) {
				gameCounter++;
			}
			if(isStartNextWave) {
				isStartNextWave = false;
				gameCounter = TIME_WAIT_NEXT_WAVE;
				label_Info.text = string.Empty;
				label_Info.Commit();
				setButtonNextWaveNone();
				showWaveLabel();
				showAirRaid();
				if(isFirstWave) {
					clearPathUnits();
				}
				isFirstWave = false;
			} else {
				// Countdown text. The label is redrawn only when the whole-second value changes.
				// At 1 second the closing sound plays and the button locks; before that, each tick
				// plays a quieter sound and keeps the button available.
				if(levelData.countWaves >= CurrentWave) {
					if(isFirstWave == false) {
						// Integer division: a gameCounter of 300 gives 1, while 301 to 330 give 0,
						// which clears the label.
						int sec = (TIME_WAIT_NEXT_WAVE - gameCounter) / TIMEOUT_GAME_FRAME;
						if(sec > 0) {
							if(secTimeOut != sec) {
								secTimeOut = sec;
								string strLabel = "";
								if(sec != 1) {
									strLabel = "Next wave in " + sec.ToString() + " seconds";
								} else {
									strLabel = "Next wave in 1 second";
								}
								label_Info.color = new Color(167.0f / 255.0f, 160.0f / 255.0f, 127.0f / 255.0f);
								label_Info.text = strLabel;
								label_Info.Commit();

								if(secTimeOut == 1) {
									playSound(SOUND_TIMEOUT_END);
									setButtonNextWaveNone();
								} else {
									playSound(SOUND_TIMEOUT, 0.5f);
									setButtonNextWave();
								}
							}
						} else {
							label_Info.text = string.Empty;
							label_Info.Commit();
							showWaveLabel();
							setButtonNextWaveNone();
						}
					} else {
						// Before the first wave the info label is cleared, and the wave button is
						// enabled once, guarded by isVoiceStartWave.
						label_Info.color = new Color(167.0f / 255.0f, 160.0f / 255.0f, 127.0f / 255.0f);
						label_Info.text = string.Empty;
						label_Info.Commit();
						if(isVoiceStartWave) {
							isVoiceStartWave = false;
							setButtonNextWave();
						}
					}
				}
			}
		} else {
			// Enemies are still alive but the next wave was requested. Setting the counter one
			// past TIME_WAIT_NEXT_WAVE forces the advance below in this same step, and the advance
			// then jumps straight to the spawn phase, so the new wave overlaps the old one.
			if(isStartNextWave) {
				gameCounter = 331;
			}
		}

		// A path counts as not empty while the entry at its currentIndex has a positive type. An
		// index past the end of its list counts as empty.
		bool isPathEmpty = true;

		for(int pathIndex = 0; pathIndex < levelData.CountPathLevel; pathIndex++) {
			if(levelData.GetTheWavesPath(CurrentWave - 1, pathIndex) == 0) {
				continue;
			}
			arrayUnitType = levelData.arrayWaves[pathIndex].UnitType;
			arrayUnitInterval = levelData.arrayWaves[pathIndex].UnitInterval;
			arrayUnitCount = levelData.arrayWaves[pathIndex].UnitCount;
			int index = levelData.arrayWaves[pathIndex].currentIndex;
			if(arrayUnitType.Length <= index) {
				continue;
			}
			TypeUnitsCreate = arrayUnitType[index];
			if(TypeUnitsCreate > 0) {
				isPathEmpty = false;
			}
		}
		// Once every active path has run out and the first wave is over, the wave button stays
		// available while a later wave exists, so the player may call the next wave early.
		if(isPathEmpty && (isFirstWave == false)) {
			if(levelData.countWaves >= CurrentWave + 1) {
				setButtonNextWave();
			} else {
				setButtonNextWaveNone();
				label_Info.text = string.Empty;
				label_Info.Commit();
			}
		}

		// Wave advance. Each path active in the finished wave steps its currentIndex past the
		// entry that ended its list, CurrentWave moves on, and cursors may be drawn again.
		if(TIME_WAIT_NEXT_WAVE < gameCounter) {//add 330 timeout start wave
			gameCounter = 0;
			for(int pathIndex = 0; pathIndex < levelData.CountPathLevel; pathIndex++) {
				if(levelData.GetTheWavesPath(CurrentWave - 1, pathIndex) == 0) {
					continue;
				}
				levelData.arrayWaves[pathIndex].currentIndex++;
			}
			CurrentWave++;
			isDrawCursorCreated = false;
			// The voice line is skipped before the first wave and when the last wave begins.
			if(isFirstWave == false && CurrentWave < CountWaves) {
				playVoice(VOICE_NEXT_WAVE);
			}
			// A request carried into the advance skips the countdown entirely.
			if(isStartNextWave) {
				gameCounter = TIME_WAIT_NEXT_WAVE;
				isStartNextWave = false;
				label_Info.text = string.Empty;
				label_Info.Commit();
				setButtonNextWaveNone();
				showWaveLabel();
				showAirRaid();
			}
			// Victory needs both conditions: the wave number is past the last wave, and no enemy
			// was recorded when the step began. gameLoopBusy stays true afterwards, so the loop
			// never runs again.
			if(CurrentWave > levelData.countWaves) {
				if(lenArrayUnitEnemy == 0) {
					musicFx.clip = MUSIC_FINAL;
					musicFx.loop = false;
					if(dataManager.isMusic) {
						musicFx.Play();
					}
					gameStartNextLevel();
					gameLoopBusy = true;
					return;
				}
			}
		}
		gameLoopBusy = false;
	}

	/// <summary>
	/// Locks the wave button and shows its inactive sprite; repeated calls do nothing.
	/// </summary>
	public void setButtonNextWaveNone() {
		if(statusButtonWave != STATUS_BUTTON_WAVE_IS_NONE) {
			statusButtonWave = STATUS_BUTTON_WAVE_IS_NONE;
			buttonWave.enabled = false;
			sprite_ButtonWave.spriteId = sprite_ButtonWave.GetSpriteIdByName("btn_wave_i");
		}
	}
	/// <summary>
	/// Unlocks the wave button and shows its active sprite; repeated calls do nothing.
	/// </summary>
	public void setButtonNextWave() {
		if(statusButtonWave != STATUS_BUTTON_WAVE_IS_NEXT_WAVE) {
			statusButtonWave = STATUS_BUTTON_WAVE_IS_NEXT_WAVE;
			buttonWave.enabled = true;
			sprite_ButtonWave.spriteId = sprite_ButtonWave.GetSpriteIdByName("btn_wave");
		}
	}
	void gameLoopCreateUnitsDebug () {
		HealthCurrent = 9999;
		MoneyCount = 9999;
		frameCounter++;
		if(frameCounter > 80) {
			frameCounter = 0;
		}
		else{
			return;
		}

		setUnitEnemyArray(createUnitEnemy(UnityEngine.Random.Range (4, 4), 1, UnityEngine.Random.Range (0, MAX_ALTERNATIVE_PATH)), false);
	}

	/// <summary>
	/// Spawns unitCount ground units around unitEnemy, copying its path, route, target and progress
	/// counters so each child follows the same course. Offsets use the integer Random.Range(-40,
	/// 40), so each child lands -40 to 39 game points from the parent on each axis. Each child gets
	/// a start delay of 30 to 99 steps, a delay factor between 0.3 and 1, and a score of 0.
	/// </summary>
	public void createUnitOfUnit(UnitEnemy unitEnemy, int unitType, int unitCount) {
		for(int i = 0; i < unitCount; i++) {
			UnitEnemy unitEnemyItem = createUnitEnemy(unitType, unitEnemy.selectedPath, unitEnemy.selectedPathRandom);
			Vector2 newCenter = new Vector2(unitEnemy.centerFloat.x + UnityEngine.Random.Range(-40, 40), unitEnemy.centerFloat.y + UnityEngine.Random.Range(-40, 40));
			unitEnemyItem.delayCounter = UnityEngine.Random.Range(30, 100);
			unitEnemyItem.delayFactorCurrent = UnityEngine.Random.Range(0.3f, 1);
			unitEnemyItem.centerFloat = newCenter;
			unitEnemyItem.myTransform.position = new Vector3(unitEnemyItem.centerFloat.x / scalePoints, unitEnemyItem.centerFloat.y / scalePoints, unitEnemy.myTransform.position.z);
			unitEnemyItem.TargetCoordinateFloat = unitEnemy.TargetCoordinateFloat;
			unitEnemyItem.score = 0;
			unitEnemyItem.counterAir = unitEnemy.counterAir;
			unitEnemyItem.counter = unitEnemy.counter;

			unitEnemyItem.typeSourceUnit = unitEnemy.typeSourceUnit;
			unitEnemyItem.selectedPath = unitEnemy.selectedPath;
			unitEnemyItem.selectedPathRandom = unitEnemy.selectedPathRandom;

			// Damage applied in advance. It is normally 0 to HealthFull/2 - 1. When the parent was
			// hit by a lightning or flamethrower tower, a third of HealthFull is added and the
			// total is capped one below current health: HealthFull 90 gives 30 to 74, and with
			// HealthCurrent 60 a roll of 70 becomes 59.
			float randDamage = 0f;
			if(unitEnemy.typeSourceUnit != TOWER_LIGHTNING && unitEnemy.typeSourceUnit != TOWER_FLAMETHROWER) {
				randDamage = UnityEngine.Random.Range(0, (int)(unitEnemyItem.HealthFull / 2));
			} else {
				randDamage = UnityEngine.Random.Range(0, (int)(unitEnemyItem.HealthFull / 2));
				randDamage = randDamage + unitEnemyItem.HealthFull / 3;
				if(randDamage > unitEnemyItem.HealthCurrent) {
					randDamage = unitEnemyItem.HealthCurrent - 1;
				}
			}
			unitEnemyItem.randDamage = randDamage;
			// Children always go into the ground array.
			setUnitEnemyArray(unitEnemyItem, false);
		}
	}

	/// <summary>
	/// Instantiates the unit prefab under this object, numbers it with the ever-increasing
	/// countUnits, sets its type and route, and runs Init. It does not record the unit; callers
	/// pass it to setUnitEnemyArray.
	/// </summary>
	UnitEnemy createUnitEnemy(int UnitType, int selectedPath, int selectedPathRandom) {
		countUnits++;
		GameObject newObject;
		newObject = (GameObject)Instantiate(unitEnemyPrefab, new Vector3(0, 0, Z_LAYER_UNIT), Quaternion.identity);
		newObject.transform.parent = transform;
		UnitEnemy unitEnemyItem = (UnitEnemy)newObject.GetComponent("UnitEnemy");
		unitEnemyItem.UnitType = UnitType;
		unitEnemyItem.unitNumber = countUnits;
		unitEnemyItem.selectedPathRandom = selectedPathRandom;
		unitEnemyItem.selectedPath = selectedPath;
		unitEnemyItem.Init();
		return unitEnemyItem;
	}

	/// <summary>
	/// Fixed-step driver. The explosion window and the time label run even while paused. Everything
	/// else, including the game clock and gameLoopCreateUnits, stops during pause or options and
	/// before init.
	/// </summary>
	void FixedUpdate() {
		// More than three explosions counted in countExplosionForSnake within one 31-step window
		// (30 counting steps and one reset step) request a camera shake.
		if(counterExplosionTimer < TIMEOUT_GAME_FRAME) {
			counterExplosionTimer++;
		} else {
			if(countExplosionForSnake > 3) {
				isSnake = true;
			}
			counterExplosionTimer = 0;
			countExplosionForSnake = 0;
			updateSystemTime();
		}

		if(isPause == true) {
			return;
		}
		if(isOptions == true) {
			return;
		}
		if(!isInitEngine) {
			return;
		}
		// After victory, the level waits for the final music to finish, then reports the result
		// and leaves for the level scene.
		if(isEndLevel) {
			if(!musicFx.isPlaying) {
				isInitEngine = false;
				UnityAnalytics.CustomEvent("Victory", new Dictionary<string, object> {
					{ "currentlevel", dataManager.currentlevel },
					{ "CurrentWave", CurrentWave },
					{ "gameGlobalTime", gameGlobalTime },
					{ "MoneyCount", MoneyCount },
					{ "HealthCurrent", HealthCurrent },
				});
				ButtonClick_ExitGame();
			}
			return;
		}
		// Health reaching 0 ends the level and opens the options panel. SubHealth subtracts the
		// whole damage while health is positive, so health may step below 0; that ends it too.
		if(HealthCurrent <= 0) {
			isEndLevel = true;
			RemoveAllElementsOnMap();
			ButtonClick_OPTIONS();
			UnityAnalytics.CustomEvent("GameOver", new Dictionary<string, object> {
				{ "currentlevel", dataManager.currentlevel },
				{ "CurrentWave", CurrentWave },
				{ "gameGlobalTime", gameGlobalTime },
				{ "MoneyCount", MoneyCount },
				{ "HealthCurrent", HealthCurrent },
			});
		}

		// The time bonus measures this counter, not wall time, so double speed reaches the same
		// count in half the real time.
		gameGlobalTime++;
		gameLoopCreateUnits();
		// The cursor countdown begins only after the first wave has been started.
		if(cursorTargetCounter != 0 && isFirstWave == false) {
			if(isPause == false) {
				cursorTargetCounter--;
			}
			if(cursorTargetCounter == 0) {
				GameObject[] listObjectsDestroy = GameObject.FindGameObjectsWithTag("CursorPath");
				for(int i = 0; i < listObjectsDestroy.Length; i++) {
					Destroy(listObjectsDestroy[i]);
				}
			}
		}
	}

	/// <summary>
	/// Receives a tower's sprite object; the Tower component sits on its parent. While another
	/// tower is selected, a new tap is ignored.
	/// </summary>
	void selectedTowerHandler(GameObject spriteTowerObject) {
		if(isEndLevel) {
			return;
		}
		if(isOptions == true) {
			return;
		}
		if(selectedTower != null) {
			return;
		}
		Transform parent = spriteTowerObject.transform.parent;
		GameObject towerGO = parent.gameObject;
		selectedTower = towerGO.GetComponent<Tower>();
		ShowTowerInfo();
		selectedTower.isShowRadius = true;
		playSound(SOUND_BUTTON_TOWER_SELECTED);
	}

	/// <summary>
	/// An UpgradeStage above 0 means an upgrade finished; otherwise construction finished. The
	/// panel refreshes only if this tower is still selected.
	/// </summary>
	void upgradeCompleteHandler(Tower tower) {
		if(tower.UpgradeStage > 0) {
			playVoice(VOICE_UPDATE_COMPLETE);
		} else {
			playVoice(VOICE_CONSTRUCTION_COMPLETE);
		}

		if(selectedTower == tower) {
			ShowTowerInfo();
		}
	}

	/// <summary>
	/// Inverts the progress ratio: counterAbilityProgress 30 of 120 gives 25, shown as "HELLFIRE
	/// 75%". A progress of 0 shows 100%, the point at which ShowTowerInfo enables the button.
	/// </summary>
	void updateActivate() {
		if(selectedTower != null) {
			int percentProg = (int)((float)selectedTower.counterAbilityProgress / selectedTower.MaxCounterAbilityProgress * 100.0f);
			percentProg = 100 - percentProg;
			labelActivate.text = "HELLFIRE " + percentProg.ToString() + "%";
			labelActivate.Commit();
		}
	}

	/// <summary>
	/// Redraws the right panel for selectedTower and opens it; a removed tower is skipped.
	/// </summary>
	void ShowTowerInfo() {
		if(selectedTower != null && (selectedTower.isRemove == false)) {
			Color clr = new Color(129.0f / 255.0f, 124.0f / 255.0f, 108.0f / 255.0f);
			Color clrActive = new Color(228.0f / 255.0f, 190.0f / 255.0f, 126.0f / 255.0f);

			// While isUpgrade is nonzero (construction or upgrade in progress), the tower cannot
			// be sold.
			if(selectedTower.isUpgrade != 0) {
				labelSale.color = clr;
				button_Sale.enabled = false;
			} else {
				labelSale.color = new Color(180.0f / 255.0f, 180.0f / 255.0f, 180.0f / 255.0f);
				button_Sale.enabled = true;
			}
			int price = (int)(selectedTower.Price * COEFFICIENT_SALE);
			labelSale.text = "Sell " + price.ToString() + " $";
			labelSale.Commit();

			// The ability can be fired only when it is off, the tower is not upgrading, and
			// counterAbilityProgress is back to 0.
			if(selectedTower.isEnableAbility == false && selectedTower.isUpgrade == 0 && selectedTower.counterAbilityProgress == 0) {
				Color clrPrice = new Color(223.0f / 255.0f, 63.0f / 255.0f, 63.0f / 255.0f);
				labelActivate.color = clrPrice;
				button_Activate.enabled = true;
			} else {
				labelActivate.color = clr;
				button_Activate.enabled = false;
			}
			labelActivate.Commit();

			// The upgrade button is live only with a further stage left, a positive price, enough
			// money, no upgrade running and the ability off. A price of 0 or the top stage blanks
			// the label; any other failed condition greys it.
			if(selectedTower.MaxUpgradeValue > selectedTower.UpgradeStage
				&& selectedTower.PriceUpgrade > 0
				&& MoneyCount >= selectedTower.PriceUpgrade
				&& selectedTower.isUpgrade == 0
				&& !selectedTower.isEnableAbility) {
				labelUpgrade.color = clrActive;
				button_Upgrade.enabled = true;
			} else if(selectedTower.PriceUpgrade == 0 || selectedTower.MaxUpgradeValue == selectedTower.UpgradeStage) {
				labelUpgrade.text = string.Empty;
				button_Upgrade.enabled = false;
			} else {
				labelUpgrade.color = clr;
				button_Upgrade.enabled = false;
			}

			// Stages 1 to 4 each pick a progress bar sprite, -1 and 0 hide the bar, and any other
			// value leaves it as it was.
			switch(selectedTower.UpgradeStage) {
				case -1:
				case 0:
				sprite_ProgressBar.gameObject.SetActive(false);
				break;

				case 1:
				sprite_ProgressBar.spriteId = sprite_ProgressBar.GetSpriteIdByName("progressbarUpgrade1");
				sprite_ProgressBar.gameObject.SetActive(true);
				break;

				case 2:
				sprite_ProgressBar.spriteId = sprite_ProgressBar.GetSpriteIdByName("progressbarUpgrade2");
				sprite_ProgressBar.gameObject.SetActive(true);
				break;

				case 3:
				sprite_ProgressBar.spriteId = sprite_ProgressBar.GetSpriteIdByName("progressbarUpgrade3");
				sprite_ProgressBar.gameObject.SetActive(true);
				break;

				case 4:
				sprite_ProgressBar.spriteId = sprite_ProgressBar.GetSpriteIdByName("progressbarUpgrade");
				sprite_ProgressBar.gameObject.SetActive(true);
				break;
			}

			if(selectedTower.MaxUpgradeValue > selectedTower.UpgradeStage) {
				labelUpgrade.text = "Upgrade " + selectedTower.PriceUpgrade.ToString() + " $";
			} else {
				labelUpgrade.text = string.Empty;
			}
			labelUpgrade.Commit();

			labelNearest.color = clr;
			labelStrong.color = clr;
			labelWeak.color = clr;

			switch(selectedTower.typeSearchTarget) {
				case TYPE_SEARCH_TARGET_DISTANCE:
				labelNearest.color = clrActive;
				break;

				case TYPE_SEARCH_TARGET_STRONG:
				labelStrong.color = clrActive;
				break;

				case TYPE_SEARCH_TARGET_WEAK:
				labelWeak.color = clrActive;
				break;
			}
			labelNearest.Commit();
			labelStrong.Commit();
			labelWeak.Commit();

			labelTowerName.text = selectedTower.UnitName;
			labelTowerName.Commit();

			// Upgrade time is shown as 2 to the power of the stage plus two, so stage 0 reads 4
			// sec and stage 2 reads 16 sec.
			int timeUpgrade = (int)Mathf.Pow(2, selectedTower.UpgradeStage + 2);
			int powerView = selectedTower.PowerView;
			int powerViewNext = (int)(selectedTower.PowerView * COEFFICIENT_POWER);
			int fireRadius = (int)(selectedTower.FireRadius);
			int fireRadiusNext = (int)(selectedTower.FireRadius * COEFFICIENT_FIRE_RADIUS);

			// The before-and-after arrows appear only while another upgrade stage remains.
			if(selectedTower.MaxUpgradeValue > selectedTower.UpgradeStage) {
				labelTowerInfo.text = "Power " + powerView.ToString() + " > " + powerViewNext.ToString() + "\n"
						+ "Fire range " + fireRadius.ToString() + " > " + fireRadiusNext.ToString() + "\n"
						+ "Upgrade time " + timeUpgrade.ToString() + " sec";
			} else {
				labelTowerInfo.text = "Power " + powerView.ToString() + "\n" + "Fire range " + fireRadius.ToString() + "\n" + "Upgrade full";
			}
			labelTowerInfo.Commit();

			rightPanelShow();
		}
	}

	/// <summary>
	/// Fires the ability and closes the panel; the player must tap the tower again to select it.
	/// </summary>
	void ButtonClick_Activate() {
		if(selectedTower != null && !selectedTower.isEnableAbility) {
			selectedTower.setTowerAbility();
			rightPanelHide();
			selectedTower = null;
		}
	}

	/// <summary>
	/// Repeats every check that enables the upgrade button. The money is taken at once, and the
	/// tower is left in UPGRADE_STATUS_BEGIN.
	/// </summary>
	void ButtonClick_Upgrade() {
		if(selectedTower != null
			&& selectedTower.MaxUpgradeValue > selectedTower.UpgradeStage
			&& selectedTower.isUpgrade == 0
			&& MoneyCount >= selectedTower.PriceUpgrade
			&& !selectedTower.isEnableAbility) {

			playVoice(VOICE_UPDATE);
			AddMoneyCount(-(int)selectedTower.PriceUpgrade);
			selectedTower.isUpgrade = UPGRADE_STATUS_BEGIN;
			rightPanelHide();
			selectedTower = null;
		}
	}

	/// <summary>
	/// Only a placed tower that finished Init can be sold. It is flagged isDelete before eraseTower
	/// runs, and SaveGameState skips towers with that flag.
	/// </summary>
	void ButtonClick_Sale() {
		if(selectedTower != null && selectedTower.isEnable && selectedTower.isInitComplete) {
			playVoice(VOICE_SALE);
			selectedTower.isDelete = true;
			selectedTower.eraseTower();
			selectedTower = null;
			rightPanelHide();
		}
	}

	/// <summary>
	/// Each targeting button plays its voice line, stores the mode on the tower and redraws the
	/// panel highlight.
	/// </summary>
	void ButtonClick_Nearest() {
		if(selectedTower != null) {
			playVoice(VOICE_NEAREST_TARGET);
			selectedTower.typeSearchTarget = TYPE_SEARCH_TARGET_DISTANCE;
			ShowTowerInfo();
		}
	}

	void ButtonClick_Strong() {
		if(selectedTower != null) {
			playVoice(VOICE_STRONG_TARGET);
			selectedTower.typeSearchTarget = TYPE_SEARCH_TARGET_STRONG;
			ShowTowerInfo();
		}
	}

	void ButtonClick_Weak() {
		if(selectedTower != null) {
			playVoice(VOICE_WEAK_TARGET);
			selectedTower.typeSearchTarget = TYPE_SEARCH_TARGET_WEAK;
			ShowTowerInfo();
		}
	}

	/// <summary>
	/// Called when a tower's ability ends; it refreshes the panel if that tower is selected.
	/// </summary>
	void ActivateComplete(Tower tower) {
		if(selectedTower != null && (selectedTower == tower)) {
			ShowTowerInfo();
		}
	}

	/// <summary>
	/// Compares MoneyCount with the fixed build price of the given type. An unknown type returns
	/// false.
	/// </summary>
	bool checkTowerPaid (int unitT) {
		bool retBool = false;
		switch(unitT) {
			case TOWER_MACHINE_GUN:
				if (MoneyCount >= iPrice1) {
					retBool = true;
				} else {
					retBool = false;
				}
				break;
			case TOWER_ROCKET_LAUNCHER:
				if (MoneyCount >= iPrice2) {
					retBool = true;
				} else {
					retBool = false;
				}
				break;
			case TOWER_NITROGEN:
				if (MoneyCount >= iPrice3) {
					retBool = true;
				} else {
					retBool = false;
				}
				break;
			case TOWER_LIGHTNING:
				if (MoneyCount >= iPrice4) {
					retBool = true;
				} else {
					retBool = false;
				}
				break;
			case TOWER_FLAMETHROWER:
				if (MoneyCount >= iPrice5) {
					retBool = true;
				} else {
					retBool = false;
				}
				break;
			case TOWER_HOWITZER:
				if (MoneyCount >= iPrice6) {
					retBool = true;
				} else {
					retBool = false;
				}
				break;
		}
		return retBool;
	}

	/// <summary>
	/// Setting selectNumberTower starts the drag flow in Update; without enough money, nothing
	/// happens.
	/// </summary>
	void ButtonClick_TOWER_MACHINE_GUN() {
		if (checkTowerPaid(TOWER_MACHINE_GUN)) {
	        selectNumberTower = TOWER_MACHINE_GUN;
		}
	}
	void ButtonClick_TOWER_ROCKET_LAUNCHER () {
		if (checkTowerPaid(TOWER_ROCKET_LAUNCHER)) {
	        selectNumberTower = TOWER_ROCKET_LAUNCHER;
		}
	}
	void ButtonClick_TOWER_NITROGEN () {
		if (checkTowerPaid(TOWER_NITROGEN)) {
	        selectNumberTower = TOWER_NITROGEN;
		}
	}
	void ButtonClick_TOWER_LIGHTNING () {
		if (checkTowerPaid(TOWER_LIGHTNING)) {
	        selectNumberTower = TOWER_LIGHTNING;
		}
	}
	void ButtonClick_TOWER_FLAMETHROWER () {
		if (checkTowerPaid(TOWER_FLAMETHROWER)) {
	        selectNumberTower = TOWER_FLAMETHROWER;
		}
	}
	void ButtonClick_TOWER_HOWITZER() {
		if (checkTowerPaid(TOWER_HOWITZER)) {
	        selectNumberTower = TOWER_HOWITZER;
		}
	}

	/// <summary>
	/// Sets each build button from level availability and money. An IsTowers[i] of -1 locks slot i
	/// and blanks its label. Otherwise the button is active when the price is met, and red and
	/// disabled below it. Indexes 0 to 5 follow machine gun, rocket launcher, nitrogen, lightning,
	/// flamethrower, howitzer.
	/// </summary>
	void initTowerLabelPanel() {
		Color clr = new Color(255.0f / 255.0f, 240.0f / 255.0f, 163.0f / 255.0f);
		Color clrInactive = new Color(230.0f / 255.0f, 30.0f / 255.0f, 30.0f / 255.0f);
		if (levelData.IsTowers[0] != -1) {
			if (MoneyCount >= iPrice1) {
				label_MachineGun.color = clr;
				sprite_MachineGun.spriteId = sprite_MachineGun.GetSpriteIdByName("tower1_icon_active");
				button_MachineGun.enabled = true;
			} else {
				label_MachineGun.color = clrInactive;
				sprite_MachineGun.spriteId = sprite_MachineGun.GetSpriteIdByName("tower1_icon_noactive");
				button_MachineGun.enabled = false;
			}
		} else {
			label_MachineGun.text = string.Empty;
			label_MachineGun.Commit();
			button_MachineGun.enabled = false;
			sprite_MachineGun.spriteId = sprite_MachineGun.GetSpriteIdByName("tower_button_lock");
		}
		if (levelData.IsTowers[1] != -1) {
			if (MoneyCount >= iPrice2) {
				label_RocketLauncher.color = clr;
				sprite_RocketLauncher.spriteId = sprite_RocketLauncher.GetSpriteIdByName("tower2_icon_active");
				button_RocketLauncher.enabled = true;
			} else {
				label_RocketLauncher.color = clrInactive;
				sprite_RocketLauncher.spriteId = sprite_RocketLauncher.GetSpriteIdByName("tower2_icon_noactive");
				button_RocketLauncher.enabled = false;
			}
		} else {
			label_RocketLauncher.text = string.Empty;
			label_RocketLauncher.Commit();
			button_RocketLauncher.enabled = false;
			sprite_RocketLauncher.spriteId = sprite_RocketLauncher.GetSpriteIdByName("tower_button_lock");
		}
		if (levelData.IsTowers[2] != -1) {
			if (MoneyCount >= iPrice3) {
				label_Nitrogen.color = clr;
				sprite_Nitrogen.spriteId = sprite_Nitrogen.GetSpriteIdByName("tower4_icon_active");
				button_Nitrogen.enabled = true;
			} else {
				label_Nitrogen.color = clrInactive;
				sprite_Nitrogen.spriteId = sprite_Nitrogen.GetSpriteIdByName("tower4_icon_noactive");
				button_Nitrogen.enabled = false;
			}
		} else {
			label_Nitrogen.text = string.Empty;
			label_Nitrogen.Commit();
			button_Nitrogen.enabled = false;
			sprite_Nitrogen.spriteId = sprite_Nitrogen.GetSpriteIdByName("tower_button_lock");
		}
		if (levelData.IsTowers[3] != -1) {
			if (MoneyCount >= iPrice4) {
				label_Lightning.color = clr;
				sprite_Lightning.spriteId = sprite_Lightning.GetSpriteIdByName("tower3_icon_active");
				button_Lightning.enabled = true;
			} else {
				label_Lightning.color = clrInactive;
				sprite_Lightning.spriteId = sprite_Lightning.GetSpriteIdByName("tower3_icon_noactive");
				button_Lightning.enabled = false;
			}
		} else {
			label_Lightning.text = string.Empty;
			label_Lightning.Commit();
			button_Lightning.enabled = false;
			sprite_Lightning.spriteId = sprite_Lightning.GetSpriteIdByName("tower_button_lock");
		}
		if (levelData.IsTowers[4] != -1) {
			if (MoneyCount >= iPrice5) {
				label_Flamethrower.color = clr;
				sprite_Flamethrower.spriteId = sprite_Flamethrower.GetSpriteIdByName("tower5_icon_active");
				button_Flamethrower.enabled = true;
			} else {
				label_Flamethrower.color = clrInactive;
				sprite_Flamethrower.spriteId = sprite_Flamethrower.GetSpriteIdByName("tower5_icon_noactive");
				button_Flamethrower.enabled = false;
			}
		} else {
			label_Flamethrower.text = string.Empty;
			label_Flamethrower.Commit();
			button_Flamethrower.enabled = false;
			sprite_Flamethrower.spriteId = sprite_Flamethrower.GetSpriteIdByName("tower_button_lock");
		}
		if (levelData.IsTowers[5] != -1) {
			if (MoneyCount >= iPrice6) {
				label_Howitzer.color = clr;
				sprite_Howitzer.spriteId = sprite_Howitzer.GetSpriteIdByName("tower6_icon_active");
				button_Howitzer.enabled = true;
			} else {
				label_Howitzer.color = clrInactive;
				sprite_Howitzer.spriteId = sprite_Howitzer.GetSpriteIdByName("tower6_icon_noactive");
				button_Howitzer.enabled = false;
			}
		} else {
			label_Howitzer.text = string.Empty;
			label_Howitzer.Commit();
			button_Howitzer.enabled = false;
			sprite_Howitzer.spriteId = sprite_Howitzer.GetSpriteIdByName("tower_button_lock");
		}
		label_MachineGun.Commit();
		label_RocketLauncher.Commit();
		label_Nitrogen.Commit();
		label_Lightning.Commit();
		label_Flamethrower.Commit();
		label_Howitzer.Commit();
	}

	/// <summary>
	/// Charges pass a negative value. The method redraws the money label and the build buttons, and
	/// also the tower panel when it is open, so the upgrade button tracks funds.
	/// </summary>
	void AddMoneyCount(int val) {
		MoneyCount += val;
		label_Money.text = MoneyCount.ToString() + "$";
		label_Money.Commit();
		initTowerLabelPanel();
		if(rightPanelIsEnable()) {
			ShowTowerInfo();
		}
    }

	/// <summary>
	/// Damage is applied only while health is above zero. A negative value heals, which
	/// ActionAddHealth relies on.
	/// </summary>
	void SubHealth(int HealthDamage) {
		if(HealthCurrent > 0) {
			HealthCurrent -= HealthDamage;
		}
		label_Health.text = "Health " + HealthCurrent.ToString();
		label_Health.Commit();
	}

	/// <summary>
	/// Ad reward: adds one rocket launcher price, which is 50.
	/// </summary>
	void ActionAddMoney() {
		AddMoneyCount(iPrice2);
	}

	/// <summary>
	/// Ad reward: raises full health by 5 and current health by 5, though current health rises only
	/// while it is above zero.
	/// </summary>
	void ActionAddHealth() {
		HealthFull += 5;
		SubHealth(-5);
	}

	/// <summary>
	/// With an ad ready, the ad's callback pays the reward. Otherwise the options panel toggles and
	/// the panels are laid out again.
	/// </summary>
	void ButtonClick_GetMoney() {
		if(isReadyUnityAds == true) {
			UnityAdsHelper.ShowAd(UnityAdsHelper.IdRewardedVideoZone, ActionAddMoney);
			UnityAnalytics.CustomEvent("ButtonClick_GetMoney", new Dictionary<string, object> {
				{ "currentlevel", dataManager.currentlevel },
				{ "CurrentWave", CurrentWave },
				{ "gameGlobalTime", gameGlobalTime },
				{ "MoneyCount", MoneyCount },
				{ "HealthCurrent", HealthCurrent },
			});
		} else {
			ButtonClick_OPTIONS();
			autoResizePanel.UpdatePanel();
		}
	}

	/// <summary>
	/// Same flow as ButtonClick_GetMoney, paying the health reward instead.
	/// </summary>
	void ButtonClick_GetHealth() {
		if(isReadyUnityAds == true) {
			UnityAdsHelper.ShowAd(UnityAdsHelper.IdRewardedVideoZone, ActionAddHealth);
			UnityAnalytics.CustomEvent("ButtonClick_GetHealth", new Dictionary<string, object> {
				{ "currentlevel", dataManager.currentlevel },
				{ "CurrentWave", CurrentWave },
				{ "gameGlobalTime", gameGlobalTime },
				{ "MoneyCount", MoneyCount },
				{ "HealthCurrent", HealthCurrent },
			});
		} else {
			ButtonClick_OPTIONS();
			autoResizePanel.UpdatePanel();
		}
	}

	/// <summary>
	/// Restart order: clear the map, leave pause, toggle options, replay the wave button animation,
	/// reset the path indexes, then run InitEngine. InitEngine sets isOptions false and hides the
	/// settings panel whatever the toggle did.
	/// </summary>
	void ButtonClick_RestartLevel() {
		RemoveAllElementsOnMap();
		label_Info.text = string.Empty;
		label_Info.Commit();
		if(isPause) {
			ButtonClick_PAUSE();
		}
		ButtonClick_OPTIONS();
		sprite_ButtonWave.Play();
		isFirstWave = true;
		levelData.InitPathPoints(levelData.arrayWaves);
		InitEngine();
		AddMoneyCount(-642);
		AddMoneyCount(-iPrice2 * 100 - 2000);
	}

	/// <summary>
	/// The flag lives on dataManager, where InitEngine reads it when starting the music.
	/// </summary>
	void ButtonClick_Music() {
		if(dataManager.isMusic) {
			dataManager.isMusic = false;
			labelMusic.text = "Music OFF";
			labelMusic.Commit();
			musicFx.Stop();
		} else {
			dataManager.isMusic = true;
			labelMusic.text = "Music ON";
			labelMusic.Commit();
			musicFx.Play();
		}
	}

	/// <summary>
	/// Only later sounds are affected; a clip already playing keeps playing.
	/// </summary>
	void ButtonClick_Sound() {
		if(dataManager.isSound) {
			dataManager.isSound = false;
			labelSound.text = "Sound OFF";
			labelSound.Commit();
		} else {
			dataManager.isSound = true;
			labelSound.text = "Sound ON";
			labelSound.Commit();
		}
	}

	/// <summary>
	/// Saves only while a level is in progress: not after it has ended and not before the first
	/// wave.
	/// </summary>
	void AutoSaveGameStateData() {
		if(isEndLevel == false) {
			if(isFirstWave == false) {
				SaveGameState ();
			}
		}
	}

	/// <summary>
	/// Saves user data, starts the fade to LevelScene and destroys this object, which also ends the
	/// ads coroutine.
	/// </summary>
	void ButtonClick_ExitGame() {
		dataManager.SendMessage("SaveUserData");
		GameObject fadeCamera = (GameObject)Instantiate(FadeCameraPrefab);
		fadeCamera.SendMessage("startFade", "LevelScene");
		Destroy(gameObject);
	}

	/// <summary>
	/// Saves the level, then toggles options, which closes the panel when the button is pressed
	/// from it.
	/// </summary>
	void ButtonClick_ExitGameSave() {
		AutoSaveGameStateData();
		ButtonClick_OPTIONS();
	}

	/// <summary>
	/// Saves user and level data and makes sure the options panel is open. It does nothing before
	/// dataManager has been found.
	/// </summary>
	void OnApplicationPause() {
		if(dataManager != null) {
			dataManager.SendMessage("SaveUserData");
			AutoSaveGameStateData();
			if(isOptions == false) {
				ButtonClick_OPTIONS();
			}
		}
	}

	/// <summary>
	/// Toggles the options panel, whose flag also gates FixedUpdate and gameLoopCreateUnits, then
	/// refreshes ad readiness.
	/// </summary>
	void ButtonClick_OPTIONS() {
		rightPanelHide();
		playVoice(SOUND_SHOW_SETTINGS);
		if(sprite_ButtonOptions.isPlaying() == true) {
			sprite_ButtonOptions.Stop();
		}

		if(isOptions == false) {
			sprite_ButtonOptions.spriteId = sprite_ButtonPause.GetSpriteIdByName("btn_options_i");
			isOptions = true;
			settingPanelShow();
		} else {
			sprite_ButtonOptions.spriteId = sprite_ButtonPause.GetSpriteIdByName("btn_options");
			isOptions = false;
			settingPanelHide();
		}
		CheckGameAds();
	}

	/// <summary>
	/// gameLoopCreateUnits consumes the request on its next step.
	/// </summary>
	void ButtonClick_WAVE() {
		sprite_ButtonWave.Stop();
		isStartNextWave = true;
		setButtonNextWaveNone();
	}

	/// <summary>
	/// The game counts fixed steps, so halving the step to 0.02 s doubles spawns, countdowns and
	/// the game clock per real second.
	/// </summary>
	void ButtonClick_SPEED() {
		if(gameSpeedFloat == 1f) {
			sprite_ButtonSpeed.spriteId = sprite_ButtonSpeed.GetSpriteIdByName("btn_speed_i");
			Time.fixedDeltaTime = 0.02f;
			gameSpeedFloat = 2f;
		} else {
			sprite_ButtonSpeed.spriteId = sprite_ButtonSpeed.GetSpriteIdByName("btn_speed");
			Time.fixedDeltaTime = 0.04f;
			gameSpeedFloat = 1f;
		}
	}

	/// <summary>
	/// isPause stops the game logic in FixedUpdate and gameLoopCreateUnits, while rendering and
	/// input in Update continue.
	/// </summary>
	void ButtonClick_PAUSE() {
		if(isPause == false) {
			sprite_ButtonPause.spriteId = sprite_ButtonPause.GetSpriteIdByName("btn_pause_i");
			isPause = true;
		} else {
			sprite_ButtonPause.spriteId = sprite_ButtonPause.GetSpriteIdByName("btn_pause");
			isPause = false;
		}
	}

	public float absf(float a) {
		if(a < 0) {
			return -a;
		} else {
			return a;
		}
	}

	/// <summary>
	/// Returns a rotation in radians for the direction (-ax, -ay), measured so that 0 points along
	/// +y. So (0, -1) gives 0, and (1, 0) gives pi - pi/2 = pi/2. An x smaller than EPSILON in size
	/// is treated as vertical, which avoids dividing by it.
	/// </summary>
	public float GetAngle(float ax, float ay) {
		ax = -ax;
		ay = -ay;
		float rad;
		if(absf(ax) > EPSILON) {
			rad = ay/ax;
			rad = Mathf.Atan(rad);
		    if (ax < 0) {
				rad += M_PI;
			}
		} else if(ay > 0) {
			rad = M_PI_2;
		} else {
			rad = -M_PI_2;
		}
		rad -= M_PI_2;
		return rad;
	}

	public float CC_RADIANS_TO_DEGREES(float radian) {
		return (radian * 180.0f) / M_PI;
	}

	/// <summary>
	/// Euclidean distance. checkR is strict, so a point exactly at distance r counts as outside.
	/// </summary>
	private float getR(Vector2 point1, Vector2 point2) {
		float dx = point1.x - point2.x;
		float dy = point1.y - point2.y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	private bool checkR(Vector2 point1, Vector2 point2, float r) {
		if(getR(point1, point2) < r) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Places arrow markers along each path's first route before the first wave. Path 0 is included
	/// only if some wave uses it. A marker goes on every tenth point, rotated toward the next
	/// point, so a 25-point route gets markers at 0, 10 and 20, and the last point never gets one.
	/// </summary>
	private void drawPathUnits() {
		int index = 1;
		for(int i = 0; i < CountWaves; i++) {
			if(levelData.GetTheWavesPath(i, 0) == 1) {
				index = 0;
				break;
			}
		}

		for(int i = index; i < levelData.CountPathLevel; i++) {
			int j = 0;
			if(levelData.PathMap[i, 0].PointsPath.Length == 0) {
				continue;
			}
			while(j < levelData.PathMap[i, 0].PointsPath.Length) {
				if(j >= levelData.PathMap[i, 0].PointsPath.Length) {
					break;
				}
				if(j + 1 >= levelData.PathMap[i, 0].PointsPath.Length) {
					break;
				}
				Vector2 point1 = levelData.PathMap[i, 0].PointsPath[j];
				Vector2 point2 = levelData.PathMap[i, 0].PointsPath[j + 1];
				Vector2 pos = point1 - point2;
				pos.Normalize();
				float angle = GetAngle(pos.x, pos.y);
				Vector3 markerPosition = new Vector3(point1.x / scalePoints, point1.y / scalePoints, Z_LAYER_UNIT);
				bool isMarkerNear = false;
				// An existing marker within 1 world unit suppresses a new one, so routes sharing a
				// stretch are not marked twice.
				GameObject[] listObjectEffects = GameObject.FindGameObjectsWithTag("SpriteEffect");
				if(listObjectEffects != null) {
					for(int k = 0; k < listObjectEffects.Length; k++) {
						if(listObjectEffects[k] != null) {
							float distance = Vector3.Distance(listObjectEffects[k].transform.position, markerPosition);
							if(distance < 1f) {
								isMarkerNear = true;
								break;
							}
						}
					}
				}
				if(isMarkerNear) {
					j += 10;
				} else {
					GameObject gameObjectNew = (GameObject)Instantiate(explosion.SpriteEffectPrefab, markerPosition, Quaternion.identity);
					gameObjectNew.isStatic = true;
					SpriteEffect spriteEffect = gameObjectNew.GetComponent<SpriteEffect>();
					gameObjectNew.transform.parent = transform;
					spriteEffect.isAnimate = false;
					spriteEffect.isRandomAngle = false;
					gameObjectNew.transform.eulerAngles = new Vector3(0, 0, angle * 180 / M_PI);
					// Path 0 markers use a different image from the markers of every other path.
					if(i == 0) {
						spriteEffect.imageName = "cursor";
					} else {
						spriteEffect.imageName = "cursor3";
					}
					// Markers stay until clearPathUnits gives them a duration when the first wave
					// starts.
					spriteEffect.duration = 0;
					spriteEffect.durationFade = 3.0f;
					j += 10;
				}
			}
		}
	}

	/// <summary>
	/// Gives every SpriteEffect-tagged object a duration of 4. Each such object must carry a
	/// SpriteEffect component.
	/// </summary>
	void clearPathUnits() {
		GameObject[] listObjectsDestroy = GameObject.FindGameObjectsWithTag("SpriteEffect");
		if(listObjectsDestroy != null) {
			for(int i = 0; i < listObjectsDestroy.Length; i++) {
				SpriteEffect spriteEffect = listObjectsDestroy[i].GetComponent<SpriteEffect>();
				spriteEffect.duration = 4;
			}
		}
	}
	
	/// <summary>
	/// Spawns a path cursor for one path under this object. FixedUpdate later destroys every
	/// CursorPath-tagged object when the cursor countdown ends.
	/// </summary>
	void drawCursor(int PathNumber) {
		DrawCursorPath drawCursorPath;
		GameObject newObject = (GameObject)Instantiate(drawCursorPathPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		drawCursorPath = newObject.GetComponent<DrawCursorPath>();
		drawCursorPath.PathNumber = PathNumber;
		newObject.transform.parent = transform;
	}

	/// <summary>
	/// Destroys towers, enemies and effects by tag; Destroy takes effect at the end of the frame.
	/// </summary>
	void RemoveAllElementsOnMap() {
		GameObject[] listObjectsDestroy;
		listObjectsDestroy = GameObject.FindGameObjectsWithTag("Tower");
		for(int i = 0; i < listObjectsDestroy.Length; i++) {
			Destroy(listObjectsDestroy[i]);
		}
		listObjectsDestroy = GameObject.FindGameObjectsWithTag("UnitEnemy");
		for(int i = 0; i < listObjectsDestroy.Length; i++) {
			Destroy(listObjectsDestroy[i]);
		}
		listObjectsDestroy = GameObject.FindGameObjectsWithTag("SpriteEffect");
		for(int i = 0; i < listObjectsDestroy.Length; i++) {
			Destroy(listObjectsDestroy[i]);
		}
	}

	/// <summary>
	/// Victory bookkeeping, in order: time bonus, achievement, score submission, best scores, the
	/// next level's state, and finally saving user data.
	/// </summary>
	void gameStartNextLevel() {
		isEndLevel = true;
		// The cast comes first so the ratio is fractional: 15 of 20 gives 0.75.
		float healthLeftRatio = (float)HealthCurrent / HealthFull;
		// Steps per bonus point: 5 at full health, 7.5 at half health, 10 at none.
		float goldTime = 5.0f + 5.0f * (1 - healthLeftRatio);

		float totalGlobalTime = levelData.gameGlobalTimeMax;
		totalGlobalTime = totalGlobalTime * 2;
		float elapsedTime = gameGlobalTime;
		if(elapsedTime > totalGlobalTime) {
			elapsedTime = totalGlobalTime;
		}

		// Bonus points for unused time. With gameGlobalTimeMax 3000 the allowance is 6000, so
		// finishing at 4000 steps with full health gives (6000 - 4000) / 5 = 400. Elapsed time is
		// capped at the allowance, so the bonus is never negative.
		int timeBonus = (int)(totalGlobalTime / goldTime - elapsedTime / goldTime);

		if(timeBonus > 0) {
			scores += timeBonus;
		}

		// The achievement for the current difficulty needs no removed boss and no lost health.
		if(countRemoveBoss == 0 && HealthCurrent == HealthFull) {
			if(dataManager.levelDifficultyValue == dataManager.DifficultyEasy) {
				dataManager.DM_UnlockAchivements(dataManager.currentlevel, 0);
			}
			if(dataManager.levelDifficultyValue == dataManager.DifficultyMedium) {
				dataManager.DM_UnlockAchivements(dataManager.currentlevel, 1);
			}
			if(dataManager.levelDifficultyValue == dataManager.DifficultyHard) {
				dataManager.DM_UnlockAchivements(dataManager.currentlevel, 2);
			}
		}

		// The total is scaled by the health left, with a minimum of 1: 400 at 0.75 health becomes
		// 300.
		scores = (int)(scores * healthLeftRatio);
		if(scores < 1) {
			scores = 1;
		}

		if(dataManager.levelDifficultyValue == dataManager.DifficultyEasy) {
			dataManager.DM_SubmitScore(dataManager.currentlevel, 0, scores, gameTime / 2, HealthCurrent);
		}
		if(dataManager.levelDifficultyValue == dataManager.DifficultyMedium) {
			dataManager.DM_SubmitScore(dataManager.currentlevel, 1, scores, gameTime / 2, HealthCurrent);
		}
		if(dataManager.levelDifficultyValue == dataManager.DifficultyHard) {
			dataManager.DM_SubmitScore(dataManager.currentlevel, 2, scores, gameTime / 2, HealthCurrent);
		}

		// The best score per difficulty is kept, while the stored health is always overwritten.
		// These arrays are indexed by currentlevel - 1, so levels are numbered from 1.
		if(dataManager.levelDifficultyValue == dataManager.DifficultyEasy) {
			int savedScore = dataManager.levelScoreEasy[dataManager.currentlevel - 1];
			if(scores > savedScore) {
				dataManager.levelScoreEasy[dataManager.currentlevel - 1] = scores;
			}
			dataManager.levelHealthEasy[dataManager.currentlevel - 1] = HealthCurrent;
		}
		if(dataManager.levelDifficultyValue == dataManager.DifficultyMedium) {
			int savedScore = dataManager.levelScoreMedium[dataManager.currentlevel - 1];
			if(scores > savedScore) {
				dataManager.levelScoreMedium[dataManager.currentlevel - 1] = scores;
			}
			dataManager.levelHealthMedium[dataManager.currentlevel - 1] = HealthCurrent;
		}
		if(dataManager.levelDifficultyValue == dataManager.DifficultyHard) {
			int savedScore = dataManager.levelScoreHard[dataManager.currentlevel - 1];
			if(scores > savedScore) {
				dataManager.levelScoreHard[dataManager.currentlevel - 1] = scores;
			}
			dataManager.levelHealthHard[dataManager.currentlevel - 1] = HealthCurrent;
		}
		if(dataManager.currentlevel == 10) {
			dataManager.isAllOpenLevels = true;
		}
		// levelState[currentlevel] is the next level's 0-based slot, which is set to 1.
		if(dataManager.currentlevel < dataManager.MAX_COUNT_LEVELS_IN_GAME) {
			dataManager.levelState[dataManager.currentlevel] = 1;
		}
		label_Info.text = "HighScore: " + scores.ToString();
		label_Info.Commit();

		dataManager.SendMessage("SaveUserData");
	}

	/// <summary>
	/// Returns true when the tower may not stand where it is and false when it may, and colours the
	/// preview radius to match. Rejections in order: no tower or not initialised; overlap with a
	/// recorded tower's base; the pointer over a panel; an unbuildable centre cell; any of eight
	/// rim points off the map or on an unbuildable cell.
	/// </summary>
	bool checkSetTowerOnMap(Tower tower) {
		if(tower == null) {
			return true;
		}
		if(tower.isInitComplete == false) {
			return true;
		}
		for(int i = 0; i < arrayTower.Length; i++) {
			if(arrayTower[i] == null) {
				continue;
			}
			if(arrayTower[i] == tower) {
				continue;
			}
			float distance = Vector2.Distance(tower.centerFloat, arrayTower[i].centerFloat);
			// Bases overlap when the centre distance is at most the sum of the radii, so touching
			// counts as overlap.
			if(distance <= tower.baseRadius + arrayTower[i].baseRadius) {
				tower.setTowerRadiusColor(tower.radarError);
				return true;
			}
		}

		//collision to panels.
		Ray mouseRay = cameraPanel.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
		RaycastHit hit;
		// The ray runs from the pointer through the panel camera; hitting a CollisionPanel object
		// means the pointer is over the interface.
		if(Physics.Raycast(mouseRay, out hit)) {
			GameObject selectedObject = hit.transform.gameObject;
			if(selectedObject.tag == "CollisionPanel") {
				tower.setTowerRadiusColor(tower.radarError);
				return true;
			}
		}

		// Grid lookup: cell (x/2, y/2) in a 1024-wide grid, eight cells per byte. A centre at
		// (640, 320) gives cell 160 * 1024 + 320 = 164160, which is byte 20520, bit 0. An index
		// outside the grid rejects without recolouring.
		int cell = (int)((int)(tower.centerFloat.y / 2f) * 1024f + (int)(tower.centerFloat.x / 2f));
		int byteIndex = cell / 8;
		if(byteIndex >= bytesGrid.Length) {
			return true;
		}
		if(byteIndex < 0) {
			return true;
		}

		byte bt = bytesGrid[byteIndex];
		int bitIndex = cell % 8;
		int res = bt & (1 << bitIndex);
		if(res == 0) {
			tower.setTowerRadiusColor(tower.radarError);
			return true;
		}

		// Eight rim points at 45-degree steps around the base circle must all lie on the 2048 by
		// 1536 map and on buildable cells.
		float angle = 0;
		int countPoints = 8; // 8 points with 8 angles
		float x;
		float y;
		bool isNotCollisionBase = true;
		float radius = tower.baseRadius;
		Vector2 center = tower.centerFloat;
		for(int i = 0; i < countPoints; i++) {
			x = center.x + radius * Mathf.Cos(angle);
			y = center.y + radius * Mathf.Sin(angle);
			if(x > 2048f || y > 1536f || x < 1 || y < 1) {
				tower.setTowerRadiusColor(tower.radarError);
				return true;
			}
			cell = (int)((int)(y / 2f) * 1024f + (int)(x / 2f));
			byteIndex = cell / 8;

			if(byteIndex >= bytesGrid.Length) {
				return true;
			}
			if(byteIndex < 0) {
				return true;
			}
			bt = bytesGrid[byteIndex];
			bitIndex = cell % 8;
			res = bt & (1 << bitIndex);
			if(res == 0) {
				isNotCollisionBase = false;
			}
			angle += (M_PI + M_PI) / countPoints;
		}
		if(isNotCollisionBase) {
			tower.setTowerRadiusColor(tower.radarSuccess);
			return false;
		} else {
			tower.setTowerRadiusColor(tower.radarError);
			return true;
		}
	}

	/// <summary>
	/// Replaces the effect source's clip, cutting off whatever it was playing.
	/// </summary>
	void playSound(AudioClip audioClip) {
		if(dataManager.isSound) {
			soundFx.clip = audioClip;
			soundFx.Play();
		}
	}
	/// <summary>
	/// PlayOneShot plays on top of the current clip at the given volume.
	/// </summary>
	void playSound(AudioClip audioClip, float vol) {
		if(dataManager.isSound) {
			soundFx.PlayOneShot(audioClip, vol);
		}
	}
	/// <summary>
	/// All voice lines share one source, so a new line cuts off the previous one.
	/// </summary>
	void playVoice (AudioClip audioClip) {
		if(dataManager.isSound) {
			voiceFx.clip = audioClip;
			voiceFx.Play();
		}
	}
	
	/// <summary>
	/// The panel's z value encodes its state: -1 means hidden and 1.2 means shown, and UpdatePanel
	/// then moves it. The early return skips relayout when nothing changes.
	/// </summary>
	public void rightPanelHide () {
		if(autoResizePanel.Z_RIGHT_PANEL == -1) {
			return;
		}
		autoResizePanel.Z_RIGHT_PANEL = -1;
		autoResizePanel.UpdatePanel();
	}

	void rightPanelShow () {
		if(autoResizePanel.Z_RIGHT_PANEL == 1.2f) {
			return;
		}
		autoResizePanel.Z_RIGHT_PANEL = 1.2f;
		autoResizePanel.UpdatePanel();
	}
	void settingPanelHide () {
		if(autoResizePanel.Z_SETTING_PANEL == -1) {
			return;
		}
		autoResizePanel.Z_SETTING_PANEL = -1;
		autoResizePanel.UpdatePanel();
	}

	void settingPanelShow () {
		if(autoResizePanel.Z_SETTING_PANEL == 1.2f) {
			return;
		}
		autoResizePanel.Z_SETTING_PANEL = 1.2f;
		autoResizePanel.UpdatePanel();
	}

	/// <summary>
	/// Any value other than -1 counts as open.
	/// </summary>
	bool rightPanelIsEnable () {
		if(autoResizePanel.Z_RIGHT_PANEL == -1) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Writes the player record, then the enemy and tower records, under the dataManager prefix.
	/// Each list first deletes the previous save's keys using their stored count, so a shorter list
	/// leaves no stale entries. Pause is forced during the save and then restored.
	/// </summary>
	void SaveGameState() {
		bool wasPaused = isPause;
		isPause = true;
		string strKeyPrefix = dataManager.GenerateKeySave();
		PlayerPrefs.SetString (strKeyPrefix + STR_PLAYER_DATA, PlayerDataToString());

		int prevCountUnitEnemy = PlayerPrefs.GetInt (strKeyPrefix + STR_UNIT_ENEMY_COUNT, -1);
		if(prevCountUnitEnemy != -1) {
			for(int i = 1; i <= prevCountUnitEnemy; i++) {
				PlayerPrefs.DeleteKey(strKeyPrefix + STR_UNIT_ENEMY + i.ToString());
			}
			PlayerPrefs.DeleteKey(strKeyPrefix + STR_UNIT_ENEMY_COUNT);
		}
		int countSaved = 0;
		// Enemies are found by tag, skipping deleted, removed, dead and unserialisable ones. Keys
		// are numbered from 1 in save order.
		GameObject[] listObjectUnitsEnemy = GameObject.FindGameObjectsWithTag("UnitEnemy");
		if(listObjectUnitsEnemy.Length != 0) {
			foreach(GameObject goItem in listObjectUnitsEnemy) {
				if(goItem == null) {
					continue;
				}
				UnitEnemy unitEnemy = goItem.GetComponent<UnitEnemy>();
				if(unitEnemy == null) {
					continue;
				}
				if(unitEnemy.isDelete == true) {
					continue;
				}
				if(unitEnemy.isRemove == true) {
					continue;
				}
				if(unitEnemy.HealthCurrent <= EPSILON) {
					continue;
				}
				string strUnit = UnitEnemyToString(unitEnemy);
				if(strUnit.Length == 0) {
					continue;
				}
				countSaved++;
				PlayerPrefs.SetString (strKeyPrefix + STR_UNIT_ENEMY + countSaved, strUnit);
			}
			// The count is written only when some objects were found. With none, the old count key
			// was already deleted, so the loader sees -1 and restores no enemies.
			PlayerPrefs.SetInt (strKeyPrefix + STR_UNIT_ENEMY_COUNT, countSaved);
		}


		int prevCountTowers = PlayerPrefs.GetInt (strKeyPrefix + STR_TOWER_COUNT, -1);
		if(prevCountTowers != -1) {
			for(int i = 1; i <= prevCountTowers; i++) {
				PlayerPrefs.DeleteKey(strKeyPrefix + STR_TOWER + i.ToString());
			}
			PlayerPrefs.DeleteKey(strKeyPrefix + STR_TOWER_COUNT);
		}
		countSaved = 0;
		// Towers not yet enabled, such as a preview still being dragged, are not saved.
		GameObject[] listObjectTowers = GameObject.FindGameObjectsWithTag("Tower");
		if(listObjectTowers.Length != 0) {
			foreach(GameObject goItem in listObjectTowers) {
				if(goItem == null) {
					continue;
				}
				Tower tower = goItem.GetComponent<Tower>();
				if(tower == null) {
					continue;
				}
				if(tower.isDelete == true) {
					continue;
				}
				if(tower.isEnable == false) {
					continue;
				}
				string strTower = TowerToString(tower);
				if(strTower.Length == 0) {
					continue;
				}
				countSaved++;
				PlayerPrefs.SetString (strKeyPrefix + STR_TOWER + countSaved, strTower);
			}
			// As with enemies, finding no towers leaves no count key.
			PlayerPrefs.SetInt (strKeyPrefix + STR_TOWER_COUNT, countSaved);
		}
		isPause = wasPaused;
	}
	
	/// <summary>
	/// Restores a saved level. It pauses play and holds the spawn loop busy while it rebuilds units
	/// and towers. At the end it clears both flags and calls ButtonClick_PAUSE, which flips isPause
	/// back to true, so a restored game always resumes paused. A missing or rejected player record
	/// restarts the level instead and returns at once, loading no saved unit or tower. It returns
	/// true then too: the restart has already taken the new level's starting deductions, which the
	/// caller takes again on false.
	/// </summary>
	bool LoadGameState() {
		isPause = true;
		gameLoopBusy = true;

		string strKeyPrefix = dataManager.GenerateKeySave();
		string strPlayerData = PlayerPrefs.GetString (strKeyPrefix + STR_PLAYER_DATA, string.Empty);
		if(strPlayerData.Length == 0) {
			ButtonClick_RestartLevel ();
			return true;
		}

		// A record saved for another level or difficulty is rejected here as well.
		if(PlayerDataFromString(strPlayerData) == false) {
			ButtonClick_RestartLevel ();
			return true;
		}
		// Enemies are recreated before towers, and each creation also records the object in the
		// slot arrays. A blank entry is skipped.
		int prevCount = PlayerPrefs.GetInt (strKeyPrefix + STR_UNIT_ENEMY_COUNT, -1);
		if(prevCount != -1) {
			for(int i = 1; i <= prevCount; i++) {
				string strUnit = PlayerPrefs.GetString (strKeyPrefix + STR_UNIT_ENEMY + i.ToString(), string.Empty);
				if(strUnit.Length != 0) {
					CreateUnitEnemyFromString(strUnit);
				}
			}
		}

		prevCount = PlayerPrefs.GetInt (strKeyPrefix + STR_TOWER_COUNT, -1);
		if(prevCount != -1) {
			for(int i = 1; i <= prevCount; i++) {
				string strTower = PlayerPrefs.GetString (strKeyPrefix + STR_TOWER + i.ToString(), string.Empty);
				if(strTower.Length != 0) {
					CreateTowerFromString(strTower);
				}
			}
		}

		isPause = false;
		gameLoopBusy = false;
		ButtonClick_PAUSE();
		return true;
	}

	/// <summary>
	/// Serialises 25 enemy fields after a leading field count. count starts at 1 and grows by one
	/// per field, ending at 26, which equals the number of '|'-separated parts including itself;
	/// the loader rejects any record where the two differ. Bools are written as "True" or "False",
	/// which bool.TryParse reads back.
	/// </summary>
	string UnitEnemyToString(UnitEnemy unitEnemy) {
		if(unitEnemy.isDelete == true) {
			return string.Empty;
		}
		if(unitEnemy.isRemove == true) {
			return string.Empty;
		}
		if(unitEnemy.HealthCurrent <= EPSILON) {
			return string.Empty;
		}

		int count = 1;
		float centerFloatX = unitEnemy.centerFloat.x; //1
		count++;

		float centerFloatY = unitEnemy.centerFloat.y; //2
		count++;

		float transformPositionX = unitEnemy.transform.position.x; //3
		count++;

		float transformPositionY = unitEnemy.transform.position.y; //4
		count++;

		float transformPositionZ = unitEnemy.transform.position.z; //5
		count++;

		int UnitType = unitEnemy.UnitType; //6
		count++;

		bool isAnimated = unitEnemy.isAnimated; //7
		count++;

		string imageName = unitEnemy.imageName; //8
		count++;

		int flameTimeCounter = unitEnemy.flameTimeCounter;//9
		count++;

		int flameTime = unitEnemy.flameTime; //10
		count++;

		float flameTimeDamage = unitEnemy.flameTimeDamage; //11
		count++;

		int delayCounter = unitEnemy.delayCounter; //12
		count++;

		float delayFactorCurrent = unitEnemy.delayFactorCurrent; //13
		count++;

		float Velosity = unitEnemy.Velosity; //14
		count++;

		int counterAir = unitEnemy.counterAir; //15
		count++;

		float TargetCoordinateFloatX = unitEnemy.TargetCoordinateFloat.x; //16
		count++;
		float TargetCoordinateFloatY = unitEnemy.TargetCoordinateFloat.y; //17
		count++;

		float MaxVelosity = unitEnemy.MaxVelosity; //18
		count++;

		int selectedPath = unitEnemy.selectedPath; //19
		count++;

		int selectedPathRandom = unitEnemy.selectedPathRandom; //20
		count++;

		bool isAir = unitEnemy.isAir; //21
		count++;

		int typeSourceUnit = unitEnemy.typeSourceUnit; //22
		count++;

		float direction = unitEnemy.direction; //23
		count++;

		float HealthCurrent = unitEnemy.HealthCurrent; //24
		count++;

		float HealthFull = unitEnemy.HealthFull; //25
		count++;

		string strID = string.Empty;
		strID += count.ToString();
		strID += "|";
		strID += centerFloatX;
		strID += "|";
		strID += centerFloatY;
		strID += "|";
		strID += transformPositionX;
		strID += "|";
		strID += transformPositionY;
		strID += "|";
		strID += transformPositionZ;
		strID += "|";
		strID += UnitType;
		strID += "|";
		strID += isAnimated;
		strID += "|";
		strID += imageName;
		strID += "|";
		strID += flameTimeCounter;
		strID += "|";
		strID += flameTime;
		strID += "|";
		strID += flameTimeDamage;
		strID += "|";
		strID += delayCounter;
		strID += "|";
		strID += delayFactorCurrent;
		strID += "|";
		strID += Velosity;
		strID += "|";
		strID += counterAir;
		strID += "|";
		strID += TargetCoordinateFloatX;
		strID += "|";
		strID += TargetCoordinateFloatY;
		strID += "|";
		strID += MaxVelosity;
		strID += "|";
		strID += selectedPath;
		strID += "|";
		strID += selectedPathRandom;
		strID += "|";
		strID += isAir;
		strID += "|";
		strID += typeSourceUnit;
		strID += "|";
		strID += direction;
		strID += "|";
		strID += HealthCurrent;
		strID += "|";
		strID += HealthFull;
		return strID;
	}

	/// <summary>
	/// Rebuilds one enemy from a 26-part record. If the first field does not equal the part count,
	/// it returns null before anything is created. The unit comes from createUnitEnemy, so Init
	/// runs first and the saved fields then overwrite its defaults.
	/// </summary>
	UnitEnemy CreateUnitEnemyFromString(string strUnitEnemy) {
		if(strUnitEnemy.Length == 0) {
			return null;
		}
		string[] arrStr = strUnitEnemy.Split(new char[] { '|' });
		if(arrStr.Length == 0) {
			return null;
		}
		bool isConvertErr = false;

		int count = 0;
		if(!int.TryParse(arrStr[0], out count)) {
			isConvertErr = true;
		}
		if(count != arrStr.Length) {
			return null;
		}

		if(arrStr.Length == 26) {
			float centerFloatX;
			if(!float.TryParse(arrStr[1], out centerFloatX)) { isConvertErr = true; }

			float centerFloatY;
			if(!float.TryParse(arrStr[2], out centerFloatY)) { isConvertErr = true; }

			float transformPositionX;
			if(!float.TryParse(arrStr[3], out transformPositionX)) { isConvertErr = true; }

			float transformPositionY;
			if(!float.TryParse(arrStr[4], out transformPositionY)) { isConvertErr = true; }

			float transformPositionZ;
			if(!float.TryParse(arrStr[5], out transformPositionZ)) { isConvertErr = true; }

			int UnitType;
			if(!int.TryParse(arrStr[6], out UnitType)) { isConvertErr = true; }

			bool isAnimated;
			if(!bool.TryParse(arrStr[7], out isAnimated)) { isConvertErr = true; }

			string imageName = arrStr[8];

			int flameTimeCounter;
			if(!int.TryParse(arrStr[9], out flameTimeCounter)) { isConvertErr = true; }

			int flameTime;
			if(!int.TryParse(arrStr[10], out flameTime)) { isConvertErr = true; }

			float flameTimeDamage;
			if(!float.TryParse(arrStr[11], out flameTimeDamage)) { isConvertErr = true; }

			int delayCounter;
			if(!int.TryParse(arrStr[12], out delayCounter)) { isConvertErr = true; }

			float delayFactorCurrent;
			if(!float.TryParse(arrStr[13], out delayFactorCurrent)) { isConvertErr = true; }

			float Velosity;
			if(!float.TryParse(arrStr[14], out Velosity)) { isConvertErr = true; }

			int counterAir;
			if(!int.TryParse(arrStr[15], out counterAir)) { isConvertErr = true; }

			float TargetCoordinateFloatX;
			if(!float.TryParse(arrStr[16], out TargetCoordinateFloatX)) { isConvertErr = true; }

			float TargetCoordinateFloatY;
			if(!float.TryParse(arrStr[17], out TargetCoordinateFloatY)) { isConvertErr = true; }

			float MaxVelosity;
			if(!float.TryParse(arrStr[18], out MaxVelosity)) { isConvertErr = true; }

			int selectedPath;
			if(!int.TryParse(arrStr[19], out selectedPath)) { isConvertErr = true; }

			int selectedPathRandom;
			if(!int.TryParse(arrStr[20], out selectedPathRandom)) { isConvertErr = true; }

			bool isAir;
			if(!bool.TryParse(arrStr[21], out isAir)) { isConvertErr = true; }

			int typeSourceUnit;
			if(!int.TryParse(arrStr[22], out typeSourceUnit)) { isConvertErr = true; }

			float direction;
			if(!float.TryParse(arrStr[23], out direction)) { isConvertErr = true; }

			float HealthCurrent;
			if(!float.TryParse(arrStr[24], out HealthCurrent)) { isConvertErr = true; }

			float HealthFull;
			if(!float.TryParse(arrStr[25], out HealthFull)) { isConvertErr = true; }

			UnitEnemy unitEnemy = createUnitEnemy(UnitType, selectedPath, selectedPathRandom);
			// The stored direction is in radians, and the sprite angle is its degrees plus 180, so
			// a direction of pi/2 gives 270.
			unitEnemy.transform.eulerAngles = new Vector3(0, 0, (direction * 180 / M_PI + 180f));
			unitEnemy.centerFloat = new Vector2(centerFloatX, centerFloatY);
			unitEnemy.transform.position = new Vector3(transformPositionX, transformPositionY, transformPositionZ);
			unitEnemy.UnitType = UnitType;
			unitEnemy.isAnimated = isAnimated;
			unitEnemy.imageName = imageName;
			unitEnemy.flameTimeCounter = flameTimeCounter;
			unitEnemy.flameTime = flameTime;
			unitEnemy.flameTimeDamage = flameTimeDamage;
			unitEnemy.delayCounter = delayCounter;
			unitEnemy.delayFactorCurrent = delayFactorCurrent;
			unitEnemy.Velosity = Velosity;
			unitEnemy.counterAir = counterAir;
			unitEnemy.TargetCoordinateFloat = new Vector2(TargetCoordinateFloatX, TargetCoordinateFloatY);
			unitEnemy.MaxVelosity = MaxVelosity;
			unitEnemy.selectedPath = selectedPath;
			unitEnemy.selectedPathRandom = selectedPathRandom;
			unitEnemy.isAir = isAir;
			unitEnemy.typeSourceUnit = typeSourceUnit;
			unitEnemy.direction = direction;
			unitEnemy.HealthCurrent = HealthCurrent;
			unitEnemy.HealthFull = HealthFull;
			// The unit goes into the air or ground array according to the restored isAir.
			setUnitEnemyArray(unitEnemy, unitEnemy.isAir);

			// These calls run after the fields are restored, so they see the saved flame and delay
			// values.
			unitEnemy.flameTowerDamage();
			if(unitEnemy.delayCounter != 0) {
				unitEnemy.animationICESprite();
			}
			if(isConvertErr) {
				return null;
			} else {
				return unitEnemy;
			}
		}
		return null;
	}

	/// <summary>
	/// Serialises 28 tower fields. count ends at 29, and the loader requires exactly 29 parts. The
	/// upgrade status label's text is stored as it is.
	/// </summary>
	string TowerToString(Tower tower) {
		if(tower.isDelete == true) {
			return string.Empty;
		}
		if(tower.isRemove == true) {
			return string.Empty;
		}

		int count = 1;
		int UpgradeStage = tower.UpgradeStage; //1
		count++;

		float centerFloatX = tower.centerFloat.x; //2
		count++;

		float centerFloatY = tower.centerFloat.y; //3
		count++;

		float transformPositionX = tower.transform.position.x; //4
		count++;

		float transformPositionY = tower.transform.position.y; //5
		count++;

		float transformPositionZ = tower.transform.position.z; //6
		count++;

		int UnitType = tower.UnitType; //7
		count++;

		int counterUpdateProgress = tower.counterUpdateProgress; //8
		count++;

		int isUpgrade = tower.isUpgrade; //9
		count++;

		int maxUpdateProgress = tower.maxUpdateProgress; //10
		count++;

		bool isBusy = tower.isBusy; //11
		count++;

		bool isRotate = tower.isRotate; //12
		count++;

		int countTimer = tower.countTimer; //13
		count++;

		float direction = tower.direction; //14
		count++;

		float angleTower = tower.angleTower; //15
		count++;

		float spriteAngleTower = tower.spriteAngleTower; //16
		count++;

		int FireCounter = tower.FireCounter; //17
		count++;

		int currentPipe = tower.currentPipe; //18
		count++;

		string labelUpgradeStatusText = tower.labelUpgradeStatus.text; //19
		count++;

		int typeSearchTarget = tower.typeSearchTarget;//20
		count++;

		int MaxCounterAbilityProgress = tower.MaxCounterAbilityProgress; //21
		count++;

		int counterAbilityProgress = tower.counterAbilityProgress; //22
		count++;

		int MaxCounterAbility = tower.MaxCounterAbility; //23
		count++;

		int counterAbility = tower.counterAbility; //24
		count++;

		bool isEnableAbility = tower.isEnableAbility; //25
		count++;

		int FireInterval_SAVE = tower.FireInterval_SAVE;//26
		count++;

		int TimeIceFlame_SAVE = tower.TimeIceFlame_SAVE;//27
		count++;

		float PowerCurrent__SAVE = tower.PowerCurrent__SAVE;//28
		count++;

		string strID = string.Empty;
		strID += count.ToString();
		strID += "|";
		strID += UpgradeStage;
		strID += "|";
		strID += centerFloatX;
		strID += "|";
		strID += centerFloatY;
		strID += "|";
		strID += transformPositionX;
		strID += "|";
		strID += transformPositionY;
		strID += "|";
		strID += transformPositionZ;
		strID += "|";
		strID += UnitType;
		strID += "|";
		strID += counterUpdateProgress;
		strID += "|";
		strID += isUpgrade;
		strID += "|";
		strID += maxUpdateProgress;
		strID += "|";
		strID += isBusy;
		strID += "|";
		strID += isRotate;
		strID += "|";
		strID += countTimer;
		strID += "|";
		strID += direction;
		strID += "|";
		strID += angleTower;
		strID += "|";
		strID += spriteAngleTower;
		strID += "|";
		strID += FireCounter;
		strID += "|";
		strID += currentPipe;
		strID += "|";
		strID += labelUpgradeStatusText;
		strID += "|";
		strID += typeSearchTarget;
		strID += "|";
		strID += MaxCounterAbilityProgress;
		strID += "|";
		strID += counterAbilityProgress;
		strID += "|";
		strID += MaxCounterAbility;
		strID += "|";
		strID += counterAbility;
		strID += "|";
		strID += isEnableAbility;
		strID += "|";
		strID += FireInterval_SAVE;
		strID += "|";
		strID += TimeIceFlame_SAVE;
		strID += "|";
		strID += PowerCurrent__SAVE;
		return strID;
	}
	
	/// <summary>
	/// Rebuilds one tower from a 29-part record. It instantiates the prefab for the tower's type
	/// and runs Init, then replays upgrades up to the saved stage. Finally it restores counters,
	/// ability state and rotation, and records the tower in arrayTower.
	/// </summary>
	Tower CreateTowerFromString(string strTower) {
		if(strTower.Length == 0) {
			return null;
		}
		string[] arrStr = strTower.Split(new char[] { '|' });
		if(strTower.Length == 0) {
			return null;
		}
		bool isConvertErr = false;

		int count = 0;
		if(!int.TryParse(arrStr[0], out count)) {
			isConvertErr = true;
		}
		if(count != arrStr.Length) {
			return null;
		}

		if(arrStr.Length == 29) {
			int UpgradeStage;
			if(!int.TryParse(arrStr[1], out UpgradeStage)) { isConvertErr = true; }

			float centerFloatX;
			if(!float.TryParse(arrStr[2], out centerFloatX)) { isConvertErr = true; }

			float centerFloatY;
			if(!float.TryParse(arrStr[3], out centerFloatY)) { isConvertErr = true; }

			float transformPositionX;
			if(!float.TryParse(arrStr[4], out transformPositionX)) { isConvertErr = true; }

			float transformPositionY;
			if(!float.TryParse(arrStr[5], out transformPositionY)) { isConvertErr = true; }

			float transformPositionZ;
			if(!float.TryParse(arrStr[6], out transformPositionZ)) { isConvertErr = true; }

			int UnitType;
			if(!int.TryParse(arrStr[7], out UnitType)) { isConvertErr = true; }

			int counterUpdateProgress;
			if(!int.TryParse(arrStr[8], out counterUpdateProgress)) { isConvertErr = true; }

			int isUpgrade;
			if(!int.TryParse(arrStr[9], out isUpgrade)) { isConvertErr = true; }

			int maxUpdateProgress;
			if(!int.TryParse(arrStr[10], out maxUpdateProgress)) { isConvertErr = true; }

			bool isBusy;
			if(!bool.TryParse(arrStr[11], out isBusy)) { isConvertErr = true; }

			bool isRotate;
			if(!bool.TryParse(arrStr[12], out isRotate)) { isConvertErr = true; }

			int countTimer;
			if(!int.TryParse(arrStr[13], out countTimer)) { isConvertErr = true; }

			float direction;
			if(!float.TryParse(arrStr[14], out direction)) { isConvertErr = true; }

			float angleTower;
			if(!float.TryParse(arrStr[15], out angleTower)) { isConvertErr = true; }

			float spriteAngleTower;
			if(!float.TryParse(arrStr[16], out spriteAngleTower)) { isConvertErr = true; }

			int FireCounter;
			if(!int.TryParse(arrStr[17], out FireCounter)) { isConvertErr = true; }

			int currentPipe;
			if(!int.TryParse(arrStr[18], out currentPipe)) { isConvertErr = true; }

			string labelUpgradeStatusText = arrStr[19];

			int typeSearchTarget;
			if(!int.TryParse(arrStr[20], out typeSearchTarget)) { isConvertErr = true; }

			int MaxCounterAbilityProgress;
			if(!int.TryParse(arrStr[21], out MaxCounterAbilityProgress)) { isConvertErr = true; }

			int counterAbilityProgress;
			if(!int.TryParse(arrStr[22], out counterAbilityProgress)) { isConvertErr = true; }

			int MaxCounterAbility;
			if(!int.TryParse(arrStr[23], out MaxCounterAbility)) { isConvertErr = true; }

			int counterAbility;
			if(!int.TryParse(arrStr[24], out counterAbility)) { isConvertErr = true; }

			bool isEnableAbility;
			if(!bool.TryParse(arrStr[25], out isEnableAbility)) { isConvertErr = true; }

			int FireInterval_SAVE;
			if(!int.TryParse(arrStr[26], out FireInterval_SAVE)) { isConvertErr = true; }

			int TimeIceFlame_SAVE;
			if(!int.TryParse(arrStr[27], out TimeIceFlame_SAVE)) { isConvertErr = true; }

			float PowerCurrent__SAVE;
			if(!float.TryParse(arrStr[28], out PowerCurrent__SAVE)) { isConvertErr = true; }

			Vector3 towerPosition = new Vector3(transformPositionX, transformPositionY, transformPositionZ);
			GameObject newObject = (GameObject)Instantiate(TowerPrefab[UnitType - TOWER_TYPE_BASE - 1], towerPosition, Quaternion.identity);
			newObject.transform.parent = transform;
			Tower tower = newObject.GetComponent<Tower>();

			tower.UnitType = UnitType;
			tower.mountNumberPrefab = levelData.mountNumberPrefab;
			tower.centerFloat = new Vector2(centerFloatX, centerFloatY);
			tower.transform.position = towerPosition;
			tower.Init();

			// A saved stage above the tower's maximum is clamped.
			if(UpgradeStage > tower.MaxUpgradeValue) {
				UpgradeStage = tower.MaxUpgradeValue;
			}
			// upgradeTower runs at least once and repeats until the tower's own stage reaches the
			// saved one.
			do {
				tower.upgradeTower();
			} while(UpgradeStage > tower.UpgradeStage);

			// The saved stage is written back directly, and the radius and base radius are
			// recomputed before the saved progress counters are applied.
			tower.UpgradeStage = UpgradeStage;
			tower.isEnable = true;
			tower.isShowRadius = false;
			tower.isUpgrade = UPGRADE_STATUS_FREE;
			tower.setTowerRadiusColor(tower.radarSuccess);
			tower.setTowerRadius();
			tower.setTowerBaseRadius();
			tower.counterUpdateProgress = counterUpdateProgress;
			tower.isUpgrade = isUpgrade;
			tower.maxUpdateProgress = maxUpdateProgress;
			tower.isBusy = isBusy;
			tower.isRotate = isRotate;
			tower.countTimer = countTimer;

			tower.currentPipe = currentPipe;

			tower.direction = direction;
			tower.angleTower = angleTower;

			tower.spriteAngleTower = spriteAngleTower;

			tower.FireCounter = FireCounter;
			tower.typeSearchTarget = typeSearchTarget;

			tower.MaxCounterAbilityProgress = MaxCounterAbilityProgress;
			tower.counterAbilityProgress = counterAbilityProgress;
			tower.MaxCounterAbility = MaxCounterAbility;
			tower.counterAbility = counterAbility;
			tower.isEnableAbility = isEnableAbility;

			tower.FireInterval_SAVE = FireInterval_SAVE;
			tower.TimeIceFlame_SAVE = TimeIceFlame_SAVE;
			tower.PowerCurrent__SAVE = PowerCurrent__SAVE;

			// spriteAngleTower is in degrees and drives the z rotation directly.
			tower.myTransform.eulerAngles = new Vector3(0, 0, tower.spriteAngleTower);
			tower.labelUpgradeStatus.text = labelUpgradeStatusText;
			tower.labelUpgradeStatus.Commit();
			setTowerArray(tower);

			if(isConvertErr) {
				return null;
			} else {
				return tower;
			}
		}
		return null;
	}

	/// <summary>
	/// Serialises 25 player fields; count ends at 26. The written order differs from the numbered
	/// notes: HealthFull is counted third but written last, after the info label. Only the first
	/// seven paths' currentIndex values are stored, and unused slots hold 0.
	/// </summary>
	string PlayerDataToString() {
		int count = 1;
		float gameSpeedSave = gameSpeedFloat; //1
		count++;

		int HealthCurrentSave = HealthCurrent; //2
		count++;

		int HealthFullSave = HealthFull; //25
		count++;

		int MoneyCountSave = MoneyCount; //3
		count++;

		int scoresSave = scores; //4
		count++;

		int gameGlobalTimeSave = gameGlobalTime; //5
		count++;

		int gameTimeSave = gameTime; //6
		count++;

		int gameCounterSave = gameCounter; //7
		count++;

		int CountPathLevel = levelData.CountPathLevel; //8
		count++;

		int cur_0 = 0; //9
		count++;

		int cur_1 = 0; //10
		count++;

		int cur_2 = 0; //11
		count++;

		int cur_3 = 0; //12
		count++;

		int cur_4 = 0; //13
		count++;

		int cur_5 = 0; //14
		count++;

		int cur_6 = 0; //15
		count++;

		int levelSave = dataManager.currentlevel; //16
		count++;

		int CurrentWaveSave = CurrentWave; //17
		count++;

		float difficulty = dataManager.levelDifficultyValue; //18
		count++;
		
		bool isFirstWaveSave = isFirstWave; //19
		count++;

		bool isStartNextWaveSave = isStartNextWave; //20
		count++;

		bool gameLoopBusySave = gameLoopBusy; //21
		count++;

		int statusButtonWaveSave = statusButtonWave; //22
		count++;

		string strLabelWave = label_Wave.text;//23
		count++;

		string strLabelInfo = label_Info.text;//24
		count++;

		// Paths beyond the seventh fall through the switch and are not stored.
		for(int i = 0; i < levelData.CountPathLevel; i++) {
			int cIndex = levelData.arrayWaves[i].currentIndex;
			switch(i) {
				case 0: cur_0 = cIndex; break;
				case 1: cur_1 = cIndex; break;
				case 2: cur_2 = cIndex; break;
				case 3: cur_3 = cIndex; break;
				case 4: cur_4 = cIndex; break;
				case 5: cur_5 = cIndex; break;
				case 6: cur_6 = cIndex; break;
			}
		}
		
		string strID = string.Empty;
		strID += count.ToString();
		strID += "|";
		strID += gameSpeedSave;
		strID += "|";
		strID += HealthCurrentSave;
		strID += "|";
		strID += MoneyCountSave;
		strID += "|";
		strID += scoresSave;
		strID += "|";
		strID += gameGlobalTimeSave;
		strID += "|";
		strID += gameTimeSave;
		strID += "|";
		strID += gameCounterSave;
		strID += "|";
		strID += CountPathLevel;
		strID += "|";
		strID += cur_0;
		strID += "|";
		strID += cur_1;
		strID += "|";
		strID += cur_2;
		strID += "|";
		strID += cur_3;
		strID += "|";
		strID += cur_4;
		strID += "|";
		strID += cur_5;
		strID += "|";
		strID += cur_6;
		strID += "|";
		strID += levelSave;
		strID += "|";
		strID += CurrentWaveSave;
		strID += "|";
		strID += difficulty;
		strID += "|";
		strID += isFirstWaveSave;
		strID += "|";
		strID += isStartNextWaveSave;
		strID += "|";
		strID += gameLoopBusySave;
		strID += "|";
		strID += statusButtonWaveSave;
		strID += "|";
		strID += strLabelWave;
		strID += "|";
		strID += strLabelInfo;
		strID += "|";
		strID += HealthFullSave;
		return strID;
	}

	/// <summary>
	/// Restores player state from a record of at least 25 parts whose first field equals its part
	/// count. A 25-part record has no trailing HealthFull and loads with HealthFull 20. A record
	/// for another level or difficulty returns false before any state changes.
	/// </summary>
	bool PlayerDataFromString(string strPlayerData) {
		if(strPlayerData.Length == 0) {
			return false;
		}
		string[] arrStr = strPlayerData.Split(new char[] { '|' });
		if(arrStr.Length == 0) {
			return false;
		}
		bool isConvertErr = false;

		int count = 0;
		if(!int.TryParse(arrStr[0], out count)) {
			isConvertErr = true;
		}
		if(count != arrStr.Length) {
			return false;
		}

		if(arrStr.Length >= 25) {
			float gameSpeedSave;
			if(!float.TryParse(arrStr[1], out gameSpeedSave)) { isConvertErr = true; }

			int HealthCurrentSave;
			if(!int.TryParse(arrStr[2], out HealthCurrentSave)) { isConvertErr = true; }

			int MoneyCountSave;
			if(!int.TryParse(arrStr[3], out MoneyCountSave)) { isConvertErr = true; }

			int scoresSave;
			if(!int.TryParse(arrStr[4], out scoresSave)) { isConvertErr = true; }

			int gameGlobalTimeSave;
			if(!int.TryParse(arrStr[5], out gameGlobalTimeSave)) { isConvertErr = true; }

			int gameTimeSave;
			if(!int.TryParse(arrStr[6], out gameTimeSave)) { isConvertErr = true; }

			int gameCounterSave;
			if(!int.TryParse(arrStr[7], out gameCounterSave)) { isConvertErr = true; }

			int CountPathLevel;
			if(!int.TryParse(arrStr[8], out CountPathLevel)) { isConvertErr = true; }

			int cur_0;
			if(!int.TryParse(arrStr[9], out cur_0)) { isConvertErr = true; }

			int cur_1;
			if(!int.TryParse(arrStr[10], out cur_1)) { isConvertErr = true; }

			int cur_2;
			if(!int.TryParse(arrStr[11], out cur_2)) { isConvertErr = true; }

			int cur_3;
			if(!int.TryParse(arrStr[12], out cur_3)) { isConvertErr = true; }

			int cur_4;
			if(!int.TryParse(arrStr[13], out cur_4)) { isConvertErr = true; }

			int cur_5;
			if(!int.TryParse(arrStr[14], out cur_5)) { isConvertErr = true; }

			int cur_6;
			if(!int.TryParse(arrStr[15], out cur_6)) { isConvertErr = true; }

			int level;
			if(!int.TryParse(arrStr[16], out level)) { isConvertErr = true; }

			int CurrentWaveSave;
			if(!int.TryParse(arrStr[17], out CurrentWaveSave)) { isConvertErr = true; }

			float difficulty;
			if(!float.TryParse(arrStr[18], out difficulty)) { isConvertErr = true; }

			bool isFirstWaveSave;
			if(!bool.TryParse(arrStr[19], out isFirstWaveSave)) { isConvertErr = true; }

			bool isStartNextWaveSave;
			if(!bool.TryParse(arrStr[20], out isStartNextWaveSave)) { isConvertErr = true; }

			bool gameLoopBusySave;
			if(!bool.TryParse(arrStr[21], out gameLoopBusySave)) { isConvertErr = true; }

			int statusButtonWaveSave;
			if(!int.TryParse(arrStr[22], out statusButtonWaveSave)) { isConvertErr = true; }

			string strLabelWave = arrStr[23];
			string strLabelInfo = arrStr[24];

			int HealthFullSave = 20;
			if(arrStr.Length > 25) {
				if(!int.TryParse(arrStr[25], out HealthFullSave)) { isConvertErr = true; }
			}

			bool isOtherLevel = false;
			if(level != dataManager.currentlevel) {
				isOtherLevel = true;
			}
			if(difficulty != dataManager.levelDifficultyValue) {
				isOtherLevel = true;
			}
			if(isOtherLevel) {
				return false;
			}
			// Path indexes are restored by position, into the same first seven slots that the save
			// wrote.
			for(int i = 0; i < levelData.CountPathLevel; i++) {
				switch(i) {
					case 0:levelData.arrayWaves[i].currentIndex = cur_0; break;
					case 1:levelData.arrayWaves[i].currentIndex = cur_1; break;
					case 2:levelData.arrayWaves[i].currentIndex = cur_2; break;
					case 3:levelData.arrayWaves[i].currentIndex = cur_3; break;
					case 4:levelData.arrayWaves[i].currentIndex = cur_4; break;
					case 5:levelData.arrayWaves[i].currentIndex = cur_5; break;
					case 6:levelData.arrayWaves[i].currentIndex = cur_6; break;
				}
			}
			// Any saved speed other than exactly 1 selects the fast 0.02 s step.
			gameSpeedFloat = gameSpeedSave;
			if(gameSpeedFloat == 1f) {
				sprite_ButtonSpeed.spriteId = sprite_ButtonSpeed.GetSpriteIdByName("btn_speed");
				Time.fixedDeltaTime = 0.04f;
			} else {
				sprite_ButtonSpeed.spriteId = sprite_ButtonSpeed.GetSpriteIdByName("btn_speed_i");
				Time.fixedDeltaTime = 0.02f;
			}
			HealthFull = HealthFullSave;
			HealthCurrent = HealthCurrentSave;
			label_Health.text = "Health " + HealthCurrent.ToString();
			label_Health.Commit();
			scores = scoresSave;
			CurrentWave = CurrentWaveSave;
			gameCounter = gameCounterSave;
			gameGlobalTime = gameGlobalTimeSave;
			MoneyCount = MoneyCountSave;
			isFirstWave = isFirstWaveSave;
			isStartNextWave = isStartNextWaveSave;
			statusButtonWave = statusButtonWaveSave;
			label_Wave.text = strLabelWave;
			label_Wave.Commit();
			label_Info.text = strLabelInfo;
			label_Info.Commit();
			// The wave button's animation is stopped, and its state is redrawn from the saved
			// status.
			sprite_ButtonWave.Stop();
			if(statusButtonWave == STATUS_BUTTON_WAVE_IS_NONE) {
				buttonWave.enabled = false;
				sprite_ButtonWave.spriteId = sprite_ButtonWave.GetSpriteIdByName("btn_wave_i");
			}
			if(statusButtonWave == STATUS_BUTTON_WAVE_IS_NEXT_WAVE) {
				buttonWave.enabled = true;
				sprite_ButtonWave.spriteId = sprite_ButtonWave.GetSpriteIdByName("btn_wave");
			}
			if(isConvertErr) {
				return false;
			}
			return true;
		}
		return false;
	}
}
