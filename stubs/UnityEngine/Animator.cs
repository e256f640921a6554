// Stand-in for the Unity engine: Animator without clips or skeleton. The scene declares states and animation events with addState/addEvent.
using System.Collections.Generic;

namespace UnityEngine {
	public enum HumanBodyBones { LeftFoot = 5, RightFoot = 6, LeftHand = 17, RightHand = 18 }
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
	public enum AvatarIKHint { LeftKnee, RightKnee, LeftElbow, RightElbow }

	public struct AnimatorStateInfo {
		public int shortNameHash;
	}

	public abstract class StateMachineBehaviour : Object {
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour {
		class State { public int hash, param; public StateMachineBehaviour[] behaviours; }
		class Event { public int param; public float delay; public string function; public object argument; }
		class Pending { public float due; public Event e; }

		static readonly int IDLE = StringToHash("Idle");
		static readonly State idle = new State { hash = IDLE, behaviours = new StateMachineBehaviour[0] };
		readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		readonly List<int> triggers = new List<int>();
		// the declared states and events, shared by clones like a controller asset; parameters and states are per instance (readonly: not copied)
		class Controller : Object {
			public SortedDictionary<int, List<State>> layers = new SortedDictionary<int, List<State>>();
			public List<Event> events = new List<Event>();
		}
		Controller controller = new Controller();
		SortedDictionary<int, List<State>> layers { get { return controller.layers; } }
		List<Event> events { get { return controller.events; } }
		readonly Dictionary<int, State> current = new Dictionary<int, State>();
		readonly List<Pending> pending = new List<Pending>();
		float clock;
		public bool applyRootMotion;
		// IK and look-at values are only stored (no skeleton)
		internal Vector3[] ikPosition = new Vector3[4], hintPosition = new Vector3[4];
		internal Quaternion[] ikRotation = new Quaternion[4];
		internal float[] ikPositionWeight = new float[4], ikRotationWeight = new float[4], hintPositionWeight = new float[4];
		internal Vector3 lookAtPosition;
		internal float lookAtWeight;

		public static int StringToHash(string name) {
			unchecked {
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		// Stand-in: on this layer the state is current while its bool parameter is true (first such in declaration order, else "Idle").
		public void addState(int layer, string stateName, string boolParameter, params StateMachineBehaviour[] behaviours) {
			if (!layers.TryGetValue(layer, out List<State> list)) layers[layer] = list = new List<State>();
			list.Add(new State { hash = StringToHash(stateName), param = StringToHash(boolParameter), behaviours = behaviours });
		}

		// Stand-in: when the parameter turns true, after delay seconds (scaled) the function is sent to this object (argument null = none).
		public void addEvent(string parameter, float delay, string function, object argument) {
			events.Add(new Event { param = StringToHash(parameter), delay = delay, function = function, argument = argument });
		}

		public bool GetBool(int id) { return bools.TryGetValue(id, out bool b) && b; }

		public void SetBool(int id, bool value) {
			if (value && !GetBool(id))
				foreach (Event e in events)
					if (e.param == id) pending.Add(new Pending { due = clock + e.delay, e = e });
			bools[id] = value;
		}

		// true until the end of this frame's animator pass
		public void SetTrigger(int id) {
			// The trigger is reset at the end of this object's next pass even if nothing used it,
			// whereas Unity keeps a trigger set until a transition consumes it.
			SetBool(id, true);
			triggers.Add(id);
		}

		/// <summary>
		/// Always false, because states switch instantly in pass with no blending time.
		/// </summary>
		public bool IsInTransition(int layerIndex) { return false; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			return new AnimatorStateInfo { shortNameHash = state(layerIndex).hash };
		}

		State state(int layer) { return current.TryGetValue(layer, out State s) ? s : idle; }

		/// <summary>
		/// Searches the children depth-first for one named after the enum member, whereas Unity
		/// uses the humanoid avatar's bone mapping.
		/// </summary>
		public Transform GetBoneTransform(HumanBodyBones bone) { return find(transform, bone.ToString()); }

		static Transform find(Transform t, string name) {
			for (int i = 0; i < t.childCount; i++) {
				Transform c = t.GetChild(i);
				if (c.name == name) return c;
				Transform r = find(c, name);
				if (r != null) return r;
			}
			return null;
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 position) { ikPosition[(int)goal] = position; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float weight) { ikPositionWeight[(int)goal] = weight; }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion rotation) { ikRotation[(int)goal] = rotation; }
		public void SetIKRotationWeight(AvatarIKGoal goal, float weight) { ikRotationWeight[(int)goal] = weight; }
		public void SetIKHintPosition(AvatarIKHint hint, Vector3 position) { hintPosition[(int)hint] = position; }
		public void SetIKHintPositionWeight(AvatarIKHint hint, float weight) { hintPositionWeight[(int)hint] = weight; }
		public void SetLookAtPosition(Vector3 position) { lookAtPosition = position; }
		public void SetLookAtWeight(float weight) { lookAtWeight = weight; }

		// The animator pass of a frame, for every active and enabled Animator.
		internal static void updateAll() {
			foreach (Animator a in Object.FindObjectsOfType<Animator>())
				if (a != null && a.isActiveAndEnabled) a.pass();
		}

		void pass() {
			clock += Time.deltaTime;
			foreach (var layer in layers) {
				// There are no clips, exit times or transition conditions as in Unity: the first
				// state whose bool is true becomes current within this pass.
				State next = idle, old = state(layer.Key);
				foreach (State s in layer.Value)
					if (GetBool(s.param)) { next = s; break; }
				if (next == old) continue;
				call(old, layer.Key, 2);
				current[layer.Key] = next;
				call(next, layer.Key, 0);
			}
			foreach (var layer in layers) call(state(layer.Key), layer.Key, 1);
			foreach (Pending p in pending.ToArray()) {
				if (p.due > clock) continue;
				pending.Remove(p);
				SceneRunner.sendMessage(gameObject, p.e.function, p.e.argument);
			}
			foreach (var layer in layers) call(state(layer.Key), layer.Key, 3);
			// Sent every pass with layer 0, whereas Unity calls OnAnimatorIK only for layers with
			// IK pass enabled, with that layer's index.
			SceneRunner.sendMessage(gameObject, "OnAnimatorIK", 0);
			foreach (int t in triggers) bools[t] = false;
			triggers.Clear();
		}

		// what: 0 enter, 1 update, 2 exit, 3 IK
		void call(State s, int layer, int what) {
			var info = new AnimatorStateInfo { shortNameHash = s.hash };
			foreach (StateMachineBehaviour b in s.behaviours) {
				if (what == 0) b.OnStateEnter(this, info, layer);
				else if (what == 1) b.OnStateUpdate(this, info, layer);
				else if (what == 2) b.OnStateExit(this, info, layer);
				else b.OnStateIK(this, info, layer);
			}
		}
	}
}
