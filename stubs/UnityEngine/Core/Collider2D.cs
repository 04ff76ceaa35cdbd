// Stand-in for the Unity engine's 2D colliders (Collider2D, CircleCollider2D, BoxCollider2D): shapes in world space (scale applied), for the trigger pass and point queries of Physics2D.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Besides circles and boxes, Unity has polygon, capsule and edge 2D colliders, which this stub
	/// lacks. A collider of no other shape here has only its offset point as corners and contains
	/// no point.
	/// </summary>
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody2D>(); }
		}

		public Bounds bounds
		{
			get
			{
				Vector2[] pts = WorldCorners();
				Vector2 min = pts[0], max = pts[0];
				foreach (Vector2 p in pts)
				{
					min = Vector2.Min(min, p);
					max = Vector2.Max(max, p);
				}
				Bounds b = new Bounds();
				b.SetMinMax(new Vector3(min.x, min.y, transform.position.z), new Vector3(max.x, max.y, transform.position.z));
				return b;
			}
		}

		/// The corners of the shape (a box) or of its bounding square (a circle), in world space.
		internal virtual Vector2[] WorldCorners()
		{
			Vector3 c = transform.TransformPoint(offset);
			return new[] { new Vector2(c.x, c.y) };
		}

		internal virtual bool Contains(Vector2 point)
		{
			return false;
		}

		internal static bool Overlap(Collider2D a, Collider2D b)
		{
			CircleCollider2D ca = a as CircleCollider2D;
			CircleCollider2D cb = b as CircleCollider2D;
			if (ca != null && cb != null)
			{
				return (ca.WorldCenter - cb.WorldCenter).magnitude <= ca.WorldRadius + cb.WorldRadius;
			}
			if (ca != null || cb != null)
			{
				CircleCollider2D circle = ca ?? cb;
				Collider2D other = ca != null ? b : a;
				return CirclePolygon(circle.WorldCenter, circle.WorldRadius, other.WorldCorners());
			}
			return PolygonsOverlap(a.WorldCorners(), b.WorldCorners());
		}

		private static bool CirclePolygon(Vector2 center, float radius, Vector2[] poly)
		{
			if (poly.Length >= 3 && PolygonContains(poly, center))
			{
				return true;
			}
			for (int i = 0; i < poly.Length; i++)
			{
				if (DistanceToSegment(center, poly[i], poly[(i + 1) % poly.Length]) <= radius)
				{
					return true;
				}
			}
			return false;
		}

		internal static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float len = ab.sqrMagnitude;
			float t = len == 0f ? 0f : Math.Max(0f, Math.Min(1f, Vector2.Dot(p - a, ab) / len));
			return (p - (a + ab * t)).magnitude;
		}

		internal static bool PolygonContains(Vector2[] poly, Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
			{
				if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x <= (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
				{
					inside = !inside;
				}
			}
			return inside;
		}

		/// Separating axis test for two convex polygons.
		private static bool PolygonsOverlap(Vector2[] a, Vector2[] b)
		{
			foreach (Vector2[] poly in new[] { a, b })
			{
				for (int i = 0; i < poly.Length; i++)
				{
					Vector2 edge = poly[(i + 1) % poly.Length] - poly[i];
					Vector2 axis = new Vector2(-edge.y, edge.x);
					float minA, maxA, minB, maxB;
					Project(a, axis, out minA, out maxA);
					Project(b, axis, out minB, out maxB);
					if (maxA < minB || maxB < minA)
					{
						return false;
					}
				}
			}
			return true;
		}

		private static void Project(Vector2[] poly, Vector2 axis, out float min, out float max)
		{
			min = max = Vector2.Dot(poly[0], axis);
			foreach (Vector2 p in poly)
			{
				float d = Vector2.Dot(p, axis);
				min = Math.Min(min, d);
				max = Math.Max(max, d);
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal Vector2 WorldCenter
		{
			get
			{
				Vector3 c = transform.TransformPoint(offset);
				return new Vector2(c.x, c.y);
			}
		}

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			}
		}

		internal override Vector2[] WorldCorners()
		{
			Vector2 c = WorldCenter;
			float r = WorldRadius;
			return new[] { new Vector2(c.x - r, c.y - r), new Vector2(c.x + r, c.y - r), new Vector2(c.x + r, c.y + r), new Vector2(c.x - r, c.y + r) };
		}

		internal override bool Contains(Vector2 point)
		{
			return (point - WorldCenter).magnitude <= WorldRadius;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Vector2[] WorldCorners()
		{
			Vector2 h = size * 0.5f;
			Vector2[] local = { offset + new Vector2(-h.x, -h.y), offset + new Vector2(h.x, -h.y), offset + new Vector2(h.x, h.y), offset + new Vector2(-h.x, h.y) };
			Vector2[] world = new Vector2[4];
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = transform.TransformPoint(local[i]);
				world[i] = new Vector2(p.x, p.y);
			}
			return world;
		}

		internal override bool Contains(Vector2 point)
		{
			return PolygonContains(WorldCorners(), point);
		}
	}
}
