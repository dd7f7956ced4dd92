/*
 * Runs a placed building at play time: it gets or creates its model and adds one interactive
 * component for each supported component entry in the building data. It also puts those
 * components' buttons on one shared interaction panel. Setup runs as InitBuildingModel, then
 * SetBaseInteractiveData, which stores the level data, seeds water amounts and registers trigger
 * effects and the map mark. Trigger effects later call Activate, which shows or hides the model
 * and buttons through the "hidden by node" flags and raises OnTriggerActivated. OnDestroy undoes
 * the registrations with the managers, the map and the save row that RequestSave subscribed to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Building : MonoBehaviour, ITriggerActivator, IMapMark
{
  /// <summary>
  /// Filled from the database entry in TryRegisterSpecialBuilding; OnDestroy removes it from the
  /// special-building manager only when it is not None.
  /// </summary>
  public SpecialBuilding SpecialBuilding;
  /// <summary>
  /// When true, Start calls InitBuildingModel with all defaults outside the editor; otherwise
  /// another caller must start setup.
  /// </summary>
  public bool InitOnStart;
  public int BuildingId;
  public TemplateObject AttachedTemplateObject;
  public Inventory Inventory;
  public string ModelPath;
  public float BuildingTime = 20f;
  /// <summary>
  /// If still null when InitBuildingModel runs, a model is instantiated from ModelPath under this
  /// transform.
  /// </summary>
  public BuildingModel BuildingModel;
  /// <summary>
  /// Filled by AddBuildingComponents and InitSleepingObjectsForDormitory. Element 0 gives the
  /// fallback button anchor in InitInteractionPanel and the follow target in ChangeModel.
  /// </summary>
  public List<InteractiveObjectBase> InteractiveObjects = new List<InteractiveObjectBase>();
  private UiInteractionPanel _uiPanel;
  private List<bool> _activatedTriggers = new List<bool>();
  /// <summary>
  /// True while a trigger effect keeps the buttons hidden; seeded from ShowButtonAtStart in
  /// RegisterObject and flipped by the ShowButton and HideButton effects.
  /// </summary>
  private bool _areButtonsHiddenByNode;
  /// <summary>
  /// True while the GameObject is inactive because of trigger data; seeded from ShowModelAtStart
  /// and flipped by the Activate and Deactivate effects.
  /// </summary>
  private bool _isModelHiddenByNode;
  /// <summary>
  /// When set, BuildingBaseData, BuildingName and AddBuildingComponents read FakeBuildingData
  /// instead of the database entry for BuildingId; TryRegisterSpecialBuilding still uses the
  /// database.
  /// </summary>
  public bool UseFakeBuildData;
  public BuildingBaseData FakeBuildingData;
  /// <summary>
  /// Set by RequestSave; OnDestroy detaches from it and removes it from the save table.
  /// </summary>
  public BuildingObjectSaveGameRow SaveGameRow;
  private bool _isMapMarkActive;
  /// <summary>
  /// Index into InteractiveData.MapMarks read by GetMapMarkData; copied from MapMarkIndex in
  /// SetBaseInteractiveData in game, and on every GetMapMarkData call in the editor.
  /// </summary>
  private int _currentMapMarkIndex;
  /// <summary>
  /// Makes RegisterAndInitBuildingModel register with the managers at most once.
  /// </summary>
  private bool _initialized;

  public InteractiveBaseData InteractiveData { get; private set; }

  public event Action PostLoadAction;

  public bool AreButtonHiddenByNode => _areButtonsHiddenByNode;

  public bool IsModelHiddenByNode => _isModelHiddenByNode;

  public event Action<TriggerEffectType> OnTriggerActivated;

  public bool GetIsMapMarkActive => _isMapMarkActive;

  public int CurrentMapMarkIndex => _currentMapMarkIndex;

  public BuildingBaseData BuildingBaseData
  {
    get => UseFakeBuildData ? FakeBuildingData : StaticTagFinder.IODatabase.GetBuildingData(this.BuildingId);
  }

  public string BuildingName
  {
    get
    {
      // Expects data to exist for BuildingId, or FakeBuildingData to be set, since Name is read
      // without a null check.
      BuildingBaseData buildingData = UseFakeBuildData ? FakeBuildingData : StaticTagFinder.IODatabase.GetBuildingData(BuildingId);
      return buildingData.Name;
    }
  }

  private void Start()
  {
    // Editor scenes skip runtime model setup, and buildings without InitOnStart wait for an
    // explicit InitBuildingModel call.
    if (SiegeEditorMainController.IsEditor || !InitOnStart)
      return;
    InitBuildingModel();
  }

  public void RegisterAndInitBuildingModel()
  {
    // When the manager is missing it returns without setting _initialized, so a later call can
    // still register.
    if (_initialized || !(StaticTagFinder.InteractiveObjectManager != null))
      return;
    StaticTagFinder.InteractiveObjectManager.RegisterBuilding(this);
    TryRegisterSpecialBuilding();
    _initialized = true;
  }

  private void TryRegisterSpecialBuilding()
  {
    BuildingBaseData buildingData = StaticTagFinder.IODatabase.GetBuildingData(BuildingId);
    // A BuildingId with no database entry leaves SpecialBuilding as it was.
    if (buildingData == null)
      return;
    this.SpecialBuilding = buildingData.SpecialBuildingType;
    if (this.SpecialBuilding == SpecialBuilding.None)
      return;
    StaticTagFinder.SpecialBuildingManager.AddBuilding(this.SpecialBuilding);
  }

  private void OnDestroy()
  {
    // Runs before the editor check so the editor map drops the mark too.
    UnregisterMapMark();
    if (SiegeEditorMainController.IsEditor)
      return;
    if (SpecialBuilding != SpecialBuilding.None && StaticTagFinder.SpecialBuildingManager != null)
      StaticTagFinder.SpecialBuildingManager.RemoveBuilding(this.SpecialBuilding);
    UnregisterObject();
    if (StaticTagFinder.InteractiveObjectManager != null)
      StaticTagFinder.InteractiveObjectManager.UnregisterBuilding(this);
    if (StaticTagFinder.TodoManager != null)
      StaticTagFinder.TodoManager.TryActivateDeactivateBuildingsBuiltTasks(BuildingId);
    if (SaveGameRow == null)
      return;
    // Detaches the save handler so the row no longer calls back into this destroyed building.
    this.SaveGameRow.OnSaveRequested -= new Action<ISaveGameRow>(SaveRequested);
    // Logs only when the save system reports that the row was actually removed.
    if (!StaticTagFinder.SaveGameSystem.RemoveRow(SaveObjectType.BuildingObject, SaveGameRow))
      return;
    UnityEngine.Debug.LogFormat("BuildingObject with id \"{0}\" and instance ID: {1} has been unsubscribed from SaveRequested and removed from table", SaveGameRow.Id, gameObject.GetInstanceID());
  }

  public void InitBuildingModel(
    bool addBuildingComponents = true,
    bool initInteractionPanel = true,
    bool addToBuildingsBuilt = true)
  {
    if (BuildingModel == null)
      BuildingModel = StaticTagFinder.IODatabase.GetBuildingModelInstance(ModelPath, transform);
    if (addBuildingComponents)
      AddBuildingComponents();
    // Runs after AddBuildingComponents so that any DormitoryObject is already in the list to set
    // up beds on the new sleep slots.
    if (BuildingModel is DormitoryBuildingModel)
      InitSleepingObjectsForDormitory();
    if (initInteractionPanel && InteractiveObjects.Count > 0)
      InitInteractionPanel();
    if (!addToBuildingsBuilt || !(StaticTagFinder.TodoManager != null))
      return;
    StaticTagFinder.TodoManager.TryAddBuildingBuilt(this.BuildingId);
  }

  /// <summary>
  /// Creates the panel only once, and later calls keep the first. Button anchor priority is the
  /// model's ButtonPlace, then the first interactive object's ButtonPlace, then its
  /// SimpleTransform.
  /// </summary>
  private void InitInteractionPanel()
  {
    if (!(_uiPanel == null))
      return;
    _uiPanel = UiManager.Instance.InstantiateInteractionPanel();
    Transform buttonPlace = this.BuildingModel != null && BuildingModel.ButtonPlace != null ? BuildingModel.ButtonPlace : (!(this.InteractiveObjects[0].ButtonPlace == null) ? InteractiveObjects[0].ButtonPlace : InteractiveObjects[0].SimpleTransform);
    _uiPanel.Init(InteractiveObjects, buttonPlace);
    // Every interactive object gets the shared panel and sets its own button visibility on it.
    for (int index = 0; index < this.InteractiveObjects.Count; ++index)
      this.InteractiveObjects[index].SetInteractionPanelRefAndButtonVisibility(_uiPanel);
  }

  public void TryCutGrass()
  {
    // Expects BuildingModel to be set; null entries in GrassCutters are skipped.
    if (this.BuildingModel.GrassCutters == null)
      return;
    for (int index = 0; index < this.BuildingModel.GrassCutters.Count; ++index)
    {
      if (BuildingModel.GrassCutters[index] != null)
        this.BuildingModel.GrassCutters[index].CutSphereGrass();
    }
  }

  /// <summary>
  /// Shows the given building's GameObject and destroys this one in its place.
  /// </summary>
  public void ActivateOnRepair(Building buildingToActivate)
  {
    buildingToActivate.gameObject.SetActive(true);
    Destroy(this.gameObject);
  }

  /// <summary>
  /// Destroys the interaction panel, if one was created, along with this building's object.
  /// </summary>
  public void DestroyObject()
  {
    if (_uiPanel != null)
      Destroy(_uiPanel.gameObject);
    Destroy(this.gameObject);
  }

  public bool IsDestroyed()
  {
    // Reports the state of the first RepairObject among the interactive objects; a building
    // without one counts as not destroyed.
    if (InteractiveObjects.Find(x => x is RepairObject) is RepairObject repairObject)
      return repairObject.IsDestroyed;
    return false;
  }

  /// <summary>
  /// Replaces the model with a new instance under parent and repoints every interactive object.
  /// Transform and WorkPoint go to the model's simple workpoint, falling back to the model root,
  /// and ButtonPlace also falls back to the root. With a panel, it then follows the first object's
  /// SimpleTransform and collapses its buttons.
  /// </summary>
  public void ChangeModel(string modelPath, Transform parent, RepairObject repairObject)
  {
    UnityEngine.Debug.Log("ChangeModel");
    Destroy(this.BuildingModel.gameObject);
    this.BuildingModel = StaticTagFinder.IODatabase.GetBuildingModelInstance(modelPath, parent);
    for (int index = 0; index < this.InteractiveObjects.Count; ++index)
    {
      this.InteractiveObjects[index].Transform = this.BuildingModel.GetSimpleWorkpoint != null ? this.BuildingModel.GetSimpleWorkpoint : this.BuildingModel.transform;
      this.InteractiveObjects[index].WorkPoint = this.BuildingModel.GetSimpleWorkpoint != null ? this.BuildingModel.GetSimpleWorkpoint : this.BuildingModel.transform;
      this.InteractiveObjects[index].WorkPoints = this.BuildingModel.WorkPoints;
      this.InteractiveObjects[index].ButtonPlace = this.BuildingModel.ButtonPlace != null ? this.BuildingModel.ButtonPlace : this.BuildingModel.transform;
    }
    UnityEngine.Debug.Log("model changed");
    if (!(_uiPanel != null))
      return;
    this._uiPanel.UiStickToObject.ObjectToFollow = this.InteractiveObjects[0].SimpleTransform;
    this._uiPanel.CollapseButtons();
  }

  /// <summary>
  /// For each component entry it adds the matching component to this GameObject, casts the entry to
  /// that type's data class and calls InitData with this building. An entry whose object does not
  /// match its BuildingType throws InvalidCastException. Shelter and types with no case add
  /// nothing, and missing data returns quietly. Each call adds another full set.
  /// </summary>
  public void AddBuildingComponents()
  {
    BuildingBaseData buildingBaseData = UseFakeBuildData ? FakeBuildingData : StaticTagFinder.IODatabase.GetBuildingData(BuildingId);
    if (buildingBaseData == null)
      return;
    for (int index = 0; index < buildingBaseData.Components.Count; ++index)
    {
      switch (buildingBaseData.Components[index].BuildingType)
      {
        case BuildingType.ActiveCrafting:
          var activeCraftingComponentData = (CraftingComponentData) buildingBaseData.Components[index];
          var craftingObject = gameObject.AddComponent<CraftingObject>();
          craftingObject.InitData(activeCraftingComponentData, this);
          InteractiveObjects.Add(craftingObject);
          break;
        case BuildingType.AnimalRoom:
          var animalBuildingData = (AnimalBuildingData) buildingBaseData.Components[index];
          var animalBuildingObject = gameObject.AddComponent<AnimalBuildingObject>();
          animalBuildingObject.InitData(animalBuildingData, this);
          InteractiveObjects.Add(animalBuildingObject);
          break;
        case BuildingType.PassiveCrafting:
          var passiveCraftingComponentData = (PassiveCraftingComponentData) buildingBaseData.Components[index];
          var passiveCraftingObject = gameObject.AddComponent<PassiveCraftingObject>();
          passiveCraftingObject.InitData(passiveCraftingComponentData, this);
          InteractiveObjects.Add(passiveCraftingObject);
          break;
        case BuildingType.Workshop:
          var workshopComponentData = (WorkshopComponentData) buildingBaseData.Components[index];
          var workShopObject = gameObject.AddComponent<WorkShopObject>();
          workShopObject.InitData(workshopComponentData, this);
          InteractiveObjects.Add(workShopObject);
          break;
        case BuildingType.Shelter:
          break;
        case BuildingType.Upgrade:
          var upgradeComponentData = (UpgradeComponentData) buildingBaseData.Components[index];
          var upgradeObject = gameObject.AddComponent<UpgradeObject>();
          upgradeObject.InitData(upgradeComponentData, this);
          InteractiveObjects.Add(upgradeObject);
          break;
        case BuildingType.Repair:
          var repairComponentData = (RepairComponentData) buildingBaseData.Components[index];
          var repairObject = gameObject.AddComponent<RepairObject>();
          repairObject.InitData(repairComponentData, this);
          InteractiveObjects.Add(repairObject);
          break;
        case BuildingType.EatingPlace:
          var eatingComponentData = (EatingComponentData) buildingBaseData.Components[index];
          var eatingPlaceObject = gameObject.AddComponent<EatingPlaceObject>();
          eatingPlaceObject.InitData(eatingComponentData, this);
          InteractiveObjects.Add(eatingPlaceObject);
          break;
        case BuildingType.Trebuchet:
          var trebuchetComponentData = (TrebuchetComponentData) buildingBaseData.Components[index];
          var trebuchetObject = gameObject.AddComponent<TrebuchetObject>();
          trebuchetObject.InitData(trebuchetComponentData, this);
          InteractiveObjects.Add(trebuchetObject);
          break;
        case BuildingType.Dormitory:
          // Requires BuildingModel to be a DormitoryBuildingModel; its bed and ground managers are
          // handed to the object before InitData runs.
          DormitoryBuildingModel buildingModel = (DormitoryBuildingModel) this.BuildingModel;
          var dormitoryComponentData = (DormitoryComponentData) buildingBaseData.Components[index];
          var dormitoryObject = gameObject.AddComponent<DormitoryObject>();
          dormitoryObject.BedSleepingManager = buildingModel.BedManager;
          dormitoryObject.GroundSleepingManager = buildingModel.GroundManager;
          dormitoryObject.InitData(dormitoryComponentData, this);
          InteractiveObjects.Add(dormitoryObject);
          break;
        case BuildingType.Water:
          WaterObject waterObject = gameObject.AddComponent<WaterObject>();
          InteractiveObjects.Add(waterObject);
          waterObject.InitData((WaterComponentData) buildingBaseData.Components[index], this);
          break;
        case BuildingType.RatTrap:
          RatTrapObject ratTrapObject = gameObject.AddComponent<RatTrapObject>();
          InteractiveObjects.Add(ratTrapObject);
          ratTrapObject.InitData((RatTrapComponentData) buildingBaseData.Components[index], this);
          break;
        case BuildingType.Rummage:
          RummageObject rummageObject = gameObject.AddComponent<RummageObject>();
          InteractiveObjects.Add(rummageObject);
          rummageObject.InitData((RummageComponentData) buildingBaseData.Components[index], this);
          break;
        case BuildingType.Demolish:
          DemolishObject demolishObject = gameObject.AddComponent<DemolishObject>();
          InteractiveObjects.Add(demolishObject);
          demolishObject.InitData((DemolishComponentData) buildingBaseData.Components[index], this);
          break;
        case BuildingType.Pantry:
          PantryObject pantryObject = gameObject.AddComponent<PantryObject>();
          InteractiveObjects.Add(pantryObject);
          pantryObject.InitData((PantryComponentData) buildingBaseData.Components[index], this);
          break;
        case BuildingType.Dismantle:
          DismantleObject dismantleObject = gameObject.AddComponent<DismantleObject>();
          InteractiveObjects.Add(dismantleObject);
          dismantleObject.InitData((DismantleComponentData) buildingBaseData.Components[index], this);
          break;
      }
    }
  }

  /// <summary>
  /// Adds one SleepingObject on each bed slot's own GameObject, each with Shelter-typed sleep data,
  /// then has every DormitoryObject in the list run InitBeds. With three slots the list grows by
  /// three before InitBeds runs.
  /// </summary>
  private void InitSleepingObjectsForDormitory()
  {
    DormitoryBuildingModel buildingModel = (DormitoryBuildingModel) this.BuildingModel;
    for (int index = 0; index < buildingModel.BedSlots.Count; ++index)
    {
      SleepingObject sleepingObject = buildingModel.BedSlots[index].gameObject.AddComponent<SleepingObject>();
      SleepComponentData data = new SleepComponentData(BuildingType.Shelter);
      sleepingObject.InitData(data, this);
      InteractiveObjects.Add(sleepingObject);
    }
    for (int index = 0; index < this.InteractiveObjects.Count; ++index)
    {
      if (this.InteractiveObjects[index] is DormitoryObject dormitoryObject)
        dormitoryObject.InitBeds();
    }
  }

  /// <summary>
  /// Must follow InitBuildingModel so that WaterObjects are already in the list when amounts are
  /// seeded. Seeding and trigger registration happen only in game, while the map mark is registered
  /// in both editor and game when needToRegister is true.
  /// </summary>
  public void SetBaseInteractiveData(InteractiveBaseData interactiveBaseData, bool needToRegister = true)
  {
    InteractiveData = interactiveBaseData;
    if (!SiegeEditorMainController.IsEditor)
    {
      _currentMapMarkIndex = InteractiveData.MapMarkIndex;
      if (InteractiveData is WaterSourceBaseData waterSourceBaseData)
      {
        for (int index = 0; index < this.InteractiveObjects.Count; ++index)
        {
          // Water sources marked InfinityAmount keep each WaterObject's own amount.
          if (InteractiveObjects[index] is WaterObject waterObject && !waterSourceBaseData.InfinityAmount)
            waterObject.SetWaterAmount(waterSourceBaseData.StartAmount);
        }
      }
      if (needToRegister)
        RegisterObject();
    }
    if (!needToRegister)
      return;
    this.RegisterMapMark();
  }

  public virtual void RegisterObject()
  {
    bool isPetsModeWoodpecker = PetsManager.IsPtakiOrSsaki && InteractiveData != null && this.InteractiveData.Id == PetsManager.WoodpeckerId;
    this._isModelHiddenByNode = !this.InteractiveData.ShowModelAtStart;
    this._areButtonsHiddenByNode = !this.InteractiveData.ShowButtonAtStart;
    // A model hidden at start leaves the whole GameObject inactive until an Activate effect.
    this.gameObject.SetActive(!this._isModelHiddenByNode);
    if (this._uiPanel != null)
    {
      this._uiPanel.SetHiddenByNodeState(this.AreButtonsHiddenByTriggerSystem());
      if (this.InteractiveData.FlashUntilFirstInteraction && !isPetsModeWoodpecker)
        this._uiPanel.SetButtonGlowUntilFirstInteraction();
    }
    if (this.InteractiveData != null)
    {
      if (this.InteractiveData.TriggerEffects.Count > 1)
      {
        int count = this.InteractiveData.TriggerEffects[0].ActivationRequirements.Count;
        for (int effectIndex = 1; effectIndex < this.InteractiveData.TriggerEffects.Count; ++effectIndex)
        {
          this.InteractiveData.TriggerEffects[effectIndex].ActivationRequirements = new List<TodoRequirement>();
          for (int requirementIndex = 0; requirementIndex < count; ++requirementIndex)
            this.InteractiveData.TriggerEffects[effectIndex].ActivationRequirements.Add(new TodoRequirement(this.InteractiveData.TriggerEffects[0].ActivationRequirements[requirementIndex]));
        }
      }
      for (int index = 0; index < this.InteractiveData.TriggerEffects.Count; ++index)
      {
        if (!isPetsModeWoodpecker)
          this.InteractiveData.TriggerEffects[index].TryToRegisterToTaskManager(this, StaticTagFinder.TodoManager);
      }
    }
  }

  public virtual void UnregisterObject()
  {
    if (this.InteractiveData == null)
      return;
    for (int index = 0; index < this.InteractiveData.TriggerEffects.Count; ++index)
      this.InteractiveData.TriggerEffects[index].TryToUnregisterFromTaskManager(this, StaticTagFinder.TodoManager);
  }

  /// <summary>
  /// The index argument is ignored; only the effect type matters.
  /// </summary>
  public virtual void Activate(TriggerEffectType effectType, int index) => this.OnNodeActivated(effectType);

  /// <summary>
  /// Applies the effect, then raises OnTriggerActivated for every effect type, including types with
  /// no case here.
  /// </summary>
  protected virtual void OnNodeActivated(TriggerEffectType effectType)
  {
    switch (effectType)
    {
      case TriggerEffectType.ShowButton:
        this._areButtonsHiddenByNode = false;
        if (this._uiPanel != null)
        {
          _uiPanel.SetHiddenByNodeState(_areButtonsHiddenByNode);
          // A button shown by a trigger flashes once when FlashAtFirstApperance is set.
          if (this.InteractiveData != null && this.InteractiveData.FlashAtFirstApperance)
            this._uiPanel.SetOneFlashButtonGlow();
        }
        break;
      case TriggerEffectType.HideButton:
        this._areButtonsHiddenByNode = true;
        if (this._uiPanel != null)
        {
          _uiPanel.SetHiddenByNodeState(_areButtonsHiddenByNode);
          break;
        }
        break;
      case TriggerEffectType.Activate:
        this._isModelHiddenByNode = false;
        this.gameObject.SetActive(true);
        // The model is told it is active only after the GameObject is re-enabled.
        if (this.BuildingModel != null)
        {
          this.BuildingModel.OnModelActivated();
          break;
        }
        break;
      case TriggerEffectType.Deactivate:
        this._isModelHiddenByNode = true;
        this.gameObject.SetActive(false);
        break;
      case TriggerEffectType.FlashButton:
        TryFlashButton();
        break;
    }
    if (this.OnTriggerActivated == null)
      return;
    OnTriggerActivated(effectType);
  }

  /// <summary>
  /// Starts the glow now and sets FlashUntilFirstInteraction on the data, which RegisterObject
  /// reads to start the glow.
  /// </summary>
  private void TryFlashButton()
  {
    if (_uiPanel != null)
      this._uiPanel.SetButtonGlowUntilFirstInteraction();
    if (this.InteractiveData == null)
      return;
    this.InteractiveData.FlashUntilFirstInteraction = true;
  }

  public bool AreButtonsHiddenByTriggerSystem()
  {
    // Returns the hide flag, except for the woodpecker in IsPtaki mode, whose buttons are never
    // reported hidden.
    return !PetsManager.IsPtaki || this.InteractiveData == null || this.InteractiveData.Id != PetsManager.WoodpeckerId ? _areButtonsHiddenByNode : false;
  }

  public void ChangeMapMarkActivity(bool state) => this._isMapMarkActive = state;

  public virtual MapMarkData GetMapMarkData()
  {
    // In the editor the index is re-read on every call so edits to MapMarkIndex show at once.
    if (SiegeEditorMainController.IsEditor)
      this._currentMapMarkIndex = this.InteractiveData.MapMarkIndex;
    // Returns null when ShowMapMark is off; an index outside MapMarks throws.
    return this.InteractiveData.ShowMapMark ? this.InteractiveData.MapMarks[this._currentMapMarkIndex] : null;
  }

  public virtual UiMapMark RegisterMapMark()
  {
    if (SiegeEditorMainController.IsEditor)
      return EditorSTF.UiEditorManager.UiMap.RegisterMapMark(this);
    // In game a building with no map marks registers nothing and returns null.
    return this.InteractiveData.MapMarks.Count > 0 ? UiManager.Instance.UiMap.RegisterMapMark(this) : null;
  }

  public virtual void UnregisterMapMark()
  {
    // In game this is skipped when there is no UiManager instance.
    if (SiegeEditorMainController.IsEditor)
      EditorSTF.UiEditorManager.UiMap.UnregisterMapMark(this);
    else if (UiManager.Instance != null)
      UiManager.Instance.UiMap.UnregisterMapMark(this);
  }

  public Vector3 GetPostion() => transform.position;

  /// <summary>
  /// In the editor this follows ShowMapMark; in game it is the flag set by ChangeMapMarkActivity.
  /// </summary>
  public virtual bool IsMapMarkActive() => !SiegeEditorMainController.IsEditor ? _isMapMarkActive : InteractiveData.ShowMapMark;

  public void SaveRequested(ISaveGameRow saveGameRow) => saveGameRow.SetData(this);

  /// <summary>
  /// Once subscribed, each OnSaveRequested raised by the row calls SaveRequested, which passes this
  /// building to SetData. Calling it twice with the same row subscribes twice.
  /// </summary>
  public void RequestSave(BuildingObjectSaveGameRow saveGameRow)
  {
    this.SaveGameRow = saveGameRow;
    saveGameRow.OnSaveRequested += new Action<ISaveGameRow>(SaveRequested);
  }

  public void RestorePosRotScale()
  {
    // Needs InteractiveData; copies position, rotation and scale from it onto the transform.
    this.transform.position = this.InteractiveData.Position.ToVector3();
    this.transform.rotation = this.InteractiveData.Rotation.ToQuaternion();
    this.transform.localScale = this.InteractiveData.Scale.ToVector3();
  }

  public void TriggerPostLoadingAction()
  {
    // Raises PostLoadAction only when it has subscribers.
    if (this.PostLoadAction == null)
      return;
    this.PostLoadAction();
  }
}
