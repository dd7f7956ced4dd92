/*
 * Decides whether a queued speech still fits the game state and, for leveled character situations,
 * shifts which level is spoken. CheckSpeech looks up a character by name tag; when one matches, it
 * compares the situation against that character's current statistics, otherwise it checks
 * game-wide state such as buildings, inventory, animals and bastion status. The situation and
 * transform are passed by reference, so callers read them back afterwards. The speech manager's
 * random-pick path calls this for a queued entry, removes the entry on false, and on true builds
 * the spoken speech from the possibly rewritten values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpeechCanBeSpoken : MonoBehaviour
{
    [HideInInspector] public SpeechManager SpeechManager;

    /// <summary>
    /// Returns false when the speech no longer fits the current state, and true otherwise; any
    /// situation not handled below, or that reaches the end of its case, yields true. Only the
    /// UpgradeWorkshop case assigns transform, and only the leveled character cases change
    /// situation.
    /// </summary>
    public bool CheckSpeech(ref Situation situation, string CharacterName, ref Transform transform) //check if we can generate speech on this transform, keep in mind that sometimes we want to pass in a reference to a transform that do not exist YET (example: BreakGate / BreakGateSoon)
    {
        List<Character> charactersRef = StaticTagFinder.CharactersRefManager.GetCharactersRef(); //get list of characters
        // Find returns the first character with an equal NameTag, or null; null routes the call to
        // the world-state checks in the else branch even for a character situation, where such
        // situations hit the default and return true.
        Character character = charactersRef.Find(x => x.NameTag == CharacterName); //check if there is a character with certain nameTag

        if (character != null) //if there is a character with certain nameTag 
        {
            // The branch depends only on whether a character matched, not on the kind of
            // situation: a building or inventory situation sent with a matching name tag reaches
            // the default below and returns true without its check.
            switch (situation)
            {
                //CHARACTER
                case Situation.Sick_NotSpeechable:
                    // Returns false only at Sickness0; every other health level reaches the final
                    // true.
                    if (character.Statistics.GetHealthStatistics() == Statistics.Sickness0)
                        return false;
                    break;
                case Situation.WoundNotSpeechable:
                    // Same shape for hit points: false only at Wounds0.
                    if (character.Statistics.GetHitPointsStatistics() == Statistics.Wounds0)
                        return false;
                    break;
                case Situation.FeelingWorse_NotSpeechable:
                    // Compares enum values as ints and returns false when either the last sickness
                    // level or the last hit-point level is greater than the current one. Example:
                    // LastSickLevel 3 and SickLevel 2 give 3 > 2, so false; equal levels on both
                    // stats return true.
                    if ((int)character.Statistics.LastSickLevel > ((int)character.Statistics.SickLevel) || (int)character.Statistics.LastHitPointsLevel > (int)character.Statistics.HitPointsLevel)
                        return false;
                    break;
                case Situation.Hungry2_NonSpeechable:
                    // Hunger runs one level below the situation: Hungry2 is kept unchanged at
                    // Hunger3 and Hungry3 at Hunger4, and each step of three enum values moves the
                    // situation one hunger level. Hunger0 to Hunger2 cancel the speech.
                    switch (character.Statistics.GetHungerStatistics())
                    {
                        case Statistics.Hunger0:
                        case Statistics.Hunger1:
                        case Statistics.Hunger2:
                            return false;
                        case Statistics.Hunger3:
                            //actually correct
                            return true;
                        case Statistics.Hunger4:
                            // Example: at Hunger4, a Hungry2_NonSpeechable entry comes back as
                            // Hungry2_NonSpeechable + 3, one level up in the three-value steps
                            // used throughout this switch.
                            situation = situation + 3;
                            return true;
                        default: break;
                    }
                    // Reached only for a hunger value outside Hunger0 to Hunger4, which then ends
                    // at the final return true.
                    break;
                case Situation.Hungry3_NonSpeechable:
                    switch (character.Statistics.GetHungerStatistics())
                    {
                        case Statistics.Hunger0:
                        case Statistics.Hunger1:
                        case Statistics.Hunger2:
                            return false;
                        case Statistics.Hunger3:
                            // Hunger is only at 3, so the entry steps back one level (minus three)
                            // before it is spoken.
                            situation = situation - 3;
                            return true;
                        case Statistics.Hunger4:
                            //actually correct
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Hungry4_NonSpeechable:
                    // Hungry4 is never kept as is: Hunger3 steps it back two levels (minus six)
                    // and Hunger4 steps it back one level (minus three).
                    switch (character.Statistics.GetHungerStatistics())
                    {
                        case Statistics.Hunger0:
                        case Statistics.Hunger1:
                        case Statistics.Hunger2:
                            return false;
                        case Statistics.Hunger3:
                            situation = situation - 6;
                            return true;
                        case Statistics.Hunger4:
                            situation = situation - 3;
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Thirst2_NonSpeechable:
                    // Thirst uses a different scale from hunger: speech starts at Thirst2, and
                    // each Thirst level n keeps the Thirst n situation, so only Thirst0 and
                    // Thirst1 cancel.
                    switch (character.Statistics.GetThirstStatistics())
                    {
                        case Statistics.Thirst0:
                        case Statistics.Thirst1:
                            return false;
                        case Statistics.Thirst2:
                            //actually correct
                            return true;
                        case Statistics.Thirst3:
                            //thirst 2 - non speechable but upgrade it to 3 and speak
                            situation = situation + 3;
                            return true;
                        case Statistics.Thirst4:
                            // Two levels up: at Thirst4, Thirst2_NonSpeechable becomes
                            // Thirst2_NonSpeechable + 6.
                            situation = situation + 6;
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Thirst3_NonSpeechable:
                    switch (character.Statistics.GetThirstStatistics())
                    {
                        case Statistics.Thirst0:
                        case Statistics.Thirst1:
                            return false;
                        case Statistics.Thirst2:
                            // Thirst has eased to 2, so the entry steps down one level.
                            situation = situation - 3;
                            return true;
                        case Statistics.Thirst3:
                            //actually correct
                            return true;
                        case Statistics.Thirst4:
                            situation = situation + 3;
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Thirst4_NonSpeechable:
                    switch (character.Statistics.GetThirstStatistics())
                    {
                        case Statistics.Thirst0:
                        case Statistics.Thirst1:
                            return false;
                        case Statistics.Thirst2:
                            // A Thirst4 entry at Thirst2 drops two levels, minus six.
                            situation = situation - 6;
                            return true;
                        case Statistics.Thirst3:
                            situation = situation - 3;
                            return true;
                        case Statistics.Thirst4:
                            //actually correct
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Fatigued2_NonSpeechable:
                    // Fatigue follows the hunger pattern: Fatigue0 to Fatigue2 cancel, Fatigued2
                    // fits Fatigue3 and Fatigued3 fits Fatigue4.
                    switch (character.Statistics.GetFatigueStatistics())
                    {
                        case Statistics.Fatigue0:
                        case Statistics.Fatigue1:
                        case Statistics.Fatigue2:
                            return false;
                        case Statistics.Fatigue3:
                            //actually correct
                            return true;
                        case Statistics.Fatigue4:
                            situation = situation + 3;
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Fatigued3_NonSpeechable:
                    switch (character.Statistics.GetFatigueStatistics())
                    {
                        case Statistics.Fatigue0:
                        case Statistics.Fatigue1:
                        case Statistics.Fatigue2:
                            return false;
                        case Statistics.Fatigue3:
                            situation = situation - 3;
                            return true;
                        case Statistics.Fatigue4:
                            //actually correct
                            return true;
                        default: break;
                    }
                    break;
                // Fatigued4 is always shifted down, by six at Fatigue3 and by three at Fatigue4.
                case Situation.Fatigued4_NonSpeechable:
                    switch (character.Statistics.GetFatigueStatistics())
                    {
                        case Statistics.Fatigue0:
                        case Statistics.Fatigue1:
                        case Statistics.Fatigue2:
                            return false;
                        case Statistics.Fatigue3:
                            situation = situation - 6;
                            return true;
                        case Statistics.Fatigue4:
                            situation = situation - 3;
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Wounded2_NonSpeechable:
                    // Wounds follow the hunger pattern too, read from hit-point statistics:
                    // Wounds0 to Wounds2 cancel.
                    switch (character.Statistics.GetHitPointsStatistics())
                    {
                        case Statistics.Wounds0:
                        case Statistics.Wounds1:
                        case Statistics.Wounds2:
                            return false;
                        case Statistics.Wounds3:
                            //actually correct
                            return true;
                        case Statistics.Wounds4:
                            situation = situation + 3;
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Wounded3_NonSpeechable:
                    switch (character.Statistics.GetHitPointsStatistics())
                    {
                        case Statistics.Wounds0:
                        case Statistics.Wounds1:
                        case Statistics.Wounds2:
                            return false;
                        case Statistics.Wounds3:
                            situation = situation - 3;
                            return true;
                        case Statistics.Wounds4:
                            //actually correct
                            return true;
                        default: break;
                    }
                    break;
                // Wounded4 is always shifted down, by one or two levels.
                case Situation.Wounded4_NonSpeechable:
                    switch (character.Statistics.GetHitPointsStatistics())
                    {
                        case Statistics.Wounds0:
                        case Statistics.Wounds1:
                        case Statistics.Wounds2:
                            return false;
                        case Statistics.Wounds3:
                            situation = situation - 6;
                            return true;
                        case Statistics.Wounds4:
                            situation = situation - 3;
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Sick2_NonSpeechable:
                    // When the character has taken either medicine, the health switch is skipped,
                    // and the case falls to the final return true with the situation unchanged.
                    if (character.TakenMedicine == false && character.TakenHerbalMedicine == false)
                    {
                        // This switch has no default, so a health value outside the five listed
                        // also ends at the final true.
                        switch (character.Statistics.GetHealthStatistics())
                        {
                            case Statistics.Sickness0:
                            case Statistics.Sickness1:
                            case Statistics.Sickness2:
                                return false;
                            case Statistics.Sickness3:
                                //actually correct
                                return true;
                            case Statistics.Sickness4:
                                situation = situation + 3;
                                return true;
                        }
                    }
                    break;
                case Situation.Sick3_NonSpeechable:
                    if (character.TakenMedicine == false && character.TakenHerbalMedicine == false)
                    {
                        switch (character.Statistics.GetHealthStatistics())
                        {
                            case Statistics.Sickness0:
                            case Statistics.Sickness1:
                            case Statistics.Sickness2:
                                return false;
                            case Statistics.Sickness3:
                                situation = situation - 3;
                                return true;
                            case Statistics.Sickness4:
                                //actually correct
                                return true;
                        }
                    }
                    break;
                case Situation.Sick4_NonSpeechable:
                    // Sick4 is never kept: it goes six down at Sickness3 and three down at
                    // Sickness4, provided no medicine was taken.
                    if (character.TakenMedicine == false && character.TakenHerbalMedicine == false)
                    {
                        switch (character.Statistics.GetHealthStatistics())
                        {
                            case Statistics.Sickness0:
                            case Statistics.Sickness1:
                            case Statistics.Sickness2:
                                return false;
                            case Statistics.Sickness3:
                                situation = situation - 6;
                                return true;
                            case Statistics.Sickness4:
                                situation = situation - 3;
                                return true;
                        }
                    }
                    break;
                case Situation.Sad2_NonSpeechable:
                    // Sadness uses the thirst-style scale on morale statistics: Sadness0 and
                    // Sadness1 cancel, and Sadness level n keeps the Sad n situation.
                    switch (character.Statistics.GetMoraleStatistics())
                    {
                        case Statistics.Sadness0:
                        case Statistics.Sadness1:
                            return false;
                        case Statistics.Sadness2:
                            return true;
                        case Statistics.Sadness3:
                            situation = situation + 3;
                            return true;
                        case Statistics.Sadness4:
                            situation = situation + 6;
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Sad3_NonSpeechable:
                    switch (character.Statistics.GetMoraleStatistics())
                    {
                        case Statistics.Sadness0:
                        case Statistics.Sadness1:
                            return false;
                        case Statistics.Sadness2:
                            situation = situation - 3;
                            return true;
                        case Statistics.Sadness3:
                            return true;
                        case Statistics.Sadness4:
                            situation = situation + 3;
                            return true;
                        default: break;
                    }
                    break;
                case Situation.Sad4_NonSpeechable:
                    switch (character.Statistics.GetMoraleStatistics())
                    {
                        case Statistics.Sadness0:
                        case Statistics.Sadness1:
                            return false;
                        case Statistics.Sadness2:
                            situation = situation - 6;
                            return true;
                        case Statistics.Sadness3:
                            situation = situation - 3;
                            return true;
                        case Statistics.Sadness4:
                            return true;
                        default: break;
                    }
                    break;
                // Sad5 has no matching morale level, so it is always shifted. Example: at Sadness2
                // it becomes Sad5_NonSpeechable - 9, three levels down; at Sadness3 it goes six
                // down and at Sadness4 three down.
                case Situation.Sad5_NonSpeechable:
                    switch (character.Statistics.GetMoraleStatistics())
                    {
                        case Statistics.Sadness0:
                        case Statistics.Sadness1:
                            return false;
                        case Statistics.Sadness2:
                            situation = situation - 9;
                            return true;
                        case Statistics.Sadness3:
                            situation = situation - 6;
                            return true;
                        case Statistics.Sadness4:
                            situation = situation - 3;
                            return true;
                        default: break;
                    }
                    break;
                default: break;
            }
            // Every character case that did not return inside its switch ends here, as do
            // situations not listed, so the fallback outcome is speakable.
            return true;
        }
        else
        {
            // No character matched the name tag, so situations are judged from world state through
            // the StaticTagFinder managers.
            switch (situation)
            {
                /* BUILDING SITUATIONS */
                case Situation.GateNeedRepair:

                    // Both gate situations are always rejected on this path.
                    return false;

                case Situation.DestroyedGateNeedRepair:

                    return false;

                case Situation.NeedToBuryCorpse:

                    // Nothing is checked for corpses; this falls to the final true.
                    break;

                /* SPECIAL BUILDING SITUATIONS */

                case Situation.NeedWaterSource:

                    // Speakable only while no water source is built: a count of 1 or more returns
                    // false.
                    return (StaticTagFinder.SpecialBuildingManager.GetBuildingCount(SpecialBuilding.WaterSource) > 0) ? false : true;

                case Situation.NeedCookingSpot:

                    // Same rule for the fireplace count.
                    return (StaticTagFinder.SpecialBuildingManager.GetBuildingCount(SpecialBuilding.Fireplace) > 0) ? false : true;

                /* ANIMALS */

                case Situation.AnimalStarving:
                    // True only while UnfeedAnimal is positive; a count of zero or below gives
                    // false.
                    return (StaticTagFinder.NewDaySpeechesGenerator.UnfeedAnimal > 0) ? true : false;

                /* FOODSTORAGE */

                case Situation.NoWood:
                    // Inverts HaveWood, so the speech fits only when there is no wood.
                    return (StaticTagFinder.InventoryManager.HaveWood()) ? false : true;

                case Situation.NoFood:
                    // Same inversion for food.
                    return (StaticTagFinder.InventoryManager.HaveFood()) ? false : true;

                /* BASTION NOTIFICATION SITUATIONS */

                case Situation.NoProjectiles:
                    // Recomputes the bastion issue list from the current data on each call; only
                    // NoArrows makes this true, and other issues are ignored.
                    List<BastionIssue> bastionIssues = BastionStatusChecker.GetBastionIssues(StaticTagFinder.BastionManager.CurrentData);
                    return bastionIssues.Contains(BastionIssue.NoArrows);

                /* RESSOURCE NOTIFICATION */

                case Situation.NoMedicines:
                    // Speak only when no medicines are held.
                    return (StaticTagFinder.InventoryManager.HaveMedicines()) ? false : true;

                case Situation.NoBandages:
                    // Speak only when no bandages are held.
                    return (StaticTagFinder.InventoryManager.HaveBandages()) ? false : true;

                case Situation.GoToStorageHouse:
                    // Each of the three flag checks here is true while its flag is false and false
                    // once the flag is set.
                    return (StaticTagFinder.NewDaySpeechesGenerator.OpenedStorageHouse) ? false : true;

                case Situation.GoOutsideCastle:
                    return (StaticTagFinder.NewDaySpeechesGenerator.GoesOutside) ? false : true;

                case Situation.UpgradeBuildingPanel:
                    return (StaticTagFinder.NewDaySpeechesGenerator.UpgradeBuildingPanel) ? false : true;

                case Situation.UpgradeWorkshop:
                    // The only case that writes transform: the speech is placed at the first
                    // building under construction, and with none under construction it returns
                    // false.
                    if(BuildingController.Instance.BuildingsUnderConstruction.Count > 0)
                    {
                        transform = BuildingController.Instance.BuildingsUnderConstruction[0].transform;
                        return true;
                    }
                    else
                        return false;

                default:
                    break;
            }
            // Situations not listed here, and NeedToBuryCorpse, are speakable.
            return true;
        }
    }
}
