using System;
using System.Collections.Generic;

public class BastionStatusChecker
{
    /// <summary>
    /// Re-read from StaticTagFinder on every access, so the checks below see whichever manager is
    /// current at call time; several of them test it for null before use.
    /// </summary>
    private static BastionManager _manager => StaticTagFinder.BastionManager;

    /// <summary>
    /// Evaluated on every access; inside the editor it reads the editor's bastion data, so live
    /// checks run against the data being edited instead of the manager's.
    /// </summary>
    private static BastionData _data {
        get {
            if (SiegeEditorMainController.IsEditor) {
                return EditorSTF._UiBastionEditor.BastionData;
            }
            return StaticTagFinder.BastionManager.CurrentData;
        }
    }

    // key values
    private static int _lackofArmoursValue = 5;
    /// <summary>
    /// Minimum weapons per living defender; 3 weapons for 8 defenders gives 0.375, below 0.5, which
    /// raises Weapon.
    /// </summary>
    private static float _weaponsPercent = 0.5f;
    /// <summary>
    /// A FortificationsValue of 5 or less raises Fortifications, since the comparison is inclusive.
    /// </summary>
    private static int _fortificationsNeeded = 5;
    /// <summary>
    /// A wounded or sick defender who is not healing counts once this many days have passed,
    /// inclusive.
    /// </summary>
    private static int _daysWoundedOrSick = 3;
    /// <summary>
    /// Morale at or below this value raises Morale.
    /// </summary>
    private static int _moraleMinValue = 2;

    /// <summary>
    /// Checks run in a fixed order, so the list keeps that order and holds each issue at most once.
    /// Morale and the recovering flags read _data, while bad victualling, defenders, armour,
    /// arrows, weapons and fortifications read changedData, so the two sources can disagree.
    /// Returns an empty list when no check fires.
    /// </summary>
    public static List<BastionIssue> GetBastionIssues(BastionData changedData) {
        var issues = new List<BastionIssue>();

        /////////////////////////////////////////////////
        // morale
        if (_data.CurrentMorale <= _moraleMinValue) {
            issues.Add(BastionIssue.Morale);
        }

        /////////////////////////////////////////////////
        // water and food

        bool isFoodRecovering = _data.VictuallingStateFood.IsBadVictuallingClearing && _data.VictuallingStateFood.IsBadVictuallingPenaltyOn;
        bool isWaterRecovering = _data.VictuallingStateWater.IsBadVictuallingClearing && _data.VictuallingStateWater.IsBadVictuallingPenaltyOn;
        // Recovering means the penalty is still on while the level is back at or above the
        // critical threshold. It is tested before the plain bad flag, so at most one of
        // FoodRecovering and Food is added, and likewise for water.
        bool isWaterBad = changedData.VictuallingStateWater.IsBadVictualling;
        bool isFoodBad = changedData.VictuallingStateFood.IsBadVictualling;

        // recovering first!
        if (isFoodRecovering) {
            issues.Add(BastionIssue.FoodRecovering);
        } else if (isFoodBad) {
            issues.Add(BastionIssue.Food);
        }

        // recovering first!
        if (isWaterRecovering) {
            issues.Add(BastionIssue.WaterRecovering);
        } else if (isWaterBad) {
            issues.Add(BastionIssue.Water);
        }

        /////////////////////////////////////////////////
        // wounded and sick

        var notDeadDefenders = changedData.GetNotDeadDefenders();
        // Only defenders who are not healing count. The loop breaks at the first one wounded for
        // at least _daysWoundedOrSick days, so Wounded is added once however many defenders
        // qualify.
        for (int i = 0; i < notDeadDefenders.Count; i++) {
            BastionDefender defender = notDeadDefenders[i];
            if (defender.State == BastionDefenderState.Wounded && !defender.BastionDefenderHealingState.IsHealing) {
                if (defender.BastionDefenderHealingState.DaysWoundedOrSick >= _daysWoundedOrSick) {
                    issues.Add(BastionIssue.Wounded);
                    break;
                }
            }
        }

        // Same scan for sick defenders, kept separate so that both Wounded and Sick can appear in
        // the list.
        for (int i = 0; i < notDeadDefenders.Count; i++) {
            BastionDefender defender = notDeadDefenders[i];
            if (defender.State == BastionDefenderState.Sick && !defender.BastionDefenderHealingState.IsHealing) {
                if (defender.BastionDefenderHealingState.DaysWoundedOrSick >= _daysWoundedOrSick) {
                    issues.Add(BastionIssue.Sick);
                    break;
                }
            }
        }

        /////////////////////////////////////////////////
        // night scouting
        if (NightChoicesManager.EnabledScouting && _manager != null && !_manager.IsBattleDay() && _data.GetScoutingLevelIncludingNextAttackInfo() == 0) {
            // Raised only with scouting enabled, a manager present, outside a battle day, and a
            // scouting level of 0 that includes next-attack info.
            issues.Add(BastionIssue.Scouting);
        }

        /////////////////////////////////////////////////
        // barrels lack
        BastionAttack latestAttack = _manager != null ? _manager.InitData.GetNextAttack(null) : null;
        // With no manager or no upcoming attack, the armour check is skipped entirely.
        if (latestAttack != null)
        {
            // The next attack's LossModifier plus a margin of _lackofArmoursValue. With
            // LossModifier 3 the packs must total at least 8, so a total of 7.5 raises Armour.
            int requiredValue = latestAttack.LossModifier + _lackofArmoursValue;
            float currentValue = BastionCalculator.GetTotalCurrentLossModifiersValueForPacks(changedData.ArmamentItemPacks);
            if (currentValue < requiredValue) {
                issues.Add(BastionIssue.Armour);
            }
        }

        /////////////////////////////////////////////////
        // arrows
        BastionItemInGame bastionArrow = changedData.FindBastionItem(SpecialItemsIds.Arrow);
        // A missing arrow item raises nothing; otherwise NoArrows and LackOfArrows exclude each
        // other.
        if (bastionArrow != null) {
            if (bastionArrow.Amount <= 0) {
                issues.Add(BastionIssue.NoArrows);
            } else if (bastionArrow.DependentItemRef != null && bastionArrow.DependentItemRef.Amount > bastionArrow.Amount) {
                // The dependent item's amount exceeds the arrow count, for example 40 of it
                // against 25 arrows.
                issues.Add(BastionIssue.LackOfArrows);
            }
        }

        /////////////////////////////////////////////////
        // people

        // weapons
        float totalWeaponsAmount = BastionCalculator.GetTotalItemAmountForPack(changedData.ArmamentItemPacks[0]);
        // Only the first armament pack counts as weapons. The Count > 0 guard avoids dividing by
        // zero, and the float total keeps the ratio fractional.
        if (notDeadDefenders.Count > 0 && totalWeaponsAmount / notDeadDefenders.Count < _weaponsPercent) {
            issues.Add(BastionIssue.Weapon);
        }

        // fortifications
        if (_manager != null && BastionManager.FortificationsUnlocked && changedData.FortificationsValue <= _fortificationsNeeded) {
            // Applies only once fortifications are unlocked and a manager exists.
            issues.Add(BastionIssue.Fortifications);
        }

        return issues;
    }

