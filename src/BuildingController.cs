/*
 * Runs the building placement mode. Build spawns a ghost copy of the chosen building, gives it one
 * shared placement material, turns its colliders off and switches the game into PlacingBuilding
 * mode; the enter and leave callbacks of that mode hook up input, UI and the per-frame tick. While
 * a plan exists, UpdateTick moves it to the mouse hit point on the floor and rotates it on scroll.
 * A left click calls TryToBuild, which refuses while the footprint collides and otherwise restores
 * the saved materials and colliders, spawns the building and sends the worker to it; a right click
 * or selecting a unit cancels and destroys the plan. It also tracks buildings under construction,
 * checks one achievement and forwards crafting and inventory events to an optional crafting log.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class BuildingController : MonoBehaviour, ILoadBalancerTick, ILoadBalancer
{
    private static BuildingController _instance;
    /// <summary>
    /// Lazily finds the scene instance on first access; OnDestroy clears the cached reference, so a
    /// later access searches the scene again.
    /// </summary>
    public static BuildingController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<BuildingController>();
            }

            return _instance;
        }
    }
    public TemplateObject BuildingPlan { get; private set; }

    public bool BuildingNow { get; private set; }

    /// <summary>
    /// Reaches through the current plan, so it can only be used while BuildingPlan is set.
    /// </summary>
    private BuildingCollider _buildingCollider { get { return BuildingPlan.Building.BuildingModel.BuildingCollider; } }

    public CameraSystem CameraSystem;

    public Material BuildingMaterial;
    private Material _buildingMaterialInstance;
    /// <summary>
    /// Created once from BuildingMaterial on first use and then shared by every renderer of every
    /// plan, so changing it tints the whole ghost at once.
    /// </summary>
    public Material BuildingMaterialInstance
    {
        get
        {
            if (_buildingMaterialInstance == null)
            {
                _buildingMaterialInstance = new Material(BuildingMaterial);
            }

            return _buildingMaterialInstance;
        }
    }

    public Transform ObjectButtons;
    public GameObject BuildingZones;

    private Ray _camRay;
    private RaycastHit _floorHit;
    private float _camRayLength = 500f;
    private float _rotateSensitivity = 100;
    private bool _haveMaterialsChanged;
    private List<ItemInfo> _buildingCost;
    public Character SelectedCharacterOnStartInteraction;
    private CharacterAction _buildingCharacter;
    /// <summary>
    /// Original materials, saved in depth-first order by the first ChangeAllMaterials pass and
    /// taken from the front by the restoring pass.
    /// </summary>
    private List<Material> _materials = new List<Material>();
    private float _mouseScrollAxis;
    /// <summary>
    /// -1 means the controller is not registered with the load balancer.
    /// </summary>
    private int _loadBalancerId = -1;

    public List<TemplateObject> BuildingsUnderConstruction = new List<TemplateObject>();

    private WorkshopComponentData _achievmentWorkshop;

    private CraftingLog _craftingLog;

    /// <summary>
    /// Entering PlacingBuilding calls SetBuildingModeOn and leaving it calls SetBuildingModeOff, so
    /// input and UI hookup follow the game mode rather than Build or TryToBuild directly.
    /// </summary>
    private void Start()
    {
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.PlacingBuilding, true, SetBuildingModeOn);
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.PlacingBuilding, false, SetBuildingModeOff);
    }

    private void OnDestroy()
    {
        Castle.Destroy();
        _instance = null;
        RemoveLoadBalancerTick();
    }

    /// <summary>
    /// Driven by the load balancer only between SetBuildingModeOn and SetBuildingModeOff. When the
    /// ray hits nothing on the BuildingController mask, the plan keeps its last position.
    /// </summary>
    public void UpdateTick()
    {
        if (BuildingPlan != null)
        {
            _camRay = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(_camRay, out _floorHit, _camRayLength, MaskConstans.BuildingController))
            {
                BuildingPlan.transform.position = _floorHit.point;
            }

            // Scroll turns the plan by the axis value times 100 degrees, so an axis of 0.1 rotates
            // it 10 degrees about its up axis.
            _mouseScrollAxis = SiegeInput.MouseScrollAxis;
            if (_mouseScrollAxis != 0f)
                RotateBuilding(_mouseScrollAxis);
        }
    }

    public void RegisterBuildingUnderConstruction(TemplateObject templateObject)
    {
        BuildingsUnderConstruction.Add(templateObject);
        StaticTagFinder.TodoManager.TryActivateBuildingsUnderConstructionTasks(templateObject.Building.BuildingId);
    }

    public void UnregisterBuildingUnderConstruction(TemplateObject templateObject)
    {
        BuildingsUnderConstruction.RemoveAll(x => x == templateObject);
        StaticTagFinder.TodoManager.TryActivateBuildingsUnderConstructionTasks(templateObject.Building.BuildingId);
    }

    /// <summary>
    /// A colliding footprint only plays the error sound and returns, leaving the plan, the worker
    /// and the mode unchanged so the player can move it and click again.
    /// </summary>
    public void TryToBuild()
    {
        if (_buildingCollider.IsCollision)
        {
            StaticTagFinder.AudioController.PlayErrorSound();
            return;
        }
        else
        {
            StaticTagFinder.AudioController.PlayBuildingStandSoundEffect();
        }

        // Spawn restores from _materials, which SetBuildingModeOff clears, and it needs
        // BuildingPlan, which is cleared at the end of this method.
        Spawn();
        _buildingCharacter.BreakWork();
        StaticTagFinder.GameModeManager.ChangeGameMode(StaticTagFinder.GameModeManager.PreviousMode, false);

        // Placement was started for _buildingCharacter; if the player had a different unit
        // selected at that point, that unit is selected again.
        if (SelectedCharacterOnStartInteraction != _buildingCharacter)
        {
            StaticTagFinder.UnitsManager.TryToSelectUnit(SelectedCharacterOnStartInteraction, true);
        }

        // The plan and character are passed as arguments, so clearing the fields below does not
        // affect the coroutine.
        SendCharacterToWorkAfterFewFrames(_buildingCharacter, BuildingPlan);

        BuildingPlan = null;
        _buildingCharacter = null;
    }

    private void SendCharacterToWorkAfterFewFrames(CharacterAction character, TemplateObject templateObject)
    {
        StartCoroutine(SendCharacterCoroutine(character, templateObject));
    }

    /// <summary>
    /// Waits for three frame ends before GoToWork and ForceSprint run.
    /// </summary>
    private System.Collections.IEnumerator SendCharacterCoroutine(CharacterAction character, TemplateObject templateObject)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        character.GoToWork(templateObject.Transform, templateObject);
        character.ForceSprint();
    }

    /// <summary>
    /// Has the shape of an OnUnitSelected handler; the character argument is ignored and placement
    /// is cancelled the same way as with a right click.
    /// </summary>
    public void StopBuilding(Character character)
    {
        StopBuilding();
    }

    /// <summary>
    /// Cancelling destroys the ghost without restoring its materials or spawning it; the worker
    /// stops its work and is released.
    /// </summary>
    public void StopBuilding()
    {
        DestroyBuildingPlan();
        StaticTagFinder.GameModeManager.ChangeGameMode(StaticTagFinder.GameModeManager.PreviousMode, false);

        _buildingCharacter.BreakWork();
        _buildingCharacter = null;
    }

    public void RotateBuilding(float axis)
    {
        BuildingPlan.transform.Rotate(Vector3.up, axis * _rotateSensitivity);
    }

    /// <summary>
    /// _buildingCharacter is set before the mode change, so SetBuildingModeOn keeps this character
    /// instead of falling back to the selected unit.
    /// </summary>
    public TemplateObject Build(WorkshopBuildingData buildingData, CharacterAction buildingCharacter)
    {
        _buildingCharacter = buildingCharacter;
        _buildingCost = buildingData.Cost;

        StaticTagFinder.GameModeManager.ChangeGameMode(GameMode.PlacingBuilding, false);
        BuildingPlan = StaticTagFinder.IODatabase.SpawnTemplateObject(buildingData, true);
        // The template's sound is stopped and the object is activated before its materials are
        // swapped.
        BuildingPlan.AudioSource.Stop();
        BuildingPlan.gameObject.SetActive(true);

        // With the flag false, ChangeAllMaterials saves the originals and puts on the placement
        // material. Setting it to true right after makes the next call, from Spawn, restore them
        // instead.
        _haveMaterialsChanged = false;
        ChangeAllMaterials(BuildingPlan.transform);
        BuildingPlan.Building.TryCutGrass();

        _haveMaterialsChanged = true;

        // Time stays stopped for the whole placement; SetBuildingModeOff starts it again.
        TimeController.StopTime();
        // Only the footprint check stays on for overlap checks; the call below then turns every
        // collider under the plan off, the footprint's box included, whose size and centre the
        // check still reads.
        BuildingPlan.BuildingCollider.enabled = true;
        ChangeActivityOfAllColliders(BuildingPlan.transform, false);

        return BuildingPlan;
    }

    private void DestroyBuildingPlan()
    {
        if (BuildingPlan != null)
        {
            Destroy(BuildingPlan.gameObject);
            BuildingPlan = null;
        }
    }

    /// <summary>
    /// Walks the hierarchy depth-first and sets every Collider on each transform, the root
    /// included; a transform with no colliders is still searched for children.
    /// </summary>
    private void ChangeActivityOfAllColliders(Transform buildObject, bool active)
    {
        var colliders = buildObject.GetComponents<Collider>();

        for (int i = 0; i < buildObject.childCount; i++)
        {
            ChangeActivityOfAllColliders(buildObject.GetChild(i), active);
        }

        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = active;
        }
    }

    /// <summary>
    /// Both branches recurse into the children before handling the object's own MeshRenderer, so
    /// saving and restoring visit renderers in the same order. For example, with a child that has
    /// two materials and a root that has one, the list becomes [child0, child1, root0]; the restore
    /// gives the child the first two entries back and the root the third. This only lines up if the
    /// hierarchy and material counts do not change between the two passes.
    /// </summary>
    private void ChangeAllMaterials(Transform buildObject)
    {
        if (_haveMaterialsChanged == false)
        {
            for (int i = 0; i < buildObject.childCount; i++)
            {
                ChangeAllMaterials(buildObject.GetChild(i));
            }

            var meshRenderer = buildObject.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                // Every slot gets the same shared placement material, whatever the original count.
                var materials = new Material[meshRenderer.materials.Length];
                for (int i = 0; i < meshRenderer.materials.Length; i++)
                {
                    _materials.Add(meshRenderer.materials[i]);
                    materials[i] = BuildingMaterialInstance;
                }
                meshRenderer.materials = materials;
            }
        }
        else
        {
            for (int i = 0; i < buildObject.childCount; i++)
            {
                ChangeAllMaterials(buildObject.GetChild(i));
            }

            var meshRenderer = buildObject.GetComponent<MeshRenderer>();
            if (meshRenderer != null)
            {
                var materials = new Material[meshRenderer.materials.Length];
                for (int i = 0; i < meshRenderer.materials.Length; i++)
                {
                    materials[i] = _materials[0];
                    _materials.RemoveAt(0);
                }
                meshRenderer.materials = materials;
            }
        }
    }

    /// <summary>
    /// Restores materials and turns every collider back on, then hides the footprint object and
    /// spawns the building with the cost saved by Build.
    /// </summary>
    private void Spawn()
    {
        if (BuildingPlan != null)
        {
            ChangeAllMaterials(BuildingPlan.transform);
            ChangeActivityOfAllColliders(BuildingPlan.transform, true);
            _buildingCollider.gameObject.SetActive(false);
            BuildingPlan.Spawn(_buildingCost);
        }
    }

    /// <summary>
    /// The workshop data is looked up once by AchievmentConstants.WorkshopIdToCheckBuildings and
    /// then cached. Entries marked IsDisabled are not checked, and an entry with no registered
    /// building of its id keeps the achievement from being granted.
    /// </summary>
    public void TryAddAchievmentOnBuildingBuilt()
    {
        Dictionary<int, List<Building>> buildings = StaticTagFinder.InteractiveObjectManager.GetRegisteredBuildingsDict();

        if (_achievmentWorkshop == null)
        {
            _achievmentWorkshop = LoadingManager.BaseGameDataNoEnviro.BuildingsData.Find(x => x.Id == AchievmentConstants.WorkshopIdToCheckBuildings).Components.Find(x => x.BuildingType == BuildingType.Workshop) as WorkshopComponentData;
        }

        bool isAllBuild = true;
        for (int i = 0; i < _achievmentWorkshop.Buildings.Count; i++)
        {
            WorkshopBuildingData temp = _achievmentWorkshop.Buildings[i];
            if (!temp.IsDisabled)
            {
                if (!buildings.ContainsKey(temp.Id))
                {
                    isAllBuild = false;
                }
                else
                {
                    List<Building> tempList = buildings[temp.Id];
                    bool isAllTempList = true;
                    for (int j = 0; j < tempList.Count; j++)
                    {
                        Building tempBuilding = tempList[j];
                        bool isHaveTemplateObject = tempBuilding.AttachedTemplateObject != null;

                        if (!isHaveTemplateObject)
                        {
                            isAllTempList = false;
                        }
                    }
                    if (isAllTempList)
                    {
                        isAllBuild = false;
                    }
                }
            }
        }

        if (isAllBuild)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_BUILD_ALL_BUILDINGS_PROLOGUE);
        }

    }

    /// <summary>
    /// Turns trees and foliage of the active terrain off while placing; does nothing if there is no
    /// active terrain.
    /// </summary>
    private void SetTerrainDetailRenderActive(bool active)
    {
        var terrain = Terrain.activeTerrain;
        if (terrain != null)
        {
            Terrain.activeTerrain.drawTreesAndFoliage = active;
        }
    }

    private void SetBuildingModeOn()
    {
        // Build stores the character it was given; the selected unit stands in only when none was.
        if (_buildingCharacter == null)
        {
            _buildingCharacter = StaticTagFinder.UnitsManager.SelectedCharacterAction;
        }

        BuildingNow = true;

        // The tick that makes the plan follow the mouse is registered only while this mode lasts.
        AddLoadBalancerTick();

        StaticTagFinder.ControlsManager.RegisterMouseAction(SiegeMouse.LeftMouseDown, TryToBuild);
        StaticTagFinder.ControlsManager.RegisterMouseAction(SiegeMouse.RightMouseDown, StopBuilding);

        UnitsManager.OnUnitSelected += StopBuilding;

        UiManager.Instance.SwitchUi(UiGameType.BuildingUi);
        BuildingZones.SetActive(true);
        SetTerrainDetailRenderActive(false);

        // Objects in BuildingModeChangeObject.ChangeStateObjects are hidden while placing, and
        // SetBuildingModeOff shows them again.
        for (int i = 0; i < BuildingModeChangeObject.ChangeStateObjects.Count; i++)
        {
            BuildingModeChangeObject.ChangeStateObjects[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Undoes each hookup made by SetBuildingModeOn and also restarts the time stopped by Build.
    /// </summary>
    private void SetBuildingModeOff()
    {
        UiManager.Instance.SwitchUi(UiGameType.GameUi);

        StaticTagFinder.ControlsManager.UnregisterMouseAction(SiegeMouse.LeftMouseDown, TryToBuild);
        StaticTagFinder.ControlsManager.UnregisterMouseAction(SiegeMouse.RightMouseDown, StopBuilding);

        UnitsManager.OnUnitSelected -= StopBuilding;

        TimeController.StartTime();
        BuildingNow = false;

        RemoveLoadBalancerTick();

        // Clearing drops originals left behind when a plan was cancelled, so the next Build saves
        // into an empty list and its restore lines up.
        _materials.Clear();
        BuildingZones.SetActive(false);
        SetTerrainDetailRenderActive(true);

        for (int i = 0; i < BuildingModeChangeObject.ChangeStateObjects.Count; i++)
        {
            BuildingModeChangeObject.ChangeStateObjects[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unregisters only while an id is held, so OnDestroy can call it even when placement never
    /// started.
    /// </summary>
    public void RemoveLoadBalancerTick()
    {
        if (_loadBalancerId != -1)
        {
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
        }
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }

    /// <summary>
    /// Every crafting-log method below does nothing until this has loaded a log.
    /// </summary>
    public void TryLoadCraftingLog(int saveGameNumber)
    {
        _craftingLog = CraftingLog.Deserialize(saveGameNumber, SiegeLog.SaveLogType.Crafting);
    }

    /// <summary>
    /// The day-start inventory for Castle.Day is recorded first; writing the log out is skipped
    /// when SessionNumber is 0.
    /// </summary>
    public void TryUpdateCraftingLogOnGameSaved()
    {
        if (_craftingLog != null)
        {
            AddCommonInventoryLogOnDayStarted(Castle.Day, StaticTagFinder.CommonInventory.Inventory);

            if (StaticTagFinder.GameManager.SessionNumber == 0)
            {
                return;
            }
            _craftingLog.Serialize(SiegeLog.SaveLogType.Crafting);
        }
    }

    public void AddToLogOnCraftingFinished(int buildingId, List<ItemInfo> craftedItems)
    {
        if (_craftingLog != null)
        {
            _craftingLog.AddToLogOnCraftingFinished(buildingId, craftedItems);
        }
    }

    public void AddToLogOnCraftingStarted(int buildingId)
    {
        if (_craftingLog != null)
        {
            _craftingLog.AddToLogOnCraftingStarted(buildingId);
        }
    }

    public void AddBackpackLogOnEndScavenge(int day, Inventory inv)
    {
        if (_craftingLog != null)
        {
            _craftingLog.AddBackpackLogOnEndScavenge(day, inv);
        }
    }

    public void AddCommonInventoryLogOnDayEnded(int day, Inventory inv)
    {
        if (_craftingLog != null)
        {
            _craftingLog.AddCommonInventoryLogOnDayEnded(day, inv);
        }
    }

    public void AddCommonInventoryLogOnDayStarted(int day, Inventory inv)
    {
        if (_craftingLog != null)
        {
            _craftingLog.AddCommonInventoryLogOnDayStarted(day, inv);
        }
    }
}
