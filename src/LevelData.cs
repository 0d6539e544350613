using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The enemy table and the current level's data. Resources/Levels/level<n>.txt holds one item a line,
/// words split by spaces; the first word names the item (other lines are ignored); "waves", then
/// "paths", come before any "route" or "wave" line:
///   cash <StartCash>   health <Health>   time <gameGlobalTimeMax>   mount <mountNumberPrefab>
///   waves <countWaves>   paths <CountPathLevel, path 0 being the air path>
///   towers <six values in button order; -1 locks that button>
///   route <path> x y x y ...   corners in map points; four lines a path, routes 0 to 3 in order.
///   wave <wave from 1> <path> type interval count type interval count ...
/// A path's wave lines come in wave order and make its arrayWaves list, each line followed by a 0
/// entry that ends the path's share of that wave. Interval is in fixed frames after the previous
/// unit; the first entry of a line has interval 0 and count 1 (it spawns as the wave starts).
/// Resources/Levels/grid<n>.bytes: 1024 x 768 bits, bit (int)(y/2)*1024 + (int)(x/2), lowest bit
/// first, set where a tower may stand.
/// </summary>
public class LevelData : MonoBehaviour
{
	const int MAX_ALTERNATIVE_PATH = 4;
	const int MAX_UNIT_TYPE = 24;
	const float STEP_POINTS = 16f;

	public struct UNIT_ENEMY_DATA {
		public float Health;
		public float Velosity;
		public float width;
		public float height;
		public int score;
		public int money;
		public int damage;
		public string imageName;
		public bool isAnimated;
		public bool isAir;
	}

	public class PathPoints {
		public Vector2[] PointsPath;
	}

	public class WavesPath {
		public int[] UnitType;
		public int[] UnitInterval;
		public int[] UnitCount;
		public int currentIndex;
		public int gameTimeCounter;
	}

	public UNIT_ENEMY_DATA[] unitEnemyData;
	public int StartCash, Health, countWaves, CountPathLevel, gameGlobalTimeMax, mountNumberPrefab;
	public int[] IsTowers;
	public byte[] bytesGrid;
	public PathPoints[,] PathMap;
	public WavesPath[] arrayWaves;

	int[,] wavesOfPath;
	int[][] unitCountStart;

	// Health, speed (points a fixed frame), width, height, score, money, damage; unit types 1 to 24:
	// 1-2 infantry, 3-10 vehicles, 11-15 air, 16-18 bosses, 19-24 vehicles carrying infantry.
	static readonly float[,] UNITS = {
		{40, 1.8f, 30, 30, 10, 3, 1}, {60, 1.6f, 30, 30, 15, 4, 1},
		{120, 1.5f, 50, 50, 20, 6, 1}, {200, 1.4f, 55, 55, 30, 8, 1}, {260, 1.3f, 55, 60, 35, 9, 1},
		{320, 1.3f, 60, 60, 40, 10, 2}, {380, 1.2f, 60, 65, 45, 11, 2}, {450, 1.2f, 65, 65, 50, 12, 2},
		{520, 1.1f, 70, 70, 60, 14, 3}, {600, 1f, 70, 70, 70, 15, 3},
		{100, 2.5f, 50, 50, 25, 6, 1}, {140, 2.4f, 55, 55, 30, 8, 1}, {180, 2.3f, 60, 60, 35, 9, 1},
		{220, 2.2f, 65, 65, 40, 10, 2}, {260, 2f, 70, 70, 50, 12, 2},
		{1500, 0.8f, 100, 100, 300, 60, 5}, {2000, 0.7f, 100, 100, 400, 80, 5}, {2600, 0.6f, 110, 110, 500, 100, 5},
		{250, 1.3f, 60, 60, 40, 10, 2}, {300, 1.3f, 60, 65, 45, 11, 2}, {350, 1.2f, 65, 65, 50, 12, 2},
		{400, 1.2f, 65, 70, 55, 13, 2}, {450, 1.1f, 70, 70, 60, 14, 3}, {500, 1f, 70, 70, 65, 15, 3}
	};

	public void InitUnitEnemyData() {
		unitEnemyData = new UNIT_ENEMY_DATA[MAX_UNIT_TYPE + 1];
		for(int i = 1; i <= MAX_UNIT_TYPE; i++) {
			UNIT_ENEMY_DATA d;
			d.Health = UNITS[i - 1, 0];
			d.Velosity = UNITS[i - 1, 1];
			d.width = UNITS[i - 1, 2];
			d.height = UNITS[i - 1, 3];
			d.score = (int)UNITS[i - 1, 4];
			d.money = (int)UNITS[i - 1, 5];
			d.damage = (int)UNITS[i - 1, 6];
			d.imageName = "unit" + i;
			d.isAnimated = i <= 2;
			d.isAir = i >= 11 && i <= 15;
			unitEnemyData[i] = d;
		}
	}

