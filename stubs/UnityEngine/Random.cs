// Stand-in for UnityEngine.Random: pseudo-random numbers from a fixed seed, so runs repeat.
using System;

namespace UnityEngine
{
	public static class Random
	{
		const int DefaultSeed = 12345;

		static int s_Seed = DefaultSeed;
		static System.Random s_Random = new System.Random(DefaultSeed);

		// Setting the seed restarts the sequence.
		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s_Random = new System.Random(value);
			}
		}

		// A new run starts the sequence from the fixed seed.
		internal static void Reset()
		{
			seed = DefaultSeed;
		}

		// In [0, 1], both ends included.
		public static float value
		{
			get { return s_Random.Next(16777217) / 16777216f; }
		}

		// In [min, max), or min when max == min; in (max, min] when max < min.
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (min < max)
			{
				return (int)(min + NextLong((long)max - min));
			}
			return (int)(min - NextLong((long)min - max));
		}

		// In [min, max], both ends included.
		public static float Range(float min, float max)
		{
			float r = min + (max - min) * value;
			float lo = Math.Min(min, max);
			float hi = Math.Max(min, max);
			return r < lo ? lo : (r > hi ? hi : r);
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = s_Random.NextDouble() * 2.0 - 1.0;
				double phi = s_Random.NextDouble() * 2.0 * Math.PI;
				double r = Math.Sqrt(1.0 - z * z);
				return new Vector3((float)(r * Math.Cos(phi)), (float)(r * Math.Sin(phi)), (float)z);
			}
		}

		static long NextLong(long range)
		{
			if (range <= int.MaxValue)
			{
				return s_Random.Next((int)range);
			}
			return (long)(s_Random.NextDouble() * range);
		}
	}
}
