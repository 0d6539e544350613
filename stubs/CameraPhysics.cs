// Stand-in for UnityEngine's Camera (orthographic projection only), Physics.Raycast and box colliders: no renderer, no physics engine.
namespace UnityEngine
{
	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center = Vector3.zero;

		// Slab test in the box's own axes; a flat box (zero thickness) still hits.
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			Transform t = transform;
			Quaternion inv = Quaternion.Inverse(t.rotation);
			Vector3 s = t.lossyScale;
			Vector3 c = t.position + t.rotation * Vector3.Scale(center, s);
			Vector3 o = inv * (ray.origin - c), d = inv * ray.direction;
			Vector3 h = Vector3.Scale(size, s) * 0.5f;
			float[] oa = { o.x, o.y, o.z }, da = { d.x, d.y, d.z }, ha = { Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z) };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(da[i]) < 1e-9f)
				{
					if (Mathf.Abs(oa[i]) > ha[i]) return false;
					continue;
				}
				float t1 = (-ha[i] - oa[i]) / da[i], t2 = (ha[i] - oa[i]) / da[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			if (tmin > tmax || tmin < 0f || tmin > maxDistance) return false;
			hit.transform = t;
			hit.distance = tmin;
			return true;
		}
	}

	public struct RaycastHit
	{
		/// <summary>
		/// Only transform and distance are filled in, whereas Unity's RaycastHit also gives the hit
		/// point, normal and collider.
		/// </summary>
		public Transform transform;
		public float distance;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }

		// The nearest hit among the box colliders of the active objects in the scene.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			// Only the first BoxCollider of each active object can be hit here, unlike Unity's
			// Physics.Raycast, which also hits other collider shapes and skips objects on the
			// Ignore Raycast layer.
			foreach (GameObject go in Runtime.Objects)
			{
				if (!go.activeInHierarchy) continue;
				BoxCollider box = go.GetComponent<BoxCollider>();
				RaycastHit h;
				if (box != null && box.Raycast(ray, out h, maxDistance) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}
	}

	// Looks along its local +z with local +y up; the screen centre is its axis.
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// Camera-space offset of a pixel at depth z.
		Vector3 Local(Vector3 screen, float z)
		{
			// The orthographic flag is never read, so a camera set to perspective is still
			// projected as orthographic, unlike in Unity.
			return new Vector3((screen.x / pixelWidth * 2f - 1f) * orthographicSize * aspect, (screen.y / pixelHeight * 2f - 1f) * orthographicSize, z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + transform.rotation * Local(position, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((l.x / (orthographicSize * aspect) + 1f) * 0.5f * pixelWidth, (l.y / orthographicSize + 1f) * 0.5f * pixelHeight, l.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Quaternion r = transform.rotation;
			return new Ray(transform.position + r * Local(position, nearClipPlane), r * Vector3.forward);
		}
	}
}
