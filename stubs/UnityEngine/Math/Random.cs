// Stand-in for the Unity engine's Random: a xorshift128 generator with Unity's ranges (int max exclusive, float max inclusive), seedable through InitState.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s0;
		private static uint s1;
		private static uint s2;
		private static uint s3;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		public static void InitState(int seed)
		{
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		private static uint NextUInt()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// 0..1, both ends included.
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
		}

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		/// min included, max excluded; min when they are equal; (max, min] when max is below min.
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive)
			{
				return minInclusive;
			}
			if (minInclusive < maxExclusive)
			{
				uint span = (uint)(maxExclusive - minInclusive);
				return (int)(minInclusive + (NextUInt() % span));
			}
			uint backSpan = (uint)(minInclusive - maxExclusive);
			return (int)(minInclusive - (NextUInt() % backSpan));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * Mathf.PI * 2f;
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = value * Mathf.PI * 2f;
				float planar = Mathf.Sqrt(1f - z * z);
				return new Vector3(Mathf.Cos(angle) * planar, Mathf.Sin(angle) * planar, z);
			}
		}
	}
}
