using System;
using System.Collections.Generic;

/// <summary>
/// For one renderer of an equipment piece, the indexes of its shared materials that take the skin
/// material. SkinDataContainer keeps one per renderer, in the order of the renderers.
/// </summary>
[Serializable]
public class SkinSharedMaterialsIndexes
{
    public List<int> Indexes = new List<int>();
}
