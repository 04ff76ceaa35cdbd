// Stand-in for the Unity engine's Resources: text assets read from <Application.dataPath>/Resources, prefabs from the host's registry (EngineLoop.PrefabProvider), other assets as blank placeholders named after their path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

		private static string Folder
		{
			get { return Path.Combine(Application.dataPath, "Resources"); }
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = EngineLoop.LoadPrefab(path);
				if (prefab != null)
				{
					return type == typeof(Object) || type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
				}
				if (type != typeof(Object))
				{
					return null;
				}
			}
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string file = FindFile(path);
				if (file != null)
				{
					return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
				}
				return null;
			}
			if (type.IsAbstract)
			{
				return null;
			}
			// Unity's Load gives null for an asset that is not found; here any other concrete type
			// gets a blank object, made once per type and path and kept until it is destroyed.
			string key = type.FullName + ":" + path;
			Object placeholder;
			if (!s_Placeholders.TryGetValue(key, out placeholder) || placeholder == null)
			{
				placeholder = (Object)Activator.CreateInstance(type, true);
				placeholder.name = Path.GetFileName(path);
				s_Placeholders[key] = placeholder;
			}
			return placeholder;
		}

		/// The file for a Resources path: the path with any extension (Unity's paths name no extension).
		private static string FindFile(string path)
		{
			string full = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			string name = Path.GetFileName(full);
			foreach (string file in Directory.GetFiles(dir))
			{
				if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta"))
				{
					return file;
				}
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> result = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T)))
			{
				result.Add((T)o);
			}
			return result.ToArray();
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		/// The text assets of a folder, its subfolders included, in name order.
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> result = new List<Object>();
			// Only text assets are listed here; Unity's LoadAll also returns prefabs and other
			// asset types.
			if (systemTypeInstance != typeof(Object) && systemTypeInstance != typeof(TextAsset))
			{
				return result.ToArray();
			}
			string dir = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
			if (!Directory.Exists(dir))
			{
				return result.ToArray();
			}
			string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (!file.EndsWith(".meta"))
				{
					result.Add(new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)));
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Unity unloads unused assets in the background; this unloads nothing and returns an
		/// operation that is already done.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { m_IsDone = true };
		}
	}
}
