// Stand-in for the Unity engine's Physics2D: point and ray queries against the 2D colliders, the trigger pass of every fixed step (OnTriggerEnter2D/Stay2D/Exit2D) and the mouse events (OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton) for the collider under the mouse.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		private const int IgnoreRaycastLayer = 2;

		private static readonly Dictionary<long, Collider2D[]> s_Contacts = new Dictionary<long, Collider2D[]>();
		private static Collider2D s_MouseOver;
		private static Collider2D s_MouseDown;

		private static List<Collider2D> LiveColliders()
		{
			List<Collider2D> result = new List<Collider2D>();
			foreach (Object o in EngineLoop.FindLiveObjects(typeof(Collider2D)))
			{
				Collider2D c = (Collider2D)o;
				if (c.enabled)
				{
					result.Add(c);
				}
			}
			return result;
		}

		#region Queries

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			return Raycast(origin, direction, float.PositiveInfinity);
		}

		/// The first collider along the ray; a zero direction finds a collider that holds the origin.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			RaycastHit2D best = new RaycastHit2D();
			float bestDistance = float.PositiveInfinity;
			Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
			foreach (Collider2D c in LiveColliders())
			{
				if (c.gameObject.layer == IgnoreRaycastLayer)
				{
					continue;
				}
				float d = HitDistance(c, origin, dir, distance);
				if (d < bestDistance)
				{
					bestDistance = d;
					best = new RaycastHit2D { collider = c, point = origin + dir * d, distance = d };
				}
			}
			return best;
		}

		/// The distance along the ray to the collider (0 when the origin lies inside), or infinity.
		private static float HitDistance(Collider2D c, Vector2 origin, Vector2 dir, float maxDistance)
		{
			if (c.Contains(origin))
			{
				return 0f;
			}
			if (dir == Vector2.zero)
			{
				return float.PositiveInfinity;
			}
			float best = float.PositiveInfinity;
			CircleCollider2D circle = c as CircleCollider2D;
			if (circle != null)
			{
				Vector2 m = origin - circle.WorldCenter;
				float b = Vector2.Dot(m, dir);
				float disc = b * b - (m.sqrMagnitude - circle.WorldRadius * circle.WorldRadius);
				if (disc >= 0f)
				{
					float t = -b - (float)Math.Sqrt(disc);
					if (t >= 0f)
					{
						best = t;
					}
				}
			}
			else
			{
				Vector2[] poly = c.WorldCorners();
				for (int i = 0; i < poly.Length; i++)
				{
					float t = SegmentHit(origin, dir, poly[i], poly[(i + 1) % poly.Length]);
					best = Math.Min(best, t);
				}
			}
			return best <= maxDistance ? best : float.PositiveInfinity;
		}

		private static float SegmentHit(Vector2 origin, Vector2 dir, Vector2 a, Vector2 b)
		{
			Vector2 e = b - a;
			float denom = dir.x * e.y - dir.y * e.x;
			if (Math.Abs(denom) < 1e-9f)
			{
				return float.PositiveInfinity;
			}
			Vector2 w = a - origin;
			float t = (w.x * e.y - w.y * e.x) / denom;
			float u = (w.x * dir.y - w.y * dir.x) / denom;
			return t >= 0f && u >= 0f && u <= 1f ? t : float.PositiveInfinity;
		}

		#endregion

		#region Triggers

		private static long PairKey(Collider2D a, Collider2D b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		/// One fixed step: finds the trigger overlaps (one side a trigger, one side with a Rigidbody2D) and reports their start, stay and end to both objects.
		internal static void Simulate()
		{
			List<Collider2D> colliders = LiveColliders();
			int n = colliders.Count;
			Rigidbody2D[] bodies = new Rigidbody2D[n];
			Rect[] boxes = new Rect[n];
			for (int i = 0; i < n; i++)
			{
				bodies[i] = colliders[i].attachedRigidbody;
				Vector2[] pts = colliders[i].WorldCorners();
				Vector2 min = pts[0], max = pts[0];
				foreach (Vector2 p in pts)
				{
					min = Vector2.Min(min, p);
					max = Vector2.Max(max, p);
				}
				boxes[i] = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
			}
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject)
					{
						continue;
					}
					Rigidbody2D ra = bodies[i], rb = bodies[j];
					if (ra == null && rb == null || ra != null && ra == rb)
					{
						continue;
					}
					if (boxes[i].xMax < boxes[j].xMin || boxes[j].xMax < boxes[i].xMin || boxes[i].yMax < boxes[j].yMin || boxes[j].yMax < boxes[i].yMin)
					{
						continue;
					}
					if (!Collider2D.Overlap(a, b))
					{
						continue;
					}
					long key = PairKey(a, b);
					now.Add(key);
					bool stay = s_Contacts.ContainsKey(key);
					s_Contacts[key] = new[] { a, b };
					Report(a, b, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
				}
			}
			foreach (KeyValuePair<long, Collider2D[]> pair in new List<KeyValuePair<long, Collider2D[]>>(s_Contacts))
			{
				if (!now.Contains(pair.Key))
				{
					s_Contacts.Remove(pair.Key);
					Report(pair.Value[0], pair.Value[1], "OnTriggerExit2D");
				}
			}
		}

		private static void Report(Collider2D a, Collider2D b, string message)
		{
			SendTrigger(a, b, message);
			SendTrigger(b, a, message);
		}

		/// Trigger messages go to every MonoBehaviour of the collider's object (enabled or not, as Unity does) and of its rigidbody's object.
		private static void SendTrigger(Collider2D self, Collider2D other, string message)
		{
			if (!self || !other)
			{
				return;
			}
			GameObject go = self.gameObject;
			SendToObject(go, message, other, false);
			Rigidbody2D rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != go)
			{
				SendToObject(rb.gameObject, message, other, false);
			}
		}

		private static void SendToObject(GameObject go, string message, object argument, bool enabledOnly)
		{
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			{
				if (mb && (!enabledOnly || mb.isActiveAndEnabled))
				{
					EngineLoop.SendMessageTo(mb, message, argument);
				}
			}
		}

		#endregion

		#region Mouse events

		/// Once a frame before Update: the collider under the mouse (the nearest to the camera) gets the OnMouse messages.
		internal static void MouseEvents()
		{
			// Only Camera.main is used here to find the collider under the mouse, whereas Unity
			// checks every camera when it sends the OnMouse messages.
			Camera cam = Camera.main;
			Collider2D over = null;
			if (cam != null)
			{
				Vector3 world = cam.ScreenToWorldPoint(Input.mousePosition);
				float bestZ = float.PositiveInfinity;
				foreach (Collider2D c in LiveColliders())
				{
					if (c.gameObject.layer != IgnoreRaycastLayer && c.Contains(new Vector2(world.x, world.y)) && c.transform.position.z < bestZ)
					{
						bestZ = c.transform.position.z;
						over = c;
					}
				}
			}
			if (s_MouseOver != over)
			{
				if (s_MouseOver)
				{
					SendToObject(s_MouseOver.gameObject, "OnMouseExit", null, true);
				}
				s_MouseOver = over;
				if (over)
				{
					SendToObject(over.gameObject, "OnMouseEnter", null, true);
				}
			}
			if (over)
			{
				SendToObject(over.gameObject, "OnMouseOver", null, true);
			}
			if (Input.GetMouseButtonDown(0) && over)
			{
				s_MouseDown = over;
				SendToObject(over.gameObject, "OnMouseDown", null, true);
			}
			if (s_MouseDown && Input.GetMouseButton(0))
			{
				SendToObject(s_MouseDown.gameObject, "OnMouseDrag", null, true);
			}
			if (Input.GetMouseButtonUp(0) && s_MouseDown)
			{
				Collider2D pressed = s_MouseDown;
				s_MouseDown = null;
				SendToObject(pressed.gameObject, "OnMouseUp", null, true);
				if (pressed == over)
				{
					SendToObject(pressed.gameObject, "OnMouseUpAsButton", null, true);
				}
			}
		}

		internal static void Reset()
		{
			s_Contacts.Clear();
			s_MouseOver = null;
			s_MouseDown = null;
		}

		#endregion
	}

	/// <summary>
	/// Unlike Unity's RaycastHit2D, this struct has no normal, fraction or centroid.
	/// </summary>
	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}
}
