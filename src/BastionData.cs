/*
 * Holds the saved state of a besieged bastion (day, scouting, morale, enemy power, battle timing,
 * victualling states, defenders and item packs) and the rules that change it. It is built fresh
 * from init data, which also filters and adjusts that data's attack list. It can also be restored
 * from a save row or copied from another instance, and every one of these paths links in-game
 * items to their init entries through SetItemDependencies. Most init data is read through the
 * _initData property, which switches between editor mod data and the bastion manager. Pacing,
 * morale, scouting and victualling methods update the fields in place, while ApplyChanges feeds an
 * inventory into the packs and heals defenders.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.PlayerLoop;

//data which is saved to saveGame
[Serializable]
public class BastionData
{
    /// <summary>
    /// Leaves every field at its default, so the defender list, pack arrays and victualling states
    /// stay null until something assigns them; only the two attack power modifiers get values from
    /// their initializers.
    /// </summary>
    public BastionData()
    {

    }

    /// <summary>
    /// Builds a new game's state. Packs are created first and defenders after them, because
    /// SetEnemyPower at the end reads both through GetDefenseValue. SetBattlesInNgPlus must run
    /// before Attacks[0] is read, since it can remove attacks from the list.
    /// </summary>
    public BastionData(BastionInitData initData)
    {
        ScoutingLevel = 0;
        CurrentMorale = initData.StartMorale;

        SetItemPacks();

        // Defenders
        Defenders = new List<BastionDefender>();
        // Both counts are capped to the defender total; for example, 12 wounded requested with 10
        // defenders becomes 10, and -2 becomes 0.
        int woundedDefenders = Mathf.Clamp(initData.WoundedDefendersStartNumber, 0, initData.HealthyDefendersStartNumber);
        int sickDefenders = Mathf.Clamp(initData.SickDefendersStartNumber, 0, initData.HealthyDefendersStartNumber);

        // Wounded are handed out first and sick only after the wounded run out, so with 10
        // defenders, 8 wounded and 5 sick, only 2 become sick; any defenders left over keep the
        // state a new BastionDefender starts with.
        for (int i = 0; i < initData.HealthyDefendersStartNumber; i++)
        {
            BastionDefender defender = new BastionDefender();
            if (woundedDefenders > 0)
            {
                defender.State = BastionDefenderState.Wounded;
                woundedDefenders--;
            }
            else if (sickDefenders > 0)
            {
                defender.State = BastionDefenderState.Sick;
                sickDefenders--;
            }

            Defenders.Add(defender);
        }

        VictuallingStateFood = new BastionVictuallingStateData();
        VictuallingStateWater = new BastionVictuallingStateData();

        // Mutates initData in place: it can remove attacks from initData.Attacks and change the
        // strength, loss and delay values of the attacks that remain.
        SetBattlesInNgPlus(initData);

        BastionAttack firstAttack = initData.Attacks[0];
        // An exact-day attack uses its own day; otherwise the day is the minimum delay plus the
        // attack's modifier, e.g. a minimum delay of 3 and a modifier of 1 give day 4.
        NextBattleDay = firstAttack.SetExactDay ? firstAttack.Day : initData.MinDelayBetweenBattles + firstAttack.DelayModifier;
        IsMaxBattleDelaySet = false;

        // LastAttackId becomes 0 when the first attack lands on day 1 exactly, or when it is not
        // exact-day and both the maximum delay and its modifier are zero; in every other case it
        // is -1.
        if (firstAttack.SetExactDay && firstAttack.Day == 1)
        {
            LastAttackId = 0;
        }
        else if (firstAttack.SetExactDay == false && initData.MaxDelayBetweenBattles == 0 && firstAttack.DelayModifier == 0)
        {
            LastAttackId = 0;
        }
        else
        {
            LastAttackId = -1;
        }

        // The enemy power is computed from scratch here, so capMinToCurrentValue is false and the
        // default zero power is not used as a floor.
        SetEnemyPower(false);
    }

    /// <summary>
    /// Restores state from a save row; enemy power and battle timing are taken as saved rather than
    /// recomputed.
    /// </summary>
    public BastionData(BastionDataSaveGameRow row)
    {
        Day = row.Day;
        ScoutingLevel = row.ScoutingLevel;
        CurrentMorale = row.Morale;
        CurrentEnemyPower = row.EnemyPower;
        NextBattleDay = row.NextBattleDay;
        IsMaxBattleDelaySet = row.IsMaxBattleDelaySet;
        LastAttackId = row.LastAttackId;
        IsVictuallingMoralePenaltyApplied = row.IsVictuallingMoralePenaltyApplied;
        IsVictuallingMoraleRewardApplied = row.IsVictuallingMoraleRewardApplied;
        DaysWithPenaltyForDrawingSickSoldiers = row.DaysWithPenaltyForDrawingSickSoldiers;
        SickDefendersRandomedDay = row.SickDefendersRandomedDay;

        VictuallingStateWater = new BastionVictuallingStateData(row.VictuallingStateWater);
        VictuallingStateFood = new BastionVictuallingStateData(row.VictuallingStateFood);
        DoubleDebuffPenaltyOn = row.DoubleDebuffPenaltyOn;
        DaysWithDoubleDebuffPenalty = row.DaysWithDoubleDebuffPenalty;
        DaysClearingDebuffPenalty = row.DaysClearingDebuffPenalty;

        // Each saved defender row becomes a new BastionDefender, keeping the saved order.
        Defenders = new List<BastionDefender>();
        foreach (var bastionDefenderSaveGameRow in row.Defenders)
        {
            Defenders.Add(new BastionDefender(bastionDefenderSaveGameRow));
        }

        // Packs are rebuilt by index against the current init data, so the saved packs must be in
        // the same order as the init packs and no more numerous.
        SetItemPackFromRow(out FortificationsItemPacks, _initData.FortificationItemPacks, row.FortificationsItemPacks);
        SetItemPackFromRow(out ArmamentItemPacks, _initData.ArmamentItemPacks, row.ArmamentItemPacks);
        SetItemPackFromRow(out VictuallingItemPacks, _initData.VictuallingItemPacks, row.VictuallingItemPacks);

        // Links each restored item to its init entry and dependent items; it has to run after all
        // three pack arrays exist, because lookups search all of them.
        SetItemDependencies();
    }

    /// <summary>
    /// Copies day, scouting, morale, both victualling states, the two victualling morale flags,
    /// defenders and packs into new objects. Enemy power, battle timing and the debuff and sickness
    /// counters keep their defaults.
    /// </summary>
    public BastionData(BastionData source)
    {
        Day = source.Day;
        ScoutingLevel = source.ScoutingLevel;
        CurrentMorale = source.CurrentMorale;
        VictuallingStateWater = new BastionVictuallingStateData(source.VictuallingStateWater);
        VictuallingStateFood = new BastionVictuallingStateData(source.VictuallingStateFood);
        IsVictuallingMoralePenaltyApplied = source.IsVictuallingMoralePenaltyApplied;
        IsVictuallingMoraleRewardApplied = source.IsVictuallingMoraleRewardApplied;

        Defenders = new List<BastionDefender>();
        for (int i = 0; i < source.Defenders.Count; i++)
        {
            Defenders.Add(new BastionDefender(source.Defenders[i]));
        }

        // Each pack is rebuilt through the constructor that takes a pack plus init data, so the
        // copy gets its own pack objects.
        FortificationsItemPacks = new BastionItemPackInGame[source.FortificationsItemPacks.Length];
        for (int i = 0; i < source.FortificationsItemPacks.Length; i++)
        {
            FortificationsItemPacks[i] = new BastionItemPackInGame(source.FortificationsItemPacks[i], _initData);
        }

        ArmamentItemPacks = new BastionItemPackInGame[source.ArmamentItemPacks.Length];
        for (int i = 0; i < source.ArmamentItemPacks.Length; i++)
        {
            ArmamentItemPacks[i] = new BastionItemPackInGame(source.ArmamentItemPacks[i], _initData);
        }

        VictuallingItemPacks = new BastionItemPackInGame[source.VictuallingItemPacks.Length];
        for (int i = 0; i < source.VictuallingItemPacks.Length; i++)
        {
            VictuallingItemPacks[i] = new BastionItemPackInGame(source.VictuallingItemPacks[i], _initData);
        }

        SetItemDependencies();
    }

    //----------------------------------------------------------------------------------------------------------------------
    public int Day;
    public int ScoutingLevel;

    // Battles - Morale
    public int CurrentMorale;
    /// <summary>
    /// Set by SetEnemyPower from the next attack's strength, optionally raised by the bastion's
    /// defense value.
    /// </summary>
    public float CurrentEnemyPower;
    /// <summary>
    /// An absolute day number; SetNextDayAttack sets it from Castle.Day plus a delay and keeps it
    /// at least one day past Castle.Day.
    /// </summary>
    public int NextBattleDay;
    /// <summary>
    /// Toggled on each ordinary pacing step in SetNextDayAttack so that long and short delays take
    /// turns.
    /// </summary>
    public bool IsMaxBattleDelaySet;
    /// <summary>
    /// Set to 0 or -1 on a new game and passed to GetAttackWithId when the next attack is paced.
    /// </summary>
    public int LastAttackId;

    // Victualling
    public BastionVictuallingStateData VictuallingStateWater;
    /// <summary>
    /// Food state is paired with the first victualling pack and water with the second, both in
    /// UpdateVictuallingStatesOnBastionChanged and in SetVictualling.
    /// </summary>
    public BastionVictuallingStateData VictuallingStateFood;

    public bool DoubleDebuffPenaltyOn;          // double penalty for armor/fort due to too many healing sleep debuffs
    public int DaysWithDoubleDebuffPenalty;     // number of days left of debuff penalty on armor/fort
    public int DaysClearingDebuffPenalty;       // number of days between 'clear debuff penalty'

    // Defenders, Item Amounts
    public List<BastionDefender> Defenders;

    /// <summary>
    /// GetAllItemPacks and ResetItemAmountsAndDefenders rely on the order fortifications, armament,
    /// victualling when they join these arrays.
    /// </summary>
    public BastionItemPackInGame[] FortificationsItemPacks;
    public BastionItemPackInGame[] ArmamentItemPacks;
    public BastionItemPackInGame[] VictuallingItemPacks;

    public bool IsVictuallingMoralePenaltyApplied;
    public bool IsVictuallingMoraleRewardApplied;

    public int DaysWithPenaltyForDrawingSickSoldiers;
    public int SickDefendersRandomedDay;

    /// <summary>
    /// Lazy cache for DefenseMultiplerFromDifficultyLevel; zero (or less) means not yet computed.
    /// </summary>
    private float defenseMultiplerFromDifficultyLevel_;
    /// <summary>
    /// Passed to the difficulty setting lookup as the easy and hard candidates, next to 1 for the
    /// middle value.
    /// </summary>
    public float AttackPowerEasyModifier = 1.5f;
    public float AttackPowerHardModifier = 0.5f;

    public bool BothVictuallingStatesBad
    {
        get
        {
            return VictuallingStateFood.IsBadVictualling && VictuallingStateWater.IsBadVictualling;
        }
    }

    /// <summary>
    /// Minimum of the two streaks; with food bad for 5 days and water for 3, this gives 3.
    /// </summary>
    public int DaysWithBothStatesBad
    {
        get
        {
            return Math.Min(VictuallingStateFood.DaysWithBadVictualling, VictuallingStateWater.DaysWithBadVictualling);
        }
    }

    /// <summary>
    /// Chooses the editor's mod data while the siege editor is running and the bastion manager's
    /// init data otherwise; it is read again on each access.
    /// </summary>
    private BastionInitData _initData
    {
        get
        {
            if (SiegeEditorMainController.IsEditor)
            {
                return EditorSTF.ModData.BastionData;
            }

            return StaticTagFinder.BastionManager.InitData;
        }
    }

    #region CalculateAndReturnBastionValues
    /// <summary>
    /// These properties recompute from the packs on every read through BastionCalculator and cache
    /// nothing; the max variants also pass this instance to the calculator.
    /// </summary>
    public float ArmamentValue
    {
        get
        {
            return BastionCalculator.GetTotalCurrentValueForPacks(ArmamentItemPacks, false);
        }
    }

    public float FortificationsValue
    {
        get
        {
            return BastionCalculator.GetTotalCurrentValueForPacks(FortificationsItemPacks, false);
        }
    }

    public float MaxArmamentValue
    {
        get
        {
            return BastionCalculator.GetTotalMaxValueForPacks(ArmamentItemPacks, _initData, this);
        }
    }

    public float MaxFortificationsValue
    {
        get
        {
            return BastionCalculator.GetTotalMaxValueForPacks(FortificationsItemPacks, _initData, this);
        }
    }

    public float ArmamentValueCountingLossItems
    {
        get
        {
            return BastionCalculator.GetTotalProgressBarValueForPacks(ArmamentItemPacks);
        }
    }

    public float FortificationsValueCountingLossItems
    {
        get
        {
            return BastionCalculator.GetTotalProgressBarValueForPacks(FortificationsItemPacks);
        }
    }

    /// <summary>
    /// Index 0 is read as food and index 1 as water, so at least two victualling packs must exist.
    /// </summary>
    public float VictuallingFirstValue
    {
        get
        {
            return BastionCalculator.GetCurrentValueForPack(VictuallingItemPacks[0], false, false);
        }
    }

    public float VictuallingSecondValue
    {
        get
        {
            return BastionCalculator.GetCurrentValueForPack(VictuallingItemPacks[1], false, false);
        }
    }

    public float MaxVictuallingFirstValue
    {
        get
        {
            return BastionCalculator.GetMaxPackValue(VictuallingItemPacks[0], _initData, this);
        }
    }

    public float MaxVictuallingSecondValue
    {
        get
        {
            return BastionCalculator.GetMaxPackValue(VictuallingItemPacks[1], _initData, this);
        }
    }

    /// <summary>
    /// Computed on first read and cached for the life of the object. A setting that yields zero or
    /// less is never cached, so it is looked up again on every read.
    /// </summary>
    private float DefenseMultiplerFromDifficultyLevel
    {
        get
        {
            if (defenseMultiplerFromDifficultyLevel_ <= float.Epsilon)
            {
                defenseMultiplerFromDifficultyLevel_ = (float)StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetValueBySetting(
                    StartingGameSettingsSettingType.BattlesDifficulty,
                    AttackPowerEasyModifier,
                    1f,
                    AttackPowerHardModifier
                );
            }

            return defenseMultiplerFromDifficultyLevel_;
        }
    }

    #endregion CalculateAndReturnBastionValues

    /// <summary>
    /// When the next attack always shows its info, the bonus is the larger of the two thresholds,
    /// so the result reaches both. With level 1 and thresholds 2 and 3, it returns 4.
    /// </summary>
    public int GetScoutingLevelIncludingNextAttackInfo()
    {
        BastionAttack nextAttack = _initData.GetNextAttack(null);
        if (nextAttack != null && nextAttack.AlwaysShowAttackInfo)
        {
            int boostedScoutingLevel = Mathf.Max(
                _initData.LevelToSeeDayOfAttack,
                _initData.LevelToSeeStrengthOfAttack
            );

            return ScoutingLevel + boostedScoutingLevel;
        }

        return ScoutingLevel;
    }

    /// <summary>
    /// In New Game Plus outside the editor, filters attacks by the number-of-battles setting, then
    /// shifts strengths and loss modifiers by difficulty and delays by frequency. In a normal game
    /// outside the editor, only the average-battles filter is applied; the editor keeps the list
    /// untouched.
    /// </summary>
    private void SetBattlesInNgPlus(BastionInitData initData)
    {
        if (StaticTagFinder.StartingGameSettingsManager != null &&
            StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.IsItNewGamePlus
            && SiegeEditorMainController.IsEditor == false
        )
        {
            var battlesNumberModifier = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.NumberOfBattles);
            var battlesDifficultyModifier = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.BattlesDifficulty);
            var battlesFrequencyModifier = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.BattlesFrequency);

            // Settings are tested as bit flags; a number-of-battles value that is neither low nor
            // average falls through to the many-battles filter.
            if ((battlesNumberModifier & StartingGameSettingsScale.LOW) != 0)
            {
                initData.Attacks.RemoveAll(x => x.FewBattles == false);
            }
            else if ((battlesNumberModifier & StartingGameSettingsScale.BattleNumberAverage) != 0)
            {
                initData.Attacks.RemoveAll(x => x.AverageBattles == false);
            }
            else
            {
                initData.Attacks.RemoveAll(x => x.ManyBattles == false);
            }

            // Easy and hard add their own per-attack offsets to loss, minimum, maximum and base
            // strength alike; a middle setting leaves them unchanged.
            if ((battlesDifficultyModifier & StartingGameSettingsScale.LOW) != 0)
            {
                for (int i = 0; i < initData.Attacks.Count; i++)
                {
                    BastionAttack attack = initData.Attacks[i];
                    attack.LossModifier = attack.LossModifier + attack.NGPlusEasyLossModifier;

                    attack.MinStrength = attack.MinStrength + attack.NGPlusAttackPowerModifierEasy;
                    attack.MaxStrength = attack.MaxStrength + attack.NGPlusAttackPowerModifierEasy;
                    attack.BaseAttackStrength = attack.BaseAttackStrength + attack.NGPlusAttackPowerModifierEasy;
                }
            }
            else if ((battlesDifficultyModifier & StartingGameSettingsScale.HIGH) != 0)
            {
                for (int i = 0; i < initData.Attacks.Count; i++)
                {
                    BastionAttack attack = initData.Attacks[i];
                    attack.LossModifier = attack.LossModifier + attack.NGPlusHardLossModifier;

                    attack.MinStrength = attack.MinStrength + attack.NGPlusAttackPowerModifierHard;
                    attack.MaxStrength = attack.MaxStrength + attack.NGPlusAttackPowerModifierHard;
                    attack.BaseAttackStrength = attack.BaseAttackStrength + attack.NGPlusAttackPowerModifierHard;
                }
            }

            // Frequency only shifts attacks without an exact day, since exact-day attacks ignore
            // DelayModifier when they are scheduled.
            if ((battlesFrequencyModifier & StartingGameSettingsScale.LOW) != 0)
            {
                for (int i = 0; i < initData.Attacks.Count; i++)
                {
                    BastionAttack attack = initData.Attacks[i];
                    if (attack.SetExactDay == false)
                    {
                        attack.DelayModifier += initData.NGPlusRarelyModifier;
                    }
                }
            }
            else if ((battlesFrequencyModifier & StartingGameSettingsScale.HIGH) != 0)
            {
                for (int i = 0; i < initData.Attacks.Count; i++)
                {
                    BastionAttack attack = initData.Attacks[i];
                    if (attack.SetExactDay == false)
                    {
                        attack.DelayModifier += initData.NGPlusOftenModifier;
                    }
                }
            }
        }
        else if (SiegeEditorMainController.IsEditor == false)
        {
            initData.Attacks.RemoveAll(x => x.AverageBattles == false);
        }
    }

    /// <summary>
    /// Refreshes both victualling states from current and maximum pack values; it has to be called
    /// after pack contents change, since the states are not recomputed on their own.
    /// </summary>
    public void UpdateVictuallingStatesOnBastionChanged()
    {
        VictuallingStateFood.UpdateStatus(VictuallingFirstValue, MaxVictuallingFirstValue, _initData);
        VictuallingStateWater.UpdateStatus(VictuallingSecondValue, MaxVictuallingSecondValue, _initData);
    }

    /// <summary>
    /// Schedules the next attack after a battle. Exact-day attacks take their fixed day. Other
    /// attacks turn the battle into pacing points and pick a minimum or maximum delay from them.
    /// Nothing changes if no next attack exists.
    /// </summary>
    public void SetNextDayAttack(BastionBattleConsequenceType battleResult)
    {
        BastionAttack nextAttack = _initData.GetNextAttack(null);
        BastionAttack lastAttack = _initData.GetAttackWithId(LastAttackId);
        string morale = string.Empty;
        string battleDate = string.Empty;

        if (nextAttack != null)
        {
            if (nextAttack.SetExactDay)
            {
                NextBattleDay = nextAttack.Day;
            }
            else
            {
                // Counts wounded and sick defenders, so a costly battle raises the points and
                // pushes the attack later.
                int defeatedDefenders = GetWoundedOrSickBastionDefenders().Count;
                int howManyDefendersLostFight = 0;
                // Result types other than the four listed add nothing to the points.
                switch (battleResult)
                {
                    case BastionBattleConsequenceType.BigLoss:
                        howManyDefendersLostFight = AutoBalancerConstants.BigLossPoints;
                        break;
                    case BastionBattleConsequenceType.BigVictory:
                        howManyDefendersLostFight = AutoBalancerConstants.BigVictoryPoints;
                        break;
                    case BastionBattleConsequenceType.SmallLoss:
                        howManyDefendersLostFight = AutoBalancerConstants.SmallLossPoints;
                        break;
                    case BastionBattleConsequenceType.SmallVictory:
                        howManyDefendersLostFight = AutoBalancerConstants.SmallVictoryPoints;
                        break;
                    default:
                        break;
                }

                // Example: 3 wounded or sick, a result worth 2 points and morale 4 give 3 + 2 - 4
                // = 1; higher morale lowers the points and brings the attack sooner.
                int battlePacingPoints = defeatedDefenders + howManyDefendersLostFight - CurrentMorale;

                // Points at or above the max threshold force the long delay, and points at or
                // below the min threshold force the short one; only values between them reach the
                // alternating branches.
                if (battlePacingPoints >= AutoBalancerConstants.MaxDelayPoints)
                {
                    NextBattleDay = (Castle.Day + _initData.MaxDelayBetweenBattles) + nextAttack.DelayModifier;
                }
                else if (battlePacingPoints <= AutoBalancerConstants.MinDelayPoints)
                {
                    NextBattleDay = (Castle.Day + _initData.MinDelayBetweenBattles) + nextAttack.DelayModifier;
                }
                else if (lastAttack.SetExactDay)
                {
                    // "always on the same day" situation:
                    NextBattleDay = (Castle.Day + _initData.MaxDelayBetweenBattles) + nextAttack.DelayModifier;
                }
                else
                {
                    // normal situation - remember if the attack was set with a long delay the last time, and set it on the opposite setting this time
                    if (IsMaxBattleDelaySet)
                    {
                        NextBattleDay = (Castle.Day + _initData.MinDelayBetweenBattles) + nextAttack.DelayModifier;
                    }
                    else
                    {
                        NextBattleDay = (Castle.Day + _initData.MaxDelayBetweenBattles) + nextAttack.DelayModifier;
                    }

                    // Flipped only in this alternating branch, so the forced long or short delays
                    // above do not disturb the alternation.
                    IsMaxBattleDelaySet = !IsMaxBattleDelaySet;
                }

                // A negative DelayModifier could put the day at or before today; the clamp moves
                // it to tomorrow at the earliest.
                NextBattleDay = Mathf.Clamp(NextBattleDay, Castle.Day + 1, Int32.MaxValue);

                morale = string.Format("[Bastion] Next attack pacing points: {0} + {1} - {2} = {3}", defeatedDefenders, howManyDefendersLostFight, CurrentMorale, battlePacingPoints);
                Debug.Log(morale);
            }

            battleDate = string.Format("[Bastion] Next day attack set to {0}", NextBattleDay);
            Debug.Log(battleDate);

            // For exact-day attacks the morale text stays empty, so the log only carries the date.
            StaticTagFinder.CoreLoop.UpdateBattlePacingLog(morale + " " + battleDate);
        }
    }

    /// <summary>
    /// Recomputes CurrentEnemyPower from the next attack, which is dereferenced without a check, so
    /// one must exist. The attack's base strength is used as is unless it adds bastion strength.
    /// </summary>
    public void SetEnemyPower(bool capMinToCurrentValue = false)
    {
        BastionAttack nextAttack = _initData.GetNextAttack(this);
        float enemyPowerBefore = CurrentEnemyPower;
        float calculatedEnemyPower = nextAttack.BaseAttackStrength;
        if (nextAttack.AddBastionStrength)
        {
            float additionalStrength = 0f;
            if (StaticTagFinder.BastionManager != null)
            {
                additionalStrength = StaticTagFinder.BastionManager.NextAttackAdditionalStrength;
            }

            // Adds the rounded defense value and any extra strength from the manager, then clamps
            // to the attack's range. Base 5, defense 12 and extra 0 give 17, which a range of 10
            // to 15 cuts to 15. The min and max clamp is applied only on this path.
            calculatedEnemyPower = Mathf.Clamp(calculatedEnemyPower + GetDefenseValue() + additionalStrength, nextAttack.MinStrength, nextAttack.MaxStrength);
        }

        if (capMinToCurrentValue)
        {
            // With capMinToCurrentValue set, the power can go up but never drop below its current
            // value.
            calculatedEnemyPower = Mathf.Clamp(calculatedEnemyPower, CurrentEnemyPower, float.MaxValue);
        }

        CurrentEnemyPower = calculatedEnemyPower;

        Debug.LogFormat("[Bastion] Changing enemy power: {0} -> {1}", enemyPowerBefore, calculatedEnemyPower);
    }

    /// <summary>
    /// Adds the change and clamps to the morale range. With the flag set, the floor is LowMoraleMin
    /// instead of MinMorale, so this change alone cannot push morale under the low band.
    /// </summary>
    public void ChangeMorale(int change, bool capToMinLowMoraleValue = false)
    {
        int moraleBefore = CurrentMorale;

        if (capToMinLowMoraleValue)
        {
            CurrentMorale = Mathf.Clamp(CurrentMorale + change, _initData.LowMoraleMin, _initData.MaxMorale);
        }
        else
        {
            CurrentMorale = Mathf.Clamp(CurrentMorale + change, _initData.MinMorale, _initData.MaxMorale);
        }
    }

    /// <summary>
    /// Sets the good and bad flags from fill percentages: 30 of 120 is 25%, which counts as bad
    /// when the critical level is 25. If a maximum is zero, float division gives NaN or infinity;
    /// NaN makes both flags false.
    /// </summary>
    public void SetVictualling(BastionInitData initData)
    {
        // food
        float percent = (VictuallingFirstValue / MaxVictuallingFirstValue) * 100.0f;

        VictuallingStateFood.IsGoodVictualling = percent >= initData.AbundantLevel;

        VictuallingStateFood.IsBadVictualling = percent <= initData.CriticalLevel;

        // water
        percent = (VictuallingSecondValue / MaxVictuallingSecondValue) * 100.0f;

        VictuallingStateWater.IsGoodVictualling = percent >= initData.AbundantLevel;

        VictuallingStateWater.IsBadVictualling = percent <= initData.CriticalLevel;
    }

    /// <summary>
    /// Bands are checked from high to low. Morale at or below MinMorale counts as lost, and a value
    /// that falls in no band (a gap, or above MaxHighMorale) logs an error and is reported as High.
    /// </summary>
    public BastionMoraleState GetBastionMorale()
    {
        if (CurrentMorale >= _initData.HighMoraleMin && CurrentMorale <= _initData.MaxHighMorale)
        {
            return BastionMoraleState.High;
        }
        else if (CurrentMorale >= _initData.MediumMoraleMin && CurrentMorale <= _initData.MaxMediumMorale)
        {
            return BastionMoraleState.Medium;
        }
        else if (CurrentMorale >= _initData.LowMoraleMin && CurrentMorale <= _initData.MaxLowMorale)
        {
            return BastionMoraleState.Low;
        }
        else if (CurrentMorale <= _initData.MinMorale)
        {
            return BastionMoraleState.GameLost;
        }
        else
        {
            Debug.LogError("Can't get bastion morale! Current morale: " + CurrentMorale);
            return BastionMoraleState.High;
        }
    }

    /// <summary>
    /// Rebuilds packs from saved rows, taking amounts from the row and icons and tooltips from the
    /// init pack at the same index.
    /// </summary>
    private void SetItemPackFromRow(out BastionItemPackInGame[] toInit, List<BastionItemPack> fromInit, BastionItemPackInGameSaveGameRow[] rowData)
    {
        int numberOfItemPacks = rowData.Length;
        toInit = new BastionItemPackInGame[numberOfItemPacks];
        for (int i = 0; i < numberOfItemPacks; i++)
        {
            BastionItemPack itemPackFromInit = fromInit[i];
            toInit[i] = new BastionItemPackInGame(rowData[i])
            {
                // images are from init data
                UseIcon = itemPackFromInit.UseIcon,
                DefaultIcon = itemPackFromInit.DefaultIcon,
                ErrorIcon = itemPackFromInit.ErrorIcon,
                ErrorIconTooltipTag = itemPackFromInit.ErrorIconTooltip,
                GoodIcon = itemPackFromInit.GoodIcon,
                GoodIconTooltipTag = itemPackFromInit.GoodIconTooltip,
            };
        }
    }

    /// <summary>
    /// Creates one in-game pack per init pack in each category, then links item dependencies once
    /// all three arrays exist.
    /// </summary>
    private void SetItemPacks()
    {
        FortificationsItemPacks = new BastionItemPackInGame[_initData.FortificationItemPacks.Count];
        for (int i = 0; i < _initData.FortificationItemPacks.Count; i++)
        {
            FortificationsItemPacks[i] = new BastionItemPackInGame(_initData.FortificationItemPacks[i], _initData);
        }

        ArmamentItemPacks = new BastionItemPackInGame[_initData.ArmamentItemPacks.Count];
        for (int i = 0; i < _initData.ArmamentItemPacks.Count; i++)
        {
            ArmamentItemPacks[i] = new BastionItemPackInGame(_initData.ArmamentItemPacks[i], _initData);
        }

        VictuallingItemPacks = new BastionItemPackInGame[_initData.VictuallingItemPacks.Count];
        for (int i = 0; i < _initData.VictuallingItemPacks.Count; i++)
        {
            VictuallingItemPacks[i] = new BastionItemPackInGame(_initData.VictuallingItemPacks[i], _initData);
        }

        SetItemDependencies();
    }

    /// <summary>
    /// Searches every pack in the order fortifications, armament, victualling and returns the first
    /// item with the id, or null.
    /// </summary>
    public BastionItemInGame FindBastionItem(int id)
    {
        List<BastionItemPackInGame> packs = GetAllItemPacks();
        return FindBastionItemInPacks(id, packs);
    }

    private BastionItemInGame FindBastionItemInPacks(int id, List<BastionItemPackInGame> packs)
    {
        BastionItemPackInGame trash;
        return FindBastionItemInPacks(id, packs, out trash);
    }

    /// <summary>
    /// Linear scan that stops at the first match; the pack holding it is returned through the out
    /// parameter, which is null when nothing matches.
    /// </summary>
    private BastionItemInGame FindBastionItemInPacks(int id, List<BastionItemPackInGame> packs, out BastionItemPackInGame pack)
    {
        for (int i = 0; i < packs.Count; i++)
        {
            pack = packs[i];
            for (int j = 0; j < pack.BastionItems.Length; j++)
            {
                BastionItemInGame item = pack.BastionItems[j];
                if (item.Id == id)
                {
                    return item;
                }
            }
        }

        pack = null;

        return null;
    }

    /// <summary>
    /// Flattens all packs into one new list in GetAllItemPacks order; the items themselves are
    /// shared, not copied.
    /// </summary>
    public List<BastionItemInGame> GetAllItems()
    {
        List<BastionItemInGame> items = new List<BastionItemInGame>();
        List<BastionItemPackInGame> packs = GetAllItemPacks();
        for (int i = 0; i < packs.Count; i++)
        {
            items.AddRange(packs[i].BastionItems);
        }

        return items;
    }

    /// <summary>
    /// Attaches each in-game item to its init entry and, where the init data marks its value or max
    /// amount as depending on another item, links that item from the packs. The link is made only
    /// if the dependent id exists in the item database and in some pack.
    /// </summary>
    public void SetItemDependencies()
    {
        List<BastionItemPackInGame> packs = GetAllItemPacks();
        List<BastionItemPack> initDataPacks = new List<BastionItemPack>();
        initDataPacks.AddRange(_initData.ArmamentItemPacks);
        initDataPacks.AddRange(_initData.FortificationItemPacks);
        initDataPacks.AddRange(_initData.VictuallingItemPacks);

        List<BastionItem> initBastionItems = new List<BastionItem>();
        // Flattened init items are matched by id, so their order across categories does not
        // matter, but with duplicate ids the first one found is used.
        for (int i = 0; i < initDataPacks.Count; i++)
        {
            for (int j = 0; j < initDataPacks[i].BastionItems.Count; j++)
            {
                initBastionItems.Add(initDataPacks[i].BastionItems[j]);
            }
        }

        List<BastionItemInGame> subitems = new List<BastionItemInGame>();
        for (int i = 0; i < packs.Count; i++)
        {
            subitems.AddRange(packs[i].BastionItems);
        }

        for (int i = 0; i < subitems.Count; i++)
        {
            BastionItemInGame itemInGame = subitems[i];
            // Find returns null when no init item has this id, and the next line dereferences the
            // result, so every in-game item id must exist in init data.
            itemInGame.BastionItemInitData = initBastionItems.Find(x => x.ItemID == itemInGame.Id);
            if (itemInGame.BastionItemInitData.ValueIsItemDependent
                && StaticTagFinder.ItemDatabase.GetItemRefByItemID(itemInGame.BastionItemInitData.DependentItemId) != null)
            {
                BastionItemInGame additionalItem = FindBastionItemInPacks(itemInGame.BastionItemInitData.DependentItemId, packs);
                if (additionalItem != null)
                {
                    itemInGame.SetValueDependentItem(additionalItem);
                }
            }

            // Value and max-amount dependencies are checked separately, so one item can gain both
            // links to the same dependent item.
            if (itemInGame.BastionItemInitData.MaxAmountIsItemDependent
                && StaticTagFinder.ItemDatabase.GetItemRefByItemID(itemInGame.BastionItemInitData.DependentItemId) != null)
            {
                BastionItemInGame additionalItem = FindBastionItemInPacks(itemInGame.BastionItemInitData.DependentItemId, packs);
                if (additionalItem != null)
                {
                    itemInGame.SetMaxAmountDependentItem(additionalItem);
                }
            }
        }
    }

    /// <summary>
    /// Each of these getters filters the list on every call and returns a new list; the defenders
    /// in it are the same objects, so changing their state changes this bastion.
    /// </summary>
    public List<BastionDefender> GetHealthyBastionDefenders()
    {
        return Defenders.FindAll(x => x.State == BastionDefenderState.Healthy);
    }

    public List<BastionDefender> GetWoundedBastionDefenders()
    {
        return Defenders.FindAll(x => x.State == BastionDefenderState.Wounded);
    }


    public List<BastionDefender> GetWoundedOrSickBastionDefenders()
    {
        return Defenders.FindAll(x => x.State == BastionDefenderState.Wounded || x.State == BastionDefenderState.Sick);
    }

    public List<BastionDefender> GetSickBastionDefenders()
    {
        return Defenders.FindAll(x => x.State == BastionDefenderState.Sick);
    }

    public List<BastionDefender> GetNotDeadDefenders()
    {
        return Defenders.FindAll(x => x.State != BastionDefenderState.Dead);
    }

    /// <summary>
    /// Healthy defenders come first and wounded ones after them; sick and dead defenders are left
    /// out.
    /// </summary>
    public List<BastionDefender> GetHealthyAndThenWoundedDefenders()
    {
        List<BastionDefender> defenders = GetHealthyBastionDefenders();
        List<BastionDefender> woundedDefenders = GetWoundedBastionDefenders();

        defenders.AddRange(woundedDefenders);
        return defenders;
    }

    public List<BastionDefender> GetWoundedHealingDefenders()
    {
        return Defenders.FindAll(x => x.State == BastionDefenderState.Wounded && x.BastionDefenderHealingState.IsHealing == true);
    }

    public List<BastionDefender> GetWoundedOrSickHealingDefenders()
    {
        return Defenders.FindAll(x => (x.State == BastionDefenderState.Wounded || x.State == BastionDefenderState.Sick) && x.BastionDefenderHealingState.IsHealing == true);
    }

    public List<BastionDefender> GetWoundedNotHealingDefenders()
    {
        return Defenders.FindAll(x => x.State == BastionDefenderState.Wounded && x.BastionDefenderHealingState.IsHealing == false);
    }

    public List<BastionDefender> GetSickHealingDefenders()
    {
        return Defenders.FindAll(x => x.State == BastionDefenderState.Sick && x.BastionDefenderHealingState.IsHealing == true);
    }

    public List<BastionDefender> GetSickNotHealingDefenders()
    {
        return Defenders.FindAll(x => x.State == BastionDefenderState.Sick && x.BastionDefenderHealingState.IsHealing == false);
    }

    public List<BastionDefender> GetDeadDefenders()
    {
        return Defenders.FindAll(x => x.State == BastionDefenderState.Dead);
    }

    /// <summary>
    /// Turns the first healthy defender in list order sick; returns false and changes nothing when
    /// no defender is healthy.
    /// </summary>
    public bool TryToAddSickDenfeder()
    {
        if (GetHealthyBastionDefenders().Count > 0)
        {
            BastionDefender defender = Defenders.Find(x => x.State == BastionDefenderState.Healthy);
            defender.State = BastionDefenderState.Sick;

            return true;
        }

        return false;
    }

    public float GetDefenseValue()
    {
        // Healthy defenders count one point each. With 4 healthy, armament 3.2 and fortifications
        // 2.4, the sum 9.6 becomes 10.1 and truncates to 10.
        float value = GetHealthyBastionDefenders().Count + ArmamentValue + FortificationsValue;
        value += 0.5f; //it will be rounded correctly
        value = (int)value;

        return value;
    }

    /// <summary>
    /// Rolls this state back to the amounts, defenders, morale, victualling flags and victualling
    /// states of source. Day, scouting and battle fields are left alone.
    /// </summary>
    public void ResetItemAmountsAndDefenders(BastionData source)
    {
        CurrentMorale = source.CurrentMorale;
        IsVictuallingMoralePenaltyApplied = source.IsVictuallingMoralePenaltyApplied;
        IsVictuallingMoraleRewardApplied = source.IsVictuallingMoraleRewardApplied;

        List<BastionItemPackInGame> prototypePacks = GetAllItemPacks();
        List<BastionItemPackInGame> prototypeSourcePacks = new List<BastionItemPackInGame>();
        prototypeSourcePacks.AddRange(source.FortificationsItemPacks);
        prototypeSourcePacks.AddRange(source.ArmamentItemPacks);
        prototypeSourcePacks.AddRange(source.VictuallingItemPacks);

        // Packs are paired by index, so source must have the same packs and items in the same
        // order as this instance.
        for (int i = 0; i < prototypePacks.Count; i++)
        {
            for (int j = 0; j < prototypePacks[i].BastionItems.Length; j++)
            {
                prototypePacks[i].BastionItems[j].SetAmountAndBaseMaxAmountTheSameAs(prototypeSourcePacks[i].BastionItems[j]);
            }
        }

        Defenders = new List<BastionDefender>();
        for (int i = 0; i < source.Defenders.Count; i++)
        {
            Defenders.Add(new BastionDefender(source.Defenders[i]));
        }

        UpdateVictualling(source);
    }

    /// <summary>
    /// Replaces both victualling states with copies, so later changes to source do not reach this
    /// instance.
    /// </summary>
    private void UpdateVictualling(BastionData source)
    {
        VictuallingStateWater = new BastionVictuallingStateData(source.VictuallingStateWater);
        VictuallingStateFood = new BastionVictuallingStateData(source.VictuallingStateFood);
    }

    /// <summary>
    /// Raises the raw scouting level and sends one notification if the level, counting the next
    /// attack's info bonus, crosses any of four thresholds. Several crossings in one call still
    /// send a single notification.
    /// </summary>
    public void RaiseScoutingLevel(int value, BastionInitData initData)
    {
        int daysToseeDayOfAttack = initData.LevelToSeeDayOfAttack;
        int levelToSeeStrengthOfAttack = initData.LevelToSeeStrengthOfAttack;
        int currentScoutingLevelWithAttackInfo = GetScoutingLevelIncludingNextAttackInfo();

        bool wasGoodEnoughToSeeAttackDay = currentScoutingLevelWithAttackInfo >= daysToseeDayOfAttack;
        bool wasGoodEnoughToSeeAttackStrength = currentScoutingLevelWithAttackInfo >= levelToSeeStrengthOfAttack;

        bool wasGoodEnoughToSeeTheFirstHint = currentScoutingLevelWithAttackInfo >= initData.LevelToSeeTrebuchetHints1;
        bool wasGoodEnoughToSeeTheSecondHint = currentScoutingLevelWithAttackInfo >= initData.LevelToSeeTrebuchetHints2;

        ScoutingLevel += value;
        currentScoutingLevelWithAttackInfo = GetScoutingLevelIncludingNextAttackInfo();

        bool isGoodEnoughToSeeAttackDay = currentScoutingLevelWithAttackInfo >= daysToseeDayOfAttack;
        bool isGoodEnoughToSeeAttackStrength = currentScoutingLevelWithAttackInfo >= levelToSeeStrengthOfAttack;

        bool isGoodEnoughToSeeTheFirstHint = currentScoutingLevelWithAttackInfo >= initData.LevelToSeeTrebuchetHints1;
        bool isGoodEnoughToSeeTheSecondHint = currentScoutingLevelWithAttackInfo >= initData.LevelToSeeTrebuchetHints2;

        // Only upward crossings count, so a negative value never triggers the notification.
        if ((!wasGoodEnoughToSeeAttackDay && isGoodEnoughToSeeAttackDay) || (!wasGoodEnoughToSeeAttackStrength && isGoodEnoughToSeeAttackStrength) ||
        (!wasGoodEnoughToSeeTheFirstHint && isGoodEnoughToSeeTheFirstHint) || (!wasGoodEnoughToSeeTheSecondHint && isGoodEnoughToSeeTheSecondHint))
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.BastionScoutingSuccess, null, null, null, 0f);
        }

        // Uses the raw level without the next-attack bonus.
        if (ScoutingLevel >= 4)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_SCOUTING_MAX);
        }
    }

    /// <summary>
    /// Unlike RaiseScoutingLevel, this tells the bastion manager that the level changed.
    /// </summary>
    public void ResetScoutingLevel()
    {
        ScoutingLevel = 0;
        StaticTagFinder.BastionManager.CallOnScoutingLevelChanged();
    }

    /// <summary>
    /// Splits inventory items into four groups: pack items whose max amount depends on another
    /// item, heal-wounds items, heal-sickness items and the rest. It sorts the last three and joins
    /// them in that order. Membership in the first group needs a pack match, and the other groups
    /// are chosen by main component.
    /// </summary>
    public List<Item> GetItemsSortedByMaxAmountItemDependantFirstAndThenRotTimeAndQuality(Inventory inv, List<BastionItemPackInGame> allPacks)
    {
        List<Item> packIngridientsDependingOnOtherItem = new List<Item>();

        List<Item> items = new List<Item>();
        List<Item> bandages = new List<Item>();
        List<Item> medicines = new List<Item>();

        for (int i = 0; i < inv.Items.Count; i++)
        {
            BastionItemPackInGame trash2;
            Item item = inv.Items[i];
            BastionItemInGame bastionItem = FindBastionItemInPacks(item.Id, allPacks, out trash2);
            if (bastionItem != null && bastionItem.IsMaxAmountDepndentOnItem)
            {
                packIngridientsDependingOnOtherItem.Add(item);
            }
            else if (item.MainComponent == ItemComponentType.HealWounds)
            {
                bandages.Add(item);
            }
            else if (item.MainComponent == ItemComponentType.HealSickness)
            {
                medicines.Add(item);
            }
            else
            {
                items.Add(item);
            }
        }

        // Sorts the bandage and medicine groups in place with their own comparers; only the
        // general group is reversed after sorting.
        bandages.Sort(new ItemBandageComparer());
        medicines.Sort(new ItemMedicineComparer());
        items.Sort(new ItemRotTimeComparer()); // descending
        items.Reverse();

        packIngridientsDependingOnOtherItem.AddRange(bandages);
        packIngridientsDependingOnOtherItem.AddRange(medicines);
        packIngridientsDependingOnOtherItem.AddRange(items);

        return packIngridientsDependingOnOtherItem;
    }

    /// <summary>
    /// Only armament and fortifications have packs here; every other category gets an empty list.
    /// The lists are new but hold the same pack objects.
    /// </summary>
    public List<BastionItemPackInGame> GetPacksForCategory(BastionConsequenceCategory consequencesCategory)
    {
        if (consequencesCategory == BastionConsequenceCategory.Armament)
        {
            return ArmamentItemPacks.ToList();
        }

        if (consequencesCategory == BastionConsequenceCategory.Fortifications)
        {
            return FortificationsItemPacks.ToList();
        }

        return new List<BastionItemPackInGame>();
    }

    /// <summary>
    /// Joined in the order fortifications, armament, victualling; index-based pairing in
    /// ResetItemAmountsAndDefenders depends on this order.
    /// </summary>
    public List<BastionItemPackInGame> GetAllItemPacks()
    {
        List<BastionItemPackInGame> packs = new List<BastionItemPackInGame>();
        packs.AddRange(FortificationsItemPacks);
        packs.AddRange(ArmamentItemPacks);
        packs.AddRange(VictuallingItemPacks);

        return packs;
    }

    /// <summary>
    /// Feeds a bastion box inventory into the bastion. Pack items go into their packs, and
    /// heal-wounds or heal-sickness items are used on defenders not yet healing. It can also top up
    /// food and water, and it refreshes the victualling flags before returning what the packs
    /// report back. The inventory's stacks are reduced only when removeRealItems is set.
    /// </summary>
    public List<ItemInfo> ApplyChanges(Inventory bastionBoxInventory, bool removeRealItems = false, bool forceAddFoodAndWater = false)
    {
        List<ItemInfo> consumedItems = new List<ItemInfo>();

        List<BastionItemPackInGame> allPacks = GetAllItemPacks();
        List<Item> itemsSortedByQuality = GetItemsSortedByMaxAmountItemDependantFirstAndThenRotTimeAndQuality(bastionBoxInventory, allPacks);

        // Walks the sorted list backwards, so the general items are handled first and the
        // max-amount-dependent pack items last.
        int i = itemsSortedByQuality.Count;
        while (i-- > 0)
        {
            Item itemFromInventory = itemsSortedByQuality[i];

            BastionItemPackInGame usedPack = null;
            BastionItemInGame itemFromPack = FindBastionItemInPacks(itemFromInventory.Id, allPacks, out usedPack);
            if (itemFromPack != null)
            {
                // The pack decides how much of the item it accepts; whatever it returns is added
                // to the result list, and the loop below logs the whole accumulated list each
                // time.
                consumedItems.AddRange(usedPack.TryAddItem(itemFromInventory, removeRealItems));
                for (int j = 0; j < consumedItems.Count; j++)
                {
                    Debug.LogFormat("[Bastion] Return {0} amount: {1}", consumedItems[j].Id, consumedItems[j].Amount);
                }
            }
            else
            {
                //not a pack ingridient then the question is: is it a bandage or healing item?
                ItemComponentBase component = null;
                bool addedBandages = false;
                if (itemFromInventory.HasComponent(ItemComponentType.HealWounds, out component))
                {
                    var bandages = component as ItemComponentHealWounds;
                    List<BastionDefender> woundedNotHealingDefenders = GetWoundedNotHealingDefenders();
                    // One item per defender: 5 bandages and 3 wounded defenders who are not
                    // healing use 3, leaving 2 when removeRealItems is set.
                    int bandagesLimit = Mathf.Clamp(itemFromInventory.Amount, 0, woundedNotHealingDefenders.Count);
                    for (int j = 0; j < bandagesLimit; j++)
                    {
                        woundedNotHealingDefenders[j].ApplyItem(bandages);
                        addedBandages = true;
                    }

                    if (removeRealItems)
                    {
                        itemFromInventory.Amount -= bandagesLimit;
                        if (itemFromInventory.Amount <= 0)
                        {
                            itemFromInventory.InInventory.RemoveItemStack(itemFromInventory, false);
                        }
                    }
                }

                // An item with both healing components treats sickness only if it bandaged nobody,
                // for example when no wounded defender needed it.
                if (itemFromInventory.HasComponent(ItemComponentType.HealSickness, out component) && addedBandages == false)
                {
                    var medicine = component as ItemComponentHealSickness;
                    List<BastionDefender> sickNotHealingDefenders = GetSickNotHealingDefenders();
                    int medicinesLimit = Mathf.Clamp(itemFromInventory.Amount, 0, sickNotHealingDefenders.Count);
                    for (int j = 0; j < medicinesLimit; j++)
                    {
                        sickNotHealingDefenders[j].ApplyItem(medicine);
                    }

                    if (removeRealItems)
                    {
                        itemFromInventory.Amount -= medicinesLimit;
                        if (itemFromInventory.Amount <= 0)
                        {
                            itemFromInventory.InInventory.RemoveItemStack(itemFromInventory, false);
                        }
                    }
                }
            }
        }

        // Works out how much food and drink the box could supply and spawns matching pieces
        // straight into the first two victualling packs; the box inventory is not changed.
        if (forceAddFoodAndWater)
        {
            // Calculate how much food and drinks we can add. Not using the remove real items because we dont want to ruin the player's inventory. Temp.
            int totalFoodLeft = 0;
            int totalDrinkLeft = 0;

            ItemComponentBase component = null;

            int itemsCount = bastionBoxInventory.Items.Count;
            while (itemsCount-- > 0)
            {
                Item item = bastionBoxInventory.Items[itemsCount];
                if (item.HasComponent(ItemComponentType.Food, out component))
                {
                    var foodComponent = component as ItemComponentFood;
                    // An item counts as food or drink, never both. The value is truncated before
                    // it is multiplied, so a feed value of 2.7 over 3 items counts 6.
                    totalFoodLeft += (int)foodComponent.FeedValue * item.Amount;
                }
                else if (item.HasComponent(ItemComponentType.Drink, out component))
                {
                    var drinkComponent = component as ItemComponentDrink;
                    totalDrinkLeft += (int)drinkComponent.ThirstRegen * item.Amount;
                }
            }

            // Free room is the pack's maximum minus its current value; the totals above are
            // clamped to it.
            int foodSpace = (int)(MaxVictuallingFirstValue - BastionCalculator.GetCurrentValueForPack(VictuallingItemPacks[0], false, false));
            int waterSpace = (int)(MaxVictuallingSecondValue - BastionCalculator.GetCurrentValueForPack(VictuallingItemPacks[1], false, false));

            int totalFoodWeAreAbleToAdd = Mathf.Clamp(totalFoodLeft, 0, foodSpace);
            int totalDrinkWeAreAbleToAdd = Mathf.Clamp(totalDrinkLeft, 0, waterSpace);

            BastionItemInGame foodBastionItemInGame = VictuallingItemPacks[0].BastionItems[0];
            BastionItemInGame drinkBastionItemInGame = VictuallingItemPacks[1].BastionItems[0];

            // Integer division gives whole pieces, e.g. 25 points of room at 10 per piece gives 2.
            // A piece value below 1 truncates to zero here, which would make the division fail.
            int foodItemsWeAreAbleToAdd = totalFoodWeAreAbleToAdd / (int)foodBastionItemInGame.OnePieceValue;
            int drinkItemsWeAreAbleToAdd = totalDrinkWeAreAbleToAdd / (int)drinkBastionItemInGame.OnePieceValue;

            if (foodItemsWeAreAbleToAdd > 0)
            {
                Item food = StaticTagFinder.ItemDatabase.SpawnItemOfID(foodBastionItemInGame.Id, foodItemsWeAreAbleToAdd, -1f);
                VictuallingItemPacks[0].TryAddItem(food, false);
            }

            if (drinkItemsWeAreAbleToAdd > 0)
            {
                Item drink = StaticTagFinder.ItemDatabase.SpawnItemOfID(drinkBastionItemInGame.Id, drinkItemsWeAreAbleToAdd, -1f);
                VictuallingItemPacks[1].TryAddItem(drink, false);
            }
        }

        // Recomputes the good and bad victualling flags now that the packs may hold more.
        SetVictualling(_initData);
        return consumedItems;
    }

    /// <summary>
    /// Runs one day of healing. Wounded and sick defenders try to recover, and the healing state of
    /// everyone else is reset. The out flags report which kinds of recovery happened, and the
    /// return value is true if either did.
    /// </summary>
    public bool HealDefendersOnDayChanged(out bool someoneRecoveredSickness, out bool someoneRecoveredWounds)
    {
        someoneRecoveredSickness = false;
        someoneRecoveredWounds = false;
        for (int i = 0; i < Defenders.Count; i++)
        {
            BastionDefender defender = Defenders[i];
            if (defender.State == BastionDefenderState.Wounded || defender.State == BastionDefenderState.Sick)
            {
                // The state is read before the call so that a recovery is credited to sickness or
                // wounds even though healing changes the defender's state.
                BastionDefenderState stateBeforeDayChanged = defender.State;
                if (defender.HealOnDayChanged())
                {
                    if (stateBeforeDayChanged == BastionDefenderState.Sick)
                    {
                        someoneRecoveredSickness = true;
                    }
                    else if (stateBeforeDayChanged == BastionDefenderState.Wounded)
                    {
                        someoneRecoveredWounds = true;
                    }
                }
            }
            else
            {
                defender.BastionDefenderHealingState.Reset();
            }
        }

        return someoneRecoveredSickness || someoneRecoveredWounds;
    }
}
