// Stand-in for the engine's UnityEngine.Random: a seedable pseudo-random source shared by the whole
// game (xorshift128), with the ranges and shapes the game's code draws from.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint _s0, _s1, _s2, _s3;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		/// <summary>Restarts the sequence from seed; the same seed gives the same numbers.</summary>
		public static void InitState(int seed)
		{
			// Spread the seed over the four state words with a splitmix-style mixer so nearby seeds
			// give unrelated sequences and the state is never all zero.
			ulong z = (uint)seed;
			_s0 = Mix(ref z);
			_s1 = Mix(ref z);
			_s2 = Mix(ref z);
			_s3 = Mix(ref z);
			if ((_s0 | _s1 | _s2 | _s3) == 0)
			{
				_s0 = 1;
			}
		}

		private static uint Mix(ref ulong z)
		{
			z += 0x9E3779B97F4A7C15UL;
			ulong v = z;
			v = (v ^ (v >> 30)) * 0xBF58476D1CE4E5B9UL;
			v = (v ^ (v >> 27)) * 0x94D049BB133111EBUL;
			return (uint)((v ^ (v >> 31)) >> 16);
		}

		private static uint NextUInt()
		{
			uint t = _s0 ^ (_s0 << 11);
			_s0 = _s1;
			_s1 = _s2;
			_s2 = _s3;
			_s3 = _s3 ^ (_s3 >> 19) ^ t ^ (t >> 8);
			return _s3;
		}

		/// <summary>A float in 0..1, both ends included.</summary>
		private static float NextInclusive() => (NextUInt() & 0x7FFFFF) / (float)0x7FFFFF;

		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = NextInclusive();
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		/// <summary>
		/// A whole number from min (included) up to max (excluded); min when they are equal. With max below
		/// min the range runs the other way: min included, max excluded.
		/// </summary>
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive)
			{
				return minInclusive;
			}
			ulong span = (ulong)Math.Abs((long)maxExclusive - minInclusive);
			long step = (long)(NextUInt() % span);
			return (int)(minInclusive < maxExclusive ? minInclusive + step : minInclusive - step);
		}

		/// <summary>A point uniformly inside the sphere of radius 1.</summary>
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
				}
			}
		}

		/// <summary>A point uniformly inside the circle of radius 1.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
				}
			}
		}
	}
}
