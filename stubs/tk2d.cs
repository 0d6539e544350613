// Stand-in for 2D Toolkit (tk2dSprite, tk2dAnimatedSprite, tk2dTextMesh, tk2dButton): sprites are names in one table, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	static List<string> spriteNames = new List<string>();
	static Dictionary<string, int> spriteIds = new Dictionary<string, int>();

	public int spriteId;
	public Vector3 scale = Vector3.one;
	public Color color = Color.white;

	// An unknown name is added to the table: the art is blank placeholders anyway.
	public int GetSpriteIdByName(string name)
	{
		int id;
		if (!spriteIds.TryGetValue(name, out id))
		{
			id = spriteNames.Count;
			spriteNames.Add(name);
			spriteIds[name] = id;
		}
		return id;
	}

	public string CurrentSpriteName { get { return spriteId >= 0 && spriteId < spriteNames.Count ? spriteNames[spriteId] : null; } }
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public static HashSet<string> Loops = new HashSet<string>();

	public string clipName;
	bool playing;
	float endTime;

	public void Play() { Play(clipName); }

	public void Play(string name)
	{
		clipName = name;
		playing = true;
		endTime = Time.time + 0.5f;
	}

	public void Stop() { playing = false; }

	/// <summary>
	/// A clip counts as playing for a fixed 0.5 s after Play unless its name is in Loops; 2D
	/// Toolkit ends it by the clip's own frames and frame rate.
	/// </summary>
	public bool isPlaying() { return playing && (Loops.Contains(clipName) || Time.time <= endTime); }
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public int maxChars = 16;

	/// <summary>
	/// Commit does nothing here, while 2D Toolkit rebuilds the text mesh in it.
	/// </summary>
	public void Commit() { }
}

public class tk2dButton : MonoBehaviour
{
	public Camera viewCamera;
	public GameObject targetObject;
	public string messageName = "";
	public string buttonDownSprite, buttonUpSprite, buttonPressedSprite;
	bool pressed;

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Camera cam = viewCamera != null ? viewCamera : Camera.main;
			BoxCollider box = GetComponent<BoxCollider>();
			RaycastHit hit;
			if (cam != null && box != null && box.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, 1e8f))
			{
				pressed = true;
				ShowSprite(buttonDownSprite);
				if (targetObject != null && !string.IsNullOrEmpty(messageName))
					targetObject.SendMessage(messageName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (pressed && Input.GetMouseButtonUp(0))
		{
			pressed = false;
			ShowSprite(buttonUpSprite);
		}
	}

	void ShowSprite(string name)
	{
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		if (sprite != null && !string.IsNullOrEmpty(name)) sprite.spriteId = sprite.GetSpriteIdByName(name);
	}

	public void Commit() { ShowSprite(buttonUpSprite); }
}
