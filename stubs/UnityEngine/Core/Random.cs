// Stand-in for UnityEngine.Random: a seeded generator with Unity's bounds (int max exclusive, float max inclusive).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(0);

		/// <summary>Restarts the sequence from a seed.</summary>
		public static void InitState(int seed)
		{
			rng = new System.Random(seed);
		}

		/// <summary>A number from min up to but not including max (min when max is not above it).</summary>
		public static int Range(int min, int max)
		{
			return min >= max ? min : rng.Next(min, max);
		}

		/// <summary>A number from min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + value * (max - min);
		}

		/// <summary>A number from 0 to 1, both included.</summary>
		public static float value
		{
			get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); }
		}
	}
}
