// Stand-in for the Unity engine: Debug (console log), GUI (buttons a tap presses, text areas the host shows) and Rect.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Rect
	{
		private float m_x, m_y, m_width, m_height;

		public Rect(float x, float y, float width, float height)
		{
			m_x = x;
			m_y = y;
			m_width = width;
			m_height = height;
		}

		// A GUI rectangle counts from the top left; a screen point from the bottom left.
		internal bool ContainsScreenPoint(Vector2 p)
		{
			float y = Screen.height - p.y;
			return p.x >= m_x && p.x <= m_x + m_width && y >= m_y && y <= m_y + m_height;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Engine.Log("Warning: " + (message == null ? "Null" : message.ToString()));
		}

		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Engine.Log("Error: " + (message == null ? "Null" : message.ToString()));
		}

		public static void LogException(Exception exception)
		{
			LogError(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
		}
	}

	public static class GUI
	{
		private static List<string> s_textAreas = new List<string>();

		// What TextArea drew in the last frame, in order.
		public static string[] TextAreas
		{
			get { return s_textAreas.ToArray(); }
		}

		// True in the frame a touch ends inside the button.
		public static bool Button(Rect position, string text)
		{
			if (!Engine.s_inGUI)
				return false;
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Ended && position.ContainsScreenPoint(touch.position))
					return true;
			}
			return false;
		}

		public static string TextArea(Rect position, string text)
		{
			s_textAreas.Add(text);
			return text;
		}

		internal static void BeginFrame()
		{
			s_textAreas.Clear();
		}
	}
}
