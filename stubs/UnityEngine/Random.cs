// Stand-in for UnityEngine.Random: pseudo-random numbers (integer Range excludes max, float Range includes both ends).
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static System.Random _rng = new System.Random();

		/// <summary>Uniform float in [0, 1], both ends included.</summary>
		public static float value { get { return _rng.Next(0x1000001) / (float)0x1000000; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (max > min) return min + _rng.Next(max - min);
			if (max < min) return min - _rng.Next(min - max);
			return min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2((float)_rng.NextDouble() * 2f - 1f, (float)_rng.NextDouble() * 2f - 1f);
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}

		/// <summary>Uniformly distributed random rotation.</summary>
		public static Quaternion rotation
		{
			get
			{
				double u1 = _rng.NextDouble(), u2 = _rng.NextDouble() * 2 * Math.PI, u3 = _rng.NextDouble() * 2 * Math.PI;
				double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}

		/// <summary>Starts the numbers again from one fixed seed, so that a test's run repeats.</summary>
		internal static void Reset() { _rng = new System.Random(1); }
	}
}
