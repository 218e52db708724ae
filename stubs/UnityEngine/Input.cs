// Part of the Unity engine stand-in: touch and key state, set by the host (EngineHost.SetTouches/PressKey).
using System.Collections.Generic;
using System.Linq;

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
		internal static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

		public static int touchCount => s_touches.Length;
		public static Touch[] touches => (Touch[])s_touches.Clone();

		// As on a device, a touch that is down holds the left mouse button.
		public static bool GetMouseButton(int button) => button == 0 && s_touches.Any(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
		public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
	}
}
