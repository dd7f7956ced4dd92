// Stand-in for the engine's UnityEngine.Mathf: float maths functions (clamping, interpolation,
// trigonometry in radians, rounding, smoothing and a gradient noise) that the game's code calls.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);

		/// <summary>The smallest positive float (a denormal), as the engine defines it.</summary>
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Asin(float f) => (float)Math.Asin(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Log(float f, float p) => (float)Math.Log(f, p);
		public static float Log10(float f) => (float)Math.Log10(f);

		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int value) => Math.Abs(value);

		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;

		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;

		/// <summary>Largest of the values; 0 when there are none.</summary>
		public static int Max(params int[] values)
		{
			if (values.Length == 0)
			{
				return 0;
			}
			int m = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] > m) m = values[i];
			}
			return m;
		}

		public static float Ceil(float f) => (float)Math.Ceiling(f);

		/// <summary>Nearest integer; halves go to the even neighbour (2.5 gives 2, 3.5 gives 4).</summary>
		public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static float Clamp01(float value)
		{
			if (value < 0f) return 0f;
			if (value > 1f) return 1f;
			return value;
		}

		/// <summary>a + (b - a) * t with t clamped to 0..1.</summary>
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

		/// <summary>
		/// Moves current toward target like a critically damped spring that takes about smoothTime
		/// seconds to get there, without passing it; currentVelocity carries the spring's speed from
		/// call to call. One call advances by the frame time (Time.deltaTime).
		/// </summary>
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			float deltaTime = FrameDeltaTime();
			if (deltaTime <= 0f)
			{
				return current;
			}
			smoothTime = Math.Max(0.0001f, smoothTime);
			// Spring with natural frequency omega: over a step dt the offset and speed decay by
			// exp(-omega*dt), here a close rational approximation of it that stays stable for long steps.
			float omega = 2f / smoothTime;
			float k = omega * deltaTime;
			float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);

			float offset = current - target;
			float temp = (currentVelocity + omega * offset) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			float result = target + (offset + temp) * decay;

			// Never step past the target.
			if ((target - current > 0f) == (result > target))
			{
				result = target;
				currentVelocity = 0f;
			}
			return result;
		}

		private static Func<float> _frameDeltaTime;

		/// <summary>
		/// The frame time from the engine clock (UnityEngine.Time.deltaTime), looked up once by name so
		/// that these maths types do not depend on the player loop's types.
		/// </summary>
		private static float FrameDeltaTime()
		{
			if (_frameDeltaTime == null)
			{
				Type time = typeof(Mathf).Assembly.GetType("UnityEngine.Time");
				System.Reflection.PropertyInfo p = time?.GetProperty("deltaTime", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
				System.Reflection.FieldInfo f = p == null ? time?.GetField("deltaTime", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static) : null;
				if (p != null)
				{
					_frameDeltaTime = (Func<float>)Delegate.CreateDelegate(typeof(Func<float>), p.GetGetMethod());
				}
				else if (f != null)
				{
					_frameDeltaTime = () => (float)f.GetValue(null);
				}
				else
				{
					throw new InvalidOperationException("UnityEngine.Time.deltaTime is not available.");
				}
			}
			return _frameDeltaTime();
		}

		/// <summary>
		/// Smooth gradient noise over the plane, in 0..1 (about 0.5 on whole-number points). The same
		/// (x, y) always gives the same value.
		/// </summary>
		public static float PerlinNoise(float x, float y)
		{
			double fx = Math.Floor(x);
			double fy = Math.Floor(y);
			int ix = (int)(long)fx & 255;
			int iy = (int)(long)fy & 255;
			double dx = x - fx;
			double dy = y - fy;
			double u = Fade(dx);
			double v = Fade(dy);

			double n00 = Grad(Hash(ix, iy), dx, dy);
			double n10 = Grad(Hash(ix + 1, iy), dx - 1.0, dy);
			double n01 = Grad(Hash(ix, iy + 1), dx, dy - 1.0);
			double n11 = Grad(Hash(ix + 1, iy + 1), dx - 1.0, dy - 1.0);

			double nx0 = n00 + (n10 - n00) * u;
			double nx1 = n01 + (n11 - n01) * u;
			double n = nx0 + (nx1 - nx0) * v;
			// n lies in about -0.71..0.71 for unit-length gradients; map it onto 0..1.
			double result = 0.5 + n * 0.70710678;
			return (float)Math.Min(1.0, Math.Max(0.0, result));
		}

		private static double Fade(double t) => t * t * t * (t * (t * 6.0 - 15.0) + 10.0);

		/// <summary>A fixed scramble of the lattice point (x, y), both taken modulo 256.</summary>
		private static int Hash(int x, int y)
		{
			uint h = (uint)(x & 255) * 0x9E3779B1u ^ (uint)(y & 255) * 0x85EBCA77u;
			h ^= h >> 15;
			h *= 0xC2B2AE3Du;
			h ^= h >> 13;
			return (int)(h & 7);
		}

		/// <summary>Dot product of (dx, dy) with one of eight unit gradient directions.</summary>
		private static double Grad(int h, double dx, double dy)
		{
			const double d = 0.70710678118654752;
			switch (h)
			{
				case 0: return dx;
				case 1: return -dx;
				case 2: return dy;
				case 3: return -dy;
				case 4: return (dx + dy) * d;
				case 5: return (dx - dy) * d;
				case 6: return (-dx + dy) * d;
				default: return (-dx - dy) * d;
			}
		}
	}
}
