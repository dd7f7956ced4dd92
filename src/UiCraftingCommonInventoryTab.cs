/*
 * Shows the common-inventory crafting tab with a "drop items here" hint that is visible only while
 * the palette list is empty. Start creates the bin once and hooks both the bin's delete event and
 * the palette's add/remove event to the hint update, and OnDestroy unhooks them. Each time the tab
 * is enabled, the palette is re-initialised and the hint is refreshed.
 */
using TMPro;
using UnityEngine;

public class UiCraftingCommonInventoryTab : UiEconomyEditorTab
{
    public UiBinItems UiBinPrefab;
    public UiCommonInventoryEditor UiCommonInventoryPalette;
    public TextMeshProUGUI DropItemsHereToStartText;
    public Transform BinHolder;
    private UiBinItems _uiBin;

    private void Start()
    {
        if (_uiBin == null)
        {
            // The bin is created only if none exists yet, so the subscriptions below attach to a
            // single bin instance.
            _uiBin = Instantiate(UiBinPrefab, BinHolder);
        }

        _uiBin.OnItemDeleted += UpdateTextVisibility;
        UiCommonInventoryPalette.OnItemAddedOrRemoved += UpdateTextVisibility;
    }

    private void OnDestroy()
    {
        if (_uiBin != null)
        {
            _uiBin.OnItemDeleted -= UpdateTextVisibility;
        }

        UiCommonInventoryPalette.OnItemAddedOrRemoved -= UpdateTextVisibility;
    }

    private void OnEnable()
    {
        UiCommonInventoryPalette.Init();
        UpdateTextVisibility();
    }

    private void UpdateTextVisibility()
    {
        DropItemsHereToStartText.gameObject.SetActive(UiCommonInventoryPalette.IsListEmpty);
    }
}
