// Stand-in for the Unity engine: the platform side. Time, Input, PlayerPrefs (a file), audio without a
// sound device, Application, Screen, Debug, SystemInfo, Material, Renderer, ParticleEmitter, textures, GUI,
// the script attributes, TextAsset and Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
	public static class Time {
		internal static double t, fixedT;
		internal static float dt;
		internal static bool inFixed;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
		public static float time { get { return (float)t; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : dt; } }
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }
	public enum TouchPhase { Began, Moved }
	public struct Touch {
		public TouchPhase phase;
		public Vector2 deltaPosition;
		public float deltaTime;
	}

	public static class Input {
		internal static Vector3 mouse;
		internal static bool button, down, up;
		internal static float dx, dy;
		internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// Only button 0 can ever report pressed, while Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && Input.button; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		/// <summary>
		/// Only the two mouse axes exist, each being the frame's pointer movement times 0.1. Any
		/// other name gives 0, whereas Unity throws an ArgumentException for an axis that is not
		/// set up.
		/// </summary>
		public static float GetAxis(string axisName) { return axisName == "Mouse X" ? dx * 0.1f : axisName == "Mouse Y" ? dy * 0.1f : 0; }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		/// <summary>
		/// No touch is ever reported, so GetTouch always throws.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
	}

	// Kept in Runtime.DataFolder/PlayerPrefs.txt: one "type<TAB>key<TAB>value" a line, tab, newline and backslash escaped.
	public static class PlayerPrefs {
		static Dictionary<string, object> store;
		static string FilePath { get { return Path.Combine(Runtime.DataFolder, "PlayerPrefs.txt"); } }
		/// <summary>
		/// Throws away unsaved values, so the next access reloads the file.
		/// </summary>
		internal static void Drop() { store = null; }

		static Dictionary<string, object> Store {
			get {
				if (store != null) return store;
				store = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath)) {
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string v = Unescape(p[2]);
						store[Unescape(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return store;
			}
		}

		/// <summary>
		/// Set calls change only memory until Save writes the file, and nothing saves on quit as
		/// Unity does.
		/// </summary>
		public static void Save() {
			var sb = new StringBuilder();
			foreach (var e in Store) {
				string type = e.Value is int ? "i" : e.Value is float ? "f" : "s";
				string v = e.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(e.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(e.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			Directory.CreateDirectory(Runtime.DataFolder);
			File.WriteAllText(FilePath, sb.ToString());
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) {
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) { c = s[++i]; c = c == 't' ? '\t' : c == 'n' ? '\n' : c; }
				sb.Append(c);
			}
			return sb.ToString();
		}

		static T Get<T>(string key, T defaultValue) { object v; return Store.TryGetValue(key, out v) && v is T t ? t : defaultValue; }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Store[key] = value; }
		public static void SetFloat(string key, float value) { Store[key] = value; }
		public static void SetString(string key, string value) { Store[key] = value; }
		public static bool HasKey(string key) { return Store.ContainsKey(key); }
		public static void DeleteKey(string key) { Store.Remove(key); }
	}

	public class AudioClip : Object {
		public float length;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	// No sound device: playing records the clip's name in Runtime.Sounds.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		bool playing;
		float started;
		/// <summary>
		/// Playback counts clip.length seconds of scaled Time.time from Play and ignores pitch and
		/// volume, unlike Unity, where pitch changes playback speed and timeScale does not.
		/// </summary>
		public bool isPlaying { get { return playing && clip != null && (loop || Time.time < started + clip.length); } }
		public void Play() {
			if (clip == null) return;
			playing = true;
			started = Time.time;
			Runtime.Sounds.Add(clip.name);
		}
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) Runtime.Sounds.Add(clip.name); }
	}

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application {
		public static int targetFrameRate = -1;
		public static NetworkReachability internetReachability { get { return Runtime.Reachability; } }
		public static void OpenURL(string url) { Runtime.Output.WriteLine("OpenURL " + url); }
		/// <summary>
		/// Only prints and sets Runtime.QuitRequested, so the program keeps running, unlike Unity's
		/// player, which closes.
		/// </summary>
		public static void Quit() { Runtime.Output.WriteLine("Application.Quit"); Runtime.QuitRequested = true; }
		public static void LoadLevel(string name) { Runtime.nextLevel = name; }
	}

	public static class Screen {
		/// <summary>
		/// Width and height are fixed at 1024 by 768.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static int sleepTimeout;
	}
	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		/// <summary>
		/// Does nothing, where Unity pauses the editor.
		/// </summary>
		public static void Break() { }
	}

	public static class SystemInfo {
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return "localhost"; } }
		public static string deviceUniqueIdentifier { get { return "00000000-0000-0000-0000-000000000000"; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static string graphicsDeviceVersion { get { return "None"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public class Material : Object {
		readonly Dictionary<string, Color> colors;
		public Material() { colors = new Dictionary<string, Color>(); }
		public Material(Material source) { name = source.name; colors = new Dictionary<string, Color>(source.colors); }
		public void SetColor(string name, Color color) { colors[name] = color; }
		public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
	}

	public class Renderer : Component {
		Material m;
		/// <summary>
		/// The first read makes a new empty Material rather than Unity's per-renderer copy of the
		/// shared material.
		/// </summary>
		public Material material { get { return m ?? (m = new Material()); } set { m = value; } }
		/// <summary>
		/// Size comes from the transform's lossyScale, not from a mesh as in Unity, and this Bounds
		/// drops the center.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		internal override void Cloned() { if (m != null) m = new Material(m); }
	}

	public class ParticleEmitter : Component {
		public bool emit = true;
		public float minEnergy, maxEnergy;
	}

	public class Texture : Object { }
	/// <summary>
	/// The size is ignored.
	/// </summary>
	public class Texture2D : Texture { public Texture2D(int width, int height) { } }

	public static class GUI {
		public static Color color = Color.white;
		public static List<(Rect rect, Color color)> Draws = new List<(Rect rect, Color color)>();
		/// <summary>
		/// Records the rectangle and the current GUI.color in Draws instead of drawing, and Frame
		/// clears the list at the start of every frame.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { Draws.Add((position, color)); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	/// <summary>
	/// The required type is ignored, so the attribute has no effect here.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }

	public class TextAsset : Object {
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	public static class Resources {
		public static Object Load(string path) {
			foreach (string ext in new[] { ".txt", ".bytes", "" }) {
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				// Any file found comes back as a TextAsset, whatever its contents.
				if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file), bytes = File.ReadAllBytes(file) };
			}
			return null;
		}
	}
}
