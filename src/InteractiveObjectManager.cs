/*
 * Tracks the scene's interactive objects (piles, vegetables, buildings, dormitories, eating
 * places, workshops, trebuchets and destinations) and answers queries about them for other
 * systems. Objects add and remove themselves through Register/Unregister pairs, which mostly
 * ignore duplicates and missing entries. Piles are keyed by their data id, and buildings are kept
 * both in a flat list and grouped by building id. LoadPileObjects rebuilds saved piles, and
 * RegisterPile gives a pile a fresh id when its id is already taken. Each tick the manager reads
 * key presses and either sends the selected character to the nearest suitable building of the
 * highest tier or opens and closes UI panels.
 */
using PrineRel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The only per-tick work is the key-binding check in UpdateTick; every other public member is a
/// registration or query call made by other objects.
/// </summary>
public class InteractiveObjectManager : LoadBalancerTick
{
    public MeshRenderer DangerZoneMesh;
    public GameObject BuildingOnFireParticlesPrefab;
    public BastionBox BastionBox;
    public PileObject PileFromDemolishPrefab;
    public List<OilSource> OilSources;
    public Transform ScenePilesHolder;
    public GameObject SleepPointsHolder;

    /// <summary>
    /// Counts piles registered with their own id, while _additionalPilesCount counts piles that had
    /// to be given a new id because of a clash. Both only grow, since UnregisterPile does not
    /// decrement either.
    /// </summary>
    private int _pilesCount = 0;
    private int _additionalPilesCount = 0;
    /// <summary>
    /// Building ids whose base data has a Repair component. It stays null until the first
    /// GetBuildingsWithRepairComponent call fills it, and it is never rebuilt after that.
    /// </summary>
    private List<int> _buildingIdsWithRepairComponent;
    /// <summary>
    /// One-shot guard, so the castle piles achievement is submitted at most once per manager
    /// instance.
    /// </summary>
    private bool _achievementAdded = false;

    [HideInInspector] public Building[] BuildingPrefabs;

    public List<TrebuchetObject> TrebuchetObjects = new List<TrebuchetObject>();
    public List<CharacterSpawner> CharacterSpawners = new List<CharacterSpawner>();

    /// <summary>
    /// Public and filled only through RegisterDestinationObject, which skips duplicates. No
    /// unregister method exists for it here.
    /// </summary>
    public List<DestinationObject> _destinationObjects = new List<DestinationObject>();

    private List<VegetableObject> _vegetableObjects = new List<VegetableObject>();
    /// <summary>
    /// Keyed by PileBaseData id. RegisterPile keeps the keys unique by reassigning clashing ids,
    /// and destroyed piles are pruned lazily in PileWithIdExists.
    /// </summary>
    private Dictionary<int, PileObject> _pileObjects = new Dictionary<int, PileObject>();
    private Dictionary<int, RepairObject> _repairObjects = new Dictionary<int, RepairObject>();
    private List<DormitoryObject> _dormitoryObjects = new List<DormitoryObject>();
    private List<EatingPlaceObject> _eatingPlaces = new List<EatingPlaceObject>();
    private List<WorkShopObject> _workshopObjects = new List<WorkShopObject>();

    /// <summary>
    /// The same buildings as _registredBuildingsDict, held as a flat list. RegisterBuilding and
    /// UnregisterBuilding update both collections together, so change them as a pair.
    /// </summary>
    private List<Building> _registredBuildings = new List<Building>();
    /// <summary>
    /// Groups registered buildings by BuildingId. A key may remain with an empty list after its
    /// buildings unregister, or even be created empty by UnregisterBuilding.
    /// </summary>
    private Dictionary<int, List<Building>> _registredBuildingsDict = new Dictionary<int, List<Building>>();

    /// <summary>
    /// Static, so every manager instance draws from one counter, and the counter is not reset when
    /// a new instance is created. MakeNewUniqueId pre-increments it, so the first generated id is
    /// 1001 unless that id is already in use.
    /// </summary>
    private static int _newId = 1000;
    private readonly int _newIdStart = 1000;

