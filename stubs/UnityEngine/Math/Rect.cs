// Stand-in for the engine's UnityEngine.Rect: a 2D rectangle given by its corner (x, y) and its width
// and height; y grows upwards as in the engine's UI space.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		private float _x;
		private float _y;
		private float _width;
		private float _height;

		public Rect(float x, float y, float width, float height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		public Rect(Vector2 position, Vector2 size)
		{
			_x = position.x;
			_y = position.y;
			_width = size.x;
			_height = size.y;
		}

		public float x
		{
			get { return _x; }
			set { _x = value; }
		}

		public float y
		{
			get { return _y; }
			set { _y = value; }
		}

		public float width
		{
			get { return _width; }
			set { _width = value; }
		}

		public float height
		{
			get { return _height; }
			set { _height = value; }
		}

		public float xMin => _x;
		public float yMin => _y;
		public float xMax => _x + _width;
		public float yMax => _y + _height;

		public Vector2 size
		{
			get { return new Vector2(_width, _height); }
			set { _width = value.x; _height = value.y; }
		}

		public void Set(float x, float y, float width, float height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Where point lies in the rectangle as fractions of its width and height, each clamped to 0..1
		/// (0,0 at (x, y)).
		/// </summary>
		public static Vector2 PointToNormalized(Rect rectangle, Vector2 point)
		{
			return new Vector2(
				InverseLerp(rectangle._x, rectangle._x + rectangle._width, point.x),
				InverseLerp(rectangle._y, rectangle._y + rectangle._height, point.y));
		}

		private static float InverseLerp(float a, float b, float value)
		{
			if (a == b)
			{
				return 0f;
			}
			return Mathf.Clamp01((value - a) / (b - a));
		}

		public static bool operator ==(Rect a, Rect b) => a._x == b._x && a._y == b._y && a._width == b._width && a._height == b._height;
		public static bool operator !=(Rect a, Rect b) => !(a == b);

		/// <summary>True when the two rectangles share some area (edges touching do not count).</summary>
		public bool Overlaps(Rect other) => other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;

		public bool Equals(Rect other) => _x.Equals(other._x) && _y.Equals(other._y) && _width.Equals(other._width) && _height.Equals(other._height);

		public override bool Equals(object other) => other is Rect r && Equals(r);

		public override int GetHashCode() => _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1);

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(x:" + _x.ToString("F2", c) + ", y:" + _y.ToString("F2", c) + ", width:" + _width.ToString("F2", c) + ", height:" + _height.ToString("F2", c) + ")";
		}
	}
}
