/*
 * Holds two world positions, one for returning from scavenging and one outside the gate.
 */
using System;

[Serializable]
public class ModConstants
{
    public SiegeVector3 BackFromScavenge;
    public SiegeVector3 OutsideGate;

    public ModConstants()
    {
    }
    public ModConstants(ModConstants other)
    {
        this.BackFromScavenge = other.BackFromScavenge;
        this.OutsideGate = other.OutsideGate;
    }
}
