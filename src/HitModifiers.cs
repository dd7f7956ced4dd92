/*
 * Bit flags for conditions that change a hit, which can combine, for example Backstab | Strong.
 */
using System;

[Flags]
public enum HitModifiers
{
	NONE						= 0,
	Backstab					= 1 <<	0,		
	Headshot					= 1 <<	1,		
	Weak						= 1 <<	2,		
	Strong						= 1 <<	3,		
	Distance					= 1 <<	4,		
	DefenderHadShield			= 1 <<	5,
	RedPowerBar					= 1 <<	6,	
	YellowPowerBar				= 1 <<	7,	
	Legshot						= 1 <<	8,
	NotFirstHitOfCleaveAttack	= 1 <<	9,
	
	/// <summary>
	/// Nonzero under bitwise AND when either power-bar colour bit is set.
	/// </summary>
	RED_OR_YELLOW				= RedPowerBar | YellowPowerBar
}
