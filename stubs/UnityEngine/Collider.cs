// Stand-in for the Unity engine: colliders as world-space spheres and axis-aligned boxes at their transform, Collision, ContactPoint.
using System;

namespace UnityEngine {
	public abstract class Collider : Component {
		static int nextId;
		internal readonly int id = ++nextId;
		internal int stamp;
		internal Rigidbody body;
		public bool isTrigger;
		public bool enabled { get; set; } = true;

		internal abstract Vector3 localCenter { get; }
		internal abstract Vector3 half { get; }	// box half size; sphere: radius on each axis
		internal virtual bool isSphere { get { return false; } }
		internal Vector3 worldCenter { get { return transform.position + transform.rotation * localCenter; } }

		// Rays that start inside the collider do not hit it, as in Unity.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy) return false;
			// Radius and size are not scaled by the transform, and boxes ignore its rotation,
			// whereas Unity applies both.
			Vector3 o = ray.origin - worldCenter, d = ray.direction, h = half;
			float t;
			if (isSphere) {
				float b = Vector3.Dot(o, d), q = Vector3.Dot(o, o) - h.x * h.x, disc = b * b - q;
				if (q <= 0f || disc < 0f) return false;
				t = -b - MathF.Sqrt(disc);
			}
			else {
				float lo = float.NegativeInfinity, hi = float.PositiveInfinity;
				float[] oa = { o.x, o.y, o.z }, da = { d.x, d.y, d.z }, ha = { h.x, h.y, h.z };
				for (int i = 0; i < 3; i++) {
					if (MathF.Abs(da[i]) < 1e-9f) {
						if (MathF.Abs(oa[i]) > ha[i]) return false;
						continue;
					}
					float t1 = (-ha[i] - oa[i]) / da[i], t2 = (ha[i] - oa[i]) / da[i];
					lo = MathF.Max(lo, MathF.Min(t1, t2));
					hi = MathF.Min(hi, MathF.Max(t1, t2));
				}
				if (hi < lo || lo <= 0f) return false;
				t = lo;
			}
			if (t < 0f || t > maxDistance) return false;
			hitInfo.point = ray.origin + d * t;
			hitInfo.distance = t;
			hitInfo.collider = this;
			return true;
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 localCenter { get { return center; } }
		internal override Vector3 half { get { return new Vector3(radius, radius, radius); } }
		internal override bool isSphere { get { return true; } }
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);
		internal override Vector3 localCenter { get { return center; } }
		internal override Vector3 half { get { return size * 0.5f; } }
	}

	public class Collision {
		public ContactPoint[] contacts;

		internal Collision(Collider other) {
			// One contact holding only the other collider, whereas Unity also fills in contact
			// points and normals.
			contacts = new[] { new ContactPoint { otherCollider = other } };
		}
	}

	public struct ContactPoint {
		public Collider otherCollider;
	}
}
