/*
 * Bombardment kinds with None at 0; Random is the last value, 4.
 */
using System;

public enum BastionBombardmentType
{
	None,
	Stones,
	Corpses,
	Arrows,
	Random
}
