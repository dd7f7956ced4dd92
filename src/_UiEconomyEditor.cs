/*
 * Editor window for economy tabs. Start wires each tab button to ChangeTab and remembers the
 * crafting workshops tab. ChangeTab stores the tab, marks only it open, decides whether lootpacks
 * can be used and reinitialises the shared item palette. Init reopens the last stored tab.
 */
using System.Collections.Generic;
using UnityEngine;

public class _UiEconomyEditor : MonoBehaviour
{
    public GameObject UiTabButtonsHolder;
    public UiItemDragged UiItemDragged;
    public UiItemToolTip UiItemTooltip;

    public Transform ItemsPaletteHolder;
    public UiItemsPalette UiItemsPalettePrefab;
    private UiItemsPalette _uiItemsPalette;

    public List<UiEconomyEditorTab> UiTabs;

    public UiCraftingWorkshopsTab WorkshopsTab { get; private set; }

    private ItemsModData _containerData;

    private ModData _modData { get { return EditorSTF.ModData; } }

    /// <summary>
    /// Before any ChangeTab this holds the enum's default value, which Init then opens.
    /// </summary>
    private EconomyTab _tab;

    private bool _allowInteractWithLootpack = true;

    private void Start()
    {
        InitButtons();
    }

    private void InitButtons()
    {
        for (int i = 0; i < UiTabs.Count; i++)
        {
            // Copied to a per-iteration local so each listener captures its own tab rather than
            // the shared loop variable.
            UiEconomyEditorTab uiTab = UiTabs[i];

            uiTab.UiTabButton.onClick.AddListener(() =>
            {
                ChangeTab(uiTab.Tab);
            });

            if (uiTab is UiCraftingWorkshopsTab)
            {
                // With several such tabs, the last one in UiTabs is kept.
                WorkshopsTab = (UiCraftingWorkshopsTab)uiTab;
            }
        }
    }

    /// <summary>
    /// First open tab in list order, or null when none is open.
    /// </summary>
    public UiEconomyEditorTab GetCurrentTab()
    {
        for (int i = 0; i < UiTabs.Count; i++)
        {
            if (UiTabs[i].IsOpen)
            {
                return UiTabs[i];
            }
        }

        return null;
    }

    public void Init()
    {
        InitItemsPalette();
        this.UiTabButtonsHolder.SetActive(true);
        this.gameObject.SetActive(true);
        ChangeTab(_tab);
    }

    /// <summary>
    /// Needs a palette to exist already, as it destroys the current one before building a fresh
    /// one.
    /// </summary>
    public void RefreshBuildingSelectPalette()
    {
        Destroy(_uiItemsPalette.gameObject);
        _uiItemsPalette = null;
        InitItemsPalette();
    }

    private void InitItemsPalette()
    {
        if (_uiItemsPalette == null)
        {
            _uiItemsPalette = Instantiate(this.UiItemsPalettePrefab, this.ItemsPaletteHolder);
        }

        this._uiItemsPalette.InitPalette(false, true, _allowInteractWithLootpack, 5, 745f, 62f, 4f);
    }

    public void CloseWindow()
    {
        UiTabButtonsHolder.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void ChangeTab(EconomyTab tab)
    {
        _tab = tab;

        for (int i = 0; i < UiTabs.Count; i++)
        {
            UiTabs[i].IsOpen = UiTabs[i].Tab == tab;
        }
        // Lootpack interaction is enabled only on the common inventory and workshops tabs and
        // takes effect when the palette is reinitialised below.
        _allowInteractWithLootpack = tab == EconomyTab.CommonInventory || tab == EconomyTab.Wokrshops;

        InitItemsPalette();
    }
}
