// Stand-in for the engine's UnityEngine.Ray: an origin and a unit direction.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Ray
	{
		private Vector3 _origin;
		private Vector3 _direction;

		/// <summary>The direction is stored normalised.</summary>
		public Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

		public Vector3 origin
		{
			get { return _origin; }
			set { _origin = value; }
		}

		/// <summary>Unit length; a value set here is normalised.</summary>
		public Vector3 direction
		{
			get { return _direction; }
			set { _direction = value.normalized; }
		}

		public override string ToString()
		{
			return "Origin: " + _origin + ", Dir: " + _direction;
		}
	}
}
