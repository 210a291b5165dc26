// Stand-in for the Unity engine: Input (touches, keys, mouse position set by the host), Touch, TouchPhase, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
		E = 101,
		Q = 113,
		R = 114,
		W = 119,
		RightArrow = 275,
		LeftArrow = 276
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static Touch[] s_touches = new Touch[0];
		private static Vector3 s_mousePosition;
		private static HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_down = new HashSet<KeyCode>();

		public static Touch[] touches
		{
			get { return (Touch[])s_touches.Clone(); }
		}

		public static int touchCount
		{
			get { return s_touches.Length; }
		}

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		/// <summary>
		/// GetKey is true only in the one frame after a PressKey call, exactly like GetKeyDown;
		/// Unity keeps GetKey true for every frame the key is held down.
		/// </summary>
		public static bool GetKey(KeyCode key)
		{
			return s_down.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_down.Contains(key);
		}

		public static void SetTouches(params Touch[] touches)
		{
			s_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		public static void SetMousePosition(Vector3 position)
		{
			s_mousePosition = position;
		}

		public static void PressKey(KeyCode key)
		{
			s_pressed.Add(key);
		}

		internal static void BeginFrame()
		{
			s_down.UnionWith(s_pressed);
			s_pressed.Clear();
		}

		internal static void EndFrame()
		{
			s_down.Clear();
		}

		internal static void Reset()
		{
			s_touches = new Touch[0];
			s_mousePosition = Vector3.zero;
			s_pressed.Clear();
			s_down.Clear();
		}
	}
}
