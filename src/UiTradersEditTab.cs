/*
 * Economy editor tab for traders, with a selectable trader list and three sub-panels: trade (name
 * and reactions), stacks and multipliers. SelectedTrader and _currentTab decide what
 * InitSelectedPanelData builds; every panel is rebuilt by destroying and reinstantiating its row
 * prefabs, and the rows call back into this tab after each data change. Selection indices for
 * stacks and multipliers survive rebuilds and are clamped back into range, and the row picked by
 * them becomes the active editor inventory. New content is scrolled into view by coroutines that
 * wait for the frame's layout to finish.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiTradersEditTab : UiEconomyEditorTab
{
    public TraderData SelectedTrader { get; private set; }

    public GameObject TradeTabHolder;
    public GameObject StacksTabHolder;
    public GameObject MultipliersTabHolder;

    public Button TradeButton;
    public Button StacksButton;
    public Button MultipliersButton;

    public ScrollRect TradersSelectScrollRect;
    public Transform TradersSelectableHolder;
    public UiEditorSelectableElementTrader UiEditorSelectableElementTraderPrefab;
    public Button UiAddNewTraderButton;

    private EditorTradersTab _currentTab;
    private List<UiEditorSelectableElementTrader> _uiSelectableTraders = new List<UiEditorSelectableElementTrader>();
    private List<TraderData> _traders;

    public UiBinItems UiBinPrefab;

    public Transform MultipliersBinHolder;
    public Transform TraderStacksBinHolder;
    private UiBinItems _uiMultipliersBin;
    private UiBinItems _uiTraderStacksBin;

    public ScrollRect ReactionsScrollRect;
    public Transform TraderReactionsHolder;
    public UiTraderReactionLabel UiTraderReactionLabelPrefab;
    public Button UiAddNewReactionButton;

    public Transform TraderNameInputFieldHolder;
    private UiValueEditorEdit _uiTraderName;

    public UiTraderReactionEditWindow UiTraderReactionEditWindowPrefab;
    private UiTraderReactionEditWindow _uiTraderReactionEditWindow;
    private List<UiTraderReactionLabel> _uiReactionLabels = new List<UiTraderReactionLabel>();

    public Button AddNewStackButton;
    public ScrollRect StacksScrollRect;
    public UiTraderStackList UiTraderStackListPrefab;
    public Transform StacksHolder;

    /// <summary>
    /// -1 means no stack has been picked yet; it is replaced by 0 on the next selection pass.
    /// </summary>
    private int _selectedStackIndex = -1;
    private List<UiTraderStackList> _uiStackLists = new List<UiTraderStackList>();

    public Button AddNewMultiplierButton;
    public ScrollRect MultipliersScrollRect;
    public UiTraderMultiplierList UiTraderMultiplierListPrefab;
    public Transform MultipliersHolder;

    private int _selectedMultiplierIndex = -1;
    private List<UiTraderMultiplierList> _uiMultiplierLists = new List<UiTraderMultiplierList>();

    private ModData _modData => EditorSTF.ModData;

    /// <summary>
    /// Rebuilds from the mod data each time the tab is shown; without a selected trader the tab
    /// falls back to None so no panel is visible.
    /// </summary>
    private void OnEnable()
    {
        Init(EditorSTF.ModData.Traders);
        SelectTab(SelectedTrader == null ? EditorTradersTab.None : _currentTab);
    }

    public void Init(List<TraderData> traders)
    {
        _traders = traders;

        InitTradersLabels();
        SetTabButtons();
        SetBins();

        InitSelectedPanelData();
    }

    public void InitSelectedPanelData()
    {
        // No trader selected means no panel content; the None tab also builds nothing.
        if (SelectedTrader == null)
        {
            return;
        }

        switch (_currentTab)
        {
            case EditorTradersTab.Trade:
                InitTradePanel();
                break;
            case EditorTradersTab.Stacks:
                InitStacksPanel();
                break;
            case EditorTradersTab.Multipliers:
                InitMultiplierPanel();
                break;
        }
    }

    public void InitTradersLabels()
    {
        // Old trader elements are destroyed before new ones are created, so each trader has
        // exactly one element, in list order.
        for (int i = 0; i < _uiSelectableTraders.Count; i++)
        {
            Destroy(_uiSelectableTraders[i].gameObject);
        }
        _uiSelectableTraders.Clear();

        for (int i = 0; i < _traders.Count; i++)
        {
            var trader = _traders[i];

            UiEditorSelectableElementTrader go = Instantiate(UiEditorSelectableElementTraderPrefab, TradersSelectableHolder);
            go.Init(this, _traders[i]);
            _uiSelectableTraders.Add(go);
        }

        SetSelectedTraderElementsColors();

        // Moves the add button's parent to the end so it stays below the trader elements.
        UiAddNewTraderButton.transform.parent.SetAsLastSibling();
    }

    private void SetSelectedTraderElementsColors()
    {
        // Relies on _uiSelectableTraders matching _traders index for index, which
        // InitTradersLabels sets up.
        for (int i = 0; i < _traders.Count; i++)
        {
            var trader = _traders[i];
            var uiTraderElement = _uiSelectableTraders[i];

            uiTraderElement.SetSelectedColor(SelectedTrader == trader);
        }
    }

    private void SetBins()
    {
        // Bins are created once and kept across later Init calls.
        if (_uiMultipliersBin == null)
        {
            _uiMultipliersBin = Instantiate(UiBinPrefab, MultipliersBinHolder);
        }

        if (_uiTraderStacksBin == null)
        {
            _uiTraderStacksBin = Instantiate(UiBinPrefab, TraderStacksBinHolder);
        }
    }

    private void SetTabButtons()
    {
        // Listeners are cleared before adding so repeated Init calls do not fire a handler more
        // than once per click.
        TradeButton.onClick.RemoveAllListeners();
        TradeButton.onClick.AddListener(() => SelectTab(EditorTradersTab.Trade));

        StacksButton.onClick.RemoveAllListeners();
        StacksButton.onClick.AddListener(() => SelectTab(EditorTradersTab.Stacks));

        MultipliersButton.onClick.RemoveAllListeners();
        MultipliersButton.onClick.AddListener(() => SelectTab(EditorTradersTab.Multipliers));

        UiAddNewTraderButton.onClick.RemoveAllListeners();
        UiAddNewTraderButton.onClick.AddListener(() => AddNewTrader());

        UiAddNewReactionButton.onClick.RemoveAllListeners();
        UiAddNewReactionButton.onClick.AddListener(() => AddNewReaction());
    }

    private void SelectTab(EditorTradersTab tab)
    {
        // Without a selected trader only the None tab can be chosen; other requests are ignored.
        if (SelectedTrader == null && tab != EditorTradersTab.None)
        {
            return;
        }

        _currentTab = tab;

        TradeTabHolder.SetActive(_currentTab == EditorTradersTab.Trade);
        StacksTabHolder.SetActive(_currentTab == EditorTradersTab.Stacks);
        MultipliersTabHolder.SetActive(_currentTab == EditorTradersTab.Multipliers);

        // The tab buttons reuse the trader element prefab's selected and unselected colours.
        TradeButton.image.color = _currentTab == EditorTradersTab.Trade ? UiEditorSelectableElementTraderPrefab.SelectedColor : UiEditorSelectableElementTraderPrefab.NotSelectedColor;
        StacksButton.image.color = _currentTab == EditorTradersTab.Stacks ? UiEditorSelectableElementTraderPrefab.SelectedColor : UiEditorSelectableElementTraderPrefab.NotSelectedColor;
        MultipliersButton.image.color = _currentTab == EditorTradersTab.Multipliers ? UiEditorSelectableElementTraderPrefab.SelectedColor : UiEditorSelectableElementTraderPrefab.NotSelectedColor;

        InitSelectedPanelData();
    }

    /// <summary>
    /// Selecting a trader keeps the current tab and rebuilds it for the new trader; the element
    /// argument is not used.
    /// </summary>
    public void SelectTrader(TraderData trader, UiEditorSelectableElementTrader uiTraderElement)
    {
        SelectedTrader = trader;
        InitSelectedPanelData();
        SetSelectedTraderElementsColors();
    }

    private void AddNewTrader()
    {
        // A new trader starts with empty reaction and multiplier lists and one empty stack.
        var trader = new TraderData();
        trader.TraderReactions = new List<TraderReactionData>();

        trader.TraderStacks = new List<TraderStack>();
        trader.TraderStacks.Add(new TraderStack());

        trader.Multipliers = new List<TraderMultiplierData>();

        trader.Id = GetNextUniqueId();
        trader.Name = "Trader " + trader.Id;

        _modData.Traders.Add(trader);

        InitTradersLabels();
        // The scroll is delayed so the new element is laid out before the list jumps to the
        // bottom.
        StartCoroutine(ForceScrollDown(TradersSelectScrollRect));
    }

    private void AddNewReaction()
    {
        // With no trader selected nothing is added, and the panel refresh below returns early.
        if (SelectedTrader != null)
        {
            TraderReactionData traderReactionData = new TraderReactionData();
            SelectedTrader.TraderReactions.Add(traderReactionData);
        }

        InitSelectedPanelData();
        StartCoroutine(ForceScrollDown(ReactionsScrollRect));
    }

    private void InitTradePanel()
    {
        if (_uiTraderName == null)
        {
            // Created once; the callback rebuilds the trader list so a rename shows up in the
            // labels.
            _uiTraderName = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(SelectedTrader, nameof(SelectedTrader.Name), TraderNameInputFieldHolder, () => InitTradersLabels());
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(SelectedTrader, nameof(SelectedTrader.Name), _uiTraderName);
        }

        for (int i = 0; i < _uiReactionLabels.Count; i++)
        {
            Destroy(_uiReactionLabels[i].gameObject);
        }
        _uiReactionLabels.Clear();

        // Each label gets its list index, which its move and delete buttons use directly.
        for (int i = 0; i < SelectedTrader.TraderReactions.Count; i++)
        {
            var reation = SelectedTrader.TraderReactions[i];
            UiTraderReactionLabel go = Instantiate(UiTraderReactionLabelPrefab, TraderReactionsHolder);
            go.Init(this, SelectedTrader, reation, i);
            _uiReactionLabels.Add(go);
        }

        UiAddNewReactionButton.transform.parent.SetAsLastSibling();
    }

    public void EditTraderReaction(TraderReactionData reactionData)
    {
        // The edit window is instantiated once under the editor manager and reused for every
        // reaction.
        if (_uiTraderReactionEditWindow == null)
        {
            _uiTraderReactionEditWindow = Instantiate(UiTraderReactionEditWindowPrefab, EditorSTF.UiEditorManager.transform);
        }

        _uiTraderReactionEditWindow.Init(this, reactionData);
    }

    private void InitStacksPanel()
    {
        for (int i = 0; i < _uiStackLists.Count; i++)
        {
            Destroy(_uiStackLists[i].gameObject);
        }
        _uiStackLists.Clear();

        for (int i = 0; i < SelectedTrader.TraderStacks.Count; i++)
        {
            UiTraderStackList go = Instantiate(UiTraderStackListPrefab, StacksHolder);

            go.Init(SelectedTrader.TraderStacks[i], SelectedTrader, this);
            // Each new row gets its own subscription; old rows are destroyed above, so clicks are
            // never handled twice.
            go.OnSingleLeftClick += TraderStackClickHandler;

            _uiStackLists.Add(go);
        }

        // Highlights the chosen stack and makes its inventory the active one before the add button
        // is rebound.
        TrySelectStackAndActivateInventory();

        AddNewStackButton.onClick.RemoveAllListeners();
        AddNewStackButton.onClick.AddListener(AddStack);

        AddNewStackButton.transform.parent.SetAsLastSibling();
    }

    private void TraderStackClickHandler(UiTraderStackList uiTraderStackList)
    {
        // The row's position in _uiStackLists equals its stack's index, as rows are built in list
        // order.
        _selectedStackIndex = _uiStackLists.IndexOf(uiTraderStackList);
        TrySelectStackAndActivateInventory();
    }

    private void TrySelectStackAndActivateInventory()
    {
        if (_uiStackLists.Count > 0)
        {
            foreach (var list in _uiStackLists)
            {
                list.SetBackgroundImageAsSelected(false);
            }

            // An unset or stale index falls back to the first row; with two rows, index 3 becomes
            // 0.
            if (_selectedStackIndex == -1 || _selectedStackIndex >= _uiStackLists.Count)
            {
                _selectedStackIndex = 0;
            }
            UiTraderStackList uiTraderStack = _uiStackLists[_selectedStackIndex];
            uiTraderStack.SetBackgroundImageAsSelected(true);

            uiTraderStack.UiInventory.SetThisInventoryAsActive();
        }
        else
        {
            // With no stacks, no inventory stays active.
            EditorInventory.ResetActiveInventory();
        }
    }

    public void SetSelectedStackIndexAfterDelete()
    {
        // After removing the last of three stacks with index 2 selected, the count is 2 and the
        // index becomes 1; with no stacks left it becomes -1.
        if (_selectedStackIndex >= SelectedTrader.TraderStacks.Count)
        {
            _selectedStackIndex = SelectedTrader.TraderStacks.Count - 1;
        }
    }

    private void AddStack()
    {
        SelectedTrader.TraderStacks.Add(new TraderStack());
        // The new stack becomes the selection before the panel is rebuilt, so its inventory is the
        // active one.
        _selectedStackIndex = SelectedTrader.TraderStacks.Count - 1;

        InitStacksPanel();
        StartCoroutine(ForceScrollDown(StacksScrollRect));
    }

    private void InitMultiplierPanel()
    {
        // Same rebuild pattern as the stacks panel: destroy old rows, make one row per multiplier,
        // then reselect.
        for (int i = 0; i < _uiMultiplierLists.Count; i++)
        {
            Destroy(_uiMultiplierLists[i].gameObject);
        }
        _uiMultiplierLists.Clear();

        for (int i = 0; i < SelectedTrader.Multipliers.Count; i++)
        {
            UiTraderMultiplierList go = Instantiate(UiTraderMultiplierListPrefab, MultipliersHolder);

            go.Init(SelectedTrader.Multipliers[i], SelectedTrader, this);
            go.OnSingleLeftClick += TraderMultiplierClickHandler;

            _uiMultiplierLists.Add(go);
        }

        TrySelectMultiplierAndActivateInventory();

        AddNewMultiplierButton.onClick.RemoveAllListeners();
        AddNewMultiplierButton.onClick.AddListener(AddTraderMultiplier);

        AddNewMultiplierButton.transform.parent.SetAsLastSibling();
    }

    private void TraderMultiplierClickHandler(UiTraderMultiplierList uiTraderMultiplierList)
    {
        _selectedMultiplierIndex = _uiMultiplierLists.IndexOf(uiTraderMultiplierList);
        TrySelectMultiplierAndActivateInventory();
    }

    private void TrySelectMultiplierAndActivateInventory()
    {
        if (_uiMultiplierLists.Count > 0)
        {
            foreach (var list in _uiMultiplierLists)
            {
                list.SetBackgroundImageAsSelected(false);
            }

            // Falls back to the first multiplier when nothing is selected or the index points past
            // the rows.
            if (_selectedMultiplierIndex == -1 || _selectedMultiplierIndex >= _uiMultiplierLists.Count)
            {
                _selectedMultiplierIndex = 0;
            }

            UiTraderMultiplierList uiTraderMultiplierList = _uiMultiplierLists[_selectedMultiplierIndex];
            uiTraderMultiplierList.SetBackgroundImageAsSelected(true);
            uiTraderMultiplierList.UiSingleItemInventory.SetThisInventoryAsActive();
        }
        else
        {
            EditorInventory.ResetActiveInventory();
        }
    }

    public void SetSelectedMultiplierIndexAfterDelete()
    {
        // Clamps the index after a deletion; with no multipliers left it becomes -1.
        if (_selectedMultiplierIndex >= SelectedTrader.Multipliers.Count)
        {
            _selectedMultiplierIndex = SelectedTrader.Multipliers.Count - 1;
        }
    }

    private void AddTraderMultiplier()
    {
        SelectedTrader.Multipliers.Add(new TraderMultiplierData());
        _selectedMultiplierIndex = SelectedTrader.Multipliers.Count - 1;

        InitMultiplierPanel();
        StartCoroutine(ForceScrollDown(MultipliersScrollRect));
    }

    /// <summary>
    /// Waits for the end of the frame and forces a canvas update so the scroll range includes newly
    /// added rows, then sets 0, which is the bottom.
    /// </summary>
    private System.Collections.IEnumerator ForceScrollDown(ScrollRect scrollRect)
    {
        yield return new WaitForEndOfFrame();
        Canvas.ForceUpdateCanvases();
        scrollRect.verticalNormalizedPosition = 0f;
        Canvas.ForceUpdateCanvases();
    }

    private System.Collections.IEnumerator ForceScrollToPos(ScrollRect scrollRect, Vector2 pos)
    {
        yield return new WaitForEndOfFrame();
        Canvas.ForceUpdateCanvases();
        scrollRect.normalizedPosition = pos;
        Canvas.ForceUpdateCanvases();
    }

    public void RemoveTrader(TraderData trader)
    {
        // The scroll position is saved before removal and restored after the list is rebuilt, so
        // deleting does not jump the view.
        var currentPos = TradersSelectScrollRect.normalizedPosition;

        _modData.Traders.Remove(trader);
        StartCoroutine(ForceScrollToPos(TradersSelectScrollRect, currentPos));

        // Deleting the selected trader clears the selection and hides every panel.
        if (SelectedTrader == trader)
        {
            SelectedTrader = null;
            SelectTab(EditorTradersTab.None);
        }

        InitTradersLabels();
    }

    private int GetNextUniqueId()
    {
        // Returns the smallest missing non-negative id: for ids 0, 1 and 3 the check fails at
        // index 2 and 2 is returned; for 0, 1 and 2 it returns 3.
        List<TraderData> sortedTraders = new List<TraderData>(_modData.Traders);
        sortedTraders.Sort((x, y) => x.Id - y.Id);

        for (int i = 0; i < sortedTraders.Count; i++)
        {
            if (sortedTraders[i].Id > i)
            {
                return i;
            }
        }
        return sortedTraders.Count;
    }

    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