    /// <summary>
    /// Rebuilds saved piles under a new parent object named "Loaded Piles". Each row is cast with
    /// 'as' to PileObjectSaveGameRow and used straight away, so the table must contain only pile
    /// rows. Destroyed piles and piles outside the selected layer are skipped; destroyed ones are
    /// logged.
    /// </summary>
    public void LoadPileObjects(ISaveGameTable interactiveObjectsTable)
    {
        GameObject objectLoaded = new GameObject("Loaded Piles");
        foreach (ISaveGameRow gameRow in interactiveObjectsTable.Rows)
        {
            PileObjectSaveGameRow pileObjectTableRow = gameRow as PileObjectSaveGameRow;

            if (!pileObjectTableRow.IsDestroyed)
            {
                if (LoadingManager.IsOnSelectedLayer(pileObjectTableRow.PileBaseData.LayerMask))
                {
                    // Builds a new PileBaseData from the saved one, then overrides the visibility
                    // flags and map mark with the row's runtime state. The saved "hidden" flags
                    // are inverted into "show at start" flags.
                    PileBaseData pileBaseData = new PileBaseData(pileObjectTableRow.PileBaseData);
                    pileBaseData.ShowButtonAtStart = !pileObjectTableRow.IsButtonHiddenByNode;
                    pileBaseData.ShowModelAtStart = !pileObjectTableRow.IsModelHiddenByNode;
                    pileBaseData.MapMarkIndex = pileObjectTableRow.CurrentMapMarkIndex;
                    pileBaseData.LayerMask = pileObjectTableRow.PileBaseData.LayerMask;

                    // Under this flag, editor piles take BlockInDemo from the current mod data
                    // rather than from the save. Nothing is copied when no pile with that id is
                    // found.
                    if (PetsManager.IsPtaki && pileObjectTableRow.Type == PileType.EditorPile)
                    {
                        PileBaseData editorPileData = StaticTagFinder.LoadingManager.CurrentModData.GetPileDataWithId(pileObjectTableRow.Id);
                        if (editorPileData != null)
                        {
                            pileBaseData.BlockInDemo = editorPileData.BlockInDemo;
                        }
                    }

                    PileObject pileObject;

                    // Dead animals are created from the saved prefab name, while all other types
                    // go through the generic pile factory with the row's pile type.
                    if (pileObjectTableRow.Type == PileType.DeadAnimal)
                        pileObject = StaticTagFinder.IODatabase.InstantiateDeadAnimalPile(pileBaseData, pileObjectTableRow.PrefabName, objectLoaded.transform, true, PileType.DeadAnimal);
                    else
                        pileObject = StaticTagFinder.IODatabase.InstantiatePile(pileBaseData, objectLoaded.transform, true, pileObjectTableRow.Type);

                    // Restores the saved state after instantiation, so values written here
                    // override whatever the factory set up.
                    pileObject.RestoreValues(pileObjectTableRow);

                    // Links the row to the live pile, so a later save request on the row reaches
                    // this pile's SaveRequested handler.
                    pileObjectTableRow.OnSaveRequested += pileObject.SaveRequested;
                }
            }
            else
            {
                Debug.LogFormat("Pile object with id {0} has been destroyed earlier and will not spawned", pileObjectTableRow.Id);
            }
        }
    }

    /// <summary>
    /// Creates the sleep points holder from the database prefab. GetSleepPoints reads this holder,
    /// so it relies on Start having run first.
    /// </summary>
    void Start()
    {
        SleepPointsHolder = Instantiate(StaticTagFinder.IODatabase.SleepPoints);
    }

    public override void UpdateTick()
    {
        ExecuteBuildingsKeybinds();
    }

    /// <summary>
    /// Removes the entry when the stored pile reports null, which for a Unity object includes one
    /// that has been destroyed. A stale id therefore returns false and is also cleared from the
    /// dictionary for later lookups.
    /// </summary>
    public bool PileWithIdExists(int id)
    {
        if (_pileObjects.ContainsKey(id))
        {
            PileObject pileObject = _pileObjects[id];
            if (pileObject == null)
            {
                _pileObjects.Remove(id);
            }
        }

        return _pileObjects.ContainsKey(id);
    }

    /// <summary>
    /// Returns the direct children of the sleep points holder, in sibling order, as a new list;
    /// grandchildren are not included.
    /// </summary>
    public List<Transform> GetSleepPoints()
    {
        List<Transform> sleepPoints = new List<Transform>();

        for (int i = 0; i < SleepPointsHolder.transform.childCount; i++)
        {
            sleepPoints.Add(SleepPointsHolder.transform.GetChild(i));
        }

        return sleepPoints;
    }

    public void RegisterEatingPlace(EatingPlaceObject eatingPlaceObject)
    {
        if (!_eatingPlaces.Contains(eatingPlaceObject))
        {
            _eatingPlaces.Add(eatingPlaceObject);
        }
    }

