// Stand-in for the Unity engine: the player loop. Scenes built by code, prefabs, the frame runner,
// script messages, coroutines, destroys and SendMessage; the host-facing API is the static class Runtime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine {
	public static class Runtime {
		public static TextWriter Output = Console.Out;
		public static string DataFolder = ".";
		public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool QuitRequested;
		public static List<Exception> Errors = new List<Exception>();
		public static List<string> Sounds = new List<string>();
		public static string SceneName { get; private set; }

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> pending = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> doomed = new List<Object>();
		static List<KeyValuePair<Object, float>> timed = new List<KeyValuePair<Object, float>>();
		internal static bool building;
		internal static string nextLevel;
		static int frame;
		static bool removed;

		public static IEnumerable<GameObject> Objects { get { return objects.FindAll(g => !g.destroyed); } }
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void Seed(int seed) { Random.rng = new System.Random(seed); }

		// Destroys every object not kept by DontDestroyOnLoad, builds the scene, then Awake and OnEnable in creation order.
		public static void LoadScene(string name) {
			foreach (GameObject g in objects.FindAll(g => !g.destroyed && g.transform.parent == null && !g.keep)) DestroyNow(g);
			Flush();
			SceneName = name;
			building = true;
			try { scenes[name](); } finally { building = false; }
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
		}

		// Takes a built object and its children out of the scene: it never runs and is never found.
		public static void MakePrefab(GameObject root) {
			var all = new List<GameObject>();
			root.Collect(all);
			foreach (GameObject g in all) g.inScene = false;
			objects.RemoveAll(g => !g.inScene);
			behaviours.RemoveAll(b => !b.gameObject.inScene);
			pending.RemoveAll(b => !b.gameObject.inScene);
		}

		public static void Frame() {
			GUI.Draws.Clear();
			frame++;
			// Each frame advances scaled time by a fixed 1/60 s, not a measured frame time as in
			// Unity. With fixedDeltaTime 0.02 and timeScale 1, six frames reach 0.1 s and run five
			// FixedUpdate steps, at 0.02, 0.04, 0.06, 0.08 and 0.1, so the first frame runs none.
			Time.dt = Time.timeScale / 60f;
			Time.t += Time.dt;
			RunStarts();
			while (Time.fixedDeltaTime > 0 && Time.fixedT + Time.fixedDeltaTime <= Time.t + 1e-7) {
				Time.fixedT += Time.fixedDeltaTime;
				RunStarts();
				Time.inFixed = true;
				try { Each(m => m.FixedUpdate, "FixedUpdate"); } finally { Time.inFixed = false; }
			}
			RunStarts();
			Each(m => m.Update, "Update");
			StepCoroutines(false);
			Each(m => m.LateUpdate, "LateUpdate");
			Each(m => m.OnGUI, "OnGUI");
			StepCoroutines(true);
			for (int i = timed.Count - 1; i >= 0; i--)
				if (timed[i].Value <= Time.time) { doomed.Add(timed[i].Key); timed.RemoveAt(i); }
			Flush();
			if (nextLevel != null) {
				string level = nextLevel;
				nextLevel = null;
				Output.WriteLine("LoadLevel " + level);
				LoadScene(level);
			}
			Input.down = Input.up = false;
			Input.dx = Input.dy = 0;
			Input.keysUp.Clear();
		}

		public static void SetPointer(float x, float y, bool pressed) {
			Input.dx += x - Input.mouse.x;
			Input.dy += y - Input.mouse.y;
			Input.mouse = new Vector3(x, y, 0);
			if (pressed != Input.button) {
				if (pressed) Input.down = true; else Input.up = true;
				Input.button = pressed;
			}
		}
		public static void KeyUp(KeyCode key) { Input.keysUp.Add(key); }

		public static void ApplicationPause() {
			// Sends a pause (true) and then a resume (false) straight away within the one call.
			foreach (bool paused in new[] { true, false })
				foreach (MonoBehaviour b in behaviours.ToArray()) {
					var f = b.M.OnApplicationPause;
					if (f != null && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, x => f(x, paused), "OnApplicationPause");
				}
		}

		public static void Reset() {
			objects.Clear(); behaviours.Clear(); pending.Clear(); coroutines.Clear(); doomed.Clear(); timed.Clear(); scenes.Clear();
			SceneName = null; nextLevel = null; building = false; frame = 0;
			Time.t = Time.fixedT = 0; Time.dt = 0; Time.inFixed = false; Time.fixedDeltaTime = 0.02f; Time.timeScale = 1;
			Input.mouse = new Vector3(0, 0, 0); Input.button = Input.down = Input.up = false; Input.dx = Input.dy = 0; Input.keysUp.Clear();
			PlayerPrefs.Drop();
			Errors.Clear(); Sounds.Clear(); QuitRequested = false;
			GUI.Draws.Clear(); GUI.color = Color.white;
			Output = Console.Out;
			Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		// ---- the engine side, used by the other stand-ins ----

		internal static void Enter(GameObject g) {
			g.inScene = true;
			objects.Add(g);
			foreach (Component c in g.comps) if (c is MonoBehaviour b) behaviours.Add(b);
		}

		// Awake (first time), OnEnable when enabled, and a pending Start.
		internal static void Wake(MonoBehaviour b) {
			if (!b.awoken) { b.awoken = true; Call(b, b.M.Awake, "Awake"); }
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, b.M.OnEnable, "OnEnable");
			if (!b.started && !b.queued) { b.queued = true; pending.Add(b); }
		}

		internal static void Activated(GameObject go, bool on) {
			if (!on) { foreach (Coroutine c in coroutines) if (!c.owner.gameObject.activeInHierarchy) c.done = true; return; }
			if (building) return;
			var all = new List<GameObject>();
			go.Collect(all);
			foreach (GameObject g in all)
				foreach (Component c in g.comps.ToArray())
					if (c is MonoBehaviour b && !b.destroyed && g.activeInHierarchy) Wake(b);
		}

		static void RunStarts() {
			int w = 0;
			for (int i = 0; i < pending.Count; i++) {
				MonoBehaviour b = pending[i];
				if (b.destroyed || b.started) { b.queued = false; continue; }
				if (!b.enabled || !b.gameObject.activeInHierarchy) { pending[w++] = b; continue; }
				b.started = true;
				b.queued = false;
				Call(b, b.M.Start, "Start");
			}
			pending.RemoveRange(w, pending.Count - w);
		}

		static void Each(Func<Messages, Func<MonoBehaviour, object>> message, string name) {
			int n = behaviours.Count;
			for (int i = 0; i < n; i++) {
				MonoBehaviour b = behaviours[i];
				var f = message(b.M);
				if (f != null && b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, f, name);
			}
		}

		internal static void Call(MonoBehaviour b, Func<MonoBehaviour, object> f, string name) {
			if (f == null) return;
			try {
				// Any message that returns an IEnumerator is started as a coroutine, including
				// Update or Awake, whereas Unity does this for Start but not for Update.
				if (f(b) is IEnumerator routine) StartCoroutine(b, routine);
			} catch (Exception e) { Fail(b.GetType().Name + "." + name, e); }
		}

		internal static void Fail(string where, Exception e) {
			Console.Error.WriteLine("Exception in " + where + ": " + e);
			Errors.Add(e);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine) {
			var c = new Coroutine { owner = b, routine = routine };
			Step(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}

		static void Step(Coroutine c) {
			c.frame = frame;
			try {
				if (!c.routine.MoveNext()) { c.done = true; return; }
			} catch (Exception e) {
				c.done = true;
				string n = c.routine.GetType().Name;
				Fail(c.owner.GetType().Name + "." + (n.IndexOf('>') > 1 ? n.Substring(1, n.IndexOf('>') - 1) : n), e);
				return;
			}
			c.wait = c.routine.Current;
			if (c.wait is WaitForSeconds w) c.due = Time.time + w.seconds;
		}

		// Resumes the coroutines waiting on null or a due WaitForSeconds, or (at the end of the frame) on WaitForEndOfFrame.
		static void StepCoroutines(bool endOfFrame) {
			int n = coroutines.Count;
			for (int i = 0; i < n; i++) {
				Coroutine c = coroutines[i];
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				bool eof = c.wait is WaitForEndOfFrame;
				// A yield other than null, WaitForSeconds or WaitForEndOfFrame resumes on the next
				// frame as null would. This includes a nested coroutine, for which Unity waits
				// until it finishes.
				if (eof != endOfFrame || !eof && (c.frame == frame || c.wait is WaitForSeconds && Time.time < c.due)) continue;
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Destroy(Object o, float t) {
			if ((object)o == null) return;
			if (t > 0) timed.Add(new KeyValuePair<Object, float>(o, Time.time + t)); else doomed.Add(o);
		}

		static void Flush() {
			while (doomed.Count > 0) {
				Object[] now = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in now) DestroyNow(o);
			}
			if (!removed) return;
			removed = false;
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		// OnDestroy of every awoken script in the hierarchy first, then the objects go.
		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			removed = true;
			if (o is GameObject g) {
				var all = new List<GameObject>();
				g.Collect(all);
				foreach (GameObject x in all)
					foreach (Component c in x.comps.ToArray())
						if (c is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, b.M.OnDestroy, "OnDestroy");
				foreach (GameObject x in all) {
					x.destroyed = true;
					foreach (Component c in x.comps) c.destroyed = true;
				}
				if (g.transform._parent != null) g.transform._parent.children.Remove(g.transform);
			} else if (o is Component c) {
				if (c is MonoBehaviour b && b.awoken) Call(b, b.M.OnDestroy, "OnDestroy");
				c.destroyed = true;
				c.gameObject.comps.Remove(c);
			} else o.destroyed = true;
		}

		// SendMessage: the named method (any access) on every MonoBehaviour of the object.
		static readonly Dictionary<(Type, string), MethodInfo[]> handlers = new Dictionary<(Type, string), MethodInfo[]>();

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in go.comps.ToArray()) {
				if (!(c is MonoBehaviour b) || b.destroyed) continue;
				MethodInfo[] ms;
				if (!handlers.TryGetValue((b.GetType(), name), out ms)) handlers[(b.GetType(), name)] = ms = Handlers(b.GetType(), name);
				MethodInfo pick = null, none = null;
				object[] args = null;
				foreach (MethodInfo m in ms) {
					if (m.GetParameters().Length == 0) { none = none ?? m; continue; }
					if (pick != null) continue;
					Type p = m.GetParameters()[0].ParameterType;
					if (!hasValue) { pick = m; args = new[] { p.IsValueType ? Activator.CreateInstance(p) : null }; }
					else if (value == null ? !p.IsValueType : p.IsInstanceOfType(value)) { pick = m; args = new[] { value }; }
				}
				if (hasValue && pick == null && value is IConvertible && value.GetType().IsPrimitive)
					foreach (MethodInfo m in ms) {
						Type p = m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : null;
						if (p == null || !p.IsPrimitive) continue;
						bool cut = p != typeof(float) && p != typeof(double) && (value is float || value is double);
						pick = m;
						args = new[] { Convert.ChangeType(cut ? Math.Truncate(Convert.ToDouble(value)) : value, p) };
						break;
					}
				if (none != null && (!hasValue || pick == null)) { pick = none; args = null; }
				if (pick == null) continue;
				received = true;
				try { pick.Invoke(b, args); }
				catch (TargetInvocationException e) { Fail(b.GetType().Name + "." + name, e.InnerException); }
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Fail("SendMessage", new Exception("SendMessage " + name + " has no receiver"));
			}
		}

		internal static MethodInfo[] Handlers(Type type, string name) {
			var l = new List<MethodInfo>();
			for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) l.Add(m);
			return l.ToArray();
		}
	}

	// The script messages of one MonoBehaviour type, found by name at any access level, compiled once.
	internal sealed class Messages {
		/// <summary>
		/// There is no OnDisable, so deactivating, disabling or destroying never calls it, unlike
		/// Unity.
		/// </summary>
		internal Func<MonoBehaviour, object> Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDestroy;
		internal Func<MonoBehaviour, bool, object> OnApplicationPause;
		static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

		internal static Messages For(Type t) {
			Messages m;
			if (cache.TryGetValue(t, out m)) return m;
			return cache[t] = new Messages {
				Awake = Make(t, "Awake"), OnEnable = Make(t, "OnEnable"), Start = Make(t, "Start"),
				FixedUpdate = Make(t, "FixedUpdate"), Update = Make(t, "Update"), LateUpdate = Make(t, "LateUpdate"),
				OnGUI = Make(t, "OnGUI"), OnDestroy = Make(t, "OnDestroy"),
				OnApplicationPause = (Func<MonoBehaviour, bool, object>)Make(t, "OnApplicationPause", true)
			};
		}

		static Func<MonoBehaviour, object> Make(Type t, string name) { return (Func<MonoBehaviour, object>)Make(t, name, false); }

		static Delegate Make(Type type, string name, bool flag) {
			foreach (MethodInfo m in Runtime.Handlers(type, name)) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length > (flag ? 1 : 0) || ps.Length == 1 && ps[0].ParameterType != typeof(bool)) continue;
				ParameterExpression b = Expression.Parameter(typeof(MonoBehaviour)), p = Expression.Parameter(typeof(bool));
				Expression call = ps.Length == 1 ? Expression.Call(Expression.Convert(b, m.DeclaringType), m, p) : Expression.Call(Expression.Convert(b, m.DeclaringType), m);
				call = m.ReturnType == typeof(void) ? Expression.Block(call, Expression.Constant(null)) : (Expression)Expression.Convert(call, typeof(object));
				return flag ? Expression.Lambda<Func<MonoBehaviour, bool, object>>(call, b, p).Compile() : (Delegate)Expression.Lambda<Func<MonoBehaviour, object>>(call, b).Compile();
			}
			return null;
		}
	}
}
