/*
 * A garrison defender whose healing moves forward once per day. HealOnDayChanged counts the days a
 * sick or wounded defender has spent that way. It makes the defender healthy through either a
 * random autorecover roll, once a configured number of days has passed, or a treatment started by
 * ApplyItem running its full length. ApplyItem starts treatment only when the item fits the
 * defender's current condition. The copy and save-row constructors build a separate healing-state
 * object.
 */
using System;

[Serializable]
public class BastionDefender
{
    public BastionDefenderState State;
    public BastionDefenderHealingState BastionDefenderHealingState;

    public BastionDefender()
    {
        BastionDefenderHealingState = new BastionDefenderHealingState();
    }

    public BastionDefender(BastionDefender source)
    {
        State = source.State;
        BastionDefenderHealingState = new BastionDefenderHealingState(source.BastionDefenderHealingState);
    }

    public BastionDefender(BastionDefenderSaveGameRow row)
    {
        State = row.State;
        BastionDefenderHealingState = new BastionDefenderHealingState(row.BastionDefenderHealingState);
    }

    /// <summary>
    /// The day counter goes up before the check, so with DaysToDefenderAutorecover 3 the first roll
    /// comes on the third call. Random.Range(0,100) gives 0 to 99, so chance 30 succeeds 30% of the
    /// time, 0 never and 100 always. Treatment days advance only when autorecover does not fire.
    /// With a good item, DaysToRecover is 2, so the defender recovers on the second healing day. A
    /// healthy defender is left as it is and the method returns false.
    /// </summary>
    public bool HealOnDayChanged() // Returns true when state changed
    {
        if (State == BastionDefenderState.Sick || State == BastionDefenderState.Wounded)
        {
            BastionDefenderHealingState.DaysWoundedOrSick++;
            var days = StaticTagFinder.BastionManager.InitData.DaysToDefenderAutorecover;
            var chance = StaticTagFinder.BastionManager.InitData.ChanceForDefenderAutorecover;
            if (BastionDefenderHealingState.DaysWoundedOrSick >= StaticTagFinder.BastionManager.InitData.DaysToDefenderAutorecover &&
                UnityEngine.Random.Range(0, 100) < chance)
            {
                State = BastionDefenderState.Healthy;
                BastionDefenderHealingState.Reset();
                return true;
            }
            else if (BastionDefenderHealingState.IsHealing)
            {
                BastionDefenderHealingState.DaysHealing++;
                if (BastionDefenderHealingState.DaysHealing >= BastionDefenderHealingState.DaysToRecover)
                {
                    State = BastionDefenderState.Healthy;
                    BastionDefenderHealingState.Reset();
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Has an effect only on wounded defenders. Applying again overwrites the quality flag but
    /// keeps the DaysHealing already counted.
    /// </summary>
    public void ApplyItem(ItemComponentHealWounds itemCompWounds)
    {
        if (State == BastionDefenderState.Wounded)
        {
            BastionDefenderHealingState.IsGoodItemApplied = itemCompWounds.IsBetterHealingItem;
            BastionDefenderHealingState.IsHealing = true;
        }
    }

    /// <summary>
    /// The sickness counterpart: it acts only on sick defenders and takes its quality from
    /// GoodQuality.
    /// </summary>
    public void ApplyItem(ItemComponentHealSickness itemCompSickness)
    {
        if (State == BastionDefenderState.Sick)
        {
            BastionDefenderHealingState.IsGoodItemApplied = itemCompSickness.GoodQuality;
            BastionDefenderHealingState.IsHealing = true;
        }
    }
}
