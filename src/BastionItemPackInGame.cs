/*
 * Runtime state of one bastion item pack: a name tag, display icons and items with amounts. It is
 * built from a configured pack, copied from another runtime pack, or restored from a save row.
 * TryAddItem moves an inventory item's amount into the matching slot. In pick-best packs it then
 * trims lower-valued items until the total fits the item's maximum and reports what it took.
 * RemoveItemsOfValue takes out whole pieces until a value is covered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class BastionItemPackInGame
{
    public string NameTag;
    public bool PickBestFromPack;
    public BastionItemInGame[] BastionItems;
    public bool UseIcon;
    public Sprite DefaultIcon;
    public Sprite ErrorIcon;
    public string ErrorIconTooltipTag;
    public Sprite GoodIcon;
    public string GoodIconTooltipTag;

    public BastionItemPackInGame() { }

    /// <summary>
    /// Items are rebuilt one by one with this pack as their parent, while icons and tooltip tags
    /// are shared references.
    /// </summary>
    public BastionItemPackInGame(BastionItemPackInGame source, BastionInitData initData)
    {
        NameTag = source.NameTag;
        PickBestFromPack = source.PickBestFromPack;
        BastionItems = new BastionItemInGame[source.BastionItems.Length];
        for (int i = 0; i < source.BastionItems.Length; i++)
        {
            var item = new BastionItemInGame(source.BastionItems[i], initData, this);
            BastionItems[i] = item;
        }
        UseIcon = source.UseIcon;
        DefaultIcon = source.DefaultIcon;
        ErrorIcon = source.ErrorIcon;
        ErrorIconTooltipTag = source.ErrorIconTooltipTag;
        GoodIcon = source.GoodIcon;
        GoodIconTooltipTag = source.GoodIconTooltipTag;
    }

    public BastionItemPackInGame(BastionItemPack itemPack, BastionInitData initData)
    {
        NameTag = itemPack.CategoryName;
        PickBestFromPack = itemPack.PickBestFromPack;
        BastionItems = new BastionItemInGame[itemPack.BastionItems.Count];
        for (int i = 0; i < itemPack.BastionItems.Count; i++)
        {
            var item = new BastionItemInGame(itemPack.BastionItems[i], initData, this);
            BastionItems[i] = item;
        }
        UseIcon = itemPack.UseIcon;
        DefaultIcon = itemPack.DefaultIcon;
        ErrorIcon = itemPack.ErrorIcon;
        ErrorIconTooltipTag = itemPack.ErrorIconTooltip;
        GoodIcon = itemPack.GoodIcon;
        GoodIconTooltipTag = itemPack.GoodIconTooltip;
    }

    /// <summary>
    /// A save row restores only the name, mode and items, each built from its row alone. Icons and
    /// tooltip tags stay at their defaults.
    /// </summary>
    public BastionItemPackInGame(BastionItemPackInGameSaveGameRow row)
    {
        NameTag = row.NameTag;
        PickBestFromPack = row.PickBestFromPack;
        BastionItems = new BastionItemInGame[row.BastionItems.Length];
        for (int i = 0; i < row.BastionItems.Length; i++)
        {
            BastionItems[i] = new BastionItemInGame(row.BastionItems[i]);
        }
    }

    /// <summary>
    /// Sorts a copy of the items by OnePieceValue, highest first. Values are scaled by 10 and
    /// truncated, so items less than 0.1 apart compare equal. After the given item it returns the
    /// first item with stock and a different value, or the item itself when there is none. Example:
    /// with values 3, 2 and 1 and the 2-value item empty, asking for the 3-value item returns the
    /// 1-value item. The item must be in this pack.
    /// </summary>
    private BastionItemInGame FindFirstWorseItemThan(BastionItemInGame item)
    {
        List<BastionItemInGame> BastionItemsBySpecifification = BastionItems.ToList();
        BastionItemsBySpecifification.Sort((x, y) => (int)((y.OnePieceValue * 10) - (x.OnePieceValue * 10)));
        var index = BastionItemsBySpecifification.FindIndex(x => x.Id == item.Id);
        if (index < BastionItemsBySpecifification.Count - 1)
        {
            for (int i = index + 1; i < BastionItemsBySpecifification.Count; i++)
            {
                var itemToCheck = BastionItemsBySpecifification[i];
                if (itemToCheck.Amount > 0 && item.OnePieceValue != itemToCheck.OnePieceValue)
                {
                    return itemToCheck;
                }
            }
        }
        return BastionItemsBySpecifification[index];
    }

    /// <summary>
    /// The returned list is filled only in pick-best mode. Fill mode always returns it empty.
    /// </summary>
    public List<ItemInfo> TryAddItem(Item item, bool removeItem = false)
    {
        List<ItemInfo> itemsChange = new List<ItemInfo>();

        if (PickBestFromPack)
        {
            for (int i = 0; i < BastionItems.Length; i++)
            {
                var comparedItem = BastionItems[i];

                if(comparedItem.Id == item.Id)
                {
                    // The combined amount is clamped to this item's MaxAmount; diff is the amount
                    // actually taken, for example 3 when 7 are stored, 5 are offered and the
                    // maximum is 10.
                    var amountToSet = Mathf.Clamp(item.Amount + comparedItem.Amount, 0, (int)comparedItem.MaxAmount);
                    var diff = amountToSet - comparedItem.Amount;
                    comparedItem.Amount = amountToSet;

                    var totalValue = BastionCalculator.GetTotalItemAmountForPack(this);

                    // Trimming repeats, and each pass asks for the first stocked item worth less
                    // than the added one. A drained item drops out of the search, so the next pass
                    // moves further down. When no such item remains, the added item itself is cut
                    // by what is left and the loop ends. Example: an excess of 4 with 3 in the
                    // first worse item empties it, then takes 1 from the next.
                    if(totalValue > comparedItem.MaxAmount) // check if we have too much resword from this add
                    {
                        var diffReword = (int)(totalValue - comparedItem.MaxAmount);
                        var itemToCompare = comparedItem;
                        while (diffReword > 0 && itemToCompare != null) // we want to remove leaviest item, or partialy leaviest
                        {
                            var firstWorseItem = FindFirstWorseItemThan(comparedItem);
                            if (firstWorseItem != null)
                            {
                                var prevAmount = firstWorseItem.Amount;
                                firstWorseItem.Amount = (int)Mathf.Clamp(firstWorseItem.Amount - diffReword, 0, firstWorseItem.MaxAmount);
                                var diffForItem = prevAmount - firstWorseItem.Amount;
                                diffReword -= diffForItem;

                                // Removals of the same item across passes add up into one ItemInfo
                                // entry.
                                if (itemsChange.Exists(x => x.Id == firstWorseItem.Id))
                                {
                                    var info = itemsChange.Find(x => x.Id == firstWorseItem.Id);
                                    info.Amount += diffForItem;
                                }
                                else
                                {
                                    var itemInfo = new ItemInfo() { Id = firstWorseItem.Id, Amount = diffForItem };
                                    itemsChange.Add(itemInfo);
                                }
                            }
                            itemToCompare = firstWorseItem != comparedItem ? firstWorseItem : null;
                        }
                    }

                    // The inventory stack loses diff, the amount placed before any trimming, and
                    // is removed from its inventory once it reaches zero or less.
                    if (removeItem)
                    {
                        item.Amount -= diff;
                        if (item.Amount <= 0)
                        {
                            item.InInventory.RemoveItemStack(item, false);
                        }
                    }
                }
            }
        }
        else // pick one and fill
        {
            for (int i = 0; i < BastionItems.Length; i++)
            {
                var comparedItem = BastionItems[i];

                if (comparedItem.Id == item.Id)
                {
                    // When taking from the inventory the cap is MaxAmount; otherwise it is
                    // GetMaxAmountNotCountingDependentItems. Example: 7 stored, 5 offered, cap 10
                    // gives a stored amount of 10, with 2 left in the stack.
                    var maxAmountToUse = removeItem ? (int)comparedItem.MaxAmount : comparedItem.GetMaxAmountNotCountingDependentItems();
                    var amountToSet = Mathf.Clamp(item.Amount + comparedItem.Amount, 0, maxAmountToUse);
                    var diff = amountToSet - comparedItem.Amount;
                    if (removeItem)
                    {
                        item.Amount -= diff;
                        if (item.Amount <= 0)
                        {
                            item.InInventory.RemoveItemStack(item, false);
                        }
                    }
                    comparedItem.Amount = amountToSet;
                }
            }
        }

        return itemsChange;
    }

    /// <summary>
    /// Linear search by id that returns null when the pack has no such item.
    /// </summary>
    public BastionItemInGame GetItemWithId(int id)
    {
        for (int i = 0; i < BastionItems.Length; i++)
        {
            if (BastionItems[i].Id == id)
            {
                return BastionItems[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The sign of value is ignored. Whole pieces are taken from items in array order, and each
    /// lowers the remainder by its OnePieceValue, so the last piece may overshoot. Example: value
    /// -5 against one item worth 2 with 4 pieces removes 3 pieces, leaving 1, and stops once the
    /// remainder reaches -1.
    /// </summary>
    public void RemoveItemsOfValue(float value)
    {
        var leftValueToRemove = Mathf.Abs(value);
        for (int i = 0; i < BastionItems.Length; i++)
        {
            var item = BastionItems[i];
            while (item.Amount > 0 && leftValueToRemove > 0)
            {
                item.Amount--;
                leftValueToRemove -= item.OnePieceValue;
            }
            if (leftValueToRemove < 0)
            {
                return;
            }
        }
    }
}
