// Stand-in for Unity's Mathf: float math helpers and 2D Perlin noise.
using System;

namespace UnityEngine
{
	/// <summary>Float math functions and constants.</summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int v) { return Math.Abs(v); }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		/// <summary>Largest of the values (0 if none).</summary>
		public static float Max(params float[] values)
		{
			if (values.Length == 0)
				return 0f;
			float m = values[0];
			for (int i = 1; i < values.Length; i++)
				if (values[i] > m)
					m = values[i];
			return m;
		}

		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }

		static readonly int[] perm = MakePermutation();

		static int[] MakePermutation()
		{
			int[] p = new int[512];
			System.Random rnd = new System.Random(1);
			for (int i = 0; i < 256; i++)
				p[i] = i;
			for (int i = 255; i > 0; i--)
			{
				int j = rnd.Next(i + 1);
				int t = p[i]; p[i] = p[j]; p[j] = t;
			}
			for (int i = 0; i < 256; i++)
				p[256 + i] = p[i];
			return p;
		}

		static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }

		static float Grad(int h, float x, float y)
		{
			switch (h & 7)
			{
				case 0: return x + y; case 1: return -x + y; case 2: return x - y; case 3: return -x - y;
				case 4: return x; case 5: return -x; case 6: return y; default: return -y;
			}
		}

		/// <summary>Smooth gradient noise over the plane, in [0, 1].</summary>
		public static float PerlinNoise(float x, float y)
		{
			float fx = (float)Math.Floor(x), fy = (float)Math.Floor(y);
			int xi = (int)((long)fx & 255), yi = (int)((long)fy & 255);
			x -= fx;
			y -= fy;
			float u = Fade(x), v = Fade(y);
			int a = perm[xi] + yi, b = perm[xi + 1] + yi;
			float n0 = Grad(perm[a], x, y) + u * (Grad(perm[b], x - 1f, y) - Grad(perm[a], x, y));
			float n1 = Grad(perm[a + 1], x, y - 1f) + u * (Grad(perm[b + 1], x - 1f, y - 1f) - Grad(perm[a + 1], x, y - 1f));
			// Unity's PerlinNoise can return values slightly below 0 or above 1, but this stub
			// clamps every result into [0, 1].
			return Clamp01((n0 + v * (n1 - n0)) * 0.5f + 0.5f);
		}
	}
}
