// Stand-in for the engine's UnityEngine.Bounds: an axis-aligned box given by its centre and half-size.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a box as its centre and half-size, from which size, min and max derive. Unity's Bounds
	/// also offers Encapsulate, Expand, Intersects and IntersectRay, which this stub lacks.
	/// </summary>
	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		private Vector3 _center;
		private Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			_center = center;
			_extents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return _center; }
			set { _center = value; }
		}

		/// <summary>Half the size.</summary>
		public Vector3 extents
		{
			get { return _extents; }
			set { _extents = value; }
		}

		public Vector3 size
		{
			get { return _extents * 2f; }
			set { _extents = value * 0.5f; }
		}

		public Vector3 min
		{
			get { return _center - _extents; }
			set { SetMinMax(value, max); }
		}

		public Vector3 max
		{
			get { return _center + _extents; }
			set { SetMinMax(min, value); }
		}

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			_extents = (max - min) * 0.5f;
			_center = min + _extents;
		}

		/// <summary>True when point lies inside the box or on its surface.</summary>
		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x
				&& point.y >= lo.y && point.y <= hi.y
				&& point.z >= lo.z && point.z <= hi.z;
		}

		public static bool operator ==(Bounds a, Bounds b) => a._center == b._center && a._extents == b._extents;
		public static bool operator !=(Bounds a, Bounds b) => !(a == b);

		public bool Equals(Bounds other) => _center.Equals(other._center) && _extents.Equals(other._extents);

		public override bool Equals(object other) => other is Bounds b && Equals(b);

		public override int GetHashCode() => _center.GetHashCode() ^ (_extents.GetHashCode() << 2);

		public override string ToString() => "Center: " + _center + ", Extents: " + _extents;
	}
}
