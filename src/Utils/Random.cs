using System;

namespace DalreLor.Shared.Utils
{
	/// <summary>
	/// Seeded pseudo-random generator for the world and its islands, so the same seeds always give
	/// the same map. It is the Park-Miller generator: each step multiplies the state by 16807
	/// modulo 2^31 - 1.
	/// </summary>
	public class Random
	{
		private const uint Modulus = 2147483647;

		/// <summary>The current state; setting it starts the sequence of that seed. It must not be 0.</summary>
		public uint seed = 1;

		/// <summary>The next number, from 1 to 2^31 - 2.</summary>
		public uint NextInt()
		{
			seed = (uint)((ulong)seed * 16807 % Modulus);
			return seed;
		}

		/// <summary>A number in ]0, 1[.</summary>
		public double NextDouble()
		{
			return NextInt() / (double)Modulus;
		}

		/// <summary>An integer from min to max, both included.</summary>
		public uint NextIntRange(int min, int max)
		{
			return (uint)(min + Math.Floor((max - min + 1) * NextDouble()));
		}

		public float NextFloatRange(float min, float max)
		{
			return min + (max - min) * (float)NextDouble();
		}

		public double NextDoubleRange(double min, double max)
		{
			return min + (max - min) * NextDouble();
		}
	}
}
