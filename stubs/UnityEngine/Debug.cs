// Stand-in for the Unity engine: Debug (console log), GUI (buttons the host clicks) and Rect.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Rect
	{
		public Rect(float x, float y, float width, float height)
		{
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
		internal static HashSet<string> s_pending = new HashSet<string>();
		internal static HashSet<string> s_clicked = new HashSet<string>();

		public static void Click(string label)
		{
			s_pending.Add(label);
		}

		public static bool Button(Rect position, string text)
		{
			return Engine.s_inGUI && s_clicked.Contains(text);
		}

		public static string TextArea(Rect position, string text)
		{
			return text;
		}

		internal static void BeginFrame()
		{
			s_clicked.UnionWith(s_pending);
			s_pending.Clear();
		}

		internal static void EndFrame()
		{
			s_clicked.Clear();
		}
	}
}
