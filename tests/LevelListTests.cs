/*
 * Drives the host from the main menu into the level list and checks what the list shows and keeps.
 * It covers locked and open icons with each difficulty's best health and score, and the list
 * scrolling 18 units per level under a drag. It also covers the difficulty buttons, the Continue
 * button of a saved game, and the chosen level, difficulty and scores after a restart. The helpers
 * write progress into Play.Data before Start is pressed, so the list is built from it. SaveGame
 * leaves a game of level 1 ready to continue, and a last theory checks which levels Play loads and
 * which open the store.
 */
using UnityEngine;
using Xunit;

/// <summary>The level list, progress kept across a restart, and the demo edition.</summary>
public class LevelListTests {
	/// <summary>
	/// The trailing space makes the name match whole, so a button is not found inside a longer
	/// name.
	/// </summary>
	static bool Shown(Play play, string button) => play.Do("show").Contains("button " + button + " ");
	static float ListX => Play.Find("List").transform.localPosition.x;
	/// <summary>
	/// Both must hold: a Continue that cannot be used is disabled and shows continue_but_disable
	/// instead.
	/// </summary>
	static bool ContinueOffered => Play.Get<tk2dButton>("Continue_Button").enabled && Play.Sprite("Continue_Button") == "continue_but";

	// From the menu into the level list centred on level, with levels 1..open open.
	static void List(Play play, int level = 1, int open = 1) {
		play.Do("frames 1");
		// levelState counts from 0, so open 3 marks indexes 0..2, which are levels 1 to 3.
		for (int i = 0; i < open; i++) Play.Data.levelState[i] = 1;
		// This is set before Start is pressed, so the list opens centred on it.
		Play.Data.currentlevel = level;
		play.Do("press Start_Button");
		play.WaitScene("LevelScene");
	}

	// A game of level 1 saved after its first wave starts (the app leaves, then Exit), back in the list.
	static void SaveGame(Play play, string difficulty, params string[] commands) {
		play.EnterLevel(difficulty);
		play.Do(commands);
		play.Do("press Button_Wave", "frames 60", "pause", "press ButtonExitGame");
		play.WaitScene("LevelScene");
	}

	[Fact]
	public void IconsShowLockedOpenAndAwards() {
		using var play = new Play();
		play.Do("frames 1");
		DataManager d = Play.Data;
		d.levelScoreEasy[0] = 1200;
		d.levelHealthEasy[0] = 18;
		d.levelScoreHard[1] = 700;
		d.levelHealthHard[1] = 5;
		List(play, 1, 2);
		// Levels 1 and 2 are open and 3 is not; the 01 and 02 suffixes count from level 1, while
		// the data arrays count from 0.
		Assert.Equal("map_border", Play.Sprite("SpriteIcon01"));
		Assert.Equal("map_border", Play.Sprite("SpriteIcon02"));
		Assert.Equal("lock_icon", Play.Sprite("SpriteIcon03"));
		Assert.Equal("18", Play.Text("Health01_Easy"));
		Assert.Equal("1200", Play.Text("Score01_Easy"));
		Assert.Equal("5", Play.Text("Health02_Hard"));
		Assert.Equal("700", Play.Text("Score02_Hard"));
		// An award with a score sits at z -1 and one without at z 1: level 1 has an easy score but
		// no medium one, and level 3 has none.
		Assert.Equal(-1f, Play.Find("SpriteAward01_Easy").transform.localPosition.z);
		Assert.Equal(1f, Play.Find("SpriteAward01_Medium").transform.localPosition.z);
		Assert.Equal(1f, Play.Find("SpriteAward03_Easy").transform.localPosition.z);
	}

	// From level start, drag x 512 to toX on row y (the icons, or the difficulty buttons), hold: the list
	// is at held; release: it settles on level.
	[Theory]
	[InlineData(1, 312, 461, -12.5f, 2)]
	[InlineData(1, 462, 461, -3.125f, 2)]
	[InlineData(1, 712, 461, 0f, 1)]
	[InlineData(3, 712, 461, -23.5f, 2)]
	[InlineData(21, 312, 461, -360f, 21)]
	[InlineData(1, 312, 96, 0f, 1)]
	public void DragScrollsAndSettlesOnALevel(int start, int toX, int y, float held, int level) {
		using var play = new Play();
		List(play, start);
		Assert.Equal(-(start - 1) * 18f, ListX);
		play.Do($"down 512 {y}", $"move {toX} {y}", $"move {toX} {y}");
		// The list moves 1 unit per 16 px of drag, so 512 to 312 is -200 px, or -12.5 from level
		// 1's 0. Dragging right from level 1, or left from level 21 at -360, holds at the end.
		// From level 3 at -36, +200 px gives -23.5. A drag on the difficulty row at y 96 moves
		// nothing.
		Assert.Equal(held, ListX);
		play.Do("up", "frames 60");
		// Release snaps to a whole level 18 units apart: even the 50 px drag (-3.125) settles on
		// level 2 at -18, and currentlevel follows.
		Assert.Equal(-(level - 1) * 18f, ListX);
		Assert.Equal(level, Play.Data.currentlevel);
	}

