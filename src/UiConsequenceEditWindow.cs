/*
 * Provides the editor pop-up for one NodeConsequence, or for a building's summary note. Init or
 * InitForBuildingBaseData stores the target, then InitEditBasedOnType resets the shared editor
 * inventory, shows only the panel matching the consequence type and runs that type's setup. Most
 * handlers write straight into the edited NodeConsequence and then rebuild their panel from it, so
 * the object is always the source of truth and the widgets are disposable views of it. Rebuilt
 * lists restore their scroll position one frame later through a single tracked coroutine. Closing
 * the window asks the owning node editor, when there is one, to refresh its consequence list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Value editors, dropdowns and the item palette are created on first use and kept for the life of
/// the window, while row widgets in lists are destroyed and recreated on every rebuild.
/// </summary>
public class UiConsequenceEditWindow : UiEditorPopUpWindow
{
    #region Reward Items

    /// <summary>
    /// SetPanelsActiveState toggles these holders; RewardItemsPanel is shared by AddItems and
    /// RemoveItems, and each other holder belongs to exactly one consequence type.
    /// </summary>
    [Header("Panel holders")]
    public GameObject RewardItemsPanel = default;
    public GameObject TimeDelayPanel;
    public GameObject ModifyStatisticsPanel = default;
    public GameObject TraderPanel;
    public GameObject BastionDefendersPanel;
    public GameObject MoveToDestinationPanel;
    public GameObject MoveItemsToBastionPanel;
    public GameObject ChangeReconnaissanceLevelPanel;
    public GameObject ChangeAlertLevelPanel;
    public GameObject UnlockNGPlusCharacterPanel;
    public GameObject MoraleChangePanel;
    public GameObject AddGameSummaryNotePanel;
    public GameObject ChangeBastionStatusPanel;
    public GameObject ChangeNightActionsStatusPanel;

    /// <summary>
    /// Assigned only by Init, so opening through InitForBuildingBaseData keeps whatever controller
    /// an earlier Init left here.
    /// </summary>
    private UiNodeEdit _controller = default;
    private UiNodeItem _uiNode = default;
    /// <summary>
    /// Edited in place; every change handler writes to this object, and no copy is made before
    /// editing.
    /// </summary>
    private NodeConsequence _nodeConsequence = default;

    #endregion

    #region Time Delay

    [Header("Time Delay")]
    public Transform UiTimeDelayInputFieldHolder = default;
    /// <summary>
    /// Generated on the first time-delay open and later only rebound to the current consequence's
    /// TimeDelay.
    /// </summary>
    private UiValueEditorEdit _uiTimeDelay = default;

    #endregion


    #region Items / Palette

    [Header("Items / Palette")]
    public TextMeshProUGUI ItemsHeaderText = default;
    public Transform PaletteItemsHolder = default;
    public Transform RewardItemsHolder = default;
    public UiItemsPalette UiItemsPalettePrefab = default;
    public UiCraftingItemDropField UiCraftingItemDropFieldPrefab = default;
    public UiCraftingItem UiItemPrefab = default;
    public TMP_Dropdown InventoryDropdown = default;

    private UiItemsPalette _uiItemsPalette = default;
    /// <summary>
    /// Created once and moved after the item rows on each items-panel setup, so it always sits at
    /// the end of RewardItemsHolder.
    /// </summary>
    private UiCraftingItemDropField _uiItemDropFieldItemReward = default;

    /// <summary>
    /// Rows for the current Items list, destroyed and rebuilt on each InitItemsPanel call.
    /// </summary>
    private List<UiCraftingItem> _uiItemRewardItems = new List<UiCraftingItem>();

    #endregion

    #region Modify statistic

    [Header("Modify statistic")]
    public Transform RewardStatisticHolder = default;
    public UiRewardStatisticCharacter UiRewardStatisticCharacterPrefab = default;
    public ScrollRect ModifyStatisticScrollRect = default;

    /// <summary>
    /// One row per entry of StatisticsChange, in the same order.
    /// </summary>
    private List<UiRewardStatisticCharacter> _uiRewardStatistics = new List<UiRewardStatisticCharacter>();

    #endregion

    #region Move to destination

    [Header("Move to destination")]
    public TMP_Dropdown DestinationDropdown = default;

    #endregion

    #region Trade

    [Header("Trade")]
    public TMP_Dropdown TraderSelectDropdown = default;
    public UiTraderStackSelect UiTraderStackSelectPrefab = default;
    public Transform StacksHolder = default;

    /// <summary>
    /// One row per stack of the selected trader; emptied whenever the trader changes.
    /// </summary>
    private List<UiTraderStackSelect> _uiTraderStackSelects = new List<UiTraderStackSelect>();

    #endregion

    #region Bastion soldiers

    [Header("Bastion soldiers")]
    public TMP_Dropdown BastionSoldiersDropdown = default;
    public Transform BastionSoldiersCountInputFieldHolder = default;
    private UiValueEditorEdit _uiBastionSoldiersCount = default;
    /// <summary>
    /// Makes the soldier-state dropdown get its options and listener only once per window instance,
    /// while its value is still set on every open.
    /// </summary>
    private bool _dropdownInitialized = false;

    #endregion

    #region Bastion items

    [Header("Bastion items")]
    public RectTransform BastionItemsHolder = default;
    public GameObject AddNewMoveToBastionItemButtonHolder = default;
    public UiMoveToBastionItemSelect UiMoveToBastionItemSelectPrefab = default;
    public ScrollRect MoveToBastionScrollRect = default;

    /// <summary>
    /// One row per entry of BastionItems, in the same order.
    /// </summary>
    private List<UiMoveToBastionItemSelect> _uiBastionItems = new List<UiMoveToBastionItemSelect>();

    #endregion

    #region Scouting

    [Header("Scouting")]
    public Transform ScoutingValueEditHolder = default;
    /// <summary>
    /// Index 0 is on when IsFlatValue is true and index 1 when it is false; the alert-level toggles
    /// use the same layout.
    /// </summary>
    public Toggle[] ScoutingToggles = default;
    private UiValueEditorEdit _uiScoutingValueEdit = default;

    #endregion

    #region Alert level

    [Header("Alert level")]
    public Transform AlertLevelValueEditHolder = default;
    public Toggle[] AlertLevelToggles = default;
    private UiValueEditorEdit _uiAlertLevelValueEdit = default;

    #endregion

    #region NG plus

    [Header("NG plus")]
    public UiSpecialCharacter UiSpecialCharacterPrefab = default;
    public Transform NGPlusCharactersHolder = default;
    public ScrollRect NGPlusCharacterScrollRect = default;

    /// <summary>
    /// One row per entry of RewardCharacters; each row is told its index so it can remove itself.
    /// </summary>
    private List<UiSpecialCharacter> _uiSpecialCharacters = new List<UiSpecialCharacter>();

    #endregion

    #region Bastion morale

    [Header("Bastion morale")]
    public Transform BastionMoraleInputFieldHolder = default;
    private UiValueEditorEdit _uiBastionMoraleChange = default;

    #endregion

    #region Game summary note

    [Header("Game summary note")]
    public Transform GameSummaryNoteTextFieldHolder = default;
    public Image SummaryImage = default;
    public TextMeshProUGUI SummaryText = default;
    private UiValueEditorEdit _uiSummaryText = default;

    #endregion

    #region Bastion status

    [Header("Bastion status")]
    public UiCheckboxEditorEdit[] BastionCheckboxes = default;
    public UiCheckboxEditorEdit[] ArmamentCheckboxes = default;
    public UiCheckboxEditorEdit[] FortificationsCheckboxes = default;
    public UiCheckboxEditorEdit[] VictuallingCheckboxes = default;

    #endregion

    #region Night actions status

    [Header("Night actions status")]
    public UiCheckboxEditorEdit[] SleepOnGroundCheckboxes = default;
    public UiCheckboxEditorEdit[] ScoutingCheckboxes = default;

    #endregion

    /// <summary>
    /// Non-null while a scroll restore is pending; TryToRestoreScrollRectPosition starts no second
    /// one until it clears.
    /// </summary>
    private Coroutine _scrollerCoroutine = default;

    /// <summary>
    /// Built lazily by InitEditorInventory and reused, so the double-click handler is subscribed
    /// only once.
    /// </summary>
    private EditorInventory _consequenceEditorInventory = default;


    private void OnDisable()
    {
        // Hiding the window drops its inventory from the active slot, so double-clicks stop adding
        // items to a consequence that is no longer shown.
        EditorInventory.ResetActiveInventory();
    }

    /// <summary>
    /// Entry point for editing a node's consequence; clearing _buildingBaseData makes every
    /// summary-note method use the consequence branch.
    /// </summary>
    public void Init(UiNodeEdit controller, NodeConsequence nodeConsequence)
    {
        _buildingBaseData = null;
        _nodeConsequence = nodeConsequence;
        _controller = controller;

        // The target must be stored before this call, because panel setup reads _nodeConsequence
        // immediately.
        InitEditBasedOnType();
        InitScreenBlock();

        gameObject.SetActive(true);
    }

    /// <summary>
    /// When non-null, the summary-note text and image are read from and written to this object
    /// instead of _nodeConsequence.
    /// </summary>
    private BuildingBaseData _buildingBaseData = default;

    /// <summary>
    /// The new NodeConsequence only selects the summary-note panel; text and image edits go to
    /// buildingBaseData, because _buildingBaseData is set here.
    /// </summary>
    public void InitForBuildingBaseData(BuildingBaseData buildingBaseData)
    {
        _buildingBaseData = buildingBaseData;
        _nodeConsequence = new NodeConsequence()
        {
            NodeConsequenceType = NodeConsequenceType.AddGameSummaryNote
        };

        InitEditBasedOnType();
        InitScreenBlock();

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the whole edit view for the current type; AddItem and RemoveItem also call it, so
    /// item edits re-run the full setup.
    /// </summary>
    private void InitEditBasedOnType()
    {
        // Resetting first means only the AddItems and RemoveItems setups re-activate an inventory,
        // through InitEditorInventory.
        EditorInventory.ResetActiveInventory();
        SetPanelsActiveState();

        switch (_nodeConsequence.NodeConsequenceType)
        {
            case NodeConsequenceType.AddItems:
                InitAddItemsPanel();
                break;

            case NodeConsequenceType.RemoveItems:
                InitRemoveItemsPanel();
                break;

            case NodeConsequenceType.AddTimeDelay:
                InitTimeDelayPanel();
                break;

            case NodeConsequenceType.ModifyStatistics:
                InitModifyStatisticsPanel();
                break;

            case NodeConsequenceType.AddTraderStack:
                InitTraderPanel();
                break;

            case NodeConsequenceType.BastionSoldiersCount:
                InitBastionSoldiersCountPanel();
                break;

            case NodeConsequenceType.MoveToDestination:
                SetMoveToDestinationDropdown();
                break;

            case NodeConsequenceType.MoveItemsToBastion:
                InitMoveBastionItemsPanel();
                break;

            case NodeConsequenceType.ChangeReconnaissanceLevel:
                InitReconnaissancePanel();
                break;

            case NodeConsequenceType.ChangeAlertLevel:
                InitAlertLevelPanel();
                break;

            case NodeConsequenceType.UnlockNGPlusCharacter:
                InitNGPlusPanel();
                break;

            case NodeConsequenceType.ChangeBastionMorale:
                InitBastionMoralePanel();
                break;

            case NodeConsequenceType.AddGameSummaryNote:
                InitAddGameSummaryNotePanel();
                break;

            case NodeConsequenceType.ChangeBastionStatus:
                InitChangeBastionStatusPanel();
                break;
            case NodeConsequenceType.ChangeNightActionsStatus:
                InitChangeNightActionsStatus();
                break;
        }
    }

    /// <summary>
    /// Statuses slots 0 to 3 stand for bastion, armament, fortifications and victualling; the code
    /// indexes them directly, so the array needs at least four entries.
    /// </summary>
    private void InitChangeBastionStatusPanel()
    {
        // Both boxes of a pair come from one slot, so at most one of them can show as checked.
        BastionCheckboxes[0].SetAction(ChangeBastionLock, _nodeConsequence.Statuses[0] == StatusState.Lock);
        BastionCheckboxes[1].SetAction(ChangeBastionUnLock, _nodeConsequence.Statuses[0] == StatusState.Unlock);

        ArmamentCheckboxes[0].SetAction(ChangeArmamentLock, _nodeConsequence.Statuses[1] == StatusState.Lock);
        ArmamentCheckboxes[1].SetAction(ChangeArmamentUnlock, _nodeConsequence.Statuses[1] == StatusState.Unlock);

        FortificationsCheckboxes[0].SetAction(ChangeFortificationsLock, _nodeConsequence.Statuses[2] == StatusState.Lock);
        FortificationsCheckboxes[1].SetAction(ChangeFortificationsUnlock, _nodeConsequence.Statuses[2] == StatusState.Unlock);

        VictuallingCheckboxes[0].SetAction(ChangeVictuallingLock, _nodeConsequence.Statuses[3] == StatusState.Lock);
        VictuallingCheckboxes[1].SetAction(ChangeVictuallingUnlock, _nodeConsequence.Statuses[3] == StatusState.Unlock);
    }
    /// <summary>
    /// Unchecking returns the slot to Nothing; the panel is then redrawn so the paired box reflects
    /// the new state.
    /// </summary>
    private void ChangeBastionLock(bool state)
    {
        _nodeConsequence.Statuses[0] = state ? StatusState.Lock : StatusState.Nothing;
        // For example, with slot 0 set to Unlock, checking Lock writes Lock, and this redraw then
        // clears the Unlock box because the slot no longer equals Unlock.
        InitChangeBastionStatusPanel();
    }
    private void ChangeBastionUnLock(bool state)
    {
        // Same pattern as the Lock handler: unchecking writes Nothing and the redraw syncs the
        // paired box.
        _nodeConsequence.Statuses[0] = state ? StatusState.Unlock : StatusState.Nothing;
        InitChangeBastionStatusPanel();
    }
    private void ChangeArmamentLock(bool state)
    {
        _nodeConsequence.Statuses[1] = state ? StatusState.Lock : StatusState.Nothing;
        InitChangeBastionStatusPanel();
    }
    private void ChangeArmamentUnlock(bool state)
    {
        _nodeConsequence.Statuses[1] = state ? StatusState.Unlock : StatusState.Nothing;
        InitChangeBastionStatusPanel();
    }
    private void ChangeFortificationsLock(bool state)
    {
        // Slot 2 holds fortifications; as in every handler here, the whole panel is redrawn
        // instead of only the paired box.
        _nodeConsequence.Statuses[2] = state ? StatusState.Lock : StatusState.Nothing;
        InitChangeBastionStatusPanel();
    }
    private void ChangeFortificationsUnlock(bool state)
    {
        _nodeConsequence.Statuses[2] = state ? StatusState.Unlock : StatusState.Nothing;
        InitChangeBastionStatusPanel();
    }
    private void ChangeVictuallingLock(bool state)
    {
        _nodeConsequence.Statuses[3] = state ? StatusState.Lock : StatusState.Nothing;
        InitChangeBastionStatusPanel();
    }
    private void ChangeVictuallingUnlock(bool state)
    {
        _nodeConsequence.Statuses[3] = state ? StatusState.Unlock : StatusState.Nothing;
        InitChangeBastionStatusPanel();
    }
    /// <summary>
    /// Night-action statuses reuse Statuses slots 0 and 1 of the same array, with sleeping on the
    /// ground in slot 0 and scouting in slot 1.
    /// </summary>
    private void InitChangeNightActionsStatus()
    {
        // The pairing rule is the same as for bastion status: one slot drives both boxes, so Lock
        // and Unlock are never both checked.
        SleepOnGroundCheckboxes[0].SetAction(ChangeSleepOnGroundLock, _nodeConsequence.Statuses[0] == StatusState.Lock);
        SleepOnGroundCheckboxes[1].SetAction(ChangeSleepOnGroundUnlock, _nodeConsequence.Statuses[0] == StatusState.Unlock);

        ScoutingCheckboxes[0].SetAction(ChangeScoutingLock, _nodeConsequence.Statuses[1] == StatusState.Lock);
        ScoutingCheckboxes[1].SetAction(ChangeScoutingUnlock, _nodeConsequence.Statuses[1] == StatusState.Unlock);
    }
    private void ChangeSleepOnGroundLock(bool state)
    {
        _nodeConsequence.Statuses[0] = state ? StatusState.Lock : StatusState.Nothing;
        InitChangeNightActionsStatus();
    }
    private void ChangeSleepOnGroundUnlock(bool state)
    {
        _nodeConsequence.Statuses[0] = state ? StatusState.Unlock : StatusState.Nothing;
        InitChangeNightActionsStatus();
    }
    private void ChangeScoutingLock(bool state)
    {
        _nodeConsequence.Statuses[1] = state ? StatusState.Lock : StatusState.Nothing;
        InitChangeNightActionsStatus();
    }
    private void ChangeScoutingUnlock(bool state)
    {
        _nodeConsequence.Statuses[1] = state ? StatusState.Unlock : StatusState.Nothing;
        InitChangeNightActionsStatus();
    }

    /// <summary>
    /// Appends a character entry seeded with one Hunger statistic; it does not rebuild the panel
    /// itself.
    /// </summary>
    public void AddNewCharacter()
    {
        var consequenceCustom = new CharacterStatisticChange();
        var statistic = new Statistic
        {
            Name = BaseStats.Hunger
        };
        consequenceCustom.StatisticsToChange.Add(statistic);
        _nodeConsequence.StatisticsChange.Add(consequenceCustom);
    }

    /// <summary>
    /// Rebuilds the statistic rows from StatisticsChange and guarantees at least one entry by
    /// adding a default character when the list is empty.
    /// </summary>
    private void InitModifyStatisticsPanel()
    {
        for (int i = 0; i < _uiRewardStatistics.Count; i++)
        {
            // DestroyUi runs on each row before its GameObject is destroyed, so the row can
            // release its own widgets first.
            _uiRewardStatistics[i].DestroyUi();
            Destroy(_uiRewardStatistics[i].gameObject);
        }

        _uiRewardStatistics.Clear();

        if (_nodeConsequence.StatisticsChange.Count == 0)
        {
            AddNewCharacter();
        }

        for (int i = 0; i < _nodeConsequence.StatisticsChange.Count; i++)
        {
            UiRewardStatisticCharacter ui = Instantiate(UiRewardStatisticCharacterPrefab, RewardStatisticHolder);
            ui.Init(this, _nodeConsequence, _nodeConsequence.StatisticsChange[i]);

            // Row 0 never gets a remove button, which keeps the list from being emptied through
            // the UI; only the last row shows the add button. For example, with three entries rows
            // 1 and 2 can be removed and only row 2 can add.
            ui.RemoveCharacterButton.gameObject.SetActive(i > 0);
            ui.AddNewCharacterButton.gameObject.SetActive(i == _nodeConsequence.StatisticsChange.Count - 1);
            _uiRewardStatistics.Add(ui);
        }

        // Rebuilding the rows can move the scroll view, so its position is restored once the frame
        // ends.
        TryToRestoreScrollRectPosition(ModifyStatisticScrollRect);
    }

    private void InitTraderPanel()
    {
        SetTradeDropdown(TraderSelectDropdown);
        RefreshTraderStacks();
    }

    /// <summary>
    /// Shows one selectable row per stack of the trader whose Id matches TraderId; when no trader
    /// matches, the panel is left empty.
    /// </summary>
    private void RefreshTraderStacks()
    {
        for (int i = 0; i < _uiTraderStackSelects.Count; i++)
        {
            Destroy(_uiTraderStackSelects[i].gameObject);
        }

        _uiTraderStackSelects.Clear();

        TraderData trader = EditorSTF.ModData.Traders.Find(x => x.Id == _nodeConsequence.TraderId);
        if (trader != null)
        {
            for (int i = 0; i < trader.TraderStacks.Count; i++)
            {
                TraderStack data = trader.TraderStacks[i];
                UiTraderStackSelect ui = Instantiate(UiTraderStackSelectPrefab, StacksHolder);
                ui.Init(_nodeConsequence, trader, data);
                _uiTraderStackSelects.Add(ui);
            }
        }
    }
    /// <summary>
    /// Fills the dropdown with every trader as "[Id] Name", so a dropdown index equals the trader's
    /// position in ModData.Traders, which SetTrader relies on.
    /// </summary>
    private void SetTradeDropdown(TMP_Dropdown dropdown)
    {
        List<TraderData> traders = EditorSTF.ModData.Traders;
        // With no traders the dropdown is hidden and TraderId is left unchanged.
        if (traders == null || traders.Count == 0)
        {
            dropdown.gameObject.SetActive(false);
            return;
        }

        dropdown.gameObject.SetActive(true);

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < traders.Count; i++)
        {
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData
            {
                text = $"[{traders[i].Id}] {traders[i].Name}"
            };

            options.Add(option);
        }

        dropdown.ClearOptions();
        dropdown.AddOptions(options);

        TraderData setTrader = traders.Find(x => x.Id == _nodeConsequence.TraderId);
        if (setTrader == null)
        {
            // An unknown or unset TraderId falls back to the first trader and is written back, so
            // the saved consequence always names an existing trader when traders exist.
            setTrader = traders[0];
            _nodeConsequence.TraderId = setTrader.Id;
        }
        // Listeners are cleared before the value is set, so this programmatic selection does not
        // call SetTrader and wipe TraderStacksToAdd.
        dropdown.onValueChanged.RemoveAllListeners();
        dropdown.value = traders.IndexOf(setTrader);
        dropdown.onValueChanged.AddListener((x) => SetTrader(x));
    }

    /// <summary>
    /// Lists only placed small interactives that are DestinationObjectData, labelled
    /// "ObjectID_ObjectName"; dropdown indices follow this filtered list, which
    /// SetMoveToDestination rebuilds with the same filter.
    /// </summary>
    private void SetMoveToDestinationDropdown()
    {
        List<InteractiveBaseData> destinations = EditorSTF.ModData.InteractivesModule.PlacedSmallInteractivesData.FindAll(x => x is DestinationObjectData);
        if (destinations == null || destinations.Count == 0)
        {
            DestinationDropdown.gameObject.SetActive(false);
            return;
        }

        DestinationDropdown.gameObject.SetActive(true);

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < destinations.Count; i++)
        {
            DestinationObjectData destinationData = destinations[i] as DestinationObjectData;
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData
            {
                text = $"{destinationData.ObjectID}_{destinationData.ObjectName}"
            };

            options.Add(option);
        }

        DestinationDropdown.ClearOptions();
        DestinationDropdown.AddOptions(options);

        DestinationObjectData setDestination = EditorSTF.ModData.InteractivesModule.PlacedSmallInteractivesData
            .Find(x => x.ObjectID == _nodeConsequence.MoveToDestinationObjectID && x is DestinationObjectData) as DestinationObjectData;
        // A missing or stale MoveToDestinationObjectID is replaced by the first destination's ID,
        // so the consequence always points at an existing destination when any exist.
        if (setDestination == null)
        {
            DestinationObjectData firstDestination = destinations[0] as DestinationObjectData;
            setDestination = firstDestination;
            _nodeConsequence.MoveToDestinationObjectID = firstDestination.ObjectID;
        }
        DestinationDropdown.value = destinations.IndexOf(setDestination);
        DestinationDropdown.onValueChanged.RemoveAllListeners();
        DestinationDropdown.onValueChanged.AddListener((x) => SetMoveToDestination(x));
    }

    /// <summary>
    /// Rebuilds one row per bastion item and hands every row the IDs already chosen and the IDs
    /// available, both computed once for this pass.
    /// </summary>
    private void InitMoveBastionItemsPanel()
    {
        for (int i = 0; i < _uiBastionItems.Count; i++)
        {
            Destroy(_uiBastionItems[i].gameObject);
        }

        _uiBastionItems.Clear();

        List<int> selectedItems = GetSelectedBastionItems();
        List<int> possibleItems = GetPossibleBastionItems();

        for (int i = 0; i < _nodeConsequence.BastionItems.Count; i++)
        {
            UiMoveToBastionItemSelect ui = Instantiate(UiMoveToBastionItemSelectPrefab, BastionItemsHolder);

            ui.Init(this, _nodeConsequence.BastionItems[i], selectedItems, possibleItems);

            _uiBastionItems.Add(ui);
        }

        // New rows are appended as the last children, so the add button is moved back to the end
        // after them.
        AddNewMoveToBastionItemButtonHolder.transform.SetAsLastSibling();
        TryToRestoreScrollRectPosition(MoveToBastionScrollRect);
    }

    /// <summary>
    /// Removes the entry by equality or reference through List.Remove, then rebuilds every row so
    /// the others see the updated selection.
    /// </summary>
    public void RemoveMoveToBastionItemSelect(ItemInfo itemData)
    {
        _nodeConsequence.BastionItems.Remove(itemData);
        InitMoveBastionItemsPanel();
    }

    /// <summary>
    /// Adds the first available item ID that is not already selected; for example, with possible
    /// IDs [5, 7, 9] and selected [5], it adds 7. When nothing is left nothing is added, but the
    /// panel is still rebuilt.
    /// </summary>
    public void AddNewMoveToBastionItem()
    {
        List<int> selectedItems = GetSelectedBastionItems();

        List<int> possibleItems = GetPossibleBastionItems();

        possibleItems.RemoveAll(x => selectedItems.Contains(x));

        if (possibleItems.Count > 0)
        {
            _nodeConsequence.BastionItems.Add(new ItemInfo()
            {
                Id = possibleItems[0]
            });
        }

        InitMoveBastionItemsPanel();
    }

    private List<int> GetSelectedBastionItems()
    {
        List<int> selectedItems = new List<int>();
        for (int i = 0; i < _nodeConsequence.BastionItems.Count; i++)
        {
            selectedItems.Add(_nodeConsequence.BastionItems[i].Id);
        }

        return selectedItems;
    }

    /// <summary>
    /// Collects the item IDs from fortification, armament and victualling packs, in that order,
    /// followed by every item that has a HealWounds component, skipping duplicates. This order
    /// decides which ID AddNewMoveToBastionItem picks first.
    /// </summary>
    private List<int> GetPossibleBastionItems()
    {
        BastionInitData bastionInitData = EditorSTF.ModData.BastionData;

        List<BastionItemPack> itemPacks = new List<BastionItemPack>();
        itemPacks.AddRange(bastionInitData.FortificationItemPacks);
        itemPacks.AddRange(bastionInitData.ArmamentItemPacks);
        itemPacks.AddRange(bastionInitData.VictuallingItemPacks);

        List<int> possibleItems = new List<int>();
        for (int i = 0; i < itemPacks.Count; i++)
        {
            for (int j = 0; j < itemPacks[i].BastionItems.Count; j++)
            {
                BastionItem data = itemPacks[i].BastionItems[j];
                if (!possibleItems.Contains(data.ItemID))
                {
                    possibleItems.Add(data.ItemID);
                }
            }
        }

        for (int i = 0; i < EditorSTF.ModData.ItemPropertiesData.Count; i++)
        {
            int itemId = EditorSTF.ModData.ItemPropertiesData[i].Id;
            if (EditorSTF.ModData.ItemPropertiesData[i].HasComponent(ItemComponentType.HealWounds)
                && !possibleItems.Contains(itemId))
            {
                possibleItems.Add(itemId);
            }
        }

        return possibleItems;
    }

    /// <summary>
    /// Recomputes the same filtered destination list the dropdown was built from, so index maps to
    /// the same entry it was shown for.
    /// </summary>
    private void SetMoveToDestination(int index)
    {
        List<InteractiveBaseData> destinations = EditorSTF.ModData.InteractivesModule.PlacedSmallInteractivesData.FindAll(x => x is DestinationObjectData);

        InteractiveBaseData destinationData = destinations[index];
        _nodeConsequence.MoveToDestinationObjectID = (destinationData as DestinationObjectData).ObjectID;
    }

    /// <summary>
    /// The index is a position in ModData.Traders, matching the dropdown options. Stacks chosen for
    /// the previous trader are cleared before the new trader's rows are built.
    /// </summary>
    private void SetTrader(int index)
    {
        _nodeConsequence.TraderId = EditorSTF.ModData.Traders[index].Id;
        _nodeConsequence.TraderStacksToAdd.Clear();

        RefreshTraderStacks();
    }

    /// <summary>
    /// Switches the consequence to an absolute value; only the alert-level editor needs a redraw
    /// here, because its allowed range depends on this flag.
    /// </summary>
    public void SetValueClick()
    {
        _nodeConsequence.IsFlatValue = true;

        if (_nodeConsequence.NodeConsequenceType == NodeConsequenceType.ChangeAlertLevel)
        {
            SetAlerLevelFields();
        }
    }

    /// <summary>
    /// Switches to a relative change; as with SetValueClick, only the alert-level range is
    /// refreshed.
    /// </summary>
    public void ModifyValueClick()
    {
        _nodeConsequence.IsFlatValue = false;

        if (_nodeConsequence.NodeConsequenceType == NodeConsequenceType.ChangeAlertLevel)
        {
            SetAlerLevelFields();
        }
    }

    /// <summary>
    /// Bounds the alert-level value by the largest AlertLevel member: a flat value runs from 0 to
    /// that maximum and a change from minus it to plus it. If the largest member were 3, flat
    /// allows 0 to 3 and a change allows -3 to 3.
    /// </summary>
    private void SetAlerLevelFields()
    {
        int max = (int)Enum.GetValues(typeof(AlertLevel)).Cast<AlertLevel>().Max();
        SiegeEditorRangeAttribute allRange = new SiegeEditorRangeAttribute(-max, max);
        SiegeEditorRangeAttribute flatRange = new SiegeEditorRangeAttribute(0, max);

        // Either branch overrides the range again, because IsFlatValue may have changed since the
        // field was generated.
        if (_uiAlertLevelValueEdit == null)
        {
            _uiAlertLevelValueEdit = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_nodeConsequence,
                        nameof(_nodeConsequence.Value), AlertLevelValueEditHolder);
            _uiAlertLevelValueEdit.OverrideRangeAttribute(_nodeConsequence.IsFlatValue ? flatRange : allRange);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_nodeConsequence, nameof(_nodeConsequence.Value), _uiAlertLevelValueEdit);
            _uiAlertLevelValueEdit.OverrideRangeAttribute(_nodeConsequence.IsFlatValue ? flatRange : allRange);
        }
    }

    /// <summary>
    /// Sets the flat and modify toggles from IsFlatValue, then creates or rebinds the scouting
    /// value editor.
    /// </summary>
    private void InitReconnaissancePanel()
    {
        if (_nodeConsequence.IsFlatValue)
        {
            ScoutingToggles[0].isOn = true;
            ScoutingToggles[1].isOn = false;
        }
        else
        {
            ScoutingToggles[1].isOn = true;
            ScoutingToggles[0].isOn = false;
        }

        if (_uiScoutingValueEdit == null)
        {
            // The 1 to 10 validator is attached only when the field is first generated and applies
            // in both flat and modify mode.
            _uiScoutingValueEdit = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_nodeConsequence,
                        nameof(_nodeConsequence.Value), ScoutingValueEditHolder, null, CanReconaissanceLevelBeChanged);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_nodeConsequence, nameof(_nodeConsequence.Value), _uiScoutingValueEdit);
        }
    }

    /// <summary>
    /// Accepts whole numbers from 1 to 10 inclusive: "10" passes, while "0", "-2" and "abc" fail.
    /// </summary>
    private bool CanReconaissanceLevelBeChanged(string input)
    {
        int input_value = default;
        return input.TryIntParse(out input_value) && input_value >= 1 && input_value <= 10;
    }

    private void InitAlertLevelPanel()
    {
        if (_nodeConsequence.IsFlatValue)
        {
            AlertLevelToggles[0].isOn = true;
            AlertLevelToggles[1].isOn = false;
        }
        else
        {
            AlertLevelToggles[1].isOn = true;
            AlertLevelToggles[0].isOn = false;
        }

        SetAlerLevelFields();
    }

    /// <summary>
    /// Seeds the list with the first character's ID when it is empty, so CharactersData must hold
    /// at least one character. It then rebuilds one row per reward character with the same add and
    /// remove button rule as the statistics panel.
    /// </summary>
    private void InitNGPlusPanel()
    {
        if (_nodeConsequence.RewardCharacters.Count == 0)
        {
            _nodeConsequence.RewardCharacters.Add(EditorSTF.ModData.CharactersData[0].Id);
        }

        for (int i = 0; i < _uiSpecialCharacters.Count; i++)
        {
            Destroy(_uiSpecialCharacters[i].gameObject);
        }

        _uiSpecialCharacters.Clear();

        for (int i = 0; i < _nodeConsequence.RewardCharacters.Count; i++)
        {
            UiSpecialCharacter ui = Instantiate(UiSpecialCharacterPrefab, NGPlusCharactersHolder);
            // Each row receives its index i, which RemoveSpecialCharacter later uses to delete the
            // matching entry.
            ui.Init(this, _nodeConsequence, _nodeConsequence.RewardCharacters[i], i);

            ui.RemoveButton.gameObject.SetActive(i > 0);
            ui.AddButton.gameObject.SetActive(i == _nodeConsequence.RewardCharacters.Count - 1);
            _uiSpecialCharacters.Add(ui);
        }

        TryToRestoreScrollRectPosition(NGPlusCharacterScrollRect);
    }

    public void AddSpecialCharacter()
    {
        // New entries always start as the first character; the row can change the choice after the
        // rebuild.
        _nodeConsequence.RewardCharacters.Add(EditorSTF.ModData.CharactersData[0].Id);
        InitNGPlusPanel();
    }

    /// <summary>
    /// The index comes from the row; since row 0 has no remove button, entry 0 is not removed
    /// through the UI.
    /// </summary>
    public void RemoveSpecialCharacter(int index)
    {
        _nodeConsequence.RewardCharacters.RemoveAt(index);
        InitNGPlusPanel();
    }

    /// <summary>
    /// Re-runs Init with the current controller and consequence. Because Init clears
    /// _buildingBaseData, a refresh always edits _nodeConsequence afterwards.
    /// </summary>
    public void RefreshAll()
    {
        Init(_controller, _nodeConsequence);
    }

    /// <summary>
    /// Binds the TimeDelay field, attaching the input check only when the field is first generated.
    /// </summary>
    private void InitTimeDelayPanel()
    {
        if (_uiTimeDelay == null)
        {
            _uiTimeDelay = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_nodeConsequence,
            nameof(_nodeConsequence.TimeDelay), UiTimeDelayInputFieldHolder, null, IsInputNonNegative);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_nodeConsequence, nameof(_nodeConsequence.TimeDelay), _uiTimeDelay);
        }
    }

    /// <summary>
    /// Accepts exactly what TryPositiveIntParse accepts; the parsed value is discarded.
    /// </summary>
    private bool IsInputNonNegative(string input)
    {
        int input_value = default;
        return input.TryPositiveIntParse(out input_value);
    }

    /// <summary>
    /// Shared setup for AddItems and RemoveItems: the palette and drop field are created once, the
    /// palette is re-initialised on every call, and the item rows are rebuilt from Items.
    /// </summary>
    private void InitItemsPanel()
    {
        if (_uiItemsPalette == null)
        {
            _uiItemsPalette = Instantiate(UiItemsPalettePrefab, PaletteItemsHolder);
        }

        _uiItemsPalette.InitPalette(false, false, false, 7, 478f, 62f, 4f);

        if (_uiItemDropFieldItemReward == null)
        {
            _uiItemDropFieldItemReward = Instantiate(UiCraftingItemDropFieldPrefab, RewardItemsHolder);
            _uiItemDropFieldItemReward.Init(this);
        }

        for (int i = 0; i < _uiItemRewardItems.Count; i++)
        {
            Destroy(_uiItemRewardItems[i].gameObject);
        }

        _uiItemRewardItems.Clear();

        // Rows are instantiated after the drop field, which is why the callers then move the drop
        // field back to the last position.
        for (int i = 0; i < _nodeConsequence.Items.Count; i++)
        {
            ItemInfo data = _nodeConsequence.Items[i];

            UiCraftingItem ui = Instantiate(UiItemPrefab, RewardItemsHolder);
            ui.Init(data, this);

            _uiItemRewardItems.Add(ui);
        }
    }

    /// <summary>
    /// Shows only two inventory choices: index 0 is CurrentInventory and index 1 is
    /// BastionBoxInventory. SetInventoryType turns index 1 back into the BastionBoxInventory value.
    /// </summary>
    private void InitAddItemsPanel()
    {
        ItemsHeaderText.text = $"Reward Items";
        InitItemsPanel();

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>()
        {
            new TMP_Dropdown.OptionData (ConsequenceInventoryType.CurrentInventory.ToString().ToProperCase()),
            new TMP_Dropdown.OptionData (ConsequenceInventoryType.BastionBoxInventory.ToString().ToProperCase())
        };

        InventoryDropdown.ClearOptions();
        InventoryDropdown.AddOptions(options);

        // Any stored type other than BastionBoxInventory is shown as the first option.
        if (_nodeConsequence.ConsequenceInventoryType == ConsequenceInventoryType.BastionBoxInventory)
        {
            InventoryDropdown.value = 1;
        }
        else
        {
            InventoryDropdown.value = 0;
        }

        // Listeners are swapped after setting the value, so any listener from an earlier open can
        // run once here before it is replaced.
        InventoryDropdown.onValueChanged.RemoveAllListeners();
        InventoryDropdown.onValueChanged.AddListener((x) => SetInventoryType(x));

        InitEditorInventory();

        _uiItemDropFieldItemReward.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Offers every ConsequenceInventoryType except the two bastion ones, in enum order.
    /// </summary>
    private void InitRemoveItemsPanel()
    {
        ItemsHeaderText.text = $"Remove Items";
        InitItemsPanel();

        ConsequenceInventoryType[] types = (ConsequenceInventoryType[])Enum.GetValues(typeof(ConsequenceInventoryType));
        List<ConsequenceInventoryType> listTypes = types.ToList();
        listTypes.Remove(ConsequenceInventoryType.BastionBoxInventory);
        listTypes.Remove(ConsequenceInventoryType.BastionPanelInventory);

        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        foreach (var type in listTypes)
        {
            options.Add(new TMP_Dropdown.OptionData(type.ToString().ToProperCase()));
        }

        InventoryDropdown.ClearOptions();
        InventoryDropdown.AddOptions(options);

        // The stored enum value is used directly as the dropdown index, which only lines up when
        // the two removed members come after all the kept ones in the enum.
        InventoryDropdown.value = (int)_nodeConsequence.ConsequenceInventoryType;

        InventoryDropdown.onValueChanged.RemoveAllListeners();
        InventoryDropdown.onValueChanged.AddListener((x) => SetInventoryType(x));

        InitEditorInventory();

        _uiItemDropFieldItemReward.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Makes this window's inventory the active one; the double-click handler is attached only when
    /// the inventory is first created, so each double-click adds a single item.
    /// </summary>
    private void InitEditorInventory()
    {
        if (_consequenceEditorInventory == null)
        {
            _consequenceEditorInventory = new EditorInventory(canBeActive: true);
            _consequenceEditorInventory.OnDoubleClickReceived += AddItem;
        }

        EditorInventory.SetActiveInventory(_consequenceEditorInventory);
    }

    /// <summary>
    /// For AddItems, any index above 0 is converted to BastionBoxInventory's position among the
    /// enum values; every other index is cast to the enum as is. For example, AddItems with index 1
    /// stores BastionBoxInventory, while RemoveItems with index 1 stores the enum's second value.
    /// </summary>
    private void SetInventoryType(int index)
    {
        if (_nodeConsequence.NodeConsequenceType == NodeConsequenceType.AddItems
            && index > 0)
        {
            ConsequenceInventoryType[] types = (ConsequenceInventoryType[])Enum.GetValues(typeof(ConsequenceInventoryType));
            List<ConsequenceInventoryType> listTypes = types.ToList();
            index = listTypes.IndexOf(ConsequenceInventoryType.BastionBoxInventory);
        }
        _nodeConsequence.ConsequenceInventoryType = (ConsequenceInventoryType)index;
    }

    /// <summary>
    /// New entries take the item's MaxStack as their amount; the full InitEditBasedOnType run then
    /// redraws the rows and re-activates the inventory.
    /// </summary>
    public void AddItem(Item draggedItem)
    {
        ItemInfo data = new ItemInfo
        {
            Amount = draggedItem.MaxStack,
            Id = draggedItem.Id
        };
        _nodeConsequence.Items.Add(data);
        InitEditBasedOnType();
    }

    /// <summary>
    /// List.Remove drops only the first matching entry, and the full edit view is then rebuilt.
    /// </summary>
    public void RemoveItem(ItemInfo itemData)
    {
        _nodeConsequence.Items.Remove(itemData);
        InitEditBasedOnType();
    }

    #region Bastion Soldiers

    /// <summary>
    /// Binds Value as a soldier count limited to -100 to 100, and fills the state dropdown only
    /// once, with Healthy, Wounded and Sick in that order.
    /// </summary>
    private void InitBastionSoldiersCountPanel()
    {
        if (_uiBastionSoldiersCount == null)
        {
            _uiBastionSoldiersCount = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_nodeConsequence,
                nameof(_nodeConsequence.Value), BastionSoldiersCountInputFieldHolder, null, CanBastionSoldiersCountBeChanged);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_nodeConsequence, nameof(_nodeConsequence.Value), _uiBastionSoldiersCount);
        }

        if (!_dropdownInitialized)
        {
            List<BastionDefenderState> states = new List<BastionDefenderState>()
            {
                BastionDefenderState.Healthy,
                BastionDefenderState.Wounded,
                BastionDefenderState.Sick,
            };

            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
            for (int i = 0; i < states.Count; i++)
            {
                options.Add(new TMP_Dropdown.OptionData(states[i].ToString()));
            }

            BastionSoldiersDropdown.ClearOptions();
            BastionSoldiersDropdown.AddOptions(options);
            BastionSoldiersDropdown.onValueChanged.RemoveAllListeners();
            BastionSoldiersDropdown.onValueChanged.AddListener((x) => SetBastionDefenderType(x));

            _dropdownInitialized = true;
        }

        // The state's integer value is used as the dropdown index, so the three states must be the
        // enum values 0, 1 and 2 in the listed order. The setter may call SetBastionDefenderType,
        // which writes back the same state.
        BastionSoldiersDropdown.value = (int)_nodeConsequence.BastionDefenderState;
    }

    /// <summary>
    /// Accepts whole numbers from -100 to 100 inclusive; for example "-100" passes and "101" fails.
    /// </summary>
    private bool CanBastionSoldiersCountBeChanged(string input)
    {
        int input_value = default;
        return input.TryIntParse(out input_value) && input_value >= -100 && input_value <= 100;
    }

    /// <summary>
    /// Casts the dropdown index straight to the enum, relying on the same order used to build the
    /// options.
    /// </summary>
    private void SetBastionDefenderType(int index)
    {
        _nodeConsequence.BastionDefenderState = (BastionDefenderState)index;
    }

    /// <summary>
    /// Binds Value as a morale change limited to -100 to 100, in the same create-once, rebind-later
    /// way as the other value fields.
    /// </summary>
    private void InitBastionMoralePanel()
    {

        if (_uiBastionMoraleChange == null)
        {
            _uiBastionMoraleChange = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_nodeConsequence,
            nameof(_nodeConsequence.Value), BastionMoraleInputFieldHolder, null, CanBastionMoraleBeChanged);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_nodeConsequence, nameof(_nodeConsequence.Value), _uiBastionMoraleChange);
        }

        SetSummaryNoteImage();
    }

    /// <summary>
    /// Same bounds as the soldier-count check: whole numbers from -100 to 100 inclusive.
    /// </summary>
    private bool CanBastionMoraleBeChanged(string input)
    {
        int input_value = default;
        return input.TryIntParse(out input_value) && input_value >= -100 && input_value <= 100;
    }

    #endregion

    /// <summary>
    /// Opens the sketch picker; the callback stores the chosen name on the building data when
    /// editing a building, otherwise on the consequence, and then refreshes the preview.
    /// </summary>
    public void ChangeSummaryNoteImageClick()
    {
        if (_buildingBaseData != null)
        {
            EditorSTF.UiEditorManager.UiTextEventSketchSelectWindow.OpenWindow(x =>
            {
                _buildingBaseData.SummaryImageName = x;
                SetSummaryNoteImage();
            });
        }
        else
        {
            EditorSTF.UiEditorManager.UiTextEventSketchSelectWindow.OpenWindow(x =>
            {
                _nodeConsequence.ImageName = x;
                SetSummaryNoteImage();
            });
        }
    }

    /// <summary>
    /// Picks the icon path from the same target that ChangeSummaryNoteImageClick writes to.
    /// </summary>
    private void SetSummaryNoteImage()
    {
        if (_buildingBaseData != null)
        {
            SummaryImage.sprite = StaticTagFinder.IODatabase.GetIconForPath(_buildingBaseData.SummaryImageName);
        }
        else
        {
            SummaryImage.sprite = StaticTagFinder.IODatabase.GetIconForPath(_nodeConsequence.ImageName);
        }
    }

    /// <summary>
    /// Shows the translated summary text from whichever target is active; the summary field also
    /// calls it as its change callback.
    /// </summary>
    private void SetSummaryText()
    {
        if (_buildingBaseData != null)
        {
            SummaryText.text = LanguageManager.Translate(_buildingBaseData.SummaryText);
        }
        else
        {
            SummaryText.text = LanguageManager.Translate(_nodeConsequence.Text);
        }
    }

    /// <summary>
    /// The single summary field is generated for the first target seen and later only rebound,
    /// either to _buildingBaseData.SummaryText or to _nodeConsequence.Text.
    /// </summary>
    private void InitAddGameSummaryNotePanel()
    {
        if (_buildingBaseData != null)
        {
            if (_uiSummaryText == null)
            {
                _uiSummaryText = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_buildingBaseData,
                    nameof(_buildingBaseData.SummaryText), GameSummaryNoteTextFieldHolder, SetSummaryText); ;
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_buildingBaseData, nameof(_buildingBaseData.SummaryText), _uiSummaryText);
            }
        }
        else
        {
            if (_uiSummaryText == null)
            {
                _uiSummaryText = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_nodeConsequence,
                    nameof(_nodeConsequence.Text), GameSummaryNoteTextFieldHolder, SetSummaryText); ;
            }
            else
            {
                EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_nodeConsequence, nameof(_nodeConsequence.Text), _uiSummaryText);
            }
        }


        // Both previews are refreshed once here, because the field callback only fires on later
        // edits.
        SetSummaryText();
        SetSummaryNoteImage();
    }

    /// <summary>
    /// Only one restore can be pending, and nothing is started for a scroll view that is not active
    /// in the hierarchy.
    /// </summary>
    public void TryToRestoreScrollRectPosition(ScrollRect scrollRect)
    {
        if (_scrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy)
        {
            _scrollerCoroutine = StartCoroutine(RestoreScrollRectPos(scrollRect));
        }
    }

    /// <summary>
    /// Records the position before the layout rebuild takes effect, waits until the end of the
    /// frame and puts it back if the view is still active.
    /// </summary>
    private IEnumerator RestoreScrollRectPos(ScrollRect rectToRestore)
    {
        Vector2 pos = rectToRestore.normalizedPosition;
        yield return new WaitForEndOfFrame();

        if (rectToRestore.gameObject.activeInHierarchy)
        {
            rectToRestore.normalizedPosition = pos;
        }
        // Cleared on both paths, so the next rebuild can schedule another restore.
        _scrollerCoroutine = null;
    }

    /// <summary>
    /// Each holder is active only for its own consequence type, so every other panel is hidden.
    /// </summary>
    private void SetPanelsActiveState()
    {
        NodeConsequenceType type = _nodeConsequence.NodeConsequenceType;

        RewardItemsPanel.SetActive(type == NodeConsequenceType.AddItems || type == NodeConsequenceType.RemoveItems);
        ModifyStatisticsPanel.SetActive(type == NodeConsequenceType.ModifyStatistics);
        TimeDelayPanel.SetActive(type == NodeConsequenceType.AddTimeDelay);
        TraderPanel.SetActive(type == NodeConsequenceType.AddTraderStack);
        BastionDefendersPanel.SetActive(type == NodeConsequenceType.BastionSoldiersCount);
        MoveToDestinationPanel.SetActive(type == NodeConsequenceType.MoveToDestination);
        MoveItemsToBastionPanel.SetActive(type == NodeConsequenceType.MoveItemsToBastion);
        ChangeReconnaissanceLevelPanel.SetActive(type == NodeConsequenceType.ChangeReconnaissanceLevel);
        ChangeAlertLevelPanel.SetActive(type == NodeConsequenceType.ChangeAlertLevel);
        UnlockNGPlusCharacterPanel.SetActive(type == NodeConsequenceType.UnlockNGPlusCharacter);
        MoraleChangePanel.SetActive(type == NodeConsequenceType.ChangeBastionMorale);
        AddGameSummaryNotePanel.SetActive(type == NodeConsequenceType.AddGameSummaryNote);
        ChangeBastionStatusPanel.SetActive(type == NodeConsequenceType.ChangeBastionStatus);
        ChangeNightActionsStatusPanel.SetActive(type == NodeConsequenceType.ChangeNightActionsStatus);
    }

    /// <summary>
    /// After the base close, the node editor rebuilds its consequence list so edits made here show
    /// up; building-data opens that never set a controller skip this.
    /// </summary>
    public override void CloseWindow()
    {
        base.CloseWindow();

        if (_controller != null)
        {
            _controller.RefreshConsequences();
        }
    }

    /// <summary>
    /// Sets a static flag shared with the hotkey controller while an input field has focus;
    /// DeselectInputField must clear it again.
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
