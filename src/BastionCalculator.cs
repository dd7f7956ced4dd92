/*
 * Computes totals for bastion item packs and answers yes/no questions about bastion state and
 * about item-delivery requirements. Each pack is valued in one of two ways: a plain sum over all
 * its items, or a pick-best mode that ranks items by OnePieceValue and counts them best-first
 * until a cap from GetMaxAmountCountingDefenders runs out. The public totals loop over pack arrays
 * and hand each pack to these per-pack methods. The requirement check first turns item lists into
 * id-to-amount dictionaries and then compares them. Every member is static and keeps no state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class BastionCalculator
{
    /// <summary>
    /// Adds up GetMaxPackValue over every pack in the array; an empty array gives 0.
    /// </summary>
    public static float GetTotalMaxValueForPacks(BastionItemPackInGame[] packs, BastionInitData initData, BastionData currentData)
    {
        float maxValue = 0;

        for (int i = 0; i < packs.Length; i++)
        {
            float packValue = GetMaxPackValue(packs[i], initData, currentData);
            maxValue += packValue;
        }

        return maxValue;
    }

    /// <summary>
    /// A pick-best pack is worth its single highest MaxAmountValue. Otherwise it is worth the sum
    /// of all of them. An empty pack yields 0 in both cases, because a pick-best pack with no
    /// items falls through to the sum.
    /// </summary>
    public static float GetMaxPackValue(BastionItemPackInGame pack, BastionInitData initData, BastionData currentData)
    {
        float sum = 0;

        float maxItemValue = 0;
        int bestItemIndex = 0;
        for (int i = 0; i < pack.BastionItems.Length; i++)
        {
            // The strict comparison lets the earliest of several equal maxima win. An item whose
            // MaxAmountValue is 0 or less is never picked, so if every item is like that, index 0
            // is kept.
            if (pack.BastionItems[i].MaxAmountValue > maxItemValue)
            {
                maxItemValue = pack.BastionItems[i].MaxAmountValue;
                bestItemIndex = i;
            }

            sum += pack.BastionItems[i].MaxAmountValue;
        }

        if (pack.PickBestFromPack && pack.BastionItems.Length > 0)
        {
            return pack.BastionItems[bestItemIndex].MaxAmountValue;
        }
        else
        {
            return sum;
        }
    }

    public static float GetCurrentValueForPack(BastionItemPackInGame pack, bool useLossValue = false, bool useProgressBarValue = false)
    {
        // This early return guards the read of BastionItems[0] further down.
        if (pack.BastionItems.Length == 0) return 0;

        float currentValue = 0;

        if (pack.PickBestFromPack)
        {
            var items = pack.BastionItems.ToList();
            // Sorts by OnePieceValue, highest first. The value difference is scaled by 10 and
            // truncated to int, so items less than 0.1 apart compare as equal: 2.35 vs 2.30 gives
            // (int)0.5 = 0. List.Sort is unstable, so such ties may end up in either order.
            items.Sort((x, y) => (int)(y.OnePieceValue * 10 - x.OnePieceValue * 10));

            // The cap comes from BastionItems[0] of the unsorted array, not from items[0] of the
            // sorted copy.
            int maxDefendersRelatedAmount = (int)pack.BastionItems[0].GetMaxAmountCountingDefenders();

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];

                // Trace with a cap of 10 and sorted amounts 6 then 8. The 6 fits and adds its full
                // value, leaving a cap of 4. The 8 is clamped to 4 and adds its unclamped value
                // times 4/8. The cap then drops to -4 and the walk stops. An item with Amount 0
                // clamps to 0 and takes the full-value branch, so the division below never has a
                // zero divisor.
                int requiredAmount = Mathf.Clamp(item.Amount, 0, maxDefendersRelatedAmount);

                if (requiredAmount == item.Amount)
                {
                    currentValue += useProgressBarValue ?
                        item.GetValueForPorgressBar() : item.GetValue(useLossValue);
                }
                else
                {
                    // In progress-bar mode useLossValue is ignored in both branches.
                    if (useProgressBarValue)
                    {
                        currentValue += item.GetValueForPorgressBar() * ((float)requiredAmount / item.Amount);
                    }
                    else
                    {
                        currentValue += item.GetNotClampedValue(useLossValue) * ((float)requiredAmount / item.Amount);
                    }
                }

                maxDefendersRelatedAmount -= item.Amount;

                if (maxDefendersRelatedAmount <= 0)
                {
                    return currentValue;
                }
            }

            return currentValue;
        }
        else
        {
            // Outside pick-best mode no cap applies, and every item adds its whole value.
            for (int i = 0; i < pack.BastionItems.Length; i++)
            {
                var item = pack.BastionItems[i];

                currentValue += useProgressBarValue ? 
                    item.GetValueForPorgressBar() : item.GetValue(useLossValue);
            }

            return currentValue;
        }
    }

    /// <summary>
    /// Adds up the loss-modifier value of each pack, using the capped walk for pick-best packs.
    /// </summary>
    public static float GetTotalCurrentLossModifiersValueForPacks(BastionItemPackInGame[] packs)
    {
        float currentValue = 0;

        for (int i = 0; i < packs.Length; i++)
        {
            var pack = packs[i];

            currentValue += GetCurrentLossModifierValueForPack(pack);
        }

        return currentValue;
    }

    /// <summary>
    /// Same capped, best-first walk as GetCurrentValueForPack, limited to items that modify soldier
    /// loss. An empty pack returns 0 before the pick-best branch reads BastionItems[0].
    /// </summary>
    private static float GetCurrentLossModifierValueForPack(BastionItemPackInGame pack)
    {
        if (pack.BastionItems.Length == 0) return 0;

        float currentValue = 0;

        if (pack.PickBestFromPack)
        {
            var items = pack.BastionItems.ToList();
            // only modify loss items matter
            items.RemoveAll(x => !x.ModifySoldiersLossValue);

            items.Sort((x, y) => (int)(y.OnePieceValue * 10 - x.OnePieceValue * 10));

            // The cap is still read from the unfiltered array, even when that first item was
            // removed by the filter above.
            int maxDefendersRelatedAmount = (int)pack.BastionItems[0].GetMaxAmountCountingDefenders();

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];

                int requiredAmount = Mathf.Clamp(item.Amount, 0, maxDefendersRelatedAmount);

                if (requiredAmount == item.Amount)
                {
                    // Uses GetModifyLossValue for whole amounts and GetNotClampedLossModifyValue,
                    // scaled by the fraction, for a partial amount, mirroring GetValue and
                    // GetNotClampedValue in GetCurrentValueForPack.
                    currentValue += item.GetModifyLossValue();
                }
                else
                {
                    currentValue += item.GetNotClampedLossModifyValue() * ((float)requiredAmount / item.Amount);
                }

                maxDefendersRelatedAmount -= item.Amount;

                if (maxDefendersRelatedAmount <= 0)
                {
                    return currentValue;
                }
            }

            return currentValue;
        }
        else
        {
            for (int i = 0; i < pack.BastionItems.Length; i++)
            {
                var item = pack.BastionItems[i];

                currentValue += item.GetModifyLossValue();
            }

            return currentValue;
        }
    }

    /// <summary>
    /// Sums Amount for the given item and every item sorted after it by OnePieceValue. The item is
    /// located by Id after the sort, and the loop starts at the index FindIndex returns, so the
    /// item must be in the pack. Items tied with it under the truncated comparison may land on
    /// either side of it.
    /// </summary>
    public static float GetAmountForItemAndAllWorseItemsInPack(BastionItemPackInGame pack, BastionItemInGame item)
    {
        var items = pack.BastionItems.ToList();
        items.Sort((x, y) => (int)(y.OnePieceValue * 10 - x.OnePieceValue * 10));

        int bestItemIndex = items.FindIndex(x => x.Id == item.Id);

        float amount = 0f;

        for (int i = bestItemIndex; i < items.Count; i++)
        {
            amount += items[i].Amount;
        }

        return amount;
    }

    /// <summary>
    /// Plain sum of Amount over the pack, with no cap and no ordering; an empty pack gives 0.
    /// </summary>
    public static float GetTotalItemAmountForPack(BastionItemPackInGame pack)
    {
        float total = 0;

        for (int i = 0; i < pack.BastionItems.Length; i++)
        {
            total += pack.BastionItems[i].Amount;
        }

        return total;
    }

    /// <summary>
    /// Same sum, but skips every item whose Id equals excludedItemId.
    /// </summary>
    public static float GetTotalItemAmountForPack(BastionItemPackInGame pack, int excludedItemId)
    {
        float total = 0;

        for (int i = 0; i < pack.BastionItems.Length; i++)
        {
            if(pack.BastionItems[i].Id != excludedItemId)
                total += pack.BastionItems[i].Amount;
        }

        return total;
    }

    /// <summary>
    /// Leaves the progress-bar flag false, so each pack is valued with GetValue or
    /// GetNotClampedValue.
    /// </summary>
    public static float GetTotalCurrentValueForPacks(BastionItemPackInGame[] packs, bool useLossValue = false)
    {
        float currentValue = 0;

        for (int i = 0; i < packs.Length; i++)
        {
            currentValue += GetCurrentValueForPack(packs[i], useLossValue);
        }

        return currentValue;
    }

    public static float GetTotalProgressBarValueForPacks(BastionItemPackInGame[] packs)
    {
        float currentValue = 0;

        for (int i = 0; i < packs.Length; i++)
        {
            // useLossValue is passed as false, but progress-bar mode ignores it anyway.
            currentValue += GetCurrentValueForPack(packs[i], false, true);
        }

        return currentValue;
    }

    public static bool CheckIfAnyHealingItemIsPlacedAndNeeded(Inventory inventory, BastionData bastionData)
    {
        // True when a wound-healing item is in the inventory and at least one wounded defender is
        // not being healed. Sickness is checked the same way next, so one match of either kind is
        // enough.
        if (inventory.HaveAnyItemWithComponent(ItemComponentType.HealWounds) &&
            bastionData.GetWoundedNotHealingDefenders().Count > 0)
        {
            return true;
        }

        if (inventory.HaveAnyItemWithComponent(ItemComponentType.HealSickness) &&
            bastionData.GetSickNotHealingDefenders().Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Packs from both states are joined in the same fixed order (fortifications, armament,
    /// victualling) and then compared position by position, not by Id.
    /// </summary>
    public static bool CheckIfAnyItemAmountChanged(BastionData first, BastionData second)
    {
        var itemPacks = new List<BastionItemPackInGame>();
        itemPacks.AddRange(first.FortificationsItemPacks);
        itemPacks.AddRange(first.ArmamentItemPacks);
        itemPacks.AddRange(first.VictuallingItemPacks);

        var itemPacks2 = new List<BastionItemPackInGame>();
        itemPacks2.AddRange(second.FortificationsItemPacks);
        itemPacks2.AddRange(second.ArmamentItemPacks);
        itemPacks2.AddRange(second.VictuallingItemPacks);

        // When the pack counts differ, an error is logged and false is returned, which callers
        // cannot tell apart from "nothing changed".
        if (itemPacks.Count != itemPacks2.Count)
        {
            Debug.LogError("[Bastion] Can't compare items in packs");
            return false;
        }

        for (int i = 0; i < itemPacks.Count; i++)
        {
            // The inner bound comes from the first state's pack, so the matching pack in the
            // second state needs at least that many items.
            for (int j = 0; j < itemPacks[i].BastionItems.Length; j++)
            {
                // Compares GetClampedAmountByMaxAmount results, not raw Amount. The first
                // differing pair returns true.
                if (itemPacks[i].BastionItems[j].GetClampedAmountByMaxAmount() !=
                    itemPacks2[i].BastionItems[j].GetClampedAmountByMaxAmount())
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static bool CheckIfItemExceededMaxAmountAfterChange(Item item, int change, BastionData first, BastionData second)
    {
        var firstItem = first.FindBastionItem(item.Id);
        // An item not found in the first state counts as not exceeded. When it is found, the
        // second state is expected to hold it as well.
        if (firstItem == null) return false;

        var secondItem = second.FindBastionItem(item.Id);

        // Adds the change to the first state's raw Amount and tests it against the second state's
        // clamped amount.
        if (firstItem.Amount + change > secondItem.GetClampedAmountByMaxAmount())
            return true;

        return false;
    }

    public static bool CheckItemOwnedRequirement(RelationshipOfOrder relationShipOfOrder, List<ItemInfo> itemsRequired, List<ItemInfo> itemsSentToday)
    {
        // HigherThanOrExactly needs at least the required amount of each required id. An empty
        // requirement list passes.
        if(relationShipOfOrder == RelationshipOfOrder.HigherThanOrExactly)
        {
            if (HaveEveryItemFromList(itemsRequired, itemsSentToday)) return true;
        }
        else if (relationShipOfOrder == RelationshipOfOrder.Exactly)
        {
            if (HaveExactlyEveryItemFromList(itemsRequired, itemsSentToday)) return true;
        }
        else if (relationShipOfOrder == RelationshipOfOrder.LowerThan)
        {
            // LowerThan is the plain negation of the check above, so it passes as soon as any one
            // required id is missing or short.
            if (!HaveEveryItemFromList(itemsRequired, itemsSentToday)) return true;
        }
        else if (relationShipOfOrder == RelationshipOfOrder.Any)
        {
            // Any passes only when every required id has at least one sent entry with Amount above
            // 0. The amounts required are ignored, and an empty list passes. An unlisted
            // relationship value falls through to false.
            bool result = true;

            for (int i = 0; i < itemsRequired.Count; i++)
            {
                if (!SentAnyItemWithId(itemsRequired[i].Id, itemsSentToday)) result = false;
            }

            if (result) return true;
        }

        return false;
    }

    private static bool SentAnyItemWithId(int id, List<ItemInfo> itemsSentToBastion)
    {
        return itemsSentToBastion.Exists(x => x.Id == id && x.Amount > 0);
    }

    /// <summary>
    /// Only the required ids are checked, and each summed amount must match exactly. Extra ids
    /// among the sent items are ignored: required {3:2} against sent {3:2, 7:5} passes.
    /// </summary>
    private static bool HaveExactlyEveryItemFromList(List<ItemInfo> neededItems, List<ItemInfo> itemsSentToBastion)
    {
        var neededItemsDict = CreateDictFromItemInfo(neededItems);
        var sentItemsDict = CreateDictFromItemInfo(itemsSentToBastion);

        foreach (var neededItem in neededItemsDict)
        {
            if (sentItemsDict.ContainsKey(neededItem.Key))
            {
                if (sentItemsDict[neededItem.Key] != neededItem.Value)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    private static bool HaveEveryItemFromList(List<ItemInfo> neededItems, List<ItemInfo> itemsSentToBastion)
    {
        var neededItemsDict = CreateDictFromItemInfo(neededItems);
        var sentItemsDict = CreateDictFromItemInfo(itemsSentToBastion);

        foreach (var neededItem in neededItemsDict)
        {
            if (sentItemsDict.ContainsKey(neededItem.Key))
            {
                // Having more than the needed amount is accepted; only a shortfall fails.
                if (sentItemsDict[neededItem.Key] < neededItem.Value)
                {
                    return false; // this item doesnt have enough amount
                }
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Merges duplicate ids by adding their amounts: entries (5,2) and (5,3) become {5:5}. This way
    /// split deliveries count toward a single requirement.
    /// </summary>
    private static Dictionary<int, int> CreateDictFromItemInfo(List<ItemInfo> items)
    {
        Dictionary<int, int> dict = new Dictionary<int, int>();

        for (int i = 0; i < items.Count; i++)
        {
            ItemInfo item = items[i];
            if(!dict.ContainsKey(item.Id))
            {
                dict.Add(item.Id, item.Amount);
            }
            else
            {
                dict[item.Id] += item.Amount;
            }
        }

        return dict;
    }

    /// <summary>
    /// Negative chances count as 0 and are never subtracted: values 0.3, -0.2 and 0.5 add up to
    /// 0.8.
    /// </summary>
    public static float GetTotalBombardmentChance(BombardmentChance[] chances)
    {
        float newValue = 0;
        for (int i = 0; i < chances.Length; i++)
        {
            newValue += Mathf.Clamp(chances[i].Value, 0, float.MaxValue);
        }
        return newValue;
    }
}
