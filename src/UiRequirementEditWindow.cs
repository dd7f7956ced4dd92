/*
 * Edits a single NodeRequirement in a popup. Init stores the controller, the node and the
 * requirement. InitEditBasedOnType then shows the panel that matches the requirement type and
 * builds that panel's widgets from the requirement's data. Dropdown listeners, toggle handlers and
 * input handlers write edits straight into the shared _nodeRequirement. List panels are rebuilt
 * after every add or remove by destroying their row widgets and creating new ones. One coroutine
 * slot puts scroll positions back at the end of the frame, and closing the window asks the
 * controller to refresh its requirement list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every panel method reads _nodeRequirement, so Init must run before any button, toggle or
/// dropdown handler is used.
/// </summary>
public class UiRequirementEditWindow : UiEditorPopUpWindow
{
    /// <summary>
    /// Each requirement type has one panel, which SetPanelsActiveState switches on or off.
    /// SpecialCharacterPanel and CharacterInTheCurrentPlayerRoosterPanel are both filled by
    /// InitSpecialCharacterPanel, and the six bastion stat types share BastionStatusPanel.
    /// </summary>
    [Header("Panel holders")]
    public GameObject ItemOwnedPanel;
    public GameObject BuildingBuiltPanel;
    public GameObject BuildingDamagePanel;
    public GameObject SpecialCharacterPanel;
    public GameObject CharacterTypePanel;
    public GameObject NeededArrowsPanel;
    public GameObject PileCollectedPanel;
    public GameObject CharacterStatusPanel;
    public GameObject CharacterDeathPanel;
    public GameObject TextEventPanel;
    public GameObject TaskCompletedPanel;
    public GameObject TaskActivePanel;
    public GameObject DayOfGameplayPanel;
    public GameObject PlayableCharactersMaxCapReachedPanel;
    public GameObject CharacterInTheCurrentPlayerRoosterPanel;
    public GameObject BattleFinishedPanel;
    public GameObject BastionLossPointsPanel;
    public GameObject BastionStatusPanel;
    public GameObject LayersPanel;

    [Header("Palette / Items Prefab")]
    public UiItemsPalette UiItemsPalettePrefab;
    public UiCraftingItemDropField UiCraftingItemDropFieldPrefab;
    public UiCraftingItem UiItemPrefab;

    /// <summary>
    /// _controller is refreshed in CloseWindow and passed back in RefreshAll. _uiNode supplies
    /// NodeData to the task and layer rows.
    /// </summary>
    private UiNodeEdit _controller;
    private UiNodeItem _uiNode;
    private NodeRequirement _nodeRequirement;
    private List<UiCraftingItem> _uiItems = new List<UiCraftingItem>();

    [Header("Special characters")]
    public UiSpecialCharacter UiSpecialCharacterPrefab;
    public Transform SpecialCharactersHolder;
    public ScrollRect SpecialCharacterScrollRect;
    /// <summary>
    /// Rows shown for _nodeRequirement.SpecialCharacters, one per entry and in the same order.
    /// InitSpecialCharacterPanel replaces them on every rebuild.
    /// </summary>
    private List<UiSpecialCharacter> _uiSpecialCharacters = new List<UiSpecialCharacter>();

    [Header("Character type")]
    public UiCharacterType UiCharacterTypePrefab;
    public Transform CharacterTypesHolder;
    public UiItemComponentRequirement UiItemComponentRequirementPrefab;
    private List<UiCharacterType> _uiCharacterTypes = new List<UiCharacterType>();

    private List<UiItemComponentRequirement> _uiItemComponents = new List<UiItemComponentRequirement>();

    [Header("Item owned")]
    public TMP_Dropdown InventoryDropdown;
    /// <summary>
    /// The index of each toggle is cast straight to RelationshipOfOrder, so toggle i must stand for
    /// the enum value i. The building damage and day toggle arrays follow the same rule.
    /// </summary>
    public Toggle[] ItemsOwnedRelationshipOfOrderToggles;
    public Transform PaletteItemsItemOwnedHolder;
    public Transform NeededItemsItemOwnedHolder;
    public Transform DeleteNeededResourcesHolder;
    /// <summary>
    /// Created on the first ItemOwned init and only updated after that, so the holder never gets a
    /// second copy of the field.
    /// </summary>
    private UiValueEditorEdit _uiDeleteNeededResources;
    private UiItemsPalette _uiItemsItemOwnedPalette;
    private UiCraftingItemDropField _uiItemDropFieldItemOwned;
    /// <summary>
    /// Rows for NeededResources, kept in the same order as the list and rebuilt from it on every
    /// InitItemOwnedPanel call.
    /// </summary>
    private List<UiCraftingItem> _uiItemOwnedItems = new List<UiCraftingItem>();

    [Header("Character status")]
    public UiCharacterStatusSelect UiCharacterStatusSelectPrefab;
    public Transform CharacterStatusesHolder;
    public ScrollRect CharacterStatusesScrollRect;
    private List<UiCharacterStatusSelect> _uiCharacterStatuses = new List<UiCharacterStatusSelect>();

    [Header("Character death")]
    public TMP_Dropdown UiCharacterDeathDropdown;

    [Header("Buildings")]
    public TMP_Dropdown BuildingBuiltDropdown;
    public TMP_Dropdown BuildingDamageDropdown;
    public TMP_InputField UiBuildingDamagePercentInputField;
    /// <summary>
    /// UpdateBuildingDamagePercent clamps the percentage into the range 1 to 100 inclusive.
    /// </summary>
    private const float _MIN_DAMAGE_PERCENT = 1;
    private const float _MAX_DAMAGE_PERCENT = 100;
    public Toggle[] BuildingDamageRealtionshipToggles;

    [Header("Tasks")]
    public Button AddNewOtherTaskCompletedButton;
    public ScrollRect OtherTaskCompletedScrollRect;
    public Button AddNewOtherTaskActiveButton;
    public ScrollRect OtherTaskActiveScrollRect;
    public UiOtherTaskSelect UiOtherTaskSelectPrefab;
    public Transform OtherTasksActiveHolder;
    public Transform OtherTasksCompletedHolder;
    private List<UiOtherTaskSelect> _uiOtherTasksActive = new List<UiOtherTaskSelect>();
    private List<UiOtherTaskSelect> _uiOtherTasksCompleted = new List<UiOtherTaskSelect>();
    /// <summary>
    /// Only one scroll coroutine runs at a time. Any restore or scroll-down request made while one
    /// is pending is dropped, not queued.
    /// </summary>
    private Coroutine _scrollerCoroutine;

    [Header("Text events")]
    public Transform NodeSelectsHolder;
    public ScrollRect TextEventScrollRect;
    public UiNodeSelect UiNodeSelectPrefab;
    public Button AddNewNodeButton;
    private List<UiNodeSelect> _uiNodeSelects = new List<UiNodeSelect>();

    [Header("Pile")]
    public Transform PileIdInputFieldHolder;
    private UiValueEditorEdit _uiPileIdInfo;

    [Header("Arrows needed")]
    public Transform ArrowsNeededInputFieldHolder;
    private UiValueEditorEdit _uiBowsAndArrowsInfo;

    [Header("Day")]
    public Toggle[] DayOfGameplayRelationshipToggles;
    public TMP_InputField DayOfGameplayInputField;
    /// <summary>
    /// UpdateDayOfGameplayField clamps the day into the range 1 to 100 inclusive.
    /// </summary>
    private const int _MIN_DAY_OF_GAMEPLAY = 1;
    private const int _MAX_DAY_OF_GAMEPLAY = 100;

    [Header("Bastion battle finished")]
    public TMP_Dropdown BastionBattleDropdown;
    public Transform BattleFinishedYesterdayConditionHolder;
    private UiValueEditorEdit _uiCheckYesterdayValueEdit;
    /// <summary>
    /// This text replaces the label of the generated "Condition" field every time the
    /// BattleFinished panel is built.
    /// </summary>
    private string _checkYesterdayFieldName = "Check if occured yesterday";

    [Header("Character in player rooster")]
    public Transform PlayerRoosterCharactersHolder;
    public ScrollRect PlayerRoosterScrollRect;

    [Header("Bastion status")]
    private UiBastionStatusEdit _uiBastionStatusEdit;
    public UiBastionStatusEdit UiBastionStatusEditPrefab;
    public Transform BastionStatusHolder;
    /// <summary>
    /// The BastionStatusPanel is shown for each of these six types, and each of them is initialised
    /// by InitBastionStatusPanel.
    /// </summary>
    private List<NodeRequirementType> _bastionStatusReqTypes = new List<NodeRequirementType>
    {
        NodeRequirementType.BastionStrength,
        NodeRequirementType.BastionSoldiers,
        NodeRequirementType.BastionFortifications,
        NodeRequirementType.BastionArmament,
        NodeRequirementType.BastionApprovisation,
        NodeRequirementType.BastionMorale
    };

    [Header("Layers")]
    public Button AddNewLayerButton;
    public Transform LayerDropdownsHolder;
    /// <summary>
    /// Layer rows reuse UiOtherTaskSelect. The chosen layer indices are stored in
    /// _nodeRequirement.OtherTasks.
    /// </summary>
    private List<UiOtherTaskSelect> _uiLayers = new List<UiOtherTaskSelect>();

    /// <summary>
    /// Created lazily by InitEditorInventory. A double-click in this inventory calls AddItem.
    /// </summary>
    private EditorInventory _requirementEditorInventory;

    private void OnDisable()
    {
        // Clears the active editor inventory so that the inventory registered for ItemOwned does
        // not stay active after the window is hidden.
        EditorInventory.ResetActiveInventory();
    }

    public void Init(UiNodeEdit controller, UiNodeItem uiNode, NodeRequirement nodeRequirement)
    {
        // The three references are stored first because InitEditBasedOnType and every panel init
        // read them. The window is shown only after its content is built.
        _nodeRequirement = nodeRequirement;
        _controller = controller;
        _uiNode = uiNode;
        InitEditBasedOnType();
        InitScreenBlock();
        gameObject.SetActive(true);
    }

    private void InitEditBasedOnType()
    {
        // The active inventory is reset before each rebuild. Only the ItemOwned path sets one
        // again, so every other type leaves no inventory active.
        EditorInventory.ResetActiveInventory();
        SetPanelsActiveState();
        switch (_nodeRequirement.RequirementType)
        {
            case NodeRequirementType.ItemOwned:
                InitItemOwnedPanel();
                break;
            case NodeRequirementType.BuildingBuilt:
                InitBuldingBuiltPanel();
                break;
            case NodeRequirementType.BuildingDamage:
                InitBuildingDamagePanel();
                break;
            case NodeRequirementType.BowAndArrows:
                InitBowAndArrowsPanel();
                break;
            case NodeRequirementType.SpecialCharacter:
                InitSpecialCharacterPanel();
                break;
            case NodeRequirementType.CharacterType:
                InitCharacterTypePanel();
                break;
            case NodeRequirementType.PileCollected:
                InitPileCollectedPanel();
                break;
            case NodeRequirementType.CharacterStatus:
                InitCharacterStatusPanel();
                break;
            case NodeRequirementType.CharacterDeath:
                InitCharacterDeathStatusPanel();
                break;
            case NodeRequirementType.TextEvent:
                InitTextEventsPanel();
                break;
            case NodeRequirementType.TaskCompleted:
                InitOtherTasksCompletedPanel();
                break;
            case NodeRequirementType.TaskActive:
                InitOtherTasksActivePanel();
                break;
            case NodeRequirementType.DayOfGameplay:
                InitDayOfGameplayPanel();
                break;
            case NodeRequirementType.PlayableCharactersMaxCapReached:
                // no parameters to configure
                break;
            // This reuses the special character list. InitSpecialCharacterPanel puts its rows
            // under PlayerRoosterCharactersHolder instead of SpecialCharactersHolder.
            case NodeRequirementType.CharacterInTheCurrentPlayerRooster:
                InitSpecialCharacterPanel();
                break;
            case NodeRequirementType.BattleFinished:
                // BattleFinished stores the chosen attack's Id in _nodeRequirement.Value and also
                // builds the "Condition" field.
                SetBastionBattleDropdown();
                break;
            case NodeRequirementType.Layer:
                InitLayerPanel();
                break;
            // All six bastion stat types are edited through the same UiBastionStatusEdit with the
            // requirement's BastionRequirementData.
            case NodeRequirementType.BastionStrength:
            case NodeRequirementType.BastionSoldiers:
            case NodeRequirementType.BastionFortifications:
            case NodeRequirementType.BastionArmament:
            case NodeRequirementType.BastionApprovisation:
            case NodeRequirementType.BastionMorale:
                InitBastionStatusPanel();
                break;
        }
    }

    private void SetPanelsActiveState()
    {
        // Each panel's state is computed from the type alone. A panel left visible by an earlier
        // type is therefore hidden when the type changes.
        DeleteNeededResourcesHolder.gameObject.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.ItemOwned);
        ItemOwnedPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.ItemOwned);
        BuildingBuiltPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.BuildingBuilt);
        BuildingDamagePanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.BuildingDamage);
        NeededArrowsPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.BowAndArrows);
        SpecialCharacterPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.SpecialCharacter);
        CharacterTypePanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.CharacterType);
        PileCollectedPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.PileCollected);
        CharacterStatusPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.CharacterStatus);
        CharacterDeathPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.CharacterDeath);
        TextEventPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.TextEvent);
        TaskCompletedPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.TaskCompleted);
        TaskActivePanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.TaskActive);
        DayOfGameplayPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.DayOfGameplay);
        PlayableCharactersMaxCapReachedPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.PlayableCharactersMaxCapReached);
        CharacterInTheCurrentPlayerRoosterPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.CharacterInTheCurrentPlayerRooster);
        BattleFinishedPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.BattleFinished);
        BastionStatusPanel.SetActive(_bastionStatusReqTypes.Contains(_nodeRequirement.RequirementType));
        LayersPanel.SetActive(_nodeRequirement.RequirementType == NodeRequirementType.Layer);
    }

    private void InitItemOwnedPanel()
    {
        if (_uiDeleteNeededResources == null)
        {
            // The field is bound to the requirement's "DeleteNeededResources" member by name, so
            // renaming that member breaks this binding.
            _uiDeleteNeededResources = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_nodeRequirement, "DeleteNeededResources", DeleteNeededResourcesHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_nodeRequirement, "DeleteNeededResources", _uiDeleteNeededResources);
        }

        if (_uiItemsItemOwnedPalette == null)
        {
            _uiItemsItemOwnedPalette = Instantiate(UiItemsPalettePrefab, PaletteItemsItemOwnedHolder);
            _uiItemsItemOwnedPalette.InitPalette(false, false, true, 7, 478f, 62f, 4f);
        }
        // The drop field gets this window through Init, which lets it hand items back to the
        // window.
        if (_uiItemDropFieldItemOwned == null)
        {
            _uiItemDropFieldItemOwned = Instantiate(UiCraftingItemDropFieldPrefab, NeededItemsItemOwnedHolder);
            _uiItemDropFieldItemOwned.Init(this);
        }

        // Old rows are destroyed before rebuilding, so AddItem and RemoveItem can call this method
        // again without leaving duplicate rows.
        for (int i = 0; i < _uiItemOwnedItems.Count; i++)
        {
            Destroy(_uiItemOwnedItems[i].gameObject);
        }
        _uiItemOwnedItems.Clear();
        for (int i = 0; i < _nodeRequirement.NeededResources.Count; i++)
        {
            ItemInfo itemInfo = _nodeRequirement.NeededResources[i];
            UiCraftingItem uiItem = Instantiate(UiItemPrefab, NeededItemsItemOwnedHolder);
            uiItem.Init(itemInfo, this);

            _uiItemOwnedItems.Add(uiItem);
        }

        SetInitialStateRelationshipOfOrderToggles(ItemsOwnedRelationshipOfOrderToggles);
        SetInventoryTypeDropdown();
        InitEditorInventory();
        // The drop field shares NeededItemsItemOwnedHolder with the rows made just above. Moving
        // it to the last sibling keeps it after them.
        _uiItemDropFieldItemOwned.transform.SetAsLastSibling();
    }

    private void InitEditorInventory()
    {
        // The inventory is created and AddItem subscribed only once, because of this null check.
        // Subscribing on every rebuild would add one item per subscription for a single
        // double-click.
        if (_requirementEditorInventory == null)
        {
            _requirementEditorInventory = new EditorInventory(true);
            _requirementEditorInventory.OnDoubleClickReceived += AddItem;
        }

        // The inventory has to be made active again on every ItemOwned init, because
        // InitEditBasedOnType reset it just before.
        EditorInventory.SetActiveInventory(_requirementEditorInventory);
    }

    private void SetInventoryTypeDropdown()
    {
        // One option is built per enum value, in the order Enum.GetValues returns. The casts in
        // this method and in SetInventoryType depend on option index i equalling enum value i.
        RequirementInventoryType[] inventoryTypes = (RequirementInventoryType[])Enum.GetValues(typeof(RequirementInventoryType));
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < inventoryTypes.Length; i++)
        {
            TMP_Dropdown.OptionData newOption = new TMP_Dropdown.OptionData(inventoryTypes[i].ToString().ToProperCase());
            options.Add(newOption);
        }
        InventoryDropdown.ClearOptions();
        InventoryDropdown.AddOptions(options);

        // Setting value can invoke listeners left from an earlier build. Those listeners call
        // SetInventoryType with the value the requirement already holds.
        InventoryDropdown.value = (int)_nodeRequirement.RequirementInventoryType;

        // Old listeners are removed first so that repeated rebuilds do not stack handlers on the
        // dropdown.
        InventoryDropdown.onValueChanged.RemoveAllListeners();
        InventoryDropdown.onValueChanged.AddListener(delegate (int x) {
            SetInventoryType(x);
        });
    }

    private void SetInventoryType(int value)
    {
        _nodeRequirement.RequirementInventoryType = (RequirementInventoryType)value;
    }

    /// <summary>
    /// Only a toggle that is now on writes its index. A call made for a toggle turning off leaves
    /// RelationshipOfOrder unchanged. For example, turning on toggle 2 stores
    /// (RelationshipOfOrder)2.
    /// </summary>
    public void RelationShipButtonClick(int value)
    {
        Toggle toggle = ItemsOwnedRelationshipOfOrderToggles[value];
        if (toggle.isOn)
        {
            _nodeRequirement.RelationshipOfOrder = (RelationshipOfOrder)value;
        }
    }

    /// <summary>
    /// Text that fails to parse leaves the stored percentage as it was. Parsed values are clamped
    /// into the range 1 to 100. The field is always rewritten with the stored value, so "250" shows
    /// as 100, "0.5" shows as 1, and "abc" shows the previous value.
    /// </summary>
    public void UpdateBuildingDamagePercent(string input)
    {
        float damagePeracentValue;
        if (input.TryFloatParse(out damagePeracentValue, float.MinValue, float.MaxValue))
        {
            if (damagePeracentValue < _MIN_DAMAGE_PERCENT)
            {
                damagePeracentValue = _MIN_DAMAGE_PERCENT;
            }
            if (damagePeracentValue > _MAX_DAMAGE_PERCENT)
            {
                damagePeracentValue = _MAX_DAMAGE_PERCENT;
            }
            _nodeRequirement.BuildingDamagePercent = damagePeracentValue;
        }
        UiBuildingDamagePercentInputField.text = _nodeRequirement.BuildingDamagePercent.ToString();
    }

    private void InitBuildingDamagePanel()
    {
        SetBuildingDropdownForBuilding(BuildingDamageDropdown);
        UiBuildingDamagePercentInputField.text = _nodeRequirement.BuildingDamagePercent.ToString();
        SetInitialStateRelationshipOfOrderToggles(BuildingDamageRealtionshipToggles);
    }

    /// <summary>
    /// Works like RelationShipButtonClick but uses the building damage toggles. It also locks the
    /// percentage field when RelationshipOfOrder.Any is chosen.
    /// </summary>
    public void RelationShipBuildingDamageToggleClick(int value)
    {
        Toggle toggle = BuildingDamageRealtionshipToggles[value];
        if (toggle.isOn)
        {
            _nodeRequirement.RelationshipOfOrder = (RelationshipOfOrder)value;
            UiBuildingDamagePercentInputField.interactable = _nodeRequirement.RelationshipOfOrder != RelationshipOfOrder.Any;
        }
    }

    private void InitBuldingBuiltPanel()
    {
        SetBuildingDropdownForBuilding(BuildingBuiltDropdown);
    }

    /// <summary>
    /// Fills a building dropdown with every building in ModData order and selects the requirement's
    /// building. The dropdown index matches the list index, which SetBuilding relies on.
    /// </summary>
    private void SetBuildingDropdownForBuilding(TMP_Dropdown dropdown)
    {
        List<BuildingBaseData> buildingsData = EditorSTF.ModData.BuildingsData;
        BuildingBaseData buildingReference = buildingsData.Find(x => x.Id == _nodeRequirement.BuildingId);

        // When the stored BuildingId is not in the list, the first building is used and its Id is
        // written into the requirement. For example, BuildingId 7 with the buildings [3, 5]
        // becomes 3, shown at index 0. With no buildings, BuildingId becomes 0 and the dropdown is
        // left as it was.
        if (buildingReference == null)
        {
            _nodeRequirement.BuildingId = buildingsData.Count > 0 ? buildingsData[0].Id : 0;
            buildingReference = buildingsData.Count > 0 ? buildingsData[0] : null;
        }

        if (buildingReference != null)
        {
            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
            for (int i = 0; i < buildingsData.Count; i++)
            {
                TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData
                {
                    text = string.Format("[{0}] {1}", buildingsData[i].Id, LanguageManager.Translate(buildingsData[i].Name))
                };
                options.Add(option);
            }
            dropdown.ClearOptions();
            dropdown.AddOptions(options);

            if (_nodeRequirement.RequirementType == NodeRequirementType.BuildingDamage)
            {
                dropdown.value = buildingsData.IndexOf(buildingReference);
            }
            else
            {
                dropdown.value = buildingsData.IndexOf(buildingReference);
            }

            dropdown.onValueChanged.RemoveAllListeners();
            dropdown.onValueChanged.AddListener(delegate (int x) {
                SetBuilding(x);
            });
        }
    }

    /// <summary>
    /// Turns a dropdown index back into a building Id by reading the same ModData list the options
    /// were built from.
    /// </summary>
    private void SetBuilding(int index)
    {
        if (_nodeRequirement.RequirementType == NodeRequirementType.BuildingDamage)
        {
            List<BuildingBaseData> buildingsData = EditorSTF.ModData.BuildingsData;
            BuildingBaseData reference = buildingsData[index];

            _nodeRequirement.BuildingId = reference.Id;
        }
        else
        {
            List<BuildingBaseData> buildingsData = EditorSTF.ModData.BuildingsData;
            BuildingBaseData reference = buildingsData[index];

            _nodeRequirement.BuildingId = reference.Id;
        }
    }

    private void InitBowAndArrowsPanel()
    {
        if (_uiBowsAndArrowsInfo == null)
        {
            // This binds to the "NeededArrows" member by name. The field is generated once and
            // then only updated with the current requirement.
            _uiBowsAndArrowsInfo = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_nodeRequirement, "NeededArrows", ArrowsNeededInputFieldHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_nodeRequirement, "NeededArrows", _uiBowsAndArrowsInfo);
        }
    }

    private void InitSpecialCharacterPanel()
    {
        // The list is never left empty: the first character in ModData is added as the default
        // entry.
        if (_nodeRequirement.SpecialCharacters.Count == 0)
        {
            _nodeRequirement.SpecialCharacters.Add(EditorSTF.ModData.CharactersData[0].Id);
        }

        // Old rows are destroyed and the list cleared before rebuilding, so each entry ends up
        // with exactly one row.
        for (int i = 0; i < _uiSpecialCharacters.Count; i++)
        {
            Destroy(_uiSpecialCharacters[i].gameObject);
        }

        _uiSpecialCharacters.Clear();

        for (int i = 0; i < _nodeRequirement.SpecialCharacters.Count; i++)
        {
            Transform parent = _nodeRequirement.RequirementType == NodeRequirementType.SpecialCharacter ?
                SpecialCharactersHolder : PlayerRoosterCharactersHolder;
            UiSpecialCharacter uiSpecialCharacter = Instantiate(UiSpecialCharacterPrefab, parent);
            uiSpecialCharacter.Init(this, _nodeRequirement, _nodeRequirement.SpecialCharacters[i], i);
            // The first row cannot be removed, and only the last row shows the add button. For
            // example, with three entries row 0 shows neither button, row 1 shows remove, and row
            // 2 shows remove and add.
            uiSpecialCharacter.RemoveButton.gameObject.SetActive(i > 0);
            uiSpecialCharacter.AddButton.gameObject.SetActive(i == _nodeRequirement.SpecialCharacters.Count - 1);

            _uiSpecialCharacters.Add(uiSpecialCharacter);
        }

        // Both scroll views are asked, but a restore starts only for a rect that is active in the
        // hierarchy while the coroutine slot is free. So at most the panel that is shown has its
        // position restored.
        TryToRestoreScrollRectPosition(SpecialCharacterScrollRect);
        TryToRestoreScrollRectPosition(PlayerRoosterScrollRect);
    }

    public void AddSpecialCharacter()
    {
        // Always adds the first character in ModData, even when that character is already in the
        // list. The row can then be changed to another character.
        _nodeRequirement.SpecialCharacters.Add(EditorSTF.ModData.CharactersData[0].Id);
        InitSpecialCharacterPanel();
    }

    public void RemoveSpecialCharacter(int index)
    {
        _nodeRequirement.SpecialCharacters.RemoveAt(index);
        InitSpecialCharacterPanel();
    }

    private void InitCharacterTypePanel()
    {
        // Every CharacterBehaviourType value can be chosen. An empty list gets the first value as
        // its default.
        List<CharacterBehaviourType> availableTypes = GetAvailableTypes().ToList();
        if (_nodeRequirement.CharacterTypes.Count == 0)
        {
            _nodeRequirement.CharacterTypes.Add(availableTypes[0]);
        }

        for (int i = 0; i < _uiCharacterTypes.Count; i++)
        {
            Destroy(_uiCharacterTypes[i].gameObject);
        }

        _uiCharacterTypes.Clear();

        for (int i = 0; i < _nodeRequirement.CharacterTypes.Count; i++)
        {
            UiCharacterType uiCharacterType = Instantiate(UiCharacterTypePrefab, CharacterTypesHolder);
            uiCharacterType.Init(this, _nodeRequirement, _nodeRequirement.CharacterTypes[i], i, availableTypes);
            uiCharacterType.RemoveButton.gameObject.SetActive(i > 0);
            // The add button is shown only on the last row, and only while some type is still
            // unused. For example, with four enum values and four chosen types it is hidden.
            uiCharacterType.AddButton.gameObject.SetActive(i == _nodeRequirement.CharacterTypes.Count - 1 && availableTypes.Count > _nodeRequirement.CharacterTypes.Count);

            _uiCharacterTypes.Add(uiCharacterType);
        }
    }

    private void InitPileCollectedPanel()
    {
        if (_uiPileIdInfo == null)
        {
            // CanUpdatePositiveValue is passed as the onUpdate callback. It returns true only when
            // the text parses through TryPositiveIntParse.
            _uiPileIdInfo = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_nodeRequirement, "PileUnlockId", PileIdInputFieldHolder, onUpdate: CanUpdatePositiveValue);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_nodeRequirement, "PileUnlockId", _uiPileIdInfo);
        }
    }

    private bool CanUpdatePositiveValue(string input)
    {
        int result;
        return input.TryPositiveIntParse(out result);
    }

    private void InitCharacterStatusPanel()
    {
        for (int i = 0; i < _uiCharacterStatuses.Count; i++)
        {
            // DestroyUi is called on each row before its GameObject is destroyed.
            _uiCharacterStatuses[i].DestroyUi();
            Destroy(_uiCharacterStatuses[i].gameObject);
        }

        _uiCharacterStatuses.Clear();

        if (_nodeRequirement.CharacterStatuses.Count == 0)
        {
            // Starts an empty list with one status that already holds a single Statistic, so the
            // panel always has at least one row to edit.
            AddNewCharacter();
        }

        for (int i = 0; i < _nodeRequirement.CharacterStatuses.Count; i++)
        {
            UiCharacterStatusSelect uiCharacterStatusSelect = Instantiate(UiCharacterStatusSelectPrefab, CharacterStatusesHolder);
            uiCharacterStatusSelect.Init(this, _nodeRequirement, _nodeRequirement.CharacterStatuses[i]);
            uiCharacterStatusSelect.RemoveCharacterButton.gameObject.SetActive(i > 0);
            uiCharacterStatusSelect.AddNewCharacterButton.gameObject.SetActive(i == _nodeRequirement.CharacterStatuses.Count - 1);

            _uiCharacterStatuses.Add(uiCharacterStatusSelect);
        }

        TryToRestoreScrollRectPosition(CharacterStatusesScrollRect);
    }

    /// <summary>
    /// CharacterDeath uses only the first CharacterStatuses entry. One is created with
    /// ActiveCharacter set when the list is empty.
    /// </summary>
    private void InitCharacterDeathStatusPanel()
    {
        if (_nodeRequirement.CharacterStatuses.Count == 0)
        {
            CharacterStatusData newCharData = new CharacterStatusData
            {
                ActiveCharacter = true
            };
            _nodeRequirement.CharacterStatuses.Add(newCharData);
        }

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        // Option 0 stands for "the active character", and option i+1 stands for CharactersData[i].
        // SetDeadCharacter depends on this offset of one.
        string activeOptionName = "Active character";
        TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData
        {
            text = activeOptionName
        };
        options.Add(option);

        List<CharacterBaseData> characters = EditorSTF.ModData.CharactersData;
        for (int i = 0; i < characters.Count; i++)
        {
            option = new TMP_Dropdown.OptionData
            {
                text = characters[i].Name
            };
            options.Add(option);
        }

        UiCharacterDeathDropdown.ClearOptions();
        UiCharacterDeathDropdown.AddOptions(options);
        CharacterStatusData characterData = _nodeRequirement.CharacterStatuses[0];
        // For example, a CharacterId that matches CharactersData[2] selects option 3. If no
        // character matches, Find returns null and IndexOf gives -1, so option 0 is shown.
        UiCharacterDeathDropdown.value = characterData.ActiveCharacter ? 0 : characters.IndexOf(characters.Find(x => x.Id == characterData.CharacterId)) + 1;

        UiCharacterDeathDropdown.onValueChanged.RemoveAllListeners();
        UiCharacterDeathDropdown.onValueChanged.AddListener(delegate (int x) {
            SetDeadCharacter(x);
        });
    }

    /// <summary>
    /// Reverses the offset of one used when the dropdown was built. Choosing option 0 sets
    /// ActiveCharacter and leaves CharacterId as it was.
    /// </summary>
    private void SetDeadCharacter(int value)
    {
        List<CharacterBaseData> characters = EditorSTF.ModData.CharactersData;
        CharacterStatusData characterData = _nodeRequirement.CharacterStatuses[0];
        if (value == 0)
        {
            characterData.ActiveCharacter = true;
        }
        else
        {
            characterData.ActiveCharacter = false;
            characterData.CharacterId = characters[value - 1].Id;
        }
    }

    /// <summary>
    /// Appends a status with one empty Statistic but does not rebuild any rows.
    /// InitCharacterStatusPanel calls it before it builds its rows.
    /// </summary>
    public void AddNewCharacter()
    {
        CharacterStatusData newCharacter = new CharacterStatusData();
        newCharacter.Statistics.Add(new Statistic());
        _nodeRequirement.CharacterStatuses.Add(newCharacter);
    }

    /// <summary>
    /// Returns every CharacterBehaviourType value in Enum.GetValues order. Both the dropdown
    /// options and AddCharacterType use this same order.
    /// </summary>
    private CharacterBehaviourType[] GetAvailableTypes()
    {
        CharacterBehaviourType[] types = (CharacterBehaviourType[])Enum.GetValues(typeof(CharacterBehaviourType));
        return types;
    }

    /// <summary>
    /// Adds the first type, in enum order, that is not yet in the list. When all types are used,
    /// the list stays the same but the panel is still rebuilt.
    /// </summary>
    public void AddCharacterType()
    {
        CharacterBehaviourType[] types = GetAvailableTypes();
        for (int i = 0; i < types.Length; i++)
        {
            if (!_nodeRequirement.CharacterTypes.Contains(types[i]))
            {
                _nodeRequirement.CharacterTypes.Add(types[i]);
                break;
            }
        }

        InitCharacterTypePanel();
    }

    public void RemoveCharacterType(int index)
    {
        _nodeRequirement.CharacterTypes.RemoveAt(index);
        InitCharacterTypePanel();
    }

    /// <summary>
    /// The new entry's amount is the item's MaxStack. The same item can be added more than once,
    /// and each addition becomes its own entry and row.
    /// </summary>
    public void AddItem(Item draggedItem)
    {
        ItemInfo newItemInfo = new ItemInfo
        {
            Amount = draggedItem.MaxStack,
            Id = draggedItem.Id
        };
        _nodeRequirement.NeededResources.Add(newItemInfo);

        InitItemOwnedPanel();
    }

    public void RemoveItem(ItemInfo itemData)
    {
        // List.Remove takes out only the first entry equal to itemData, and the panel is then
        // rebuilt from what remains.
        _nodeRequirement.NeededResources.Remove(itemData);
        InitItemOwnedPanel();
    }

    /// <summary>
    /// Shows one row per task Id in OtherTasks. The Active, Completed and Layer panels all use the
    /// same OtherTasks list.
    /// </summary>
    private void InitOtherTasksCompletedPanel()
    {
        for (int i = 0; i < _uiOtherTasksCompleted.Count; i++)
        {
            Destroy(_uiOtherTasksCompleted[i].gameObject);
        }
        _uiOtherTasksCompleted.Clear();

        for (int i = 0; i < _nodeRequirement.OtherTasks.Count; i++)
        {
            UiOtherTaskSelect otherTaskSelect = Instantiate(UiOtherTaskSelectPrefab, OtherTasksCompletedHolder);
            otherTaskSelect.Init(this, _uiNode.NodeData, _nodeRequirement, _nodeRequirement.OtherTasks[i], i);
            _uiOtherTasksCompleted.Add(otherTaskSelect);
        }

        int count = EditorSTF.ModData.TodoSystemData.ToDoElements.Count;
        // The button's parent is moved to the last sibling so it stays below the rows just created
        // in the same holder.
        AddNewOtherTaskCompletedButton.transform.parent.SetAsLastSibling();
        // The add button stays visible while OtherTasks has fewer entries than the to-do count
        // minus one. For example, with 5 to-do elements it is shown for 3 tasks and hidden for 4.
        AddNewOtherTaskCompletedButton.gameObject.SetActive(count - 1 > _nodeRequirement.OtherTasks.Count);
    }

    /// <summary>
    /// Asks for the view to be scrolled to the bottom at the end of the frame. The request is
    /// ignored when the rect is inactive or another scroll coroutine is still pending.
    /// </summary>
    public void TryToScrollDownScrollBar(ScrollRect scrollRect)
    {
        if (_scrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy)
        {
            _scrollerCoroutine = StartCoroutine(ForceScrollDown(scrollRect));
        }
    }

    public void TryToRestoreScrollRectPosition(ScrollRect scrollRect)
    {
        if (_scrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy)
        {
            _scrollerCoroutine = StartCoroutine(RestoreScrollRectPos(scrollRect));
        }
    }

    /// <summary>
    /// Restores the completed-tasks view if it is active, and otherwise the active-tasks view.
    /// Nothing happens while a scroll coroutine is pending.
    /// </summary>
    private void TryToRestoreOtherTaskScrollBarsPosition()
    {
        if (_scrollerCoroutine == null)
        {
            if (OtherTaskCompletedScrollRect.gameObject.activeInHierarchy)
            {
                _scrollerCoroutine = StartCoroutine(RestoreScrollRectPos(OtherTaskCompletedScrollRect));
            }
            else if (OtherTaskActiveScrollRect.gameObject.activeInHierarchy)
            {
                _scrollerCoroutine = StartCoroutine(RestoreScrollRectPos(OtherTaskActiveScrollRect));
            }
        }
    }

    IEnumerator ForceScrollDown(ScrollRect rectToScroll)
    {
        // Waits until the end of the frame, by which time rows created this frame have gone
        // through layout. Setting verticalNormalizedPosition to 0 then reaches the real bottom.
        yield return new WaitForEndOfFrame();
        if (rectToScroll.gameObject.activeInHierarchy)
        {
            rectToScroll.verticalNormalizedPosition = 0;
        }
        // The slot is cleared so that the next scroll request can start.
        _scrollerCoroutine = null;
    }

    IEnumerator RestoreScrollRectPos(ScrollRect rectToRestore)
    {
        // The position is read before the wait, because the current frame's rebuild may move the
        // view. It is applied again once the new rows are in place.
        Vector2 pos = rectToRestore.normalizedPosition;
        yield return new WaitForEndOfFrame();
        if (rectToRestore.gameObject.activeInHierarchy)
        {
            rectToRestore.normalizedPosition = pos;
        }
        _scrollerCoroutine = null;
    }

    public void AddNewOtherTaskClick()
    {
        // Adds the first to-do Id, in ModData order, that is not already in OtherTasks. When every
        // Id is present nothing is added, but the panel is still refreshed.
        List<TodoElement> todos = EditorSTF.ModData.TodoSystemData.ToDoElements;
        for (int i = 0; i < todos.Count; i++)
        {
            if (!_nodeRequirement.OtherTasks.Contains(todos[i].Id))
            {
                _nodeRequirement.OtherTasks.Add(todos[i].Id);
                break;
            }
        }
        RefreshOtherTasks();
    }

    public void RefreshOtherTasks()
    {
        // Rebuilds the whole panel for the current type, not only the task rows. The task scroll
        // view is then restored, and AddNewLayerClick uses the same path.
        InitEditBasedOnType();
        TryToRestoreOtherTaskScrollBarsPosition();
    }

    private void InitOtherTasksActivePanel()
    {
        for (int i = 0; i < _uiOtherTasksActive.Count; i++)
        {
            Destroy(_uiOtherTasksActive[i].gameObject);
        }
        _uiOtherTasksActive.Clear();

        for (int i = 0; i < _nodeRequirement.OtherTasks.Count; i++)
        {
            UiOtherTaskSelect otherTaskSelect = Instantiate(UiOtherTaskSelectPrefab, OtherTasksActiveHolder);
            // The same row setup as the Completed panel, except that rows go under
            // OtherTasksActiveHolder.
            otherTaskSelect.Init(this, _uiNode.NodeData, _nodeRequirement, _nodeRequirement.OtherTasks[i], i);
            _uiOtherTasksActive.Add(otherTaskSelect);
        }

        int count = EditorSTF.ModData.TodoSystemData.ToDoElements.Count;
        AddNewOtherTaskActiveButton.transform.parent.SetAsLastSibling();
        AddNewOtherTaskActiveButton.gameObject.SetActive(count - 1 > _nodeRequirement.OtherTasks.Count);
    }

    public void InitTextEventsPanel()
    {
        for (int i = 0; i < _uiNodeSelects.Count; i++)
        {
            Destroy(_uiNodeSelects[i].gameObject);
        }
        _uiNodeSelects.Clear();

        for (int i = 0; i < _nodeRequirement.NodeTriggersData.Count; i++)
        {
            NodeObjectTriggerData nodeData = _nodeRequirement.NodeTriggersData[i];
            UiNodeSelect uiNode = Instantiate(UiNodeSelectPrefab, NodeSelectsHolder);
            // Each row gets a callback that rebuilds this whole panel and a callback that removes
            // its trigger data from the requirement.
            uiNode.Init(nodeData, () => { InitTextEventsPanel(); }, RemoveNodeData);
            _uiNodeSelects.Add(uiNode);
        }
        AddNewNodeButton.transform.parent.SetAsLastSibling();

        TryToRestoreScrollRectPosition(TextEventScrollRect);
    }

    /// <summary>
    /// Removes the data only when it is still in the list. The rows are not rebuilt here; only the
    /// scroll position is restored.
    /// </summary>
    void RemoveNodeData(NodeObjectTriggerData nodeData)
    {
        if (_nodeRequirement.NodeTriggersData.Contains(nodeData))
        {
            _nodeRequirement.NodeTriggersData.Remove(nodeData);
        }

        TryToRestoreScrollRectPosition(TextEventScrollRect);
    }

    public void AddNewNodeData()
    {
        // Appends an empty trigger and rebuilds, so the new row appears just above the add button.
        NodeObjectTriggerData nodeData = new NodeObjectTriggerData();
        _nodeRequirement.NodeTriggersData.Add(nodeData);
        InitTextEventsPanel();
    }

    private void InitDayOfGameplayPanel()
    {
        // _nodeRequirement.Value holds the day number for DayOfGameplay. For BattleFinished the
        // same member holds an attack Id.
        DayOfGameplayInputField.text = _nodeRequirement.Value.ToString();
        SetInitialStateRelationshipOfOrderToggles(DayOfGameplayRelationshipToggles);
    }

    public void SetDayRelationshipOfOrder(int value)
    {
        Toggle toggle = DayOfGameplayRelationshipToggles[value];
        // Same rule as the other relationship handlers: only a toggle that is now on writes its
        // index.
        if (toggle.isOn)
        {
            _nodeRequirement.RelationshipOfOrder = (RelationshipOfOrder)value;
        }
    }

    /// <summary>
    /// Text that fails to parse keeps the stored day. Parsed values are clamped into the range 1 to
    /// 100, so "0" becomes 1 and "365" becomes 100, and the field always shows the stored value.
    /// </summary>
    public void UpdateDayOfGameplayField(string input)
    {
        int inputValue;
        if (input.TryIntParse(out inputValue, int.MinValue, int.MaxValue))
        {
            if (inputValue < _MIN_DAY_OF_GAMEPLAY)
            {
                inputValue = _MIN_DAY_OF_GAMEPLAY;
            }
            if (inputValue > _MAX_DAY_OF_GAMEPLAY)
            {
                inputValue = _MAX_DAY_OF_GAMEPLAY;
            }
            _nodeRequirement.Value = inputValue;
        }
        DayOfGameplayInputField.text = _nodeRequirement.Value.ToString();
    }

    public void SetBastionBattleDropdown()
    {
        BastionInitData bastionData = EditorSTF.ModData.BastionData;
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        for (int i = 0; i < bastionData.Attacks.Count; i++)
        {
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData();
            BastionAttack attack = bastionData.Attacks[i];
            // For example, attack 2 with SetExactDay and Day 5 reads "Attack #2 (day 5)". Without
            // an exact day it reads "Attack #2 " with a trailing space.
            option.text = $"Attack #{attack.Id} {(attack.SetExactDay ? $"(day {attack.Day})" : string.Empty)}";

            options.Add(option);
        }

        BastionBattleDropdown.ClearOptions();
        BastionBattleDropdown.AddOptions(options);

        // The attack whose Id equals Value is selected. When none matches, option 0 is shown and
        // Value is left unchanged until the dropdown changes.
        BastionAttack bastionAttack = bastionData.Attacks.Find(x => x.Id == _nodeRequirement.Value);

        if (bastionAttack != null)
        {
            BastionBattleDropdown.value = bastionData.Attacks.IndexOf(bastionAttack);
        }
        else
        {
            BastionBattleDropdown.value = 0;
        }

        BastionBattleDropdown.onValueChanged.RemoveAllListeners();
        BastionBattleDropdown.onValueChanged.AddListener(delegate (int x) {
            SetBastionBattleId(x);
        });

        if (_uiCheckYesterdayValueEdit == null)
        {
            // Binds to the requirement's "Condition" member by name. The field is generated once
            // and then only updated.
            _uiCheckYesterdayValueEdit = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_nodeRequirement, "Condition", BattleFinishedYesterdayConditionHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_nodeRequirement, "Condition", _uiCheckYesterdayValueEdit);
        }
        _uiCheckYesterdayValueEdit.FieldText.text = _checkYesterdayFieldName;
    }

    /// <summary>
    /// Stores the chosen attack's Id in Value, read from the same Attacks list the options came
    /// from.
    /// </summary>
    private void SetBastionBattleId(int value)
    {
        _nodeRequirement.Value = EditorSTF.ModData.BastionData.Attacks[value].Id;
    }

    private void InitBastionStatusPanel()
    {
        // The bastion status editor is created once and then given the current
        // BastionRequirementData on each init.
        if (_uiBastionStatusEdit == null)
        {
            _uiBastionStatusEdit = Instantiate(UiBastionStatusEditPrefab, BastionStatusHolder);
        }
        _uiBastionStatusEdit.Init(_nodeRequirement.BastionRequirementData);
    }

    private void InitLayerPanel()
    {
        for (int i = 0; i < _uiLayers.Count; i++)
        {
            Destroy(_uiLayers[i].gameObject);
        }
        _uiLayers.Clear();

        for (int i = 0; i < _nodeRequirement.OtherTasks.Count; i++)
        {
            UiOtherTaskSelect layersSelect = Instantiate(UiOtherTaskSelectPrefab, LayerDropdownsHolder);
            // The last argument, true, sets these rows apart from the task rows that share the
            // prefab and the OtherTasks list.
            layersSelect.Init(this, _uiNode.NodeData, _nodeRequirement, _nodeRequirement.OtherTasks[i], i, true);
            _uiLayers.Add(layersSelect);
        }

        AddNewLayerButton.transform.parent.SetAsLastSibling();
        // New layers can be added only while fewer than five are chosen.
        AddNewLayerButton.gameObject.SetActive(5 > _nodeRequirement.OtherTasks.Count);
    }

    /// <summary>
    /// Adds the lowest layer index from 0 to 4 that is not yet chosen. For example, with [0, 2] it
    /// adds 1, and with all five present nothing is added. The panel is then rebuilt through
    /// RefreshOtherTasks.
    /// </summary>
    public void AddNewLayerClick()
    {
        int layersCount = 5;
        List<int> layers = new List<int>();
        for (int i = 0; i < layersCount; i++)
        {
            layers.Add(i);
        }

        for (int i = 0; i < layers.Count; i++)
        {
            if (!_nodeRequirement.OtherTasks.Contains(i))
            {
                _nodeRequirement.OtherTasks.Add(i);
                break;
            }
        }
        RefreshOtherTasks();
    }

    /// <summary>
    /// Clears every toggle and turns on the one at the RelationshipOfOrder index. The array must
    /// have an entry for every value that can be stored there.
    /// </summary>
    private void SetInitialStateRelationshipOfOrderToggles(Toggle[] toggles)
    {
        foreach (Toggle toggle in toggles)
        {
            toggle.isOn = false;
        }
        toggles[(int)_nodeRequirement.RelationshipOfOrder].isOn = true;
    }

    /// <summary>
    /// Runs Init again with the stored references, which rebuilds the panel, sets up the screen
    /// block again and reactivates the window.
    /// </summary>
    public void RefreshAll()
    {
        Init(_controller, _uiNode, _nodeRequirement);
    }

    public void SelectInputField()
    {
        // Sets the static IsInputFieldActive flag. DeselectInputField clears it, so the two calls
        // must come in pairs or the flag stays set.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

    public override void CloseWindow()
    {
        // The window closes first, and then the controller refreshes its requirements so they
        // reflect the edits made here.
        base.CloseWindow();
        _controller.RefreshRequirements();
    }
}
