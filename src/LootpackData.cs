/*
 * Describes a lootpack: its ID, name, a message flag for recipes and a list of loot lists. The
 * copy constructor copies every list deeply, and TryShuffle reorders the lists once per instance.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LootpackData
{
    public int Id;

    [SiegeEditorCustomWidth(580)]
    [SiegeEditorTagNameField("Lootpack name")] public string Name;

    [SiegeEditorTagNameField("Show non-optimal resource message in recipes")]
    public bool ShowMessageIsNotOptimal = false;

    public List<LootpackList> LootpackLists = new List<LootpackList>();

    /// <summary>
    /// Not copied by the copy constructor, so a copy starts unshuffled and can be shuffled once
    /// itself.
    /// </summary>
    private bool _shuffled;

    public LootpackData()
    {
    }

    public LootpackData(LootpackData modelData)
    {
        Id = modelData.Id;
        Name = modelData.Name;
        ShowMessageIsNotOptimal = modelData.ShowMessageIsNotOptimal;
        LootpackLists = new List<LootpackList>();

        for (int i = 0; i < modelData.LootpackLists.Count; i++)
        {
            LootpackLists.Add(new LootpackList(modelData.LootpackLists[i]));
        }
    }

    /// <summary>
    /// Names the pack after its ID, e.g. id 7 gives "#7", and gives it one empty list so it is
    /// never created without lists.
    /// </summary>
    public LootpackData(int id)
    {
        Id = id;
        Name = string.Format("#{0}", id);
        LootpackLists.Add(new LootpackList());
    }

    /// <summary>
    /// Repeated calls after the first do nothing, so the order chosen by the first shuffle is kept.
    /// </summary>
    public void TryShuffle()
    {
        if (!_shuffled)
        {
            LootpackLists.Shuffle();
            _shuffled = true;
        }
    }
}
