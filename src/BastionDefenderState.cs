/*
 * Defender states valued 0 to 3, followed by Total at 4.
 */
using System;

[Flags]
public enum BastionDefenderState
{
	Healthy = 0,
	Wounded = 1,
	Sick = 2,
	Dead = 3,
	Total = 4
}
