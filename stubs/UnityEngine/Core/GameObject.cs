// Stand-in for the Unity engine's GameObject: components, active state, tags and layers, lookup by name and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal bool m_IsPrefab;
		[NonSerialized] internal bool m_DontDestroyOnLoad;
		[NonSerialized] private Transform m_Transform;
		[NonSerialized] private string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false, null) { }

		public GameObject(string name, params Type[] components) : this(name, false, components) { }

		internal GameObject(string name, bool prefab, Type[] components, bool rect = false)
		{
			this.name = name;
			m_IsPrefab = prefab;
			m_Transform = rect ? new RectTransform() : new Transform();
			Attach(m_Transform);
			EngineLoop.Register(this);
			if (components != null)
			{
				foreach (Type t in components)
				{
					AddComponent(t);
				}
			}
		}

		/// Stand-in only: a GameObject that lies in no scene and never comes alive (a prefab), for the host's prefab builders.
		/// Make its children with CreatePrefab too (then SetParent under the root), so that none of them comes alive either.
		public static GameObject CreatePrefab(string name, params Type[] components)
		{
			return new GameObject(name, true, components);
		}

		private void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any int is kept as the layer here, unlike Unity, which accepts only 0 to 31 and logs an
		/// error for other values.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			// Any non-empty string is kept as the tag here, with null or empty giving "Untagged",
			// unlike Unity, which rejects a tag not defined in the project with an error.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		internal bool IsPrefabHierarchy
		{
			get
			{
				Transform t = m_Transform;
				while (t != null)
				{
					if (t.gameObject.m_IsPrefab)
					{
						return true;
					}
					t = t.parent;
				}
				return false;
			}
		}

		#region Active state

		public bool activeSelf { get { return m_ActiveSelf; } }

		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf || m_IsPrefab)
				{
					return false;
				}
				Transform p = m_Transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
			{
				return;
			}
			m_ActiveSelf = value;
			EngineLoop.RefreshHierarchy(this);
		}

		#endregion

		#region Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (r != null && GetComponent(r) == null)
					{
						AddComponent(r);
					}
				}
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
				{
					ReplaceTransform(new RectTransform());
				}
				return m_Transform;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		/// Adds a component of exactly this type, without RequireComponent, for Instantiate.
		internal Component AddComponentRaw(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		internal void ReplaceTransform(Transform replacement)
		{
			Transform old = m_Transform;
			replacement.CopyHierarchyFrom(old);
			m_Components[m_Components.IndexOf(old)] = replacement;
			replacement.m_GameObject = this;
			m_Transform = replacement;
			old.m_Destroyed = true;
		}

		internal void RemoveComponent(Component c)
		{
			m_Components.Remove(c);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			CollectOwn(typeof(T), result);
			return result.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			CollectOwn(typeof(T), results);
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			CollectOwn(type, result);
			return result.ToArray();
		}

		private void CollectOwn<T>(Type type, List<T> result)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
				{
					result.Add((T)(object)c);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (includeInactive || SearchActive)
			{
				Component c = GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			foreach (Transform child in m_Transform.ChildList)
			{
				Component c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		/// Active for the component searches: active in the hierarchy, or, inside a prefab, active itself and all its parents.
		private bool SearchActive
		{
			get
			{
				if (!IsPrefabHierarchy)
				{
					return activeInHierarchy;
				}
				for (Transform t = m_Transform; t != null; t = t.parent)
				{
					if (!t.gameObject.m_ActiveSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			CollectInChildren(typeof(T), includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			CollectInChildren(typeof(T), includeInactive, results);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(type, includeInactive, result);
			return result.ToArray();
		}

		private void CollectInChildren<T>(Type type, bool includeInactive, List<T> result)
		{
			if (includeInactive || SearchActive)
			{
				CollectOwn(type, result);
			}
			foreach (Transform child in m_Transform.ChildList)
			{
				child.gameObject.CollectInChildren(type, includeInactive, result);
			}
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			Transform t = m_Transform;
			while (t != null)
			{
				if (t.gameObject.SearchActive)
				{
					Component c = t.gameObject.GetComponent(type);
					if (c != null)
					{
						return c;
					}
				}
				t = t.parent;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			Transform t = m_Transform;
			while (t != null)
			{
				if (includeInactive || t.gameObject.SearchActive)
				{
					t.gameObject.CollectOwn(typeof(T), result);
				}
				t = t.parent;
			}
			return result.ToArray();
		}

		#endregion

		#region Messages

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		/// Calls the method on every MonoBehaviour of this object and its children that are active.
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		private bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy)
			{
				return false;
			}
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (c is MonoBehaviour && !c.m_Destroyed)
				{
					received |= EngineLoop.SendMessageTo(c, methodName, parameter);
				}
			}
			foreach (Transform child in m_Transform.ChildList.ToArray())
			{
				received |= child.gameObject.Broadcast(methodName, parameter);
			}
			return received;
		}

		#endregion

		#region Find

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			string trimmed = name.TrimStart('/');
			int slash = trimmed.IndexOf('/');
			string first = slash < 0 ? trimmed : trimmed.Substring(0, slash);
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (slash < 0)
				{
					if (go.name == trimmed && (!name.StartsWith("/") || go.transform.parent == null))
					{
						return go;
					}
				}
				else if (go.name == first && (go.transform.parent == null || !name.StartsWith("/")))
				{
					Transform found = go.transform.Find(trimmed.Substring(slash + 1));
					if (found != null && found.gameObject.activeInHierarchy)
					{
						return found.gameObject;
					}
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		/// <summary>
		/// A tag that is not defined matches nothing here and gives null, unlike Unity, which
		/// throws for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go.activeInHierarchy && go.CompareTag(tag))
				{
					return go;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go.activeInHierarchy && go.CompareTag(tag))
				{
					result.Add(go);
				}
			}
			return result.ToArray();
		}

		#endregion
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