	public void LoadLevel() {
		int level = GameObject.FindGameObjectWithTag("DataManager").GetComponent<DataManager>().currentlevel;
		bytesGrid = (Resources.Load("Levels/grid" + level) as TextAsset).bytes;
		string[] lines = (Resources.Load("Levels/level" + level) as TextAsset).text.Split('\n');
		List<int>[] lists = null;
		int[] routes = null;
		foreach(string line in lines) {
			string[] s = line.Split(new char[] {' ', '\t', '\r'}, System.StringSplitOptions.RemoveEmptyEntries);
			if(s.Length < 2 || s[0].StartsWith("#")) {
				continue;
			}
			int[] v = new int[s.Length - 1];
			for(int i = 0; i < v.Length; i++) {
				v[i] = int.Parse(s[i + 1]);
			}
			switch(s[0]) {
				case "cash": StartCash = v[0]; break;
				case "health": Health = v[0]; break;
				case "time": gameGlobalTimeMax = v[0]; break;
				case "mount": mountNumberPrefab = v[0]; break;
				case "towers": IsTowers = v; break;
				case "waves": countWaves = v[0]; break;
				case "paths":
					CountPathLevel = v[0];
					PathMap = new PathPoints[CountPathLevel, MAX_ALTERNATIVE_PATH];
					routes = new int[CountPathLevel];
					lists = new List<int>[CountPathLevel];
					for(int i = 0; i < CountPathLevel; i++) {
						lists[i] = new List<int>();
					}
					wavesOfPath = new int[countWaves, CountPathLevel];
					break;
				case "route":
					// The file gives the corners; the route gets a point every STEP_POINTS map points
					// between them, as units walk it point by point and drawPathUnits marks every tenth.
					List<Vector2> points = new List<Vector2>();
					for(int i = 1; i + 3 < v.Length; i += 2) {
						Vector2 a = new Vector2(v[i], v[i + 1]);
						Vector2 b = new Vector2(v[i + 2], v[i + 3]);
						int steps = Mathf.Max(1, (int)(Vector2.Distance(a, b) / STEP_POINTS));
						for(int k = 0; k < steps; k++) {
							points.Add(Vector2.Lerp(a, b, (float)k / steps));
						}
					}
					points.Add(new Vector2(v[v.Length - 2], v[v.Length - 1]));
					PathPoints pathPoints = new PathPoints();
					pathPoints.PointsPath = points.ToArray();
					PathMap[v[0], routes[v[0]]++] = pathPoints;
					break;
				case "wave":
					wavesOfPath[v[0] - 1, v[1]] = 1;
					for(int i = 2; i + 2 < v.Length; i += 3) {
						lists[v[1]].AddRange(new int[] {v[i], v[i + 1], v[i + 2]});
					}
					lists[v[1]].AddRange(new int[] {0, 0, 0});
					break;
			}
		}
		arrayWaves = new WavesPath[CountPathLevel];
		unitCountStart = new int[CountPathLevel][];
		for(int p = 0; p < CountPathLevel; p++) {
			int n = lists[p].Count / 3;
			WavesPath wavesPath = new WavesPath();
			wavesPath.UnitType = new int[n];
			wavesPath.UnitInterval = new int[n];
			wavesPath.UnitCount = new int[n];
			unitCountStart[p] = new int[n];
			for(int i = 0; i < n; i++) {
				wavesPath.UnitType[i] = lists[p][i * 3];
				wavesPath.UnitInterval[i] = lists[p][i * 3 + 1];
				unitCountStart[p][i] = lists[p][i * 3 + 2];
			}
			arrayWaves[p] = wavesPath;
		}
		InitPathPoints(arrayWaves);
	}

	/// <summary>
	/// 1 when the path takes part in the 0-based wave, else 0.
	/// </summary>
	public int GetTheWavesPath(int wave, int path) {
		if(wave < 0 || wave >= countWaves || path < 0 || path >= CountPathLevel) {
			return 0;
		}
		return wavesOfPath[wave, path];
	}

	/// <summary>
	/// Puts every path's cursor and spawn counter back to the start and restores the unit counts
	/// that the game loop counts down in place.
	/// </summary>
	public void InitPathPoints(WavesPath[] waves) {
		for(int p = 0; p < waves.Length; p++) {
			waves[p].currentIndex = 0;
			waves[p].gameTimeCounter = 0;
			System.Array.Copy(unitCountStart[p], waves[p].UnitCount, unitCountStart[p].Length);
		}
	}
}
