/*
 * Economy summary window with three tabs: warehouses, items and recipes. Start creates the
 * EconomySummaryManager once, fills all three panels from it and wires the tab buttons and the
 * show-summary button. It also listens for game mode changes so that button shows only in castle
 * mode. Opening and closing toggle only the Window object, and RefreshThisWindow does nothing, so
 * the panels show the data as it was at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiWindowEconomySummary : Elvivia.Windows.UiBaseWindow
{
    public GameObject Window;
    public UiEconomySummaryWarehousesPanel WarehousesPanel;
    public UiEconomySummaryItemsPanel ItemsPanel;
    public UiEconomySummaryCraftingPanel RecipesPanel;
    public Button WarehousesTab;
    public Button ItemsTab;
    public Button RecipesTab;
    public UiInteractionButton ShowSummaryButton;

    public EconomySummaryManager Manager;

    /// <summary>
    /// Toggles based on the base class's open flag; the show-summary button calls this.
    /// </summary>
    public void ChangePanelState()
    {
        if (_isOpen)
        {
            CloseWindow(null, true);
        }
        else
        {
            OpenWindow(null);
        }
    }

    protected override void CloseThisWindow(Character character)
    {
        Window.SetActive(false);
    }

    protected override void OpenThisWindow(Character Character)
    {
        Window.SetActive(true);
    }

    private void Start()
    {
        Manager = new EconomySummaryManager();
        WarehousesPanel.Init(Manager);
        ItemsPanel.Init(Manager);
        RecipesPanel.Init(Manager);

        WarehousesTab.onClick.AddListener(delegate 
        {
            SetTab(EconomySummaryTab.Warehouses);
        });
        ItemsTab.onClick.AddListener(delegate
        {
            SetTab(EconomySummaryTab.Items);
        });
        RecipesTab.onClick.AddListener(delegate
        {
            SetTab(EconomySummaryTab.Recipes);
        });

        SetTab(EconomySummaryTab.Warehouses);
        // Subscribed here and removed in OnDestroy so the game mode manager keeps no handler
        // pointing at a destroyed window.
        StaticTagFinder.GameModeManager.OnGameModeChanged += SetButtonState;
        ShowSummaryButton.Button.onClick.AddListener(ChangePanelState);
        ShowSummaryButton.SetButtonSprites(StaticTagFinder.IODatabase.EconomySummaryIcon, null, null);
        ShowSummaryButton.InitTooltip("GuiEconomyHeader");
    }

    private void OnDestroy()
    {
        StaticTagFinder.GameModeManager.OnGameModeChanged -= SetButtonState;
    }

    private void SetButtonState(GameMode mode)
    {
        // GameMode is tested as a flag, so the button shows whenever the CASTLE bit is set in the
        // mode.
        ShowSummaryButton.gameObject.SetActive((mode & GameMode.CASTLE) != 0);
    }

    public void SetTab(EconomySummaryTab tab)
    {
        switch (tab)
        {
            case EconomySummaryTab.Warehouses:
                SetPanesState(true, false, false);
                break;
            case EconomySummaryTab.Items:
                SetPanesState(false, true, false);
                break;
            case EconomySummaryTab.Recipes:
                SetPanesState(false, false, true);
                break;
        }
    }

    /// <summary>
    /// Exactly one panel is active per tab, and its tab button is disabled so it cannot be clicked
    /// again. The click sound plays on every call, including the initial SetTab from Start.
    /// </summary>
    private void SetPanesState(bool warehouses, bool items, bool recipes)
    {
        WarehousesPanel.gameObject.SetActive(warehouses);
        WarehousesTab.interactable = !warehouses;
        ItemsPanel.gameObject.SetActive(items);
        ItemsTab.interactable = !items;
        RecipesPanel.gameObject.SetActive(recipes);
        RecipesTab.interactable = !recipes;
        StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
    }

    protected override void RefreshThisWindow()
    {
        
    }
}
