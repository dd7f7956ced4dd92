using System.Collections.Generic;

/// <summary>
/// Item window over a list of random values, such as a lootpack list or a trader stack. The list
/// is kept by reference and rewritten after every add or remove, so edits land in the caller's
/// data. While this window's inventory is active, a double click in the palette adds the item as
/// a double click on the window itself would.
/// </summary>
public class UiListInventoryEditor : UiEditorItemsWindow
{
    private List<RandomValue> _randomValues;
    private EditorInventory _listEditorInventory;

    /// <summary>
    /// Entries with a lootpack id become lootpack tiles, Max above Min a random range and equal
    /// values a fixed amount; entries with Max below Min are left out.
    /// </summary>
    public void Init(List<RandomValue> randomValues)
    {
        _randomValues = randomValues;
        _items = new List<Item>();

        for (int i = 0; i < _randomValues.Count; i++)
        {
            RandomValue randomValue = _randomValues[i];

            if (randomValue.LootpackId != -1)
            {
                _items.Add(StaticTagFinder.ItemDatabase.SpawnLootpackItem(randomValue.LootpackId));
            }
            else if (randomValue.Max > randomValue.Min)
            {
                _items.Add(StaticTagFinder.ItemDatabase.CreateNewRandomItem(randomValue.Id, randomValue.Min, randomValue.Max, 0));
            }
            else if (randomValue.Min == randomValue.Max)
            {
                _items.Add(StaticTagFinder.ItemDatabase.CreateNewItem(randomValue.Id, randomValue.Max));
            }
        }

        InitEditorInventory();
        RefreshContainer();
    }

    public void SetThisInventoryAsActive()
    {
        EditorInventory.SetActiveInventory(_listEditorInventory);
    }

    public override void AddItem(int id, int minAmount, int maxAmount, int lootpackId = -1)
    {
        base.AddItem(id, minAmount, maxAmount, lootpackId);
        UpdateRandomValues();
    }

    public override void RemoveItem(Item item)
    {
        _items.Remove(item);
        UpdateRandomValues();
        RefreshContainer();
        CallOnItemAddedOrRemoved();
    }

    /// <summary>
    /// Hiding the window clears the shared active inventory, so it no longer feeds this list.
    /// </summary>
    private void OnDisable()
    {
        EditorInventory.ResetActiveInventory();
    }

    private void InitEditorInventory()
    {
        if (_listEditorInventory == null)
        {
            _listEditorInventory = new EditorInventory(true);
            _listEditorInventory.OnDoubleClickReceived += AddItemByDoubleClick;
        }

        SetThisInventoryAsActive();
    }

    /// <summary>
    /// Rewrites the caller's list in place from the shown items, in their order.
    /// </summary>
    private void UpdateRandomValues()
    {
        if (_randomValues == null)
        {
            return;
        }

        _randomValues.Clear();
        for (int i = 0; i < _items.Count; i++)
        {
            Item item = _items[i];
            RandomValue randomValue = new RandomValue();
            randomValue.Id = item.Id;

            LootpackItem lootpackItem = item as LootpackItem;
            RandomItem randomItem = item as RandomItem;
            if (lootpackItem != null)
            {
                randomValue.LootpackId = lootpackItem.LootpackId;
                randomValue.Min = 1;
                randomValue.Max = 1;
            }
            else if (randomItem != null)
            {
                randomValue.Min = randomItem.MinAmount;
                randomValue.Max = randomItem.MaxAmount;
            }
            else
            {
                randomValue.Min = item.Amount;
                randomValue.Max = item.Amount;
            }

            _randomValues.Add(randomValue);
        }
    }
}
