/*
 * Scores how well the bastion is doing and turns that score into a bombardment choice.
 * GetAutoBalancerValue adds points for workshop buildings at their best present tier, a repaired
 * trebuchet and its ammunition, and the gap between defense and enemy power. It subtracts points
 * for destroyed buildings, sick, wounded, hungry or thirsty people, armour or supply issues and
 * the current day, then logs the breakdown and returns the total. GetAttackData takes such a
 * score, clamps it and picks a bombardment entry from the bastion's init data, stepping away from
 * a repeat of the previous attack type.
 */
using UnityEngine;

public class BastionBombardmentAutoBalancer
{
    /// <summary>
    /// Bounds for the score in GetAttackData; anything outside -10 to 9 is treated as the nearest
    /// bound, so a score of 25 selects the same attack as 9.
    /// </summary>
    private static int _lowerValue = -10;
    private static int _upperValue = 9;

    public static BastionBombardmentAttackData GetAttackData(int autobalancerValue, BastionBombardmentType lastAttackType)
    {
        var initData = StaticTagFinder.BastionManager.InitData;
        // Sorts the bombardment list highest Value first; the Find below and the neighbour step on
        // a repeat both rely on this order. The list belongs to the shared init data, so the new
        // order stays after this call.
        initData.Bombardments.Sort((x,y) => y.Value - x.Value);

        var value = Mathf.Clamp(autobalancerValue, _lowerValue, _upperValue);

        // On the descending list this returns the highest Value strictly below the score; with
        // values 5, 0, -5 and score 3 it picks 0. If no Value is lower, there is no bombardment.
        var attack = initData.Bombardments.Find(x => x.Value < value);
        if (attack == null)
        {
            return null;
        }
        // Avoids repeating the last attack type: the first entry falls back to the next
        // lower-valued one, and any other entry to the next higher-valued one. With values 5, 0,
        // -5, a repeat on 0 yields 5.
        if (lastAttackType == attack.BombardmentType)
        {
            var idx = initData.Bombardments.IndexOf(attack);
            if (idx == 0)
            {
                return initData.Bombardments[idx + 1];
            }

            return initData.Bombardments[idx - 1];
        }

        return attack;
    }

    public static float GetAutoBalancerValue()
    {
        // Gathers each distinct building id tied to a workshop: the ids in its Buildings list plus
        // the workshop's own building. Objects whose ComponentData is not WorkshopComponentData
        // add no ids.
        var woorhops = StaticTagFinder.InteractiveObjectManager.GetWorkshops();
        var buildingIds = new System.Collections.Generic.List<int>();
        for (int i = 0; i < woorhops.Count; i++)
        {
            var workshopData = woorhops[i].ComponentData as WorkshopComponentData;
            if (workshopData != null)
            {
                for (int u = 0; u < workshopData.Buildings.Count; u++)
                {
                    var buildingId = workshopData.Buildings[u].Id;
                    if (!buildingIds.Contains(buildingId))
                    {
                        buildingIds.Add(buildingId);
                    }
                }

                var workshopBuildingId = woorhops[i].Building.BuildingId;
                if (!buildingIds.Contains(workshopBuildingId))
                {
                    buildingIds.Add(workshopBuildingId);
                }
            }
        }

        var allBuildings = StaticTagFinder.InteractiveObjectManager.GetAllRegisteredBuildingsRef();
        var buildingPoints = 0;
        var damagedBuildingPoints = 0;
        var trebProjectileAmount = 0;
        // A defender counts only if wounded or sick and not being healed; each one lowers the
        // score by one.
        var defendersPoints = StaticTagFinder.BastionManager.CurrentData.GetWoundedNotHealingDefenders().Count +
            StaticTagFinder.BastionManager.CurrentData.GetSickNotHealingDefenders().Count;
        // Positive when defense exceeds the current enemy power, so a stronger bastion raises the
        // score.
        float castlePowerDifference = StaticTagFinder.BastionManager.CurrentData.GetDefenseValue() -
            StaticTagFinder.BastionManager.CurrentData.CurrentEnemyPower;
        var issues = BastionStatusChecker.GetBastionIssues(StaticTagFinder.BastionManager.CurrentData);
        var armourIssuePoints = issues.Contains(BastionIssue.Armour) ? AutoBalancerConstants.BombardmentBastionArmourIssues : 0;
        var waterFoodIssuePoints = issues.Contains(BastionIssue.Water) || issues.Contains(BastionIssue.Food) ? AutoBalancerConstants.BombardmentBasitonWaterFoodIssues : 0;
        var characterSicknessAndWoundsPoints = 0;
        var characterThirstHungerPoints = 0;
        var dayPoints = Castle.Day;
        var playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < playableCharacters.Count; i++)
        {
            var character = playableCharacters[i];
            // A character counts once when either thirst or hunger is critical, not twice when
            // both are.
            if (!character.Statistics.IsStatisticNotOnCriticalLevel(BaseStats.Thirst) ||
                !character.Statistics.IsStatisticNotOnCriticalLevel(BaseStats.Hunger))
            {
                characterThirstHungerPoints++;
            }

            // Counts a character whose health or hit points are critical even though the matching
            // healing item is applied.
            var sickCharacterNotCured = !character.Statistics.IsStatisticNotOnCriticalLevel(BaseStats.Health)
                            && character.Statistics.HasHealingSicnknessItemApplied;
            var woundedCharacterNotCured = !character.Statistics.IsStatisticNotOnCriticalLevel(BaseStats.HitPoints)
                            && character.Statistics.HasHealingWoundsItemApplied;

            if (sickCharacterNotCured || woundedCharacterNotCured)
            {
                characterSicknessAndWoundsPoints++;
            }
        }

