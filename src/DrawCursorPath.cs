using UnityEngine;

/// <summary>
/// Runs a cursor along route 0 of path PathNumber, over and over, until the engine destroys it
/// (by its tag CursorPath).
/// </summary>
public class DrawCursorPath : MonoBehaviour {
	private const float Z_LAYER_UNIT  = -1.0f;
	// Map points a fixed frame.
	private const float VELOSITY      = 12.0f;

	public int PathNumber;

	gameEngine gEngine;
	Vector2[] points;
	int index;
	Vector2 centerFloat;

	void Start() {
		// The engine sets PathNumber and then the parent after Instantiate, so both are read here.
		gEngine     = transform.parent.GetComponent<gameEngine>();
		points      = gEngine.GetComponent<LevelData>().PathMap[PathNumber, 0].PointsPath;
		centerFloat = points[0];
		index       = 1;
		setDirectionPosition();
	}

	void FixedUpdate() {
		if(gEngine.isPause || gEngine.isOptions) {
			return;
		}
		centerFloat = Vector2.MoveTowards(centerFloat , points[index] , VELOSITY);
		if(centerFloat == points[index]) {
			index++;
			if(index >= points.Length) {
				centerFloat = points[0];
				index       = 1;
			}
		}
		setDirectionPosition();
	}

	void setDirectionPosition() {
		Vector2 d = points[index] - centerFloat;
		transform.eulerAngles = new Vector3(0.0f , 0.0f , (gEngine.GetAngle(d.x , d.y) * Mathf.Rad2Deg) + 180.0f);
		transform.position    = new Vector3(centerFloat.x / gEngine.scalePoints , centerFloat.y / gEngine.scalePoints , Z_LAYER_UNIT);
	}
}
