using System;

/// <summary>
/// Rotation as the XML data and the save rows keep it: the four quaternion components x, y, z, w.
/// ExtensionMethods converts it to and from Quaternion.
/// </summary>
[Serializable]
public class SiegeQuaternion
{
    public float x;
    public float y;
    public float z;
    /// <summary>
    /// A new SiegeQuaternion starts as the identity rotation (w = 1), not as all zeros.
    /// </summary>
    public float w = 1f;

    /// <summary>
    /// Needed by XmlSerializer.
    /// </summary>
    public SiegeQuaternion()
    {
    }

    public SiegeQuaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }
}
