/*
 * Tracks the rat traps placed in the world and, once per new day, decides which baited traps catch
 * something. The new-day callback first computes a balance value from the castle's state: food and
 * caracass stock value, Fireplace and ButchersTable buildings, the bastion victualling ratio, and
 * heroes at critical thirst or hunger. That value sets a cap on rewards for the day and can force
 * one reward. The callback then walks the traps in shuffled order, rolls each baited trap's
 * trigger and hands out rewards until the cap is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class RatTrapsManager : MonoBehaviour
{
    /// <summary>
    /// Traps registered from outside; duplicates are rejected on registration. The list is
    /// reordered in place every day by the shuffle, so its order carries no meaning.
    /// </summary>
    private List<RatTrapObject> _ratTraps = new List<RatTrapObject>();

    private void Start()
    {
        // Subscribes the daily reward pass at Normal priority; OnDestroy removes the same
        // delegate, so the two must stay paired.
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, TryGenerateRatTrapRewards);
    }

    private void OnDestroy()
    {
        _ratTraps.Clear();
        StaticTagFinder.CoreLoop.UnregisterNewDayAction(TryGenerateRatTrapRewards);
    }

    public void RegisterRatTrap(RatTrapObject ratTrap)
    {
        // Contains keeps each trap in the list at most once, so a double registration cannot give
        // one trap two rolls per day.
        if(!_ratTraps.Contains(ratTrap))
        {
            _ratTraps.Add(ratTrap);
        }
    }

    public void UnregisterRatTrap(RatTrapObject ratTrap)
    {
        if(_ratTraps.Contains(ratTrap))
        {
            _ratTraps.Remove(ratTrap);
        }
    }

    private void TryGenerateRatTrapRewards()
    {
        // With no traps the cap is not computed, so the balancer log and the core loop's rat-trap
        // log are not updated that day.
        if(_ratTraps.Count == 0)
        {
            return;
        }
        int caughtThingsCap = GetCaughtThingsCap(out bool guaranteedOneReward);
        Debug.LogFormat("[RatTrap] Autobalancer. Cap rewards: {0}. Guarnteed one reward: {1}", caughtThingsCap, guaranteedOneReward);
        int caughtThings = 0;

        // Shuffling varies which traps get the limited rewards each day; without it the
        // registration order would always favour the same traps once the cap is hit.
        _ratTraps.Shuffle();

        for (int i = 0; i < _ratTraps.Count; i++)
        {
            RatTrapObject ratTrap = _ratTraps[i];
            RatTrapComponentData ratTrapData = ratTrap.ComponentData as RatTrapComponentData;

            // Destroyed traps are skipped before any counter changes, so their baited-day count is
            // neither advanced nor reset.
            if (ratTrap.IsDestroyed())
            {
                continue;
            }

            if(ratTrap.IsBaited)
            {
                // The baited-day count grows on every daily pass while the trap stays baited,
                // whether or not it triggers.
                ratTrap.ElapsedDaysWithBaitedStatus++;

                // Unity's integer Random.Range excludes its upper bound, so the roll is 1 to 100;
                // a TriggerChance of 30 then triggers on rolls 1–30, which is 30% of outcomes.
                int chanceToDrawItem = UnityEngine.Random.Range(1, 101);

                // Any one of three conditions triggers the trap: a forced reward still pending,
                // the trap having been baited for MaxDayDrop days or more, or a successful roll.
                if (guaranteedOneReward || ratTrap.ElapsedDaysWithBaitedStatus >= ratTrapData.MaxDayDrop || chanceToDrawItem <= ratTrapData.TriggerChance)
                {
                    // A triggered trap still gives nothing once the day's cap is used up or its
                    // data lists no items to draw.
                    if(caughtThings < caughtThingsCap && ratTrapData.ItemsToDraw.Count > 0)
                    {
                        Debug.LogFormat("[RatTrap] has been triggered. Elapsed baited days: {0}, max Days to drop: {1}. TriggerChance: {2}, Randomed: {3}.", 
                            ratTrap.ElapsedDaysWithBaitedStatus, ratTrapData.MaxDayDrop, ratTrapData.TriggerChance, chanceToDrawItem);

                        ratTrap.GenerateRewardAndManageInventories(ratTrapData.ItemsToDraw);
                        ratTrap.SetRewardReadyToCollect();

                        StaticTagFinder.CommonInventory.SortStackItemsAndCallEvent(true);
                        // The forced reward is consumed by the first trap that pays out, so at
                        // most one trap benefits from it.
                        guaranteedOneReward = false;
                        caughtThings++;
                    }
                }
            }
            else
            {
                // An unbaited trap restarts its day count, so MaxDayDrop counts consecutive baited
                // days.
                ratTrap.ElapsedDaysWithBaitedStatus = 0;
            }
        }
    }

    /// <summary>
    /// Returns the day's reward cap and reports through the out parameter whether one reward is
    /// forced. The balance value is the fireplace multiplier times the food-plus-caracass value
    /// terms, minus a bastion term and a penalty for heroes in critical need. For example, a
    /// multiplier of 1.5, modifiers of 4 and 2, a bastion ratio of 0.6 and one critical hero at a
    /// multiplier of 3 give 1.5*(4+2)-2-3 = 4.
    /// </summary>
    private int GetCaughtThingsCap(out bool guaranteedOneReward)
    {
        bool friendlyFire = false;
        bool butcher = false;

        int anyStatisticOnCritical = 0;
        float foodValue = 0;
        float caracassValue = 0;

        List<Building> buildingsRef = StaticTagFinder.InteractiveObjectManager.GetAllRegisteredBuildingsRef();
        for (int i = 0; i < buildingsRef.Count; i++)
        {
            Building building = buildingsRef[i];
            BuildingBaseData currentBuildingData = StaticTagFinder.IODatabase.GetBuildingData(building.BuildingId);

            // Only a tier II fireplace counts, and only when no template object is attached and
            // its buttons are not hidden by the trigger system.
            if (building.SpecialBuilding == SpecialBuilding.Fireplace && currentBuildingData.Tier == BuildingTier.II
                && building.AttachedTemplateObject == null && !building.AreButtonsHiddenByTriggerSystem())
            {
                friendlyFire = true;
            }
            if (building.SpecialBuilding == SpecialBuilding.ButchersTable && building.AttachedTemplateObject == null && !building.AreButtonsHiddenByTriggerSystem())
            {
                butcher = true;
            }
            // The scan stops once both buildings are found, since neither flag can change back to
            // false.
            if (friendlyFire && butcher) {
                break;
            }
        }

        // Food value is the sum of BuyValue times Amount over every item with the Food component.
        // For example, 3 items of value 5 plus 2 of value 10 give 35.
        List<Item> food = StaticTagFinder.CommonInventory.Inventory.GetAllItemsWithComponent(ItemComponentType.Food, true, true);
        for (int i = 0; i < food.Count; i++)
        {
            foodValue += food[i].BuyValue * food[i].Amount;
        }

        // The caracass stock is only counted when a usable ButchersTable exists; otherwise its
        // term stays 0.
        if (butcher)
        {
            List<Item> caracasses = StaticTagFinder.CommonInventory.Inventory.GetAllItemsOfId(10);
            for (int i = 0; i < caracasses.Count; i++)
            {
                caracassValue += caracasses[i].BuyValue * caracasses[i].Amount;
            }
        }

        // The current victualling value divided by its maximum, rounded to one decimal; for
        // example 37 of 50 gives 0.74, which rounds to 0.7.
        double bastionFoodModifier = System.Math.Round(StaticTagFinder.BastionManager.CurrentData.VictuallingFirstValue / StaticTagFinder.BastionManager.CurrentData.MaxVictuallingFirstValue, 1);

        List<Character> chars = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < chars.Count; i++)
        {
            Character hero = chars[i];

            // A hero counts once whether thirst, hunger or both are critical.
            if (!hero.Statistics.IsStatisticNotOnCriticalLevel(BaseStats.Thirst) || !hero.Statistics.IsStatisticNotOnCriticalLevel(BaseStats.Hunger))
            {
                anyStatisticOnCritical++;
            }
        }

        float firePlaceMultiplier = friendlyFire ? AutoBalancerConstants.RatTrapItemsValueModifier : AutoBalancerConstants.RatTrapItemsValueModifierBase;
        float foodModifier = (float)foodValue / AutoBalancerConstants.RatTrapItemsValueDivider;
        float caracassModifier = (float)caracassValue / AutoBalancerConstants.RatTrapCaracassValueDivider;
        float thirstOrHungryCharsModifier = anyStatisticOnCritical * AutoBalancerConstants.RatTrapThirstOrHungryCharacterMultiplier;
        // Maps the rounded ratio linearly: 0.0 gives -4, 0.4 gives 0 and 1.0 gives 6. A
        // well-stocked bastion therefore lowers the balance value, while a nearly empty one raises
        // it.
        float bastionModifier = 10 * (float)bastionFoodModifier - 4;

        float balancer = firePlaceMultiplier * (foodModifier + caracassModifier) - bastionModifier - thirstOrHungryCharsModifier;

        Debug.LogFormat("[RatTrap] Autobalancer. Fireplace multiplier: {0}, food divided value: {1}, caracass divided value: {2}, bastion food modifier: {3}, thirst or hungry characters modifier: {4}",
            firePlaceMultiplier, foodModifier, caracassModifier, bastionModifier, thirstOrHungryCharsModifier);

        string balancerInfo = string.Format("[RatTrap] Autobalancer. Balancer value: {0}*({1}+{2})-{3}-{4}={5}",
            firePlaceMultiplier, foodModifier, caracassModifier, bastionModifier, thirstOrHungryCharsModifier, balancer);

        Debug.Log(balancerInfo);

        StaticTagFinder.CoreLoop.UpdateRatTrapLog(balancerInfo);

        // A low balance value forces one reward regardless of the trigger rolls.
        guaranteedOneReward = balancer <= AutoBalancerConstants.RatTrapMinBalancerValue;

        // A balance value at or above the maximum threshold selects the RatCaughtWorse cap;
        // anything below it selects the RatCaughtBetter cap.
        return balancer >= AutoBalancerConstants.RatTrapMaxBalancerValue ? AutoBalancerConstants.RatTrapRatCaughtWorseCap : AutoBalancerConstants.RatTrapRatCaughtBetterCap;
    }
}
