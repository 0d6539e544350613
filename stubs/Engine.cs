// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		string _name;
		internal bool destroyed;
		public virtual string name { get { return _name; } set { _name = value; } }

		// Unity's rule: a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) {
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal Object Copy() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original) { return Clone(original, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }
		public static void Destroy(Object obj) { Runtime.Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { Runtime.Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object target) {
			// This walks up to the root and keeps it; Unity's DontDestroyOnLoad works only on root
			// objects and just warns when given a child.
			GameObject g = target as GameObject ?? ((Component)target).gameObject;
			while (g.transform.parent != null) g = g.transform.parent.gameObject;
			g.keep = true;
		}

		// Deep copy of a GameObject hierarchy; references into the hierarchy point at the copies.
		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation) {
			// Only a GameObject or Component can be cloned here, and any other Object fails the
			// cast, whereas Unity's Instantiate also copies assets such as materials.
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var gos = new List<GameObject>();
			src.Collect(gos);
			foreach (GameObject g in gos)
				map[g] = new GameObject(g.name, true) { tag = g.tag, isStatic = g.isStatic, active = g.active };
			var pairs = new List<KeyValuePair<Component, Component>>();
			foreach (GameObject g in gos) {
				var go = (GameObject)map[g];
				foreach (Component c in g.comps) {
					if (c.destroyed) continue;
					// MemberwiseClone copies every field, private and non-serialized ones
					// included, and shares any reference not remapped later. Unity's Instantiate
					// copies only serialized fields.
					var k = (Component)c.Copy();
					k.gameObject = go;
					go.comps.Add(k);
					map[c] = k;
					pairs.Add(new KeyValuePair<Component, Component>(c, k));
					if (k is Transform t) { go.transform = t; t.children = new List<Transform>(); }
					if (k is MonoBehaviour b) b.awoken = b.started = b.queued = false;
				}
			}
			foreach (var p in pairs) {
				if (p.Value is Transform t) {
					object parent;
					t._parent = (object)t._parent != null && map.TryGetValue(t._parent, out parent) ? (Transform)parent : null;
					if (t._parent != null) t._parent.children.Add(t);
				} else Remap(p.Value, map);
				p.Value.Cloned();
			}
			var root = (GameObject)map[src];
			root.name = src.name + "(Clone)";
			if (place) { root.transform.localPosition = position; root.transform.localRotation = rotation; }
			foreach (GameObject g in gos) Runtime.Enter((GameObject)map[g]);
			if (!Runtime.building)
				foreach (GameObject g in gos) {
					var go = (GameObject)map[g];
					foreach (Component c in go.comps.ToArray())
						if (c is MonoBehaviour b && !b.awoken && !b.destroyed && go.activeInHierarchy) Runtime.Wake(b);
				}
			return (Object)map[original];
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		static void Remap(Component k, Dictionary<object, object> map) {
			FieldInfo[] fields;
			if (!fieldCache.TryGetValue(k.GetType(), out fields)) {
				var l = new List<FieldInfo>();
				for (Type t = k.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.FieldType.IsValueType && f.FieldType != typeof(string)) l.Add(f);
				fieldCache[k.GetType()] = fields = l.ToArray();
			}
			foreach (FieldInfo f in fields) {
				object v = f.GetValue(k), m;
				// Only arrays are copied and remapped here, so a List field stays shared with the
				// original, whereas Unity gives the clone its own list with remapped references.
				if (v is Array a) {
					a = (Array)a.Clone();
					if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
						for (int i = 0; i < a.Length; i++) {
							object e = a.GetValue(i);
							if (e != null && map.TryGetValue(e, out m)) a.SetValue(m, i);
						}
					f.SetValue(k, a);
				} else if (v != null && map.TryGetValue(v, out m)) f.SetValue(k, m);
			}
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> comps = new List<Component>();
		internal bool active = true, inScene, keep;
		/// <summary>
		/// Any string is accepted; Unity throws when the tag is not defined in the tag manager.
		/// </summary>
		public string tag = "Untagged";
		public bool isStatic;
		public Transform transform { get; internal set; }

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool bare) {
			this.name = name;
			if (bare) return;
			Runtime.Enter(this);
			transform = (Transform)Attach(new Transform());
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform._parent == null || transform._parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (inScene && was != activeInHierarchy) Runtime.Activated(this, !was);
		}

		internal void Collect(List<GameObject> list) {
			list.Add(this);
			foreach (Transform c in transform.children) c.gameObject.Collect(list);
		}

		internal Component Attach(Component c) {
			c.gameObject = this;
			comps.Add(c);
			if (c is MonoBehaviour b && inScene) {
				Runtime.behaviours.Add(b);
				if (!Runtime.building && activeInHierarchy) Runtime.Wake(b);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)Attach((Component)Activator.CreateInstance(typeof(T))); }

		public T GetComponent<T>() {
			foreach (Component c in comps) if (c is T t && !c.destroyed) return t;
			return default(T);
		}
		public Component GetComponent(string type) {
			foreach (Component c in comps)
				for (Type t = c.GetType(); t != null && !c.destroyed; t = t.BaseType) if (t.Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() {
			var l = new List<T>();
			foreach (Component c in comps) if (c is T t && !c.destroyed) l.Add(t);
			return l.ToArray();
		}
		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() {
			var l = new List<T>();
			Gather(l);
			return l.ToArray();
		}
		void Gather<T>(List<T> l) {
			if (!activeInHierarchy) return;
			foreach (Component c in comps) if (c is T t && !c.destroyed) l.Add(t);
			foreach (Transform c in transform.children) c.gameObject.Gather(l);
		}

		public void SendMessage(string methodName) { Runtime.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Runtime.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Runtime.Send(this, methodName, value, true, options); }

		public static GameObject Find(string name) {
			// Names are compared whole; Unity's Find also accepts a path such as a/b.
			foreach (GameObject g in Runtime.objects) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag) {
			// An undefined tag gives null here; Unity throws for a tag that is not defined.
			foreach (GameObject g in Runtime.objects) if (!g.destroyed && g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Runtime.objects.FindAll(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		internal virtual void Cloned() { }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component {
		bool on = true;
		public bool enabled {
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				// Only enabling has an effect here, running OnEnable; setting enabled to false
				// calls no OnDisable, whereas Unity calls OnDisable.
				if (value && this is MonoBehaviour b && b.awoken && !destroyed && gameObject.activeInHierarchy) Runtime.Call(b, b.M.OnEnable, "OnEnable");
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, queued;
		Messages msgs;
		internal Messages M { get { return msgs ?? (msgs = Messages.For(GetType())); } }
		public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal float due;
		internal int frame;
		internal bool done;
	}

	public class Transform : Component {
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		// Setting the parent keeps the world position, rotation and scale, as Unity's transform.parent does.
		public Transform parent {
			get { return _parent; }
			set {
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (_parent != null) _parent.children.Remove(this);
				_parent = value;
				if (value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
				localScale = value == null ? scale : Div(scale, value.lossyScale);
			}
		}
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.ToWorld(localPosition); }
			set { localPosition = _parent == null ? value : _parent.ToLocal(value); }
		}
		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Transform GetChild(int index) { return children[index]; }
		public void Translate(Vector3 translation) { position = position + rotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		Vector3 ToWorld(Vector3 p) {
			p = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent == null ? p : _parent.ToWorld(p);
		}
		Vector3 ToLocal(Vector3 p) {
			if (_parent != null) p = _parent.ToLocal(p);
			return Div(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }
	}
}
