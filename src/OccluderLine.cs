/*
 * Base type for an occluder line stored with integer, grid and precise endpoint coordinates. Two
 * lines are equal only when their integer endpoints match in the same order, so a line with
 * swapped ends is not equal. The hash is whatever a subclass stores in _hash.
 */
using System;
using UnityEngine;

public abstract class OccluderLine : IEquatable<OccluderLine>
{
    public int P1x, P1z;
    public int P2x, P2z;
    public int P1Gridx, P1Gridz;
    public int P2Gridx, P2Gridz;

    public Vector3 P1Precise, P2Precise;
    
    public bool Checked;

    protected int _hash;
    
    public override int GetHashCode()
    {
        return _hash;
    }
    
    public bool Equals(OccluderLine other)
    {
        if (P1x == other.P1x && 
            P1z == other.P1z && 
            P2x == other.P2x && 
            P2z == other.P2z)
        {
            return true;
        }
        
        return false;
    }
}
