// Stand-in for UnityEngine.Random: a shared, lockable random source; int Range excludes max, float Range includes both ends.
namespace UnityEngine
{
	public static class Random
	{
		// A float range takes one of 2^24 + 1 evenly spaced steps from min to max, both ends included.
		private const int VALUE_STEPS = 1 << 24;

		private static readonly object sm_lock = new object();
		private static int sm_seed = System.Environment.TickCount;
		private static System.Random sm_random = new System.Random(sm_seed);

		// Setting it restarts the sequence, so the same seed repeats the same numbers.
		public static int seed
		{
			get
			{
				lock (sm_lock)
				{
					return sm_seed;
				}
			}
			set
			{
				lock (sm_lock)
				{
					sm_seed = value;
					sm_random = new System.Random(value);
				}
			}
		}

		// min inclusive, max exclusive; min when they are equal, and in (max, min] when min > max.
		public static int Range(int min, int max)
		{
			lock (sm_lock)
			{
				if (min < max)
					return (int)(min + sm_random.NextInt64((long)max - min));
				if (min == max)
					return min;
				return (int)(min - sm_random.NextInt64((long)min - max));
			}
		}

		// Both ends inclusive; min may exceed max.
		public static float Range(float min, float max)
		{
			float t;
			lock (sm_lock)
			{
				t = NextValue();
			}
			float result = (float)(min + ((double)max - min) * t);
			float lo = min < max ? min : max;
			float hi = min < max ? max : min;
			return Mathf.Clamp(result, lo, hi);
		}

		private static float NextValue()
		{
			return (float)(sm_random.Next(VALUE_STEPS + 1) / (double)VALUE_STEPS);
		}
	}
}
