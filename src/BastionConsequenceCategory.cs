/*
 * Consequence targets: None first, three categories, then Random at 4.
 */
using System;

public enum BastionConsequenceCategory
{
	None,
	Defenders,
	Fortifications,
	Armament,
	Random
}