	[Fact]
	public void DifficultyButtonsAndContinueWhereSaved() {
		using var play = new Play();
		SaveGame(play, "Medium_Button");
		// The saved game's difficulty is selected when the list comes back.
		Assert.Equal("medium_but_press", Play.Sprite("Medium_Button"));
		Assert.True(ContinueOffered);
		// Continue is tied to the saved game's difficulty and level: another difficulty disables
		// it, Medium offers it again, and scrolling to level 2 takes it away.
		play.Do("press Easy_Button");
		Assert.Equal(new[] { "easy_but_press", "medium_but", "hard_but" }, new[] { Play.Sprite("Easy_Button"), Play.Sprite("Medium_Button"), Play.Sprite("Hard_Button") });
		Assert.False(Play.Get<tk2dButton>("Continue_Button").enabled);
		Assert.Equal("continue_but_disable", Play.Sprite("Continue_Button"));
		play.Do("press Hard_Button");
		Assert.Equal("hard_but_press", Play.Sprite("Hard_Button"));
		Assert.False(ContinueOffered);
		play.Do("press Medium_Button");
		Assert.True(ContinueOffered);
		play.Do("down 512 461", "move 312 461", "move 312 461", "up", "frames 60");
		Assert.False(ContinueOffered);
	}

	[Fact]
	public void PlayStartsTheLevelAfresh() {
		using var play = new Play();
		SaveGame(play, "Easy_Button");
		play.Do("press Continue_Button");
		play.WaitScene("LoadScene");
		play.Do("pause", "press ButtonExitGame");
		play.WaitScene("LevelScene");
		Assert.True(ContinueOffered);
		// Only text printed after this mark is checked, so the LoadGameState printed by the
		// Continue above does not count.
		int mark = play.Printed.ToString().Length;
		play.Do("press Play_Button");
		play.WaitScene("LoadScene");
		string printed = play.Printed.ToString().Substring(mark);
		Assert.Contains("Analytics StartLevel {currentlevel=1}", printed);
		Assert.DoesNotContain("LoadGameState", printed);
		// 350 is level 1's starting cash, so nothing of the saved game was loaded.
		Assert.Equal(350, Play.Money);
		play.Do("press Button_Options", "press ButtonExitGame");
		play.WaitScene("LevelScene");
		// After this fresh game is left before any wave, the earlier save is no longer offered.
		Assert.False(ContinueOffered);
	}

	[Fact]
	public void ContinueResumesTheSavedGame() {
		using var play = new Play();
		SaveGame(play, "Easy_Button", "down 58 35", "move 230 420", "up", "frames 10");
		play.Do("press Continue_Button");
		play.WaitScene("LoadScene");
		Assert.Contains("Analytics LoadGameState {currentlevel=1, CurrentWave=1", play.Printed.ToString());
		// The saved game had bought a machine gun (the drag from 58 35) for 20, so 350 - 20 = 330
		// shows its state came back.
		Assert.Equal(330, Play.Money);
	}

	[Fact]
	public void LeaderboardAndAchievementsWhenSignedIn() {
		using var play = new Play();
		List(play);
		Assert.False(Shown(play, "LeaderBoard_Button"));
		Assert.False(Shown(play, "Achievements_Button"));
		play.Do("key Escape");
		play.WaitScene("MenuScene");
		// Signing in goes through GPS_Button in the options panel, and the 120-frame waits let the
		// panel slide in and out.
		play.Do("press Options_Button", "frames 120", "press GPS_Button", "press Back_Button", "frames 120", "press Start_Button");
		play.WaitScene("LevelScene");
		play.Do("press Medium_Button", "press LeaderBoard_Button", "press Achievements_Button");
		string printed = play.Printed.ToString();
		// The leaderboard follows the chosen level and difficulty, here level 1 on Medium.
		Assert.Contains("GamesService: leaderboard Level1_Medium", printed);
		Assert.Contains("GamesService: achievements", printed);
	}

	[Fact]
	public void EscapeGoesBackToTheMenu() {
		using var play = new Play();
		List(play);
		play.Do("key Escape");
		play.WaitScene("MenuScene");
		Assert.Contains("LoadLevel MenuScene", play.Printed.ToString());
		Assert.True(Shown(play, "Start_Button"));
	}

	[Fact]
	public void ProgressKeptAcrossRestart() {
		using var play = new Play();
		play.Do("frames 1");
		Play.Data.levelScoreHard[1] = 700;
		List(play, 1, 3);
		// A 200 px drag to the left moves from level 1 to level 2, as in the drag theory, before
		// level 2 is played on Hard.
		play.Do("press Hard_Button", "down 512 461", "move 312 461", "move 312 461", "up", "frames 60", "press Play_Button");
		play.WaitScene("LoadScene");
		play.Restart();
		play.Do("press Start_Button");
		play.WaitScene("LevelScene");
		// -18 is level 2, the level last played, and Hard was the difficulty last used; levels 1
		// to 3 stay open and level 4 stays locked.
		Assert.Equal(-18f, ListX);
		Assert.Equal("hard_but_press", Play.Sprite("Hard_Button"));
		Assert.Equal("map_border", Play.Sprite("SpriteIcon03"));
		Assert.Equal("lock_icon", Play.Sprite("SpriteIcon04"));
		Assert.Equal("700", Play.Text("Score02_Hard"));
	}

	// In the demo edition (IS_DEMO_APP), Play on a level above 3 opens the store page even when open.
	[Theory]
	[InlineData(2, 1, null)]
	[InlineData(3, 3, "LoadScene")]
	[InlineData(4, 4, "store")]
	[InlineData(21, 21, "store")]
	public void DemoSendsLevelsAbove3ToTheStore(int level, int open, string result) {
		using var play = new Play();
		List(play, level, open);
		play.Do("press Play_Button", "frames 60");
		// With only level 1 open, level 2 is locked, so Play stays in the list. Level 3 loads,
		// while levels 4 and 21 open the store and stay in the list.
		Assert.Equal(result == "LoadScene" ? "LoadScene" : "LevelScene", Runtime.SceneName);
		Assert.Equal(result == "store", play.Printed.ToString().Contains("OpenURL https://store.example/app/full-edition"));
	}
}
