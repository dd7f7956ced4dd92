using System;

/// <summary>
/// Position or scale as the XML data and the save rows keep it: three plain floats. A class, so
/// copies share it unless a new one is built from the components. ExtensionMethods converts it to
/// and from Vector3.
/// </summary>
[Serializable]
public class SiegeVector3
{
    public float x;
    public float y;
    public float z;

    /// <summary>
    /// Needed by XmlSerializer; the components start at zero.
    /// </summary>
    public SiegeVector3()
    {
    }

    public SiegeVector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}
