/*
 * Serializable data for bastion battles: the tuning for each battle result type (defender losses
 * with a chance, a soldier-loss range, morale, enemy power and next-battle shifts, and per-pack
 * item damage), plus the record of one fought battle. GetItemOrPackChangesForCategory filters a
 * result's pack changes by tab. BastionBattleResultData is rebuilt from a save row and collects
 * item changes through AddToChangedBattleItems, which keeps one entry per item id by summing
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BastionDefenderConsequence
{
    public float Chance;
    public int WoundedDefenders;
    public int SickDefenders;
    public int DeadDefenders;
}

[Serializable]
public class BastionItemChange
{
    public int ItemID;
    public int Change;
    /// <summary>
    /// The merge in BastionBattleResultData.AddToChangedBattleItems copies only ItemID and Change,
    /// so an entry it creates keeps ModifyMax false.
    /// </summary>
    public bool ModifyMax;

    public BastionItemChange()
    {
    }

    /// <summary>
    /// Restores a change from its save row by copying the three fields one to one.
    /// </summary>
    public BastionItemChange(BastionItemChangeSaveGameRow bastionItemChangeSaveGameRow)
    {
        this.ItemID = bastionItemChangeSaveGameRow.ItemID;
        this.Change = bastionItemChangeSaveGameRow.Change;
        this.ModifyMax = bastionItemChangeSaveGameRow.ModifyMax;
    }

    public BastionItemChange(int id, int change, bool modify)
    {
        this.ItemID = id;
        this.Change = change;
        this.ModifyMax = modify;
    }

}

[Serializable]
public class BastionItemOrCategoryChange
{
    public bool IsCategory;
    public int Id;
}
[Serializable]
public class BastionPackChange
{
    public BastionItemsTab BastionItemsTab;
    public List<BastionItemOrCategoryChange> ItemOrCategoryChanges;
    public List<int> PackIds;
    /// <summary>
    /// The editor ranges allow 0 to 999 for DamagedAmount and DestroyedAmount, while MaxChange
    /// alone may go negative (-999 to 999).
    /// </summary>
    [SiegeEditorGroup("BastionBattleSettings")]
    [SiegeEditorRange(0, 999, false)]
    public int DamagedAmount;
    [SiegeEditorGroup("BastionBattleSettings")]
    [SiegeEditorRange(0, 999, false)]
    public int DestroyedAmount;
    [SiegeEditorGroup("BastionBattleSettings")]
    [SiegeEditorRange(-999, 999, false)]
    public int MaxChange;
    public bool AddLossAtBattleTick;
}

[Serializable]
public class BastionBattleConsequencesData
{
    public BastionBattleConsequenceType BattleResult;
    public BastionDefenderConsequence[] DefenderConsequences;
    /// <summary>
    /// Defaults to 1; the editor slider runs 0 to 100 in steps of 5 and shows a percent sign.
    /// </summary>
    [SiegeEditorSlider(0, 100, granulation: 5, addPercentSymbol: true)]
    public float DeadSoldiers = 1f;
    [SiegeEditorGroup("BastionBattleResults")]
    [SiegeEditorRange(0, 100, false)]
    public int SoldiersLossValueMin;
    [SiegeEditorGroup("BastionBattleResults")]
    [SiegeEditorRange(0, 100, false)]
    public int SoldiersLossValueMax;
    [SiegeEditorGroup("BastionBattleResults")]
    [SiegeEditorRange(-100, 100, false)]
    public int MoraleChange;
    [SiegeEditorGroup("BastionBattleResults")]
    [SiegeEditorRange(-100, 100, false)]
    public int AdditionalEnemyPowerChange;
    [SiegeEditorGroup("BastionBattleResults")]
    [SiegeEditorRange(-100, 100, false)]
    public int NextBattleModifier;
    /// <summary>
    /// The integer Random.Range excludes its maximum, so Min 5 and Max 10 give 5 to 9. Equal bounds
    /// always give that value. Every read rolls again, so read it once and keep the result if the
    /// same loss must be used twice.
    /// </summary>
    public int SoldiersLoss { get { return UnityEngine.Random.Range(SoldiersLossValueMin, SoldiersLossValueMax); } }

    public List<BastionPackChange> ItemChanges;
    /// <summary>
    /// Only the Armament and Fortifications categories return entries, in list order, and they
    /// match on the pack's tab. Any other category returns an empty list. ItemChanges must not be
    /// null when one of those two categories is asked for.
    /// </summary>
    public List<BastionPackChange> GetItemOrPackChangesForCategory(BastionConsequenceCategory consequencesCategory)
    {
        List<BastionPackChange> changes = new List<BastionPackChange>();
        if (consequencesCategory == BastionConsequenceCategory.Armament)
        {
            for (int i = 0; i < ItemChanges.Count; i++)
            {
                if (ItemChanges[i].BastionItemsTab == BastionItemsTab.Armament)
                {
                    changes.Add(ItemChanges[i]);
                }
            }
        }
        else if (consequencesCategory == BastionConsequenceCategory.Fortifications)
        {
            for (int i = 0; i < ItemChanges.Count; i++)
            {
                if (ItemChanges[i].BastionItemsTab == BastionItemsTab.Fortifications)
                {
                    changes.Add(ItemChanges[i]);
                }
            }
        }
        return changes;
    }
}

[Serializable]
public class VictuallingConsequencesData
{
    public VictuallingDayConsequenceData[] VictuallingDayConsequences;
}

[Serializable]
public class VictuallingDayConsequenceData
{
    public int Day;
    public BastionDefenderConsequence[] DefenderConsequences;
}

[Serializable]
public class BastionBattleResultData
{
    public BastionConsequenceCategory BastionConsequenceCategory;
    public BastionBattleConsequenceType BattleResult;
    public int BattleId;
    public int Day;
    public int Hour;
    public int DeadDefenders;
    public int WoundedDefenders;
    public int SickDefenders;
    public float FortificationsChange;
    public float ArmamentChange;
    public int MoraleChange;
    public float CurrentMorale;
    public float VictuallingChange;
    public bool GameLostTooFewSoldiers;
    public bool GameLostTooFewHealthySoldiers;
    public bool GameLostDueToMorale;
    public bool EnemyFled;
    public List<BastionItemChange> ItemChanges;
    public int ResultDescriptionIndex;

    public BastionBattleResultData()
    {
    }

    public BastionBattleResultData(BastionBattleResultDataSaveGameRow battle)
    {
        // The row's BastionBattleConsequenceType field supplies the category, and further down the
        // row's CurrentLossPoints supplies CurrentMorale.
        this.BastionConsequenceCategory = battle.BastionBattleConsequenceType;
        this.BattleResult = battle.BattleResult;
        this.BattleId = battle.BattleId;
        this.Day = battle.Day;
        this.Hour = battle.Hour;
        this.DeadDefenders = battle.DeadDefenders;
        this.WoundedDefenders = battle.WoundedDefenders;
        this.SickDefenders = battle.SickDefenders;
        this.FortificationsChange = battle.FortificationsChange;
        this.ArmamentChange = battle.ArmamentChange;
        this.MoraleChange = battle.MoraleChange;
        this.CurrentMorale = battle.CurrentLossPoints;
        this.VictuallingChange = battle.VictuallingChange;
        this.GameLostTooFewSoldiers = battle.GameLostTooFewSoldiers;
        this.GameLostTooFewHealthySoldiers = battle.GameLostTooFewHealthySoldiers;
        this.GameLostDueToMorale = battle.GameLostDueToMorale;
        this.EnemyFled = battle.EnemyFled;
        // Always creates a list, empty when the row has none, so AddToChangedBattleItems can run
        // on a loaded result. The parameterless constructor leaves ItemChanges null, so callers
        // must assign it before adding changes.
        this.ItemChanges = new List<BastionItemChange>();
        if(battle.ItemChanges != null)
        {
            for (int i = 0; i < battle.ItemChanges.Count; i++)
            {
                this.ItemChanges.Add(new BastionItemChange(battle.ItemChanges[i]));
            }
        }
        this.ResultDescriptionIndex = battle.ResultDescriptionIndex;
    }

    public bool GameLost
    {
        // True when any one of the three loss flags is set.
        get { return GameLostTooFewSoldiers || GameLostTooFewHealthySoldiers || GameLostDueToMorale; }
    }

    public void AddToChangedBattleItems(BastionItemChange itemChange)
    {
        AddToChangedBattleItems(new List<BastionItemChange>() { itemChange });
    }

    /// <summary>
    /// For each incoming change, an existing entry with the same ItemID absorbs its Change;
    /// otherwise a fresh copy is added, so the caller's object is never stored or mutated. Example:
    /// with {5,-2} stored, adding {5,-3} and {7,1} leaves {5,-5} and {7,1}. Duplicate ids within
    /// one call fold together, because the copy added first is found on the next iteration.
    /// </summary>
    public void AddToChangedBattleItems(List<BastionItemChange> itemChangesToAdd)
    {
        for (int i = 0; i < itemChangesToAdd.Count; i++)
        {
            var itemChange = itemChangesToAdd[i];
            var changed = ItemChanges.Find(x => x.ItemID == itemChange.ItemID);
            if (changed != null)
            {
                changed.Change += itemChange.Change;
            }
            else
            {
                ItemChanges.Add(new BastionItemChange() { Change = itemChange.Change, ItemID = itemChange.ItemID });
            }
        }
    }
}
