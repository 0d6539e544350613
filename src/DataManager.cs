using UnityEngine;

/// <summary>
/// Keeps the settings and the level progress across scene loads (on DataManagerPrefab, tagged
/// DataManager). It loads them from PlayerPrefs when it wakes and writes them in SaveUserData. It
/// also names the PlayerPrefs keys of a level's saved game and talks to the games service and the
/// cloud storage.
/// </summary>
public class DataManager : MonoBehaviour {

	const int MAX_COUNT_LEVELS = 21;

	// The saved-game keys gameEngine appends to GenerateKeySave().
	const string
	STR_TOWER_COUNT = "TC_1",
	STR_TOWER = "T_1",
	STR_UNIT_ENEMY_AIR = "UEA_1",
	STR_UNIT_ENEMY_AIR_COUNT = "UEAC_1",
	STR_UNIT_ENEMY = "UE_1",
	STR_UNIT_ENEMY_COUNT = "UEC_1",
	STR_PLAYER_DATA = "PD_1";

	const string
	KEY_MUSIC = "isMusic",
	KEY_SOUND = "isSound",
	KEY_GPS = "isGPS",
	KEY_UNITY_ADS = "IS_UNITY_ADS",
	KEY_ALL_OPEN_LEVELS = "isAllOpenLevels",
	KEY_CURRENT_LEVEL = "currentlevel",
	KEY_DIFFICULTY = "levelDifficultyValue";

	static readonly string[] ARRAY_KEYS = { "levelState", "levelScoreEasy", "levelScoreMedium", "levelScoreHard", "levelHealthEasy", "levelHealthMedium", "levelHealthHard" };
	static readonly string[] DIFFICULTY_NAMES = { "Easy", "Medium", "Hard" };

	/// <summary>
	/// This build is the demo edition: levels above 3 open the store page. Nothing turns it off.
	/// </summary>
	public readonly bool IS_DEMO_APP = true;

	public bool isMusic = true;
	public bool isSound = true;
	public bool isGPS = false;
	public bool IS_UNITY_ADS = false;

	public int currentlevel = 1;
	public float levelDifficultyValue = 1.0f;
	public readonly float DifficultyEasy = 1.0f;
	public readonly float DifficultyMedium = 1.5f;
	public readonly float DifficultyHard = 2.0f;

	public readonly int MAX_COUNT_LEVELS_IN_GAME = MAX_COUNT_LEVELS;
	// 0 locked, 1 open; index 0 is level 1.
	public int[] levelState = new int[MAX_COUNT_LEVELS];
	public int[] levelScoreEasy = new int[MAX_COUNT_LEVELS];
	public int[] levelScoreMedium = new int[MAX_COUNT_LEVELS];
	public int[] levelScoreHard = new int[MAX_COUNT_LEVELS];
	public int[] levelHealthEasy = new int[MAX_COUNT_LEVELS];
	public int[] levelHealthMedium = new int[MAX_COUNT_LEVELS];
	public int[] levelHealthHard = new int[MAX_COUNT_LEVELS];

