/*
 * Holds one grid cell's occluder lines, with initial capacity one.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FowOccluderLines
{
    public List<FowOccluderLine> Lines = new List<FowOccluderLine>(1);
}
