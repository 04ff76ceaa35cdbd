// Stand-in for the Unity engine's Transform: the hierarchy, sibling order, local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Vector3 m_LocalEulerAngles = Vector3.zero;
		internal Vector3 m_LocalScale = Vector3.one;

		protected internal Transform() { }

		internal List<Transform> ChildList { get { return m_Children; } }

		internal void CopyHierarchyFrom(Transform other)
		{
			m_Parent = other.m_Parent;
			m_Children = other.m_Children;
			m_LocalPosition = other.m_LocalPosition;
			m_LocalEulerAngles = other.m_LocalEulerAngles;
			m_LocalScale = other.m_LocalScale;
			if (m_Parent != null)
			{
				m_Parent.m_Children[m_Parent.m_Children.IndexOf(other)] = this;
			}
			foreach (Transform child in m_Children)
			{
				child.m_Parent = this;
			}
		}

		#region Hierarchy

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent)
			{
				return;
			}
			for (Transform p = parent; p != null; p = p.m_Parent)
			{
				if (p == this)
				{
					Debug.LogError("Cannot make a Transform a child of itself");
					return;
				}
			}
			Vector3 worldPos = position;
			Vector3 worldScale = lossyScale;
			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(this);
			}
			// Only position and scale are carried over here. The local Euler angles are left as
			// they were, so under a rotated parent the world rotation changes, whereas Unity also
			// keeps the world rotation when worldPositionStays is true.
			if (worldPositionStays)
			{
				position = worldPos;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			EngineLoop.HierarchyChanged(gameObject);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return m_Children[index];
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform child in t.m_Children)
				{
					if (child.name == part)
					{
						found = child;
						break;
					}
				}
				if (found == null)
				{
					return null;
				}
				t = found;
			}
			return t;
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		public void DetachChildren()
		{
			foreach (Transform child in m_Children.ToArray())
			{
				child.SetParent(null, true);
			}
		}

		public int GetSiblingIndex()
		{
			return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : EngineLoop.RootIndex(gameObject);
		}

		public void SetSiblingIndex(int index)
		{
			// In this stub a root transform keeps its place. Unity's SetSiblingIndex also reorders
			// the root objects of a scene.
			if (m_Parent == null)
			{
				return;
			}
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(m_Children).GetEnumerator();
		}

		#endregion

		#region Position, rotation, scale

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalEulerAngles; }
			set { m_LocalEulerAngles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
		}

		public Vector3 position
		{
			get { return m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
			set { m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; }
		}

		private static float Wrap(float angle)
		{
			angle %= 360f;
			return angle < 0f ? angle + 360f : angle;
		}

		#endregion

		#region Space conversion

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = Rotate(m_LocalEulerAngles, Vector3.Scale(m_LocalScale, position), false) + m_LocalPosition;
			return m_Parent != null ? m_Parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_Parent != null ? m_Parent.InverseTransformPoint(position) : position;
			p = Rotate(m_LocalEulerAngles, p - m_LocalPosition, true);
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}

		/// Rotates v by Euler angles in Unity's order (z, then x, then y), or by the inverse of that rotation.
		private static Vector3 Rotate(Vector3 euler, Vector3 v, bool inverse)
		{
			if (euler.x == 0f && euler.y == 0f && euler.z == 0f)
			{
				return v;
			}
			const double toRad = Math.PI / 180.0;
			double sign = inverse ? -1.0 : 1.0;
			double x = v.x, y = v.y, z = v.z;
			if (!inverse)
			{
				RotZ(ref x, ref y, euler.z * toRad);
				RotX(ref y, ref z, euler.x * toRad);
				RotY(ref x, ref z, euler.y * toRad);
			}
			else
			{
				RotY(ref x, ref z, -euler.y * toRad);
				RotX(ref y, ref z, -euler.x * toRad);
				RotZ(ref x, ref y, -euler.z * toRad);
			}
			return new Vector3((float)x, (float)y, (float)z);
		}

		private static void RotZ(ref double x, ref double y, double a)
		{
			double c = Math.Cos(a), s = Math.Sin(a);
			double nx = c * x - s * y;
			y = s * x + c * y;
			x = nx;
		}

		private static void RotX(ref double y, ref double z, double a)
		{
			double c = Math.Cos(a), s = Math.Sin(a);
			double ny = c * y - s * z;
			z = s * y + c * z;
			y = ny;
		}

		private static void RotY(ref double x, ref double z, double a)
		{
			double c = Math.Cos(a), s = Math.Sin(a);
			double nx = c * x + s * z;
			z = -s * x + c * z;
			x = nx;
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		#endregion
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
