/*
 * An item grid editor for a rummage loot list. _items holds the displayed Item objects, and
 * _randomItems is the component's RandomValueChance list, which is rebuilt from _items after every
 * add or remove. Init must run first: it loads the list, creates a drop field once and activates
 * an EditorInventory whose double-clicks add items. That inventory is reset when this object is
 * disabled. It also spawns one quantity/chance header label for each row of five items, stacking
 * the labels downward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiRummageInventoryEditor : UiEditorItemsWindow
{
    public Transform DropfieldHolder;
    public UiCraftingItemDropField UiCraftingItemDropFieldPrefab;
    public GameObject TextLabelsQuantityChancePrefab;
    public ScrollRect ItemsScrollRect;

    private UiCraftingItemDropField _uiDropField;
    /// <summary>
    /// Items are grouped in rows of this size, and each row gets one header label.
    /// </summary>
    private int _itemsInColumn = 5;
    private int _lastCheckedRowsCount;
    /// <summary>
    /// This is the position of the next label to spawn. It moves down by _yOffset for each label
    /// added and back up for each label removed.
    /// </summary>
    private Vector2 _startLabelTextPosition = new Vector2(140f, -168f);
    private float _yOffset = -167f;

    private List<RandomValueChance> _randomItems;
    private EditorInventory _rummageEditorInventory;
    private List<GameObject> _textLabelGameObjects = new List<GameObject>();

    private void OnDisable()
    {
        EditorInventory.ResetActiveInventory();
    }

    public void Init(List<RandomValueChance> randomItems)
    {
        _randomItems = randomItems;
        _items = new List<Item>();
        _lastCheckedRowsCount = 0;
        // The label state is reset so that Init rebuilds the labels from zero for the new list.
        _startLabelTextPosition = new Vector2(140f, -168f);
        foreach (GameObject t in _textLabelGameObjects)
        {
            Destroy(t.gameObject);
        }
        _textLabelGameObjects.Clear();

        for (int i = 0; i < _randomItems.Count; i++)
        {
            RandomValue randomValue = _randomItems[i];
            RandomItem loadedItem = StaticTagFinder.ItemDatabase.CreateNewRandomItem(randomValue.Id, randomValue.Min, randomValue.Max);
            loadedItem.Chance = _randomItems[i].Chance;
            _items.Add(loadedItem);
            // Checking after each item grows the labels one row at a time. For example, seven
            // items give two rows, with labels at y -168 and -335.
            CheckRowsCount();
        }

        if (_uiDropField == null)
        {
            _uiDropField = Instantiate(UiCraftingItemDropFieldPrefab, DropfieldHolder);
            _uiDropField.Init(this);

            RectTransform rt = (RectTransform)_uiDropField.transform;
            // The drop field is created only once and fixed at 62 by 62.
            rt.SetWidth(62f);
            rt.SetHeight(62f);
        }

        InitEditorInventory();
        RefreshContainer();
        
        gameObject.SetActive(true);
    }

    private void InitEditorInventory()
    {
        if (_rummageEditorInventory == null)
        {
            _rummageEditorInventory = new EditorInventory(true);
            _rummageEditorInventory.OnDoubleClickReceived += HandleReceivedItem;
        }

        EditorInventory.SetActiveInventory(_rummageEditorInventory);
    }

    public void HandleReceivedItem(Item item)
    {
        // A double-clicked item is added with both its minimum and maximum set to its MaxStack.
        int amount = item.MaxStack;
        AddItem(item.Id, amount, amount);
    }

    public override void AddItem(int id, int minAmount, int maxAmount, int lootpackId = -1)
    {
        if (lootpackId != -1)
        {
            LootpackItem lootpackItem = StaticTagFinder.ItemDatabase.SpawnLootpackItem(lootpackId); 
            _items.Add(lootpackItem);
        }
        else if (minAmount <= maxAmount && maxAmount > 0)
        {
            RandomItem newItem = StaticTagFinder.ItemDatabase.CreateNewRandomItem(id, minAmount, maxAmount);
            newItem.Chance = 100;
            _items.Add(newItem);
        }
        else
        {
            Debug.LogWarning("Can't add item. Wrong input.");
        }


        // The data and the display are rewritten even when nothing was added.
        UpdateRandomItems(_items);
        RefreshContainer();
    }

    public override void RemoveItem(Item item)
    {
        _items.Remove(item);
        UpdateRandomItems(_items);
        RefreshContainer();
    }

    private void CheckRowsCount()
    {
        // For example, 5 items give 1 row and 6 items give 2. A change adds or removes one label
        // per call.
        int rowsCount = (int)Mathf.Ceil((float)_items.Count / _itemsInColumn);
        if (rowsCount > _lastCheckedRowsCount)
        {
            //Spawn label
            SpawnTextLabels();
            _startLabelTextPosition.y += _yOffset;
        }
        else if (rowsCount < _lastCheckedRowsCount)
        {
            //Destroy label 
            int index = _textLabelGameObjects.Count - 1;
            Destroy(_textLabelGameObjects[index].gameObject);
            _textLabelGameObjects.RemoveAt(index);
            _startLabelTextPosition.y -= _yOffset;
        }

        _lastCheckedRowsCount = rowsCount;
    }

    private void SpawnTextLabels()
    {
        GameObject goLabel = Instantiate(TextLabelsQuantityChancePrefab, transform.parent);
        RectTransform goLabelRect = (RectTransform)goLabel.transform;
        goLabelRect.anchoredPosition = _startLabelTextPosition;
        _textLabelGameObjects.Add(goLabel);
    }

    protected override void InitPreviewItems()
    {
        foreach (UiEditorItem t in _uiItems)
        {
            Destroy(t.gameObject);
        }
        _uiItems.Clear();

        for (int i = 0; i < _items.Count; i++)
        {
            // Only instances that are UiEditorItemChance are kept and initialised.
            if (Instantiate(UiEditorItemPrefab, PreviewedItemsHolder) is UiEditorItemChance uiItem)
            {
                _uiItems.Add(uiItem);
                uiItem.Init(_items[i], this, true);
                // _items[i] and _randomItems[i] describe the same entry, because UpdateRandomItems
                // builds one entry per item in the same order.
                uiItem.SetData(_randomItems[i], this);
            }
        }

        // The drop field is moved after the item previews, so it stays at the end of the grid.
        DropfieldHolder.SetAsLastSibling();
        CheckRowsCount();
        TryToRestoreSingleScrollRectPosition(ItemsScrollRect);
    }

    private void UpdateRandomItems(List<Item> items)
    {
        // This clears and refills the list that was passed to Init, so the component's ItemsToDraw
        // is updated in place.
        _randomItems.Clear();
        for (int i = 0; i < items.Count; i++)
        {
            RandomValueChance loadedItem = new RandomValueChance();

            loadedItem.Id = items[i].Id;
            if (items[i] is RandomItem)
            {
                loadedItem.Min = ((RandomItem)items[i]).MinAmount;
                loadedItem.Max = ((RandomItem)items[i]).MaxAmount;
                loadedItem.Chance = ((RandomItem)items[i]).Chance;
            }
            else
            {
                // Items that are not RandomItem, such as lootpack items, store their Amount as
                // both bounds and keep the default chance.
                loadedItem.Min = items[i].Amount;
                loadedItem.Max = items[i].Amount;
            }

            _randomItems.Add(loadedItem);
        }
    }
}
