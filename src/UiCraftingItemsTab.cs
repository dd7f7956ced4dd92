using UnityEngine;

/// <summary>
/// Economy tab for the item database. It owns the item properties window and registers it with the
/// editor manager, so item components can be refreshed from anywhere; opening an item shows its
/// properties.
/// </summary>
public class UiCraftingItemsTab : UiEconomyEditorTab
{
    public UiEditorItemPropertiesWindow UiEditorItemPropertiesWindow;

    private void Awake()
    {
        EditorSTF.UiEditorManager.UiEditorPropertiesWindow = UiEditorItemPropertiesWindow;
    }

    public void OpenWindow(ItemPropertiesBaseData itemData)
    {
        UiEditorItemPropertiesWindow.gameObject.SetActive(true);
        UiEditorItemPropertiesWindow.OpenWindow(itemData);
    }
}
