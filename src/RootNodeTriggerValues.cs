/*
 * Evaluates configurable conditions that decide whether an expedition may be triggered for a group
 * of characters: items they carry, items in the common inventory and stat thresholds.
 * CanExpeditionBeTriggered is the entry point. CheckTriggerValues runs the item and stat checks
 * and combines their six results with AND or OR, depending on AllTriggersMustBeTrue. Each enabled
 * check overwrites its result, while a disabled one keeps its seeded value.
 */
using System.Collections.Generic;
using UnityEngine;

public class RootNodeTriggerValues : MonoBehaviour
{
    /// <summary>
    /// Skips every check and allows the expedition.
    /// </summary>
    public bool DisableChecking;
    public bool AllTriggersMustBeTrue;

    /// <summary>
    /// Governs both character item lists: true needs every listed item, false any one.
    /// </summary>
    public bool TrigerIfAllItemsTriggersAreTrue;
    public bool TriggerIfHaveItems;
    public List<ItemInfo> ItemsToHave;
    public bool TriggerIfDontHaveItems;
    public List<ItemInfo> ItemsToDontHave;

    /// <summary>
    /// Same all-or-any switch for the two common-inventory lists.
    /// </summary>
    public bool TrigerIfAllCommonInventoryhItemsTriggersAreTrue;
    public bool TriggerIfHaveItemsInCommonInventory;
    public List<ItemInfo> ItemsToHaveInCommonInventory;
    public bool TriggerIfDontHaveItemsInCommonInventory;
    public List<ItemInfo> ItemsToDontHaveInCommonInventory;

    /// <summary>
    /// Per stat, fails the whole stat check when no character passed that stat.
    /// </summary>
    public bool TriggerIfAllStatisticsValuesAreTrue;
    /// <summary>
    /// Fails the stat check as soon as any character misses any stat.
    /// </summary>
    public bool TriggerIfAllCharactersHaveProperStatistics;
    public bool TriggerIfStatLevelAreHigher;
    public List<Statistic> StatisticToExceed;
    public bool TriggerIfStatLevelAreLower;
    public List<Statistic> StatisticToBeHigher;


    public bool CanExpeditionBeTriggered(List<Character> characters)
    {
        if(DisableChecking)
        {
            return true;
        }
        return CheckTriggerValues(characters);
    }


    bool CheckTriggerValues(List<Character> characters)
    {
        // Seeding every result with AllTriggersMustBeTrue makes disabled checks neutral: true in
        // the AND chain, false in the OR chain. Example: OR mode with only TriggerIfHaveItems on
        // returns exactly what DoCharactersHaveItems returns.
        bool CharactersHaveItems = AllTriggersMustBeTrue;
        bool CharactersDontHaveItems = AllTriggersMustBeTrue;
        bool CommonInventoryHaveItems = AllTriggersMustBeTrue;
        bool CommonInventoryDontHaveItems = AllTriggersMustBeTrue;

        bool AllStatsAreExceeded = AllTriggersMustBeTrue;
        bool AllStatsAreLower = AllTriggersMustBeTrue;

        CheckItems(characters, ref CharactersHaveItems, ref CharactersDontHaveItems, ref CommonInventoryHaveItems, ref CommonInventoryDontHaveItems);

        CheckStats(characters, ref AllStatsAreExceeded, ref AllStatsAreLower);

        if (AllTriggersMustBeTrue)
        {
            return CharactersHaveItems && CharactersDontHaveItems
                && CommonInventoryHaveItems && CommonInventoryDontHaveItems
                && AllStatsAreExceeded && AllStatsAreLower;
        }
        else
        {
            return CharactersHaveItems || CharactersDontHaveItems
                || CommonInventoryHaveItems || CommonInventoryDontHaveItems
                || AllStatsAreExceeded || AllStatsAreLower;
        }
    }

    void CheckItems(List<Character> characters, ref bool CharactersHaveItems, ref bool CharactersDontHaveItems, ref bool CommonInventoryHaveItems, ref bool CommonInventoryDontHaveItems)
    {
        if (TriggerIfHaveItems)
        {
            CharactersHaveItems = DoCharactersHaveItems(characters);
        }
        if (TriggerIfDontHaveItems)
        {
            CharactersDontHaveItems = DoCharactersDontHaveItems(characters);
        }
        if (TriggerIfHaveItemsInCommonInventory)
        {
            CommonInventoryHaveItems = DoCommonInventoryHaveItems();
        }
        if (TriggerIfDontHaveItemsInCommonInventory)
        {
            CommonInventoryDontHaveItems = DoCommonInventoryDontHaveItems();
        }
    }

