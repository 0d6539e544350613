/*
 * Checks the shared parts in the scenes the host loads: the audio manager's sources and their
 * clean-up, the fade cameras, and the frame-rate label. It also covers a hit unit's two health
 * bars, a tower effect, the UI camera and panel sizes, and dragging the map. Fight sets up a level
 * where a tower shoots at the first wave, for the tests that need units and towers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The parts the scenes use, where the host's scenes place them.</summary>
public class PartsTests {
	/// <summary>
	/// The alpha is read from the _Color of the first renderer's material under the fade.
	/// </summary>
	static float Alpha(GameObject fade) => fade.GetComponentInChildren<Renderer>().material.GetColor("_Color").a;

	/// <summary>
	/// This returns the first object holding T, whatever its tag or name.
	/// </summary>
	static GameObject With<T>() where T : Component => Runtime.Objects.FirstOrDefault(g => g.GetComponent<T>() != null);

	// A level with a machine gun beside the first path and the first wave walking into it.
	static void Fight(Play play) {
		play.EnterLevel();
		play.Do("down 58 35", "move 230 420", "up", "press Button_Wave");
	}

	[Fact]
	public void AudioManagerPlaysAtAnEmitterOrAPointAndCleansUp() {
		using var play = new Play();
		play.EnterLevel();
		AudioManager audio = Play.Engine.GetComponent<AudioManager>();
		AudioClip clip = AudioClip.Create("beep", 22050, 1, 44100, false);
		Transform emitter = Play.Find("Map").transform;
		AudioSource a = audio.Play(clip, emitter);
		AudioSource b = audio.Play(clip, new Vector3(3, 4, -1), 0.5f);
		// Both plays are logged under the clip name.
		Assert.Equal(new[] { "beep", "beep" }, Runtime.Sounds.Skip(Runtime.Sounds.Count - 2));
		Assert.Same(emitter, a.transform.parent);
		Assert.Equal(emitter.position, a.transform.position);
		Assert.Null(b.transform.parent);
		Assert.Equal(new Vector3(3, 4, -1), b.transform.position);
		Assert.Equal(0.5f, b.volume);
		AudioClip slow = AudioClip.Create("slow", 22050, 1, 44100, false);
		audio.Play(slow, emitter, 1, 0.5f);
		audio.Play(slow, Vector3.zero, 1, 0.5f);
		// A clip of 22050 samples at 44100 Hz lasts 0.5 s, or 30 frames at 60 fps, so its object
		// is there at frame 25 and gone by frame 32.
		play.Do("frames 25");
		Assert.NotNull(Play.Find("Audio: beep"));
		play.Do("frames 7");
		Assert.Null(Play.Find("Audio: beep"));
		// At half pitch a clip lasts twice as long.
		Assert.Equal(2, Runtime.Objects.Count(g => g.name == "Audio: slow"));
		play.Do("frames 30");
		// At pitch 0.5 the clip takes 60 frames, so both slow sources outlive frame 32 and are
		// gone by frame 62.
		Assert.Null(Play.Find("Audio: slow"));
	}

	[Fact]
	public void FadeCameraFadesInAndFadeCameraLoadSceneFadesOutThenLoads() {
		using var play = new Play();
		GameObject fadeIn = Play.Find("FadeCamera");
		Assert.Equal(1f, Alpha(fadeIn));
		play.Do("frames 10");
		// Alpha falls from 1 to about half in 10 frames, and the fade object is removed by frame
		// 22.
		Assert.InRange(Alpha(fadeIn), 0.4f, 0.6f);
		play.Do("frames 12");
		Assert.Null(Play.Find("FadeCamera"));
		play.EnterLevel();
		play.Do("press Button_Options", "press ButtonExitGame");
		GameObject fadeOut = With<FadeCameraLoadScene>();
		float last = Alpha(fadeOut);
		while (Runtime.SceneName == "LoadScene") {
			// While fading out, alpha never drops during LoadScene and is at least 1 when
			// LevelScene loads.
			Assert.True(Alpha(fadeOut) >= last);
			last = Alpha(fadeOut);
			play.Do("frames 1");
		}
		Assert.True(last >= 1f);
		Assert.Equal("LevelScene", Runtime.SceneName);
	}

	[Fact]
	public void FramesPerSecondShowsTheFrameRate() {
		using var play = new Play();
		play.EnterLevel();
		play.Do("frames 31");
		// After 31 frames, the counter reads the host's 60 frames a second.
		Assert.Equal("60.00", Play.Text("FPS"));
	}

	[Fact]
	public void AHitUnitShowsItsHealthOnBothBars() {
		using var play = new Play();
		Fight(play);
		UnitEnemy hit = null;
		for (int i = 0; i < 1200 && hit == null; i++) {
			play.Do("frames 1");
			hit = GameObject.FindGameObjectsWithTag("UnitEnemy").Select(g => g.GetComponent<UnitEnemy>()).FirstOrDefault(u => u.HealthCurrent < u.HealthFull && u.HealthCurrent > 0);
		}
		float share = hit.HealthCurrent / hit.HealthFull;
		Assert.True(hit.progressBar.gameObject.activeSelf);
		// The bar over the unit scales to 10 × share and is green from 0.6, orange from 0.3 and
		// red below that. The GUI bar is 50 × share wide and is green above 0.6, yellow above 0.3
		// and red otherwise. At share 0.5 the scale is 5 and orange, and the GUI bar is 25 wide
		// and yellow.
		Assert.Equal(10 * share, hit.progressBar.sprite.scale.x, 3);
		Assert.Equal(share >= 0.6f ? Color.green : share >= 0.3f ? new Color(1, 0.7f, 0) : Color.red, new Color(hit.progressBar.sprite.color.r, hit.progressBar.sprite.color.g, hit.progressBar.sprite.color.b));
		Assert.Contains(GUI.Draws, d => System.Math.Abs(d.rect.width - 50 * share) < 0.01f && d.color == (share > 0.6f ? Color.green : share > 0.3f ? Color.yellow : Color.red));
	}

	[Fact]
	public void EffectSwitchesOffMapDragsCameraSizesAndPanelReadsTheScreen() {
		using var play = new Play();
		Fight(play);
		// The tower's fourth child is its effect, which is off again 7 frames after it first
		// shows.
		GameObject effect = GameObject.FindGameObjectWithTag("Tower").transform.GetChild(3).gameObject;
		int i = 0;
		while (i++ < 1200 && !effect.activeSelf) play.Do("frames 1");
		play.Do("frames 7");
		Assert.False(effect.activeSelf);

		// 384 is half of the 768 height, and scalePr is the width over the height.
		Assert.Equal(384f, Play.Get<Camera>("UICamera").orthographicSize);
		PanelAutoResize panel = Play.Get<PanelAutoResize>("PanelCamera");
		Assert.Equal(1024f / 768f, panel.scalePr);

		Transform map = Play.Find("Map").transform;
		Vector3 was = map.position;
		play.Do("down 600 300", "move 620 300", "move 640 300", "move 660 300", "move 680 300", "move 700 300", "move 720 300", "up");
		// Dragging 120 px to the right moves the map right and leaves its y unchanged.
		Assert.True(map.position.x > was.x + 0.1f);
		Assert.Equal(was.y, map.position.y, 4);
	}
}
