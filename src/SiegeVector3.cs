using System;

/// <summary>
/// Position or scale as the XML data and the save rows keep it: three plain floats. A value, so a
/// data object that was never given one holds the zero vector. ExtensionMethods converts it to and
/// from Vector3.
/// </summary>
[Serializable]
public struct SiegeVector3
{
    public float x;
    public float y;
    public float z;

    public SiegeVector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}
