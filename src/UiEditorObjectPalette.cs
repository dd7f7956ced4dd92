/*
 * Builds and runs the editor's object palette: a list of header rows and clickable items that is
 * rebuilt each time a different palette category is opened. OpenOrCloseWindow sends control to
 * OpenWindow. OpenWindow destroys the previous rows, groups palette objects by category on its
 * first call, and then fills the list for the chosen palette type. That type is enemies with
 * movement points, NPCs, or the categories listed in DictionaryForMultipleCategories (plus
 * buildings for castle objects). A search field filters which items are visible, and the comma and
 * period keys step through the items. The TryTo/TryAdd methods create a template object and pass
 * it to the move controller. Headers read and write the per-group hidden state kept here.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UiEditorObjectPalette : MonoBehaviour
{
    /// <summary>
    /// PaletteObjectType.None means no palette is open. OpenOrCloseWindow compares against this
    /// value to decide whether to rebuild the list.
    /// </summary>
    public PaletteObjectType CurrentPalette;
    public UiEditorObjectPaletteItem UiObjectItemPrefab;
    public Transform ObjectItemsHolder;
    public UiEditorObjectPaletteHeader HeaderTextPrefab;
    public TMP_InputField SearchForPrefabInputField;
    public List<ToggleParams> EnemyToggleParams = new List<ToggleParams>();

    /// <summary>
    /// Makes the category dictionary get built only once, on the first OpenWindow call. Later opens
    /// reuse the objects collected then.
    /// </summary>
    private bool _isPaletteObjectsDictInited = false;

    public List<UiEditorOptionsToggle> UiToggles = new List<UiEditorOptionsToggle>();

    /// <summary>
    /// The template object most recently created by one of the TryTo/TryAdd methods and handed to
    /// the move controller.
    /// </summary>
    private ObjectSpeaker _objectOnMouse;
    /// <summary>
    /// Set by SelectPaletteObjectItem and cleared by DeselectObjectsInPalette. While it is null,
    /// the comma and period hotkeys do nothing.
    /// </summary>
    private UiEditorObjectPaletteItem _selectedItem = null;

    /// <summary>
    /// Every item row of the current palette across all groups, in creation order. The hotkeys
    /// cycle through items in this order, and ClearObjects destroys them.
    /// </summary>
    private List<UiEditorObjectPaletteItem> _uiObjectItems = new List<UiEditorObjectPaletteItem>();
    private List<UiEditorObjectPaletteHeader> _uiHeaders = new List<UiEditorObjectPaletteHeader>();
    /// <summary>
    /// Palette objects grouped by their own Category value. Within a category, the list keeps
    /// insertion order.
    /// </summary>
    private Dictionary<SmallInteractivePaletteType, List<IEditorPaletteObject>> _paletteObjectsDict;

    /// <summary>
    /// Palettes that show several categories, each with its categories in display order.
    /// InitSelectedCategories creates one header per listed category that has objects. Buildings,
    /// listed under CastleObjects, gets no entry from the database and is filled by
    /// InitWithBuildings instead. Enemies and Characters are not listed here because OpenWindow
    /// builds them separately.
    /// </summary>
    public Dictionary<PaletteObjectType, List<SmallInteractivePaletteType>> DictionaryForMultipleCategories =
        new Dictionary<PaletteObjectType, List<SmallInteractivePaletteType>>()
        {
            {
                PaletteObjectType.Piles,
                new List<SmallInteractivePaletteType>()
                {
                    SmallInteractivePaletteType.Piles, SmallInteractivePaletteType.Vegetables,
                }
            },
            {
                PaletteObjectType.CastleObjects,
                new List<SmallInteractivePaletteType>()
                {
                    SmallInteractivePaletteType.Bastion, SmallInteractivePaletteType.CastleHide,
                    SmallInteractivePaletteType.Buildings,
                }
            },
            {
                PaletteObjectType.ScavengeObjects,
                new List<SmallInteractivePaletteType>()
                {
                    SmallInteractivePaletteType.Map, SmallInteractivePaletteType.ItemChange,
                    SmallInteractivePaletteType.Hideouts, SmallInteractivePaletteType.Obstacles,
                    SmallInteractivePaletteType.Corpse, SmallInteractivePaletteType.CrowSpawner
                }
            },
            {
                PaletteObjectType.TextEvents,
                new List<SmallInteractivePaletteType>()
                {
                    SmallInteractivePaletteType.TextEvents,
                    SmallInteractivePaletteType.TextEventTriggers,
                }
            },
        };

    /// <summary>
    /// Hidden flag for each header group, keyed by speaker type or by interactive category. These
    /// dictionaries are not cleared on rebuild, so a hidden group stays hidden after reopening its
    /// palette.
    /// </summary>
    private Dictionary<SpeakerType, bool> _hiddenHierarchyLabelsState = new Dictionary<SpeakerType, bool>();
    private Dictionary<SmallInteractivePaletteType, bool> _hiddenHierarchyInteractivesLabelsState =
        new Dictionary<SmallInteractivePaletteType, bool>();

    void Start()
    {
        // OnDestroy removes exactly these three handlers, so the pairs must be kept in sync when
        // adding subscriptions.
        EditorSTF.SiegeEditorOptions.OnObjectsButtonVisibilityChanged += RefreshGameViewButtonsVisibility;

        // Both mode changes route to the same refresh, because it re-evaluates the waypoint and
        // search point highlights together.
        EditorSTF.WaypointsEditorController.OnWaypointsAddModeChangedState += RefreshSelectionsOnWaypointOrSearchpointModeChanged;
        EditorSTF.WaypointsEditorController.OnSearchPointsAddModeChangedState += RefreshSelectionsOnWaypointOrSearchpointModeChanged;
    }

    void OnDestroy()
    {
        EditorSTF.SiegeEditorOptions.OnObjectsButtonVisibilityChanged -= RefreshGameViewButtonsVisibility;

        EditorSTF.WaypointsEditorController.OnWaypointsAddModeChangedState -= RefreshSelectionsOnWaypointOrSearchpointModeChanged;
        EditorSTF.WaypointsEditorController.OnSearchPointsAddModeChangedState -= RefreshSelectionsOnWaypointOrSearchpointModeChanged;
    }

    //Handle hotkeys
    void Update()
    {
        // Comma steps backward and period steps forward. The else-if handles only one step per
        // frame if both keys go down together.
        if (Input.GetKeyDown(KeyCode.Comma))
        {
            SelectPreviousObject();
        }
        else if (Input.GetKeyDown(KeyCode.Period))
        {
            SelectNextObject();
        }
    }

    public void CloseWindow()
    {
        // Closes without a follow-up palette, so CurrentPalette ends at None and the next
        // OpenOrCloseWindow call will rebuild.
        CloseWindow(PaletteObjectType.None);
    }

    /// <summary>
    /// Resets the editor state tied to an open palette: the special mode, pile view, waypoint lines
    /// and paths, highlights and selection. Only then does it hide the window. The nextPalette
    /// argument is stored so that CurrentPalette already names the palette that is about to open.
    /// </summary>
    public void CloseWindow(PaletteObjectType nextPalette)
    {
        EditorSTF.ObjectSelector.CancelActualSpecialMode();
        EditorSTF.SiegeEditorOptions.IsPileViewOn = false;
        EditorSTF.UiEditorManager.SetWaypointLinesAndPathsHoldersActive(false);
        CurrentPalette = nextPalette;

        EditorSTF.ObjectSelector.SetAllSpeakersDefaultHighlight();
        EditorSTF.ObjectSelector.UnselectAllSelectedSpeakers();

        gameObject.SetActive(false);
    }

    public void RefreshGameViewButtonsVisibility(bool state)
    {
        EditorSTF.UiEditorManager.GameViewButtonsHolder.gameObject.SetActive(state);
    }

    private void TryInitHiddenHierarchLabelStateDict()
    {
        // Fills each lookup only while it is empty, so repeated calls do no work. Every enum value
        // starts as false, which means shown.
        if (_hiddenHierarchyLabelsState.Count == 0)
        {
            var speakerTypeValues = Enum.GetValues(typeof(SpeakerType));
            for (int i = 0; i < speakerTypeValues.Length; i++)
            {
                _hiddenHierarchyLabelsState.Add((SpeakerType)speakerTypeValues.GetValue(i), false);
            }
        }

        if (_hiddenHierarchyInteractivesLabelsState.Count == 0)
        {
            var interactivePaletteTypeValues = Enum.GetValues(typeof(SmallInteractivePaletteType));
            for (int i = 0; i < interactivePaletteTypeValues.Length; i++)
            {
                _hiddenHierarchyInteractivesLabelsState.Add((SmallInteractivePaletteType)interactivePaletteTypeValues.GetValue(i), false);
            }
        }
    }

    /// <summary>
    /// If objType equals CurrentPalette, nothing is rebuilt; only the game-view buttons and the
    /// highlights are refreshed. Otherwise the open palette is closed first and the new one is
    /// built. Example: with Piles open, a call with Enemies runs CloseWindow(Enemies) and then
    /// OpenWindow(Enemies). A second call with Enemies leaves the list as it is.
    /// </summary>
    public void OpenOrCloseWindow(PaletteObjectType objType, bool setPaletteActive = true)
    {
        // Must run before any header is created, because SetAssociatedPrefabs reads the hidden
        // state through dictionary indexers that throw on a missing key.
        TryInitHiddenHierarchLabelStateDict();

        if (CurrentPalette != objType)
        {
            // Skipped when nothing is open, since there is then no previous palette state to
            // reset.
            if (CurrentPalette != PaletteObjectType.None)
            {
                CloseWindow(objType);
            }
            OpenWindow(objType, setPaletteActive);
        }
        RefreshGameViewButtonsVisibility(EditorSTF.SiegeEditorOptions.IsObjectsButtonVisibilityOn);
        EditorSTF.ObjectSelector.SetAllSpeakersDefaultHighlight();
    }

    /// <summary>
    /// Order matters. CurrentPalette is set first, then the old rows are destroyed so
    /// _uiObjectItems holds only the new palette, then the dictionary is made ready before any
    /// category lookup. After building, the current search text is applied to the new items before
    /// the window is activated. A palette type not handled in the switch opens with an empty list.
    /// </summary>
    public void OpenWindow(PaletteObjectType objType, bool setPaletteActive)
    {
        CurrentPalette = objType;
        EditorSTF.ObjectSelector.SetAllSpeakersDefaultHighlight();
        ClearObjects();
        InitPaletteObjectsDictionaryIfNeeded();

        switch (objType)
        {
            case PaletteObjectType.Enemies:
                InitWithEnemiesAndMovementPrefabs();
                InitWaypointsController();
                InitEnemyExtras();
                break;
            case PaletteObjectType.Characters:
                InitWithNpcs();
                break;
            case PaletteObjectType.TextEvents:
            case PaletteObjectType.Piles:
            case PaletteObjectType.CastleObjects:
            case PaletteObjectType.ScavengeObjects:
                InitCategoriesFromDictionary(objType);

                // Castle objects also get the mod's buildings, appended after the dictionary
                // categories.
                if (objType == PaletteObjectType.CastleObjects)
                {
                    InitWithBuildings();
                }
                break;
        }
        EditorSTF.UiEditorManager.UiPropertiesPanel.Refresh(true);
        RefreshPrefabsVisibility();
        gameObject.SetActive(setPaletteActive);
    }

    /// <summary>
    /// Only item rows are filtered; headers stay visible whatever the search text is.
    /// </summary>
    public void RefreshPrefabsVisibility()
    {
        for (int i = 0, n = _uiObjectItems.Count; i < n; i++)
        {
            UiEditorObjectPaletteItem paletteItem = _uiObjectItems[i];
            paletteItem.gameObject.SetActive(IsLabelNameMatchingFilter(paletteItem.Name));
        }
    }

    /// <summary>
    /// An empty or whitespace-only filter matches every label. Otherwise, both strings are
    /// lowercased with Polish characters normalized, and the label must contain the filter as a
    /// substring. Example: a filter of " Pile " becomes "pile" and matches the label "Wood Pile",
    /// which becomes "wood pile".
    /// </summary>
    public bool IsLabelNameMatchingFilter(string labelName)
    {
        string filterText = SearchForPrefabInputField.text.Trim();
        if (filterText == string.Empty)
        {
            return true; //Default state - all labels are shown
        }

        filterText = ExtensionMethods.NormalizePolishCharacters(filterText.ToLower());
        labelName = ExtensionMethods.NormalizePolishCharacters(labelName.Trim().ToLower());

        // Shortcut: a filter longer than the label cannot be a substring of it.
        if (filterText.Length > labelName.Length)
        {
            return false;
        }

        return labelName.Contains(filterText);
    }

    public void UpdateOnInputValueChanged(string input)
    {

        // The filter text is read again from SearchForPrefabInputField inside
        // IsLabelNameMatchingFilter, not taken from the argument.
        RefreshPrefabsVisibility();
    }

    public void SelectBrowserInputField()
    {
        // Sets the shared flag while the search field has focus. DeselectBrowserInputField clears
        // it.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectBrowserInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

    private void InitPaletteObjectsDictionaryIfNeeded()
    {
        if (_isPaletteObjectsDictInited)
        {
            return;
        }
        InitPaletteObjectsDictionary();
        _isPaletteObjectsDictInited = true;
    }

    /// <summary>
    /// Collects pile prefabs, the database's small interactives and the two text-event prefabs, in
    /// that order, into per-category lists.
    /// </summary>
    private void InitPaletteObjectsDictionary()
    {
        _paletteObjectsDict = new Dictionary<SmallInteractivePaletteType, List<IEditorPaletteObject>>();

        var pilePrefabs = EditorSTF.IODatabase.GetAllPilePrefabs();
        var smallInteractiveEditorObjects = EditorSTF.IODatabase.SmallInteractives;

        AddRangeToDict(pilePrefabs);
        AddRangeToDict(smallInteractiveEditorObjects);
        AddToDict(StaticTagFinder.IODatabase.TextEventInteractivePrefab);
        AddToDict(StaticTagFinder.IODatabase.TextEventTriggerPrefab);
    }

    private void AddRangeToDict<T>(List<T> objects) where T : IEditorPaletteObject
    {
        foreach (IEditorPaletteObject editorObject in objects)
        {
            AddToDict(editorObject);
        }
    }

    private void AddToDict(IEditorPaletteObject editorObject)
    {
        var editorObjectCategory = editorObject.Category;

        // A category's list is created when its first object arrives, so only categories that have
        // objects get a key.
        if (!_paletteObjectsDict.ContainsKey(editorObjectCategory))
            _paletteObjectsDict.Add(editorObjectCategory, new List<IEditorPaletteObject>());

        _paletteObjectsDict[editorObjectCategory].Add(editorObject);
    }

    private void InitWaypointsController()
    {
        EditorSTF.WaypointsEditorController.InitWaypointsController();
    }

    private void InitGameViewButtons()
    {
        EditorSTF.SiegeEditorOptions.IsPileViewOn = true;
    }

    public void DeleteObjectsModeClick()
    {
        EditorSTF.DeleteObjectsController.SetDeleteModeOn(CurrentPalette);
    }

    private void InitEnemyExtras()
    {
        // Pairs UiToggles[i] with EnemyToggleParams[i] by index, so EnemyToggleParams needs at
        // least as many entries as UiToggles. The next two lines also need at least two toggles:
        // the first shows waypoint lines and the second shows waypoint paths.
        for (int i = 0; i < UiToggles.Count; i++)
        {
            UiToggles[i].Init(EnemyToggleParams[i]);
        }

        UiToggles[0].SetToggle(EditorSTF.SiegeEditorOptions.IsWaypointsLinesOn);
        UiToggles[1].SetToggle(EditorSTF.SiegeEditorOptions.IsWaypointsPathsOn);
    }

    public void ShowWaypointsLinesClick(bool state)
    {
        EditorSTF.SiegeEditorOptions.IsWaypointsLinesOn = state;
    }

    public void ShowWaypointsPathsClick(bool state)
    {
        EditorSTF.SiegeEditorOptions.IsWaypointsPathsOn = state;
    }

    public void AddWaypointsClick()
    {
        // Flips the waypoint add mode on each click.
        EditorSTF.WaypointsEditorController.IsAddWaypointsModeOn = !EditorSTF.WaypointsEditorController.IsAddWaypointsModeOn;
    }

    public void AddSearchPointsClick()
    {
        EditorSTF.WaypointsEditorController.IsAddSearchPointsModeOn = !EditorSTF.WaypointsEditorController.IsAddSearchPointsModeOn;
    }

    /// <summary>
    /// The pile is created under the piles holder with its pile and inventory components disabled
    /// for editing. Its data is added to the mod's pile list before it is registered with the
    /// objects controller. Then it becomes the template that follows the mouse through
    /// MoveBuildingController.
    /// </summary>
    public void TryToBuildPile(PileBaseData baseData, bool setSelectedLayer = false)
    {
        if (setSelectedLayer)
        {
            baseData.LayerMask = EditorSTF.LayerEditorController.SelectedLayer;
        }

        var pile = EditorSTF.IODatabase.InstantiatePile(baseData, EditorSTF.MainController.ObjectsEditorController.PilesHolder, false, PileType.EditorPile);

        pile.enabled = false;
        pile.Inventory.enabled = false;
        EditorSTF.ModData.PilesData.Add(baseData);
        var newEditorObj = EditorSTF.MainController.ObjectsEditorController.AddPile(pile, baseData);

        // Same hand-off as the other TryTo/TryAdd methods: the new object is stored, flagged as a
        // template, and passed to MoveBuildingController.StartMovingObject.
        _objectOnMouse = newEditorObj;
        _objectOnMouse.IsTemplateObject = true;
        EditorSTF.MainController.ObjectsEditorController.MoveBuildingController.StartMovingObject(_objectOnMouse);
    }

    public void TryToAddTextEventTrigger(TextEventTriggerData textEventTriggerData)
    {
        var newEditorObj = EditorSTF.MainController.ObjectsEditorController.AddNewTextEvent(textEventTriggerData, true);

        _objectOnMouse = newEditorObj;
        _objectOnMouse.IsTemplateObject = true;
        EditorSTF.MainController.ObjectsEditorController.MoveBuildingController.StartMovingObject(_objectOnMouse);

        // The trigger data is recorded in the mod data after the object has started moving.
        EditorSTF.ModData.TextEventTriggers.Add(textEventTriggerData);
    }

    public void TryToPlaceNPC(CharacterBaseData characterData, bool resetTriggers = false)
    {
        // Placement works on a new CharacterBaseData built from the palette's data, forced to NPC.
        // With resetTriggers, that instance also gets its trigger effects cleared and
        // re-initialized, and its triggered flag reset.
        var newNpcBaseData = new CharacterBaseData(characterData);
        newNpcBaseData.IsNPC = true;

        if (resetTriggers)
        {
            newNpcBaseData.TriggerEffects.Clear();
            newNpcBaseData.TryInitTriggerEffects();
            newNpcBaseData.IsTriggered = false;
        }

        var newEditorObj = EditorSTF.MainController.ObjectsEditorController.AddNewNpc(newNpcBaseData, true);

        _objectOnMouse = newEditorObj;
        _objectOnMouse.IsTemplateObject = true;

        EditorSTF.MainController.ObjectsEditorController.MoveBuildingController.StartMovingObject(_objectOnMouse);
    }

    public void TryToAddEnemy(EnemyBaseData baseData)
    {
        var newEditorObj = EditorSTF.MainController.ObjectsEditorController.AddNewEnemy(baseData);

        _objectOnMouse = newEditorObj;
        _objectOnMouse.IsTemplateObject = true;

        EditorSTF.MainController.ObjectsEditorController.MoveBuildingController.StartMovingObject(_objectOnMouse);
    }

    public void TryToAddEnviObject(EnviBaseData enviData)
    {
        var newEditorObj = EditorSTF.MainController.ObjectsEditorController.AddNewEnvi(enviData, true);

        _objectOnMouse = newEditorObj;
        _objectOnMouse.IsTemplateObject = true;
        EditorSTF.MainController.ObjectsEditorController.MoveBuildingController.StartMovingObject(_objectOnMouse);
    }

    /// <summary>
    /// The new object is added with interactiveData first. Afterwards, if any placed small
    /// interactive already has the same ObjectID, interactiveData receives a free ID from ModData
    /// before the template starts moving.
    /// </summary>
    public void TryAddSmallInteractive(InteractiveBaseData interactiveData)
    {
        var newEditorObj = EditorSTF.MainController.ObjectsEditorController.AddNewSmallInteractive(interactiveData, true);
        _objectOnMouse = newEditorObj;

        //Generate new id, so there will be no collisions
        if (EditorSTF.ModData.InteractivesModule.PlacedSmallInteractivesData.Exists(x => x.ObjectID == interactiveData.ObjectID))
        {
            interactiveData.ObjectID = EditorSTF.ModData.GetFreeSmallInteractiveId();
        }

        _objectOnMouse.IsTemplateObject = true;
        EditorSTF.MainController.ObjectsEditorController.MoveBuildingController.StartMovingObject(_objectOnMouse);
    }

    public void TryAddBuilding(InteractiveBaseData intBaseData)
    {
        // Finds the building definition by the interactive's Id and delegates, leaving the layer
        // unchanged.
        var bldData = StaticTagFinder.IODatabase.GetBuildingData(intBaseData.Id);
        TryAddBuilding(bldData, intBaseData);
    }

    public void TryAddBuilding(BuildingBaseData buildingData, InteractiveBaseData intBaseData, bool setLayerBasedOnCurrentLayer = false)
    {
        var newEditorObj = EditorSTF.MainController.ObjectsEditorController.AddNewBuilding(buildingData, true, intBaseData);

        _objectOnMouse = newEditorObj;
        _objectOnMouse.IsTemplateObject = true;
        var interactive = newEditorObj;
        // The given interactive data is attached to the created object, so the optional layer
        // change below is written into that same data.
        interactive.InteractiveBaseData = intBaseData;

        if (setLayerBasedOnCurrentLayer)
        {
            interactive.InteractiveBaseData.LayerMask = EditorSTF.LayerEditorController.SelectedLayer;
        }

        EditorSTF.MainController.ObjectsEditorController.MoveBuildingController.StartMovingObject(_objectOnMouse);
    }

    public void BakeNavmeshClick()
    {
        EditorSTF.NavmeshVisualisationController.Refresh();
    }

    /// <summary>
    /// Clears every item's highlight, then highlights only the chosen item, so at most one item
    /// appears selected.
    /// </summary>
    public void SelectPaletteObjectItem(UiEditorObjectPaletteItem item)
    {
        _selectedItem = item;
        for (int i = 0; i < _uiObjectItems.Count; i++)
        {
            _uiObjectItems[i].SetHighlight(false);
        }
        item.SetHighlight(true);
    }

    public void DeselectObjectsInPalette()
    {
        for (int i = 0; i < _uiObjectItems.Count; i++)
        {
            _uiObjectItems[i].SetHighlight(false);
        }

        _selectedItem = null;
    }

    private void InitWithNpcs()
    {
        // Creates an empty NPC list when the mod data has none, so the loop below runs zero times
        // instead of failing.
        if (EditorSTF.ModData.NpcsData == null)
        {
            EditorSTF.ModData.NpcsData = new List<CharacterBaseData>();
        }

        var npcsBaseData = EditorSTF.ModData.NpcsData;
        var uiObjectItemsInGroup = new List<UiEditorObjectPaletteItem>();

        UiEditorObjectPaletteHeader textHolder = null;

        // The NPC header, keyed by SpeakerType.NPC, is created only when at least one NPC exists.
        if (npcsBaseData.Count > 0)
        {
            textHolder = InitHeader("NPCs", SpeakerType.NPC, SmallInteractivePaletteType.None);
        }

        for (int i = 0; i < npcsBaseData.Count; i++)
        {
            UiEditorObjectPaletteItem uiObject = Instantiate(UiObjectItemPrefab, ObjectItemsHolder);
            uiObject.Init(npcsBaseData[i], this);
            _uiObjectItems.Add(uiObject);
            uiObjectItemsInGroup.Add(uiObject);
        }

        if (textHolder != null)
        {
            textHolder.SetAssociatedPrefabs(uiObjectItemsInGroup);
        }
    }

    private void InitWithInteractives()
    {
        foreach (var paletteObject in _paletteObjectsDict)
        {
            //Header
            UiEditorObjectPaletteHeader textHolder = InitHeader(paletteObject.Key);
            List<UiEditorObjectPaletteItem> uiObjectItemsInGroup = new List<UiEditorObjectPaletteItem>();

            //Items
            foreach (var editorObject in paletteObject.Value)
            {
                UiEditorObjectPaletteItem uiObject = Instantiate(UiObjectItemPrefab, ObjectItemsHolder);
                uiObject.Init(editorObject, this);
                _uiObjectItems.Add(uiObject);
                uiObjectItemsInGroup.Add(uiObject);
            }

            textHolder.SetAssociatedPrefabs(uiObjectItemsInGroup);
        }
    }

    public void RefreshSelectionsOnWaypointOrSearchpointModeChanged()
    {
        // Parameterless form matching the mode-change events subscribed in Start.
        RefreshSelectionsOnWaypointOrSearchpointModeChanged(true);
    }

    private void RefreshSelectionsOnWaypointOrSearchpointModeChanged(bool state)
    {
        // The two checks are independent. A waypoint item is highlighted only while waypoint add
        // mode is on, and a search point item only while search point add mode is on. Other items
        // keep their highlight.
        for (int i = 0; i < _uiObjectItems.Count; i++)
        {
            if (_uiObjectItems[i].IsSearchPoint)
            {
                _uiObjectItems[i].SetHighlight(EditorSTF.WaypointsEditorController.IsAddSearchPointsModeOn);
            }
            if (_uiObjectItems[i].IsWaypoint)
            {
                _uiObjectItems[i].SetHighlight(EditorSTF.WaypointsEditorController.IsAddWaypointsModeOn);
            }
        }
    }

    private UiEditorObjectPaletteHeader InitHeader(SmallInteractivePaletteType paletteType)
    {
        return InitHeader(GetNameForPaletteType(paletteType), SpeakerType.None, paletteType);
    }

    /// <summary>
    /// The two text-event categories get fixed titles. Every other category title comes from its
    /// enum name passed through ToProperCase.
    /// </summary>
    private string GetNameForPaletteType(SmallInteractivePaletteType paletteType)
    {
        switch (paletteType)
        {
            case SmallInteractivePaletteType.TextEvents:
                return "Text event button";
            case SmallInteractivePaletteType.TextEventTriggers:
                return "Text event trigger on area";
            default:
                return paletteType.ToString().ToProperCase();
        }
    }

    private UiEditorObjectPaletteHeader InitHeader(string name, SpeakerType speakerType, SmallInteractivePaletteType paletteType)
    {
        // Every header is tracked in _uiHeaders so that ClearObjects can destroy it on the next
        // rebuild.
        UiEditorObjectPaletteHeader textHolder = Instantiate(HeaderTextPrefab, ObjectItemsHolder);
        textHolder.Init(name, speakerType, paletteType);
        _uiHeaders.Add(textHolder);
        return textHolder;
    }

    private void InitSelectedCategories(List<SmallInteractivePaletteType> paletteTypes)
    {
        // Categories are shown in list order. A category is skipped when it has no dictionary
        // entry or an empty list.
        for (int i = 0; i < paletteTypes.Count; i++)
        {
            List<IEditorPaletteObject> paletteObjects;
            if (_paletteObjectsDict.TryGetValue(paletteTypes[i], out paletteObjects) && paletteObjects.Count > 0)
            {
                //Header
                UiEditorObjectPaletteHeader textHolder = InitHeader(paletteTypes[i]);
                List<UiEditorObjectPaletteItem> uiObjectItemsInGroup = new List<UiEditorObjectPaletteItem>();

                //Items
                foreach (var editorObject in paletteObjects)
                {
                    UiEditorObjectPaletteItem uiObject = Instantiate(UiObjectItemPrefab, ObjectItemsHolder);
                    uiObject.Init(editorObject, this);
                    _uiObjectItems.Add(uiObject);
                    uiObjectItemsInGroup.Add(uiObject);

                    var label = uiObject.Name;

                    // Tooltips are matched by the item's displayed name, so renaming either object
                    // drops its tooltip.
                    if (label == "Scavenge Spawner")
                    {
                        ExtensionMethods.AddOrSetTextTooltip(uiObject.gameObject, "Point where player can start the night during the scavenge", false);
                    }
                    else if (label == "Destination")
                    {
                        ExtensionMethods.AddOrSetTextTooltip(uiObject.gameObject, "Point where character can be moved by the text event", false);
                    }
                }

                textHolder.SetAssociatedPrefabs(uiObjectItemsInGroup);
            }
            else
            {
                // Every skipped category is logged except Buildings, whose items come from
                // InitWithBuildings.
                if (paletteTypes[i] != SmallInteractivePaletteType.Buildings) //Buildings are a special case - they don't have prefabs
                {
                    Debug.LogFormat("[UiEditorObjectPalette] Can't get \"{0}\" category from dictionary, because it's null or empty", paletteTypes[i].ToString());
                }
            }
        }
    }

    private void InitCategoriesFromDictionary(PaletteObjectType paletteObjectType)
    {
        // A palette type not listed in DictionaryForMultipleCategories logs an error and adds
        // nothing.
        if (DictionaryForMultipleCategories.ContainsKey(paletteObjectType))
        {
            InitSelectedCategories(DictionaryForMultipleCategories[paletteObjectType]);
        }
        else
        {
            Debug.LogErrorFormat("[UiEditorObjectPalette] Dictionary for multiple categories doesn't contains PaletteObjectType=\"{0}\"", paletteObjectType.ToString());
        }
    }

    public bool GetHiddenLabelState(SpeakerType speakerType, SmallInteractivePaletteType interactivePaletteType)
    {
        // A category other than None takes priority over the speaker type. Example: a header with
        // SpeakerType.NPC and category None reads the speaker dictionary. Both lookups need
        // TryInitHiddenHierarchLabelStateDict to have run.
        if (interactivePaletteType != SmallInteractivePaletteType.None)
        {
            return _hiddenHierarchyInteractivesLabelsState[interactivePaletteType];
        }
        else
        {
            return _hiddenHierarchyLabelsState[speakerType];
        }
    }

    public void UpdateHiddenLabelState(bool state, SpeakerType speakerType, SmallInteractivePaletteType interactivePaletteType)
    {
        // Uses the same key choice as GetHiddenLabelState, so a header writes to the same entry it
        // reads from.
        if (interactivePaletteType != SmallInteractivePaletteType.None)
        {
            _hiddenHierarchyInteractivesLabelsState[interactivePaletteType] = state;
        }
        else
        {
            _hiddenHierarchyLabelsState[speakerType] = state;
        }
    }

    /// <summary>
    /// The waypoint and search point items come first under an "Enemy movement" header, followed by
    /// one item per enemy prefab. This order also places them first in the hotkey cycle.
    /// </summary>
    private void InitWithEnemiesAndMovementPrefabs()
    {
        //Characters Movement
        var movementHeader = InitHeader("Enemy movement", SpeakerType.Waypoint, SmallInteractivePaletteType.None);
        UiEditorObjectPaletteItem waypointItem = Instantiate(UiObjectItemPrefab, ObjectItemsHolder);
        waypointItem.Init(EditorSTF.WaypointsEditorController.WaypointPrefab, this);
        _uiObjectItems.Add(waypointItem);

        UiEditorObjectPaletteItem searchPointItem = Instantiate(UiObjectItemPrefab, ObjectItemsHolder);
        searchPointItem.Init(EditorSTF.WaypointsEditorController.SearchPointPrefab, this);
        _uiObjectItems.Add(searchPointItem);

        movementHeader.SetAssociatedPrefabs(new List<UiEditorObjectPaletteItem>() { waypointItem, searchPointItem });

        //Enemies
        var enemiesHeader = InitHeader("Enemies", SpeakerType.Enemy, SmallInteractivePaletteType.None);
        var enemyItemsInGroup = new List<UiEditorObjectPaletteItem>();
        for (int i = 0; i < StaticTagFinder.EnemyDB.EnemyPatrolFightPrefab.Count; i++)
        {
            EnemyAi enemyPrefab = StaticTagFinder.EnemyDB.EnemyPatrolFightPrefab[i];
            UiEditorObjectPaletteItem enemyItem = Instantiate(UiObjectItemPrefab, ObjectItemsHolder);
            enemyItem.Init(enemyPrefab, this);
            _uiObjectItems.Add(enemyItem);
            enemyItemsInGroup.Add(enemyItem);
        }

        enemiesHeader.SetAssociatedPrefabs(enemyItemsInGroup);
    }

    private void InitWithBuildings()
    {
        List<BuildingBaseData> buildingDatas = EditorSTF.ModData.BuildingsData;

        UiEditorObjectPaletteHeader textHolder = null;

        // The Buildings header is created only when there is at least one building. Its hidden
        // state is keyed by the Buildings category.
        if (buildingDatas.Count > 0)
        {
            textHolder = InitHeader(SmallInteractivePaletteType.Buildings);
        }

        List<UiEditorObjectPaletteItem> buildingItemsInGroup = new List<UiEditorObjectPaletteItem>();

        for (int i = 0; i < buildingDatas.Count; i++)
        {
            //Obj
            BuildingBaseData bldData = buildingDatas[i];
            UiEditorObjectPaletteItem buildingItem = Instantiate(UiObjectItemPrefab, ObjectItemsHolder);

            buildingItem.Init(bldData, this);
            _uiObjectItems.Add(buildingItem);
            buildingItemsInGroup.Add(buildingItem);
        }

        if (textHolder != null)
        {
            textHolder.SetAssociatedPrefabs(buildingItemsInGroup);
        }
    }

    private void InitWithEnvi()
    {
        List<EnviLoader> loaders = StaticTagFinder.IODatabase.EnviPrefabs;
        for (int i = 0; i < loaders.Count; i++)
        {
            var loader = loaders[i];
            if (loader != null)
            {
                UiEditorObjectPaletteItem uiObject = Instantiate(UiObjectItemPrefab, ObjectItemsHolder);
                uiObject.Init(loaders[i].gameObject, this);
                _uiObjectItems.Add(uiObject);
            }
        }
    }

    /// <summary>
    /// Destroys every item and header object and empties both lists, so a rebuild starts from an
    /// empty palette.
    /// </summary>
    private void ClearObjects()
    {
        for (int i = 0; i < _uiObjectItems.Count; i++)
        {
            Destroy(_uiObjectItems[i].gameObject);
        }
        _uiObjectItems.Clear();

        for (int i = 0; i < _uiHeaders.Count; i++)
        {
           Destroy(_uiHeaders[i].gameObject);
        }
        _uiHeaders.Clear();
    }

    /// <summary>
    /// Does nothing without items or a selection. Otherwise it stops the current move, then invokes
    /// the previous item's button click, wrapping from the first item to the last. Example: with 5
    /// items and index 0 selected, the item at index 4 is clicked.
    /// </summary>
    private void SelectPreviousObject()
    {
        if (_uiObjectItems.Count == 0)
        {
            return;
        }

        if (_selectedItem == null)
        {
            return;
        }

        int index = _uiObjectItems.IndexOf(_selectedItem);

        EditorSTF.MoveBuildingController.BreakMovingObject();

        if (index == 0)
        {
            _uiObjectItems[_uiObjectItems.Count - 1].Button.onClick.Invoke();
        }
        else
        {
            _uiObjectItems[index - 1].Button.onClick.Invoke();
        }
    }

    /// <summary>
    /// Mirror of SelectPreviousObject that wraps from the last item to the first. Example: with 5
    /// items and index 4 selected, the item at index 0 is clicked.
    /// </summary>
    private void SelectNextObject()
    {
        if (_uiObjectItems.Count == 0)
        {
            return;
        }

        if (_selectedItem == null)
        {
            return;
        }

        int index = _uiObjectItems.IndexOf(_selectedItem);

        EditorSTF.MoveBuildingController.BreakMovingObject();

        if (index + 1 == _uiObjectItems.Count)
        {
            _uiObjectItems[0].Button.onClick.Invoke();
        }
        else
        {
            _uiObjectItems[index + 1].Button.onClick.Invoke();
        }
    }
}
