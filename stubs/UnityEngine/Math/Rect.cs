// Stand-in for the Unity engine's Rect: a 2D rectangle kept as x, y, width, height (written by JsonUtility under those names) with Unity's derived edges and tests.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// The Contains and Overlaps tests read the ordered edges, so a rect with negative width or
	/// height can still contain a point here. Unity's Contains without allowInverse never does for
	/// such a rect.
	/// </summary>
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Rect(Vector2 position, Vector2 size)
		{
			x = position.x;
			y = position.y;
			width = size.x;
			height = size.y;
		}

		public Rect(Rect source)
		{
			x = source.x;
			y = source.y;
			width = source.width;
			height = source.height;
		}

		public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
		{
			return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		}

		public void Set(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Vector2 position
		{
			get { return new Vector2(x, y); }
			set { x = value.x; y = value.y; }
		}

		public Vector2 center
		{
			get { return new Vector2(x + width / 2f, y + height / 2f); }
			set { x = value.x - width / 2f; y = value.y - height / 2f; }
		}

		public Vector2 min
		{
			get { return new Vector2(xMin, yMin); }
			set { xMin = value.x; yMin = value.y; }
		}

		public Vector2 max
		{
			get { return new Vector2(xMax, yMax); }
			set { xMax = value.x; yMax = value.y; }
		}

		public Vector2 size
		{
			get { return new Vector2(width, height); }
			set { width = value.x; height = value.y; }
		}

		/// Setting xMin or yMin moves that edge and keeps the opposite edge where it was.
		public float xMin
		{
			// For a negative width this returns the smaller of x and x + width, and xMax the
			// larger, whereas Unity returns x and x + width as they are: x = 10, width = -4 gives
			// 6 and 10 here, but 10 and 6 in Unity.
			get { return Math.Min(x, x + width); }
			set { float oldxmax = xMax; x = value; width = oldxmax - x; }
		}

		public float yMin
		{
			get { return Math.Min(y, y + height); }
			set { float oldymax = yMax; y = value; height = oldymax - y; }
		}

		public float xMax
		{
			get { return Math.Max(x, x + width); }
			set { width = value - x; }
		}

		public float yMax
		{
			get { return Math.Max(y, y + height); }
			set { height = value - y; }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point, bool allowInverse)
		{
			if (!allowInverse)
			{
				return Contains(point);
			}
			bool xAxis = (width < 0f && point.x <= x && point.x > x + width) || (width >= 0f && point.x >= x && point.x < x + width);
			bool yAxis = (height < 0f && point.y <= y && point.y > y + height) || (height >= 0f && point.y >= y && point.y < y + height);
			return xAxis && yAxis;
		}

		public bool Overlaps(Rect other)
		{
			return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
		}

		public bool Overlaps(Rect other, bool allowInverse)
		{
			Rect self = this;
			if (allowInverse)
			{
				self = OrderMinMax(self);
				other = OrderMinMax(other);
			}
			return self.Overlaps(other);
		}

		private static Rect OrderMinMax(Rect rect)
		{
			if (rect.width < 0f)
			{
				rect.x += rect.width;
				rect.width = -rect.width;
			}
			if (rect.height < 0f)
			{
				rect.y += rect.height;
				rect.height = -rect.height;
			}
			return rect;
		}

		public static bool operator ==(Rect lhs, Rect rhs)
		{
			return lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height;
		}

		public static bool operator !=(Rect lhs, Rect rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object other)
		{
			return other is Rect && Equals((Rect)other);
		}

		public bool Equals(Rect other)
		{
			return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}
}
