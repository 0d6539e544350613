/*
 * Plays levels through the host's taps and frames and checks the wave flow. It covers the HUD and
 * path markers at the start, each wave's units on their paths, and units that get through costing
 * health until game over. It also covers the countdown between waves, levels 2 and 3, and a
 * restart. Lv finds the level's objects by tag, reads the LevelData on the engine, and sends taps
 * and drags by screen point. Spawns and ByPath turn the units seen frame by frame into a string of
 * types per path, and Until runs frames with a watcher called before each one, so a test can
 * record or press buttons as the level goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What the level and tower tests share: the level's objects and the host's taps and drags.</summary>
static class Lv {
	/// <summary>
	/// Objects are looked up by tag on each call, so the result is a snapshot of this frame.
	/// </summary>
	public static T[] All<T>(string tag) where T : Component => GameObject.FindGameObjectsWithTag(tag).Select(g => g.GetComponent<T>()).ToArray();
	public static UnitEnemy[] Units => All<UnitEnemy>("UnitEnemy");
	public static Tower[] Towers => All<Tower>("Tower");
	public static LevelData Data => Play.Engine.GetComponent<LevelData>();
	/// <summary>
	/// Tests wait for this to come back on after pressing the wave button to mark the end of that
	/// wave's spawns.
	/// </summary>
	public static bool WaveOpen => Play.Get<tk2dButton>("Button_Wave").enabled;
	public static bool Shown(this Play play, string what) => play.Do("show").Contains(what);

	// Into level n from the menu (the level list centred on it, open).
	public static void Level(this Play play, int n) {
		play.Do("frames 1");
		Play.Data.currentlevel = n;
		// levelState counts from 0, so level n is opened at index n - 1.
		Play.Data.levelState[n - 1] = 1;
		play.EnterLevel();
	}

	// Drags tower kind (0 machine gun .. 5 howitzer) from its button to screen point x y.
	public static void Build(this Play play, int kind, float x, float y) => play.Do($"down {58 + 96 * kind} 35", $"move {x} {y}", "up");
	public static void Tap(this Play play, float x, float y) => play.Do($"down {x} {y}", "up");

	// Runs frames until done (false when it never is); each is called before every frame.
	public static bool Until(this Play play, Func<bool> done, int frames = 20000, Action each = null) {
		// done is tested before each frame and once more after the last, so a condition met on the
		// final frame still counts.
		for (int i = 0; i < frames; i++) {
			each?.Invoke();
			if (done()) return true;
			Runtime.Frame();
		}
		return done();
	}

	// Built and its construction over.
	public static bool Ready(Tower t) => t.UpgradeStage >= 0 && t.isUpgrade == 0;

	// Every unit spawned so far, by unitNumber, with what it was at its first sight.
	public static void Spawns(SortedDictionary<int, (int type, int path, Vector2 at)> seen, int after = 0) {
		// Only the first sighting is kept, so at is the spawn point, in pixels at 32 to a world
		// unit. after skips units numbered up to an earlier wave's last, so a cleared dictionary
		// gathers only new units. Because seen is sorted by unitNumber, ByPath lists the types in
		// spawn order.
		foreach (UnitEnemy u in Units)
			if (u.unitNumber > after && !seen.ContainsKey(u.unitNumber)) seen[u.unitNumber] = (u.UnitType, u.selectedPath, u.centerFloat);
	}

	// The spawns per path as "path:type,type.. path:type.." in spawn order.
	public static string ByPath(SortedDictionary<int, (int type, int path, Vector2 at)> seen) =>
		string.Join(" ", seen.Values.GroupBy(s => s.path).OrderBy(g => g.Key).Select(g => g.Key + ":" + string.Join(",", g.Select(s => s.type))));
}

/// <summary>A level, the wave flow, levels 2 and 3, and a restart.</summary>
public class LevelTests {
	[Fact]
	public void LevelStartsWithHudLabelsTowerButtonsAndPathMarkers() {
		using var play = new Play();
		play.EnterLevel();
		string show = play.Do("show");
		// Buttons sit 96 px apart, and tower kinds not yet open are disabled and show the lock
		// sprite.
		foreach (string b in new[] { "Button_MachineGun enabled tower1_icon_active at 58 35", "Button_RocketLauncher enabled tower2_icon_active at 154 35",
			"Button_Nitrogen enabled tower4_icon_active at 250 35", "Button_Lightning disabled tower_button_lock at 346 35",
			"Button_Flamethrower disabled tower_button_lock at 442 35", "Button_Howitzer disabled tower_button_lock at 538 35",
			"Button_Wave enabled btn_wave at 659 35", "Button_Pause enabled btn_pause at 794 35", "Button_Options enabled btn_options at 986 35" })
			Assert.Contains("button " + b + "\n", show);
		foreach (string l in new[] { "Label_Health: Health 20", "Label_Money: 350$", "Label_Wave: Wave 1/5", "label_MachineGun: 20", "label_RocketLauncher: 50", "label_Nitrogen: 30" })
			Assert.Contains(l + "\n", show);
		// A locked tower gets no price label, and neither the sale button nor the resume button is
		// up at the start.
		Assert.DoesNotContain("label_Howitzer", show);
		Assert.DoesNotContain("Button_Sale", show);
		Assert.DoesNotContain("ButtonResumeGame", show);
		// Markers along route 0 of each path, from its first point on; the air path (flown in wave 4) its own.
		SpriteEffect[] marks = Lv.All<SpriteEffect>("SpriteEffect");
		// Route points are in pixels; dividing by 32 gives world units, which are matched within
		// 0.01.
		Func<Vector2, SpriteEffect[]> at = p => marks.Where(m => ((Vector2)m.transform.position - p / 32).magnitude < 0.01f).ToArray();
		for (int p = 0; p < 3; p++) {
			Vector2[] route = Lv.Data.PathMap[p, 0].PointsPath;
			// Each path's first point has exactly one marker, cursor on path 0 and cursor3 on the
			// others.
			Assert.Equal(p == 0 ? "cursor" : "cursor3", Assert.Single(at(route[0])).GetComponent<tk2dSprite>().CurrentSpriteName);
			Assert.True(route.Count(r => at(r).Length > 0) > 8);
		}
		// No marker lies off route 0 of the three paths.
		Assert.All(marks, m => Assert.Contains(Enumerable.Range(0, 3), p => Lv.Data.PathMap[p, 0].PointsPath.Any(r => at(r).Contains(m))));
	}

	[Fact]
	public void WaveButtonStartsWavesOnTheirPathsAnnouncesAirRaidAndShowsTheCursor() {
		using var play = new Play();
		play.EnterLevel();
		play.Do("frames 30");
		// Before any wave, one cursor walks route 0 of path 1 and has already moved off its first
		// point.
		DrawCursorPath cursor = Assert.Single(Lv.All<DrawCursorPath>("CursorPath"));
		Assert.Equal(1, cursor.PathNumber);
		Vector2[] route = Lv.Data.PathMap[1, 0].PointsPath;
		Assert.Contains(route, r => ((Vector2)cursor.transform.position - r / 32).magnitude < 0.4f);
		Assert.NotEqual(route[0] / 32, (Vector2)cursor.transform.position);
		Assert.Empty(Lv.Units);

		var seen = new SortedDictionary<int, (int type, int path, Vector2 at)>();
		play.Do("press Button_Wave", "frames 3");
		// Three frames after the press, the info label counts down to the air raid and the button
		// shows btn_wave_i.
		Assert.Equal("AIR raid in 3 waves", Play.Text("Label_Info"));
		Assert.Equal("btn_wave_i", Play.Sprite("Button_Wave"));
		Assert.True(play.Until(() => Lv.WaveOpen, 2000, () => Lv.Spawns(seen)));
		Assert.Equal("1:1,1,1,1,1,1", Lv.ByPath(seen));
		// Wave 1 is six type-1 units on path 1, each appearing at the first point of one of path
		// 1's routes 0..3.
		Assert.All(seen.Values, s => Assert.Contains(s.at, Enumerable.Range(0, 4).Select(r => Lv.Data.PathMap[1, r].PointsPath[0])));

		// Called early, with wave 1 still on the map: wave 2 on paths 1 and 2 at once.
		int last = seen.Keys.Max();
		seen.Clear();
		play.Do("press Button_Wave", "frames 3");
		Assert.Equal("Wave 2/5", Play.Text("Label_Wave"));
		Assert.Equal("AIR raid in 2 waves", Play.Text("Label_Info"));
		Assert.True(play.Until(() => Lv.WaveOpen, 3000, () => Lv.Spawns(seen, last)));
		// Wave 2 puts one type 1, four type 2 and two type 3 on path 1, and five type 1 on path 2.
		Assert.Equal("1:1,2,2,2,2,3,3 2:1,1,1,1,1", Lv.ByPath(seen));
	}

	[Fact]
	public void UnitsWalkTheirRoutesAndThoseThatGetThroughCostHealthUntilTheGameIsOver() {
		using var play = new Play();
		play.EnterLevel();
		play.Do("press Button_Wave");
		var seen = new SortedDictionary<int, (int type, int path, Vector2 at)>();
		var gone = new HashSet<int>();
		UnitEnemy first = null;
		Vector2[] route = null;
		float far = 0;
		// Every unit that leaves the map, with no tower to stop it, takes its type's damage off the health.
		Action watch = () => {
			if (Play.Engine.isEndLevel) return;
			Lv.Spawns(seen);
			// The cast to object skips Unity's == override, which reports a destroyed object as
			// null, so first stays the same unit after it leaves the map.
			if ((object)first == null && Lv.Units.Length > 0) {
				first = Lv.Units.OrderBy(u => u.unitNumber).First();
				route = Lv.Data.PathMap[first.selectedPath, first.selectedPathRandom].PointsPath;
			}
			if ((object)first != null && !first.isRemove) {
				// The transform follows centerFloat in world units, that is pixels / 32.
				Assert.Equal((Vector3)(first.centerFloat / 32), new Vector3(first.transform.position.x, first.transform.position.y));
				// i is the nearest route point. The unit must be within 16.5 px of it and never
				// more than one point behind the furthest reached, so it keeps moving forward.
				int i = Enumerable.Range(0, route.Length).OrderBy(k => (route[k] - first.centerFloat).magnitude).First();
				Assert.True((route[i] - first.centerFloat).magnitude <= 16.5f, "off its route at " + first.centerFloat);
				Assert.True(i >= far - 1);
				far = Math.Max(far, i);
			}
			var alive = Lv.Units.Select(u => u.unitNumber).ToHashSet();
			gone.UnionWith(seen.Keys.Where(n => !alive.Contains(n)));
			// Health is checked every frame as 20 less the damage of every unit type gone from the
			// map. This holds because no tower is built, so each unit that leaves got through.
			Assert.Equal(20 - gone.Sum(n => Lv.Data.unitEnemyData[seen[n].type].damage), Play.Health);
			// Each wave is called as soon as the button allows, which brings the end sooner.
			if (Lv.WaveOpen) play.Do("press Button_Wave");
		};
		Assert.True(play.Until(() => Play.Engine.isEndLevel, 30000, watch));
		// The first unit reached the last point of its route.
		Assert.Equal(route.Length - 1, far);
		Assert.True(Play.Health <= 0);
		play.Do("frames 2");
		Assert.Empty(Lv.Units);
		// After game over, the resume button is shown and GameOver is printed.
		Assert.True(play.Shown("button ButtonResumeGame"));
		Assert.Contains("GameOver", play.Printed.ToString());
	}

	[Fact]
	public void WaveFlow_FirstWaveWaitsCountdownStartsTheNextAndTheLastWaveEndsTheLevel() {
		using var play = new Play();
		play.EnterLevel();
		// Two machine guns, a rocket launcher and a nitrogen tower are built.
		foreach (var (kind, x, y) in new[] { (0, 230, 420), (1, 370, 360), (0, 520, 280), (2, 630, 540) }) play.Build(kind, x, y);
		// After 3000 frames with no press, the first wave has not started by itself.
		play.Do("frames 3000");
		Assert.Empty(Lv.Units);
		Assert.True(Lv.WaveOpen);
		play.Do("press Button_Wave");
		// Wave 1 beaten: the next one counts down, callable until its last second, then starts by itself.
		Assert.True(play.Until(() => Play.Text("Label_Info").StartsWith("Next wave in")));
		Assert.Empty(Lv.Units);
		Assert.Equal("Next wave in 10 seconds", Play.Text("Label_Info"));
		Assert.True(Lv.WaveOpen);
		// The button goes off in the countdown's last second, and the wave label still reads 1/5
		// until the next wave's units appear.
		Assert.True(play.Until(() => Play.Text("Label_Info") == "Next wave in 1 second", 1000));
		Assert.False(Lv.WaveOpen);
		Assert.Equal("Wave 1/5", Play.Text("Label_Wave"));
		Assert.True(play.Until(() => Lv.Units.Length > 0, 300));
		Assert.Equal("Wave 2/5", Play.Text("Label_Wave"));
		// Called early from then on; after the last wave the button stays off, and its end ends the level.
		int calls = 0, clear = 0;
		// calls counts early calls, waves 3, 4 and 5, since wave 2 started itself. clear counts
		// frames in a row with no unit on the map, so a value under 5 means the early calls left
		// no gap between waves.
		Assert.True(play.Until(() => Play.Engine.isEndLevel, 20000, () => {
			clear = Lv.Units.Length == 0 ? clear + 1 : 0;
			if (Lv.WaveOpen) { calls++; play.Do("press Button_Wave"); }
		}));
		Assert.Equal(3, calls);
		Assert.True(clear < 5);
		Assert.Equal("Wave 5/5", Play.Text("Label_Wave"));
		Assert.Empty(Lv.Units);
		Assert.True(Play.Health > 0);
		// A won level shows the high score and ends on the final music, then goes back to the
		// level list.
		Assert.StartsWith("HighScore: ", Play.Text("Label_Info"));
		Assert.Equal("MUSIC_FINAL", Runtime.Sounds.Last());
		play.WaitScene("LevelScene");
	}

	[Theory]
	[InlineData(2, 400, "Wave 1/5", "12345", "1:1,1,1,1,1,2,2,2 2:3,3,3")]
	[InlineData(3, 450, "Wave 1/6", "123456", "1:1,2,2,2,2,2 2:3,4,4")]
	public void Levels2And3LoadWithTheirCashHealthWavesAndTowers(int level, int money, string wave, string open, string spawns) {
		using var play = new Play();
		play.Level(level);
		// Each level has its own starting cash, 400 on level 2 and 450 on level 3, with 5 and 6
		// waves.
		Assert.Equal(money, Play.Money);
		Assert.Equal(20, Play.Health);
		Assert.Equal(wave, Play.Text("Label_Wave"));
		string[] buttons = { "MachineGun", "RocketLauncher", "Nitrogen", "Lightning", "Flamethrower", "Howitzer" };
		// open lists the enabled buttons by position, 1 for MachineGun to 6 for Howitzer:
		// (char)('1' + 3) is '4', which is Lightning.
		for (int i = 0; i < 6; i++)
			Assert.Equal(open.Contains((char)('1' + i)), Play.Get<tk2dButton>("Button_" + buttons[i]).enabled);
		var seen = new SortedDictionary<int, (int type, int path, Vector2 at)>();
		play.Do("press Button_Wave");
		Assert.True(play.Until(() => Lv.WaveOpen, 2000, () => Lv.Spawns(seen)));
		Assert.Equal(spawns, Lv.ByPath(seen));
	}

	[Fact]
	public void RestartReplaysTheSameWavesFromTheStart() {
		using var play = new Play();
		play.EnterLevel();
		var seen = new SortedDictionary<int, (int type, int path, Vector2 at)>();
		play.Build(0, 230, 420);
		play.Do("press Button_Wave");
		Assert.True(play.Until(() => Lv.WaveOpen, 2000, () => Lv.Spawns(seen)));
		play.Do("press Button_Wave");
		Assert.True(play.Until(() => Lv.WaveOpen, 3000, () => Lv.Spawns(seen)));
		string first = Lv.ByPath(seen);
		// With one machine gun, path 1 gets wave 1's six type-1 units and then wave 2's seven, and
		// path 2 gets five.
		Assert.Equal("1:1,1,1,1,1,1,1,2,2,2,2,3,3 2:1,1,1,1,1", first);
		// Restarting from the options panel resets cash, health, wave, units and towers, and the
		// wave button opens again.
		play.Do("press Button_Options", "press ButtonRestartLevel", "frames 2");
		Assert.Equal(350, Play.Money);
		Assert.Equal(20, Play.Health);
		Assert.Equal("Wave 1/5", Play.Text("Label_Wave"));
		Assert.Empty(Lv.Units);
		Assert.Empty(Lv.Towers);
		Assert.False(play.Shown("ButtonResumeGame"));
		Assert.True(Lv.WaveOpen);
		// Only units numbered above the last one seen before the restart count for the replay.
		int last = seen.Keys.Max();
		seen.Clear();
		play.Do("press Button_Wave", "frames 3");
		Assert.Equal("AIR raid in 3 waves", Play.Text("Label_Info"));
		Assert.True(play.Until(() => Lv.WaveOpen, 2000, () => Lv.Spawns(seen, last)));
		play.Do("press Button_Wave");
		Assert.True(play.Until(() => Lv.WaveOpen, 3000, () => Lv.Spawns(seen, last)));
		// The replay gives the same types on the same paths in the same order.
		Assert.Equal(first, Lv.ByPath(seen));
	}
}
