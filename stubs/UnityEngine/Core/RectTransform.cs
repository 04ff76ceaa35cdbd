// Stand-in for the Unity engine's RectTransform: anchors, pivot, size and anchored position, laid out against the parent's rect.
// As in Unity, a change of a rect's anchors, pivot or size keeps the anchored positions of the rects below it, so they follow its edges.
using System;
using System.Collections.Generic;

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
			set { KeepingLayout(() => m_AnchorMin = value); }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { KeepingLayout(() => m_AnchorMax = value); }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { KeepingLayout(() => m_Pivot = value); }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { KeepingLayout(() => m_SizeDelta = value); }
		}

		/// Makes the change, then puts back the anchored positions of this rect and of every rect below it.
		private void KeepingLayout(Action _change)
		{
			List<KeyValuePair<RectTransform, Vector2>> kept = new List<KeyValuePair<RectTransform, Vector2>>();
			Collect(this, kept);
			_change();
			foreach (KeyValuePair<RectTransform, Vector2> pair in kept)
			{
				pair.Key.anchoredPosition = pair.Value;
			}
		}

		private static void Collect(Transform _t, List<KeyValuePair<RectTransform, Vector2>> _kept)
		{
			RectTransform rt = _t as RectTransform;
			if (rt != null)
			{
				_kept.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.anchoredPosition));
			}
			foreach (Transform child in _t.m_Children)
			{
				Collect(child, _kept);
			}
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
