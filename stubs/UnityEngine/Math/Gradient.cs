// Stand-in for the engine's UnityEngine.Gradient, GradientColorKey and GradientAlphaKey: a colour ramp
// over 0..1 given by colour keys and alpha keys, blended linearly between keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		/// <summary>Position on the ramp, 0..1.</summary>
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		/// <summary>Position on the ramp, 0..1.</summary>
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public class Gradient
	{
		private GradientColorKey[] _colorKeys;
		private GradientAlphaKey[] _alphaKeys;

		/// <summary>A new gradient is opaque white from end to end.</summary>
		public Gradient()
		{
			_colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
			_alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		}

		/// <summary>A copy of the colour keys in time order; edits take effect only when assigned back.</summary>
		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])_colorKeys.Clone(); }
			set { _colorKeys = SortedCopy(value, k => k.time); }
		}

		/// <summary>A copy of the alpha keys in time order; edits take effect only when assigned back.</summary>
		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])_alphaKeys.Clone(); }
			set { _alphaKeys = SortedCopy(value, k => k.time); }
		}

		/// <summary>The keys ordered by time; keys of equal time keep the order given.</summary>
		private static T[] SortedCopy<T>(T[] keys, Func<T, float> time)
		{
			if (keys == null)
			{
				return new T[0];
			}
			int[] order = new int[keys.Length];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			Array.Sort(order, (i, j) =>
			{
				int c = time(keys[i]).CompareTo(time(keys[j]));
				return c != 0 ? c : i.CompareTo(j);
			});
			T[] result = new T[keys.Length];
			for (int i = 0; i < order.Length; i++)
			{
				result[i] = keys[order[i]];
			}
			return result;
		}

		/// <summary>The colour at time (0..1): each channel blended between the keys around it.</summary>
		public Color Evaluate(float time)
		{
			Color c = Color.white;
			if (_colorKeys.Length > 0)
			{
				int i = Segment(_colorKeys, k => k.time, time, out float t);
				Color a = _colorKeys[i].color;
				Color b = _colorKeys[Math.Min(i + 1, _colorKeys.Length - 1)].color;
				c = new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, 1f);
			}
			if (_alphaKeys.Length > 0)
			{
				int i = Segment(_alphaKeys, k => k.time, time, out float t);
				float a = _alphaKeys[i].alpha;
				float b = _alphaKeys[Math.Min(i + 1, _alphaKeys.Length - 1)].alpha;
				c.a = a + (b - a) * t;
			}
			return c;
		}

		/// <summary>Index of the key at or before time, and how far (0..1) time lies toward the next key.</summary>
		private static int Segment<T>(T[] keys, Func<T, float> keyTime, float time, out float t)
		{
			t = 0f;
			if (time <= keyTime(keys[0]))
			{
				return 0;
			}
			for (int i = 0; i < keys.Length - 1; i++)
			{
				float t0 = keyTime(keys[i]);
				float t1 = keyTime(keys[i + 1]);
				if (time <= t1)
				{
					t = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
					return i;
				}
			}
			return keys.Length - 1;
		}
	}
}
