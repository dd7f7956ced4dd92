/*
 * Keeps the mod's item property records in a list and in a dictionary keyed by Id, both holding
 * the same objects. It routes item editing, icon changes, additions and deletions to the item
 * database and the editor windows. LoadModData must run first, since later methods index the
 * dictionary and throw KeyNotFoundException for unknown ids. _selectedItem, set by TryToEdit, is
 * the item that TryChangeIcon and ChangeIcon act on.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditorItemsController : MonoBehaviour
{
    public UiItemEditContextMenu UiItemEditContextMenuPrefab;

    private List<ItemPropertiesBaseData> _itemPropertiesData;

    private UiItemEditContextMenu _uiContextMenu;

    /// <summary>
    /// Id of the item last passed to TryToEdit, recorded even when no window opens.
    /// </summary>
    private int _selectedItem;
    private bool _dataInitialized;
    private Dictionary<int, ItemPropertiesBaseData> _itemPropertiesDataDict = new Dictionary<int, ItemPropertiesBaseData>();

    private ItemDatabase _itemDb => StaticTagFinder.ItemDatabase;

    public void LoadModData(ModData data)
    {
        // Only the first call loads anything; later ModData is ignored. Duplicate Ids throw from
        // Dictionary.Add.
        if (!_dataInitialized)
        {
            _itemPropertiesData = data.ItemPropertiesData;

            for (int i = 0; i < data.ItemPropertiesData.Count; i++)
            {
                var element = data.ItemPropertiesData[i];
                _itemPropertiesDataDict.Add(element.Id, element);
            }

            _dataInitialized = true;
        }
    }

    public void RemoveComponentFromItem(ItemPropertiesBaseData itemData, ItemComponentType type)
    {
        itemData.RemoveComponentOfType(type);
        EditorSTF.UiEditorManager.UiEditorPropertiesWindow.RefreshComponents();
    }

    public void AddComponentToItem(ItemPropertiesBaseData itemData, ItemComponentType type)
    {
        itemData.AddComponentOfType(type);
        EditorSTF.UiEditorManager.UiEditorPropertiesWindow.RefreshComponents();
    }

    public List<ItemPropertiesBaseData> SaveData()
    {
        List<ItemPropertiesBaseData> savedList = new List<ItemPropertiesBaseData>();

        // The output follows dictionary enumeration order, not the list order.
        foreach (KeyValuePair<int, ItemPropertiesBaseData> element in _itemPropertiesDataDict)
        {
            savedList.Add(element.Value);
        }

        return savedList;
    }

    public void TryToEdit(int id)
    {
        _selectedItem = id;

        UiEconomyEditorTab tab = EditorSTF.UiEditorManager._UiEconomyEditor.GetCurrentTab();

        // The edit window opens only when the economy editor's current tab is the open Items tab.
        // The cast relies on that tab being a UiCraftingItemsTab.
        if (tab != null && tab.Tab == EconomyTab.Items && tab.IsOpen)
        {
            UiCraftingItemsTab uiCrafting = (UiCraftingItemsTab)tab;
            uiCrafting.OpenWindow(_itemPropertiesDataDict[id]);
        }

        EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();
    }

    public void TryChangeIcon()
    {
        EditorSTF.UiEditorManager.UiItemIconSelectWindow.OpenWindow(_itemDb, _itemPropertiesDataDict[_selectedItem].IconPath);
    }

    public ItemPropertiesBaseData GetDataForItem(int id) => _itemPropertiesDataDict[id];

    public void TryToAddNewItem()
    {
        EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();
        EditorSTF.UiEditorManager.UiPropertiesPanel.Refresh(true);
        // The first database item serves as the template. The new Id is the last list entry's Id
        // plus one, e.g. 41 gives 42, so both the database and the list must be non-empty.
        var itemCopy = new Item(_itemDb.Items[0]);

        itemCopy.Id = _itemPropertiesData[_itemPropertiesData.Count - 1].Id + 1;
        itemCopy.Name = "Name/Tag";
        itemCopy.Description = "Description/Tag";
        _itemDb.Items.Add(itemCopy);

        var newItemData = new ItemPropertiesBaseData(itemCopy);
        _itemPropertiesData.Add(newItemData);
        _itemPropertiesDataDict.Add(newItemData.Id, newItemData);

        // The database is rebuilt from mod data after the new item is added, and then the item is
        // opened for editing.
        _itemDb.ClearAndInitAgainItemDb(EditorSTF.ModData);
        _itemDb.UpdateModelData(newItemData);
        TryToEdit(newItemData.Id);
    }

    public void InitContextMenu(IEditorItemContaier container, Item item, Vector2 position)
    {
        // The menu is created once on first use and reused after that.
        if(_uiContextMenu == null)
        {
            _uiContextMenu = Instantiate(UiItemEditContextMenuPrefab, EditorSTF.UiEditorManager.transform);
        }

        _uiContextMenu.Init(container, item, position);
    }

    public bool TryDeleteItem(ItemPropertiesBaseData itemData)
    {
        // Removes the item from mod data, the list and the dictionary. The return value is only
        // the database's removal result.
        EditorSTF.ModData.DeleteAllItemsOfId(itemData.Id);
        _itemPropertiesData.RemoveAll(x => x.Id == itemData.Id);
        _itemPropertiesDataDict.Remove(itemData.Id);
        return _itemDb.RemoveItemFromDatabase(itemData.Id);
    }

    public void ChangeIcon(string iconPath)
    {
        StaticTagFinder.ItemDatabase.ChangeIcon(_selectedItem, iconPath);
        EditorSTF.UiEditorManager.UiItemIconSelectWindow.CloseWindow();
        EditorSTF.EditorItemsController.TryToEdit(_selectedItem);
        _itemPropertiesDataDict[_selectedItem].IconPath = iconPath;
    }
}