    public void UnregisterEatingPlace(EatingPlaceObject eatingPlaceObject)
    {
        if (_eatingPlaces.Contains(eatingPlaceObject))
        {
            _eatingPlaces.Remove(eatingPlaceObject);
        }
    }

    /// <summary>
    /// Works in three passes. First it returns the first prioritized place that offers itemId, then
    /// the first place inside the castle that offers it, and finally the first registered place
    /// whatever its items. The last step indexes element 0, so at least one eating place must be
    /// registered. Example: with places A (not prioritized, inside castle, has item 5) and B
    /// (prioritized, has item 5), a request for 5 returns B.
    /// </summary>
    public EatingPlaceObject GetProperEatingPlace(int itemId)
    {
        List<int> avaliableItems = null;
        for (int i = 0; i < _eatingPlaces.Count; i++)
        {
            avaliableItems = _eatingPlaces[i].GetAvailableItems();

            if (avaliableItems.Contains(itemId) && _eatingPlaces[i].IsPrioritized)
            {
                return _eatingPlaces[i];
            }
        }

        for (int i = 0; i < _eatingPlaces.Count; i++)
        {
            avaliableItems = _eatingPlaces[i].GetAvailableItems();

            if (avaliableItems.Contains(itemId) && PrineRel.Tools.IsPositionInsideCastle(_eatingPlaces[i].transform.position))
            {
                return _eatingPlaces[i];
            }
        }

        Debug.LogWarning("Proper eating place not found. Selecting first available");

        return _eatingPlaces[0];
    }

    /// <summary>
    /// If the id is already taken, the pile's own Data.Id is overwritten with a newly generated id
    /// before insertion, so callers that cached the old id lose track of it. The Add call cannot
    /// throw for a duplicate, because a clashing id has just been replaced by one not present in
    /// the keys.
    /// </summary>
    public void RegisterPile(PileObject pileObject)
    {
        if (_pileObjects.ContainsKey(pileObject.Data.Id))
        {
            int conflictedId = pileObject.Data.Id;
            pileObject.Data.Id = MakeNewUniqueId();
            _additionalPilesCount++;
            Debug.LogFormat(
                "Manager contains pile with ID {0} (pile \"{1}\"), so new id has been created: {2}.",
                conflictedId,
                pileObject.gameObject.name,
                pileObject.Data.Id
            );
        }
        else
        {
            _pilesCount++;
        }

        _pileObjects.Add(pileObject.Data.Id, pileObject);
    }

    public void RegisterVegetable(VegetableObject vegetableObject)
    {
        if (!_vegetableObjects.Contains(vegetableObject))
        {
            _vegetableObjects.Add(vegetableObject);
        }
    }

    /// <summary>
    /// Removes the entry only if the dictionary holds this exact instance under its id, so a
    /// different pile that shares the id is left in place. Each successful removal also checks
    /// whether any editor pile is still inside the castle; once none is, the achievement is
    /// attempted.
    /// </summary>
    public void UnregisterPile(PileObject pileObject)
    {
        if (_pileObjects.ContainsKey(pileObject.Data.Id) && _pileObjects[pileObject.Data.Id].GetInstanceID() == pileObject.GetInstanceID())
        {
            _pileObjects.Remove(pileObject.Data.Id);
            if (!IsAnyEditorPileInsideCastleCollider())
            {
                TryAddPileAchievement();
            }
        }
    }

    public void UnregisterVegetable(VegetableObject vegetableObject)
    {
        if (_vegetableObjects.Contains(vegetableObject))
        {
            _vegetableObjects.Remove(vegetableObject);
        }
    }

    /// <summary>
    /// Piles report their own district through GetDistrict. Vegetables are included only when their
    /// data is VegetableData, and their district comes from the splat map lookup at their position.
    /// Both kinds go into the same PileObject list, with piles first in dictionary order and
    /// vegetables after them in registration order.
    /// </summary>
    public List<PileObject> GetPilesAndVegetablesFromDistrict(District district)
    {
        List<PileObject> piles = new List<PileObject>();

        foreach (KeyValuePair<int, PileObject> entry in _pileObjects)
        {
            if (entry.Value.GetDistrict() == district)
            {
                piles.Add(entry.Value);
            }
        }

        for (int i = 0; i < _vegetableObjects.Count; i++)
        {
            VegetableObject v = _vegetableObjects[i];
            VegetableData vegetableData = v.InteractiveData as VegetableData;
            if (vegetableData != null)
            {
                if (StaticTagFinder.SplatMapManager.GetDistrictForPosition(v.transform.position) == district)
                {
                    piles.Add(_vegetableObjects[i]);
                }
            }
        }

        return piles;
    }

