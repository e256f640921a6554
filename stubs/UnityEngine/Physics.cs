// Stand-in for the Unity engine: Physics (plain: no rotation of colliders, bodies do not meet each other), Ray, RaycastHit.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Physics {
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		static Dictionary<long, Collider[]> triggers = new Dictionary<long, Collider[]>();
		static HashSet<long> contacts = new HashSet<long>();
		static int stepNo;

		internal static void reset() { triggers.Clear(); contacts.Clear(); }

		static long key(Collider a, Collider b) { return ((long)a.id << 32) | (uint)b.id; }

		// One physics step: move bodies, stop them at static colliders (OnCollisionEnter), then trigger enter/exit.
		internal static void simulate(float dt) {
			stepNo++;
			var live = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				if (!c.enabled) continue;
				c.stamp = stepNo;
				c.body = c.gameObject.GetComponentInParent<Rigidbody>();
				live.Add(c);
			}
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
				if (!rb.isKinematic) rb.step(dt);

			var touching = new HashSet<long>();
			var enters = new List<Collider[]>();
			foreach (Collider c in live) {
				if (c.isTrigger || c.body == null || c.body.isKinematic) continue;
				foreach (Collider s in live) {
					if (s.isTrigger || s.body != null || !overlap(c, s, out Vector3 push)) continue;
					Rigidbody rb = c.body;
					rb.transform.position = rb.transform.position + push;
					long k = key(c, s);
					touching.Add(k);
					if (!contacts.Contains(k)) {
						rb.velocity = Vector3.zero;
						rb.angularVelocity = Vector3.zero;
						enters.Add(new[] { c, s });
						continue;
					}
					// resting: drop the velocity into the surface, slide with friction
					Vector3 n = push / push.magnitude, v = rb.velocity;
					float vn = Vector3.Dot(v, n);
					if (vn < 0f) v = v - n * vn;
					rb.velocity = v * MathF.Max(0f, 1f - 10f * dt);
				}
			}
			contacts = touching;
			// Only OnCollisionEnter is sent; this stub never sends OnCollisionStay or
			// OnCollisionExit, which Unity does.
			foreach (Collider[] p in enters) {
				send(p[0], "OnCollisionEnter", new Collision(p[1]));
				send(p[1], "OnCollisionEnter", new Collision(p[0]));
			}

			var now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++) {
					Collider a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					bool ba = a.body != null, bb = b.body != null;
					if (!ba && !bb || ba && bb && ReferenceEquals(a.body, b.body)) continue;
					if (overlap(a, b, out _)) now[key(a, b)] = new[] { a, b };
				}
			var old = triggers;
			triggers = now;
			// No OnTriggerStay is sent here, unlike Unity.
			foreach (var e in now)
				if (!old.ContainsKey(e.Key)) pair(e.Value, "OnTriggerEnter");
			foreach (var e in old)
				if (!now.ContainsKey(e.Key) && e.Value[0].stamp == stepNo && e.Value[1].stamp == stepNo)
					pair(e.Value, "OnTriggerExit");
		}

		static void pair(Collider[] p, string m) { send(p[0], m, p[1]); send(p[1], m, p[0]); }

		// to the collider's object and to its body's object; arg is about the other side
		static void send(Collider self, string m, object arg) {
			SceneRunner.sendMessage(self.gameObject, m, arg);
			if (self.body != null && self.body.gameObject != self.gameObject)
				SceneRunner.sendMessage(self.body.gameObject, m, arg);
		}

		// Whether a overlaps b; push moves a out of b. Spheres and axis-aligned boxes.
		internal static bool overlap(Collider a, Collider b, out Vector3 push) {
			push = Vector3.zero;
			Vector3 ca = a.worldCenter, cb = b.worldCenter, ha = a.half, hb = b.half;
			if (a.isSphere && !b.isSphere || !a.isSphere && b.isSphere) {
				bool flip = !a.isSphere;
				Vector3 c = flip ? cb : ca, bc = flip ? ca : cb, h = flip ? ha : hb;
				float r = flip ? hb.x : ha.x;
				Vector3 p = new Vector3(Math.Clamp(c.x, bc.x - h.x, bc.x + h.x), Math.Clamp(c.y, bc.y - h.y, bc.y + h.y), Math.Clamp(c.z, bc.z - h.z, bc.z + h.z));
				Vector3 d = c - p;
				float m = d.magnitude;
				if (m >= r) return false;
				if (m < 1e-6f && !boxes(c, bc, new Vector3(r, r, r), h, out push)) return false;
				if (m >= 1e-6f) push = d * ((r - m) / m);
				if (flip) push = Vector3.zero - push;
				return true;
			}
			if (a.isSphere) {
				Vector3 d = ca - cb;
				float m = d.magnitude, r = ha.x + hb.x;
				if (m >= r) return false;
				push = m < 1e-6f ? new Vector3(0f, r, 0f) : d * ((r - m) / m);
				return true;
			}
			return boxes(ca, cb, ha, hb, out push);
		}

		static bool boxes(Vector3 ca, Vector3 cb, Vector3 ha, Vector3 hb, out Vector3 push) {
			push = Vector3.zero;
			Vector3 d = ca - cb;
			float ox = ha.x + hb.x - MathF.Abs(d.x), oy = ha.y + hb.y - MathF.Abs(d.y), oz = ha.z + hb.z - MathF.Abs(d.z);
			if (ox <= 0f || oy <= 0f || oz <= 0f) return false;
			if (oy <= ox && oy <= oz) push = new Vector3(0f, d.y < 0f ? -oy : oy, 0f);
			else if (ox <= oz) push = new Vector3(d.x < 0f ? -ox : ox, 0f, 0f);
			else push = new Vector3(0f, 0f, d.z < 0f ? -oz : oz);
			return true;
		}
	}

	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			// A zero direction gives NaN components here; Unity's Ray normalizes it to zero.
			this.direction = direction / direction.magnitude;
		}
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
		public Collider collider;
	}
}
