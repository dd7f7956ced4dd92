/*
 * Serializable record pairing a district with a name and description; the parameterized
 * constructor sets all three fields.
 */
using UnityEngine;
using System;

[Serializable]
public class AreaModData
{
    public District District;
    [SiegeEditorCustomHeight(35)]
    public string Name;
    [SiegeEditorCustomHeight(85)]
    public string Description;

    public AreaModData()
    {
    }
    public AreaModData(District district, string name, string desc)
    {
        this.District = district;
        this.Name = name;
        Description = desc;
    }
}
