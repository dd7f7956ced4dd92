using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatistics : MonoBehaviour
{
    // on itself
    public Character Character;
    /// <summary>
    /// Read by FatigueChange and the recovering-state getters for sleeping state, the
    /// sleep-on-ground action, work type and the current target; ChangeCharacterBaseStat reads
    /// Character.Action instead.
    /// </summary>
    public CharacterAction Action;

    // At last only for udpating the UI
    public Action StaminaChanged;

    //Class variables
    public int Hunger;
    public int Thirst;
    public int Fatigue;
    public int HitPoints;
    /// <summary>
    /// Morale and LongTermMorale are floats clamped to the morale range in ChangeCharacterBaseStat,
    /// and they keep fractional changes, unlike the integer stats whose changes are truncated.
    /// </summary>
    public float Morale;
    public float LongTermMorale;
    public int Health;
    /// <summary>
    /// Set back to 0 at the start of each new day by the action registered in Start.
    /// </summary>
    public int FatigueGivenToday = 0;
	public bool IsVerySick = false;
    private bool _isVeryWounded = false;

    public bool IsVeryWounded
    {
        get { return _isVeryWounded; }
        set { _isVeryWounded = value; }
    }

    /// <summary>
    /// Set by ThirstChange: true once Thirst is below BadLevel, false at BadLevel or above.
    /// </summary>
    public bool IsVeryThirst = false;
    public int DaysDyingFromDisease = 0;
    public int DaysDyingFromWounds = 0;

    /// <summary>
    /// In this class the level pairs and the days-dying counters are only copied in from a save
    /// row.
    /// </summary>
    public StatisticLevels LastSickLevel;
    public StatisticLevels SickLevel;

    public StatisticLevels LastHitPointsLevel;
    public StatisticLevels HitPointsLevel;

    /// <summary>
    /// Flags read and flipped by the per-stat handlers that use them, so a start or end biography
    /// note is written once per crossing rather than on every change; all five are restored from
    /// saves.
    /// </summary>
    public bool WasVeryHungry = false;
    public bool WasVeryThirsty = false;
    public bool WasVeryFatigued = false;
    public bool WasVerySick = false;
    public bool WasVeryWounded = false;

    /// <summary>
    /// Each recovering-state property recomputes its value on every read from the current level,
    /// action and applied items; nothing is cached.
    /// </summary>
    public RecoveringState HitPointsRecoveringState
    {
        get
        {
            return GetHitPointsRecoveringState();
        }
    }

    public RecoveringState HealthRecoveringState
    {
        get
        {
            return GetHealthRecoveringState();
        }
    }

    public RecoveringState FatigueRecoveringState
    {
        get
        {
            return GetFatigueRecoveringState();
        }
    }

    public RecoveringState HungerRecoveringState
    {
        get
        {
            return GetHungerRecoveringState();
        }
    }

    public RecoveringState ThirstRecoveringState
    {
        get
        {
            return GetThirstRecoveringState();
        }
    }


    #region Statistic Information Properties
    /// <summary>
    /// True for any value below MaxStatValue, so a single lost point already counts; use the level
    /// getters or the critical checks to judge severity.
    /// </summary>
    public bool IsHungry
    {
        get { return CharacterConstants.MaxStatValue > Hunger; }
    }

    public bool IsThirsty
    {
        get { return CharacterConstants.MaxStatValue > Thirst; }
    }

    public bool IsWounded
    {
        get { return CharacterConstants.MaxStatValue > HitPoints; }
    }

    /// <summary>
    /// Uses the same boundary and comparison as the last step of GetMoraleStatistics, so it is true
    /// exactly when morale maps to Sadness4.
    /// </summary>
    public bool MoraleBelowDejectedLevel
    {
        get { return Morale < CharacterConstants.DejectedMoraleLevel; }
    }

    /// <summary>
    /// Resolves each applied heal item ID through the item database and stops at the first item
    /// with a HealWounds component; an empty list gives false.
    /// </summary>
    public bool HasHealingWoundsItemApplied
    {
        get
        {
            for (int i = 0; i < Character.HealItemsApplied.Count; i++)
            {
                var item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(Character.HealItemsApplied[i]);

                if (item.HasComponent(ItemComponentType.HealWounds))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Same scan as HasHealingWoundsItemApplied, but it looks for a HealSickness component.
    /// </summary>
    public bool HasHealingSicnknessItemApplied
    {
        get
        {
            for (int i = 0; i < Character.HealItemsApplied.Count; i++)
            {
                var item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(Character.HealItemsApplied[i]);
                if (item.HasComponent(ItemComponentType.HealSickness))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// True if current stat value is above critical level (for morale -6, for otherst 21)
    /// </summary>
    /// <param name="baseStats"></param>
    /// <returns></returns>
    public bool IsStatisticNotOnCriticalLevel(BaseStats baseStats)
    {
        // Both morale values are compared against DepressedMoraleLevel and every other stat
        // against BadLevel; a value exactly on the threshold counts as not critical.
        var statValues = GetStatisticAccurateValue(baseStats);
        if (baseStats == BaseStats.Morale || baseStats == BaseStats.LongTermMorale)
        {
            return statValues >= CharacterConstants.DepressedMoraleLevel;
        }
        // BadLevel is also the last threshold in the Get*Statistics ladders, so an integer stat
        // that passes here never maps to level 4.
        return statValues >= CharacterConstants.BadLevel;
    }

    /// <summary>
    /// Returns on the first critical stat found; skipMorale drops both morale values from the
    /// check. Example: Thirst below BadLevel with every other stat fine gives true even when
    /// skipMorale is set.
    /// </summary>
    public bool IsAnyStatisticOnCriticalLevel(bool skipMorale = false)
    {
        List<BaseStats> baseStats = new List<BaseStats>()
        {
            BaseStats.Hunger,
            BaseStats.Thirst,
            BaseStats.Fatigue,
            BaseStats.HitPoints,
            BaseStats.Health,
        };

        if (!skipMorale)
        {
            baseStats.Add(BaseStats.Morale);
            baseStats.Add(BaseStats.LongTermMorale);
        }

        for (int i = 0; i < baseStats.Count; i++)
        {
            if (!IsStatisticNotOnCriticalLevel(baseStats[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Overload for callers that only need the yes/no answer; the list of offending stats is
    /// discarded.
    /// </summary>
    public bool IsAnyStatisticOnInterruptingState()
    {
        List<BaseStats> discarded;
        return IsAnyStatisticOnInterruptingState(out discarded);
    }

    /// <summary>
    /// Same stat set and test as IsAnyStatisticOnCriticalLevel, but it collects every critical stat
    /// instead of stopping at the first; the list is empty when none is critical.
    /// </summary>
    public List<BaseStats> GetCriticalStates(bool skipMorale = false)
    {
        List<BaseStats> baseStats = new List<BaseStats>()
        {
            BaseStats.Hunger,
            BaseStats.Thirst,
            BaseStats.Fatigue,
            BaseStats.HitPoints,
            BaseStats.Health,
        };

        if (!skipMorale)
        {
            baseStats.Add(BaseStats.Morale);
            baseStats.Add(BaseStats.LongTermMorale);
        }

        var outcome = new List<BaseStats>();
        for (int i = 0; i < baseStats.Count; i++)
        {
            if (!IsStatisticNotOnCriticalLevel(baseStats[i]))
            {
                outcome.Add(baseStats[i]);
            }
        }

        return outcome;
    }

    /// <summary>
    /// Morale is never checked here; each integer stat is mapped to its level and then to a numeric
    /// state through StatisticsManager, and every stat whose state is 2 or more is collected.
    /// </summary>
    public bool IsAnyStatisticOnInterruptingState(out List<BaseStats> stats)
    {
        List<BaseStats> baseStats = new List<BaseStats>()
        {
            BaseStats.Hunger,
            BaseStats.Thirst,
            BaseStats.Fatigue,
            BaseStats.HitPoints,
            BaseStats.Health,
        };
        // The out list is created before the loop, so callers always receive a list, which is
        // empty when the result is false.
        stats = new List<BaseStats>();

        for (int i = 0; i < baseStats.Count; i++)
        {
            var state = GetStatisticsFromBaseStats(baseStats[i]);
            // This threshold of 2 is stricter than the state of 1 or more that the
            // recovering-state getters accept.
            if (StatisticsManager.GetStateFromSituationEnum(state) >= 2) //dying, critical
            {
                stats.Add(baseStats[i]);
            }
        }

        return stats.Count > 0;
    }

    /// <summary>
    /// The thresholds are tested from HighestLevel down and the first one reached wins, so a value
    /// on a threshold takes the better level: Hunger that reaches LowLevel but not MediumLevel or
    /// HighestLevel gives Hunger2, and a value below all four thresholds gives Hunger4.
    /// </summary>
    public Statistics GetHungerStatistics()
    {
        if (Hunger >= CharacterConstants.HighestLevel) return Statistics.Hunger0;
        if (Hunger >= CharacterConstants.MediumLevel) return Statistics.Hunger1;
        if (Hunger >= CharacterConstants.LowLevel) return Statistics.Hunger2;
        if (Hunger >= CharacterConstants.BadLevel) return Statistics.Hunger3;
        return Statistics.Hunger4;
    }

    /// <summary>
    /// Same ladder as hunger, applied to Thirst.
    /// </summary>
    public Statistics GetThirstStatistics()
    {
        if (Thirst >= CharacterConstants.HighestLevel) return Statistics.Thirst0;
        if (Thirst >= CharacterConstants.MediumLevel) return Statistics.Thirst1;
        if (Thirst >= CharacterConstants.LowLevel) return Statistics.Thirst2;
        if (Thirst >= CharacterConstants.BadLevel) return Statistics.Thirst3;
        return Statistics.Thirst4;
    }

    /// <summary>
    /// Same ladder, applied to Fatigue; SleepType and the fatigue latch are built on these levels.
    /// </summary>
    public Statistics GetFatigueStatistics()
    {
        if (Fatigue >= CharacterConstants.HighestLevel) return Statistics.Fatigue0;
        if (Fatigue >= CharacterConstants.MediumLevel) return Statistics.Fatigue1;
        if (Fatigue >= CharacterConstants.LowLevel) return Statistics.Fatigue2;
        if (Fatigue >= CharacterConstants.BadLevel) return Statistics.Fatigue3;
        return Statistics.Fatigue4;
    }

    /// <summary>
    /// HitPoints uses the same ladder and maps onto the Wounds levels, so low hit points mean a
    /// high Wounds number.
    /// </summary>
    public Statistics GetHitPointsStatistics()
    {
        if (HitPoints >= CharacterConstants.HighestLevel) return Statistics.Wounds0;
        if (HitPoints >= CharacterConstants.MediumLevel) return Statistics.Wounds1;
        if (HitPoints >= CharacterConstants.LowLevel) return Statistics.Wounds2;
        if (HitPoints >= CharacterConstants.BadLevel) return Statistics.Wounds3;
        return Statistics.Wounds4;
    }

    /// <summary>
    /// Health uses the same ladder and maps onto the Sickness levels, so low health means
    /// Sickness4.
    /// </summary>
    public Statistics GetHealthStatistics()
    {
        if (Health >= CharacterConstants.HighestLevel) return Statistics.Sickness0;
        if (Health >= CharacterConstants.MediumLevel) return Statistics.Sickness1;
        if (Health >= CharacterConstants.LowLevel) return Statistics.Sickness2;
        if (Health >= CharacterConstants.BadLevel) return Statistics.Sickness3;
        return Statistics.Sickness4;
    }

    /// <summary>
    /// The top step uses a strict comparison while the others use &gt;=, so Morale exactly equal to
    /// HappyMoraleLevel never gives Sadness0.
    /// </summary>
    public Statistics GetMoraleStatistics()
    {
        if (Morale > CharacterConstants.HappyMoraleLevel) return Statistics.Sadness0;
        if (Morale >= CharacterConstants.MiddleMoraleLevel) return Statistics.Sadness1;
        if (Morale >= CharacterConstants.SadMoraleLevel) return Statistics.Sadness2;
        if (Morale >= CharacterConstants.DejectedMoraleLevel) return Statistics.Sadness3;
        return Statistics.Sadness4;
    }
    #endregion


	/// <summary>
	/// Outside the editor this registers a new-day action with CoreLoop that zeroes
	/// FatigueGivenToday; in the editor nothing is registered, so the counter is never reset there.
	/// </summary>
	private void Start()
	{
        if (!SiegeEditorMainController.IsEditor)
        {
            CoreLoop.Instance.RegisterNewDayAction(SafeActionPiorities.Normal, () => { FatigueGivenToday = 0; });

        }
	}

	/// <summary>
	/// Statistic accurate value. 
	/// </summary>
	/// <param name="stat">Stat.</param>
	public float GetStatisticAccurateValue(BaseStats stat)
    {
        // Widens each stat to float so integer and morale stats can be compared against the same
        // Statistic.Quantity; an unlisted stat reads as 0.
        switch (stat)
        {
            case BaseStats.Hunger:
                return 1f * Hunger;
            case BaseStats.Thirst:
                return 1f * Thirst;
            case BaseStats.Fatigue:
                return 1f * Fatigue;
            case BaseStats.HitPoints:
                return 1f * HitPoints;
            case BaseStats.Health:
                return 1f * Health;
            case BaseStats.Morale:
                return 1f * Morale;
            case BaseStats.LongTermMorale:
                return 1f * LongTermMorale;
            default:
                return 0f;
        }
    }

    /// <summary>
    /// Both morale values go through GetMoraleStatistics, which reads only Morale, so
    /// LongTermMorale never affects the level returned.
    /// </summary>
    public Statistics GetStatisticsFromBaseStats(BaseStats stat)
    {
        switch (stat)
        {
            case BaseStats.Hunger:
                return GetHungerStatistics();
            case BaseStats.Thirst:
                return GetThirstStatistics();
            case BaseStats.Fatigue:
                return GetFatigueStatistics();
            case BaseStats.HitPoints:
                return GetHitPointsStatistics();
            case BaseStats.Health:
                return GetHealthStatistics();
            case BaseStats.Morale:
            case BaseStats.LongTermMorale:
                return GetMoraleStatistics();
            default:
                return Statistics.None;
        }
    }

    /// <summary>
    /// Fatigue0 gives FullRest, Fatigue1 gives Rest, and any worse fatigue level gives None.
    /// </summary>
    public SleepType SleepType
    {
        get
        {
            if (GetFatigueStatistics() == Statistics.Fatigue0)
            {
                return SleepType.FullRest;
            }

            if (GetFatigueStatistics() == Statistics.Fatigue1)
            {
                return SleepType.Rest;
            }

            return SleepType.None;
        }
    }

    /// <summary>
    /// character receives Arrow and then the Arrow disappear
    /// </summary>
    /// <param name="damage"></param>
    public void ApplyArrowDamage(float damage)
    {
        // Negates the damage and routes it through ChangeCharacterBaseStat, so perk loss
        // multipliers, truncation to int and the death check all apply; enemyAttacked stays false,
        // so a death by this path uses the DeathWounds notification.
        ChangeCharacterBaseStat(new Statistic(BaseStats.HitPoints, -damage));
    }

    /// <summary>
    /// Check if there are enough factors for a given character status
    /// </summary>
    /// <param name="statusData"></param>
    /// <returns></returns>
    public bool CharacterStatusCheck(CharacterStatusData statusData)
    {
        // Every condition in the list must hold: the first failing one returns false, and an empty
        // list returns true.
        for (int i = 0; i < statusData.Statistics.Count; i++)
        {
            Statistic st = statusData.Statistics[i];

            switch (st.RelationshipOfOrder)
            {
                case RelationshipOfOrder.HigherThanOrExactly:
                    if (GetStatisticAccurateValue(st.Name) < st.Quantity)
                        return false;
                    break;
                // Compares floats directly, so a morale condition passes only if the float matches
                // Quantity exactly.
                case RelationshipOfOrder.Exactly:
                    if (GetStatisticAccurateValue(st.Name) != st.Quantity)
                        return false;
                    break;
                // A value equal to Quantity passes, since only a strictly greater value fails; a
                // relationship not listed in this switch is not checked at all.
                case RelationshipOfOrder.LowerThan:
                    if (GetStatisticAccurateValue(st.Name) > st.Quantity)
                        return false;
                    break;
            }
        }

        return true;
    }

    /// <summary>
    /// Bardzo wazna metoda - powinno sie od niej praktycznie wychodzic przy uzyculiwaniu badz charakteryzowaniu postaci.
    /// </summary>
    /// <param name="statistic"></param>
    /// <param name="forceSpeech">wymusza mowe postaci</param>
    /// <param name="multiplier">mnoznik wartosci statystyki</param>
    /// <param name="enemyAttacked"></param>
    public void ChangeCharacterBaseStat(Statistic statistic, bool forceSpeech = false,
        float multiplier = 1f, bool enemyAttacked = false)
    {
        // Both states stay 0 for the morale stats and None, so stateChanged is always false for
        // them.
        int oldState = 0;
        int newState = 0;

        // Example: Quantity -10 with multiplier 2 and a HungerLossMultiplier of 0.5 gives -10.
        // Each integer stat then casts this value to int, which truncates toward zero, so -2.7
        // becomes -2.
        float quantityWithPerkMultiplier = (statistic.Quantity * multiplier) * GetPerkLossMultiplier(statistic);

        // Each integer branch records the level state before and after the change so the handler
        // can tell whether a bucket boundary was crossed; a stat not listed here, such as Stamina,
        // throws.
        switch (statistic.Name)
        {
            case BaseStats.Hunger:
                oldState = StatisticsManager.GetStateFromSituationEnum(GetHungerStatistics());
                ChangeStatistic(ref Hunger, (int)quantityWithPerkMultiplier);
                newState = StatisticsManager.GetStateFromSituationEnum(GetHungerStatistics());
                break;
            case BaseStats.Thirst:
                oldState = StatisticsManager.GetStateFromSituationEnum(GetThirstStatistics());
                ChangeStatistic(ref Thirst, (int)quantityWithPerkMultiplier);
                newState = StatisticsManager.GetStateFromSituationEnum(GetThirstStatistics());
                break;
            case BaseStats.Fatigue:
                // While the character is sleeping only fatigue gains are applied; a loss or zero
                // change is dropped and the level stays the same, though the fatigue handler still
                // runs below.
                if (quantityWithPerkMultiplier > 0 || Character.Action.WorkType != WorkType.Sleeping)
                {
                    oldState = StatisticsManager.GetStateFromSituationEnum(GetFatigueStatistics());
                    ChangeStatistic(ref Fatigue, (int)quantityWithPerkMultiplier);
                    newState = StatisticsManager.GetStateFromSituationEnum(GetFatigueStatistics());
                }
                break;
            case BaseStats.HitPoints:
                oldState = StatisticsManager.GetStateFromSituationEnum(GetHitPointsStatistics());
                ChangeStatistic(ref HitPoints, (int)quantityWithPerkMultiplier);
                newState = StatisticsManager.GetStateFromSituationEnum(GetHitPointsStatistics());
                break;
            // No cast here, so fractional morale changes accumulate; the clamp uses the morale
            // range rather than the stat range.
            case BaseStats.Morale:
                Morale += quantityWithPerkMultiplier;
                Morale = Mathf.Clamp(Morale, CharacterConstants.MinMoraleValue, CharacterConstants.MaxMoraleValue);
                break;
            case BaseStats.LongTermMorale:
                LongTermMorale += quantityWithPerkMultiplier;
                LongTermMorale = Mathf.Clamp(LongTermMorale, CharacterConstants.MinMoraleValue, CharacterConstants.MaxMoraleValue);
                break;
            case BaseStats.Health:
                oldState = StatisticsManager.GetStateFromSituationEnum(GetHealthStatistics());
                ChangeStatistic(ref Health, (int)quantityWithPerkMultiplier);
                newState = StatisticsManager.GetStateFromSituationEnum(GetHealthStatistics());
                break;
            case BaseStats.None:
                Debug.LogWarning("Chciałeś zedytować statystykę NONE", this);
                break;
            default:
                throw new ArgumentOutOfRangeException("stat");
        }

        // The handler sees the clamped value; stateChanged is true only when the level state
        // actually moved, which HitPointsChange uses to limit wound notifications to real level
        // changes.
        ApplyStatChanges(IsChangeAddition(quantityWithPerkMultiplier), statistic.Name, forceSpeech, oldState != newState, enemyAttacked);
        // Raised after the handler has run, including any Kill call it made.
        Character.CallOnCharacterStateChanged();
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            // In scavenge mode running is re-enabled once no statistic, morale included, is
            // critical; this code never disables it.
            if (!Character.Action.CanRunAtScavenge && !IsAnyStatisticOnCriticalLevel())
            {
                Character.Action.CanRunAtScavenge = true;
            }

            // The check is on the scaled quantity before truncation, so a loss of -0.5 is still
            // reported here even though the integer stat does not change.
            if (quantityWithPerkMultiplier < 0) //stat loss
            {
                if (statistic.Name == BaseStats.HitPoints)
                {
                    StaticTagFinder.ScavengeManager.OnHitPointsLossThisScavenge();
                }

                if (statistic.Name == BaseStats.Health)
                {
                    StaticTagFinder.ScavengeManager.OnHealthLossThisScavenge();
                }
            }
        }

        // This applies in every game mode: a running character that can no longer run is dropped
        // to walking.
        if (Character.Action.WorkType == WorkType.Running && !Character.Action.CanRun())
        {
            Character.Action.WorkType = WorkType.Walking;
        }

        // Only castle mode does the reverse, promoting walking back to running once CanRun allows
        // it.
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
        {
            if (Character.Action.WorkType == WorkType.Walking && Character.Action.CanRun())
            {
                Character.Action.WorkType = WorkType.Running;
            }
        }

        if (StaticTagFinder.TodoManager != null)
        {
            StaticTagFinder.TodoManager.OnCharacterStatisticsChanged(Character, statistic);
        }
    }

    /// <summary>
    /// Perk multipliers apply only to losses, and the sign is taken from the raw Quantity before
    /// the caller's multiplier is applied.
    /// </summary>
    private float GetPerkLossMultiplier(Statistic statistic)
    {
        if (statistic.Quantity >= 0)
        {
            return 1f;
        }

        // None and any stat not listed here get no perk scaling.
        switch (statistic.Name)
        {
            case BaseStats.Hunger:
                return Character.CharacterPerksModifier.HungerLossMultiplier;
            case BaseStats.Thirst:
                return Character.CharacterPerksModifier.ThirstLossMultiplier;
            case BaseStats.Fatigue:
                return Character.CharacterPerksModifier.FatigueLossMultiplier;
            case BaseStats.HitPoints:
                return Character.CharacterPerksModifier.HitpointsLossMultiplier;
            case BaseStats.Morale:
                return Character.CharacterPerksModifier.MoraleLossMultiplier;
            case BaseStats.LongTermMorale:
                return Character.CharacterPerksModifier.LongTermMoraleLossMultiplier;
            case BaseStats.Health:
                return Character.CharacterPerksModifier.HealthLossMultiplier;
            case BaseStats.None:
                return 1f;
            default:
                return 1f;
        }
    }

    /// <summary>
    /// Zmienia ograniczone statystkie.
    /// </summary>
    /// <param name="statistic"></param>
    /// <param name="change"></param>
    private void ChangeStatistic(ref int statistic, int change)
    {
        // The floor is chosen from the value before the change: a stat above 1 is clamped up to
        // DownBorderStatValue, one at 1 or below to MinStatValue. Example: a stat of 5 changed by
        // -10 becomes -5 and is then raised to DownBorderStatValue, while a stat of 1 changed by
        // -10 is raised only to MinStatValue.
        bool minimumEnabled = statistic > 1;

        statistic = statistic + change;

        if (minimumEnabled)
        {
            statistic = Mathf.Clamp(statistic, CharacterConstants.DownBorderStatValue, CharacterConstants.MaxStatValue);
        }
        else
        {
            statistic = Mathf.Clamp(statistic, CharacterConstants.MinStatValue, CharacterConstants.MaxStatValue);
        }
    }

    /// <summary>
    /// Apply effects of stat changes (decisions, speech, knocking down enemies etc). Shorten 'ChangeCharacterBaseStat' method body and more modular to maintain.
    /// </summary>
    /// <param name="plusChange"></param>
    /// <param name="stat"></param>
    /// <param name="forceSpeech"></param>
    /// <param name="stateChanged"></param>
    /// <param name="enemyAttacked"></param>
    private void ApplyStatChanges(bool plusChange, BaseStats stat, bool forceSpeech, bool stateChanged, bool enemyAttacked)
    {
        // Dispatches to the per-stat handler; morale and stamina changes have no side effects
        // here.
        switch (stat)
        {
            case BaseStats.Hunger:
                HungerChange(plusChange, forceSpeech);
                break;
            case BaseStats.Thirst:
                ThirstChange(plusChange, forceSpeech);
                break;
            case BaseStats.Fatigue:
                FatigueChange(plusChange, forceSpeech);
                break;
            case BaseStats.HitPoints:
                HitPointsChange(plusChange, forceSpeech, stateChanged, enemyAttacked);
                break;
            case BaseStats.Health:
                SickChange();
                break;
            case BaseStats.Morale:
                break;
            case BaseStats.LongTermMorale:
                break;
            case BaseStats.Stamina:
                break;
            default:
                throw new ArgumentOutOfRangeException("stat" + stat.ToString());
        }
    }

    /// <summary>
    /// Change Hunger Statistic
    /// </summary>
    /// <param name="plusChange"></param>
    private void HungerChange(bool plusChange, bool forceSpeech)
    {
        // Kill is called before the speech update and the handler carries on afterwards; the note
        // for the other characters is skipped while scavenging.
        if (Hunger < 1)
        {
            Character.Kill(DeathType.Starved,NotificationType.DeathHunger);
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.DeathByHunger, Character);
            if (!Character.IsScavenging)
            {
                StaticTagFinder.CharacterBiographyManager.AddNoteForAllExceptSelf(BiographyTag.FriendDeathByHunger, Character);
            }
        } //player died due to hunger

        // Removes this character's pending hunger speech for levels 2 to 4. A replacement is added
        // only when the removal returns 1 or speech is forced, so an existing line is refreshed to
        // the current level and is dropped once hunger is back at level 0 or 1.
        Predicate<SpeechInfo> nameMatch = x => x.CharacterNameTag == Character.NameTag;
        Predicate<SpeechInfo> StatisticsMatch = x => x.Situation == Situation.Hungry2_NonSpeechable ||
                                                     x.Situation == Situation.Hungry3_NonSpeechable ||
                                                     x.Situation == Situation.Hungry4_NonSpeechable;
        int removeOutcome = StaticTagFinder.SpeechManager.RemoveSpeech(x => nameMatch(x) && StatisticsMatch(x));

        Statistics hungerStatistics = GetHungerStatistics();

        if (removeOutcome == 1 || forceSpeech)
        {
            if (hungerStatistics == Statistics.Hunger2)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Hungry2_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
            else if (hungerStatistics == Statistics.Hunger3)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Hungry3_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
            else if (hungerStatistics == Statistics.Hunger4)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Hungry4_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
        }

        // Only the end of the very-hungry state is recorded here, once, when the flag is set and
        // hunger is better than Hunger4.
        if (WasVeryHungry && hungerStatistics < Statistics.Hunger4)
        {
            WasVeryHungry = false;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.HungerEnds, Character);
        }
    }

    /// <summary>
    /// Change thirst statistic
    /// </summary>
    /// <param name="plusChange"></param>
    private void ThirstChange(bool plusChange, bool forceSpeech)
    {
        // Example: Thirst from BadLevel to MediumLevel clears the flag, while Thirst of 0 sets it
        // and kills the character.
        if (Thirst > CharacterConstants.MediumLevel)
        {
            IsVeryThirst = false;
        }
        else if (Thirst <= CharacterConstants.MediumLevel && Thirst >= CharacterConstants.BadLevel)
        {
            IsVeryThirst = false;
        }
        else if (Thirst < CharacterConstants.BadLevel && Thirst > 0)
        {
            IsVeryThirst = true;
        }
        else if (Thirst < 1)
        {
            IsVeryThirst = true;
            Character.Kill(DeathType.Thirst,NotificationType.DeathThirst);
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.DeathByThirst, Character);
            if (!Character.IsScavenging)
            {
                StaticTagFinder.CharacterBiographyManager.AddNoteForAllExceptSelf(BiographyTag.FriendDeathByThirst, Character);
            }
        }

        // Same speech refresh as for hunger, covering thirst levels 2 to 4.
        Predicate<SpeechInfo> nameMatch = x => x.CharacterNameTag == Character.NameTag;
        Predicate<SpeechInfo> StatisticsMatch = x => x.Situation == Situation.Thirst2_NonSpeechable ||
                                                     x.Situation == Situation.Thirst3_NonSpeechable ||
                                                     x.Situation == Situation.Thirst4_NonSpeechable;
        int removeOutcome = StaticTagFinder.SpeechManager.RemoveSpeech(x => nameMatch(x) && StatisticsMatch(x));

        Statistics thirstStatistics = GetThirstStatistics();
        if (removeOutcome == 1 || forceSpeech)
        {
            if (thirstStatistics == Statistics.Thirst2)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Thirst2_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
            else if (thirstStatistics == Statistics.Thirst3)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Thirst3_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
            else if (thirstStatistics == Statistics.Thirst4)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Thirst4_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
        }

        // The flag works as a latch, so each biography note is written once per crossing of the
        // Thirst3 boundary in either direction. FatigueChange and SickChange use the same
        // pattern.
        if (WasVeryThirsty && thirstStatistics < Statistics.Thirst3)
        {
            WasVeryThirsty = false;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.ThirstEnds, Character);
        }
        else if (thirstStatistics >= Statistics.Thirst3 && !WasVeryThirsty)
        {
            // Reaching Thirst3 or worse writes the character's own note and, unless it is
            // scavenging, a note for the others.
            WasVeryThirsty = true;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.VeryThirsted, Character);
            if (!Character.IsScavenging)
            {
                StaticTagFinder.CharacterBiographyManager.AddNoteForAllExceptSelf(BiographyTag.FriendVeryThirsted, Character);
            }
        }
    }

    /// <summary>
    /// Zmienia statystke zmęczenia
    /// </summary>
    /// <param name="plusChange">jeśli dodaje się zmęczenie - wtedy domyslnie plusChange.</param>
    private void FatigueChange(bool plusChange, bool forceSpeech)
    {
        // A character whose fatigue drops below 1 is put to sleep on the ground rather than
        // killed; the speech and biography steps still run.
        if (Fatigue < 1)
        {
            Action.SleepOnGround.SendToSleep(Character);
        }

        Predicate<SpeechInfo> nameMatch = x => x.CharacterNameTag == Character.NameTag;
        Predicate<SpeechInfo> StatisticsMatch = x => x.Situation == Situation.Fatigued2_NonSpeechable ||
                                                     x.Situation == Situation.Fatigued3_NonSpeechable ||
                                                     x.Situation == Situation.Fatigued4_NonSpeechable;
        // Same speech refresh pattern, covering fatigue levels 2 to 4.
        int removeOutcome = StaticTagFinder.SpeechManager.RemoveSpeech(x => nameMatch(x) && StatisticsMatch(x));

        Statistics fatigueStatistics = GetFatigueStatistics();
        if (removeOutcome == 1 || forceSpeech)
        {
            if (fatigueStatistics == Statistics.Fatigue2)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Fatigued2_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
            else if (fatigueStatistics == Statistics.Fatigue3)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Fatigued3_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
            else if (fatigueStatistics == Statistics.Fatigue4)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Fatigued4_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
        }

        // The fatigue flag flips at Fatigue4: leaving that level writes the end note, and entering
        // it writes the start note and the note for the others.
        if (WasVeryFatigued && fatigueStatistics < Statistics.Fatigue4)
        {
            WasVeryFatigued = false;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.FatigueEnds, Character);
        }
        else if (fatigueStatistics >= Statistics.Fatigue4 && !WasVeryFatigued)
        {
            WasVeryFatigued = true;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.VeryFatigued, Character);
            if (!Character.IsScavenging)
            {
                StaticTagFinder.CharacterBiographyManager.AddNoteForAllExceptSelf(BiographyTag.FriendVeryFatigued, Character);
            }
        }
    }

    private void HitPointsChange(bool plusChange, bool forceSpeech, bool stateChanged, bool enemyAttacked)
    {
        // Only a loss that moves the hit-point level produces the wound notification and speech,
        // and never for actors.
        if (!plusChange && stateChanged && !Character.IsActor)
        {
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.Wound, null, Character);
            StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.WoundNotSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
        }

        // God mode blocks death. The death notes are written before Kill, and the notification
        // type depends on whether the change came from an enemy attack.
        if (!Character.GodMode && HitPoints < 1)
        {
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.DeathByFight, Character);
            if (!Character.IsActor && !Character.IsScavenging)
            {
                StaticTagFinder.CharacterBiographyManager.AddNoteForAllExceptSelf(BiographyTag.FriendDeathByFight, Character);
            }
            Character.Kill(DeathType.Killed, enemyAttacked ? NotificationType.DeathKilled : NotificationType.DeathWounds);
        } //if player died...

        Predicate<SpeechInfo> nameMatch = x => x.CharacterNameTag == Character.NameTag;
        Predicate<SpeechInfo> StatisticsMatch = x => x.Situation == Situation.Wounded2_NonSpeechable ||
                                                     x.Situation == Situation.Wounded3_NonSpeechable ||
                                                     x.Situation == Situation.Wounded4_NonSpeechable;
        // Same speech refresh pattern, covering wound levels 2 to 4.
        int removeOutcome = StaticTagFinder.SpeechManager.RemoveSpeech(x => nameMatch(x) && StatisticsMatch(x));

        var hitpointsStatistics = GetHitPointsStatistics();

        if (removeOutcome == 1 || forceSpeech)
        {
            if (hitpointsStatistics == Statistics.Wounds2)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Wounded2_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
            else if (hitpointsStatistics == Statistics.Wounds3)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Wounded3_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
            else if (hitpointsStatistics == Statistics.Wounds4)
            {
                StaticTagFinder.SpeechManager.AddSpeech(new SpeechInfo(Situation.Wounded4_NonSpeechable, SpeechType.WhatToDo, Character.NameTag), false);
            }
        }
    }

    private void SickChange()
    {
        Statistics healthStatistics = GetHealthStatistics();

        // The sickness flag flips at Sickness4 like the fatigue flag, and it is updated before the
        // death check.
        if (WasVerySick && healthStatistics < Statistics.Sickness4)
        {
            WasVerySick = false;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.SicknessEnds, Character);
        }
        else if (healthStatistics >= Statistics.Sickness4 && !WasVerySick)
        {
            WasVerySick = true;
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.VerySick, Character);
            if (!Character.IsScavenging)
            {
                StaticTagFinder.CharacterBiographyManager.AddNoteForAllExceptSelf(BiographyTag.FriendVerySick, Character);
            }
        }

        // God mode blocks death; actors and scavenging characters produce no note for the others.
        if (!Character.GodMode && Health < 1)
        {
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(BiographyTag.DeathBySickness, Character);
            if (!Character.IsActor && !Character.IsScavenging)
            {
                StaticTagFinder.CharacterBiographyManager.AddNoteForAllExceptSelf(BiographyTag.FriendDeathBySickness, Character);
            }
            Character.Kill(DeathType.Illness,NotificationType.DeathIllness);
        } //player died
    }

    /// <summary>
    /// Zwraca "statystke" zależną od ilości zdrowia postaci.
    /// </summary>
    private RecoveringState GetHitPointsRecoveringState()
    {
        // Any level whose state is 1 or more can recover. Sleeping gives Regenerating, or
        // FullRecovering with a wound-healing item, while a wound-healing item alone when awake
        // gives ItemApplied.
        Statistics hitPointsStatistics = GetHitPointsStatistics();

        int state = StatisticsManager.GetStateFromSituationEnum(hitPointsStatistics);

        if (state >= 1)
        {
            if (Action.IsSleeping)
            {
                if (HasHealingWoundsItemApplied)
                {
                    return RecoveringState.FullRecovering;
                }

                return RecoveringState.Regenerating;
            }
                
            if (HasHealingWoundsItemApplied)
            {
                return RecoveringState.ItemApplied;
            }

            return RecoveringState.None;
        }

        return RecoveringState.None;
    }

    /// <summary>
    /// Zwraca "statystke" zależną od ilości zdrowia postaci
    /// </summary>
    private RecoveringState GetHealthRecoveringState()
    {
        // Follows the same rules as hit points, but checks for sickness-healing items.
        Statistics healthStatistics = GetHealthStatistics();
        int state = StatisticsManager.GetStateFromSituationEnum(healthStatistics);

        if (state >= 1)
        {
            if (Action.IsSleeping)
            {
                if (HasHealingSicnknessItemApplied)
                {
                    return RecoveringState.FullRecovering;
                }

                return RecoveringState.Regenerating;
            }

            if (HasHealingSicnknessItemApplied)
            {
                return RecoveringState.ItemApplied;
            }

            return RecoveringState.None;
        }

        return RecoveringState.None;
    }

    /// <summary>
    /// Zwraca "statystke" zależną od ilości zmęczenia postaci.
    /// </summary>
    private RecoveringState GetFatigueRecoveringState()
    {
        Statistics fatigueStatistics = GetFatigueStatistics();
        int state = StatisticsManager.GetStateFromSituationEnum(fatigueStatistics);

        // Fatigue recovers only while sleeping. In night-choices mode the selected night job
        // decides the rate; otherwise it depends on whether the sleep target is a bed.
        if ((state >= 1) && Action.IsSleeping)
        {
            bool nightChoices = StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.NightChoices);

            if (nightChoices)
            {
                NightJob sleepingNightJob = StaticTagFinder.WindowsManager.UiWindowNightChoices.GetSelectedNightJobForCharacter(Character);
                if (sleepingNightJob == NightJob.SleepInBed)
                {
                    return RecoveringState.FullRecovering;
                }

                if (sleepingNightJob == NightJob.SleepOnGround)
                {
                    return RecoveringState.Regenerating;
                }

                return RecoveringState.None;
            }

            //if its not night choices gamemode
            SleepingObject sleepObject = Action.TargetInteractive as SleepingObject;
            // A target that is not a SleepingObject yields null here and still gives Regenerating
            // below.
            if (sleepObject != null && sleepObject.IsItBed)
            {
                return RecoveringState.FullRecovering;
            }

            return RecoveringState.Regenerating;
        }

        return RecoveringState.None;
    }

    /// <summary>
    /// Zwraca "statystke" zależną od ilości głodu postaci
    /// </summary>
    private RecoveringState GetHungerRecoveringState()
    {
        Statistics hungerStatistics = GetHungerStatistics();
        int state = StatisticsManager.GetStateFromSituationEnum(hungerStatistics);

        // Hunger counts as recovering only while the current work is eating and the level state is
        // 1 or more.
        if ((state >= 1) && (Action.WorkType == WorkType.Eating))
        {
            return RecoveringState.FullRecovering;
        }

        return RecoveringState.None;
    }

    /// <summary>
    /// Zwraca "statystke" zależną od ilości pragnienia postaci.
    /// </summary>
    private RecoveringState GetThirstRecoveringState()
    {
        Statistics thirstStatistics = GetThirstStatistics();
        int state = StatisticsManager.GetStateFromSituationEnum(thirstStatistics);

        // Thirst counts as recovering only while the current work is drinking and the level state
        // is 1 or more.
        if ((state >= 1) && (Action.WorkType == WorkType.Drinking))
        {
            return RecoveringState.FullRecovering;
        }

        return RecoveringState.None;
    }

    /// <summary>
    /// Check if change value is positive or negative
    /// </summary>
    private bool IsChangeAddition(float change)
    {
        // Zero counts as an addition, so a change that scales to 0 reaches the handlers as a gain.
        if (change >= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gives the same mapping as GetStatisticsFromBaseStats, including LongTermMorale using the
    /// Morale level.
    /// </summary>
    public Statistics BaseStatsToStatistics(BaseStats baseStats)
    {
        switch (baseStats)
        {
            case BaseStats.Hunger:
                return GetHungerStatistics();
            case BaseStats.Thirst:
                return GetThirstStatistics();
            case BaseStats.Fatigue:
                return GetFatigueStatistics();
            case BaseStats.HitPoints:
                return GetHitPointsStatistics();
            case BaseStats.Health:
                return GetHealthStatistics();
            case BaseStats.Morale:
            case BaseStats.LongTermMorale:
                return GetMoraleStatistics();
            default:
                return Statistics.None;
        }
    }

    #region Save And Load

    public void RestoreFromSaveGameRow(CharacterSaveGameRow row)
    {
        // Only the flags, level fields and day counters are restored here; this method does not
        // set the numeric stats, the morale values or FatigueGivenToday.
        IsVerySick = row.IsVerySick;
        IsVeryWounded = row.IsVeryWounded;
        IsVeryThirst = row.IsVeryThirst;
        DaysDyingFromDisease = row.DaysDyingFromDisease;
        DaysDyingFromWounds = row.DaysDyingFromWounds;
        LastSickLevel = row.LastSickLevel;
        SickLevel = row.SickLevel;
        LastHitPointsLevel = row.LastHitPointsLevel;
        HitPointsLevel = row.HitPointsLevel;
        WasVeryHungry = row.WasVeryHungry;
        WasVeryThirsty = row.WasVeryThirsty;
        WasVeryFatigued = row.WasVeryFatigued;
        WasVerySick = row.WasVerySick;
        WasVeryWounded = row.WasVeryWounded;
    }

    #endregion
}
