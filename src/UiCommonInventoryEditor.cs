/*
 * Edits the mod's common inventory. Init turns the CommonInventory container's RandomValue entries
 * into items, shows them, and makes a dedicated EditorInventory the active one until this window
 * is disabled. Each addition or removal changes _items, writes the whole list back into the
 * container with UpdateRandomItems, and then redraws.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiCommonInventoryEditor : UiEditorItemsWindow
{
    private EditorInventory _commonEditorInventory;
    private List<RandomValue> _randomItems;

    public void Init()
    {
        var commonItemContainer = EditorSTF.ModData.GetItemsContainerWithTag(ItemContainerTag.CommonInventory);
        // Without a CommonInventory container an empty list is used, and AddItem and RemoveItem
        // then skip writing it back.
        _randomItems = commonItemContainer != null
            ? EditorSTF.ModData.GetItemsContainerWithTag(ItemContainerTag.CommonInventory).Items
            : new List<RandomValue>();

        var itemsData = new List<ItemData>();
        _items = new List<Item>();

        // Max > Min becomes a random item with that range, and Min == Max becomes a fixed item of
        // that amount; entries with Min > Max are skipped. For example, Min 2 and Max 5 give a
        // random 2–5 item, and Min 3 and Max 3 a fixed item of 3.
        for (int i = 0; i < _randomItems.Count; i++)
        {
            RandomValue randomValue = _randomItems[i];

            if (randomValue.Max > randomValue.Min)
            {
                RandomItem newItem = StaticTagFinder.ItemDatabase.CreateNewRandomItem(randomValue.Id, randomValue.Min, randomValue.Max, 0);
                _items.Add(newItem);
            }
            else if (randomValue.Min == randomValue.Max)
            {
                var refItem = StaticTagFinder.ItemDatabase.CreateNewItem(randomValue.Id, randomValue.Max);
                _items.Add(refItem);
            }
        }

        InitializeInventory();
        RefreshContainer();
        this.gameObject.SetActive(true);
    }

    private void InitializeInventory()
    {
        // The inventory and its double-click subscription are created once, so reopening the
        // window does not add a second handler. It is still made active again on every Init.
        if (_commonEditorInventory == null)
        {
            _commonEditorInventory = new EditorInventory(true);
            _commonEditorInventory.OnDoubleClickReceived += HandleDoubleClickReceived;
        }

        EditorInventory.SetActiveInventory(_commonEditorInventory);
    }

    private void HandleDoubleClickReceived(Item item)
    {
        AddItemByDoubleClick(item);
        Debug.LogFormat("Item w lewym panelu zostal odebrany: {0}", item.Id);
    }

    private void OnDisable()
    {
        EditorInventory.ResetActiveInventory();
    }

    public override void AddItem(int id, int minAmount, int maxAmount, int lootpackId = -1)
    {
        // lootpackId is not passed on; the base call receives only the id and the amounts.
        base.AddItem(id, minAmount, maxAmount);
        EditorSTF.ModData.GetItemsContainerWithTag(ItemContainerTag.CommonInventory)?.UpdateRandomItems(_items);
        RefreshContainer();
    }

    public override void RemoveItem(Item item)
    {
        // The item is removed here directly, without a call to the base class.
        _items.Remove(item);
        EditorSTF.ModData.GetItemsContainerWithTag(ItemContainerTag.CommonInventory)?.UpdateRandomItems(_items);
        RefreshContainer();
    }

    protected override void InitPreviewItems()
    {
        // Usunięcie istniejących elementów w PreviewedItemsHolder
        int count = PreviewedItemsHolder.childCount;
        for (int i = count - 1; i >= 0; i--)
        {
            Destroy(PreviewedItemsHolder.GetChild(i).gameObject);
        }

        // Tworzenie nowych elementów na podstawie listy _items
        for (int i = 0; i < _items.Count; i++)
        {
            UiEditorItem uiEditorItem = Instantiate(UiEditorItemPrefab, PreviewedItemsHolder);
            uiEditorItem.Init(_items[i], this, false, false, null);
        }
    }
}
