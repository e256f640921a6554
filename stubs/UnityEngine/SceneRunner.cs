// Stand-in for the Unity engine: scene loading, the player loop, messages, Instantiate/Destroy, and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public static class SceneRunner {
		public static List<string> log = new List<string>();
		public static List<string> sounds = new List<string>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Pending> invokes = new List<Pending>();
		static List<Object> toDestroy = new List<Object>();
		static int dormant;
		static double fixedTime;

		internal class Pending { public MonoBehaviour owner; public string method; public double due; }

		public static void load(Action build) {
			objects.Clear(); components.Clear(); routines.Clear(); invokes.Clear(); toDestroy.Clear();
			log.Clear(); sounds.Clear();
			Time.reset(); fixedTime = 0;
			Input.reset();
			Random.reset();
			RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f);
			Physics.reset();
			Social.Active = null;	// a restart: no one signed in, no platform activated
			reloadStatics(build.Method.DeclaringType.Assembly);
			dormant = 1;
			try { build(); } finally { dormant = 0; }
			foreach (var c in components.ToArray()) if (c is MonoBehaviour b) sync(b);
		}

		// Like Unity's domain reload on entering play mode: the game's static fields start afresh, with the values
		// their initializers gave them before the first scene.
		static Dictionary<FieldInfo, object> initialStatics;
		static void reloadStatics(Assembly game) {
			if (initialStatics == null) {
				initialStatics = new Dictionary<FieldInfo, object>();
				foreach (var t in game.GetTypes()) {
					if (t.IsGenericTypeDefinition) continue;
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
					foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = fresh(f.GetValue(null));
				}
				return;
			}
			foreach (var p in initialStatics) p.Key.SetValue(null, fresh(p.Value));
		}

		static object fresh(object v) {
			return v is Array a ? a.Clone() : v is ICollection ? Activator.CreateInstance(v.GetType(), v) : v;
		}

		public static void frame() {
			Time.advance();
			foreach (var b in behaviours())
				if (b.isOn && !b.started && !b.destroyed) { b.started = true; call(b, "Start", null); }
			fixedTime += Time.deltaTime;
			float dt = Time.deltaTime;
			while (fixedTime >= Time.fixedDeltaTime - 1e-7) {
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (var b in behaviours()) if (b.isOn && b.started) call(b, "FixedUpdate", null);
				Physics.simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			foreach (var b in behaviours()) if (b.isOn && b.started) call(b, "Update", null);
			foreach (var co in routines.ToArray())
				if (!co.done && co.frame < Time.frameCount && Time.timeD >= co.until && (co.waitFor == null || co.waitFor.done)) advance(co);
			routines.RemoveAll(co => co.done);
			foreach (var p in invokes.ToArray()) {
				if (p.due > Time.timeD || !invokes.Contains(p)) continue;
				invokes.Remove(p);
				if (!p.owner.destroyed) call(p.owner, p.method, null);
			}
			Animator.updateAll();
			var doomed = toDestroy.ToArray();
			toDestroy.Clear();
			foreach (var o in doomed) destroyNow(o);
			Input.clearEdges();
		}

		public static void pause(bool paused) {
			if (paused) { broadcast("OnApplicationFocus", false); broadcast("OnApplicationPause", true); }
			else { broadcast("OnApplicationPause", false); broadcast("OnApplicationFocus", true); }
		}
		public static void quit() { broadcast("OnApplicationQuit", null); }
		static void broadcast(string method, object arg) {
			foreach (var b in behaviours()) if (b.isOn) call(b, method, arg);
		}

		public static List<GameObject> roots() {
			return objects.FindAll(o => !o.destroyed && o.transform.parentT == null);
		}

		internal static void sendMessage(GameObject go, string method, object arg) {
			if (!go || !go.activeInHierarchy) return;
			// Disabled behaviours get nothing here, while Unity also sends collision and trigger
			// messages to disabled MonoBehaviours.
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour b && b.enabled && !b.destroyed) call(b, method, arg);
		}

		static List<MonoBehaviour> behaviours() {
			var list = new List<MonoBehaviour>();
			foreach (var c in components) if (c is MonoBehaviour b) list.Add(b);
			return list;
		}

		// ---- lifecycle ----
		internal static void sync(MonoBehaviour b) {
			if (dormant > 0 || b.destroyed) return;
			if (!b.awoken && b.gameObject.activeInHierarchy) {
				b.awoken = true;
				call(b, "Awake", null);
				if (b.destroyed) return;
			}
			bool active = b.gameObject.activeInHierarchy;
			if (!active) stopRoutines(b);
			bool on = active && b.m_Enabled && b.awoken;
			if (on == b.isOn) return;
			b.isOn = on;
			call(b, on ? "OnEnable" : "OnDisable", null);
		}
		internal static void syncTree(GameObject go) {
			if (dormant > 0) return;
			foreach (var c in go.components.ToArray()) if (c is MonoBehaviour b) sync(b);
			foreach (var t in go.transform.children.ToArray()) syncTree(t.gameObject);
		}
		static void stopRoutines(MonoBehaviour b) {
			foreach (var co in routines) if (co.owner == (object)b) co.done = true;
		}

		// ---- coroutines ----
		internal static void advance(Coroutine co) {
			while (!co.done) {
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!more) {
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.frame = Time.frameCount;
				co.until = y is WaitForSeconds w ? Time.timeD + w.seconds : 0;
				co.waitFor = y as Coroutine;
				return;
			}
		}

		// ---- messages by reflection ----
		// Candidates by name: most derived first, 0 or 1 parameter; Type is the parameter's type (null: none).
		static Dictionary<(Type, string), (MethodInfo m, Type p)[]> cache = new Dictionary<(Type, string), (MethodInfo, Type)[]>();
		static (MethodInfo m, Type p)[] methods(Type type, string name) {
			if (cache.TryGetValue((type, name), out var found)) return found;
			var list = new List<(MethodInfo m, Type p)>();
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					var ps = m.GetParameters();
					if (m.Name != name || ps.Length > 1 || m.IsGenericMethodDefinition) continue;
					Type p = ps.Length == 0 ? null : ps[0].ParameterType;
					if (!list.Exists(o => o.p == p)) list.Add((m, p));
				}
			return cache[(type, name)] = list.ToArray();
		}
		internal static void call(MonoBehaviour b, string name, object arg) {
			var ms = methods(b.GetType(), name);
			if (ms.Length == 0) return;
			int pick = -1;
			if (arg != null) pick = Array.FindIndex(ms, c => c.p != null && c.p.IsInstanceOfType(arg));
			if (pick < 0) pick = Array.FindIndex(ms, c => c.p == null);
			if (pick < 0) pick = 0;
			var (m, pt) = ms[pick];
			object[] args = null;
			if (pt != null) {
				object a = arg;
				if (a == null) a = pt.IsValueType ? Activator.CreateInstance(pt) : null;
				else if (!pt.IsInstanceOfType(a)) {
					try { a = Convert.ChangeType(a, pt); }
					catch (Exception) { Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name); return; }
				}
				args = new[] { a };
			}
			try {
				var r = m.Invoke(b, args);
				if (r is IEnumerator e && b.gameObject.activeInHierarchy) b.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		// ---- destroy ----
		internal static void destroyLater(Object o) {
			if ((object)o != null && !toDestroy.Contains(o)) toDestroy.Add(o);
		}
		internal static void destroyNow(Object o) {
			if (!Object.alive(o)) return;
			if (o is GameObject go) {
				go.transform.parentT?.children.Remove(go.transform);
				destroyTree(go);
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (o is Component c) {
				destroyComponent(c);
				c.gameObject.components.Remove(c);
			} else o.destroyed = true;
		}
		static void destroyTree(GameObject go) {
			foreach (var t in go.transform.children.ToArray()) destroyTree(t.gameObject);
			foreach (var c in go.components.ToArray()) destroyComponent(c);
			go.destroyed = true;
			objects.Remove(go);
		}
		static void destroyComponent(Component c) {
			if (c is MonoBehaviour b) {
				if (b.isOn) { b.isOn = false; call(b, "OnDisable", null); }
				if (b.awoken) call(b, "OnDestroy", null);
				stopRoutines(b);
				invokes.RemoveAll(p => p.owner == (object)b);
			}
			c.destroyed = true;
			components.Remove(c);
		}

		// ---- Instantiate ----
		internal static Object clone(Object original, Transform parent, bool withParent) {
			if (!Object.alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject) && !(original is Component)) {
				var copy = (Object)original.memberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			dormant++;
			try {
				root = cloneTree(src, map);
				foreach (var pair in map)
					if (pair.Key is Component c && !(c is Transform)) copyFields(c, pair.Value, map);
				root.name = src.name + "(Clone)";
				if (withParent) root.transform.SetParent(parent, false);
				else { root.transform.position = src.transform.position; root.transform.rotation = src.transform.rotation; }
			} finally { dormant--; }
			syncTree(root);
			return original is GameObject ? root : map[original];
		}
		static GameObject cloneTree(GameObject src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name);
			go.tag = src.tag;
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.lp = src.transform.lp;
			go.transform.lr = src.transform.lr;
			foreach (var c in src.components) {
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
				go.attach(n);
				map[c] = n;
			}
			foreach (var t in src.transform.children) {
				var child = cloneTree(t.gameObject, map);
				child.transform.parentT = go.transform;
				go.transform.children.Add(child.transform);
			}
			return go;
		}
		static readonly object SKIP = new object();
		static readonly Assembly engine = typeof(Object).Assembly;
		static void copyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0) {
			for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					// Non-public fields of game types are never copied here, even with
					// SerializeField, which Unity does copy.
					if (t.Assembly != engine && !f.IsPublic) continue;
					var v = copyValue(f.GetValue(src), map, depth);
					if (v != SKIP) f.SetValue(dst, v);
				}
		}
		static object copyValue(object v, Dictionary<Object, Object> map, int depth) {
			// A null stays null here; Unity fills a null field of a serializable custom class with
			// a new instance.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Array a) {
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) {
					var e = copyValue(a.GetValue(i), map, depth);
					if (e != SKIP) na.SetValue(e, i);
				}
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) {
					var c = copyValue(e, map, depth);
					nl.Add(c == SKIP ? null : c);
				}
				return nl;
			}
			// Nesting deeper than 8 levels is skipped here; Unity's serialization depth limit is
			// 10.
			if (depth < 8 && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& (t.Namespace == null || !t.Namespace.StartsWith("System"))) {
				object n;
				try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
				copyFields(v, n, map, depth + 1);
				return n;
			}
			return SKIP;
		}
	}

	public static class Time {
		internal static double timeD, realtime;
		internal static int frameCount;
		public static float time { get { return (float)timeD; } }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static float realtimeSinceStartup { get { return (float)realtime; } }

		internal static void reset() {
			timeD = realtime = 0; frameCount = 0; deltaTime = 0; timeScale = 1; fixedDeltaTime = 0.02f;
		}
		internal static void advance() {
			frameCount++;
			// Every frame is a fixed 1/60 s here, scaled by timeScale for deltaTime; Unity
			// measures real elapsed time.
			realtime += 1.0 / 60;
			deltaTime = (float)(1.0 / 60 * timeScale);
			timeD += deltaTime;
		}
	}
}
