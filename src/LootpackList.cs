/*
 * Holds the random item values of one loot list; the copy constructor duplicates each entry.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class LootpackList
{
    public List<RandomValue> Items = new List<RandomValue>();

    public LootpackList()
    {
    }

    public LootpackList(LootpackList modelData)
    {
        Items = new List<RandomValue>();

        for (int i = 0; i < modelData.Items.Count; i++)
        {
            Items.Add(new RandomValue(modelData.Items[i]));
        }
    }
}
