/*
 * Runs the main menu through the host and checks its switches and panels. It covers the settings
 * read from PlayerPrefs at start, the slide into the level list, and the options panel and Escape.
 * It also covers the music, sound, games service and cheats switches kept across a restart, the
 * cloud panel, the outside links and the menu with no network. Settings are written to PlayerPrefs
 * and the host is restarted, so each test sees them as a new session does.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The main menu and the settings kept across a restart.</summary>
public class MenuTests {
	static bool Shown(Play play, string button) => play.Do("show").Contains("button " + button + " ");
	/// <summary>
	/// The menu music is the second AudioSource on the main camera.
	/// </summary>
	static AudioSource Music => Camera.main.GetComponents<AudioSource>()[1];
	static float Y(string name) => Play.Find(name).transform.localPosition.y;

	static void Options(Play play) {
		// The 120 frames let the options panel finish sliding in before its buttons are pressed.
		play.Do("frames 1", "press Options_Button", "frames 120");
		Assert.True(Shown(play, "Back_Button"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MenuOpensWithSavedSettings(bool flipped) {
		using var play = new Play();
		if (flipped) {
			// Music and sound are set off and games service and cheats on, each the opposite of a
			// fresh start; the restart makes the menu read them.
			foreach (string k in new[] { "isMusic", "isSound" }) PlayerPrefs.SetInt(k, 0);
			foreach (string k in new[] { "isGPS", "IS_UNITY_ADS" }) PlayerPrefs.SetInt(k, 1);
			PlayerPrefs.Save();
			play.Restart();
		}
		play.Do("frames 1");
		// The ring's angle changes between frame 1 and frame 11, so it turns as the menu opens.
		float ring = Play.Find("Ring").transform.eulerAngles.z;
		play.Do("frames 10");
		Assert.NotEqual(ring, Play.Find("Ring").transform.eulerAngles.z);
		Assert.Equal(!flipped, Music.isPlaying);
		Assert.Equal(flipped ? "sound_off_but" : "sound_on_but", Play.Sprite("Sound_Button"));
		Assert.Equal(flipped ? "music_off_but" : "music_on_but", Play.Sprite("Music_Button"));
		// The GPS switch shows btnQualityHD when signed in and btnQualitySD when signed out, and
		// the cheats switch follows IS_UNITY_ADS.
		Assert.Equal(flipped ? "btnQualityHD" : "btnQualitySD", Play.Sprite("GPS_Button"));
		Assert.Equal(flipped ? "btn_Cheats_ON" : "btn_Cheats_OFF", Play.Sprite("Cheats_Button"));
		Assert.Equal(flipped, play.Printed.ToString().Contains("GamesService: signed in"));
		Assert.True(Shown(play, "Buy_Button"));
	}

	[Fact]
	public void StartSlidesAwayAndFadesIntoLevelList() {
		using var play = new Play();
		play.Do("press Start_Button", "frames 30");
		// After 30 frames the menu has slid down, but the scene only changes to LevelScene
		// afterwards.
		Assert.True(Y("MenuScene") < -2);
		Assert.Equal("MenuScene", Runtime.SceneName);
		play.WaitScene("LevelScene");
		Assert.Contains("LoadLevel LevelScene", play.Printed.ToString());
	}

	[Fact]
	public void OptionsOpenAndCloseAndEscapeAtTopQuits() {
		using var play = new Play();
		Options(play);
		Assert.False(Shown(play, "Start_Button"));
		play.Do("press Back_Button", "frames 120");
		Assert.True(Shown(play, "Start_Button"));
		Assert.False(Shown(play, "Back_Button"));
		Options(play);
		play.Do("key Escape", "frames 120");
		Assert.True(Shown(play, "Start_Button"));
		// With options open, Escape closes them instead of quitting.
		Assert.False(Runtime.QuitRequested);
		// Escape during the slide-in leaves it to finish.
		play.Do("press Options_Button", "frames 40", "key Escape", "frames 300");
		// Escape 40 frames into the slide is ignored, and the panel still reaches y 0 to one
		// decimal.
		Assert.Equal(0f, Y("OptionsMenu"), 1);
		play.Do("key Escape", "frames 120");
		Assert.True(Shown(play, "Start_Button"));
		play.Do("key Escape");
		// Escape from the menu itself quits, and PlayerPrefs are written to the play folder.
		Assert.True(Runtime.QuitRequested);
		Assert.True(File.Exists(Path.Combine(play.Folder, "PlayerPrefs.txt")));
	}

	[Fact]
	public void MusicAndSoundSwitchesKeptAfterRestart() {
		using var play = new Play();
		Options(play);
		Assert.True(Music.isPlaying);
		play.Do("press Music_Button", "press Sound_Button");
		Assert.False(Music.isPlaying);
		Assert.Equal("music_off_but", Play.Sprite("Music_Button"));
		Assert.Equal("sound_off_but", Play.Sprite("Sound_Button"));
		// The options are closed and the game quit from the menu before the restart, as in the
		// quit test.
		play.Do("key Escape", "frames 120", "key Escape");
		play.Restart();
		play.Do("frames 1");
		Assert.False(Music.isPlaying);
		Assert.Equal("music_off_but", Play.Sprite("Music_Button"));
		Assert.Equal("sound_off_but", Play.Sprite("Sound_Button"));
		Options(play);
		play.Do("press Music_Button");
		Assert.True(Music.isPlaying);
		Assert.Equal("music_on_but", Play.Sprite("Music_Button"));
	}

	[Fact]
	public void GamesServiceSwitchSignsInAndOut() {
		using var play = new Play();
		Options(play);
		play.Do("press GPS_Button");
		Assert.Equal("btnQualityHD", Play.Sprite("GPS_Button"));
		Assert.Contains("GamesService: signed in", play.Printed.ToString());
		play.Do("press GPS_Button");
		Assert.Equal("btnQualitySD", Play.Sprite("GPS_Button"));
		// Sign-in comes before sign-out, and carriage returns are dropped so line endings do not
		// split the two.
		Assert.Contains("GamesService: signed in\nGamesService: signed out", play.Printed.ToString().Replace("\r", ""));
	}

	[Fact]
	public void CloudPanelSavesAndLoadsProgress() {
		using var play = new Play();
		play.Do("frames 1", "press ButtonCloud", "frames 120");
		Assert.False(Shown(play, "Start_Button"));
		Play.Data.levelState[1] = 1;
		Play.Data.levelScoreEasy[0] = 900;
		// The changed progress is saved, blanked, then loaded; level 2 open and a score of 900
		// after the restart show the loaded values came back and were kept.
		play.Do("press CloudSave_Button");
		Play.Data.levelState[1] = 0;
		Play.Data.levelScoreEasy[0] = 0;
		play.Do("press CloudLoad_Button", "press CloudBack_Button", "frames 120");
		Assert.True(Shown(play, "Start_Button"));
		Assert.Contains("CloudStorage: saved", play.Printed.ToString());
		Assert.Contains("CloudStorage: loaded", play.Printed.ToString());
		play.Restart();
		play.Do("press Start_Button");
		play.WaitScene("LevelScene");
		Assert.Equal("map_border", Play.Sprite("SpriteIcon02"));
		Assert.Equal("900", Play.Text("Score01_Easy"));
	}

	[Fact]
	public void LinksOpenStorePagesSiteAndAbout() {
		using var play = new Play();
		play.Do("frames 1", "press Buy_Button", "press DZ2_Button");
		string printed = play.Printed.ToString();
		// Each link logs an analytics event naming its page and then opens that page.
		Assert.Contains("Analytics ButtonClick_BuyApp {OpenURL=https://store.example/app/full-edition}", printed);
		Assert.Contains("OpenURL https://store.example/app/full-edition", printed);
		Assert.Contains("Analytics ButtonClick_DZ2 {OpenURL=https://store.example/app/second-game}", printed);
		Assert.Contains("OpenURL https://store.example/app/second-game", printed);
		Transform about = Play.Find("About").transform;
		play.Do("press About_Button");
		// About toggles between z -1 and z 1 on each press.
		Assert.Equal(-1f, about.position.z);
		play.Do("press About_Button");
		Assert.Equal(1f, about.position.z);
		Options(play);
		play.Do("press WWW_Button");
		Assert.Contains("OpenURL http://www.game-site.example", play.Printed.ToString());
	}

	[Fact]
	public void CheatsSwitchFlipsAdsAndKeepsIt() {
		using var play = new Play();
		Options(play);
		play.Do("press Cheats_Button");
		Assert.Equal("btn_Cheats_ON", Play.Sprite("Cheats_Button"));
		// The cheats switch drives IS_UNITY_ADS, and both survive a restart.
		Assert.True(Play.Data.IS_UNITY_ADS);
		play.Restart();
		play.Do("frames 1");
		Assert.Equal("btn_Cheats_ON", Play.Sprite("Cheats_Button"));
		Assert.True(Play.Data.IS_UNITY_ADS);
		Options(play);
		play.Do("press Cheats_Button");
		Assert.Equal("btn_Cheats_OFF", Play.Sprite("Cheats_Button"));
		Assert.False(Play.Data.IS_UNITY_ADS);
	}

	[Fact]
	public void Offline_HidesCloudAndKeepsGamesServiceSignedOut() {
		using var play = new Play();
		PlayerPrefs.SetInt("isGPS", 1);
		// This is set before the first frame, so the menu starts offline: though isGPS is 1, no
		// games service call is made, the cloud button is hidden, and the list shows neither games
		// button.
		Runtime.Reachability = NetworkReachability.NotReachable;
		play.Do("frames 1");
		Assert.False(Shown(play, "ButtonCloud"));
		Assert.DoesNotContain("GamesService", play.Printed.ToString());
		play.Do("press Start_Button");
		play.WaitScene("LevelScene");
		Assert.False(Shown(play, "LeaderBoard_Button"));
		Assert.False(Shown(play, "Achievements_Button"));
	}
}