        for (int i = 0; i < buildingIds.Count; i++)
        {
            var buildingId = buildingIds[i];
            // Ids whose castle count is zero are skipped and add nothing.
            var amountBuildings = StaticTagFinder.InteractiveObjectManager.GetNumberOfBuildingsInCastle(buildingId, true);
            if (amountBuildings > 0)
            {
                // Only objects not hidden by the trigger system and without an attached template
                // count as present.
                var selectedBuildingList = allBuildings.FindAll(x => 
                    x.BuildingId == buildingId && !x.AreButtonsHiddenByTriggerSystem() && x.AttachedTemplateObject == null);
                var data = StaticTagFinder.IODatabase.GetBuildingData(buildingId);
                var selectedData = data;
                var selectedBuildingTierInt = (int)data.Tier;
                // Walks the whole upgrade chain, and the last tier that has present objects
                // decides the points, so a building upgraded twice scores as its third tier. The
                // data keeps advancing through tiers with no present objects.
                while (data.HasUpgrade(out UpgradeComponentData upgradeComp))
                {
                    var tempBuildingList = allBuildings.FindAll(x => x.BuildingId == upgradeComp.NextBuildingId &&
                    !x.AreButtonsHiddenByTriggerSystem() && x.AttachedTemplateObject == null);
                    data = StaticTagFinder.IODatabase.GetBuildingData(upgradeComp.NextBuildingId);
                    if (tempBuildingList != null && tempBuildingList.Count > 0)
                    {
                        selectedBuildingList = tempBuildingList;
                        selectedBuildingTierInt = (int)data.Tier;
                        selectedData = data;
                    }
                }

                if (selectedBuildingList.Count > 0)
                {
                    BuildingComponentDataBase compData = null;
                    if (selectedData.HasComponent(BuildingType.Trebuchet, out compData))
                    {
                        // An unrepaired trebuchet adds nothing at all, not even tier points.
                        if (StaticTagFinder.BastionManager.TrebuchetRepaired)
                        {
                            var trebData = compData as TrebuchetComponentData;
                            // A per-building entry in BuildingPoints replaces the flat trebuchet
                            // bonus.
                            if (AutoBalancerConstants.BuildingPoints.ContainsKey(selectedData.Id))
                            {
                                buildingPoints+=AutoBalancerConstants.BuildingPoints[selectedData.Id];
                            }
                            else
                            {
                                buildingPoints += AutoBalancerConstants.BombardmentTrebuchetBonus;
                            }

                            // Every unit in the common inventory of each item the trebuchet
                            // requires adds one point.
                            var trebRequiredItemsCount = trebData.RequiredItems.Count;
                            for (int k = 0; k < trebRequiredItemsCount; k++)
                            {
                                trebProjectileAmount += StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithId(trebData.RequiredItems[k].Id);
                            }
                        }
                    }
                    else if (AutoBalancerConstants.BuildingPoints.ContainsKey(selectedData.Id))
                    {
                        buildingPoints += AutoBalancerConstants.BuildingPoints[selectedData.Id];
                    }
                    else
                    {
                        // Without a table entry, the tier's numeric enum value is the score.
                        buildingPoints += selectedBuildingTierInt;
                    }
                }
            }
        }

        // Destroyed buildings are counted over all registered, visible buildings, not only
        // workshop ones.
        for (int i = 0; i < allBuildings.Count; i++)
        {
            var building = allBuildings[i];
            if (!building.AreButtonsHiddenByTriggerSystem() && building.IsDestroyed())
            {
                damagedBuildingPoints++;
            }
        }

        var firstDebugLine = $"[TrebuchetAttack] Autobalancer. Building points: {buildingPoints}. destroyed buildings points: {damagedBuildingPoints}. " +
                        $"trebuchet projectiles: {trebProjectileAmount}. sick or wounded defenders: {defendersPoints}." +
                        $"power diff: {castlePowerDifference}. armour issues: {armourIssuePoints}. water food issues: {waterFoodIssuePoints}. " +
                        $"wounded or sick characters: {characterSicknessAndWoundsPoints}. hungry or thirst characters: {characterThirstHungerPoints}. day: {dayPoints}";
        UnityEngine.Debug.Log(firstDebugLine);

        // Worked example: 12 building points, 2 destroyed, 5 projectiles, 1 defender, power gap 3,
        // no issues, 1 sick character, nobody hungry, day 4 gives 12-2+5-1+3-1-4 = 12, which
        // GetAttackData clamps to 9.
        var result = buildingPoints - damagedBuildingPoints + trebProjectileAmount -
            defendersPoints + castlePowerDifference - armourIssuePoints -waterFoodIssuePoints - characterSicknessAndWoundsPoints - characterThirstHungerPoints - dayPoints;

        var secondDebugLine = $"[TrebuchetAttack] {buildingPoints}-{damagedBuildingPoints}+{trebProjectileAmount}-{defendersPoints}+{castlePowerDifference}" +
                        $"-{armourIssuePoints}-{waterFoodIssuePoints}-{characterSicknessAndWoundsPoints}-{characterThirstHungerPoints}-{dayPoints} = {result}";
        UnityEngine.Debug.Log(secondDebugLine);
        // Both breakdown lines also go to the core loop's bombardment log.
        StaticTagFinder.CoreLoop.UpdateBombardmentLog(firstDebugLine + " " + secondDebugLine);
        return result;
    }
}
