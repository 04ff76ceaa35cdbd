// Stand-in for the Unity engine's QualitySettings: the current quality level among the project's three (0 low .. 2 high, the default).
using System;

namespace UnityEngine
{
	public static class QualitySettings
	{
		private const int LevelCount = 3;

		private static int s_Level = LevelCount - 1;

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Math.Max(0, Math.Min(index, LevelCount - 1));
		}
	}
}
