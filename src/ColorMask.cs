/*
 * One bit per colour channel with A lowest, so RGBA is 15.
 */
using System;

[Flags]
public enum ColorMask
{
	None = 0,
	A = 1 << 0,
	B = 1 << 1,
	G = 1 << 2,
	R = 1 << 3,
	RGBA = R | G | B | A
}