    void CheckStats(List<Character> characters, ref bool AllStatsAreExceeded, ref bool AllStatsAreLower)
    {
        if (TriggerIfStatLevelAreHigher)
        {
            AllStatsAreExceeded = DoAllCharacterStatsAreHigher(characters);
        }
        if (TriggerIfStatLevelAreLower)
        {
            AllStatsAreLower = DoAllCharacterStatsAreLower(characters);
        }
    }


    /// <summary>
    /// With TrigerIfAllItemsTriggersAreTrue, every item must be present; otherwise any one is
    /// enough. The loop's final return covers an empty list, which passes, and an OR-mode list where
    /// no item matched, which fails.
    /// </summary>
    bool DoCharactersHaveItems(List<Character> characters)
    {
        for (int i = 0; i < ItemsToHave.Count; i++)
        {
            ItemInfo item = ItemsToHave[i];
            CountItemOccurences(characters, item, out int itemAmmount, out bool haveThisItem);

            if(haveThisItem && itemAmmount >= item.Amount)
            {
                if (!TrigerIfAllItemsTriggersAreTrue)
                {
                    return true;
                }
            }
            else
            {
                if (TrigerIfAllItemsTriggersAreTrue)
                {
                    return false;
                }
            }
        }
        return TrigerIfAllItemsTriggersAreTrue || ItemsToHave.Count == 0;
    }

    /// <summary>
    /// An item counts as absent when nobody holds it or the group holds fewer than item.Amount in
    /// total; the all/any rule and the empty-list result mirror DoCharactersHaveItems. Example:
    /// Amount 3 with two held counts as absent.
    /// </summary>
    bool DoCharactersDontHaveItems(List<Character> characters)
    {
        for (int i = 0; i < ItemsToDontHave.Count; i++)
        {
            ItemInfo item = ItemsToDontHave[i];
            CountItemOccurences(characters, item, out int itemAmmount, out bool haveThisItem);

            if (!haveThisItem || itemAmmount < item.Amount)
            {
                if (!TrigerIfAllItemsTriggersAreTrue)
                {
                    return true;
                }
            }
            else
            {
                if (TrigerIfAllItemsTriggersAreTrue)
                {
                    return false;
                }
            }
        }
        return TrigerIfAllItemsTriggersAreTrue || ItemsToDontHave.Count == 0;
    }

    /// <summary>
    /// Same rule as DoCharactersHaveItems, checked against the common inventory under
    /// TrigerIfAllCommonInventoryhItemsTriggersAreTrue.
    /// </summary>
    bool DoCommonInventoryHaveItems()
    {
        for (int i = 0; i < ItemsToHaveInCommonInventory.Count; i++)
        {
            ItemInfo item = ItemsToHaveInCommonInventory[i];
            CountItemOccurencesInCommonInventory(item, out int itemAmmount, out bool haveThisItem);

            if (haveThisItem && itemAmmount >= item.Amount)
            {
                if (!TrigerIfAllCommonInventoryhItemsTriggersAreTrue)
                {
                    return true;
                }
            }
            else
            {
                if (TrigerIfAllCommonInventoryhItemsTriggersAreTrue)
                {
                    return false;
                }
            }
        }
        return TrigerIfAllCommonInventoryhItemsTriggersAreTrue || ItemsToHaveInCommonInventory.Count == 0;
    }

    /// <summary>
    /// Same rule as DoCharactersDontHaveItems, checked against the common inventory.
    /// </summary>
    bool DoCommonInventoryDontHaveItems()
    {
        for (int i = 0; i < ItemsToDontHaveInCommonInventory.Count; i++)
        {
            ItemInfo item = ItemsToDontHaveInCommonInventory[i];
            CountItemOccurencesInCommonInventory(item, out int itemAmmount, out bool haveThisItem);

            if (!haveThisItem || itemAmmount < item.Amount)
            {
                if (!TrigerIfAllCommonInventoryhItemsTriggersAreTrue)
                {
                    return true;
                }
            }
            else
            {
                if (TrigerIfAllCommonInventoryhItemsTriggersAreTrue)
                {
                    return false;
                }
            }
        }
        return TrigerIfAllCommonInventoryhItemsTriggersAreTrue || ItemsToDontHaveInCommonInventory.Count == 0;
    }

