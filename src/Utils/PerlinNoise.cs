using System;

namespace DalreLor.Shared.Utils
{
	/// <summary>
	/// One-dimensional value noise: a fixed random value in [-1, 1] at every integer, smoothly
	/// interpolated between them, so nearby samples give nearby values (the beach edge wobbles
	/// without breaking).
	/// </summary>
	public static class PerlinNoise
	{
		/// <summary>The noise at x, in [-1, 1]; the same x always gives the same value.</summary>
		public static float InterpolateNoise_1D(float x)
		{
			int i = (int)Math.Floor(x);
			float f = x - i;
			// Cosine interpolation eases in and out of each integer's value.
			float w = (1f - (float)Math.Cos(f * Math.PI)) * 0.5f;
			return Noise(i) * (1f - w) + Noise(i + 1) * w;
		}

		/// <summary>The value at integer i: a hash of i mapped to [-1, 1].</summary>
		private static float Noise(int i)
		{
			uint h = (uint)i * 2654435761u;
			h ^= h >> 15;
			h *= 2246822519u;
			h ^= h >> 13;
			return h / (float)uint.MaxValue * 2f - 1f;
		}
	}
}
