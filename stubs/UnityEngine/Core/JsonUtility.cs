// Stand-in for the Unity engine's JsonUtility: Unity's serialization rules (public and [SerializeField] fields of [Serializable] types, lists, arrays, enums as ints; no properties, no dictionaries), written and read through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private static readonly JsonSerializerOptions s_Pretty = new JsonSerializerOptions { WriteIndented = true, IndentSize = 4 };
		private static readonly JsonSerializerOptions s_Compact = new JsonSerializerOptions { WriteIndented = false };

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			Type type = obj.GetType();
			if (type.IsPrimitive || obj is string || type.IsArray || obj is IList)
			{
				throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
			}
			return WriteObject(obj, type).ToJsonString(prettyPrint ? s_Pretty : s_Compact);
		}

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
			{
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			}
			object obj = NewInstance(type);
			ReadObject(Parse(json), obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
			{
				return;
			}
			ReadObject(Parse(json), objectToOverwrite);
		}

		private static JsonObject Parse(string json)
		{
			JsonObject root = JsonNode.Parse(json) as JsonObject;
			if (root == null)
			{
				throw new ArgumentException("JSON parse error: The document root must be an object.");
			}
			return root;
		}

		#region Fields

		/// The fields Unity serializes, in declaration order, base class fields first.
		private static List<FieldInfo> SerializedFields(Type type)
		{
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				chain.Insert(0, t);
			}
			List<FieldInfo> fields = new List<FieldInfo>();
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
					{
						continue;
					}
					if (ObjectCloner.IsSerializable(f.FieldType))
					{
						fields.Add(f);
					}
				}
			}
			return fields;
		}

		#endregion

		#region Write

		private static JsonObject WriteObject(object obj, Type type)
		{
			JsonObject o = new JsonObject();
			if (type == typeof(Rect))
			{
				Rect r = (Rect)obj;
				o["x"] = r.x;
				o["y"] = r.y;
				o["width"] = r.width;
				o["height"] = r.height;
				return o;
			}
			foreach (FieldInfo f in SerializedFields(type))
			{
				o[f.Name] = WriteValue(obj == null ? null : f.GetValue(obj), f.FieldType);
			}
			return o;
		}

		private static JsonNode WriteValue(object value, Type type)
		{
			if (type == typeof(string))
			{
				return JsonValue.Create((string)value ?? "");
			}
			if (type.IsEnum)
			{
				return JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (type == typeof(bool))
			{
				return JsonValue.Create((bool)value);
			}
			if (type == typeof(float))
			{
				return JsonValue.Create((float)value);
			}
			if (type == typeof(double))
			{
				return JsonValue.Create((double)value);
			}
			if (type == typeof(char))
			{
				return JsonValue.Create((int)(char)value);
			}
			if (type.IsPrimitive)
			{
				return type == typeof(ulong) ? JsonValue.Create((ulong)value) : JsonValue.Create(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object o = value as Object;
				return new JsonObject { ["instanceID"] = o != null ? o.GetInstanceID() : 0 };
			}
			Type element = ElementType(type);
			if (element != null)
			{
				JsonArray a = new JsonArray();
				if (value != null)
				{
					foreach (object item in (IEnumerable)value)
					{
						a.Add(WriteValue(item, element));
					}
				}
				return a;
			}
			if (value == null)
			{
				value = NewInstance(type);
			}
			return WriteObject(value, type);
		}

		private static Type ElementType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetElementType();
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return type.GetGenericArguments()[0];
			}
			return null;
		}

		#endregion

		#region Read

		private static void ReadObject(JsonObject json, object obj)
		{
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				JsonNode node;
				if (json.TryGetPropertyValue(f.Name, out node))
				{
					f.SetValue(obj, ReadValue(node, f.FieldType, f.GetValue(obj)));
				}
			}
		}

		private static object ReadValue(JsonNode node, Type type, object current)
		{
			if (type == typeof(string))
			{
				return node is JsonValue ? node.ToString() : "";
			}
			if (type.IsEnum || type.IsPrimitive)
			{
				JsonValue v = node as JsonValue;
				if (v == null)
				{
					return current;
				}
				if (type == typeof(bool))
				{
					bool b;
					return v.TryGetValue(out b) ? b : Number(v) != 0.0;
				}
				double d = Number(v);
				if (type.IsEnum)
				{
					return Enum.ToObject(type, (long)d);
				}
				if (type == typeof(char))
				{
					return (char)(int)d;
				}
				return Convert.ChangeType(type == typeof(float) || type == typeof(double) ? d : Math.Truncate(d), type, CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return current;
			}
			Type element = ElementType(type);
			if (element != null)
			{
				JsonArray a = node as JsonArray;
				List<object> items = new List<object>();
				if (a != null)
				{
					foreach (JsonNode item in a)
					{
						items.Add(ReadValue(item, element, DefaultOf(element)));
					}
				}
				if (type.IsArray)
				{
					Array array = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++)
					{
						array.SetValue(items[i], i);
					}
					return array;
				}
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in items)
				{
					list.Add(item);
				}
				return list;
			}
			JsonObject o = node as JsonObject;
			if (type == typeof(Rect))
			{
				return o == null ? current : new Rect(Float(o, "x"), Float(o, "y"), Float(o, "width"), Float(o, "height"));
			}
			object result = NewInstance(type);
			if (o != null)
			{
				ReadObject(o, result);
			}
			return result;
		}

		/// A new instance through its parameterless constructor, or, as Unity's serializer does for a class without one, without any constructor.
		private static object NewInstance(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(type, true);
			}
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		private static object DefaultOf(Type type)
		{
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		private static double Number(JsonValue v)
		{
			double d;
			if (v.TryGetValue(out d))
			{
				return d;
			}
			string s;
			if (v.TryGetValue(out s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
			{
				return d;
			}
			return 0.0;
		}

		private static float Float(JsonObject o, string name)
		{
			JsonValue v = o[name] as JsonValue;
			return v == null ? 0f : (float)Number(v);
		}

		#endregion
	}
}
