using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as host/ does (its scenes, its typed commands) with a PlayerPrefs folder of its own,
/// and reads what the player sees.
/// </summary>
public class Play : IDisposable {
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "td-test-" + Guid.NewGuid().ToString("N"));
	public readonly StringWriter Printed = new StringWriter();

	public Play() {
		Directory.CreateDirectory(Folder);
		Restart();
	}

	/// <summary>A new start of the program on the same saved data.</summary>
	public void Restart() {
		Runtime.Reset();
		GamesService.Reset();
		Runtime.DataFolder = Folder;
		Runtime.Output = Printed;
		Runtime.Seed(5);
		Scenes.Register();
		Runtime.LoadScene("MenuScene");
	}

	public string Do(params string[] commands) {
		var sb = new StringBuilder();
		foreach (string c in commands) sb.Append(Shell.Run(c));
		return sb.ToString();
	}

	/// <summary>Runs frames until the scene is loaded (at most ten seconds of frames).</summary>
	public void WaitScene(string scene) {
		for (int i = 0; i < 600 && Runtime.SceneName != scene; i++) Runtime.Frame();
		Assert.Equal(scene, Runtime.SceneName);
		Do("frames 2");
	}

	/// <summary>Menu, level list, then Play on the list's current level.</summary>
	public void EnterLevel(string difficulty = "Easy_Button") {
		Do("press Start_Button");
		WaitScene("LevelScene");
		Do("press " + difficulty, "press Play_Button");
		WaitScene("LoadScene");
	}

	public static GameObject Find(string name) => GameObject.Find(name);
	public static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	public static string Text(string name) => Get<tk2dTextMesh>(name).text;
	public static string Sprite(string name) => Get<tk2dSprite>(name).CurrentSpriteName;
	public static gameEngine Engine => GameObject.FindGameObjectWithTag("Engine").GetComponent<gameEngine>();
	public static DataManager Data => GameObject.FindGameObjectWithTag("DataManager").GetComponent<DataManager>();
	public static int Money => int.Parse(Text("Label_Money").TrimEnd('$'));
	public static int Health => int.Parse(Text("Label_Health").Substring("Health ".Length));

	public void Dispose() {
		Assert.Empty(Runtime.Errors);
		Runtime.Reset();
		try { Directory.Delete(Folder, true); } catch (IOException) { }
	}
}
