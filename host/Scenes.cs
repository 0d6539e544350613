// The three scenes and their prefabs, built in code as the engine's scene files would hold them. The art is
// blank placeholders: sprite names, 1 x 1 textures, silent clips with a name and a length.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builders create objects with new GameObject and AddComponent. Objects meant to be copied later
/// go through Runtime.MakePrefab and are stored in a script's field, while the rest stay in the
/// scene as built.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The order sets each award's suffix and x offset -3 + 3k, so Easy sits at x -3, Medium at 0
	/// and Hard at 3.
	/// </summary>
	static readonly string[] Difficulties = { "Easy", "Medium", "Hard" };

	/// <summary>
	/// The first two loop names are the clip names that BuildLevel gives the Options and Wave
	/// buttons. Each scene name maps to its builder, so LevelScene is built by BuildLevelList and
	/// LoadScene by BuildLevel.
	/// </summary>
	public static void Register()
	{
		tk2dAnimatedSprite.Loops.Add("btn_options_anim");
		tk2dAnimatedSprite.Loops.Add("btn_wave_anim");
		tk2dAnimatedSprite.Loops.Add("unit1");
		tk2dAnimatedSprite.Loops.Add("unit2");
		Runtime.RegisterScene("MenuScene", BuildMenu);
		Runtime.RegisterScene("LevelScene", BuildLevelList);
		Runtime.RegisterScene("LoadScene", BuildLevel);
	}

	// ---- helpers ----

	static GameObject Obj(string name, Transform parent, Vector3 localPos, string tag = null)
	{
		// The tag is set only when one is given, so other objects keep the default tag. Parenting
		// comes before localPosition so that the position is taken relative to the parent; with no
		// parent it is the world position.
		GameObject g = new GameObject(name);
		if (tag != null) g.tag = tag;
		if (parent != null) g.transform.parent = parent;
		g.transform.localPosition = localPos;
		return g;
	}

	static tk2dSprite Sprite(string name, Transform parent, Vector3 localPos, string sprite, string tag = null)
	{
		tk2dSprite s = Obj(name, parent, localPos, tag).AddComponent<tk2dSprite>();
		s.spriteId = s.GetSpriteIdByName(sprite);
		return s;
	}

	static tk2dTextMesh Text(string name, Transform parent, Vector3 localPos, string text = "")
	{
		tk2dTextMesh t = Obj(name, parent, localPos).AddComponent<tk2dTextMesh>();
		t.text = text;
		return t;
	}

	// A tk2dSprite (animated when clip is set), a BoxCollider and a tk2dButton sending message to target.
	static tk2dButton Button(string name, Transform parent, Vector3 localPos, Vector2 size, GameObject target, string message, string sprite, Camera cam = null, string clip = null)
	{
		GameObject g = Obj(name, parent, localPos);
		// With a clip the component is a tk2dAnimatedSprite, which the cast below relies on. It is
		// held as a tk2dSprite so that both kinds share the sprite lookup.
		tk2dSprite s = clip == null ? g.AddComponent<tk2dSprite>() : g.AddComponent<tk2dAnimatedSprite>();
		if (clip != null) ((tk2dAnimatedSprite)s).clipName = clip;
		s.spriteId = s.GetSpriteIdByName(sprite);
		// The collider takes its width and height from size and a fixed depth of 0.2.
		// BoxCollider's centre defaults to zero, so the hit area is centred on the sprite.
		g.AddComponent<BoxCollider>().size = new Vector3(size.x, size.y, 0.2f);
		tk2dButton b = g.AddComponent<tk2dButton>();
		b.targetObject = target;
		b.messageName = message;
		// cam stays null for the menu and level-list buttons; only the HUD buttons in BuildLevel
		// pass the panel camera.
		b.viewCamera = cam;
		return b;
	}

	/// <summary>
	/// The length is seconds times 44100 samples, truncated to an int. So 1.5 s gives 66150 mono
	/// samples, 0.8 s gives 35280 and 60 s gives 2646000.
	/// </summary>
	static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

	static AudioClip[] ClipSet(string name, int count)
	{
		AudioClip[] a = new AudioClip[count];
		// Names are numbered from 1: ClipSet("unit_explosion", 4) gives unit_explosion1 to
		// unit_explosion4, each 1.5 s long.
		for (int i = 0; i < count; i++) a[i] = Clip(name + (i + 1), 1.5f);
		return a;
	}

	// Every public AudioClip field of a script gets a clip named after the field.
	static void Clips(object script)
	{
		// GetFields() returns only public fields and the type test is exact, so AudioClip arrays
		// and private fields are skipped, and a clip already in a field is replaced. Lengths are
		// 60 s for MUSIC_CLIP, 3 s for MUSIC_FINAL, 1.5 s for names starting VOICE and 0.8 s for
		// the rest.
		foreach (FieldInfo f in script.GetType().GetFields())
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(script, Clip(f.Name, f.Name == "MUSIC_CLIP" ? 60 : f.Name == "MUSIC_FINAL" ? 3 : f.Name.StartsWith("VOICE") ? 1.5f : 0.8f));
	}

	// An orthographic camera looking along +z with its AudioSources; music goes on source musicIndex.
	static Camera Cam(string name, string tag, Vector3 pos, float size, int sources, int musicIndex = -1, string music = null)
	{
		// The camera has no parent, so pos is its world position. orthographicSize is half the
		// view height, so size 10 shows 10 units above and below pos.
		GameObject g = Obj(name, null, pos, tag);
		Camera c = g.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = size;
		// Sources are added before the music lookup, which finds them in the order added, so
		// musicIndex must lie between 0 and sources - 1 whenever music is given. The menu passes 2
		// sources and index 1, so the second source gets the looped 60 s clip.
		for (int i = 0; i < sources; i++) g.AddComponent<AudioSource>();
		if (music != null) {
			AudioSource m = g.GetComponents<AudioSource>()[musicIndex];
			m.clip = Clip(music, 60);
			m.loop = true;
		}
		return c;
	}

	static GameObject Prefab(GameObject root) { Runtime.MakePrefab(root); return root; }

	// A fade overlay: the script with a child that has a Renderer (its material carries the alpha).
	static GameObject Fade(bool loadScene)
	{
		// Fade(true) builds the prefab that each scene script stores in FadeCameraPrefab.
		// Fade(false) is called last in every scene builder and leaves a live FadeCamera overlay
		// in the scene.
		GameObject g = Obj(loadScene ? "FadeCameraLoadScene" : "FadeCamera", null, Vector3.zero);
		if (loadScene) g.AddComponent<FadeCameraLoadScene>(); else g.AddComponent<FadeCamera>();
		Obj("Plane", g.transform, Vector3.zero).AddComponent<Renderer>();
		return loadScene ? Prefab(g) : g;
	}

	static GameObject DataManagerPrefab()
	{
		// Every scene build makes its own DataManager prefab, tagged DataManager, and hands it to
		// that scene's script.
		GameObject g = Obj("DataManager", null, Vector3.zero, "DataManager");
		g.AddComponent<DataManager>();
		return Prefab(g);
	}

	// ---- MenuScene: camera size 10, every button at z 0 ----

	static void BuildMenu()
	{
		// The menu music goes on the second of two sources (index 1); the first source gets no
		// clip.
		Cam("Main Camera", "MainCamera", new Vector3(0, 0, -10), 10, 2, 1, "music_menu");
		GameObject menu = Obj("MenuScene", null, Vector3.zero);
		MenuScene m = menu.AddComponent<MenuScene>();
		m.FadeCameraPrefab = Fade(true);
		m.DataManagerPrefab = DataManagerPrefab();
		// Clips runs after the prefab fields are set and touches only AudioClip fields, so those
		// prefabs stay in place.
		Clips(m);
		Sprite("BG", null, Vector3.zero, "menu_bg");
		// The sprite is tagged About; at z 1 it is farther from the camera at z -10 than BG at z
		// 0.
		Sprite("About", null, new Vector3(0, 0, 1), "about", "About");
		Vector2 big = new Vector2(6, 2.2f), small = new Vector2(3.5f, 2.2f);

		// Every button below is a child of the MenuScene object and also sends its message to it,
		// so MenuScene receives every menu click.
		Transform t = menu.transform;
		Sprite("PlateRing", t, new Vector3(-8, 4, 0), "plate_ring");
		Sprite("Ring", t, new Vector3(-8, 4, 0), "ring");
		Button("Start_Button", t, new Vector3(0, 4, 0), big, menu, "ButtonClick_StartGame", "start_but");
		Button("Options_Button", t, new Vector3(0, 1, 0), big, menu, "ButtonClick_Options", "options_but");
		m.ButtonCloud = Button("ButtonCloud", t, new Vector3(0, -2, 0), big, menu, "ButtonClick_Cloud", "cloud_but").gameObject;
		Button("Buy_Button", t, new Vector3(-8, -7, 0), big, menu, "ButtonClick_BuyApp", "buy_but");
		Button("DZ2_Button", t, new Vector3(8, -7, 0), big, menu, "ButtonClick_DZ2", "dz2_but");
		Button("About_Button", t, new Vector3(10, 7, 0), small, menu, "ButtonClick_About", "about_but");

		// OptionsMenu starts at y -20, ten units below the bottom edge of the size-10 camera at y
		// 0, so it is out of view until moved. It has no parent, so it is not under MenuScene.
		t = Obj("OptionsMenu", null, new Vector3(0, -20, 0)).transform;
		Button("Sound_Button", t, new Vector3(-4, 5, 0), small, menu, "ButtonClick_Sound", "sound_on_but");
		Button("Music_Button", t, new Vector3(4, 5, 0), small, menu, "ButtonClick_Music", "music_on_but");
		// The GPS button sits under GPSObject rather than directly under OptionsMenu, so
		// deactivating GPSObject takes only that button out of the hierarchy. Its sprite is a
		// plain tk2dSprite because no clip is passed, which the GetComponent below depends on.
		m.GPSObject = Obj("GPSObject", t, Vector3.zero);
		m.btnGPS = Button("GPS_Button", m.GPSObject.transform, new Vector3(-4, 1.5f, 0), small, menu, "ButtonClick_GPS", "btnQualitySD");
		m.spriteGPS = m.btnGPS.GetComponent<tk2dSprite>();
		m.ButtonWWWObject = Button("WWW_Button", t, new Vector3(4, 1.5f, 0), small, menu, "ButtonClick_WWW", "www_but").gameObject;
		m.CheatsButtonObject = Button("Cheats_Button", t, new Vector3(-4, -2, 0), small, menu, "ButtonClick_Cheats", "btn_Cheats_OFF").gameObject;
		m.ButtonExitObject = Button("Exit_Button", t, new Vector3(4, -2, 0), small, menu, "ButtonClick_ExitGame", "exit_but").gameObject;
		Button("Back_Button", t, new Vector3(0, -6, 0), big, menu, "ButtonClick_Back", "back_but");

		// OptionsCloud uses the same off-screen spot as OptionsMenu, y -20.
		t = Obj("OptionsCloud", null, new Vector3(0, -20, 0)).transform;
		Button("CloudSave_Button", t, new Vector3(-4, 2, 0), big, menu, "ButtonClick_CloudSave", "cloud_save_but");
		Button("CloudLoad_Button", t, new Vector3(4, 2, 0), big, menu, "ButtonClick_CloudLoad", "cloud_load_but");
		Button("CloudBack_Button", t, new Vector3(0, -6, 0), big, menu, "ButtonClick_Cloud_Back", "back_but");

		UnityAnalyticsIntegration a = Obj("UnityAnalytics", null, Vector3.zero).AddComponent<UnityAnalyticsIntegration>();
		a.ProductName = "TowerDefence";
		a.ProductVersion = "1.0";
		Fade(false);
	}

	// ---- LevelScene: a list of 21 level icons 18 units apart, centred on the current level ----

	static void BuildLevelList()
	{
		Cam("Main Camera", "MainCamera", new Vector3(0, 0, -10), 10, 2, 1, "music_levels");
		// List is a child of LevelList at y 2, so its icons sit at world y 2. The LevelScene
		// script and every icon are on List.
		GameObject list = Obj("List", Obj("LevelList", null, new Vector3(0, 2, 0)).transform, Vector3.zero);
		LevelScene ls = list.AddComponent<LevelScene>();
		ls.FadeCameraPrefab = Fade(true);
		ls.DataManagerPrefab = DataManagerPrefab();
		ls.Acceleration = 0.05f;
		Clips(ls);
		for (int i = 0; i < 21; i++) {
			// n is the two-digit level number, 01 to 21, and appears in every name under this
			// icon.
			string n = (i + 1).ToString("00");
			// Icons step 18 units along x relative to List: level 1 is at x 0 and level 21 at x
			// 360.
			GameObject b = Obj("Level" + n + "_Button", list.transform, new Vector3(18 * i, 0, 0));
			b.AddComponent<BoxCollider>().size = new Vector3(8, 8, 0.2f);
			// This button gets no target or message here, unlike the ones made by Button.
			b.AddComponent<tk2dButton>();
			Sprite("SpriteIcon" + n, b.transform, Vector3.zero, "lock_icon");
			for (int k = 0; k < 3; k++) {
				// Each award is one unit nearer the camera than its icon, at y -5. Its Health text
				// sits 0.5 above its centre and its Score text 0.5 below.
				Transform a = Sprite("SpriteAward" + n + "_" + Difficulties[k], b.transform, new Vector3(-3 + 3 * k, -5, -1), "award").transform;
				Text("Health" + n + "_" + Difficulties[k], a, new Vector3(0, 0.5f, -0.1f));
				Text("Score" + n + "_" + Difficulties[k], a, new Vector3(0, -0.5f, -0.1f));
			}
		}
		// BG at z 1 is behind the icons, which are at z 0, as seen from the camera at z -10.
		Sprite("BG", null, new Vector3(0, 0, 1), "levels_bg");
		Vector2 size = new Vector2(3.6f, 2);
		// These buttons have no parent, so their positions are world positions on a bottom row at
		// y -7.5. All of them target List, where LevelScene lives.
		Button("Easy_Button", null, new Vector3(-9, -7.5f, 0), size, list, "ButtonClick_Easy", "easy_but");
		Button("Medium_Button", null, new Vector3(-5, -7.5f, 0), size, list, "ButtonClick_Medium", "medium_but");
		Button("Hard_Button", null, new Vector3(-1, -7.5f, 0), size, list, "ButtonClick_Hard", "hard_but");
		ls.ContinueButton = Button("Continue_Button", null, new Vector3(4, -7.5f, 0), size, list, "ButtonClick_ContinueGame", "continue_but");
		// Button made a plain tk2dSprite because no clip is passed, so this lookup finds it.
		ls.ContinueButtonSprite = ls.ContinueButton.GetComponent<tk2dSprite>();
		Button("Play_Button", null, new Vector3(9, -7.5f, 0), size, list, "ButtonClick_PlayGame", "play_but");
		ls.Achievements_Button = Button("Achievements_Button", null, new Vector3(-10, 8, 0), size, list, "ButtonClick_Achievements", "achievements_but").gameObject;
		ls.LeaderBoard_Button = Button("LeaderBoard_Button", null, new Vector3(10, 8, 0), size, list, "ButtonClick_Leaderboards", "leaderboard_but").gameObject;
		Fade(false);
	}

	// ---- LoadScene: the map under MainCamera, the HUD under PanelCamera (AutoResizePanel lays it out) ----

	static readonly string[] HudSprites = { "RightBackground", "Plate", "progressUpgrade", "progressUpgradeBorder", "SettingPanel", "downBorder", "UpPanel" };

	static readonly string[] HudTexts = {
		"labelTowerInfo", "", "labelTowerName", "", "labelNearest", "Nearest", "labelSale", "Sell", "labelStrong", "Strong",
		"labelUpgrade", "Upgrade", "labelWeak", "Weak", "labelActivate", "HELLFIRE", "labelExitGame", "Exit",
		"labelExitGameSave", "Save and exit", "labelRestartLevel", "Restart", "labelResumeGame", "Resume", "labelMusic", "",
		"labelSound", "", "labelGetMoney", "Get money +50", "labelGetHealth", "Get health +5", "Label_Time", "", "Label_Health", "",
		"Label_Info", "", "Label_Money", "", "Label_Wave", "", "label_Flamethrower", "120", "label_Howitzer", "200",
		"label_Lightning", "60", "label_MachineGun", "20", "label_Nitrogen", "30", "label_RocketLauncher", "50" };

	static readonly string[] HudButtons = {
		"Button_Options", "ButtonClick_OPTIONS", "Button_Pause", "ButtonClick_PAUSE", "Button_Speed", "ButtonClick_SPEED",
		"Button_Wave", "ButtonClick_WAVE", "Button_Nearest", "ButtonClick_Nearest", "Button_Strong", "ButtonClick_Strong",
		"Button_Weak", "ButtonClick_Weak", "Button_Sale", "ButtonClick_Sale", "Button_Upgrade", "ButtonClick_Upgrade",
		"Button_Activate", "ButtonClick_Activate", "ButtonExitGame", "ButtonClick_ExitGame", "ButtonExitGameSave", "ButtonClick_ExitGameSave",
		"ButtonRestartLevel", "ButtonClick_RestartLevel", "ButtonResumeGame", "ButtonClick_OPTIONS", "Music_Button", "ButtonClick_Music",
		"Sound_Button", "ButtonClick_Sound", "ButtonGetMoney", "ButtonClick_GetMoney", "ButtonGetHealth", "ButtonClick_GetHealth",
		"Button_MachineGun", "ButtonClick_TOWER_MACHINE_GUN", "Button_RocketLauncher", "ButtonClick_TOWER_ROCKET_LAUNCHER",
		"Button_Nitrogen", "ButtonClick_TOWER_NITROGEN", "Button_Lightning", "ButtonClick_TOWER_LIGHTNING",
		"Button_Flamethrower", "ButtonClick_TOWER_FLAMETHROWER", "Button_Howitzer", "ButtonClick_TOWER_HOWITZER" };

	static void BuildLevel()
	{
		// The map camera is centred at (32, 24), which is the Map sprite's position; size 24 shows
		// 24 units above and below. It has no audio sources.
		Cam("Main Camera", "MainCamera", new Vector3(32, 24, -10), 24, 0);
		// The panel camera sits at x -200, away from the map, with four audio sources and no
		// music. The HUD is parented to it, so HUD positions are relative to the camera.
		Camera pc = Cam("PanelCamera", "PanelCamera", new Vector3(-200, 0, -10), 10, 4);
		pc.gameObject.AddComponent<AutoResizePanel>();
		pc.gameObject.AddComponent<PanelAutoResize>();
		// The engine object comes first (the buttons' target) but gets its scripts after the HUD, so the
		// buttons update before the engine in a frame, as the tower drag needs.
		GameObject e = Obj("Engine", null, Vector3.zero, "Engine");

		Transform p = pc.transform;
		Vector3 z1 = new Vector3(0, 0, 1);
		// Each HUD sprite uses its own object name as the sprite name and sits one unit ahead of
		// the panel camera along z.
		foreach (string n in HudSprites) Sprite(n, p, z1, n);
		// GameObject.Find matches active objects by name, so this must run after the HUD sprites
		// above exist. Each collider child is tagged CollisionPanel, sits 0.5 nearer the camera
		// and keeps BoxCollider's default size.
		foreach (string[] c in new[] { new[] { "ColliderDownPanel", "downBorder" }, new[] { "ColliderUpPanel", "UpPanel" }, new[] { "ColliderRightPanel", "RightBackground" } })
			Obj(c[0], GameObject.Find(c[1]).transform, new Vector3(0, 0, -0.5f), "CollisionPanel").AddComponent<BoxCollider>();
		// The array holds name and text pairs, so its length must be even. An empty text leaves
		// the label blank: labelSale shows Sell, while Label_Money starts empty.
		for (int i = 0; i < HudTexts.Length; i += 2) Text(HudTexts[i], p, z1, HudTexts[i + 1]);
		for (int i = 0; i < HudButtons.Length; i += 2) {
			string n = HudButtons[i];
			// Names starting with Button_ lose those 7 characters, are lower-cased and get btn_ in
			// front, so Button_MachineGun uses sprite btn_machinegun. Other names, such as
			// ButtonExitGame, serve as their own sprite name. Only Options and Wave get clips, the
			// two loop names added in Register. Every button targets Engine and uses the panel
			// camera.
			Button(n, p, z1, new Vector2(2.2f, 1.6f), e, HudButtons[i + 1], n.StartsWith("Button_") ? "btn_" + n.Substring(7).ToLower() : n, pc, n == "Button_Options" ? "btn_options_anim" : n == "Button_Wave" ? "btn_wave_anim" : null);
		}
		// The FPS text alone gets its own position; every other HUD element is created at (0, 0,
		// 1) under the panel camera.
		Text("FPS", p, new Vector3(-12.5f, 7.6f, 1)).gameObject.AddComponent<FramesPerSecond>();

		gameEngine ge = e.AddComponent<gameEngine>();
		Explosion ex = e.AddComponent<Explosion>();
		e.AddComponent<LevelData>();
		e.AddComponent<AudioManager>();
		// Clips fills only gameEngine's AudioClip fields; Explosion, LevelData and AudioManager
		// get none here.
		Clips(ge);
		ge.FadeCameraPrefab = Fade(true);
		ge.DataManagerPrefab = DataManagerPrefab();
		// The radar prefabs are sprites built in the scene and then registered with MakePrefab,
		// like every other prefab here.
		ge.RadarTowerPrefab = Prefab(Sprite("RadarTower", null, Vector3.zero, "radar_circle").gameObject);
		ge.RadarLineTowerPrefab = Prefab(Sprite("RadarLineTower", null, Vector3.zero, "radar_line").gameObject);
		// The cursor object gets its tag, its DrawCursorPath script and its cursor sprite child
		// before it becomes a prefab.
		GameObject cursor = Obj("DrawCursorPath", null, Vector3.zero, "CursorPath");
		cursor.AddComponent<DrawCursorPath>();
		Sprite("Sprite", cursor.transform, Vector3.zero, "cursor2");
		ge.drawCursorPathPrefab = Prefab(cursor);
		ge.unitEnemyPrefab = UnitPrefab();
		// The weapon prefabs are built first because TowerPrefab takes them as an argument.
		GameObject rocket = WeaponPrefab("Rocket", "rocket"), shell = WeaponPrefab("Shell", "shell");
		string[] towers = { "MachineGun", "RocketLauncher", "Nitrogen", "Lightning", "Flamethrower", "Howitzer" };
		ge.TowerPrefab = new GameObject[towers.Length];
		// The index follows the towers array. Index 1, RocketLauncher, gets the rocket and index
		// 5, Howitzer, gets the shell; the other four get no weapon prefab. So ge.TowerPrefab[0]
		// is TowerMachineGun.
		for (int i = 0; i < towers.Length; i++) ge.TowerPrefab[i] = TowerPrefab("Tower" + towers[i], i == 1 ? rocket : i == 5 ? shell : null);
		ex.SpriteEffectPrefab = EffectPrefab("SpriteEffect", null);
		// A null image keeps SpriteEffect's own settings, while the two blood prefabs get the
		// stain settings from EffectPrefab.
		ex.bloodPrefab = new[] { EffectPrefab("Blood1", "blood1"), EffectPrefab("Blood2", "blood2") };
		ex.Explosion_HOWITZER_Prefab = DetonatorPrefab("Explosion_HOWITZER");
		ex.Explosion_MISSLE_Prefab = DetonatorPrefab("Explosion_MISSLE");
		ex.Explosion_UNITS_Prefab = DetonatorPrefab("Explosion_UNITS");
		ex.Explosion_SMOKE_Prefab = DetonatorPrefab("Explosion_SMOKE");

		// The Map at (32, 24) lies under the main camera's centre; MoveCamera goes on the Map
		// object, not on the camera.
		Sprite("Map", null, new Vector3(32, 24, 0), "map").gameObject.AddComponent<MoveCamera>();
		// The grid at z -0.5 is half a unit nearer the camera than the map.
		Sprite("MapGrid", null, new Vector3(32, 24, -0.5f), "map_grid", "MapGrid");
		Obj("UnityAds", null, Vector3.zero, "UnityAds");
		GameObject ui = Obj("UICamera", null, new Vector3(0, -500, -10));
		// After the Camera, Ortho2dCamera is added by reflection. Type.EmptyTypes selects the
		// parameterless AddComponent<T>, and MakeGenericMethod binds T to the type of that name
		// found in MoveCamera's assembly. If that name is not found, GetType returns null and
		// MakeGenericMethod throws.
		ui.AddComponent<Camera>();
		// Ortho2dCamera is internal to the game assembly.
		typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(typeof(MoveCamera).Assembly.GetType("Ortho2dCamera")).Invoke(ui, null);
		Fade(false);
	}

	// Children in order: Sprite (button selecting the tower), Mount, Label, Effect (inactive).
	static GameObject TowerPrefab(string name, GameObject weapon)
	{
		GameObject g = Obj(name, null, Vector3.zero, "Tower");
		Tower t = g.AddComponent<Tower>();
		t.spriteTower = Sprite("Sprite", g.transform, Vector3.zero, "tower1");
		t.spriteTower.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 0.2f);
		// The tower sprite is the click target: its tk2dButton gets only the message name and no
		// target object.
		t.spriteTower.gameObject.AddComponent<tk2dButton>().messageName = "selectedTowerHandler";
		// At z 2 the mount lies behind the tower sprite at z 0, as seen from a camera on the
		// negative z side.
		t.spriteMount = Sprite("Mount", g.transform, new Vector3(0, 0, 2), "tower_mount1");
		t.labelUpgradeStatus = Text("Label", g.transform, new Vector3(0, -1, -1));
		// The effect object is half a unit in front of the tower. SetActive(false) comes after its
		// components are added, so the prefab stores it inactive.
		t.effectFire = Obj("Effect", g.transform, new Vector3(0, 0, -0.5f));
		t.effectFire.AddComponent<tk2dAnimatedSprite>();
		t.effectFire.AddComponent<AutoDisableObject>();
		t.effectFire.SetActive(false);
		// weapon is null for every tower except RocketLauncher and Howitzer.
		t.weaponPrefab = weapon;
		return Prefab(g);
	}

	// Children in order: Sprite, Flame and Smoke (ParticleEmitter), SoundExplosion.
	static GameObject WeaponPrefab(string name, string sprite)
	{
		GameObject g = Obj(name, null, Vector3.zero);
		// Clips fills the Weapon's public AudioClip fields; the AudioSource on the same object is
		// added separately.
		Clips(g.AddComponent<Weapon>());
		g.AddComponent<AudioSource>();
		Sprite("Sprite", g.transform, Vector3.zero, sprite);
		Obj("Flame", g.transform, Vector3.zero).AddComponent<ParticleEmitter>().maxEnergy = 1;
		Obj("Smoke", g.transform, Vector3.zero).AddComponent<ParticleEmitter>().maxEnergy = 1.5f;
		SoundExplosion s = Obj("SoundExplosion", g.transform, Vector3.zero).AddComponent<SoundExplosion>();
		s.gameObject.AddComponent<AudioSource>();
		// Both explosion sets, of three numbered clips each, are given whatever the weapon, so the
		// rocket and shell prefabs get the same sound setup.
		s.isWeapon = true;
		s.soundRocket = ClipSet("rocket_explosion", 3);
		s.soundHowitzer = ClipSet("howitzer_explosion", 3);
		return Prefab(g);
	}

	// Children in order: Sprite, ProgressBar (its Bar), SoundExplosion.
	static GameObject UnitPrefab()
	{
		GameObject g = Obj("UnitEnemy", null, Vector3.zero, "UnitEnemy");
		UnitEnemy u = g.AddComponent<UnitEnemy>();
		HealthProgressBar h = g.AddComponent<HealthProgressBar>();
		h.colors = new[] { Color.green, Color.yellow, Color.red };
		h.baseTexture = new Texture2D(1, 1);
		// The unit's animated sprite is on a child that has its own Renderer, and that sprite is
		// kept in u.sprite.
		u.sprite = Obj("Sprite", g.transform, Vector3.zero).AddComponent<tk2dAnimatedSprite>();
		u.sprite.gameObject.AddComponent<Renderer>();
		// The health bar sits one unit above the unit and one unit nearer the camera. Its Bar
		// sprite is stored in the ProgressBarHealth script.
		GameObject bar = Obj("ProgressBar", g.transform, new Vector3(0, 1, -1));
		u.progressBar = bar.AddComponent<ProgressBarHealth>();
		u.progressBar.sprite = Sprite("Bar", bar.transform, Vector3.zero, "progress_bar");
		u.soundExplosion = Obj("SoundExplosion", g.transform, Vector3.zero).AddComponent<SoundExplosion>();
		u.soundExplosion.gameObject.AddComponent<AudioSource>();
		// Unit explosions use four clips, unit_explosion1 to unit_explosion4, while weapons use
		// three per set.
		u.soundExplosion.soundUnit = ClipSet("unit_explosion", 4);
		return Prefab(g);
	}

	// The animated sprite effect; with an image, a blood stain that stays 8 s and fades over 2 s.
	static GameObject EffectPrefab(string name, string image)
	{
		GameObject g = Obj(name, null, Vector3.zero, "SpriteEffect");
		SpriteEffect s = g.AddComponent<SpriteEffect>();
		g.AddComponent<tk2dAnimatedSprite>();
		// Without an image the prefab keeps SpriteEffect's own settings and stays the plain
		// animated effect.
		if (image != null) {
			s.isAnimate = false;
			s.imageName = image;
			s.isRandomAngle = true;
			s.duration = 8;
			s.durationFade = 2;
		}
		return Prefab(g);
	}

	static GameObject DetonatorPrefab(string name)
	{
		Detonator d = Obj(name, null, Vector3.zero).AddComponent<Detonator>();
		// All four explosion prefabs are bare Detonators with size 1 and differ only in name.
		d.size = 1;
		return Prefab(d.gameObject);
	}
}
