using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiTodoRequirementEditWindow : UiEditorPopUpWindow
{
    /// <summary>
    /// Panel roots toggled by SetPanelsActiveState. Each one matches a single requirement type,
    /// except TrebuchetPanel, which is shared by the two trebuchet types, and BastionStatusPanel,
    /// which is shared by the six types in _bastionStatusReqTypes.
    /// </summary>
    [Header("Panel holders")]
    public GameObject TextEventsPanel;
    public GameObject ItemOwnedPanel;
    public GameObject ItemEquippedPanel;
    public GameObject PileCollectedPanel;
    public GameObject OtherTasksCompletedPanel;
    public GameObject OtherTasksActivePanel;
    public GameObject BuildingBuiltPanel;
    public GameObject BuildingUnderConstructionPanel;
    public GameObject BuildingDamagePanel;
    public GameObject CharacterStatusPanel;
    public GameObject AnimalStatusPanel;
    public GameObject DayOfGameplayPanel;
    public GameObject BedOwnedPanel;
    public GameObject BastionBattlePanel;
    public GameObject TrebuchetPanel;
    public GameObject BattleFinishedPanel;
    public GameObject CharacterInTheCurrentPlayerRoosterPanel;
    public GameObject BastionStatusPanel;
    public GameObject LayersPanel;

    /// <summary>
    /// Element that owns the requirement; it may be null. When it is null, AddNewOtherTaskClick no
    /// longer excludes the element's own id, and the item description checkboxes stay hidden.
    /// </summary>
    private TodoElement _todoElement;
    /// <summary>
    /// The requirement being edited. Every panel reads from this object and writes into it
    /// directly, so a change takes effect as soon as a control fires.
    /// </summary>
    private TodoRequirement _todoRequirement;

    /// <summary>
    /// Set with plain assignment in Init, so each Init replaces the previous callback rather than
    /// adding to it. It is invoked from CloseWindow.
    /// </summary>
    private event Action _actionOnClose;


    #region Text events

    [Header("Text events")] public Transform NodeSelectsHolder;
    public ScrollRect TextEventScrollRect;
    public UiNodeSelect UiNodeSelectPrefab;
    public Button AddNewNodeButton;

    /// <summary>
    /// Rows currently shown for NodeTriggersData, kept so the next rebuild can destroy them before
    /// creating new ones.
    /// </summary>
    private List<UiNodeSelect> _uiNodeSelects = new List<UiNodeSelect>();

    #endregion

    #region Items

    [Header("Items")] public TMP_Dropdown InventoryDropdown;
    /// <summary>
    /// Indexed by RelationshipOfOrder value: toggle i stands for enum value i, both when the state
    /// is read and when it is written.
    /// </summary>
    public Toggle[] ItemsOwnedRelationshipOfOrderToggles;
    /// <summary>
    /// Created on the first Init and reused afterwards, so its double-click handler is subscribed
    /// only once however often the window is reopened.
    /// </summary>
    private EditorInventory _requirementEditorInventory;
    public UiItemsPalette UiItemsPalettePrefab;
    public UiCraftingItemDropField UiCraftingItemDropFieldPrefab;
    public UiCraftingItem UiItemPrefab;
    
    public Transform EquippedItemIdInputFieldHolder;
    public Transform FirstTimeEquippedCheckBoxHolder;
    /// <summary>
    /// Cached generated editors. Each is created the first time its panel is shown and only updated
    /// after that, so repeated Init calls do not stack duplicate fields in the holders.
    /// </summary>
    private UiValueEditorEdit _uiEquippedItemIdInfo;
    private UiValueEditorEdit _uiFirstTimeEquippedToggle;

    public Transform AddItemsToTaskDescriptionCheckboxHolder;
    /// <summary>
    /// Both checkboxes sit in AddItemsToTaskDescriptionCheckboxHolder. This one is bound to the
    /// requirement's "Condition" field and the next to its "IsCorpse" field, and each label is
    /// replaced after generation.
    /// </summary>
    private UiCheckboxEditorEdit _uiAddItemsToTaskDescriptionCheckbox;
    private UiCheckboxEditorEdit _uiReduceMaxCheckbox;
    public Transform PaletteItemsItemOwnedHolder;
    public Transform NeededItemsItemOwnedHolder;
    private UiItemsPalette _uiItemsItemOwnedPalette;
    private UiCraftingItemDropField _uiItemDropFieldItemOwned;
    /// <summary>
    /// Rows for the entries in Resources, destroyed and recreated on every item-panel rebuild.
    /// </summary>
    private List<UiCraftingItem> _uiItemOwnedItems = new List<UiCraftingItem>();
    
    #endregion

    #region Pile

    [Header("Pile")] public Transform PileIdInputFieldHolder;
    private UiValueEditorEdit _uiPileIdInfo;
    #endregion

    #region Other tasks

    [Header("Other tasks")] public Button AddNewOtherTaskCompletedButton;
    public ScrollRect OtherTaskCompletedScrollRect;
    public Button AddNewOtherTaskActiveButton;
    public ScrollRect OtherTaskActiveScrollRect;
    public UiOtherTaskSelect UiOtherTaskSelectPrefab;
    public Transform OtherTasksActiveHolder;
    public Transform OtherTasksCompletedHolder;

    #endregion

    #region Buildings

    [Header("Buildings")]
    public TMP_Dropdown BuildingSelectDropdown;

    public TMP_Dropdown BuildingDamageSelectDropdown;
    public TMP_Dropdown BuildingUnderConstructionDropdown;
    public TMP_InputField UiBuildingDamagePercentInputField;
    public Toggle[] BuildingDamageRealtionshipToggles;

    #endregion
    
    #region Character statuses

    [Header("Character statuses")]
    public UiCharacterStatusSelect UiCharacterStatusSelectPrefab;

    public Transform CharacterStatusesHolder;
    public ScrollRect CharacterStatusesScrollRect;
    private List<UiCharacterStatusSelect> _uiCharacterStatuses = new List<UiCharacterStatusSelect>();
    
    #endregion
    
    #region Animal statuses

    [Header("Animal statuses")]
    public UiAnimalStatusSelectItem UiAnimalStatusSelectItemPrefab;

    public Transform UiAnimalStatusSelectItemsHolder;
    public ScrollRect AnimalStatusScrollRect;
    private List<UiAnimalStatusSelectItem> _uiAnimalStatusItems = new List<UiAnimalStatusSelectItem>();
    
    #endregion
    
    #region Day
    [Header("Day")] 
    public Toggle[] DayOfGameplayRelationshipToggles;
    public TMP_InputField DayOfGameplayInputField;
    #endregion
    
    #region Beds
    [Header("Beds")]
    public Toggle[] BedRelationshipToggles;
    public TMP_InputField BedInputField;
    #endregion
    
    #region Bastion battle tick

    [Header("Bastion battle tick")]
    public TMP_Dropdown BastionBattleTickDropdown;

    #endregion
    
    #region Bastion battle finished

    [Header("Bastion battle finished")]
    public TMP_Dropdown BastionBattleDropdown;
    public Transform BattleFinishedYesterdayConditionHolder;
    private UiValueEditorEdit _uiCheckYesterdayValueEdit;
    /// <summary>
    /// Label that replaces the caption of the "Condition" checkbox in the battle-finished panel.
    /// </summary>
    private string _checkYesterdayFieldName = "Check if occured yesterday";

    #endregion
    
    #region Trebuchet

    [Header("Trebuchet")]
    public TextMeshProUGUI TrebuchetAttackHeader;
    public Transform TrebuchetAttackTypeCheckBoxHolder;
    private UiValueEditorEdit _uiTrebuchetAttackToggle;
    
    /// <summary>
    /// Header texts for the shared trebuchet panel: TrebuchetPileCreated shows the first and
    /// TrebuchetPilesCollected shows the second.
    /// </summary>
    private const string _stringAttackFinished = "Trebuchet attacks finished";
    private const string _stringPilesCollected = "Trebuchet piles collected";

    #endregion
    
    #region Special characters

    [Header("Special characters")]
    public UiSpecialCharacter UiSpecialCharacterPrefab;

    public ScrollRect SpecialCharacterScrollRect;
    public Transform SpecialCharactersHolder;
    private List<UiSpecialCharacter> _uiSpecialCharacters = new List<UiSpecialCharacter>();
    #endregion
    
    #region Bastion status

    [Header("Bastion status")]
    private UiBastionStatusEdit _uiBastionStatusEdit;

    public UiBastionStatusEdit UiBastionStatusEditPrefab;
    public Transform BastionStatusHolder;

    /// <summary>
    /// Every type in this list opens the shared bastion status panel. The switch in
    /// InitEditBasedOnType lists the same six types, so the two lists must change together.
    /// </summary>
    private List<TodoRequirementType> _bastionStatusReqTypes = new List<TodoRequirementType>()
    {
        TodoRequirementType.BastionStrength,
        TodoRequirementType.BastionSoldiers,
        TodoRequirementType.BastionFortifications,
        TodoRequirementType.BastionArmament,
        TodoRequirementType.BastionApprovisation,
        TodoRequirementType.BastionMorale
    };

    #endregion
    
    #region Remove after activation

    [Header("Remove after activation")]
    public Transform RemoveAfterActivationHolder;
    private UiValueEditorEdit _uiRemoveAfterActivationEditField;


    #endregion

    #region Layers

    [Header("Layers")]
    private List<UiOtherTaskSelect> _uiLayers = new List<UiOtherTaskSelect>();
    public Button AddNewLayerButton;
    public Transform LayerDropdownsHolder;

    #endregion

    /// <summary>
    /// The order matters here. The editor inventory is made active before the type panel is built,
    /// so the item palette and double-click adding work on it, and the window is shown only after
    /// every panel is filled. Calling Init again reuses the cached fields and rebuilds the lists.
    /// </summary>
    public void Init(TodoElement todoElement, TodoRequirement todoRequirement, Action actionOnClose)
    {
        _actionOnClose = actionOnClose;
        _todoElement = todoElement;
        _todoRequirement = todoRequirement;
        InitEditorInventory();
        InitEditBasedOnType();
        InitRemoveAfterActivationPanel();
        InitScreenBlock();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The two checkboxes appear only when the requirement belongs to the element's
    /// DeactivationRequirements. SetInventoryType calls this method again, so changing the
    /// inventory dropdown shows or hides the reduce-max checkbox at once.
    /// </summary>
    private void TryInitAddItemsToTaskDescriptionCheckbox()
    {
        var shouldOpen = _todoElement != null && _todoElement.DeactivationRequirements.Contains(_todoRequirement);
        if (shouldOpen)
        {
            AddItemsToTaskDescriptionCheckboxHolder.gameObject.SetActive(true);
            if (_uiAddItemsToTaskDescriptionCheckbox == null)
            {
                _uiAddItemsToTaskDescriptionCheckbox =
                    EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_todoRequirement, "Condition",
                        AddItemsToTaskDescriptionCheckboxHolder) as UiCheckboxEditorEdit;
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_todoRequirement, "Condition",
                    _uiAddItemsToTaskDescriptionCheckbox);
            }

            // The label is assigned after both the create path and the update path, so the caption
            // always reads this text.
            _uiAddItemsToTaskDescriptionCheckbox.FieldText.text = "Add item list to task description";
            if (_uiReduceMaxCheckbox == null)
            {
                _uiReduceMaxCheckbox = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_todoRequirement, "IsCorpse", AddItemsToTaskDescriptionCheckboxHolder) as UiCheckboxEditorEdit;
                // Extra width is added only when the checkbox is created; the update path reuses
                // the control that was already widened.
                _uiReduceMaxCheckbox.AddWidth(40);
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_todoRequirement, "IsCorpse", _uiReduceMaxCheckbox);
            }
            _uiReduceMaxCheckbox.FieldText.text = "Reduce max by common inventory items amount";

            // The checkbox is visible only for CommonInventoryAndBackpack. For example, switching
            // the dropdown away from that type hides it, but leaves the stored "IsCorpse" value
            // untouched.
            _uiReduceMaxCheckbox.gameObject.SetActive(_todoRequirement != null && _todoRequirement.RequirementInventoryType == RequirementInventoryType.CommonInventoryAndBackpack);
        }
        else
        {
            AddItemsToTaskDescriptionCheckboxHolder.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each Init makes this inventory the active one, and OnDisable resets the active inventory
    /// when the window is hidden.
    /// </summary>
    private void InitEditorInventory()
    {
        if (_requirementEditorInventory == null)
        {
            _requirementEditorInventory = new EditorInventory(true);
            _requirementEditorInventory.OnDoubleClickReceived += HandleDoubleClickReceived;
        }

        EditorInventory.SetActiveInventory(_requirementEditorInventory);
    }

    /// <summary>
    /// A double-clicked item goes through AddItem, so it is added exactly as a dropped item would
    /// be.
    /// </summary>
    private void HandleDoubleClickReceived(Item item)
    {
        AddItem(item);
    }

    private void OnDisable()
    {
        EditorInventory.ResetActiveInventory();
    }

    /// <summary>
    /// The base close runs first, then the callback given to Init. Init must therefore have run
    /// before the window is closed, so that the callback is set.
    /// </summary>
    public override void CloseWindow()
    {
        base.CloseWindow();
        _actionOnClose();
    }

    /// <summary>
    /// Central rebuild entry point. It reapplies panel visibility, then reinitialises only the
    /// panel for the current type. BattleFinished is built by SetBastionBattleDropdown, and any
    /// type not listed here gets no panel content.
    /// </summary>
    private void InitEditBasedOnType()
    {
        SetPanelsActiveState();
        switch (_todoRequirement.TodoRequirementType)
        {
            case TodoRequirementType.TextEvents:
                InitTextEventsPanel();
                break;
            case TodoRequirementType.ItemOwned:
                InitItemOwnedPanel();
                break;
            case TodoRequirementType.ItemEquipped:
                InitItemEquippedPanel();
                break;
            case TodoRequirementType.PileCollected:
                InitPileCollectedPanel();
                break;
            case TodoRequirementType.TasksCompleted:
                InitOtherTasksCompletedPanel();
                break;
            case TodoRequirementType.TasksActive:
                InitOtherTasksActivePanel();
                break;
            case TodoRequirementType.BuildingBuilt:
                InitBuildingBuiltPanel();
                break;
            case TodoRequirementType.BuildingUnderConstruction:
                InitBuildingUnderConstructionPanel();
                break;
            case TodoRequirementType.BuildingDamage:
                InitBuildingDamagePanel();
                break;
            case TodoRequirementType.CharacterStatus:
                InitCharacterStatusPanel();
                break;
            case TodoRequirementType.AnimalStatus:
                InitAnimalStatusPanel();
                break;
            case TodoRequirementType.DayOfGameplay:
                InitDayOfGameplayPanel();
                break;
            case TodoRequirementType.BedOwned:
                InitBedOwnedPanel();
                break;
            case TodoRequirementType.BastionBattleTick:
                InitBastionBattleTickPanel();
                break;
            case TodoRequirementType.TrebuchetPilesCollected:
                InitTrebuchetPanel(_stringPilesCollected);
                break;
            case TodoRequirementType.TrebuchetPileCreated:
                InitTrebuchetPanel(_stringAttackFinished);
                break;
            case TodoRequirementType.BattleFinished:
                SetBastionBattleDropdown();
                break;
            case TodoRequirementType.CharacterInTheCurrentPlayerRooster:
                InitSpecialCharacterPanel();
                break;
            case TodoRequirementType.Layer:
                InitLayerPanel();
                break;
            case TodoRequirementType.BastionStrength:
            case TodoRequirementType.BastionSoldiers:
            case TodoRequirementType.BastionFortifications:
            case TodoRequirementType.BastionArmament:
            case TodoRequirementType.BastionApprovisation:
            case TodoRequirementType.BastionMorale:
                InitBastionStatusPanel();
                break;
        }
    }

    /// <summary>
    /// Each panel is active only when its own type matches, so at most one type panel is visible. A
    /// type that matches none of them leaves every panel hidden.
    /// </summary>
    private void SetPanelsActiveState()
    {
        TextEventsPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.TextEvents);
        ItemOwnedPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.ItemOwned);
        ItemEquippedPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.ItemEquipped);
        PileCollectedPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.PileCollected);
        OtherTasksCompletedPanel.SetActive(_todoRequirement.TodoRequirementType ==
                                           TodoRequirementType.TasksCompleted);
        OtherTasksActivePanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.TasksActive);
        BuildingBuiltPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.BuildingBuilt);
        BuildingUnderConstructionPanel.SetActive(_todoRequirement.TodoRequirementType ==
                                                 TodoRequirementType.BuildingUnderConstruction);
        BuildingDamagePanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.BuildingDamage);
        CharacterStatusPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.CharacterStatus);
        AnimalStatusPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.AnimalStatus);
        DayOfGameplayPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.DayOfGameplay);
        BedOwnedPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.BedOwned);
        BastionBattlePanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.BastionBattleTick);
        BattleFinishedPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.BattleFinished);
        CharacterInTheCurrentPlayerRoosterPanel.SetActive(_todoRequirement.TodoRequirementType ==
                                                          TodoRequirementType.CharacterInTheCurrentPlayerRooster);
        TrebuchetPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.TrebuchetPileCreated ||
                                 _todoRequirement.TodoRequirementType == TodoRequirementType.TrebuchetPilesCollected);
        LayersPanel.SetActive(_todoRequirement.TodoRequirementType == TodoRequirementType.Layer);
        BastionStatusPanel.SetActive(_bastionStatusReqTypes.Contains(_todoRequirement.TodoRequirementType));
    }

    /// <summary>
    /// Destroys the old rows, then creates one row per trigger. Each row receives this method as
    /// its refresh callback and RemoveNodeData as its removal callback.
    /// </summary>
    private void InitTextEventsPanel()
    {
        for (int i = 0; i < _uiNodeSelects.Count; i++)
        {
            Destroy(_uiNodeSelects[i].gameObject);
        }

        _uiNodeSelects.Clear();
        for (int i = 0; i < _todoRequirement.NodeTriggersData.Count; i++)
        {
            NodeObjectTriggerData nodeData = _todoRequirement.NodeTriggersData[i];
            UiNodeSelect nodeSelect = Instantiate(UiNodeSelectPrefab, NodeSelectsHolder);
            nodeSelect.Init(nodeData, InitTextEventsPanel, RemoveNodeData);
            _uiNodeSelects.Add(nodeSelect);
        }

        // Moving the button's parent to the end keeps the add button below the newly instantiated
        // rows.
        AddNewNodeButton.transform.parent.SetAsLastSibling();
        TryToRestoreScrollRectPosition(TextEventScrollRect);
    }

    /// <summary>
    /// Only the data entry is removed here and the panel is not rebuilt; the scroll position is
    /// preserved for whatever refresh follows.
    /// </summary>
    private void RemoveNodeData(NodeObjectTriggerData nodeData)
    {
        if (_todoRequirement.NodeTriggersData.Contains(nodeData))
        {
            _todoRequirement.NodeTriggersData.Remove(nodeData);
        }

        TryToRestoreScrollRectPosition(TextEventScrollRect);
    }

    /// <summary>
    /// Appends an empty trigger, then rebuilds the panel so the new entry gets its own row.
    /// </summary>
    public void AddNewNodeData()
    {
        NodeObjectTriggerData newData = new NodeObjectTriggerData();
        _todoRequirement.NodeTriggersData.Add(newData);
        InitTextEventsPanel();
    }

    #region Items

    /// <summary>
    /// Options come from Enum.GetValues in ascending value order, so option n is written back as
    /// enum value n. That mapping holds only while the enum's values run 0, 1, 2 and so on without
    /// gaps.
    /// </summary>
    private void SetInventoryTypeDropdown()
    {
        RequirementInventoryType[] items = (RequirementInventoryType[])Enum.GetValues(typeof(RequirementInventoryType));
        List<TMP_Dropdown.OptionData> optionsList = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < items.Length; i++)
        {
            TMP_Dropdown.OptionData dropdownOption = new TMP_Dropdown.OptionData();
            dropdownOption.text = items[i].ToString().ToProperCase();
            optionsList.Add(dropdownOption);
        }

        InventoryDropdown.ClearOptions();
        InventoryDropdown.AddOptions(optionsList);
        
        InventoryDropdown.value = (int)_todoRequirement.RequirementInventoryType;
    
        // Listeners are cleared before one is added, so a repeated Init leaves exactly one handler
        // on the dropdown.
        InventoryDropdown.onValueChanged.RemoveAllListeners();
        InventoryDropdown.onValueChanged.AddListener(delegate(int x)
        {
            SetInventoryType(x);
        });
    }

    private void SetInventoryType(int value)
    {
        _todoRequirement.RequirementInventoryType = (RequirementInventoryType)value;
        TryInitAddItemsToTaskDescriptionCheckbox();
    }
    
    /// <summary>
    /// Each toggle calls this with its own index. A toggle that turns off leaves the stored value
    /// alone, so only the toggle that turns on writes its value.
    /// </summary>
    public void RelationShipButtonClick(int value)
    {
        var toggle = ItemsOwnedRelationshipOfOrderToggles[value];
        if (toggle.isOn)
        {
            _todoRequirement.RelationshipOfOrder = (RelationshipOfOrder)value;
        }
    }

    /// <summary>
    /// The new entry asks for the item's MaxStack; an item that stacks to 20, for example, is
    /// required 20 times. Entries are not merged, so adding the same item twice produces two
    /// entries.
    /// </summary>
    public void AddItem(Item draggedItem)
    {
        ItemInfo itemInfo = new ItemInfo();
        itemInfo.Amount = draggedItem.MaxStack;
        itemInfo.Id = draggedItem.Id;
        _todoRequirement.Resources.Add(itemInfo);
        RefreshItemPanel();
    }

    /// <summary>
    /// Removes this exact ItemInfo entry, then rebuilds the panel.
    /// </summary>
    public void RemoveItem(ItemInfo itemData)
    {
        _todoRequirement.Resources.Remove(itemData);
        RefreshItemPanel();
    }

    /// <summary>
    /// The palette and the drop field are created only once, while the item rows are rebuilt from
    /// Resources on every call. The relationship toggles and the inventory dropdown are re-synced
    /// from the requirement each time.
    /// </summary>
    private void InitItemOwnedPanel()
    {
        if (_uiItemsItemOwnedPalette == null)
        {
            _uiItemsItemOwnedPalette = Instantiate(UiItemsPalettePrefab, PaletteItemsItemOwnedHolder);
            _uiItemsItemOwnedPalette.InitPalette(false,false,true,7,478f,62f,4f);
        }

        if (_uiItemDropFieldItemOwned == null)
        {
            _uiItemDropFieldItemOwned = Instantiate(UiCraftingItemDropFieldPrefab, NeededItemsItemOwnedHolder);
            _uiItemDropFieldItemOwned.Init(this);
        }

        for (int i = 0; i < _uiItemOwnedItems.Count; i++)
        {
            Destroy(_uiItemOwnedItems[i].gameObject);
        }

        _uiItemOwnedItems.Clear();

        for (int i = 0; i < _todoRequirement.Resources.Count; i++)
        {
            ItemInfo item = _todoRequirement.Resources[i];
            UiCraftingItem itemUiData = Instantiate(UiItemPrefab, NeededItemsItemOwnedHolder);
            itemUiData.Init(item, this);
            _uiItemOwnedItems.Add(itemUiData);
        }

        SetInitialStateRelationshipOfOrderToggles(ItemsOwnedRelationshipOfOrderToggles);
        SetInventoryTypeDropdown();

        // The drop field shares its holder with the rows, so it is moved to the end to stay below
        // them.
        _uiItemDropFieldItemOwned.transform.SetAsLastSibling();
        TryInitAddItemsToTaskDescriptionCheckbox();
    }

    /// <summary>
    /// The item id field uses CanEquippedIdBeSettedUp as its input check. Both editors are created
    /// once and then refreshed for the current requirement.
    /// </summary>
    private void InitItemEquippedPanel()
    {
        if (_uiEquippedItemIdInfo == null)
        {
            _uiEquippedItemIdInfo = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_todoRequirement, nameof(TodoRequirement.ItemId), EquippedItemIdInputFieldHolder, null, CanEquippedIdBeSettedUp);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_todoRequirement, nameof(TodoRequirement.ItemId), _uiEquippedItemIdInfo);
        }

        if (_uiFirstTimeEquippedToggle == null)
        {
            _uiFirstTimeEquippedToggle = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_todoRequirement, nameof(TodoRequirement.FirstTimeEquipped), FirstTimeEquippedCheckBoxHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_todoRequirement, nameof(TodoRequirement.FirstTimeEquipped), _uiFirstTimeEquippedToggle);
        }
    }

    /// <summary>
    /// Runs for every requirement type, so the remove-after-activation field is shown whichever
    /// panel is open.
    /// </summary>
    private void InitRemoveAfterActivationPanel()
    {
        if (_uiRemoveAfterActivationEditField == null)
        {
            _uiRemoveAfterActivationEditField = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_todoRequirement, nameof(TodoRequirement.RemoveAfterActivation), RemoveAfterActivationHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_todoRequirement, nameof(TodoRequirement.RemoveAfterActivation), _uiRemoveAfterActivationEditField);
        }
    }

    /// <summary>
    /// Returns true only when the input parses as a positive integer and some entry in
    /// ItemPropertiesData has that Id. For example, "12" passes only if item 12 exists, and "abc"
    /// always fails.
    /// </summary>
    private bool CanEquippedIdBeSettedUp(string input)
    {
        int intInput;
        if (input.TryPositiveIntParse(out intInput))
        {
            List<ItemPropertiesBaseData> itemsProperties = EditorSTF.ModData.ItemPropertiesData;
            return itemsProperties.Exists(x => x.Id == intInput);
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Item edits reuse the general rebuild, which also re-runs SetPanelsActiveState.
    /// </summary>
    private void RefreshItemPanel()
    {
        InitEditBasedOnType();
    }

    #region PileCollected

    /// <summary>
    /// The pile id field is created once with CanUpdateId as its input check, and updated on later
    /// calls.
    /// </summary>
    private void InitPileCollectedPanel()
    {
        if (_uiPileIdInfo == null)
        {
            _uiPileIdInfo = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_todoRequirement, "PileId",
                PileIdInputFieldHolder, null, CanUpdateId);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_todoRequirement, "PileId",
                _uiPileIdInfo);
        }
    }

    /// <summary>
    /// Accepts a positive integer only when PileWithIdExists confirms a pile with that id; anything
    /// that does not parse is rejected.
    /// </summary>
    private bool CanUpdateId(string input)
    {
        int intInput ;
        if (input.TryPositiveIntParse(out intInput))
        {
            return EditorSTF.ModData.PileWithIdExists(intInput);
        }

        return false;
    }

    #endregion

    #region Other tasks

    /// <summary>
    /// Row lists for the completed and active task panels. Both are built from the same OtherTasks
    /// list.
    /// </summary>
    private List<UiOtherTaskSelect> _uiOtherTasksActive = new List<UiOtherTaskSelect>();
    private List<UiOtherTaskSelect> _uiOtherTasksCompleted = new List<UiOtherTaskSelect>();

    /// <summary>
    /// Rebuilds one row per id in OtherTasks. Each row is given this window, the element, the
    /// requirement, the id and its index.
    /// </summary>
    private void InitOtherTasksCompletedPanel()
    {
        for (int i = 0; i < _uiOtherTasksCompleted.Count; i++)
        {
            Destroy(_uiOtherTasksCompleted[i].gameObject);
        }

        _uiOtherTasksCompleted.Clear();

        for (int i = 0; i < _todoRequirement.OtherTasks.Count; i++)
        {
            UiOtherTaskSelect taskSelect = Instantiate(UiOtherTaskSelectPrefab, OtherTasksCompletedHolder);
            taskSelect.Init(this, _todoElement, _todoRequirement, _todoRequirement.OtherTasks[i], i);
            _uiOtherTasksCompleted.Add(taskSelect);
        }

        int todoCount = EditorSTF.ModData.TodoSystemData.ToDoElements.Count;
        AddNewOtherTaskCompletedButton.transform.parent.SetAsLastSibling();
        // The owning element cannot pick itself, so at most count minus one other tasks exist.
        // With 5 elements and 3 chosen, 4 > 3 shows the button; with 4 chosen, the button is
        // hidden.
        AddNewOtherTaskCompletedButton.gameObject.SetActive(todoCount - 1 > _todoRequirement.OtherTasks.Count);
    }

    public void TryToScrollCharacterStatusesScrollBar()
    {
        TryToScrollDownScrollBar(CharacterStatusesScrollRect);
    }
    
    public void TryToRestoreCharacterStatusesScrollBar()
    {
        TryToRestoreScrollRectPosition(CharacterStatusesScrollRect);
    }

    public void TryToRestoreAnimalStatusesScrollBar()
    {
        TryToRestoreScrollRectPosition(AnimalStatusScrollRect);
    }
    public void TryToRestoreSpecialCharacterScrollBar()
    {
        TryToRestoreScrollRectPosition(SpecialCharacterScrollRect);
    }

    /// <summary>
    /// Only one scroll coroutine runs at a time. A request made while one is still pending, or
    /// while the scroll view is inactive, is dropped.
    /// </summary>
    public void TryToScrollDownScrollBar(ScrollRect scrollRect)
    {
        if (_scrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy)
        {
            _scrollerCoroutine = StartCoroutine(ForceScrollDown(scrollRect));
        }
    }

    /// <summary>
    /// Holds the running scroll coroutine. Each coroutine clears it when it finishes, which frees
    /// the slot for the next request.
    /// </summary>
    Coroutine _scrollerCoroutine;

    /// <summary>
    /// Restores whichever task scroll view is visible, checking the completed panel before the
    /// active one.
    /// </summary>
    private void TryToRestoreOtherTaskScrollBarsPosition()
    {
        if (_scrollerCoroutine == null)
        {
            if (OtherTaskCompletedScrollRect.gameObject.activeInHierarchy)
            {
                _scrollerCoroutine = StartCoroutine(ForceScrollToPos(OtherTaskCompletedScrollRect));
            }
            else if (OtherTaskActiveScrollRect.gameObject.activeInHierarchy)
            {
                _scrollerCoroutine = StartCoroutine(ForceScrollToPos(OtherTaskActiveScrollRect));
            }
        }
    }

    public void TryToRestoreScrollRectPosition(ScrollRect scrollRect)
    {
        if (_scrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy)
        {
            _scrollerCoroutine = StartCoroutine(ForceScrollToPos(scrollRect));
        }
    }

    /// <summary>
    /// Waits until the end of the frame, after rows added this frame are laid out. A vertical
    /// normalized position of 0 is the bottom of the view.
    /// </summary>
    private IEnumerator ForceScrollDown(ScrollRect rectToScroll)
    {
        yield return new WaitForEndOfFrame();
        if (rectToScroll.gameObject.activeInHierarchy)
        {
            rectToScroll.verticalNormalizedPosition = 0;
        }

        _scrollerCoroutine = null;
    }

    /// <summary>
    /// The position is captured before the yield, that is before the rebuilt rows change the
    /// layout, and written back at the end of the frame. A view scrolled to 0.4, for example, is
    /// back at 0.4 after a rebuild.
    /// </summary>
    private IEnumerator ForceScrollToPos(ScrollRect rectToRestore)
    {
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
        var todoElements = EditorSTF.ModData.TodoSystemData.ToDoElements;
        for (int i = 0; i < todoElements.Count; i++)
        {
            if (_todoElement != null)
            {
                if (!_todoRequirement.OtherTasks.Contains(todoElements[i].Id) &&
                    _todoElement.Id != todoElements[i].Id)
                {
                    _todoRequirement.OtherTasks.Add(todoElements[i].Id);
                    break;
                }
            }
            else
            {
                if (!_todoRequirement.OtherTasks.Contains(todoElements[i].Id))
                {
                    _todoRequirement.OtherTasks.Add(todoElements[i].Id);
                    break;
                }
            }
        }

        RefreshOtherTasks();
    }

    /// <summary>
    /// Rebuilds the current panel, then restores the task scroll position so the list does not
    /// jump.
    /// </summary>
    public void RefreshOtherTasks()
    {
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

        for (int i = 0; i < _todoRequirement.OtherTasks.Count; i++)
        {
            UiOtherTaskSelect taskSelect = Instantiate(UiOtherTaskSelectPrefab, OtherTasksActiveHolder);
            taskSelect.Init(this, _todoElement, _todoRequirement, _todoRequirement.OtherTasks[i], i);
            _uiOtherTasksActive.Add(taskSelect);
        }

        int todoCount = EditorSTF.ModData.TodoSystemData.ToDoElements.Count;
        AddNewOtherTaskActiveButton.transform.parent.SetAsLastSibling();
        AddNewOtherTaskActiveButton.gameObject.SetActive(todoCount - 1 > _todoRequirement.OtherTasks.Count);
    }

    #endregion

    #region Buildings

    /// <summary>
    /// Stores the input only when the positive-float parser accepts it and it is at most 100. In
    /// every case the field is reset to the stored value, so typing "150" brings back the previous
    /// percentage.
    /// </summary>
    public void UpdateBuildingDamagePercent(string input)
    {
        float inputValue;
        if (input.TryPositiveFloatParse(out inputValue))
        {
            if (inputValue <= 100)
            {
                _todoRequirement.BuildingDamagePercent = inputValue;
            }
        }
        
        UiBuildingDamagePercentInputField.text = _todoRequirement.BuildingDamagePercent.ToString();
    }
    
    private void InitBuildingBuiltPanel()
    {
        SetBuildingDropdownForBuilding(BuildingSelectDropdown);
    }

    private void InitBuildingUnderConstructionPanel()
    {
        SetBuildingDropdownForBuilding(BuildingUnderConstructionDropdown);
    }

    /// <summary>
    /// The index is a position in BuildingsData, which matches the option order built in
    /// SetBuildingDropdownForBuilding.
    /// </summary>
    private void SetBuilding(int index)
    {
        var buildings = EditorSTF.ModData.BuildingsData;
        BuildingBaseData buildingBaseData = buildings[index];
        _todoRequirement.BuildingId = buildingBaseData.Id;
    }

    private void InitBuildingDamagePanel()
    {
        SetBuildingDropdownForBuilding(BuildingDamageSelectDropdown);
        UiBuildingDamagePercentInputField.text = _todoRequirement.BuildingDamagePercent.ToString();
        SetInitialStateRelationshipOfOrderToggles(BuildingDamageRealtionshipToggles);
    }
    
    /// <summary>
    /// Works like the other relationship toggles. In addition, the percent field is locked while
    /// the relationship is Any.
    /// </summary>
    public void RelationShipBuildingDamageToggleClick(int value)
    {
        var toggle = BuildingDamageRealtionshipToggles[value];
        if (toggle.isOn)
        {
            _todoRequirement.RelationshipOfOrder = (RelationshipOfOrder)value;
            UiBuildingDamagePercentInputField.interactable = _todoRequirement.RelationshipOfOrder != RelationshipOfOrder.Any;
        }
    }

    /// <summary>
    /// If the stored BuildingId matches no building, the first building is chosen and its id
    /// written back. With no buildings at all, the id becomes 0 and the dropdown keeps its old
    /// options and gets no listener.
    /// </summary>
    private void SetBuildingDropdownForBuilding(TMP_Dropdown dropdown)
    {
        var buildings = EditorSTF.ModData.BuildingsData;
        BuildingBaseData buildingBaseData = buildings.Find((x) => x.Id == _todoRequirement.BuildingId);
        if (buildingBaseData == null)
        {
            _todoRequirement.BuildingId = buildings.Count > 0 ? buildings[0].Id : 0;
            buildingBaseData = buildings.Count > 0 ? buildings[0] : null;
        }
        if (buildingBaseData != null)
        {
            List<TMP_Dropdown.OptionData> optionsList = new List<TMP_Dropdown.OptionData>();
            for (int i = 0; i < buildings.Count; i++)
            {
                TMP_Dropdown.OptionData dropdownOption = new TMP_Dropdown.OptionData();
                // Options read "[id] name", for example "[3] Tower", in BuildingsData order.
                dropdownOption.text = $"[{buildings[i].Id}] {buildings[i].GetTranslatedNameWithTier()}";
                optionsList.Add(dropdownOption);
            }

            dropdown.ClearOptions();
            dropdown.AddOptions(optionsList);

            if (_todoRequirement.TodoRequirementType == TodoRequirementType.BuildingDamage)
            {
                dropdown.value = buildings.IndexOf(buildingBaseData);
            }
            else
            {
                dropdown.value = buildings.IndexOf(buildingBaseData);
            }

            dropdown.onValueChanged.RemoveAllListeners();
            dropdown.onValueChanged.AddListener(delegate(int x) { SetBuilding(x); });
        }
    }

    #endregion

    #region Character status panel

    /// <summary>
    /// Calls DestroyUi on each row before destroying its object. An empty list first gets one
    /// default entry, so at least one row is always shown.
    /// </summary>
    private void InitCharacterStatusPanel()
    {
        for (int i = 0; i < _uiCharacterStatuses.Count; i++)
        {
            _uiCharacterStatuses[i].DestroyUi();
            Destroy(_uiCharacterStatuses[i].gameObject);
        }

        _uiCharacterStatuses.Clear();
        
        if (_todoRequirement.CharacterStatuses.Count == 0)
        {
            AddNewCharacter();
        }
        
        for (int i = 0; i < _todoRequirement.CharacterStatuses.Count; i++)
        {
            UiCharacterStatusSelect characterStatus = Instantiate(UiCharacterStatusSelectPrefab, CharacterStatusesHolder);
            characterStatus.Init(this, _todoRequirement, _todoRequirement.CharacterStatuses[i]);
            // The first row has no remove button, so the last entry cannot be removed, and only
            // the last row shows the add button.
            characterStatus.RemoveCharacterButton.gameObject.SetActive(i > 0);
            characterStatus.AddNewCharacterButton.gameObject.SetActive(i == _todoRequirement.CharacterStatuses.Count - 1);
            _uiCharacterStatuses.Add(characterStatus);
        }
    }

    /// <summary>
    /// Adds a status holding one empty Statistic. It does not rebuild the panel; the caller has to
    /// trigger RefreshCharacterStatuses.
    /// </summary>
    public void AddNewCharacter()
    {
        CharacterStatusData newData = new CharacterStatusData();
        newData.Statistics.Add(new Statistic());
        _todoRequirement.CharacterStatuses.Add(newData);
    }

    public void RefreshCharacterStatuses()
    {
        InitEditBasedOnType();
    }

    #endregion

    #region Animal status panel

    /// <summary>
    /// Like the character panel, it adds one default entry when the list is empty before rebuilding
    /// the rows.
    /// </summary>
    private void InitAnimalStatusPanel()
    {
        if (_todoRequirement.AnimalStatuses.Count == 0)
        {
            AnimalStatusData newData = new AnimalStatusData();
            _todoRequirement.AnimalStatuses.Add(newData);
        }
        
        for (int i = 0; i < _uiAnimalStatusItems.Count; i++)
        {
            Destroy(_uiAnimalStatusItems[i].gameObject);
        }

        _uiAnimalStatusItems.Clear();

        for (int i = 0; i < _todoRequirement.AnimalStatuses.Count; i++)
        {
            UiAnimalStatusSelectItem animalStatusItem = Instantiate(UiAnimalStatusSelectItemPrefab, UiAnimalStatusSelectItemsHolder);
            animalStatusItem.Init(this, _todoRequirement, _todoRequirement.AnimalStatuses[i], i);
            _uiAnimalStatusItems.Add(animalStatusItem);
        }
    }

    #endregion

    #region Day
    
    /// <summary>
    /// Clears every toggle, then turns on the one whose index equals the stored relationship value.
    /// That value must be lower than the array length.
    /// </summary>
    private void SetInitialStateRelationshipOfOrderToggles(Toggle[] toggles)
    {
        foreach (var toggle in toggles)
        {
            toggle.isOn = false;
        }

        toggles[(int)_todoRequirement.RelationshipOfOrder].isOn = true;
    }
    
    public void SetDayRelationshipOfOrder(int value)
    {
        var toggle = DayOfGameplayRelationshipToggles[value];
        if (toggle.isOn)
        {
            _todoRequirement.RelationshipOfOrder = (RelationshipOfOrder)value;
        }
    }

    private void InitDayOfGameplayPanel()
    {
        DayOfGameplayInputField.text = _todoRequirement.Day.ToString();
        SetInitialStateRelationshipOfOrderToggles(DayOfGameplayRelationshipToggles);
    }

    /// <summary>
    /// The day must parse as a positive integer and be at least 1; a rejected input reverts the
    /// field to the stored day.
    /// </summary>
    public void UpdateDayOfGameplayField(string input)
    {
        int inputValue;
        if (input.TryPositiveIntParse(out inputValue))
        {
            if (inputValue >= 1)
            {
                _todoRequirement.Day = inputValue;
            }
        }

        DayOfGameplayInputField.text = _todoRequirement.Day.ToString();
    }
    #endregion

    #region Animal status panel

    /// <summary>
    /// Rebuilds only the animal panel directly, not through InitEditBasedOnType, and then restores
    /// its scroll position.
    /// </summary>
    public void RefreshAnimalStatuses()
    {
        InitAnimalStatusPanel();
        TryToRestoreAnimalStatusesScrollBar();
    }

    #endregion

    #region Bastion battle

    /// <summary>
    /// The option list skips the enum's first value, so option i shows categories[i + 1]. The
    /// stored value is shifted down by one to pick the option: a stored value of 3, for example,
    /// selects option 2. SetBastionCategory adds the one back. This mapping is consistent only
    /// while the values run consecutively from 0.
    /// </summary>
    public void SetBastionDropdown()
    {
        BastionConsequenceCategory[] categories = (BastionConsequenceCategory[])Enum.GetValues(typeof(BastionConsequenceCategory));
        List<TMP_Dropdown.OptionData> optionsList = new List<TMP_Dropdown.OptionData>();
        for (int i = 1; i < categories.Length; i++)
        {
            TMP_Dropdown.OptionData dropdownOption = new TMP_Dropdown.OptionData();
            dropdownOption.text = categories[i].ToString().ToProperCase();
            optionsList.Add(dropdownOption);
        }

        BastionBattleTickDropdown.ClearOptions();
        BastionBattleTickDropdown.AddOptions(optionsList);
        
        BastionBattleTickDropdown.value = (int)_todoRequirement.BastionConsequenceCategory - 1;
    
        BastionBattleTickDropdown.onValueChanged.RemoveAllListeners();
        BastionBattleTickDropdown.onValueChanged.AddListener(delegate(int x)
        {
            SetBastionCategory(x);
        });
    }
    
    private void InitBastionBattleTickPanel()
    {
        SetBastionDropdown();
    }

    private void SetBastionCategory(int value)
    {
        _todoRequirement.BastionConsequenceCategory = (BastionConsequenceCategory)(value + 1);
    }
    
    /// <summary>
    /// Builds one option per attack, in Attacks order, then adds the "Condition" checkbox under the
    /// dropdown.
    /// </summary>
    public void SetBastionBattleDropdown()
    {
        BastionInitData bastionInitData = EditorSTF.ModData.BastionData;
        List<TMP_Dropdown.OptionData> optionsList = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < bastionInitData.Attacks.Count; i++)
        {
            TMP_Dropdown.OptionData dropdownOption = new TMP_Dropdown.OptionData();
            BastionAttack attack = bastionInitData.Attacks[i];
            // Gives "Attack #4 (day 7)" when SetExactDay is set, and otherwise "Attack #4 " with a
            // trailing space.
            dropdownOption.text = $"Attack #{attack.Id} {(attack.SetExactDay ? $"(day {attack.Day})" : string.Empty)}";
            optionsList.Add(dropdownOption);
        }

        BastionBattleDropdown.ClearOptions();
        BastionBattleDropdown.AddOptions(optionsList);

        // When the stored BattleId matches no attack, the dropdown shows the first attack, but
        // BattleId is left unchanged until the user picks one.
        BastionAttack bastionAttack = bastionInitData.Attacks.Find(x => x.Id == _todoRequirement.BattleId);
        if (bastionAttack != null)
        {
            BastionBattleDropdown.value = bastionInitData.Attacks.IndexOf(bastionAttack);
        }
        else
        {
            BastionBattleDropdown.value = 0;
        }

        BastionBattleDropdown.onValueChanged.RemoveAllListeners();
        BastionBattleDropdown.onValueChanged.AddListener(delegate(int x)
        {
            SetBastionBattleId(x);
        });
        
        if (_uiCheckYesterdayValueEdit == null)
        {
            _uiCheckYesterdayValueEdit = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(
                _todoRequirement, "Condition", 
                BattleFinishedYesterdayConditionHolder);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_todoRequirement, "Condition", _uiCheckYesterdayValueEdit);
        }

        _uiCheckYesterdayValueEdit.FieldText.text = _checkYesterdayFieldName;
    }

    /// <summary>
    /// An index outside Attacks, which includes any index while Attacks is empty, stores 0 as the
    /// battle id.
    /// </summary>
    private void SetBastionBattleId(int value)
    {
        var attacks = EditorSTF.ModData.BastionData.Attacks;
        var attackData = value >= 0 && value < attacks.Count ? attacks[value] : null;
        if (attackData != null)
        {
            _todoRequirement.BattleId = attackData.Id;
        }
        else
        {
            _todoRequirement.BattleId = 0;
        }
    }

    /// <summary>
    /// The editor is created once and re-initialised with BastionRequirementData on every rebuild.
    /// </summary>
    private void InitBastionStatusPanel()
    {
        if (_uiBastionStatusEdit == null)
        {
            _uiBastionStatusEdit = Instantiate(UiBastionStatusEditPrefab, BastionStatusHolder);
        }

        _uiBastionStatusEdit.Init(_todoRequirement.BastionRequirementData);
    }

    #endregion

    #region Trebuchet

    /// <summary>
    /// Unlike the other generated fields, this checkbox is destroyed and regenerated on every call.
    /// Both trebuchet types bind it to "IsCorpse", and only the header tells them apart.
    /// </summary>
    private void InitTrebuchetPanel(string headerText)
    {
        if (_uiTrebuchetAttackToggle != null)
        {
            Destroy(_uiTrebuchetAttackToggle.gameObject);
            _uiTrebuchetAttackToggle = null;
        }

        TrebuchetAttackHeader.text = headerText;
        _uiTrebuchetAttackToggle = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_todoRequirement, nameof(TodoRequirement.IsCorpse), TrebuchetAttackTypeCheckBoxHolder);
    }

    #endregion
    
    #region Bed owned
    public void SetBedRelationshipOfOrder(int value)
    {
        var toggle = BedRelationshipToggles[value];
        if (toggle.isOn)
        {
            _todoRequirement.RelationshipOfOrder = (RelationshipOfOrder)value;
        }
    }
    
    private void InitBedOwnedPanel()
    {
        BedInputField.text = _todoRequirement.BedsOwned.ToString();
        SetInitialStateRelationshipOfOrderToggles(BedRelationshipToggles);
    }

    /// <summary>
    /// Uses TryIntParse with a lower bound of 0, so "0" is accepted and "-3" reverts the field to
    /// the stored count.
    /// </summary>
    public void UpdateBedsInputField(String input)
    {
        int inputValue;
        if (input.TryIntParse(out inputValue))
        {
            if (inputValue >= 0)
            {
                _todoRequirement.BedsOwned = inputValue;
            }
        }

        BedInputField.text = _todoRequirement.BedsOwned.ToString();
    }

    #endregion

    #region Special characters

    /// <summary>
    /// An empty list gets the first entry of CharactersData, so CharactersData must not be empty.
    /// The first row has no remove button and only the last row shows the add button.
    /// </summary>
    private void InitSpecialCharacterPanel()
    {
        if (_todoRequirement.CharacterIds.Count == 0)
        {
            _todoRequirement.CharacterIds.Add(EditorSTF.ModData.CharactersData[0].Id);
        }

        for (int i = 0; i < _uiSpecialCharacters.Count; i++)
        {
            Destroy(_uiSpecialCharacters[i].gameObject);
        }
        
        _uiSpecialCharacters.Clear();

        for (int i = 0; i < _todoRequirement.CharacterIds.Count; i++)
        {
            UiSpecialCharacter specialCharacter = Instantiate(UiSpecialCharacterPrefab, SpecialCharactersHolder);
            specialCharacter.Init(this, _todoRequirement, _todoRequirement.CharacterIds[i], i);
            specialCharacter.RemoveButton.gameObject.SetActive(i > 0);
            specialCharacter.AddButton.gameObject.SetActive(i == _todoRequirement.CharacterIds.Count - 1);
            _uiSpecialCharacters.Add(specialCharacter);
        }
        
        TryToRestoreSpecialCharacterScrollBar();
    }

    /// <summary>
    /// New rows always start as the first character, and the whole panel is then rebuilt.
    /// </summary>
    public void AddSpecialCharacter()
    {
        _todoRequirement.CharacterIds.Add(EditorSTF.ModData.CharactersData[0].Id);
        InitSpecialCharacterPanel();
    }

    /// <summary>
    /// Removes the entry at the row's index and rebuilds, so the remaining rows are re-indexed.
    /// </summary>
    public void RemoveSpecialCharacter(int index)
    {
        _todoRequirement.CharacterIds.RemoveAt(index);
        InitSpecialCharacterPanel();
    }
    
    #endregion

    #region Layers

    /// <summary>
    /// Each layer row is a task-select row created with an extra true argument, and it uses the
    /// OtherTasks list.
    /// </summary>
    private void InitLayerPanel()
    {
        for (int i = 0; i < _uiLayers.Count; i++)
        {
            Destroy(_uiLayers[i].gameObject);
        }

        _uiLayers.Clear();

        for (int i = 0; i < _todoRequirement.OtherTasks.Count; i++)
        {
            UiOtherTaskSelect task = Instantiate(UiOtherTaskSelectPrefab, LayerDropdownsHolder);
            task.Init(this, _todoElement, _todoRequirement, _todoRequirement.OtherTasks[i], i, true);
            _uiLayers.Add(task);
        }

        AddNewLayerButton.transform.parent.SetAsLastSibling();
        // The button is hidden once 5 layers exist. This limit must stay in step with layerLimit
        // in AddNewLayerClick.
        AddNewLayerButton.gameObject.SetActive(5 > _todoRequirement.OtherTasks.Count);
    }

    /// <summary>
    /// Adds the lowest layer number from 0 to 4 that is not yet listed; with {0, 2} listed, 1 is
    /// added. RefreshOtherTasks then rebuilds the panel, but its scroll restore only targets the
    /// task scroll views.
    /// </summary>
    public void AddNewLayerClick()
    {
        int layerLimit = 5;

        List<int> layerList = new List<int>();

        for (int i = 0; i < layerLimit; i++)
        {
            layerList.Add(i);
        }

        for (int i = 0; i < layerList.Count; i++)
        {
            if (!_todoRequirement.OtherTasks.Contains(layerList[i]))
            {
                _todoRequirement.OtherTasks.Add(layerList[i]);
                break;
            }
        }

        RefreshOtherTasks();
    }

    #endregion

    /// <summary>
    /// Both methods set the same static flag on EditorHotkeysController, so they are meant to be
    /// paired. A selection without a matching deselection leaves the flag true.
    /// </summary>
    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }
    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
