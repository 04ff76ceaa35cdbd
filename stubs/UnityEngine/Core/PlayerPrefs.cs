// Stand-in for the Unity engine's PlayerPrefs: ints, floats and strings kept in one JSON file under Application.persistentDataPath, written by Save and at the end of every frame that changed them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string FileName = "PlayerPrefs.json";

		private static Dictionary<string, object> s_Values;
		private static string s_LoadedFrom;
		private static bool s_Dirty;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values == null || s_LoadedFrom != path)
				{
					s_Values = Read(path);
					s_LoadedFrom = path;
				}
				return s_Values;
			}
		}

		private static Dictionary<string, object> Read(string path)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			if (!File.Exists(path))
			{
				return values;
			}
			JsonObject root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
			if (root == null)
			{
				return values;
			}
			foreach (KeyValuePair<string, JsonNode> pair in root)
			{
				JsonObject entry = pair.Value as JsonObject;
				if (entry == null)
				{
					continue;
				}
				string kind = (string)entry["type"];
				JsonNode v = entry["value"];
				if (kind == "int")
				{
					values[pair.Key] = (int)v;
				}
				else if (kind == "float")
				{
					values[pair.Key] = (float)v;
				}
				else
				{
					values[pair.Key] = (string)v;
				}
			}
			return values;
		}

		/// Forgets the values read, so that the next call reads the file again (for a fresh start in the same process).
		internal static void Forget()
		{
			s_Values = null;
			s_Dirty = false;
		}

		/// <summary>
		/// Unity writes the preferences only on Save and when the application quits, not after each
		/// frame that changed them, as this does.
		/// </summary>
		internal static void SaveIfChanged()
		{
			if (s_Dirty)
			{
				Save();
			}
		}

		public static void Save()
		{
			s_Dirty = false;
			JsonObject root = new JsonObject();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				JsonObject entry = new JsonObject();
				if (pair.Value is int)
				{
					entry["type"] = "int";
					entry["value"] = (int)pair.Value;
				}
				else if (pair.Value is float)
				{
					entry["type"] = "float";
					entry["value"] = (float)pair.Value;
				}
				else
				{
					entry["type"] = "string";
					entry["value"] = (string)pair.Value;
				}
				root[pair.Key] = entry;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, root.ToJsonString());
		}

		private static void Set(string key, object value)
		{
			Values[key] = value;
			s_Dirty = true;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static string GetString(string key) { return GetString(key, ""); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				s_Dirty = true;
			}
		}

		public static void DeleteAll()
		{
			Values.Clear();
			s_Dirty = true;
		}
	}
}
