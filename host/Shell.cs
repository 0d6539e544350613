// The typed commands of the console host: each runs frames of the game or prints what is on the screen.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Shell
{
	const string Usage = "commands: frames N | press NAME | down X Y | move X Y | up | key Escape | pause | show\n";

	// Executes one command line and returns what it prints.
	public static string Run(string line)
	{
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return "";
		int n;
		float x, y;
		switch (w[0]) {
			case "frames":
				if (w.Length != 2 || !int.TryParse(w[1], out n)) break;
				for (int i = 0; i < n && !Runtime.QuitRequested; i++) Runtime.Frame();
				return "";
			case "press":
				if (w.Length != 2) break;
				tk2dButton b = FindButton(w[1]);
				if (b == null) return "no active button " + w[1] + "\n";
				Vector3 p = CameraOf(b).WorldToScreenPoint(b.transform.position);
				Down(p.x, p.y);
				Pointer(p.x, p.y, false);
				return "";
			case "down":
			case "move":
				if (w.Length != 3 || !Number(w[1], out x) || !Number(w[2], out y)) break;
				if (w[0] == "down") Down(x, y); else Pointer(x, y, true);
				return "";
			case "up":
				Pointer(Input.mousePosition.x, Input.mousePosition.y, false);
				return "";
			case "key":
				KeyCode k;
				if (w.Length != 2 || !Enum.TryParse(w[1], true, out k)) break;
				Runtime.KeyUp(k);
				Runtime.Frame();
				return "";
			case "pause":
				Runtime.ApplicationPause();
				Runtime.Frame();
				return "";
			case "show":
				return Show();
		}
		return Usage;
	}

	static bool Number(string s, out float v) { return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v); }

	static void Pointer(float x, float y, bool pressed)
	{
		Runtime.SetPointer(x, y, pressed);
		Runtime.Frame();
	}

	// A press lands where the pointer already is: a pointer elsewhere first moves there, unpressed, for a
	// frame, so the press is not read as a drag from the old point.
	static void Down(float x, float y)
	{
		if (!Input.GetMouseButton(0) && (Input.mousePosition.x != x || Input.mousePosition.y != y)) Pointer(x, y, false);
		Pointer(x, y, true);
	}

	static tk2dButton FindButton(string name)
	{
		foreach (GameObject g in Runtime.Objects)
			if (g.name == name && g.activeInHierarchy && g.GetComponent<tk2dButton>() != null) return g.GetComponent<tk2dButton>();
		return null;
	}

	static Camera CameraOf(tk2dButton b) { return b.viewCamera != null ? b.viewCamera : Camera.main; }

	// A text mesh is seen by the camera it hangs under, else by the main camera.
	static Camera CameraOf(Transform t)
	{
		for (Transform p = t; p != null; p = p.parent)
			if (p.GetComponent<Camera>() != null) return p.GetComponent<Camera>();
		return Camera.main;
	}

	static bool InFront(Camera c, Vector3 p) { return c != null && p.z >= c.nearClipPlane; }

	// The scene's name, the buttons in front of their camera and on screen, then the text meshes with text.
	static string Show()
	{
		var sb = new StringBuilder("scene " + Runtime.SceneName + "\n");
		foreach (GameObject g in Runtime.Objects) {
			tk2dButton b = g.GetComponent<tk2dButton>();
			if (b == null || !g.activeInHierarchy) continue;
			Camera c = CameraOf(b);
			Vector3 p = c != null ? c.WorldToScreenPoint(g.transform.position) : Vector3.zero;
			if (!InFront(c, p) || p.x < 0 || p.x > Screen.width || p.y < 0 || p.y > Screen.height) continue;
			tk2dSprite s = g.GetComponentInChildren<tk2dSprite>();
			sb.Append("button ").Append(g.name).Append(b.enabled ? " enabled " : " disabled ").Append(s != null ? s.CurrentSpriteName : "-")
				.Append(" at ").Append(Mathf.RoundToInt(p.x)).Append(' ').Append(Mathf.RoundToInt(p.y)).Append('\n');
		}
		foreach (GameObject g in Runtime.Objects) {
			tk2dTextMesh t = g.GetComponent<tk2dTextMesh>();
			if (t == null || !g.activeInHierarchy || string.IsNullOrEmpty(t.text)) continue;
			Camera c = CameraOf(g.transform);
			if (InFront(c, c != null ? c.WorldToScreenPoint(g.transform.position) : Vector3.zero))
				sb.Append(g.name).Append(": ").Append(t.text.Replace("\n", " | ")).Append('\n');
		}
		return sb.ToString();
	}
}
