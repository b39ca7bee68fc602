// Stand-in for Unity's Input (UnityEngine): keys, mouse, axes and pads set by the driver (SetKey, ...); Down/Up last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> thisFrame = new HashSet<KeyCode>(), lastFrame = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly List<string> joysticks = new List<string>();
		static Vector3 mouse;

		// Driver API.
		public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
		public static void SetMousePosition(Vector3 p) { mouse = p; }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetJoystickName(int index, string name)
		{
			while (joysticks.Count <= index) joysticks.Add("");
			joysticks[index] = name ?? "";
		}

		// Called by EngineLoop at the start of each frame: the keys held now against those held last frame.
		internal static void NextFrame()
		{
			lastFrame = thisFrame;
			thisFrame = new HashSet<KeyCode>(held);
		}

		public static bool GetKey(KeyCode key) { return thisFrame.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return thisFrame.Contains(key) && !lastFrame.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !thisFrame.Contains(key) && lastFrame.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static Vector3 mousePosition { get { return mouse; } }
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static string[] GetJoystickNames() { return joysticks.ToArray(); }

		// No touch screen here.
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
	}

	public struct Touch
	{
		public Vector2 deltaPosition;
	}
}
