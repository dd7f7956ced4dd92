// Stand-in for the engine's UnityEngine.LayerMask: a bit mask of the 32 layers (bit n = layer n),
// interchangeable with int, and the table of layer names.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		private int _mask;

		public int value
		{
			get { return _mask; }
			set { _mask = value; }
		}

		public static implicit operator int(LayerMask mask) => mask._mask;

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m._mask = intVal;
			return m;
		}

		/// <summary>The engine's built-in layers; other indices have no name.</summary>
		private static readonly string[] LayerNames =
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI",
		};

		/// <summary>Index of the named layer, or -1 when no layer has that name.</summary>
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < LayerNames.Length; i++)
			{
				if (LayerNames[i] != null && LayerNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		public override string ToString() => _mask.ToString();
	}
}
