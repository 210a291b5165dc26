// Stand-in for the Unity engine: Time (fixed 1/30 s frames, scaled by timeScale).
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time;
		internal static double s_realTime;
		private static float s_timeScale = 1f;
		private static float s_deltaTime;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float realtimeSinceStartup { get { return (float)s_realTime; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance()
		{
			s_deltaTime = Engine.FrameTime * s_timeScale;
			s_time += s_deltaTime;
			// Unlike Unity, where realtimeSinceStartup follows the wall clock, this clock moves
			// only by Engine.FrameTime on each Advance call.
			s_realTime += Engine.FrameTime;
		}

		internal static void Reset()
		{
			s_time = 0;
			s_realTime = 0;
			s_timeScale = 1f;
			s_deltaTime = 0f;
		}
	}
}
