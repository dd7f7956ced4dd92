/*
 * Editor-configurable bombardment settings: an hour window from 9 to 12 by default and a
 * bombardment id, plus a chance value for each bombardment type.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleBombardment
{
	[SiegeEditorGroup("BastionBombardment")]
    public int MinBombardmentHour = 9;
	[SiegeEditorGroup("BastionBombardment")]
	public int MaxBombardmentHour = 12;

	[Header("-1 = use random value, -2 = autobalancer -3 = no bombardment")]
    public int BombardmentId = -3;

}

[Serializable]
public class BombardmentChance
{
    public BastionBombardmentType BombardmentType;
    public float Value;
}
