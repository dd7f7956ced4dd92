/*
 * Collects end-of-game statistics for one run. Id lists record what the player searched, burned,
 * unlocked, visited, built and lost, and each Add method ignores repeats, so the counts are of
 * distinct ids. The count getters read those lists, while the "All" and "Max" getters compute
 * totals from mod data or from live managers, often filtered by the selected game layer. Save
 * writes one integer per GameSummaryLabelType into GlobalDataSave. LoadGameSummary restores the
 * lists from the first save row and subscribes SaveRequested, so later saves hand this object back
 * to that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class GameSummaryManager : MonoBehaviour
{
    /// <summary>
    /// Only ever raised, through UpdateMaxDefenseStrengthThisSession, both during play and when a
    /// save is loaded.
    /// </summary>
    public int HighestDefenseStrength;

    public List<int> SearchedPilesIds = new List<int>();

    public List<int> TreasurePileIds = new List<int>();

    public List<int> BurntBodies = new List<int>();

    public List<int> ScavengeTextEventTriggers = new List<int>();

    public List<int> StartedScavengeTextEvents = new List<int>();

    public List<int> UnlockedNgPlusCharacters = new List<int>();

    public List<int> UnlockedTraders = new List<int>();

    public List<District> VisitedZones = new List<District>();

    public List<int> AvailableBuildings = new List<int>();

    public List<int> BuildingsBuilt = new List<int>();

    public List<int> AvailableUpgrades = new List<int>();

    public List<int> UpgradesBuilt = new List<int>();

    public List<int> CharactersSetAsPlayable = new List<int>();

    public List<int> DeadCharacters = new List<int>();

    /// <summary>
    /// Holds building ids reported before AvailableBuildings could be filled, for example while no
    /// workshop exists yet. TrySetAvailableBuildingsToBuild replays them once the list is built.
    /// </summary>
    private List<int> _cachedBuildingsBuilt = new List<int>();

    /// <summary>
    /// Besides the counts, it stores the flag "FirstGame" = 1. Most values are distinct-id counts
    /// from the lists, but KilledIsmirs, CharactersSurvived, AnimalsSurvived and
    /// FinalBastionStrength are read live from other managers at the moment of saving.
    /// </summary>
    public void Save()
    {
        GlobalDataSave.SetInt("FirstGame", 1);
        GlobalDataSave.SetInt(GameSummaryLabelType.CollectedPiles.ToString(), this.GetSearchedPilesCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.CollectedTreasurePiles.ToString(), this.GetSearchedTreasurePilesCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.BurnedBodies.ToString(), this.GetBurntBodiesCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.KilledIsmirs.ToString(), this.GetDeadEnemiesCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.UnlockedTextEvents.ToString(), this.GetStartedScavengeTextEventTriggersCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.UnlockedCharacters.ToString(), this.GetUnlockedNgPlusCharactersThisSession());
        GlobalDataSave.SetInt(GameSummaryLabelType.UnlockedTraders.ToString(), this.GetUnlockedTradersCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.VisitedZones.ToString(), this.GetVisitedZonesCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.BuildingsBuilt.ToString(), this.GetBuildingsBuiltCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.BuildingsUpgraded.ToString(), this.GetAllUpgradedBuildingsCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.CharactersSurvived.ToString(), this.GetSurvivorsCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.CharactersDied.ToString(), this.GetDeadCharactersCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.AnimalsSurvived.ToString(), this.GetAnimalsCount());
        GlobalDataSave.SetInt(GameSummaryLabelType.FinalBastionStrength.ToString(), this.GetEndGameStrength());
        GlobalDataSave.SetInt(GameSummaryLabelType.HighestBastionStrength.ToString(), this.GetHighestDefenseStrengthThisSession());
        GlobalDataSave.SetInt(GameSummaryLabelType.BattlesWon.ToString(), this.GetWonBattlesCount());
    }

    public void AddSearchedPile(int id)
    {
        if (!this.SearchedPilesIds.Contains(id))
        {
            this.SearchedPilesIds.Add(id);
        }
    }

    public int GetSearchedPilesCount()
    {
        return this.SearchedPilesIds.Count;
    }

    public int GetAllPilesCountOnCurrentLayer()
    {
        List<PileBaseData> pilesData = StaticTagFinder.LoadingManager.CurrentModData.PilesData;
        // The selected layer becomes a single bit. For layer 2 the bit is 4 (binary 100), so a
        // pile with LayerMask 5 (101) is counted and one with LayerMask 3 (011) is not.
        int layerBit = 1 << StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayer;
        int count = pilesData.Count;
        int pileCount = 0;
        for (int i = 0; i < count; i++)
        {
            if ((pilesData[i].LayerMask & layerBit) != 0)
            {
                pileCount++;
            }
        }
        return pileCount;
    }

    public void AddSearchedTreasurePile(int id)
    {
        if (!this.TreasurePileIds.Contains(id))
        {
            this.TreasurePileIds.Add(id);
        }
    }

    public int GetSearchedTreasurePilesCount()
    {
        return this.TreasurePileIds.Count;
    }

    public int GetAllTreasurePilesCountOnCurrentLayer()
    {
        List<PileBaseData> pilesData = StaticTagFinder.LoadingManager.CurrentModData.PilesData;
        int layerBit = 1 << StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayer;
        int count = pilesData.Count;
        int treasurePileCount = 0;
        for (int i = 0; i < count; i++)
        {
            PileBaseData pileBaseData = pilesData[i];
            // Same layer test as GetAllPilesCountOnCurrentLayer, narrowed to piles flagged
            // IsTreasure.
            if (pileBaseData.IsTreasure && (pileBaseData.LayerMask & layerBit) != 0)
            {
                treasurePileCount++;
            }
        }
        return treasurePileCount;
    }

    public void AddToBurnBodies(int id)
    {
        if (!this.BurntBodies.Contains(id))
        {
            this.BurntBodies.Add(id);
        }
    }

    public int GetBurntBodiesCount()
    {
        return this.BurntBodies.Count;
    }

    public int GetAllBodiesCountOnCurrentLayer()
    {
        List<InteractiveBaseData> placedSmallInteractivesData = StaticTagFinder.LoadingManager.CurrentModData.InteractivesModule.PlacedSmallInteractivesData;
        int count = placedSmallInteractivesData.Count;
        int layerBit = 1 << StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayer;
        int bodyCount = 0;
        for (int i = 0; i < count; i++)
        {
            InteractiveBaseData interactiveBaseData = placedSmallInteractivesData[i];
            // Only placed small interactives whose data is a CorpsePileData and that lie on the
            // selected layer count as bodies.
            if (interactiveBaseData is CorpsePileData && (interactiveBaseData.LayerMask & layerBit) != 0)
            {
                bodyCount++;
            }
        }
        return bodyCount;
    }

    public int GetDeadEnemiesCount()
    {
        int deadEnemiesCount = 0;
        // An enemy counts as killed when its spawner reports IsSpawnedEnemyDead.
        // GetAllEnemiesCount counts the spawners themselves, so the two values are measured on the
        // same set.
        List<Spawner> enemySpawners = StaticTagFinder.EnemyController.GetEnemySpawners();
        for (int i = 0; i < enemySpawners.Count; i++)
        {
            if (enemySpawners[i].IsSpawnedEnemyDead)
            {
                deadEnemiesCount++;
            }
        }
        return deadEnemiesCount;
    }

    public int GetAllEnemiesCount()
    {
        return StaticTagFinder.EnemyController.GetEnemySpawners().Count;
    }

    public void AddScavengeTextEventTrigger(int id)
    {
        if (!this.ScavengeTextEventTriggers.Contains(id))
        {
            this.ScavengeTextEventTriggers.Add(id);
        }
    }

    public void AddStartedTextEventTriggers(int id)
    {
        if (!this.StartedScavengeTextEvents.Contains(id))
        {
            this.StartedScavengeTextEvents.Add(id);
        }
    }

    public int GetStartedScavengeTextEventTriggersCount()
    {
        return this.StartedScavengeTextEvents.Count;
    }

    /// <summary>
    /// Returns the number of distinct triggers recorded, which
    /// GetStartedScavengeTextEventTriggersCount is measured against.
    /// </summary>
    public int GetAllScavengeTextEventTriggers()
    {
        return this.ScavengeTextEventTriggers.Count;
    }

    public void TryAddNgPlusCharacterUnlockedThisSession(int id)
    {
        if (!this.UnlockedNgPlusCharacters.Contains(id))
        {
            this.UnlockedNgPlusCharacters.Add(id);
        }
    }

    public int GetUnlockedNgPlusCharactersThisSession()
    {
        return this.UnlockedNgPlusCharacters.Count;
    }

    public int GetAllNgPlusCharactersCount()
    {
        List<CharacterBaseData> charactersData = StaticTagFinder.LoadingManager.CurrentModData.CharactersData;
        int count = charactersData.Count;
        int ngPlusCharactersCount = 0;
        for (int i = 0; i < count; i++)
        {
            if (charactersData[i].IsNgPlusCharacter)
            {
                ngPlusCharactersCount++;
            }
        }
        return ngPlusCharactersCount;
    }

    public void AddTrader(int id)
    {
        if (!this.UnlockedTraders.Contains(id))
        {
            this.UnlockedTraders.Add(id);
        }
    }

    public int GetUnlockedTradersCount()
    {
        return this.UnlockedTraders.Count;
    }

    public int GetAllTradersCount()
    {
        return StaticTagFinder.LoadingManager.CurrentModData.Traders.Count;
    }

    public void AddToVisitedZones(District district)
    {
        // None and Castle are never recorded. The analytics call fires only the first time a
        // district is added.
        if (!this.VisitedZones.Contains(district) && district != District.None && district != District.Castle)
        {
            this.VisitedZones.Add(district);
            AnalyticsManager.AddVisitedZonesAnalytics(district);
        }
    }

    public int GetVisitedZonesCount()
    {
        return this.VisitedZones.Count;
    }

    public int GetAllPossibleZonesCount()
    {
        // Every District value except Castle and None. For example, an enum of eight values gives
        // 6, matching the districts AddToVisitedZones can record.
        District[] districts = (District[])Enum.GetValues(typeof(District));
        List<District> zones = districts.ToList<District>();
        zones.Remove(District.Castle);
        zones.Remove(District.None);
        return zones.Count;
    }

    public void TryAddToBuildingBuilt(int buildingId)
    {
        // The available list is filled first so the id can be checked against it. If no workshop
        // exists yet, the list stays empty and the id is cached, not dropped. Once the list
        // exists, an id that is not in it is ignored.
        this.TrySetAvailableBuildingsToBuild();
        if (!this.BuildingsBuilt.Contains(buildingId))
        {
            if (this.AvailableBuildings.Count == 0)
            {
                this._cachedBuildingsBuilt.Add(buildingId);
            }
            else if (this.AvailableBuildings.Contains(buildingId))
            {
                this.BuildingsBuilt.Add(buildingId);
            }
        }
    }

    /// <summary>
    /// Runs only while AvailableBuildings is empty, so it fills the list once and retries on later
    /// calls if no workshop was found. It takes the first workshop's offered buildings, adds those
    /// offered by its next upgrade level (skipping ids already present), then the trebuchet
    /// building if the mod defines one. Last, it moves over cached builds that turn out to be
    /// available.
    /// </summary>
    private void TrySetAvailableBuildingsToBuild()
    {
        if (this.AvailableBuildings.Count == 0)
        {
            List<WorkShopObject> workshops = StaticTagFinder.InteractiveObjectManager.GetWorkshops();
            WorkShopObject workShopObject = (workshops.Count <= 0) ? null : workshops[0];
            if (workShopObject != null)
            {
                BuildingBaseData trebuchetBuildingData = StaticTagFinder.LoadingManager.CurrentModData.BuildingsData.Find((BuildingBaseData x) => x.HasComponent(BuildingType.Trebuchet));
                WorkshopComponentData workshopComponentData = StaticTagFinder.IODatabase.GetBuildingData(workShopObject.Building.BuildingId).Components.Find((BuildingComponentDataBase x) => x is WorkshopComponentData) as WorkshopComponentData;
                List<WorkshopBuildingData> workshopBuildings = new List<WorkshopBuildingData>(workshopComponentData.Buildings);
                UpgradeComponentData upgradeComponentData;
                BuildingBaseData buildingData = StaticTagFinder.IODatabase.GetBuildingData(workShopObject.Building.BuildingId);
                if (buildingData.HasUpgrade(out upgradeComponentData))
                {
                    BuildingBaseData upgradedBuildingData = StaticTagFinder.IODatabase.GetBuildingData(upgradeComponentData.NextBuildingId);
                    BuildingComponentDataBase buildingComponentDataBase;
                    if (upgradedBuildingData.HasComponent(BuildingType.Workshop, out buildingComponentDataBase))
                    {
                        WorkshopComponentData upgradeWorkshopCompData = buildingComponentDataBase as WorkshopComponentData;
                        for (int i = 0; i < upgradeWorkshopCompData.Buildings.Count; i++)
                        {
                            if (!workshopBuildings.Exists((WorkshopBuildingData x) => x.Id == upgradeWorkshopCompData.Buildings[i].Id))
                            {
                                workshopBuildings.Add(upgradeWorkshopCompData.Buildings[i]);
                            }
                        }
                    }
                }
                for (int j = 0; j < workshopBuildings.Count; j++)
                {
                    this.AvailableBuildings.Add(workshopBuildings[j].Id);
                }
                if (trebuchetBuildingData != null)
                {
                    this.AvailableBuildings.Add(trebuchetBuildingData.Id);
                }
                for (int k = 0; k < this._cachedBuildingsBuilt.Count; k++)
                {
                    if (this.AvailableBuildings.Contains(this._cachedBuildingsBuilt[k]))
                    {
                        this.BuildingsBuilt.Add(this._cachedBuildingsBuilt[k]);
                    }
                }
            }
        }
    }

    public int GetBuildingsBuiltCount()
    {
        return this.BuildingsBuilt.Count;
    }

    /// <summary>
    /// Filling the list first means this returns 0 until a workshop is registered.
    /// </summary>
    public int GetAllAvaialbleBuildingToBuildCount()
    {
        this.TrySetAvailableBuildingsToBuild();
        return this.AvailableBuildings.Count;
    }

    public void TryAddUpgrade(int buildingId)
    {
        // Only ids that are the NextBuildingId of some Upgrade component count. So buildingId is
        // the id of the building after upgrading, not before.
        this.SetAvailableUpgradesList();
        if (!this.UpgradesBuilt.Contains(buildingId) && this.AvailableUpgrades.Contains(buildingId))
        {
            this.UpgradesBuilt.Add(buildingId);
        }
    }

    private void SetAvailableUpgradesList()
    {
        // Built lazily, once: the distinct NextBuildingId values of every building that has an
        // Upgrade component.
        if (this.AvailableUpgrades.Count == 0)
        {
            List<BuildingBaseData> buildingsData = StaticTagFinder.LoadingManager.CurrentModData.BuildingsData;
            for (int i = 0; i < buildingsData.Count; i++)
            {
                BuildingComponentDataBase buildingComponentDataBase;
                if (buildingsData[i].HasComponent(BuildingType.Upgrade, out buildingComponentDataBase))
                {
                    UpgradeComponentData upgradeComponentData = buildingComponentDataBase as UpgradeComponentData;
                    if (!this.AvailableUpgrades.Contains(upgradeComponentData.NextBuildingId))
                    {
                        this.AvailableUpgrades.Add(upgradeComponentData.NextBuildingId);
                    }
                }
            }
        }
    }

    public int GetAllPosibleUpgradesCount()
    {
        this.SetAvailableUpgradesList();
        return this.AvailableUpgrades.Count;
    }

    public int GetAllUpgradedBuildingsCount()
    {
        return this.UpgradesBuilt.Count;
    }

    public void AddCharacterSetAsPlayable(int characterId)
    {
        if (!this.CharactersSetAsPlayable.Contains(characterId))
        {
            this.CharactersSetAsPlayable.Add(characterId);
        }
    }

    /// <summary>
    /// Counts the characters playable right now. GetAllCharactersSetAsPlayableCount instead counts
    /// every distinct character ever made playable during the run.
    /// </summary>
    public int GetSurvivorsCount()
    {
        return StaticTagFinder.CharactersRefManager.GetPlayableCharacters().Count;
    }

    public int GetAllCharactersSetAsPlayableCount()
    {
        return this.CharactersSetAsPlayable.Count;
    }

    public void AddDeadCharacter(int characterId)
    {
        if (!this.DeadCharacters.Contains(characterId))
        {
            this.DeadCharacters.Add(characterId);
        }
    }

    public int GetDeadCharactersCount()
    {
        return this.DeadCharacters.Count;
    }

    public int GetAnimalsCount()
    {
        int animalsCount = 0;
        List<Building> allRegisteredBuildingsRef = StaticTagFinder.InteractiveObjectManager.GetAllRegisteredBuildingsRef();
        for (int i = 0; i < allRegisteredBuildingsRef.Count; i++)
        {
            // Only the first AnimalBuildingObject of each registered building is counted, and its
            // currently spawned animals are summed.
            AnimalBuildingObject animalBuildingObject = allRegisteredBuildingsRef[i].InteractiveObjects.Find((InteractiveObjectBase x) => x is AnimalBuildingObject) as AnimalBuildingObject;
            if (animalBuildingObject != null)
            {
                animalsCount += animalBuildingObject.SpawnedAnimals.Count;
            }
        }
        return animalsCount;
    }

    public int GetStartAnimalsCount()
    {
        int startAnimalsCount = 0;
        List<BuildingBaseData> buildingsData = StaticTagFinder.LoadingManager.CurrentModData.BuildingsData;
        for (int i = 0; i < buildingsData.Count; i++)
        {
            BuildingComponentDataBase buildingComponentDataBase;
            // Sums the AnimalsCount configured on each AnimalRoom component in mod data, giving
            // the starting figure that GetAnimalsCount is compared with.
            if (buildingsData[i].HasComponent(BuildingType.AnimalRoom, out buildingComponentDataBase))
            {
                AnimalBuildingData animalBuildingData = buildingComponentDataBase as AnimalBuildingData;
                startAnimalsCount += animalBuildingData.AnimalsCount;
            }
        }
        return startAnimalsCount;
    }

    public void UpdateMaxDefenseStrengthThisSession(int strength)
    {
        // Keeps the maximum. After 40 and then 30, the value stays 40.
        if (strength > this.HighestDefenseStrength)
        {
            this.HighestDefenseStrength = strength;
        }
    }

    public int GetHighestDefenseStrengthThisSession()
    {
        return this.HighestDefenseStrength;
    }

    public int GetEndGameStrength()
    {
        // The float defense value is truncated toward zero, so 87.9 becomes 87.
        return (int)StaticTagFinder.BastionManager.CurrentData.GetDefenseValue();
    }

    public int GetMaxDefenseStrength()
    {
        BastionInitData bastionData = StaticTagFinder.LoadingManager.CurrentModData.BastionData;
        // The upper bound is the highest total of all armament packs, plus that of all
        // fortification packs, plus the starting number of healthy defenders. The sum is truncated
        // to an int.
        float maxDefenseStrength = BastionSiegeEditorCalculator.GetTotalMaxValueForPacks(bastionData.ArmamentItemPacks, bastionData) + BastionSiegeEditorCalculator.GetTotalMaxValueForPacks(bastionData.FortificationItemPacks, bastionData) + bastionData.HealthyDefendersStartNumber;
        return (int)maxDefenseStrength;
    }

    public int GetWonBattlesCount()
    {
        // Both BigVictory and SmallVictory count as a won battle.
        return StaticTagFinder.BastionManager.BattleSummaryResults.FindAll((BastionBattleResultData x) => x.BattleResult == BastionBattleConsequenceType.BigVictory || x.BattleResult == BastionBattleConsequenceType.SmallVictory).Count;
    }

    public int GetAllBattlesCount()
    {
        // Counts every configured attack, not only the ones already fought.
        return StaticTagFinder.BastionManager.InitData.Attacks.Count;
    }

    public void LoadGameSummary(ISaveGameTable table)
    {
        // End-game notes are restored to the UI first, because SaveRequested later reads them back
        // from there.
        UiManager.Instance.UiEndGame.LoadNotes(table);
        GameSummarySaveGameRow gameSummarySaveGameRow = table.Rows[0] as GameSummarySaveGameRow;
        this.SearchedPilesIds = new List<int>(gameSummarySaveGameRow.SearchedPilesIds);
        this.TreasurePileIds = new List<int>(gameSummarySaveGameRow.TreasurePileIds);
        this.BurntBodies = new List<int>(gameSummarySaveGameRow.BurntBodies);
        // Unlike most lists, which are replaced by copies of the saved ones, scavenge triggers and
        // playable characters are merged through their Add methods into whatever the lists already
        // hold, without repeats.
        for (int i = 0; i < gameSummarySaveGameRow.ScavengeTextEventTriggers.Count; i++)
        {
            this.AddScavengeTextEventTrigger(gameSummarySaveGameRow.ScavengeTextEventTriggers[i]);
        }
        this.StartedScavengeTextEvents = new List<int>(gameSummarySaveGameRow.StartedScavengeTextEvents);
        this.UnlockedNgPlusCharacters = new List<int>(gameSummarySaveGameRow.UnlockedNgPlusCharacters);
        this.UnlockedTraders = new List<int>(gameSummarySaveGameRow.UnlockedTraders);
        this.VisitedZones = new List<District>(gameSummarySaveGameRow.VisitedZones);
        this.AvailableBuildings = new List<int>(gameSummarySaveGameRow.AvailableBuildings);
        this.BuildingsBuilt = new List<int>(gameSummarySaveGameRow.BuildingsBuilt);
        this.AvailableUpgrades = new List<int>(gameSummarySaveGameRow.AvailableUpgrades);
        this.UpgradesBuilt = new List<int>(gameSummarySaveGameRow.UpgradesBuilt);
        for (int j = 0; j < gameSummarySaveGameRow.CharactersSetAsPlayable.Count; j++)
        {
            this.AddCharacterSetAsPlayable(gameSummarySaveGameRow.CharactersSetAsPlayable[j]);
        }
        this.DeadCharacters = new List<int>(gameSummarySaveGameRow.DeadCharacters);
        // Going through the max update means a higher value reached earlier in this session is
        // kept over the saved one.
        this.UpdateMaxDefenseStrengthThisSession(gameSummarySaveGameRow.HighestDefenseStrength);
        // From now on, every save of this row calls SaveRequested to fill it with current data.
        gameSummarySaveGameRow.OnSaveRequested += this.SaveRequested;
    }

    private void SaveRequested(ISaveGameRow obj)
    {
        // Gives the row two items in this order: the end-game notes as an array, then this manager
        // itself.
        obj.SetData(new object[]
        {
            UiManager.Instance.UiEndGame.EndGameNotes.ToArray(),
            this
        });
    }
}
