/*
 * Shared daily healing roll used by the sickness and wound steps. CalculateChange picks a heal
 * quality from the character's applied heal items using the overridable quality checks. It
 * combines that quality with sleep type and the current level into a value, then maps the value
 * and a roll from 0 to 100 to a point change. GetLevel turns points into a StatisticLevels band
 * and sets the critical flag and dying-day counter. TryAddNotification reports when points cross
 * into the top band.
 */
using System;
using UnityEngine;

public class HealthChangesBase : MonoBehaviour
{
    public int CalculateChange(Character character, StatisticLevels woundLevel, string debugContext = null)
    {
        int change = 0;
        int value = 0;
        int healQuality = 0;
        for (int i = 0; i < character.HealItemsApplied.Count; i++)
        {
            int id = character.HealItemsApplied[i];
            // Quality only ever rises: Normal (0) to Poor (1) or Good (2), and Poor to Good; once
            // Good it stays Good. Items [poor, good] and [good, poor] both give 2.
            if (healQuality == 0 && (IsItemGoodQuality(id) || IsItemPoorQuality(id)) || healQuality == 1 && IsItemGoodQuality(id))
                healQuality = IsItemGoodQuality(id) ? 2 : 1; //Good:2, Poor:1, Normal:0
        }

        // At Good or any lower enum value the value stays 0, and GetHealingResult(0) returns 0, so
        // no change happens.
        if (woundLevel > StatisticLevels.Good)
            value = GetHealingValue((int)character.Statistics.SleepType, healQuality, (int)woundLevel);

        // The int overload excludes the upper bound, so the roll is 0 to 100 inclusive.
        int random = UnityEngine.Random.Range(0, 101);
        change = GetHealingResult(value, random);
        Debug.LogFormat("###{8}### {0} has value '{1}' and returns {6}. SleepType: {2} (fatigue: {3}), HasHealingWoundsItemApplied: {4}, woundLevel: {5}, random: {7}", character.NameTag, value, character.Statistics.SleepType, character.Statistics.Fatigue, character.Statistics.HasHealingWoundsItemApplied, woundLevel, change, random, debugContext == null ? string.Empty : debugContext);

        return change;

    }

    protected virtual bool IsItemGoodQuality(int id)
    {
        return false;
    }

    protected virtual bool IsItemPoorQuality(int id)
    {
        return false;
    }

    /// <summary>
    /// Example: sleepType 2, healMod 1, woundLevel 3 gives 2*4*1 + 2 - 3 = 7. With healMod 0 the
    /// result reduces to sleepType - woundLevel.
    /// </summary>
    public int GetHealingValue(int sleepType, int healMod, int woundLevel)
    {
        return sleepType * 4 * healMod + sleepType - woundLevel;
    }

    /// <summary>
    /// Thresholds: above 8 gives 40; 3 to 8 gives 25; 1 or 2 gives 15; 0 gives 0. Exactly -1 gives
    /// -10 when the roll is at most 10, and lower values give -10 when the roll is at most 50.
    /// Rolls from CalculateChange never exceed 100, so the 25 and 15 branches always pay out.
    /// </summary>
    public int GetHealingResult(int value, int random)
    {
        if (value > 8)
        {
            return 40;
        }
        if (value > 2)
        {
            if (random <= 100)
                return 25;
            return 0;
        }
        if (value > 0)
        {
            if (random <= 100)
                return 15;
            return 0;
        }
        if (value == 0)
        {
            return 0;
        }
        if (value == -1)
        {
            if (random <= 10)
                return -10;
            return 0;
        }
        if (random <= 50)
            return -10;
        return 0;

    }

    /// <summary>
    /// Bands are checked from the highest threshold down and the first match wins, so the constants
    /// must decrease from HighestLevel to BadLevel and stay above 0. Only at 0 or fewer points is
    /// daysDying left untouched; every other band resets it.
    /// </summary>
    protected StatisticLevels GetLevel(int points, ref bool criticalState, ref int daysDying)
    {
        if (points >= CharacterConstants.HighestLevel)
        {
            criticalState = false;
            daysDying = 0;
            return StatisticLevels.Good;
        }
        if (points >= CharacterConstants.MediumLevel)
        {
            criticalState = false;
            daysDying = 0;
            return StatisticLevels.Medium;
        }
        if (points >= CharacterConstants.LowLevel)
        {
            criticalState = false;
            daysDying = 0;
            return StatisticLevels.Low;
        }
        if (points >= CharacterConstants.BadLevel)
        {
            criticalState = false;
            daysDying = 0;
            return StatisticLevels.Bad;
        }
        if (points > 0)
        {
            criticalState = true;
            daysDying = 0;
            return StatisticLevels.Critical;
        }
        criticalState = true; 
        return StatisticLevels.VeryCritical;
    }

    /// <summary>
    /// A notification is added only on the upward crossing into HighestLevel, not while points stay
    /// above it.
    /// </summary>
    protected void TryAddNotification(Character character, int pointsBeforeChange, int pointsAfterChange)
    {
        if (pointsBeforeChange < CharacterConstants.HighestLevel && pointsAfterChange >= CharacterConstants.HighestLevel)
            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.CharacterHealed, null, character, null);
    }
}
