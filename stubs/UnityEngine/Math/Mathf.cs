// Stand-in for the Unity engine's Mathf: float maths with Unity's rules (Lerp clamps t, Approximately, Round to even, PerlinNoise in about 0..1).
using System;

namespace UnityEngine
{
	/// <summary>
	/// The trigonometric and power functions wrap System.Math and cast back to float. Lerp,
	/// InverseLerp, SmoothStep and LerpAngle pass t through Clamp01, and the angle helpers use
	/// Repeat to fold a difference into -180..180.
	/// </summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI * 2f / 360f;
		public const float Rad2Deg = 1f / Deg2Rad;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Exp(float power) { return (float)Math.Exp(power); }
		public static float Log(float f, float p) { return (float)Math.Log(f, p); }
		public static float Log(float f) { return (float)Math.Log(f); }
		public static float Log10(float f) { return (float)Math.Log10(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Sign(float f) { return (f >= 0f) ? 1f : -1f; }

		public static float Min(float a, float b) { return (a < b) ? a : b; }
		public static int Min(int a, int b) { return (a < b) ? a : b; }
		public static float Max(float a, float b) { return (a > b) ? a : b; }
		public static int Max(int a, int b) { return (a > b) ? a : b; }

		public static float Min(params float[] values)
		{
			if (values.Length == 0) { return 0f; }
			float m = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] < m) { m = values[i]; }
			}
			return m;
		}

		public static int Min(params int[] values)
		{
			if (values.Length == 0) { return 0; }
			int m = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] < m) { m = values[i]; }
			}
			return m;
		}

		public static float Max(params float[] values)
		{
			if (values.Length == 0) { return 0f; }
			float m = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] > m) { m = values[i]; }
			}
			return m;
		}

		public static int Max(params int[] values)
		{
			if (values.Length == 0) { return 0; }
			int m = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] > m) { m = values[i]; }
			}
			return m;
		}

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) { value = min; }
			else if (value > max) { value = max; }
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min) { value = min; }
			else if (value > max) { value = max; }
			return value;
		}

		public static float Clamp01(float value)
		{
			if (value < 0f) { return 0f; }
			if (value > 1f) { return 1f; }
			return value;
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float LerpUnclamped(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		public static float InverseLerp(float a, float b, float value)
		{
			if (a != b)
			{
				return Clamp01((value - a) / (b - a));
			}
			return 0f;
		}

		public static bool Approximately(float a, float b)
		{
			return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), Epsilon * 8f);
		}

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Abs(target - current) <= maxDelta)
			{
				return target;
			}
			return current + Sign(target - current) * maxDelta;
		}

		public static float Repeat(float t, float length)
		{
			return Clamp(t - Floor(t / length) * length, 0f, length);
		}

		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Abs(t - length);
		}

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}

		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			if (delta > 180f)
			{
				delta -= 360f;
			}
			return delta;
		}

		public static float LerpAngle(float a, float b, float t)
		{
			float delta = Repeat(b - a, 360f);
			if (delta > 180f)
			{
				delta -= 360f;
			}
			return a + delta * Clamp01(t);
		}

		#region Perlin noise
		/// <summary>
		/// The table is a fixed-seed shuffle doubled to 512 entries, so perm[xi] + yi + 1 stays in
		/// range and noise is the same from run to run; nothing ties it to Unity's own noise, whose
		/// values for the same x and y can differ.
		/// </summary>
		private static readonly int[] perm = BuildPermutation();

		private static int[] BuildPermutation()
		{
			int[] p = new int[256];
			for (int i = 0; i < 256; i++) { p[i] = i; }
			uint state = 2463534242u;
			for (int i = 255; i > 0; i--)
			{
				state ^= state << 13;
				state ^= state >> 17;
				state ^= state << 5;
				int j = (int)(state % (uint)(i + 1));
				int tmp = p[i];
				p[i] = p[j];
				p[j] = tmp;
			}
			int[] doubled = new int[512];
			for (int i = 0; i < 512; i++) { doubled[i] = p[i & 255]; }
			return doubled;
		}

		private static double Fade(double t)
		{
			return t * t * t * (t * (t * 6.0 - 15.0) + 10.0);
		}

		private static double Grad(int hash, double x, double y)
		{
			switch (hash & 7)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		/// Gradient noise over the plane, about 0..1 (0.5 at whole-number points), smooth and repeating every 256 units.
		public static float PerlinNoise(float x, float y)
		{
			double fx = Math.Floor(x);
			double fy = Math.Floor(y);
			int xi = (int)fx & 255;
			int yi = (int)fy & 255;
			double xf = x - fx;
			double yf = y - fy;
			double u = Fade(xf);
			double v = Fade(yf);
			int aa = perm[perm[xi] + yi];
			int ab = perm[perm[xi] + yi + 1];
			int ba = perm[perm[xi + 1] + yi];
			int bb = perm[perm[xi + 1] + yi + 1];
			double x1 = Grad(aa, xf, yf) + u * (Grad(ba, xf - 1.0, yf) - Grad(aa, xf, yf));
			double x2 = Grad(ab, xf, yf - 1.0) + u * (Grad(bb, xf - 1.0, yf - 1.0) - Grad(ab, xf, yf - 1.0));
			double n = x1 + v * (x2 - x1);
			return (float)(n * 0.5 + 0.5);
		}
		#endregion
	}
}
