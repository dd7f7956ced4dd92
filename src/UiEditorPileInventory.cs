/*
 * Item editor window for the loot of piles or vegetable objects. Init or InitForVegetables reads
 * the RandomValue list of the first speaker, turns each entry into an editor Item, redraws the
 * container and shows the window. Each later add or remove writes the whole item list back into
 * that first speaker's data and asks the properties panel to refresh its label and item palettes.
 * Which data receives the writes depends on which Init ran last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiEditorPileInventory : UiEditorItemsWindow
{
    public Button SaveButton;

    public bool IsWindowOpen
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Set by Init and cleared by InitForVegetables. UpdateItems checks it first, so while it holds
    /// speakers, the pile data receives the writes.
    /// </summary>
    private List<PileObjectSpeaker> _pileSpeakers;
    private List<InteractiveSpeaker> _interactiveSpeakers;
    private List<RandomValue> _randomItems;

    public void Init(List<PileObjectSpeaker> pileSpeakers, bool smallItems = false)
    {
        _pileSpeakers = pileSpeakers;
        _smallItems = smallItems;
        // Only the first speaker's items are read, and an empty list throws here.
        _randomItems = pileSpeakers[0].PileBaseData.Items;
        _items = new List<Item>();
        for (int i = 0; i < _randomItems.Count; i++)
        {
            RandomValue randomItem = _randomItems[i];

            // A LootpackId other than -1 gives a lootpack item, whatever the amounts. Otherwise,
            // Min 2 and Max 5 give a random item ranging from 2 to 5, Min 3 and Max 3 give a fixed
            // item of 3, and Max below Min adds nothing.
            if (randomItem.LootpackId != -1)
            {
                LootpackItem createdItem = StaticTagFinder.ItemDatabase.SpawnLootpackItem(randomItem.LootpackId);
                _items.Add(createdItem);
            }
            else if (randomItem.Max > randomItem.Min)
            {
                RandomItem createdRandomItem = StaticTagFinder.ItemDatabase.CreateNewRandomItem(randomItem.Id, randomItem.Min, randomItem.Max, 0);
                _items.Add(createdRandomItem);
            }
            else if (randomItem.Min == randomItem.Max)
            {
                Item createdItem = StaticTagFinder.ItemDatabase.CreateNewItem(randomItem.Id, randomItem.Max);
                _items.Add(createdItem);
            }
        }
        RefreshContainer();
        gameObject.SetActive(true);
    }

    public void InitForVegetables(List<InteractiveSpeaker> interactiveSpeakers, bool smallItems = false)
    {
        // Same conversion as Init. The first speaker's data must be a VegetableData, because the
        // 'as' cast yields null otherwise.
        VegetableData vegetableData = interactiveSpeakers[0].InteractiveBaseData as VegetableData;
        _interactiveSpeakers = interactiveSpeakers;
        // Cleared so that UpdateItems sends writes to the vegetable data and not to a pile from an
        // earlier Init.
        _pileSpeakers = null;
        _smallItems = smallItems;
        _randomItems = vegetableData.Items;
        _items = new List<Item>();
        for (int i = 0; i < _randomItems.Count; i++)
        {
            RandomValue randomItem = _randomItems[i];

            if (randomItem.LootpackId != -1)
            {
                LootpackItem createdItem = StaticTagFinder.ItemDatabase.SpawnLootpackItem(randomItem.LootpackId);
                _items.Add(createdItem);
            }
            else if (randomItem.Max > randomItem.Min)
            {
                RandomItem createdRandomItem = StaticTagFinder.ItemDatabase.CreateNewRandomItem(randomItem.Id, randomItem.Min, randomItem.Max, 0);
                _items.Add(createdRandomItem);
            }
            else if (randomItem.Min == randomItem.Max)
            {
                Item createdItem = StaticTagFinder.ItemDatabase.CreateNewItem(randomItem.Id, randomItem.Max);
                _items.Add(createdItem);
            }
        }
        RefreshContainer();
        gameObject.SetActive(true);
    }

    public override void AddItem(int id, int minAmount, int maxAmount, int lootpackId = -1)
    {
        // The base class adds the entry; the new list then goes to the speaker data before the
        // container redraws.
        base.AddItem(id, minAmount, maxAmount, lootpackId);
        UpdateItems();
        RefreshContainer();
    }

    public override void RemoveItem(Item item)
    {
        _items.Remove(item);
        UpdateItems();
        RefreshContainer();
    }

    private void UpdateItems()
    {
        if (_pileSpeakers != null && _pileSpeakers.Count > 0)
        {
            _pileSpeakers[0].PileBaseData.UpdateRandomItems(_items);
            EditorSTF.PropertiesPanelController.OnSpeakerDataChangedForRefreshingLabel(_pileSpeakers[0]);
            EditorSTF.UiEditorManager.UiPropertiesPanel.TryRefreshItemPalletes();
        }
        else if (_interactiveSpeakers != null && _interactiveSpeakers.Count > 0)
        {
            VegetableData vegetableData = _interactiveSpeakers[0].InteractiveBaseData as VegetableData;
            vegetableData.UpdateRandomItems(_items);
            EditorSTF.PropertiesPanelController.OnSpeakerDataChangedForRefreshingLabel(_interactiveSpeakers[0]);
            EditorSTF.UiEditorManager.UiPropertiesPanel.TryRefreshItemPalletes();
        }
    }
    
    protected override void InitPreviewItems()
    {
        // Without a holder, nothing happens. Otherwise the preview is rebuilt from scratch: old
        // preview objects are destroyed and the list is cleared, then one preview item is made per
        // entry.
        if(PreviewedItemsHolder == null)
        {
            return;
        }

        for (int i = 0; i < _uiPreviewItems.Count; i++)
        {
            Destroy(_uiPreviewItems[i].gameObject);
        }
        _uiPreviewItems.Clear();

        for (int i = 0; i < _items.Count; i++)
        {
            UiEditorItem newItem = Instantiate(UiEditorItemPrefab, PreviewedItemsHolder);
            newItem.Init(_items[i], this, false, false, null);
            _uiPreviewItems.Add(newItem);
        }
    }
}