    /// <summary>
    /// A requirement with DaysOfStatusPersisting of 0 or less is checked only against live data.
    /// Inside the day-start window, a one-day requirement uses only the live check, and a longer
    /// one needs a passing history record for each of the last N days. Later in the day the live
    /// state must pass first, and then the history records must pass as well. A missing record
    /// fails the requirement.
    /// </summary>
    public static bool CheckBastionStatusRequirement(BastionRequirementData requirement) {
        // Minutes 0 through 10 of DayStartHour count as the day-start window.
        bool isCurrentDay = Castle.Hour == OtherConstants.DayStartHour && Castle.Minute <= 10;

        if (requirement.DaysOfStatusPersisting <= 0) {
            return InstantCheckRequirement(requirement);
        } else {
            // there is time passing
            if (isCurrentDay) {
                int dayToCheck = Castle.Day;
                if (requirement.DaysOfStatusPersisting == 1) {
                    // instant history based checking
                    return InstantCheckRequirement(requirement);
                } else {
                    // history based, on day,...
                    for (int i = 0; i < requirement.DaysOfStatusPersisting; i++) {
                        // Walks back from Castle.Day: with N = 3 on day 10 it needs records for
                        // days 10, 9 and 8. Each record is found by a linear Find that takes the
                        // first match.
                        BastionStatusHistory hist = _manager.BastionStatusHistory.Find((x) => x.Day == dayToCheck);
                        if (hist == null) {
                            return false;
                        } else {
                            if (!CheckHistoryRequirement(requirement, hist)) {
                                return false;
                            }
                        }

                        dayToCheck--;
                    }
                    return true;
                }
            } else {
                // nonfinished day
                // 1. check the current requirement first
                if (!InstantCheckRequirement(requirement)) {
                    // Outside the start window the live state must pass before any history is
                    // read.
                    return false;
                } else {
                    int dayToCheck = Castle.Day;
                    if (requirement.DaysOfStatusPersisting == 1) {
                        // instant check and then for the next days from the history
                        BastionStatusHistory hist = _manager.BastionStatusHistory.Find((x) => x.Day == dayToCheck);
                        // With N = 1, both the live check and today's history record must pass.
                        if (hist != null) {
                            return CheckHistoryRequirement(requirement, hist);
                        } else {
                            return false;
                        }
                    } else {
                        // Same walk as in the start window, covering today and the N - 1 days
                        // before it.
                        for (int i = 0; i < requirement.DaysOfStatusPersisting; i++) {
                            BastionStatusHistory hist = _manager.BastionStatusHistory.Find((x) => x.Day == dayToCheck);
                            if (hist == null) {
                                return false;
                            } else {
                                if (!CheckHistoryRequirement(requirement, hist)) {
                                    return false;
                                }
                            }

                            dayToCheck--;
                        }
                        return true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlisted requirement types fall through to false. The history dispatcher below keeps the
    /// same type-to-check pairing, so a new type needs a case in both.
    /// </summary>
    private static bool InstantCheckRequirement(BastionRequirementData requirement) {
        switch (requirement.RequirementType) {
            case BastionRequirementType.Strength:
                return CheckStrength(requirement);
            case BastionRequirementType.Soldiers:
                return CheckSoldiers(requirement);
            case BastionRequirementType.Defence:
                return CheckDefence(requirement);
            case BastionRequirementType.Armament:
                return CheckArmament(requirement);
            case BastionRequirementType.Approvisation:
                return CheckApprovisation(requirement);
            case BastionRequirementType.Morale:
                return CheckMorale(requirement);
        }
        return false;
    }

    private static bool CheckHistoryRequirement(BastionRequirementData requirement, BastionStatusHistory historyData) {
        switch (requirement.RequirementType) {
            case BastionRequirementType.Strength:
                return CheckStrengthHistory(requirement, historyData);
            case BastionRequirementType.Soldiers:
                return CheckSoldiersHistory(requirement, historyData);
            case BastionRequirementType.Defence:
                return CheckDefenceHistory(requirement, historyData);
            case BastionRequirementType.Armament:
                return CheckArmamentHistory(requirement, historyData);
            case BastionRequirementType.Approvisation:
                return CheckApprovisationHistory(requirement, historyData);
            case BastionRequirementType.Morale:
                return CheckMoraleHistory(requirement, historyData);
        }
        return false;
    }

    /// <summary>
    /// Strength compares absolute values: live from GetDefenseValue and historic from the recorded
    /// Strength.
    /// </summary>
    private static bool CheckStrengthHistory(BastionRequirementData req, BastionStatusHistory historyData) => CheckValue(req.Value, historyData.Strength, req.RelationshipOfOrder);
    private static bool CheckStrength(BastionRequirementData req) => CheckValue(req.Value, _data.GetDefenseValue(), req.RelationshipOfOrder);

    /// <summary>
    /// Only Total, Healthy, Wounded and Dead are handled; any other defender state returns false.
    /// </summary>
    private static bool CheckSoldiersHistory(BastionRequirementData req, BastionStatusHistory historyData) {
        switch (req.BastionDefenderState) {
            case BastionDefenderState.Total:
                return CheckValue(req.Value, historyData.AllDefendersCount, req.RelationshipOfOrder);
            case BastionDefenderState.Healthy:
                return CheckValue(req.Value, historyData.HealthyDefendersCount, req.RelationshipOfOrder);
            case BastionDefenderState.Wounded:
                return CheckValue(req.Value, historyData.WoundedDefendersCount, req.RelationshipOfOrder);
            case BastionDefenderState.Dead:
                return CheckValue(req.Value, historyData.DeadDefendersCount, req.RelationshipOfOrder);
        }
        return false;
    }

    private static bool CheckSoldiers(BastionRequirementData req) {
        switch (req.BastionDefenderState) {
            case BastionDefenderState.Total:
                // Total counts every defender who is not dead.
                return CheckValue(req.Value, _data.GetNotDeadDefenders().Count, req.RelationshipOfOrder);
            case BastionDefenderState.Healthy:
                return CheckValue(req.Value, _data.GetHealthyBastionDefenders().Count, req.RelationshipOfOrder);
            case BastionDefenderState.Wounded:
                return CheckValue(req.Value, _data.GetWoundedBastionDefenders().Count, req.RelationshipOfOrder);
            case BastionDefenderState.Dead:
                return CheckValue(req.Value, _data.GetDeadDefenders().Count, req.RelationshipOfOrder);
        }
        return false;
    }

    /// <summary>
    /// Fortifications and armament may be relative, in which case CheckValue turns the value into a
    /// percentage of the matching maximum before comparing.
    /// </summary>
    private static bool CheckDefenceHistory(BastionRequirementData req, BastionStatusHistory historyData) => CheckValue(req.Value, historyData.FortificationsPoints, req.RelationshipOfOrder, req.IsRelativeValue, historyData.MaxFortificationsPoints);
    private static bool CheckDefence(BastionRequirementData req) => CheckValue(req.Value, _data.FortificationsValue, req.RelationshipOfOrder, req.IsRelativeValue, _data.MaxFortificationsValue);

    private static bool CheckArmamentHistory(BastionRequirementData req, BastionStatusHistory historyData) => CheckValue(req.Value, historyData.ArmamentPoints, req.RelationshipOfOrder, req.IsRelativeValue, historyData.MaxArmamentPoints);
    private static bool CheckArmament(BastionRequirementData req) => CheckValue(req.Value, _data.ArmamentValue, req.RelationshipOfOrder, req.IsRelativeValue, _data.MaxArmamentValue);

    /// <summary>
    /// IsFood selects food, otherwise water. Live food uses VictuallingFirstValue and live water
    /// uses VictuallingSecondValue, each with its own maximum.
    /// </summary>
    private static bool CheckApprovisationHistory(BastionRequirementData req, BastionStatusHistory historyData) {
        if (req.IsFood) {
            return CheckValue(req.Value, historyData.FoodPoints, req.RelationshipOfOrder, req.IsRelativeValue, historyData.MaxFoodPoints);
        } else {
            return CheckValue(req.Value, historyData.WaterPoints, req.RelationshipOfOrder, req.IsRelativeValue, historyData.MaxWaterPoints);
        }
    }
    private static bool CheckApprovisation(BastionRequirementData req) {
        if (req.IsFood) {
            return CheckValue(req.Value, _data.VictuallingFirstValue, req.RelationshipOfOrder, req.IsRelativeValue, _data.MaxVictuallingFirstValue);
        } else {
            return CheckValue(req.Value, _data.VictuallingSecondValue, req.RelationshipOfOrder, req.IsRelativeValue, _data.MaxVictuallingSecondValue);
        }
    }

    /// <summary>
    /// Morale is always compared as an absolute value.
    /// </summary>
    private static bool CheckMorale(BastionRequirementData req) => CheckValue(req.Value, _data.CurrentMorale, req.RelationshipOfOrder);
    private static bool CheckMoraleHistory(BastionRequirementData req, BastionStatusHistory historyData) => CheckValue(req.Value, historyData.Morale, req.RelationshipOfOrder);


    /// <summary>
    /// When relative, currentValue becomes a percentage of maxValue: 30 of 120 gives 25, which
    /// passes HigherThanOrExactly against 25 and fails LowerThan. maxValue is read only when
    /// isRelativeValue is true.
    /// </summary>
    private static bool CheckValue(float valueToCheck, float currentValue, RelationshipOfOrder relationshipOfOrder, bool isRelativeValue = false, float maxValue = 0) {
        if (isRelativeValue) {
            currentValue = currentValue / maxValue * 100;
        }

        switch (relationshipOfOrder) {
            case RelationshipOfOrder.HigherThanOrExactly:
                // HigherThanOrExactly includes equality, while LowerThan is strict; Exactly compares floats
                // directly.
                return currentValue >= valueToCheck;
            case RelationshipOfOrder.LowerThan:
                return currentValue < valueToCheck;
            case RelationshipOfOrder.Exactly:
                return currentValue == valueToCheck;
        }

        // Any other relationship fails the check.
        return false;
    }

    /// <summary>
    /// Defence maps to fortifications and Approvisation to approvisation; an unmatched type falls
    /// back to BastionStrength.
    /// </summary>
    public static TodoRequirementType ConvertToTodoRequirement(BastionRequirementType reqType) {
        switch (reqType) {
            case BastionRequirementType.Strength:
                return TodoRequirementType.BastionStrength;
            case BastionRequirementType.Soldiers:
                return TodoRequirementType.BastionSoldiers;
            case BastionRequirementType.Defence:
                return TodoRequirementType.BastionFortifications;
            case BastionRequirementType.Armament:
                return TodoRequirementType.BastionArmament;
            case BastionRequirementType.Approvisation:
                return TodoRequirementType.BastionApprovisation;
            case BastionRequirementType.Morale:
                return TodoRequirementType.BastionMorale;
        }
        return TodoRequirementType.BastionStrength;
    }

}
