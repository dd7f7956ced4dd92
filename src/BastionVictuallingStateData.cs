/*
 * Holds one resource's victualling status, used for both food and water by the status checker. It
 * keeps good and bad flags derived from a percentage of the maximum, streak counters, and reward
 * and penalty buffs with their clearing counters. ApplyData first refreshes the flags through
 * UpdateStatus, then advances the streaks, switches the buffs on or off, and updates the counters;
 * each call moves every counter by one step. Both non-default constructors copy all eleven fields,
 * from another instance or from a save-game row.
 */
using System;
using UnityEngine;

[Serializable]
public class BastionVictuallingStateData
{
    public bool IsBadVictualling;
    public bool IsBadVictuallingPenaltyOn;
    public bool IsGoodVictualling;
    public bool IsGoodVictuallingRewardOn;
    public bool IsBadVictuallingClearing;
    public bool IsGoodVictuallingClearing;

    public int DaysWithBadVictualling;
    public int DaysWithGoodVictualling;
    public int DaysWithReward;

    public int DaysClearingBadVictuallingPenalty;
    public int DaysClearingGoodVictuallingReward;

    public BastionVictuallingStateData() { }

    public BastionVictuallingStateData(BastionVictuallingStateData source) {
        IsBadVictualling = source.IsBadVictualling;

        IsBadVictuallingPenaltyOn = source.IsBadVictuallingPenaltyOn;
        IsGoodVictualling = source.IsGoodVictualling;
        IsGoodVictuallingRewardOn = source.IsGoodVictuallingRewardOn;

        IsBadVictuallingClearing = source.IsBadVictuallingClearing;
        IsGoodVictuallingClearing = source.IsGoodVictuallingClearing;

        DaysWithBadVictualling = source.DaysWithBadVictualling;
        DaysWithGoodVictualling = source.DaysWithGoodVictualling;
        DaysWithReward = source.DaysWithReward;

        DaysClearingBadVictuallingPenalty = source.DaysClearingBadVictuallingPenalty;
        DaysClearingGoodVictuallingReward = source.DaysClearingGoodVictuallingReward;
    }

    public BastionVictuallingStateData(BastionVictuallingStateDataSaveGameRow row) {
        IsBadVictualling = row.IsBadVictualling;

        IsBadVictuallingPenaltyOn = row.IsBadVictuallingPenaltyOn;
        IsGoodVictualling = row.IsGoodVictualling;
        IsGoodVictuallingRewardOn = row.IsGoodVictuallingRewardOn;

        IsBadVictuallingClearing = row.IsBadVictuallingClearing;
        IsGoodVictuallingClearing = row.IsGoodVictuallingClearing;

        DaysWithBadVictualling = row.DaysWithBadVictualling;
        DaysWithGoodVictualling = row.DaysWithGoodVictualling;
        DaysWithReward = row.DaysWithReward;

        DaysClearingBadVictuallingPenalty = row.DaysClearingBadVictuallingPenalty;
        DaysClearingGoodVictuallingReward = row.DaysClearingGoodVictuallingReward;
    }

    /// <summary>
    /// The percentage is current over max, times 100. The clearing flags overlap the status flags
    /// at the thresholds: at exactly CriticalLevel, for example 40 of 200 with CriticalLevel 20,
    /// IsBadVictualling and IsBadVictuallingClearing are both true.
    /// </summary>
    public void UpdateStatus(float currentValue, float maxValue, BastionInitData initData) {
        float currentValueCaptured = currentValue;
        float maxValueCaptured = maxValue;

        float percentFirstValue = (currentValueCaptured / maxValueCaptured) * 100;
        IsGoodVictualling = percentFirstValue >= initData.AbundantLevel;
        IsBadVictualling = percentFirstValue <= initData.CriticalLevel;
        IsBadVictuallingClearing = percentFirstValue >= initData.CriticalLevel;
        IsGoodVictuallingClearing = percentFirstValue < initData.AbundantLevel;
    }

    /// <summary>
    /// UpdateStatus must run first, because every branch below reads the flags it has just set for
    /// this call.
    /// </summary>
    public void ApplyData(float currentValue, float maxValue, float change, BastionInitData initData) {
        UpdateStatus(currentValue, maxValue, initData);

        UnityEngine.Debug.LogFormat("[Bastion] Good vicutalling this day: {0}. Bad victualling this day: {1}", IsGoodVictualling, IsBadVictualling);

        if (IsGoodVictualling) {
            DaysWithGoodVictualling++;
            // With DaysToStartReward 3, the third consecutive good call turns the reward on.
            if (DaysWithGoodVictualling >= initData.DaysToStartReward) {
                UnityEngine.Debug.Log("[Bastion] Victualling REWARD buff is ON.");
                // reward!
                IsGoodVictuallingRewardOn = true;
            }
        } else {
            if (IsGoodVictuallingRewardOn) {
                // Reads the clearing count from earlier calls, since that counter is advanced only
                // at the end of this method.
                if (DaysClearingGoodVictuallingReward >= initData.DaysOfRewardPersisting) {
                    IsGoodVictuallingRewardOn = false;
                    UnityEngine.Debug.Log("[Bastion] Victualling REWARD buff is OFF.");
                    // reward is OFF!
                }
            }
            // Any call that is not good breaks the streak, even while the reward persists.
            DaysWithGoodVictualling = 0;
        }

        if (IsBadVictualling) {
            DaysWithBadVictualling++;
            if (DaysWithBadVictualling >= initData.DaysToStartPenalty) {
                UnityEngine.Debug.Log("[Bastion] Victualling PENALTY buff is ON.");
                // penalty!
                IsBadVictuallingPenaltyOn = true;
            }
        } else {
            // The penalty mirrors the reward: it turns off only after DaysOfPenaltyPersisting
            // clearing calls have built up.
            if (IsBadVictuallingPenaltyOn) {
                if (DaysClearingBadVictuallingPenalty >= initData.DaysOfPenaltyPersisting) {
                    UnityEngine.Debug.Log("[Bastion] Victualling PENALTY buff is OFF.");
                    // penalty is OFF!
                    IsBadVictuallingPenaltyOn = false;
                }
            }
            DaysWithBadVictualling = 0;
        }

        // also update three counters
        if (IsGoodVictuallingRewardOn) {
            // Counts consecutive calls that end with the reward on; zero otherwise.
            DaysWithReward = DaysWithReward + 1;
        } else {
            DaysWithReward = 0;
        }

        if (IsBadVictuallingPenaltyOn && IsBadVictuallingClearing) {
            // Advances only while the penalty is on and the level is at or above CriticalLevel;
            // any other call restarts the count.
            DaysClearingBadVictuallingPenalty = DaysClearingBadVictuallingPenalty + 1;
        } else {
            DaysClearingBadVictuallingPenalty = 0;
        }

        if (IsGoodVictuallingRewardOn && IsGoodVictuallingClearing) {
            // Advances only while the reward is on and the level is below AbundantLevel.
            DaysClearingGoodVictuallingReward = DaysClearingGoodVictuallingReward + 1;
        } else {
            DaysClearingGoodVictuallingReward = 0;
        }
    }


}
