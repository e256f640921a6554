// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, coroutines and attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		string objName;
		internal bool destroyed;
		public virtual string name { get { return objName; } set { objName = value; } }

		internal static bool alive(Object o) { return (object)o != null && !o.destroyed; }
		public static implicit operator bool(Object o) { return alive(o); }
		public static bool operator ==(Object a, Object b) {
			if ((object)a == null || (object)b == null) return !alive(a) && !alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && !alive(this); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		internal object memberwiseClone() { return MemberwiseClone(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)SceneRunner.clone(original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)SceneRunner.clone(original, parent, true); }
		public static void DestroyObject(Object obj) { SceneRunner.destroyLater(obj); }
		public static void DestroyImmediate(Object obj) { SceneRunner.destroyNow(obj); }

		public static T FindObjectOfType<T>() { return (T)(object)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) {
			foreach (var c in SceneRunner.components)
				if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) return c;
			return null;
		}
		public static T[] FindObjectsOfType<T>() {
			var list = new List<T>();
			foreach (var c in SceneRunner.components)
				if (!c.destroyed && c is T t && c.gameObject.activeInHierarchy) list.Add(t);
			return list.ToArray();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		bool active = true;
		/// <summary>
		/// Takes any string here; Unity throws for a tag that is not defined.
		/// </summary>
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types) {
			this.name = name;
			SceneRunner.objects.Add(this);
			transform = new Transform();
			attach(transform);
			foreach (var t in types) AddComponent(t);
		}

		internal void attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			SceneRunner.components.Add(c);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value) {
			if (active == value) return;
			active = value;
			SceneRunner.syncTree(this);
		}
		/// <summary>
		/// A tag that is not defined just compares false here; Unity reports an error.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			attach(c);
			if (c is MonoBehaviour b) SceneRunner.sync(b);
			return c;
		}

		public Component GetComponent(Type type) {
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() {
			foreach (var c in components) if (!c.destroyed && c is T t) return t;
			return default(T);
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) {
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			// The object searched from always counts, active or not; its children only while active.
			var list = new List<T>();
			foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
			foreach (var child in transform.children) child.gameObject.collect(list, includeInactive);
			return list.ToArray();
		}
		void collect<T>(List<T> list, bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
			foreach (var child in transform.children) child.gameObject.collect(list, includeInactive);
		}
		public T GetComponentInParent<T>() {
			for (var t = transform; t != null; t = t.parentT) {
				if (!t.gameObject.activeInHierarchy) continue;
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public bool CompareTag(string t) { return gameObject.tag == t; }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component {
		internal bool m_Enabled = true;
		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour b) SceneRunner.sync(b);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, isOn, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = this };
			co.stack.Push(routine);
			SceneRunner.routines.Add(co);
			SceneRunner.advance(co);
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void Invoke(string methodName, float time) {
			SceneRunner.invokes.Add(new SceneRunner.Pending { owner = this, method = methodName, due = Time.time + time });
		}
		public void CancelInvoke() { SceneRunner.invokes.RemoveAll(p => p.owner == (object)this); }
		public bool IsInvoking() { return SceneRunner.invokes.Exists(p => p.owner == (object)this); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal double until;
		internal int frame;
		internal Coroutine waitFor;
		internal bool done;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute {
		public TextAreaAttribute(int minLines, int maxLines) { }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
