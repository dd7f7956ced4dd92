/*
 * Serializable record of an item id and amount, used for recipes, lootpack rolls and saves.
 * LootpackIndex -1 marks a plain item, and any other value marks a lootpack. The constructors copy
 * from another record, a live Item, a random range or a save row.
 */
using UnityEngine;
using System;

[Serializable]
public class ItemInfo
{
    public int Id;
    public int Amount;
    public int LootpackIndex = -1;

    public ItemInfo(int id, int amount)
    {
        Id = id;
        Amount = amount;
    }

    public ItemInfo()
    {
    }

    public ItemInfo(ItemInfo modelItemInfo)
    {
        Id = modelItemInfo.Id;
        Amount = modelItemInfo.Amount;
        LootpackIndex = modelItemInfo.LootpackIndex;
    }

    public ItemInfo(Item modelItem)
    {
        Id = modelItem.Id;
        Amount = modelItem.Amount;

        // Only a LootpackItem carries a lootpack id; any other item gets -1.
        var lootpackItem = modelItem as LootpackItem;
        LootpackIndex = lootpackItem != null ? lootpackItem.LootpackId : -1;
    }

    public ItemInfo(RandomValue randomItem)
    {
        Id = randomItem.Id;
        // Amount comes from UnityEngine.Random.Range over Min and Max. A reversed range, with Max
        // below Min, falls back to Min.
        if (randomItem.Max >= randomItem.Min)
        {
            Amount = UnityEngine.Random.Range(randomItem.Min, randomItem.Max);
        }
        else
        {
            Amount = randomItem.Min;
        }

        LootpackIndex = randomItem.LootpackId;
    }

    public ItemInfo(ItemInfoSaveGameRow saveGameRow)
    {
        Id = saveGameRow.Id;
        Amount = saveGameRow.Amount;
        LootpackIndex = saveGameRow.LootpackIndex;
    }

    public bool IsLootPack
    {
        get
        {
            return LootpackIndex != -1;
        }
    }

    /// <summary>
    /// Linear scan of the global database. Logs an error and returns null for an unknown id.
    /// </summary>
    public Item GetItemRefFromDB()
    {
        for (int i = 0; i < StaticTagFinder.ItemDatabase.Items.Count; i++)
        {
            Item item = StaticTagFinder.ItemDatabase.Items[i];
            if (item.Id == Id)
            {
                return item;
            }
        }
        Debug.LogError("Can't find item of id: " + Id);
        return null;
    }
}
