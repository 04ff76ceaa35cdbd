// The prefab builders by Resources path ("Prefabs/Props/Player"...): each returns a GameObject made with GameObject.CreatePrefab, which lies in no scene and never comes alive.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameHostNS
{
	public static class PrefabRegistry
	{
		private static readonly Dictionary<string, Func<GameObject>> s_Builders = new Dictionary<string, Func<GameObject>>();

		public static void Register(string path, Func<GameObject> builder)
		{
			s_Builders[path] = builder;
		}

		/// Builds the prefab at the path, or null when none is registered.
		public static GameObject Build(string path)
		{
			Func<GameObject> builder;
			return s_Builders.TryGetValue(path, out builder) ? builder() : null;
		}
	}
}
