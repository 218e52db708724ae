// Part of the Unity engine stand-in: touch, mouse and key state, set by the host (EngineHost.SetMouse/SetTouches/PressKey).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static Touch[] s_touches = new Touch[0];
		internal static readonly bool[] s_buttons = new bool[3];
		internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount => s_touches.Length;
		public static Touch[] touches => (Touch[])s_touches.Clone();

		public static bool GetMouseButton(int button) => s_buttons[button];
		public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
	}
}