	public bool isAllOpenLevels = false;
	// True when the level about to load continues its saved game.
	public bool isSaveStateEnable = false;
	public bool isSaveCloudDone = false;
	public bool isLoadCloudDone = false;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		LoadUserData();
	}

	int[][] LevelArrays()
	{
		return new int[][] { levelState, levelScoreEasy, levelScoreMedium, levelScoreHard, levelHealthEasy, levelHealthMedium, levelHealthHard };
	}

	/// <summary>
	/// Reads the settings and the progress from PlayerPrefs; a first run gets music and sound on,
	/// the games service off and only level 1 open.
	/// </summary>
	void LoadUserData()
	{
		isMusic = PlayerPrefs.GetInt(KEY_MUSIC, 1) == 1;
		isSound = PlayerPrefs.GetInt(KEY_SOUND, 1) == 1;
		isGPS = PlayerPrefs.GetInt(KEY_GPS, 0) == 1;
		IS_UNITY_ADS = PlayerPrefs.GetInt(KEY_UNITY_ADS, 0) == 1;
		isAllOpenLevels = PlayerPrefs.GetInt(KEY_ALL_OPEN_LEVELS, 0) == 1;
		currentlevel = Mathf.Clamp(PlayerPrefs.GetInt(KEY_CURRENT_LEVEL, 1), 1, MAX_COUNT_LEVELS);
		levelDifficultyValue = PlayerPrefs.GetFloat(KEY_DIFFICULTY, DifficultyEasy);
		int[][] arrays = LevelArrays();
		for (int i = 0; i < arrays.Length; i++)
		{
			ReadInts(PlayerPrefs.GetString(ARRAY_KEYS[i], string.Empty), arrays[i]);
		}
		levelState[0] = 1;
	}

	public void SaveUserData()
	{
		PlayerPrefs.SetInt(KEY_MUSIC, isMusic ? 1 : 0);
		PlayerPrefs.SetInt(KEY_SOUND, isSound ? 1 : 0);
		PlayerPrefs.SetInt(KEY_GPS, isGPS ? 1 : 0);
		PlayerPrefs.SetInt(KEY_UNITY_ADS, IS_UNITY_ADS ? 1 : 0);
		PlayerPrefs.SetInt(KEY_ALL_OPEN_LEVELS, isAllOpenLevels ? 1 : 0);
		PlayerPrefs.SetInt(KEY_CURRENT_LEVEL, currentlevel);
		PlayerPrefs.SetFloat(KEY_DIFFICULTY, levelDifficultyValue);
		int[][] arrays = LevelArrays();
		for (int i = 0; i < arrays.Length; i++)
		{
			PlayerPrefs.SetString(ARRAY_KEYS[i], string.Join(",", arrays[i]));
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Fills values from a comma-separated list only when it holds exactly values.Length numbers.
	/// </summary>
	static bool ReadInts(string text, int[] values)
	{
		string[] parts = text.Split(',');
		if (parts.Length != values.Length) return false;
		int[] read = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			if (!int.TryParse(parts[i], out read[i])) return false;
		}
		read.CopyTo(values, 0);
		return true;
	}

	// SAVED GAME -----------------------------------------------------------

	/// <summary>
	/// 0, 1 or 2 for easy, medium or hard.
	/// </summary>
	int GetDifficultyIndex()
	{
		if (levelDifficultyValue == DifficultyHard) return 2;
		if (levelDifficultyValue == DifficultyMedium) return 1;
		return 0;
	}

	/// <summary>
	/// The key prefix of the current level and difficulty, e.g. "L3_D1_" for level 3 on medium.
	/// </summary>
	public string GenerateKeySave()
	{
		return "L" + currentlevel + "_D" + GetDifficultyIndex() + "_";
	}

	public bool checkSaveStateData()
	{
		return PlayerPrefs.HasKey(GenerateKeySave() + STR_PLAYER_DATA);
	}

	public void deleteSaveStateData()
	{
		string strKeyPrefix = GenerateKeySave();
		DeleteNumberedKeys(strKeyPrefix + STR_UNIT_ENEMY, strKeyPrefix + STR_UNIT_ENEMY_COUNT);
		DeleteNumberedKeys(strKeyPrefix + STR_UNIT_ENEMY_AIR, strKeyPrefix + STR_UNIT_ENEMY_AIR_COUNT);
		DeleteNumberedKeys(strKeyPrefix + STR_TOWER, strKeyPrefix + STR_TOWER_COUNT);
		PlayerPrefs.DeleteKey(strKeyPrefix + STR_PLAYER_DATA);
		PlayerPrefs.Save();
	}

	static void DeleteNumberedKeys(string keyItem, string keyCount)
	{
		int count = PlayerPrefs.GetInt(keyCount, 0);
		for (int i = 1; i <= count; i++)
		{
			PlayerPrefs.DeleteKey(keyItem + i);
		}
		PlayerPrefs.DeleteKey(keyCount);
	}

	// GAMES SERVICE --------------------------------------------------------

	public void SignIn()
	{
		if (isConnected() && !GamesService.IsSignedIn)
		{
			GamesService.SignIn();
		}
	}

	public void SignOut()
	{
		if (GamesService.IsSignedIn)
		{
			GamesService.SignOut();
		}
	}

	/// <summary>
	/// Called by the menu at start while connected: with the games service switched on, it signs in.
	/// </summary>
	public void SetEStartUp(int status)
	{
		if (isGPS)
		{
			SignIn();
		}
	}

	bool isSignedIn()
	{
		return isConnected() && GamesService.IsSignedIn;
	}

	/// <summary>
	/// The board of a level and difficulty, e.g. "Level3_Medium".
	/// </summary>
	static string GetLeaderboardId(int level, int difficultyIndex)
	{
		return "Level" + level + "_" + DIFFICULTY_NAMES[difficultyIndex];
	}

	public void DM_SubmitScore(int level, int difficultyIndex, int score, int time, int health)
	{
		if (isSignedIn())
		{
			GamesService.SubmitScore(GetLeaderboardId(level, difficultyIndex), score, "time " + time + " health " + health);
		}
	}

	public void DM_ShowLeaderboard(int level, int difficultyIndex)
	{
		if (isSignedIn())
		{
			GamesService.ShowLeaderboard(GetLeaderboardId(level, difficultyIndex));
		}
	}

	/// <summary>
	/// Unlocks the perfect-run achievement of a level and difficulty, e.g. "Perfect_Level3_Medium".
	/// </summary>
	public void DM_UnlockAchivements(int level, int difficultyIndex)
	{
		if (isSignedIn())
		{
			GamesService.UnlockAchievement("Perfect_" + GetLeaderboardId(level, difficultyIndex));
		}
	}

	public void DM_ShowAchievements(int level, int difficultyIndex)
	{
		if (isSignedIn())
		{
			GamesService.ShowAchievements();
		}
	}

	// CLOUD ----------------------------------------------------------------

	/// <summary>
	/// The settings, then each progress array, separated by ';':
	/// "music,sound,gps,ads,allOpen,level,difficultyIndex;levelState;scoresEasy;...;healthHard".
	/// </summary>
	string UserDataToString()
	{
		string data = (isMusic ? 1 : 0) + "," + (isSound ? 1 : 0) + "," + (isGPS ? 1 : 0) + "," + (IS_UNITY_ADS ? 1 : 0) + ","
			+ (isAllOpenLevels ? 1 : 0) + "," + currentlevel + "," + GetDifficultyIndex();
		foreach (int[] values in LevelArrays())
		{
			data += ";" + string.Join(",", values);
		}
		return data;
	}

	/// <summary>
	/// Applies a string from UserDataToString; anything malformed is refused as a whole.
	/// </summary>
	bool UserDataFromString(string data)
	{
		int[][] arrays = LevelArrays();
		string[] parts = data.Split(';');
		int[] settings = new int[7];
		if (parts.Length != arrays.Length + 1 || !ReadInts(parts[0], settings)) return false;
		int[][] read = new int[arrays.Length][];
		for (int i = 0; i < arrays.Length; i++)
		{
			read[i] = new int[MAX_COUNT_LEVELS];
			if (!ReadInts(parts[i + 1], read[i])) return false;
		}
		isMusic = settings[0] == 1;
		isSound = settings[1] == 1;
		isGPS = settings[2] == 1;
		IS_UNITY_ADS = settings[3] == 1;
		isAllOpenLevels = settings[4] == 1;
		currentlevel = Mathf.Clamp(settings[5], 1, MAX_COUNT_LEVELS);
		levelDifficultyValue = settings[6] == 2 ? DifficultyHard : (settings[6] == 1 ? DifficultyMedium : DifficultyEasy);
		for (int i = 0; i < arrays.Length; i++)
		{
			read[i].CopyTo(arrays[i], 0);
		}
		levelState[0] = 1;
		return true;
	}

	public void SaveUserDataCloud()
	{
		CloudStorage.Save(UserDataToString(), (bool success) => {
			isSaveCloudDone = success;
		});
	}

	public void LoadUserDataCloud()
	{
		CloudStorage.Load((string data) => {
			if (data != null && UserDataFromString(data))
			{
				SaveUserData();
				isLoadCloudDone = true;
			}
		});
	}

	public bool isConnected()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	// Placeholder store pages: the full edition and the second game.
	public string Get_URL_STORE()
	{
		return "https://store.example/app/full-edition";
	}

	public string Get_URL_STORE_DZ2()
	{
		return "https://store.example/app/second-game";
	}
}
