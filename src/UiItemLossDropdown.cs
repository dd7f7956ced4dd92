using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Dropdown of a bastion item loss entry. As the category dropdown it picks the bastion tab the
/// loss applies to; as an item dropdown it picks one category of that tab or one item of its
/// categories. The item options list the categories first and then their items, so an index below
/// the category count is a category, as in UiBastionItemLossLabel.
/// </summary>
public class UiItemLossDropdown : MonoBehaviour
{
    public TMP_Dropdown Dropdown;

    private UiBastionItemLossLabel _label;
    private BastionPackChange _itemChanges;
    private BastionItemOrCategoryChange _change;
    private readonly List<Item> _items = new List<Item>();
    private int _categoryCount;

    public void InitCategoryDropdown(UiBastionItemLossLabel label, BastionPackChange itemChanges)
    {
        _label = label;
        _itemChanges = itemChanges;
        _change = null;

        List<string> options = new List<string>();
        BastionItemsTab[] tabs = (BastionItemsTab[])System.Enum.GetValues(typeof(BastionItemsTab));
        for (int i = 0; i < tabs.Length; i++)
        {
            options.Add(tabs[i].ToString());
        }

        SetOptions(options, (int)itemChanges.BastionItemsTab, OnCategoryChanged);
    }

    public void Init(UiBastionItemLossLabel label, BastionBattleConsequencesData consequencesData, BastionPackChange itemChanges, BastionItemOrCategoryChange change)
    {
        _label = label;
        _itemChanges = itemChanges;
        _change = change;

        List<BastionItemPack> categories = EditorSTF.ModData.BastionData.GetItemPacksForTab(itemChanges.BastionItemsTab);
        List<string> options = new List<string>();
        _items.Clear();
        _categoryCount = categories.Count;

        for (int i = 0; i < categories.Count; i++)
        {
            options.Add(LanguageManager.Translate(categories[i].CategoryName));
        }

        // Items unknown to the item database are left out, as when a new entry is added.
        for (int i = 0; i < categories.Count; i++)
        {
            for (int j = 0; j < categories[i].BastionItems.Count; j++)
            {
                Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(categories[i].BastionItems[j].ItemID);
                if (item != null)
                {
                    _items.Add(item);
                    options.Add(LanguageManager.Translate(item.Name));
                }
            }
        }

        SetOptions(options, GetIndexOfChange(), OnItemOrCategoryChanged);
    }

    private int GetIndexOfChange()
    {
        if (_change.IsCategory)
        {
            return _change.Id;
        }

        int itemIndex = _items.FindIndex(x => x.Id == _change.Id);
        return itemIndex >= 0 ? _categoryCount + itemIndex : 0;
    }

    /// <summary>
    /// Picks made for the old tab no longer apply, so they are cleared.
    /// </summary>
    private void OnCategoryChanged(int index)
    {
        BastionItemsTab tab = (BastionItemsTab)index;
        if (tab != _itemChanges.BastionItemsTab)
        {
            _itemChanges.BastionItemsTab = tab;
            _label.ResetItemOrSubcategoryDropdowns();
        }
    }

    /// <summary>
    /// A pick already made by another dropdown of the entry is refused and the old one shown
    /// again.
    /// </summary>
    private void OnItemOrCategoryChanged(int index)
    {
        if (!_label.IsFreeValue(this, index))
        {
            SetOptionsValue(GetIndexOfChange(), OnItemOrCategoryChanged);
            return;
        }

        if (index < _categoryCount)
        {
            _change.IsCategory = true;
            _change.Id = index;
        }
        else if (index - _categoryCount < _items.Count)
        {
            _change.IsCategory = false;
            _change.Id = _items[index - _categoryCount].Id;
        }
    }

    private void SetOptions(List<string> options, int value, UnityEngine.Events.UnityAction<int> onChanged)
    {
        Dropdown.ClearOptions();
        Dropdown.AddOptions(options);
        SetOptionsValue(value, onChanged);
    }

    /// <summary>
    /// The listener is attached after the value is set, so setting it does not count as a pick.
    /// </summary>
    private void SetOptionsValue(int value, UnityEngine.Events.UnityAction<int> onChanged)
    {
        Dropdown.onValueChanged.RemoveAllListeners();
        Dropdown.value = value;
        Dropdown.onValueChanged.AddListener(onChanged);
    }
}
