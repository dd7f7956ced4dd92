/*
 * Reports whether the active graphics device looks like a low-end or integrated one by testing the
 * name Unity reports for it against a fixed list of substrings; it keeps no state and can be
 * called at any time.
 */
using System;
using UnityEngine;

public class HardwareManager
{
	public static bool CheckIntegratedGraphicCard()
	{
		// String.Contains is ordinal and case-sensitive, and a match anywhere in the name is
		// enough: the first listed substring found returns true, and a name holding none of them
		// falls through to false.
		if (SystemInfo.graphicsDeviceName.Contains("Intel") || SystemInfo.graphicsDeviceName.Contains("Integrated")
		    || SystemInfo.graphicsDeviceName.Contains("0D") || SystemInfo.graphicsDeviceName.Contains("HD Graphics")
		    || SystemInfo.graphicsDeviceName.Contains("2100") || SystemInfo.graphicsDeviceName.Contains("X4500HD")
		    || SystemInfo.graphicsDeviceName.Contains("8300") || SystemInfo.graphicsDeviceName.Contains("8300")
		    || SystemInfo.graphicsDeviceName.Contains("8200") || SystemInfo.graphicsDeviceName.Contains("9400")
		    || SystemInfo.graphicsDeviceName.Contains("9300") || SystemInfo.graphicsDeviceName.Contains("7100")
		    || SystemInfo.graphicsDeviceName.Contains("7150") || SystemInfo.graphicsDeviceName.Contains("6100")
		    || SystemInfo.graphicsDeviceName.Contains("6150") || SystemInfo.graphicsDeviceName.Contains("3300")
		    || SystemInfo.graphicsDeviceName.Contains("4200") || SystemInfo.graphicsDeviceName.Contains("3200")
		    || SystemInfo.graphicsDeviceName.Contains("3100") || SystemInfo.graphicsDeviceName.Contains("Vega")
		    || SystemInfo.graphicsDeviceName.Contains("3000") || SystemInfo.graphicsDeviceName.Contains("2100")
		    || SystemInfo.graphicsDeviceName.Contains("Mobility Radeon") || SystemInfo.graphicsDeviceName.Contains("Basic Renderer"))
		{
			return true;
		}
		return false;
	}
}
