// Stand-in for the Unity engine's RectTransform: anchors, pivot, size and anchored position, laid out against the parent's rect.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

		public RectTransform() { }

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { Vector2 a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { Vector2 a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		/// The rect of the parent RectTransform in its local space, or an empty rect at the origin.
		private Rect ParentRect
		{
			get
			{
				RectTransform p = m_Parent as RectTransform;
				return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
			}
		}

		/// Where the anchors put the pivot when anchoredPosition is zero, in the parent's local space.
		private Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
				float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
				return new Vector2(pr.x + ax * pr.width, pr.y + ay * pr.height);
			}
		}

		public Vector2 anchoredPosition
		{
			get
			{
				Vector2 r = AnchorReference;
				return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y);
			}
			set
			{
				Vector2 r = AnchorReference;
				m_LocalPosition = new Vector3(value.x + r.x, value.y + r.y, m_LocalPosition.z);
			}
		}

		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * pr.width;
				float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * pr.height;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
	}
}
