/*
 * Holds one occluder segment: rounded world endpoints, their grid cells, unrounded world points
 * and the owning occluder.
 */
using System;
using UnityEngine;

[Serializable]
public class FowOccluderLine : OccluderLine
{
    public FowOccluder OccluderReference;

    public FowOccluderLine(int p1x, int p1z, int p2x, int p2z, int p1Gridx, int p1Gridz, int p2Gridx, int p2Gridz, Vector3 p1Precise, Vector3 p2Precise, FowOccluder occluderReference)
    {
        this.P1x = p1x;
        this.P1z = p1z;
        this.P2x = p2x;
        this.P2z = p2z;
        this.P1Precise = p1Precise;
        this.P2Precise = p2Precise;
        this.P1Gridx = p1Gridx;
        this.P1Gridz = p1Gridz;
        this.P2Gridx = p2Gridx;
        this.P2Gridz = p2Gridz;
        OccluderReference = occluderReference;
        Checked = false;
        // The hash multiplies 17 by (23 + c) for the four rounded coordinates, e.g. (1,2,3,4)
        // gives 17*24*25*26*27 = 7,160,400.
        _hash = 17;
        _hash *= 23 + P1x;
        _hash *= 23 + P1z;
        _hash *= 23 + P2x;
        _hash *= 23 + P2z;
    }
}
