/*
 * Editor panel for the mod's bastion settings. Opening a tab marks it open, initialises it with
 * ModData.BastionData and shows the item palette only on the items tab. InitPreview builds a
 * runtime BastionData from those settings and opens the bastion window with it.
 */
using System.Collections.Generic;
using UnityEngine;

public class _UiBastionEditor : MonoBehaviour
{
    public UiBastionHeader UiBastionHeader;

    public Transform ItemsPaletteHolder;
    public UiItemsPalette UiItemsPalettePrefab;
    private UiItemsPalette _uiItemsPalette;

    public List<UiBastionEditorTab> UiTabs;

    private BastionData _bastionData;
    public BastionData BastionData { get { return _bastionData; } }
    /// <summary>
    /// Reads through to EditorSTF.ModData on each access, so it follows a replaced mod data object.
    /// </summary>
    private BastionInitData _data { get { return EditorSTF.ModData.BastionData; } }

    private void Start()
    {
        this.UiBastionHeader.SetHeader(this, BastionEditorTab.MainProperites);
    }

    /// <summary>
    /// Runtime data is built and given its victualling first; both window sections are unlocked
    /// before Init and OpenWindow, then the battle UI is told the panel opened.
    /// </summary>
    public void InitPreview()
    {
        _bastionData = new BastionData(EditorSTF.ModData.BastionData);
        _bastionData.SetVictualling(EditorSTF.ModData.BastionData);
        EditorSTF.UiEditorManager.ScreenBlock.SetActive(true);
        EditorSTF.UiEditorManager.UiWindowBastion.UnlockUiFortificationsSection();
        EditorSTF.UiEditorManager.UiWindowBastion.UnlockUiVictuallingSection();
        EditorSTF.UiEditorManager.UiWindowBastion.Init(this.BastionData, _data, null);
        EditorSTF.UiEditorManager.UiWindowBastion.OpenWindow();
        EditorSTF.UiEditorManager.UiBastionBattle.OnBastionPanelOpened();
    }

    /// <summary>
    /// Only the tab being opened is initialised, and that happens again on every open, so it
    /// reloads from the current settings.
    /// </summary>
    public void OpenTab(BastionEditorTab tab)
    {
        InitItemsPalette(tab);

        for (int i = 0; i < this.UiTabs.Count; i++)
        {
            bool isOpen = tab == this.UiTabs[i].Tab;
            this.UiTabs[i].IsOpen = isOpen;

            if (isOpen)
            {
                UiTabs[i].Init(_data);
            }
        }
    }

    public void OpenBastionEditor()
    {
        this.gameObject.SetActive(true);
        this.UiBastionHeader.gameObject.SetActive(true);
    }

    public void CloseBastionEditor()
    {
        this.gameObject.SetActive(false);
        this.UiBastionHeader.gameObject.SetActive(false);
    }

    private void InitItemsPalette(BastionEditorTab tab)
    {
        InitPalette();
        this.ItemsPaletteHolder.gameObject.SetActive(tab == BastionEditorTab.BastionItems);
    }

    /// <summary>
    /// The palette is instantiated once and reused, but initialised again with the same settings on
    /// every call.
    /// </summary>
    private void InitPalette()
    {
        if (_uiItemsPalette == null)
        {
            _uiItemsPalette = Instantiate(this.UiItemsPalettePrefab, this.ItemsPaletteHolder);
        }

        this._uiItemsPalette.InitPalette(false, true, false, 5, 745f, 62f, 4f);
    }

    public void SetItemsPaletteItems(BastionItemsTab tab)
    {
        InitPalette();

        // The victualling tab limits the palette to food and drink items; every other tab unblocks
        // all items.
        if (tab == BastionItemsTab.Victualling)
        {
            _uiItemsPalette.BlockItemsWithComponentsExcept(ItemComponentType.Food, ItemComponentType.Drink);
        }
        else
        {
            _uiItemsPalette.UnblockAllItems();
        }
    }
}
