// Stand-in for the engine's UnityEngine.RangeInt: a start and a length of whole numbers.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct RangeInt
	{
		public int start;
		public int length;

		public RangeInt(int start, int length)
		{
			this.start = start;
			this.length = length;
		}

		/// <summary>One past the last value: start + length.</summary>
		public int end => start + length;
	}
}
