using System;

/// <summary>
/// Rotation as the XML data and the save rows keep it: the four quaternion components x, y, z, w.
/// A value, like SiegeVector3. ExtensionMethods converts it to and from Quaternion.
/// </summary>
[Serializable]
public struct SiegeQuaternion
{
    public float x;
    public float y;
    public float z;
    public float w;

    public SiegeQuaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }
}
