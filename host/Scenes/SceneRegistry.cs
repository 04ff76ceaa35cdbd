// The scene builders by scene name: each creates a scene's objects with the game's classes and sets their serialized fields, as the editor's scene file would.
using System;
using System.Collections.Generic;

namespace GameHostNS
{
	public static class SceneRegistry
	{
		private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();

		public static void Register(string sceneName, Action builder)
		{
			s_Builders[sceneName] = builder;
		}

		public static bool Has(string sceneName)
		{
			return s_Builders.ContainsKey(sceneName);
		}

		/// Builds the named scene; false when no builder has that name.
		public static bool Build(string sceneName)
		{
			Action builder;
			if (!s_Builders.TryGetValue(sceneName, out builder))
			{
				return false;
			}
			builder();
			return true;
		}
	}
}
