// Stand-in for the Unity engine: Rigidbody moved by Physics.simulate (gravity, velocity, spin about the centre of mass), ForceMode.
using System;

namespace UnityEngine {
	public enum ForceMode { Force = 0, VelocityChange = 2 }

	public class Rigidbody : Component {
		bool kinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;	// world space, radians per second
		public float mass = 1f;
		public float angularDrag = 0.05f;
		public float maxAngularVelocity = 7f;
		public Vector3 centerOfMass;

		// A body made kinematic loses its velocities, so a later throw starts from rest.
		public bool isKinematic {
			get { return kinematic; }
			set { if (value) velocity = angularVelocity = Vector3.zero; kinematic = value; }
		}

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Vector3 worldCenterOfMass { get { return transform.position + transform.rotation * centerOfMass; } }

		// Force: divided by mass and scaled by the physics step; VelocityChange: added as it is.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			if (!kinematic) velocity = velocity + change(force, mode);
		}

		// Torque in local axes; the inertia is taken as the mass.
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
			if (!kinematic) angularVelocity = angularVelocity + change(transform.rotation * torque, mode);
		}

		Vector3 change(Vector3 v, ForceMode mode) {
			return mode == ForceMode.VelocityChange ? v : v * (Time.fixedDeltaTime / mass);
		}

		internal void step(float dt) {
			velocity = velocity + Physics.gravity * dt;
			Vector3 w = angularVelocity / (1f + dt * angularDrag);
			float speed = w.magnitude;
			if (speed > maxAngularVelocity) { w = w * (maxAngularVelocity / speed); speed = maxAngularVelocity; }
			angularVelocity = w;
			Vector3 com = worldCenterOfMass + velocity * dt;
			Quaternion r = transform.rotation;
			if (speed > 1e-9f) {
				float s = MathF.Sin(speed * dt / 2f) / speed;
				r = new Quaternion(w.x * s, w.y * s, w.z * s, MathF.Cos(speed * dt / 2f)) * r;
				transform.rotation = r;
			}
			transform.position = com - r * centerOfMass;
		}
	}
}
