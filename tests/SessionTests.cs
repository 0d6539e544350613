/*
 * Plays level 1 from xUnit facts through the Play harness, which takes text commands (presses,
 * keys, frame counts, "show"). Each test reads labels, sprites, saved data and the collected
 * printed output back. Leaving and continuing a level has a required order: exit, wait for
 * LevelScene, press Continue, then wait for LoadScene before reading any restored state. The saved
 * player record is a '|'-separated string under the key "L1_D0_PD_1". The last tests rewrite its
 * fields to check that only a matching record is applied.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>A level's session: the options panel, speed and pause, saving and continuing, rewarded videos,
/// the level's end and the analytics events, then the saved game's rules.</summary>
public class SessionTests {
	/// <summary>
	/// True only when the "show" dump lists the button as enabled, so a disabled or absent button
	/// both give false.
	/// </summary>
	static bool Shown(Play play, string button) => play.Do("show").Contains("button " + button + " enabled");

	/// <summary>
	/// Escaping makes braces and dots in part match literally; matches are counted without overlap.
	/// </summary>
	static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

	// Back to the level list, then Continue on the saved game.
	static void ExitAndContinue(Play play) {
		// The two WaitScene calls keep each press from reaching a scene that has not loaded yet.
		play.Do("press ButtonExitGame");
		play.WaitScene("LevelScene");
		play.Do("press Continue_Button");
		play.WaitScene("LoadScene");
	}

	[Fact]
	public void OptionsPanelResumesRestartsSwitchesSoundAndExits() {
		using var play = new Play();
		play.EnterLevel();
		play.Build(0, 230, 420);
		// The start money is 350 and a machine gun (kind 0) costs 20, so 330 is left.
		Assert.Equal(330, Play.Money);
		// Escape opens the panel, which shows ButtonResumeGame until it is pressed.
		play.Do("key Escape");
		Assert.True(Shown(play, "ButtonResumeGame"));
		play.Do("press ButtonResumeGame");
		Assert.False(Shown(play, "ButtonResumeGame"));
		play.Do("press Button_Options", "press Music_Button", "press Sound_Button");
		Assert.Equal("Music OFF", Play.Text("labelMusic"));
		Assert.Equal("Sound OFF", Play.Text("labelSound"));
		// Two frames let the restart take effect before the money is checked back at 350 with no
		// towers.
		play.Do("press ButtonRestartLevel", "frames 2");
		Assert.Equal(350, Play.Money);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Tower"));
		Assert.False(Shown(play, "ButtonResumeGame"));
		play.Do("press Button_Options", "press ButtonExitGame");
		play.WaitScene("LevelScene");
		// The Data flags are read after a fresh start, so this proves the music and sound switches
		// were stored and not just shown.
		play.Restart();
		play.Do("frames 1");
		Assert.False(Play.Data.isMusic);
		Assert.False(Play.Data.isSound);
	}

	[Fact]
	public void SpeedDoublesTheUnitsPaceAndPauseStopsThem() {
		using var play = new Play();
		play.EnterLevel();
		// 240 frames give the first enemy time to appear, so FindGameObjectWithTag finds one.
		play.Do("press Button_Wave", "frames 240");
		Transform unit = GameObject.FindGameObjectWithTag("UnitEnemy").transform;
		// step gives the distance the unit covers in 48 frames; it needs the unit alive through
		// every call.
		Func<float> step = () => { Vector3 p = unit.position; play.Do("frames 48"); return Vector3.Distance(p, unit.position); };
		float normal = step();
		play.Do("press Button_Speed");
		Assert.Equal("btn_speed_i", Play.Sprite("Button_Speed"));
		float fast = step();
		// The ratio is checked with a margin rather than as exactly 2.
		Assert.InRange(fast / normal, 1.8f, 2.2f);
		play.Do("press Button_Pause");
		Assert.Equal("btn_pause_i", Play.Sprite("Button_Pause"));
		// While paused the unit must not move at all, so the distance is exactly zero.
		Assert.Equal(0, step());
		play.Do("press Button_Pause");
		Assert.Equal("btn_pause", Play.Sprite("Button_Pause"));
		Assert.True(step() > 0);
	}

	[Fact]
	public void ExitAndSaveKeepsTheLevelAndContinueRestoresItPaused() {
		using var play = new Play();
		play.EnterLevel();
		play.Build(0, 230, 420);
		// Pausing before the labels are copied stops them changing between the copy and the save.
		play.Do("press Button_Wave", "frames 1500", "press Button_Pause");
		string money = Play.Text("Label_Money"), health = Play.Text("Label_Health"), wave = Play.Text("Label_Wave");
		play.Do("press Button_Options", "press ButtonExitGameSave");
		// Saving closes the panel; it is reopened before the plain exit.
		Assert.False(Shown(play, "ButtonResumeGame"));
		play.Do("press Button_Options", "press ButtonExitGame");
		play.WaitScene("LevelScene");
		Assert.Equal("continue_but", Play.Sprite("Continue_Button"));
		play.Do("press Continue_Button");
		play.WaitScene("LoadScene");
		Assert.Equal(money, Play.Text("Label_Money"));
		Assert.Equal(health, Play.Text("Label_Health"));
		Assert.Equal(wave, Play.Text("Label_Wave"));
		Assert.Contains("button Sprite enabled tower1 at 230 420", play.Do("show"));
		// A continued game comes back paused, so its pause button shows the pressed sprite.
		Assert.Equal("btn_pause_i", Play.Sprite("Button_Pause"));
		Assert.Contains("Analytics LoadGameState {currentlevel=1", play.Printed.ToString());
		// A rejected player record restarts the level and loads none of the saved game.
		PlayerPrefs.SetString("L1_D0_PD_1", "3|x|y");
		// The panel must be open for ExitAndContinue's ButtonExitGame press to reach the button.
		play.Do("press Button_Options");
		ExitAndContinue(play);
		Assert.Equal(350, Play.Money);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Tower"));
	}

	[Fact]
	public void RewardedVideosGiveMoneyAndHealthWhenAdsAreOn() {
		using var play = new Play();
		// Before entering the level, Cheats_Button in the options menu is pressed, which the test
		// name ties to ads being on. The 60-frame waits let the menu finish each change.
		play.Do("press Options_Button", "frames 60", "press Cheats_Button", "press Back_Button", "frames 60");
		play.EnterLevel();
		play.Do("press Button_Options");
		play.Do("press ButtonGetMoney");
		// 350 becomes 400, so one video pays 50; health goes from 20 to 25.
		Assert.Equal(400, Play.Money);
		play.Do("press ButtonGetHealth");
		Assert.Equal(25, Play.Health);
		string printed = play.Printed.ToString();
		// One rewarded video is shown for each of the two presses.
		Assert.Equal(2, Count(printed, "UnityAds: showing rewarded video"));
		Assert.Contains("Analytics ButtonClick_GetMoney {currentlevel=1", printed);
		Assert.Contains("Analytics ButtonClick_GetHealth {currentlevel=1", printed);
	}

	/// <summary>
	/// Each entry is tower kind, then x and y as screen points. Kind 0 costs 20 and kind 1 costs
	/// 50, which is what the wait in the loop uses.
	/// </summary>
	static readonly int[][] Towers = {
		new[] { 0, 230, 420 }, new[] { 0, 400, 340 }, new[] { 0, 150, 500 }, new[] { 1, 380, 380 }, new[] { 0, 500, 640 }, new[] { 0, 330, 600 },
		new[] { 1, 760, 300 }, new[] { 0, 584, 220 }, new[] { 0, 420, 240 }, new[] { 1, 450, 640 }, new[] { 1, 300, 240 } };

	[Fact]
	public void TheLastWaveBeatenScoresSubmitsUnlocksOpensTheNextLevelAndSaves() {
		using var play = new Play();
		// GPS_Button is pressed in the options menu before the level, and the later games-service
		// lines are expected in the output.
		play.Do("press Options_Button", "frames 60", "press GPS_Button", "press Back_Button", "frames 60");
		play.EnterLevel();
		play.Do("press Button_Speed", "press Button_Wave");
		foreach (int[] t in Towers) {
			while (Play.Money < (t[0] == 0 ? 20 : 50)) play.Do("frames 20");
			play.Build(t[0], t[1], t[2]);
		}
		// The loop runs at most 500 × 20 = 10000 frames and stops early at the level's end.
		for (int i = 0; i < 500 && !Play.Engine.isEndLevel; i++) play.Do("frames 20");
		// The anchors make any other info text fail, and the captured digits are reused below.
		Match score = Regex.Match(Play.Text("Label_Info"), @"^HighScore: (\d+)$");
		Assert.True(score.Success);
		play.WaitScene("LevelScene");
		string printed = play.Printed.ToString();
		Assert.Contains("GamesService: score " + score.Groups[1].Value + " (time 0 health 20) submitted to Level1_Easy", printed);
		Assert.Contains("GamesService: achievement unlocked Perfect_Level1_Easy", printed);
		Assert.Contains("Analytics Victory {currentlevel=1, CurrentWave=6,", printed);
		play.Restart();
		play.Do("frames 1");
		// After the restart the values are read from the stored data. The second levelState entry
		// reads 1, and the first easy slot holds this score and the health of 20.
		Assert.Equal(1, Play.Data.levelState[1]);
		Assert.Equal(int.Parse(score.Groups[1].Value), Play.Data.levelScoreEasy[0]);
		Assert.Equal(20, Play.Data.levelHealthEasy[0]);
	}

	[Fact]
	public void AnalyticsEventsAreSent() {
		using var play = new Play();
		// 620 frames pass on the menu before Buy_Button is pressed.
		play.Do("frames 620", "press Buy_Button");
		play.EnterLevel();
		play.Do("press Button_Speed", "press Button_Wave");
		// With no towers, the units run the level to game over, which is reported at wave 3.
		for (int i = 0; i < 500 && !Play.Engine.isEndLevel; i++) play.Do("frames 20");
		play.Restart();
		play.Do("frames 620");
		string printed = play.Printed.ToString();
		// Across both starts, the device and product events each appear exactly once in the
		// collected output.
		Assert.Equal(1, Count(printed, "Analytics Device {deviceModel="));
		Assert.Equal(1, Count(printed, "Analytics Product {Name=TowerDefence, Version=1.0}"));
		Assert.Contains("Analytics ButtonClick_BuyApp {OpenURL=https://store.example/app/full-edition}", printed);
		Assert.Contains("Analytics StartLevel {currentlevel=1}", printed);
		Assert.Contains("Analytics GameOver {currentlevel=1, CurrentWave=3,", printed);
	}

	// Towers and units as a player sees them: kind, place, stage, label, health.
	static string[] Field() =>
		GameObject.FindGameObjectsWithTag("Tower").Select(g => g.GetComponent<Tower>()).Select(t => "tower " + t.UnitType + " " + t.transform.position + " " + t.UpgradeStage + " " + t.labelUpgradeStatus.text)
		.Concat(GameObject.FindGameObjectsWithTag("UnitEnemy").Select(g => g.GetComponent<UnitEnemy>()).Select(u => "unit " + u.UnitType + " " + u.transform.position + " " + u.transform.eulerAngles.z.ToString("F1") + " " + u.HealthCurrent + "/" + u.HealthFull + " path " + u.selectedPath))
		.OrderBy(s => s).ToArray();

	[Fact]
	public void SavedGame_LeavingTheAppKeepsUnitsTowersMoneyHealthAndWave() {
		using var play = new Play();
		play.EnterLevel();
		play.Build(0, 230, 420);
		play.Build(1, 380, 380);
		// 900 frames put units on the field, and a third tower is built in mid-wave.
		play.Do("press Button_Wave", "frames 900");
		play.Build(0, 400, 340);
		// The 30 frames let the new tower start; "pause" then freezes everything before the
		// snapshot.
		play.Do("frames 30", "pause");
		string[] before = Field();
		string labels = Play.Text("Label_Money") + Play.Text("Label_Health") + Play.Text("Label_Wave");
		Assert.Contains(before, s => s.StartsWith("unit"));
		ExitAndContinue(play);
		// Field sorts its lines, so the check is free of search order but needs matching
		// positions, angles to one decimal, health and paths.
		Assert.Equal(before, Field());
		Assert.Equal(labels, Play.Text("Label_Money") + Play.Text("Label_Health") + Play.Text("Label_Wave"));
	}

	[Fact]
	public void SavedGame_APlayerRecordOfAnotherLevelOrDifficultyOrFieldCountIsNotApplied() {
		using var play = new Play();
		play.EnterLevel();
		play.Do("press Button_Wave", "frames 300", "pause", "press ButtonExitGame");
		play.WaitScene("LevelScene");
		string[] record = PlayerPrefs.GetString("L1_D0_PD_1").Split('|');
		// A record from a running level has 26 fields.
		Assert.Equal(26, record.Length);
		// Fields 2, 3 and 23 hold health, money and the wave label: the matching record shows "999
		// 7 Wave 4/5".
		record[2] = "7";
		record[3] = "999";
		record[23] = "Wave 4/5";
		// Each variant copies the edited record and changes one field. Changing field 16, 18 or 0
		// must be refused and give the fresh start of 350, 20 and Wave 1/5.
		Func<int, string, string> with = (i, v) => { string[] r = (string[])record.Clone(); r[i] = v; return string.Join("|", r); };
		foreach (string data in new[] { string.Join("|", record), with(16, "2"), with(18, "1.5"), with(0, "25") }) {
			PlayerPrefs.SetString("L1_D0_PD_1", data);
			play.Do("press Continue_Button");
			play.WaitScene("LoadScene");
			string seen = Play.Money + " " + Play.Health + " " + Play.Text("Label_Wave");
			Assert.Equal(data == string.Join("|", record) ? "999 7 Wave 4/5" : "350 20 Wave 1/5", seen);
			// Depending on how the load went, the panel may be closed, so it is opened only when
			// its exit button is hidden.
			if (!Shown(play, "ButtonExitGame")) play.Do("press Button_Options");
			play.Do("press ButtonExitGame");
			play.WaitScene("LevelScene");
		}
	}
}