    /// <summary>
    /// Sends the achievement to the achievement client and sets the guard, so repeated calls,
    /// including those from UnregisterPile, have no further effect.
    /// </summary>
    public void TryAddPileAchievement()
    {
        if (!_achievementAdded)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_PILES_COLLECTED_CASTLE);
            _achievementAdded = true;
        }
    }

    /// <summary>
    /// Returns true on the first editor-type pile whose position is inside the castle and false
    /// otherwise. It returns false when no piles are registered at all.
    /// </summary>
    private bool IsAnyEditorPileInsideCastleCollider()
    {
        bool isAny = false;

        foreach (KeyValuePair<int, PileObject> entry in _pileObjects)
        {
            PileObject pileObject = entry.Value;

            if (pileObject.PileType == PileType.EditorPile)
            {
                if (PrineRel.Tools.IsPositionInsideCastle(pileObject.transform.position))
                {
                    return true;
                }
            }
        }

        return isAny;
    }

    /// <summary>
    /// Returns each building id at most once, because the inner loop breaks after the first
    /// qualifying building of that id. Buildings attached to a template object are ignored.
    /// Example: with three buildings of id 7 where only the second is inside the castle and not
    /// from a template, the result contains 7 once.
    /// </summary>
    public List<int> GetBuildingsBuiltInCastleIds()
    {
        List<int> buildings = new List<int>();

        foreach (KeyValuePair<int, List<Building>> entry in _registredBuildingsDict)
        {
            List<Building> buildingList = entry.Value;

            for (int i = 0; i < buildingList.Count; i++)
            {
                Building building = buildingList[i];

                bool isFromTemplate = building.AttachedTemplateObject != null;

                if (!isFromTemplate && PrineRel.Tools.IsPositionInsideCastle(building.transform.position))
                {
                    buildings.Add(entry.Key);
                    break;
                }
            }
        }

        return buildings;
    }

    /// <summary>
    /// Searches the registered buildings that have a repair component. For each one it takes the
    /// first interactive object that is a DestroyableBuilding or a RepairObject, and for the first
    /// object whose owning building matches buildingId it returns that object's health check.
    /// Returns false when no such building is registered.
    /// </summary>
    public bool CheckBuildingDamageRequirement(int buildingId, RelationshipOfOrder relationShipOfOrder, float damagePercent)
    {
        List<Building> allBuildingWithRepair = GetBuildingsWithRepairComponent();

        for (int i = 0; i < allBuildingWithRepair.Count; i++)
        {
            InteractiveObjectBase destroybleBuilding = allBuildingWithRepair[i].InteractiveObjects.Find(
                x => x is DestroyableBuilding || x is RepairObject
            );

            if (destroybleBuilding != null && destroybleBuilding.Building != null && destroybleBuilding.Building.BuildingId == buildingId)
            {
                DestroyableBuilding db = destroybleBuilding as DestroyableBuilding;
                return db.CheckHealthPercent(relationShipOfOrder, damagePercent);
            }
        }

        return false;
    }

    /// <summary>
    /// The first call scans every base data entry in the database and caches the ids of those with
    /// a Repair component. Each call then builds a new list of the currently registered buildings
    /// with those ids, so the result reflects registrations made since the cache was filled.
    /// </summary>
    public List<Building> GetBuildingsWithRepairComponent()
    {
        if (_buildingIdsWithRepairComponent == null)
        {
            _buildingIdsWithRepairComponent = new List<int>();
            Dictionary<int, BuildingBaseData> allBuildings = StaticTagFinder.IODatabase.AllInteractiveObjectsBaseData;

            foreach (KeyValuePair<int, BuildingBaseData> entry in allBuildings)
            {
                BuildingBaseData buildingBaseData = entry.Value;
                if (buildingBaseData.HasComponent(BuildingType.Repair))
                {
                    _buildingIdsWithRepairComponent.Add(entry.Key);
                }
            }
        }

        List<Building> buildingsWithRepair = new List<Building>();
        for (int i = 0; i < _buildingIdsWithRepairComponent.Count; i++)
        {
            if (_registredBuildingsDict.ContainsKey(_buildingIdsWithRepairComponent[i]))
            {
                var things = _registredBuildingsDict[_buildingIdsWithRepairComponent[i]];
                buildingsWithRepair.AddRange(things);
            }
        }

        return buildingsWithRepair;
    }

    /// <summary>
    /// With includeUpgrades, the ids come from the database's upgrade list for id (called with
    /// true). Otherwise only id itself is counted. Only registered buildings whose positions are
    /// inside the castle are counted, summed over all of those ids.
    /// </summary>
    public int GetNumberOfBuildingsInCastle(int id, bool includeUpgrades = false)
    {
        int count = 0;
        List<int> ids = new List<int>();
        if (includeUpgrades)
        {
            ids = StaticTagFinder.IODatabase.GetBuldingUpgradesIds(id, true);
        }
        else
        {
            ids.Add(id);
        }

        for (int i = 0; i < ids.Count; i++)
        {
            int id2 = ids[i];
            if (_registredBuildingsDict.ContainsKey(id2))
            {
                for (int j = 0; j < _registredBuildingsDict[id2].Count; j++)
                {
                    Building building = _registredBuildingsDict[id2][j];

                    if (PrineRel.Tools.IsPositionInsideCastle(building.transform.position))
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Counts every registered building with this id, inside or outside the castle. It returns 0
    /// both for an unknown id and for a key left with an empty list.
    /// </summary>
    public int GetNumberOfBuildings(int id)
    {
        if (_registredBuildingsDict.ContainsKey(id))
        {
            return _registredBuildingsDict[id].Count;
        }

        return 0;
    }

    /// <summary>
    /// Sums the bed sleeping spots of each dormitory. Ground sleeping spots are not counted.
    /// </summary>
    public int GetBedsInDormitoriesCount()
    {
        int bedsCount = 0;

        for (int i = 0; i < _dormitoryObjects.Count; i++)
        {
            bedsCount += _dormitoryObjects[i].BedSleepingManager.SleepingSpots.Count;
        }

        return bedsCount;
    }

    /// <summary>
    /// Returns the first dormitory, in registration order, whose building's buttons are not hidden
    /// by the trigger system, or null if there is none.
    /// </summary>
    public DormitoryObject GetFirstUnlockedDormitory()
    {
        for (int i = 0; i < _dormitoryObjects.Count; i++)
        {
            if (!_dormitoryObjects[i].Building.AreButtonsHiddenByTriggerSystem())
            {
                return _dormitoryObjects[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the live internal list, not a copy, so any change a caller makes alters the
    /// registry.
    /// </summary>
    public List<DormitoryObject> GetDormitoryObjects()
    {
        return _dormitoryObjects;
    }

    public void RegisterDormitoryObject(DormitoryObject dormitory)
    {
        if (!_dormitoryObjects.Contains(dormitory))
        {
            _dormitoryObjects.Add(dormitory);
        }
    }

    public void UnregisterDormitoryObject(DormitoryObject dormitory)
    {
        if (_dormitoryObjects.Contains(dormitory))
        {
            _dormitoryObjects.Remove(dormitory);
        }
    }

    public void RegisterDestinationObject(DestinationObject destinationObject)
    {
        if (!_destinationObjects.Contains(destinationObject))
        {
            _destinationObjects.Add(destinationObject);
        }
    }

    /// <summary>
    /// Matches on InteractiveData.ObjectID and returns the first match, or null when no object
    /// matches.
    /// </summary>
    public DestinationObject GetDestinationObjectWithId(int id)
    {
        return _destinationObjects.Find(x => x.InteractiveData.ObjectID == id);
    }

    /// <summary>
    /// Adds the building to both the flat list and the id-grouped dictionary, creating the id's
    /// list on first use. Both adds skip duplicates, so registering twice is harmless.
    /// </summary>
    public void RegisterBuilding(Building building)
    {
        if (!_registredBuildings.Contains(building))
        {
            _registredBuildings.Add(building);
        }

        int id = building.BuildingId;
        if (!_registredBuildingsDict.ContainsKey(id))
        {
            _registredBuildingsDict.Add(id, new List<Building>());
        }

        if (!_registredBuildingsDict[id].Contains(building))
        {
            _registredBuildingsDict[id].Add(building);
        }
    }

    /// <summary>
    /// Ignores null. A missing key is created with an empty list before removal, so the Remove call
    /// always has a list to work on; the result is that unknown ids leave an empty entry behind.
    /// </summary>
    public void UnregisterBuilding(Building building)
    {
        if (building != null)
        {
            if (_registredBuildings.Contains(building))
            {
                _registredBuildings.Remove(building);
            }

            int id = building.BuildingId;
            if (!_registredBuildingsDict.ContainsKey(id))
            {
                _registredBuildingsDict.Add(id, new List<Building>());
            }

            _registredBuildingsDict[id].Remove(building);
        }
    }

    /// <summary>
    /// Returns the live list rather than a copy; GetInteractivesList and other callers see
    /// registrations as they happen.
    /// </summary>
    public List<Building> GetAllRegisteredBuildingsRef()
    {
        return _registredBuildings;
    }

    public void RegisterTrebuchetObject(TrebuchetObject trebuchetObject)
    {
        if (!TrebuchetObjects.Contains(trebuchetObject))
        {
            TrebuchetObjects.Add(trebuchetObject);
        }
    }

    public void UnregisterTrebuchetObject(TrebuchetObject trebuchetObject)
    {
        if (TrebuchetObjects.Contains(trebuchetObject))
        {
            TrebuchetObjects.Remove(trebuchetObject);
        }
    }

    public void RegisterWorkshopObject(WorkShopObject workshopObject)
    {
        if (!_workshopObjects.Contains(workshopObject))
        {
            _workshopObjects.Add(workshopObject);
        }
    }

    public void UnregisterWorkshopObject(WorkShopObject workshopObject)
    {
        if (_workshopObjects.Contains(workshopObject))
        {
            _workshopObjects.Remove(workshopObject);
        }
    }

    /// <summary>
    /// Returns the live internal list, not a copy.
    /// </summary>
    public List<WorkShopObject> GetWorkshops()
    {
        return _workshopObjects;
    }

    /// <summary>
    /// Returns true as soon as a trebuchet whose building buttons are visible has at least one
    /// RepairObject that is not destroyed. A trebuchet building with no RepairObject never counts
    /// as available.
    /// </summary>
    public bool IsAnyTrebuchetAvailable()
    {
        for (int i = 0; i < TrebuchetObjects.Count; i++)
        {
            Building building = TrebuchetObjects[i].Building;

            if (!building.AreButtonsHiddenByTriggerSystem())
            {
                for (int j = 0; j < TrebuchetObjects[i].Building.InteractiveObjects.Count; j++)
                {
                    RepairObject repairObject = TrebuchetObjects[i].Building.InteractiveObjects[j] as RepairObject;
                    if (repairObject != null)
                    {
                        if (!repairObject.IsDestroyed)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the live dictionary, so callers share any empty lists left behind by
    /// UnregisterBuilding.
    /// </summary>
    public Dictionary<int, List<Building>> GetRegisteredBuildingsDict()
    {
        return _registredBuildingsDict;
    }

    /// <summary>
    /// FindObjectsOfType returns components on active objects only, and the loop then subtracts
    /// each component that is itself disabled. Example: 10 piles found with 2 disabled gives 8.
    /// </summary>
    private int CountActivePilesOnScene()
    {
        PileObject[] piles = FindObjectsOfType<PileObject>();
        int count = piles.Length;

        for (int i = 0; i < piles.Length; i++)
        {
            if (!piles[i].enabled)
            {
                count--;
            }
        }

        return count;
    }

    /// <summary>
    /// Pre-increments the shared counter until the value is not a pile key, so the first free id
    /// above the current counter is used. Example: with counter 1000 and keys 1001 and 1002 taken,
    /// the loop returns 1003 and leaves the counter at 1003.
    /// </summary>
    private int MakeNewUniqueId()
    {
        while (_pileObjects.Keys.Contains(++_newId))
        {
        }

        return _newId;
    }

    /// <summary>
    /// Works only in castle or scavenge mode and never when LoadingManager.IsMod is set. In castle
    /// mode, the keys that send the selected character to a building work only while time is not
    /// stopped by the system. The panel keys still work while time is stopped, but only to close a
    /// window that is already open; for the inventory, this applies when CanBeClosed returns true.
    /// </summary>
    private void ExecuteBuildingsKeybinds()
    {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
        {
            if (!LoadingManager.IsMod)
            {
                if (!TimeController.IsTimeStoppedBySystem())
                {
                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Sleep))
                    {
                        // Looks at all dormitories without any tier filtering. If the bed manager
                        // cannot take the character, for example when it returns false because no
                        // bed is available, the ground sleeping manager is tried instead.
                        DormitoryObject dormitoryObject = GetClosestInteractive(_dormitoryObjects);
                        if (dormitoryObject != null)
                        {
                            if (!dormitoryObject.BedSleepingManager.SendSelectedCharacterToWork())
                            {
                                dormitoryObject.GroundSleepingManager.SendSelectedCharacterToWork();
                            }
                        }
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Storehouse))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<WorkShopObject>(BuildingType.Workshop);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Pigstry))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<AnimalBuildingObject>(BuildingType.AnimalRoom, SpecialBuilding.Pigstry);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Henhouse))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<AnimalBuildingObject>(BuildingType.AnimalRoom, SpecialBuilding.Henhouse);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Fireplace))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<CraftingObject>(BuildingType.ActiveCrafting, SpecialBuilding.Fireplace);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Stump))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<CraftingObject>(BuildingType.ActiveCrafting, SpecialBuilding.Stump);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Workbench))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<CraftingObject>(BuildingType.ActiveCrafting, SpecialBuilding.Workbench);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.RepairWorkshop))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<CraftingObject>(BuildingType.ActiveCrafting, SpecialBuilding.Repair);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.ButcherTable))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<CraftingObject>(BuildingType.ActiveCrafting, SpecialBuilding.ButchersTable);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.HerbalWorkshop))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<CraftingObject>(BuildingType.ActiveCrafting, SpecialBuilding.HerbalWorkshop);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Dryer))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<PassiveCraftingObject>(BuildingType.PassiveCrafting, SpecialBuilding.Dryer);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Composter))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<PassiveCraftingObject>(BuildingType.PassiveCrafting, SpecialBuilding.Composter);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Furnace))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<PassiveCraftingObject>(BuildingType.PassiveCrafting, SpecialBuilding.Furnace);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.WaterCollector))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<WaterObject>(BuildingType.Water);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Forge))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<CraftingObject>(BuildingType.ActiveCrafting, SpecialBuilding.Forge);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Garden))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<PassiveCraftingObject>(BuildingType.PassiveCrafting, SpecialBuilding.Garden);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.RatTrap))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<RatTrapObject>(BuildingType.RatTrap);
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Rummage))
                    {
                        SendSelectedCharacterToWorkInClosestInteractive<RummageObject>(BuildingType.Rummage);
                    }

                    // Acts only when the shared inventory holds at least one meal. The target is
                    // the nearest eating place on the highest-tier fireplace crafting buildings,
                    // and the first meal item is passed on with the character.
                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Eating))
                    {
                        if (StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithId(SpecialItemsIds.Meal) > 0)
                        {
                            var eatingPlaces = GetInteractivesList<EatingPlaceObject>(BuildingType.ActiveCrafting, SpecialBuilding.Fireplace);
                            var eatingPlaceObject = GetClosestInteractive(eatingPlaces);
                            if (eatingPlaceObject != null)
                            {
                                eatingPlaceObject.SendSelectedCharacterToWork(StaticTagFinder.CommonInventory.Inventory.GetFirstItemOfID(SpecialItemsIds.Meal, true));
                            }
                        }
                    }

                    if (SiegeInput.GetKeyUp(SiegeKeyCode.Drinking))
                    {
                        if (StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithId(SpecialItemsIds.Water) > 0)
                        {
                            // Drinking follows the same pattern as eating, but it needs water in
                            // the inventory and uses pantry buildings instead of fireplaces.
                            EatingPlaceObject pantryObject = GetClosestInteractive(GetInteractivesList<EatingPlaceObject>(BuildingType.Pantry, SpecialBuilding.Pantry));
                            if (pantryObject != null)
                            {
                                pantryObject.SendSelectedCharacterToWork(StaticTagFinder.CommonInventory.Inventory.GetFirstItemOfID(SpecialItemsIds.Water, true));
                            }
                        }
                    }
                }

                if (SiegeInput.GetKeyUp(SiegeKeyCode.EconomySummary))
                {
                    // Toggles the panel if it is open, so it can be closed even during a system
                    // time stop; otherwise it opens only while time runs.
                    if (StaticTagFinder.WindowsManager.UiWindowEconomySummary.IsWindowOpen() || !TimeController.IsTimeStoppedBySystem())
                    {
                        StaticTagFinder.WindowsManager.UiWindowEconomySummary.ChangePanelState();
                    }
                }

                if (SiegeInput.GetKeyUp(SiegeKeyCode.Inventory))
                {
                    if (StaticTagFinder.CommonInventory.CanBeClosed() || !TimeController.IsTimeStoppedBySystem())
                    {
                        StaticTagFinder.CommonInventory.ChangePanelState();
                    }
                }

                if (SiegeInput.GetKeyUp(SiegeKeyCode.Bastion))
                {
                    // The bastion panel key does nothing until the bastion has been unlocked.
                    if (BastionManager.IsBastionUnlocked)
                    {
                        if (StaticTagFinder.WindowsManager.UiWindowBastion.IsWindowOpen() || !TimeController.IsTimeStoppedBySystem())
                        {
                            StaticTagFinder.BastionManager.ChangePanelState();
                        }
                    }
                }
            }
        }
        else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge))
        {
            if (!LoadingManager.IsMod)
            {
                if (SiegeInput.GetKeyUp(SiegeKeyCode.Inventory))
                {
                    if (StaticTagFinder.CommonInventory.CanBeClosed() || !TimeController.IsTimeStoppedBySystem())
                    {
                        StaticTagFinder.CommonInventory.ChangePanelState();
                    }
                }
            }
        }
    }

    private void SendSelectedCharacterToWorkInClosestInteractive<T>(BuildingType buildingType, SpecialBuilding specialBuilding = SpecialBuilding.None) where T : InteractiveObjectBase
    {
        T objectBase = GetClosestInteractive<T>(buildingType, specialBuilding);
        if (objectBase != null)
        {
            objectBase.SendSelectedCharacterToWork();
        }
    }

    private T GetClosestInteractive<T>(BuildingType buildingType, SpecialBuilding specialBuilding = SpecialBuilding.None) where T : InteractiveObjectBase
    {
        List<T> objectsList = GetInteractivesList<T>(buildingType, specialBuilding);
        return GetClosestInteractive(objectsList);
    }

    private List<T> GetInteractivesList<T>(BuildingType buildingType, SpecialBuilding specialBuilding = SpecialBuilding.None) where T : InteractiveObjectBase
    {
        List<Building> buildingsList = _registredBuildings.FindAll(a => a.BuildingBaseData.HasComponent(buildingType) && (specialBuilding == SpecialBuilding.None || a.BuildingBaseData.SpecialBuildingType == specialBuilding));
        List<T> objectsList = new List<T>();

        BuildingTier highestTier = BuildingTier.I;
        for (int i = 0; i < buildingsList.Count; i++)
        {
            if (buildingsList[i].BuildingBaseData.Tier > highestTier)
            {
                highestTier = buildingsList[i].BuildingBaseData.Tier;
            }
        }

        for (int i = 0; i < buildingsList.Count; i++)
        {
            if (buildingsList[i].BuildingBaseData.Tier == highestTier)
            {
                for (int j = 0; j < buildingsList[i].InteractiveObjects.Count; j++)
                {
                    if (buildingsList[i].InteractiveObjects[j] is T)
                    {
                        objectsList.Add((T)buildingsList[i].InteractiveObjects[j]);
                    }
                }
            }
        }

        return objectsList;
    }

    /// <summary>
    /// Picks the visible object nearest to the selected character by squared distance, which avoids
    /// a square root without changing which object is nearest. When T implements IReadyToCollect
    /// and any object has items ready, only objects with ready items are considered. The
    /// IReadyToCollect cast runs only in that case, because the short-circuit skips it when the
    /// flag is false. Example: object A at distance 3 with nothing ready and object B at distance 5
    /// with items ready gives B.
    /// </summary>
    private T GetClosestInteractive<T>(List<T> objects) where T : InteractiveObjectBase
    {
        int interactiveObject = -1;
        float distance = int.MaxValue;
        bool hasItemsReadyToCollect = false;

        // This requires a selected character; the selection is read once and used for every
        // distance.
        Vector3 characterPosition = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position;

        if (typeof(IReadyToCollect).IsAssignableFrom(typeof(T)))
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (((IReadyToCollect)objects[i]).ItemsReadyToCollect)
                {
                    hasItemsReadyToCollect = true;
                }
            }
        }

        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i].GetInteractionPanel().IsVisible)
            {
                if (!hasItemsReadyToCollect || ((IReadyToCollect)objects[i]).ItemsReadyToCollect)
                {
                    float distanceToObject = (objects[i].transform.position - characterPosition).sqrMagnitude;
                    if (distanceToObject < distance)
                    {
                        interactiveObject = i;
                        distance = distanceToObject;
                    }
                }
            }
        }

        // Returns null when the list is empty or when no object passed the visibility and
        // readiness checks.
        return interactiveObject > -1 ? objects[interactiveObject] : null;
    }
}
