/*
 * Serializable causes of death, with None as zero for no recorded death.
 */
using System;

[Serializable]
public enum DeathType
{
	None,
	BleededOut,
    SkyFallenOnHead,
    Suicide,
    Starved,
    Thirst,
    Killed,
    OnExpedition,
    Illness,
    Despawned
}
