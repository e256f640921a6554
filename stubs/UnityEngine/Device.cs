// Stand-in for the Unity engine: Screen, Application, SystemInfo, Debug, RenderSettings, Input (keys, mouse, touches).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
	public static class Screen {
		/// <summary>
		/// Fixed at 1280 by 720 here, unlike Unity, which reports the actual window or display.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application {
		static string dataPath;
		public static string persistentDataPath {
			// Defaults to a data folder under the working directory and can be set, whereas
			// Unity's property is read-only and platform-defined.
			get { return dataPath ?? (persistentDataPath = Path.GetFullPath("data")); }
			set { dataPath = value; Directory.CreateDirectory(value); }
		}
		public static string identifier { get { return "com.example.game"; } }
		/// <summary>
		/// Always LinuxPlayer here, whatever the host runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// Only logs the link; nothing opens.
		/// </summary>
		public static void OpenURL(string url) { SceneRunner.log.Add("OpenURL: " + url); }
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo {
		static string id;
		public static string deviceUniqueIdentifier {
			get {
				if (id == null) {
					var hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.UserName + "@" + Environment.MachineName));
					id = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return id;
			}
		}
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static bool supportsAccelerometer { get { return false; } }
	}

	public static class Debug {
		public static void Log(object message) { SceneRunner.log.Add(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { SceneRunner.log.Add("Error: " + message); }
		public static void LogException(Exception e) { SceneRunner.log.Add(e.GetType().Name + ": " + e.Message); }
	}

	public static class RenderSettings {
		public static Color ambientLight { get; set; }
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static bool mouse, mouseDown, mouseUp;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		/// <summary>
		/// Only button 0 is tracked, so right and middle buttons always read false, unlike Unity.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouse; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static Vector3 mousePosition { get; private set; }
		public static Vector3 acceleration { get; set; }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool touchSupported { get { return false; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

		// Stand-in setters for the host: a change shows in GetKeyDown/GetKeyUp (GetMouseButtonDown/Up) during the next frame only.
		public static void setKey(KeyCode key, bool isDown) {
			if (isDown ? !held.Add(key) : !held.Remove(key)) return;
			(isDown ? down : up).Add(key);
		}
		public static void setMouse(bool isDown, Vector3 position) {
			mousePosition = position;
			if (mouse == isDown) return;
			mouse = isDown;
			if (isDown) mouseDown = true; else mouseUp = true;
		}
		public static void setAcceleration(Vector3 value) { acceleration = value; }

		internal static void clearEdges() { down.Clear(); up.Clear(); mouseDown = mouseUp = false; }
		internal static void reset() {
			held.Clear(); clearEdges(); mouse = false;
			mousePosition = Vector3.zero; acceleration = Vector3.zero;
		}
	}
}
