/*
 * Stores per-layer starting spawn point and text event IDs.
 */
using System;

[Serializable]
public class LayerSettingsData
{
    public int Layer;
    public int InitialSpawnPointId;
    public int InitialTextEventId;

    public LayerSettingsData()
    {

    }
}