    /// <summary>
    /// Sums matching stack amounts character by character and stops once the running total reaches
    /// item.Amount, so the total may be partial but is still enough. Example: Amount 5, with the
    /// first character holding 3 and the second 4, gives 7, and later characters are not scanned.
    /// </summary>
    void CountItemOccurences(List<Character> characters, ItemInfo item, out int itemAmmount, out bool haveThisItem)
    {
        haveThisItem = false;
        itemAmmount = 0;
        for (int j = 0; j < characters.Count; j++)
        {
            CharacterEquipmentOld equipment = characters[j].Equipment;
            List<Item> itemsFromInventory = equipment.GetAllItemOfId(item.Id);
            if (itemsFromInventory.Count > 0)
            {
                haveThisItem = true;
                for (int k = 0; k < itemsFromInventory.Count; k++)
                {
                    itemAmmount += itemsFromInventory[k].Amount;
                }
                if (itemAmmount >= item.Amount)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sums every matching stack without an early stop; haveThisItem stays false only when no
    /// matching item exists.
    /// </summary>
    void CountItemOccurencesInCommonInventory(ItemInfo item, out int itemAmmount, out bool haveThisItem)
    {
        haveThisItem = false;
        itemAmmount = 0;
        List<Item> itemsFromInventory = StaticTagFinder.CommonInventory.Inventory.GetAllItemsOfId(item.Id);
        if (itemsFromInventory.Count > 0)
        {
            haveThisItem = true;
            for (int k = 0; k < itemsFromInventory.Count; k++)
            {
                itemAmmount += itemsFromInventory[k].Amount;
            }
        }
    }


    /// <summary>
    /// A stat counts as met for a character when that character's value is above stat.Quantity;
    /// equal or below fails. TriggerIfAllCharactersHaveProperStatistics makes any failing character
    /// end the check with false. An empty stat list or empty character list returns false.
    /// </summary>
    bool DoAllCharacterStatsAreHigher(List<Character> characters)
    {
        // Becomes true once any character beats any stat, so without the two strict flags, one
        // pass anywhere is enough.
        bool allStatsAreExceeded = false;

        for (int i = 0; i < StatisticToExceed.Count; i++)
        {
            Statistic stat = StatisticToExceed[i];
            bool statIsHigher = false;
            for (int j = 0; j < characters.Count; j++)
            {
                // Example: Quantity 5 against a value of 5 fails; against 6 it passes.
                if(stat.Quantity >= characters[j].Statistics.GetStatisticAccurateValue(stat.Name))
                {
                    if (TriggerIfAllCharactersHaveProperStatistics)
                    {
                        return false;
                    }
                    // else we check next character
                }
                else
                {
                    allStatsAreExceeded = true;
                    statIsHigher = true;
                }
            }
            // With TriggerIfAllStatisticsValuesAreTrue, a stat that no character passed ends the
            // check with false.
            if(!statIsHigher && TriggerIfAllStatisticsValuesAreTrue)
            {
                return false;
            }
        }
        return allStatsAreExceeded;
    }

    /// <summary>
    /// This uses StatisticToBeHigher with the opposite comparison: a stat passes when the character's
    /// value is below stat.Quantity.
    /// </summary>
    bool DoAllCharacterStatsAreLower(List<Character> characters)
    {
        // The flags keep the higher check's names, but here they mean that some character was
        // below the threshold.
        bool allStatsAreExceeded = false;

        for (int i = 0; i < StatisticToBeHigher.Count; i++)
        {
            Statistic stat = StatisticToBeHigher[i];
            bool statIsHigher = false;
            for (int j = 0; j < characters.Count; j++)
            {
                // Example: Quantity 5 against a value of 5 fails; against 4 it passes.
                if (stat.Quantity <= characters[j].Statistics.GetStatisticAccurateValue(stat.Name))
                {
                    if (TriggerIfAllCharactersHaveProperStatistics)
                    {
                        return false;
                    }
                    // else we check next character
                }
                else
                {
                    allStatsAreExceeded = true;
                    statIsHigher = true;
                }
            }
            if (!statIsHigher && TriggerIfAllStatisticsValuesAreTrue)
            {
                return false;
            }
        }
        return allStatsAreExceeded;
    }

}
