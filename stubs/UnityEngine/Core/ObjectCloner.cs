// Stand-in for the Unity engine's Instantiate (stand-in only helper): a deep copy of a GameObject hierarchy with Unity's serialized fields, remapping references inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		private static readonly Assembly s_StubsAssembly = typeof(Object).Assembly;

		public static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			if (source == null)
			{
				Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = asset;
				// Every field not marked [NonSerialized] is copied here, private ones included,
				// whereas Unity's Instantiate of a non-GameObject asset copies only the fields its
				// serializer keeps.
				CopyFields(original, asset, map, true);
				asset.name = original.name + "(Clone)";
				return asset;
			}

			GameObject copy = CopyTree(source, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map, false);
				}
			}
			copy.name = source.name + "(Clone)";
			Transform t = copy.transform;
			if (parent == null || worldPositionStays)
			{
				t.m_LocalPosition = source.transform.position;
				t.m_LocalScale = source.transform.lossyScale;
			}
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
				if (worldPositionStays)
				{
					t.position = t.m_LocalPosition;
					Vector3 ps = parent.lossyScale;
					t.m_LocalScale = new Vector3(Div(t.m_LocalScale.x, ps.x), Div(t.m_LocalScale.y, ps.y), Div(t.m_LocalScale.z, ps.z));
				}
			}
			copy.m_IsPrefab = false;
			EngineLoop.RefreshHierarchy(copy);
			return (Object)map[original];
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		/// Creates the objects and components of the hierarchy, inert (under a root marked as a prefab) until the fields are copied.
		private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name, parent == null, null, source.transform is RectTransform);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			if (parent != null)
			{
				go.transform.m_Parent = parent;
				parent.m_Children.Add(go.transform);
			}
			foreach (Component c in source.m_Components.ToArray())
			{
				if (c.m_Destroyed)
				{
					continue;
				}
				map[c] = c is Transform ? go.transform : go.AddComponentRaw(c.GetType());
			}
			foreach (Transform child in source.transform.ChildList.ToArray())
			{
				CopyTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		/// Copies the fields that Unity would serialize (or, for stand-in types, every field that is not [NonSerialized]).
		private static void CopyFields(object from, object to, Dictionary<object, object> map, bool allFields)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool stub = allFields || t.Assembly == s_StubsAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized)
					{
						continue;
					}
					if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType)))
					{
						continue;
					}
					f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, stub));
				}
			}
		}

		/// Whether Unity serializes a field of this type.
		internal static bool IsSerializable(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableElement(type.GetGenericArguments()[0]);
			}
			return IsSerializableElement(type);
		}

		private static bool IsSerializableElement(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
			{
				return true;
			}
			if (type.IsArray || type.IsGenericType || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type))
			{
				return false;
			}
			if (type.Assembly == s_StubsAssembly)
			{
				// The engine's own field types (curves, events, styles, vectors...) are all serializable in Unity.
				return true;
			}
			return (type.Attributes & TypeAttributes.Serializable) != 0 && type.Assembly != typeof(object).Assembly;
		}

		/// A listener bound to an object inside the copied hierarchy is bound to its copy, as a persistent listener would be.
		private static Delegate RemapDelegate(Delegate value, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (Delegate d in value.GetInvocationList())
			{
				object target;
				Delegate mapped = d;
				if (d.Target != null && map.TryGetValue(d.Target, out target))
				{
					mapped = Delegate.CreateDelegate(d.GetType(), target, d.Method, false) ?? d;
				}
				result = Delegate.Combine(result, mapped);
			}
			return result;
		}

		private static object CopyValue(object value, Type declared, Dictionary<object, object> map, bool stub)
		{
			if (value == null)
			{
				if (!stub && declared.IsArray)
				{
					return Array.CreateInstance(declared.GetElementType(), 0);
				}
				if (!stub && declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
				{
					return Activator.CreateInstance(declared);
				}
				// A null field of a serializable class stays null here, whereas Unity's serializer
				// gives such a field a new instance.
				return null;
			}
			Type type = value.GetType();
			if (value is Object)
			{
				object mapped;
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			if (value is Delegate)
			{
				// Delegates held in fields of engine types are copied and retargeted here, whereas
				// Unity's Instantiate copies only serialized data, so listeners added at run time
				// are not carried over.
				return RemapDelegate((Delegate)value, map);
			}
			if (type.IsPrimitive || type.IsEnum || value is string || value is Type || value is MemberInfo)
			{
				return value;
			}
			object done;
			// Shared references stay shared in the copy here, whereas Unity's serializer writes
			// plain class values inline, so two fields sharing one object get separate copies.
			if (map.TryGetValue(value, out done))
			{
				return done;
			}
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				map[value] = copy;
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CopyValue(source.GetValue(i), type.GetElementType(), map, stub), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				Type element = type.GetGenericArguments()[0];
				foreach (object item in source)
				{
					copy.Add(CopyValue(item, element, map, stub));
				}
				return copy;
			}
			if (type.IsValueType)
			{
				if (type.Assembly == s_StubsAssembly || type.Assembly == typeof(object).Assembly)
				{
					return value;
				}
				object boxed = Activator.CreateInstance(type);
				CopyFields(value, boxed, map, stub);
				return boxed;
			}
			if (type.Assembly == s_StubsAssembly || (type.Attributes & TypeAttributes.Serializable) != 0 && type.Assembly != typeof(object).Assembly)
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, map, stub || type.Assembly == s_StubsAssembly);
				return copy;
			}
			return value;
		}
	}
}
