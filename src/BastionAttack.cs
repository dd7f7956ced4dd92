/*
 * Plain serializable data for one attack on the bastion: its timing, strength bounds, loss
 * modifiers, NG+ adjustments, battle ticks and bombardment. The SiegeEditor attributes attach
 * groups, ranges, widths and labels to the fields. No logic runs here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BastionAttack
{
    public int Id = 0;
    public bool SetExactDay = false;
    public int DelayModifier = 0;
    public int Day;

    [SiegeEditorGroup("BastionAttackMainValues")]
    public bool AlwaysShowAttackInfo;

    [SiegeEditorGroup("BastionAttackMainValues")]
    [SiegeEditorRange(1, 999)] public float BaseAttackStrength;

    /// <summary>
    /// The defaults give a 20–50 strength span, and each end carries a 1–999 range attribute.
    /// </summary>
    [SiegeEditorGroup("BastionAttackMainValues")]
    [SiegeEditorRange(1, 999)] public int MinStrength = 20;

    [SiegeEditorGroup("BastionAttackMainValues")]
    [SiegeEditorRange(1, 999)] public int MaxStrength = 50;

    /// <summary>
    /// Both tick margins default to 120, and their labels state them in minutes.
    /// </summary>
    [SiegeEditorGroup("BastionAttackMainValues")]
    [SiegeEditorRange(10, 500)][SiegeEditorTagNameField("Time before first tick (min.)")] public int TimeBeforeFirstTick = 120;

    [SiegeEditorGroup("BastionAttackMainValues")]
    [SiegeEditorRange(10, 500)][SiegeEditorTagNameField("Time after last tick (min.)")] public int TimeAfterLastTick = 120;

    /// <summary>
    /// No default is given, so this starts at 0, below its 1–10 range attribute, until set.
    /// </summary>
    [SiegeEditorGroup("BastionAttackMainValues")]
    [SiegeEditorRange(1, 10)]public int LossModifier;

    [SiegeEditorGroup("BastionAttackMainValues")]
    public bool AddBastionStrength = false;


    public BastionConsequenceCategory ExcludeFromRandomTick;

    [SiegeEditorGroup("BastionBattleNgPlus")]
    public bool FewBattles;

    [SiegeEditorGroup("BastionBattleNgPlus")]
    public bool AverageBattles;

    [SiegeEditorGroup("BastionBattleNgPlus")]
    public bool ManyBattles;

    /// <summary>
    /// NG+ defaults are -5 attack power on easy and +7 on hard, with loss modifiers of 0 and 6.
    /// </summary>
    [SiegeEditorGroup("BastionBattleNgPlus")]
    [SiegeEditorCustomWidth(210.0f)]
    public int NGPlusEasyLossModifier = 0;

    [SiegeEditorGroup("BastionBattleNgPlus")]
    [SiegeEditorCustomWidth(210.0f)]
    public int NGPlusAttackPowerModifierEasy = -5;

    [SiegeEditorGroup("BastionBattleNgPlus")]
    [SiegeEditorCustomWidth(210.0f)]
    public int NGPlusAttackPowerModifierHard = 7;

    [SiegeEditorGroup("BastionBattleNgPlus")]
    [SiegeEditorCustomWidth(210.0f)]
    public int NGPlusHardLossModifier = 6;

    /// <summary>
    /// One exclusion flag per battle category; each defaults to false, so no category is excluded.
    /// </summary>
    public bool ExcludeDefendersFromRandomBattleTick = false;
    public bool ExcludeArmamentFromRandomBattleTick = false;
    public bool ExcludeFortificationsFromRandomBattleTick = false;
    public List<BattleTick> BattleTicks;
    public BattleBombardment Bombardment;

    //NG+
    public int DefendersToGive = 0;
}
