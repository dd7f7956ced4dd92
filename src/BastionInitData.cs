/*
 * Bastion tuning: morale bands, enemy flight, scouting levels, starting garrison and recovery,
 * battle spacing, bombardment ambience and victualling thresholds, plus item packs, consequence
 * tables and the ordered attack list. Its lookups resolve item values by id, packs by tab,
 * victualling consequences by day, and the attack that follows the last one fought. GetNextAttack
 * reads bastion state from the editor or the game manager when none is passed. GetCopy returns an
 * independent copy through an XML round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class BastionInitData
{
    [SiegeEditorGroup("BastionMorale")]
    [SiegeEditorRange(1, 100, false)]
    public int MaxHighMorale;
    [SiegeEditorGroup("BastionMorale")]
    [SiegeEditorRange(1, 100, false)]
    public int MaxMediumMorale;
    [SiegeEditorGroup("BastionMorale")]
    [SiegeEditorRange(1, 100, false)]
    public int MaxLowMorale;
    [SiegeEditorGroup("BastionMorale")]
    [SiegeEditorRange(1, 100, false)]
    public int StartMorale;

    [SiegeEditorGroup("BastionEnemyFlee")]
    [SiegeEditorRange(0, 999, false)]
    public int EnemyStrengthValueTreshold;
    [SiegeEditorGroup("BastionEnemyFlee")]
    [SiegeEditorRange(0f, 100f, false)]
    public float EnemyStrengthPercentLoss;
    [SiegeEditorGroup("BastionEnemyFlee")]
    [SiegeEditorRange(-100, 100, false)]
    public int MoraleChange;
    [SiegeEditorGroup("BastionEnemyFlee")]
    public int NextBattleModifier = 5;

    [SiegeEditorGroup("BastionScouting")]
    [SiegeEditorRange(0, 10, false)]
    public int LevelToSeeDayOfAttack;
    [SiegeEditorGroup("BastionScouting")]
    [SiegeEditorRange(0, 10, false)]
    public int LevelToSeeStrengthOfAttack;
    [SiegeEditorGroup("BastionScouting")]
    [SiegeEditorRange(0, 10, false)]
    public int LevelToSeeTrebuchetHints1;
    [SiegeEditorGroup("BastionScouting")]
    [SiegeEditorRange(0, 10, false)]
    public int LevelToSeeTrebuchetHints2;

    [SiegeEditorGroup("BastionGarrison")]
    [SiegeEditorRange(1, 100, false)]
    public int HealthyDefendersStartNumber;
    [SiegeEditorGroup("BastionGarrison")]
    [SiegeEditorRange(0, 100, false)]
    public int WoundedDefendersStartNumber;
    [SiegeEditorGroup("BastionGarrison")]
    [SiegeEditorRange(0, 100, false)]
    public int SickDefendersStartNumber;
    [SiegeEditorGroup("BastionGarrison")]
    [SiegeEditorRange(0, 100, false)]
    public int DaysToDefenderAutorecover;
    [SiegeEditorGroup("BastionGarrison")]
    [SiegeEditorRange(0, 100, false)]
    public int ChanceForDefenderAutorecover;
    [SiegeEditorGroup("BastionGarrison")]
    [SiegeEditorRange(1, 100, false)]
    public float MinimalDefendersNumber;
    [SiegeEditorGroup("BastionGarrison")]
    [SiegeEditorRange(0, 10, false)]
    public int LosesToMakeSummaryEntrance;

    public int MinDelayBetweenBattles;
    public int MaxDelayBetweenBattles;
    public int NGPlusRarelyModifier;
    public int NGPlusOftenModifier;

    [SiegeEditorRange(-100, 100, false)] public int BigVictoryThreshold;
    [SiegeEditorRange(-100, 100, false)] public int BigLossThreshold;

    [SiegeEditorGroup("BastionBombardmentAmbienthots")]
    [SiegeEditorRange(0, 10, false)]
    public int AmbientStonesBombardmentMin;
    [SiegeEditorGroup("BastionBombardmentAmbienthots")]
    [SiegeEditorRange(0, 10, false)]
    public int AmbientStonesBombardmentMax;
    [SiegeEditorGroup("BastionBombardmentAmbienthots")]
    [SiegeEditorRange(0, 100, false)]
    public int AmbientArrowShots;

    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorRange(1, 1000, false)]
    public float MaxVictuallingPointsPerDefender;
    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorRange(-100, 0, false)]
    public float DailyPointsConsumptionPerDefender;
    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorSlider(0, 100, 5, addPercentSymbol: true)]
    public float CriticalLevel;
    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorSlider(0, 100, 5, addPercentSymbol: true)]
    public float AbundantLevel;
    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorRange(1, 100, false)]
    public int DaysToStartPenalty;
    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorRange(1, 100, false)]
    public int DaysOfPenaltyPersisting;
    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorRange(1, 100, false)]
    public int DaysToDrawSickDefenders;
    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorRange(-100, 0, false)]
    public int PenaltyMoraleChange;
    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorRange(1, 100, false)]
    public int DaysToStartReward;
    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorRange(1, 100, false)]
    public int DaysOfRewardPersisting;
    [SiegeEditorGroup("BastionVictualling")]
    [SiegeEditorRange(1, 100, false)]
    public int RewardMoraleChange;

    /// <summary>
    /// The three pack lists start empty, so the value lookups work on a fresh instance.
    /// BattleConsequences, Bombardments and Attacks stay null until assigned, and the attack
    /// lookups throw before then.
    /// </summary>
    public List<BastionItemPack> FortificationItemPacks = new List<BastionItemPack>();
    public List<BastionItemPack> ArmamentItemPacks = new List<BastionItemPack>();
    public List<BastionItemPack> VictuallingItemPacks = new List<BastionItemPack>();
    public List<BastionBattleConsequencesData> BattleConsequences;
    public List<BastionBombardmentAttackData> Bombardments;
    public List<BastionAttack> Attacks;
    public VictuallingConsequencesData LowVictuallingPenalty;
    public VictuallingConsequencesData GoodVictuallingReward;

    /// <summary>
    /// The bands are low 1..MaxLowMorale, medium MaxLowMorale+1..MaxMediumMorale and high
    /// MaxMediumMorale+1..MaxHighMorale, with MinMorale fixed at 0. Example: 30, 70 and 100 give
    /// low 1-30, medium 31-70, high 71-100 and min 0.
    /// </summary>
    public int MinMorale { get { return LowMoraleMin - 1; } }
    public int MaxMorale { get { return MaxHighMorale; } }
    public int HighMoraleMin { get { return MaxMediumMorale + 1; } }
    public int MediumMoraleMin { get { return MaxLowMorale + 1; } }
    public int LowMoraleMin { get { return 1; } }
    /// <summary>
    /// Starting garrison size: healthy, wounded and sick defenders summed.
    /// </summary>
    public int TotalDefendersAtStart { get { return HealthyDefendersStartNumber + WoundedDefendersStartNumber + SickDefendersStartNumber; } }

    /// <summary>
    /// Returns the value of the first matching item, with packs and items scanned in list order. An
    /// id that is missing returns 0, the same as an item whose value is zero.
    /// </summary>
    public float GetArmamentItemValueForItemWithId(int id)
    {
        for (int i = 0; i < ArmamentItemPacks.Count; i++)
        {
            var pack = ArmamentItemPacks[i];
            for (int j = 0; j < pack.BastionItems.Count; j++)
            {
                if (pack.BastionItems[j].ItemID == id)
                {
                    return pack.BastionItems[j].Value;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so changes to it alter this configuration. An
    /// unknown tab logs an error and returns null.
    /// </summary>
    public List<BastionItemPack> GetItemPacksForTab(BastionItemsTab tab)
    {
        if (tab == BastionItemsTab.Armament)
        {
            return ArmamentItemPacks;
        }

        if (tab == BastionItemsTab.Fortifications)
        {
            return FortificationItemPacks;
        }

        if (tab == BastionItemsTab.Victualling)
        {
            return VictuallingItemPacks;
        }

        Debug.LogError("Can't find pack " + tab);
        return null;
    }

    /// <summary>
    /// The same first-match search as the armament lookup, over fortification packs, with 0 when
    /// the id is not found.
    /// </summary>
    public float GetResourceItemValueForItemWithId(int id)
    {
        for (int i = 0; i < FortificationItemPacks.Count; i++)
        {
            var pack = FortificationItemPacks[i];
            for (int j = 0; j < pack.BastionItems.Count; j++)
            {
                if (pack.BastionItems[j].ItemID == id)
                {
                    return pack.BastionItems[j].Value;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Takes the value from the item database. A food component gives FeedValue and takes priority
    /// over a drink's ThirstRegen; an item with neither gives 0.
    /// </summary>
    public float GetVictuallingItemValueForItemWIthId(int id)
    {
        var item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(id);
        ItemComponentBase itemComponentBase;
        if (item.HasComponent(ItemComponentType.Food, out itemComponentBase))
        {
            var food = itemComponentBase as ItemComponentFood;
            return food.FeedValue;
        }
        else if (item.HasComponent(ItemComponentType.Drink, out itemComponentBase))
        {
            var drink = itemComponentBase as ItemComponentDrink;
            return drink.ThirstRegen;
        }

        return 0;
    }

    /// <summary>
    /// An exact Day match wins. Past the last entry's day, the last entry is reused, so the final
    /// level persists. Any other day, before the first entry or in a gap, gives null. Only the last
    /// entry is checked for the overflow, so entries must be in ascending Day order. Example: with
    /// days 1, 3 and 5, day 3 gives entry 3, day 7 gives entry 5 and day 2 gives null.
    /// </summary>
    public VictuallingDayConsequenceData GetVictuallingConsequenceDataForDay(int day, bool isReward)
    {
        var bastionInitVictualingConsequences = isReward ? GoodVictuallingReward : LowVictuallingPenalty;
        for (int i = 0; i < bastionInitVictualingConsequences.VictuallingDayConsequences.Length; i++)
        {
            if (bastionInitVictualingConsequences.VictuallingDayConsequences[i].Day == day)
            {
                return bastionInitVictualingConsequences.VictuallingDayConsequences[i];
            }
        }
        if (bastionInitVictualingConsequences.VictuallingDayConsequences.Length > 0 && day > bastionInitVictualingConsequences.VictuallingDayConsequences[bastionInitVictualingConsequences.VictuallingDayConsequences.Length - 1].Day)
        {
            return bastionInitVictualingConsequences.VictuallingDayConsequences[bastionInitVictualingConsequences.VictuallingDayConsequences.Length - 1];
        }
        return null;
    }

    /// <summary>
    /// Wraps the id in a temporary BastionData so the main overload's search applies unchanged.
    /// </summary>
    public BastionAttack GetNextAttack(int lastBattleId)
    {
        BastionData data = new BastionData();
        data.LastAttackId = lastBattleId;
        return GetNextAttack(data);
    }

    public BastionAttack GetAttackWithId(int battleId)
    {
        var attack = Attacks.Find(x => x.Id == battleId);
        return attack;
    }

    /// <summary>
    /// The attack after the one whose Id equals LastAttackId is returned, in list order; after the
    /// last attack the result is null. When no attack matches, as before any battle, the first
    /// attack is returned, and an empty list gives null.
    /// </summary>
    public BastionAttack GetNextAttack(BastionData bastionData = null)
    {
        if (bastionData == null)
        {
            if (SiegeEditorMainController.IsEditor)
            {
                bastionData = EditorSTF.UiEditorManager._UiBastionEditor.BastionData;
            }
            else
            {
                bastionData = StaticTagFinder.BastionManager.CurrentData;
            }
        }

        var curSequence = Attacks.Find(x => x.Id == bastionData.LastAttackId);
        if (curSequence != null)
        {
            var index = Attacks.IndexOf(curSequence);
            if (index < Attacks.Count)
            {
                if (index + 1 < Attacks.Count)
                {
                    return Attacks[index + 1];

                }
                return null;
            }
            return null;

        }
        else if (Attacks.Count > 0)
        {
            return Attacks[0];
        }
        return null;
    }

    /// <summary>
    /// Once the trebuchet is unlocked, the cap is LevelToSeeTrebuchetHints2. Before that it is the
    /// higher of the day and strength levels: for example 2 and 4 give 4.
    /// </summary>
    public int GetMaxScouting()
    {
        if (StaticTagFinder.BastionManager.TrebuchetUnlocked)
        {
            return LevelToSeeTrebuchetHints2;
        }
        else
        {
            return Mathf.Max(LevelToSeeDayOfAttack, LevelToSeeStrengthOfAttack);
        }
    }

    /// <summary>
    /// Serializes to memory, rewinds, and deserializes, so the result shares no lists or objects
    /// with this instance. Only members the XmlSerializer handles are carried over.
    /// </summary>
    public BastionInitData GetCopy()
    {
        using (var stream = new MemoryStream())
        {
            var serializer = new XmlSerializer(typeof(BastionInitData));
            serializer.Serialize(stream, this);
            stream.Position = 0;
            var o = (BastionInitData)serializer.Deserialize(stream);
            return o;
        }
    }
}
