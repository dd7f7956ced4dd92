/*
 * Per-defender healing counters that can be copied from another instance or a save row. The
 * recovery length depends on item quality, and Reset clears every counter after recovery.
 */
using System;

[Serializable]
public class BastionDefenderHealingState
{
    public bool IsHealing;
    public int DaysHealing;
    public int DaysWoundedOrSick;
    public bool IsGoodItemApplied;

    public BastionDefenderHealingState() { }

    public BastionDefenderHealingState(BastionDefenderHealingState source)
    {
        IsHealing = source.IsHealing;
        DaysHealing = source.DaysHealing;
        DaysWoundedOrSick = source.DaysWoundedOrSick;
        IsGoodItemApplied = source.IsGoodItemApplied;
    }

    public BastionDefenderHealingState(BastionDefenderHealingStateSaveGameRow row)
    {
        IsHealing = row.IsHealing;
        DaysHealing = row.DaysHealing;
        // The row's DaysWounded and IsGoodBandageApplied feed the general sick-or-wounded counter
        // and the quality flag.
        DaysWoundedOrSick = row.DaysWounded;
        IsGoodItemApplied = row.IsGoodBandageApplied;
    }

    public int DaysToRecover
    {
        get
        {
            // A good item shortens treatment to 2 days; otherwise it takes 3.
            return IsGoodItemApplied ? 2 : 3;
        }
    }

    public void Reset()
    {
        IsHealing = false;
        DaysHealing = 0;
        DaysWoundedOrSick = 0;
        IsGoodItemApplied = false;
    }
}
