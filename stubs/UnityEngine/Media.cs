// Stand-in for the Unity engine: Camera, AudioSource, AudioClip, TextMesh, Renderer, LineRenderer, Material, AnimationCurve.
using System;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;

		// Perspective camera: the ray starts on the near plane and goes through the screen point.
		public Ray ScreenPointToRay(Vector3 pos) {
			float tan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			float aspect = (float)Screen.width / Screen.height;
			var local = new Vector3((2 * pos.x / Screen.width - 1) * tan * aspect, (2 * pos.y / Screen.height - 1) * tan, 1);
			var dir = transform.rotation * local;
			return new Ray(transform.position + dir * nearClipPlane, dir.normalized);
		}
	}

	public sealed class AudioClip : Object {
		public AudioClip(string name) { this.name = name; }
		/// <summary>
		/// Ignores the length, channels, frequency and stream arguments; Unity builds a clip with
		/// them.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip(name); }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool mute;
		public float volume = 1, pitch = 1;

		public void Play() { play(clip); }
		/// <summary>
		/// volumeScale is ignored here; Unity scales the one-shot by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { play(clip); }
		/// <summary>
		/// Does nothing here; Unity stops playback.
		/// </summary>
		public void Stop() { }
		void play(AudioClip c) {
			// A muted source records nothing here; Unity still plays it, silently.
			if (c != null && !mute && isActiveAndEnabled) SceneRunner.sounds.Add(c.name);
		}
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class Material : Object {
		public Material(string name) { this.name = name; }
	}

	public class Renderer : Component {
		Material[] mats = new Material[0];
		/// <summary>
		/// Returns the same Material objects; Unity's getter hands out instantiated copies.
		/// </summary>
		public Material[] materials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
	}

	public class LineRenderer : Renderer {
		Vector3[] points = new Vector3[2];
		public int positionCount { get { return points.Length; } set { Array.Resize(ref points, value); } }
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition(int index) { return points[index]; }
	}

	[Serializable]
	public struct Keyframe {
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) {
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve {
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length { get { return keys.Length; } }
		// Cubic Hermite between keys, using the keys' tangents; constant outside the keys.
		public float Evaluate(float time) {
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 1;
			while (keys[i].time < time) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
				+ (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}
