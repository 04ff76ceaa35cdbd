// Stand-in for the Unity engine's Time: simulated time, advanced by the stand-in's frame loop (EngineLoop) at 60 frames a second.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal const double FrameLength = 1.0 / 60.0;

		private static float s_TimeScale = 1f;

		// Kept in double so that hours of frames add up without drift.
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static double s_FixedTime;

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get { return (float)s_UnscaledTime; } }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedTime { get { return (float)s_FixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeSinceLevelLoad { get { return (float)(s_Time - LevelLoadTime); } }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; internal set; }

		internal static double LevelLoadTime;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f)
				{
					Debug.LogWarning("Time.timeScale is out of range. Needs to be between 0 and 100.");
					return;
				}
				s_TimeScale = value;
			}
		}

		internal static void Reset()
		{
			s_Time = s_UnscaledTime = s_FixedTime = LevelLoadTime = 0.0;
			deltaTime = unscaledDeltaTime = 0f;
			frameCount = 0;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
