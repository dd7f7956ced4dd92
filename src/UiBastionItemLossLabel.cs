/*
 * Holds one item-loss entry, a BastionPackChange, inside a battle consequence. It shows a category
 * dropdown, one dropdown per chosen item or category, value inputs and two checkboxes. Dropdown
 * indices cover the bastion tab's item packs first, then every item in those packs, so the total
 * is the pack count plus all of their items. Every edit changes the data and calls Refresh, which
 * re-runs Init. Deleting the entry asks the parent tab to rebuild all labels.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class UiBastionItemLossLabel : MonoBehaviour
{
    private UiBastionEditorTabBattleSettings _controller;
    private BastionBattleConsequencesData _consequencesData;
    private BastionPackChange _itemChanges;
    private UiItemLossDropdown _categoryDropdown;
    public Transform DropdownsHolder;
    public Button AddItemButton;
    private List<UiItemLossDropdown> _itemOrCategoryDropdowns = new List<UiItemLossDropdown>();
    public UiItemLossDropdown DropdownPrefab;
    private UiValueEditorEdit[] _uiValues;
    public Transform InputsHolder;
    private int _inputsWidth = 255;
    public UiCheckboxEditorEdit UiCheckboxEditorEditPrefab;
    private UiCheckboxEditorEdit _uiAddLossAtBattleTick;
    private UiCheckboxEditorEdit _uiAddLossAfterBattle;

    public void Init(UiBastionEditorTabBattleSettings controller, BastionBattleConsequencesData consequencesData, BastionPackChange itemchanges)
    {
        _controller = controller;
        _consequencesData = consequencesData;
        _itemChanges = itemchanges;
        InitDropdowns();
        InitInputs();
    }

    /// <summary>
    /// True when no dropdown other than the given one already uses this index, so a dropdown can
    /// keep its own value.
    /// </summary>
    public bool IsFreeValue(UiItemLossDropdown lossDropdown, int value)
    {
        List<UiItemLossDropdown> dropdowns = new List<UiItemLossDropdown>(_itemOrCategoryDropdowns);
        dropdowns.Remove(lossDropdown);

        return !dropdowns.Exists(x => x.Dropdown.value == value);
    }

    /// <summary>
    /// Returns the lowest index not used by any dropdown. It also returns 0 when all indices are
    /// taken.
    /// </summary>
    public int GetFirstFreeDropdownIndex()
    {
        int maxCount = GetMaxItemsAndSubcategoriesCount();
        for (int i = 0; i < maxCount; i++)
        {
            if (!_itemOrCategoryDropdowns.Exists(x => x.Dropdown.value == i))
            {
                return i;
            }
        }

        return 0;
    }

    private void InitInputs()
    {
        if (_uiValues == null)
        {
            _uiValues = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_itemChanges, InputsHolder, null, null, ValueEditorEditType.Bastion, new string[1] { "BastionBattleSettings" });
            for(int i=0; i< _uiValues.Length; i++)
            {
                (_uiValues[i].transform as RectTransform).SetWidth(_inputsWidth);
            }
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_itemChanges, _uiValues, new string[1] { "BastionBattleSettings" });
        }

        if(_uiAddLossAtBattleTick == null)
        {
            _uiAddLossAtBattleTick = Instantiate(UiCheckboxEditorEditPrefab, InputsHolder);
            // Both checkboxes edit the single AddLossAtBattleTick flag: the first shows it, the
            // second shows its inverse. Because each toggle sets the flag and refreshes, exactly
            // one of the two is ticked.
            _uiAddLossAtBattleTick.SetAction(delegate (bool x) { SetUseValueAsIcon(x); }, "Add loss at battle tick", _itemChanges.AddLossAtBattleTick);
        }
        else
        {
            _uiAddLossAtBattleTick.SetToggle(_itemChanges.AddLossAtBattleTick);
        }

        if (_uiAddLossAfterBattle == null)
        {
            _uiAddLossAfterBattle = Instantiate(UiCheckboxEditorEditPrefab, InputsHolder);
            _uiAddLossAfterBattle.SetAction(delegate (bool x) { SetLossAfterBattle(x); }, "Add loss after battle",! _itemChanges.AddLossAtBattleTick);
        }
        else
        {
            _uiAddLossAfterBattle.SetToggle(!_itemChanges.AddLossAtBattleTick);
        }
    }

    private void SetUseValueAsIcon(bool state)
    {
        _itemChanges.AddLossAtBattleTick = state;
        Refresh();
    }

    private void SetLossAfterBattle(bool state)
    {
        _itemChanges.AddLossAtBattleTick =! state;
        Refresh();
    }

    public void AddItemClick()
    {
        BastionItemOrCategoryChange newItemOrCategory = new BastionItemOrCategoryChange();
        if(_itemChanges.ItemOrCategoryChanges == null)
        {
            _itemChanges.ItemOrCategoryChanges = new List<BastionItemOrCategoryChange>();
        }

        // Indices below the category count refer to packs, so a free index in that range becomes a
        // category change with that index as its Id.
        int firstFreeDropdown = GetFirstFreeDropdownIndex();
        List<BastionItemPack> catgories = EditorSTF.ModData.BastionData.GetItemPacksForTab(_itemChanges.BastionItemsTab);
        int categoryCount = catgories.Count;
        List<Item> itemsRef = new List<Item>();

        for (int i = 0; i < catgories.Count; i++)
        {
            for (int j = 0; j < catgories[i].BastionItems.Count; j++)
            {
                Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(catgories[i].BastionItems[j].ItemID);
                if (item != null)
                {
                    itemsRef.Add(item);
                }
            }
        }

        if (firstFreeDropdown < categoryCount)
        {
            newItemOrCategory.IsCategory = true;
            newItemOrCategory.Id = firstFreeDropdown;
        }
        else
        {
            newItemOrCategory.IsCategory = false;

            // Otherwise the change becomes an item. It takes the Id of the last item in pack order
            // that is not already used as an item change, because the loop has no break. If every
            // item is used, the Id keeps its default value.
            for (int i = 0; i < itemsRef.Count; i++)
            {
                if (!_itemChanges.ItemOrCategoryChanges.Exists(
                    x => x.Id == itemsRef[i].Id && !x.IsCategory))
                {
                    newItemOrCategory.Id = itemsRef[i].Id;
                }
            }
        }

        _itemChanges.ItemOrCategoryChanges.Add(newItemOrCategory);

        Refresh();
    }

    private void InitDropdowns()
    {
        // The category dropdown is created once and only re-initialised. The per-entry dropdowns
        // below are destroyed and rebuilt on every refresh.
        if(_categoryDropdown == null)
        {
            _categoryDropdown = Instantiate(DropdownPrefab, DropdownsHolder);
        }
        _categoryDropdown.InitCategoryDropdown(this, _itemChanges);

        for(int i = 0; i < _itemOrCategoryDropdowns.Count; i++)
        {
            Destroy(_itemOrCategoryDropdowns[i].gameObject);
        }

        _itemOrCategoryDropdowns.Clear();

        if(_itemChanges.ItemOrCategoryChanges != null)
        {
            for (int i = 0; i < _itemChanges.ItemOrCategoryChanges.Count; i++)
            {
                BastionItemOrCategoryChange newItemOrChange = _itemChanges.ItemOrCategoryChanges[i];
                UiItemLossDropdown dropdown = Instantiate(DropdownPrefab, DropdownsHolder);
                dropdown.Init(this, _consequencesData, _itemChanges, newItemOrChange);
                _itemOrCategoryDropdowns.Add(dropdown);
            }
        }

        // Hides the add button once every pack and item has a dropdown. For example, two packs
        // holding 3 and 4 items allow 2 + 3 + 4 = 9 dropdowns.
        AddItemButton.gameObject.SetActive(_itemOrCategoryDropdowns.Count < GetMaxItemsAndSubcategoriesCount());
        AddItemButton.transform.SetAsLastSibling();
    }

    private int GetMaxItemsAndSubcategoriesCount()
    {
        List<BastionItemPack> categories = EditorSTF.ModData.BastionData.GetItemPacksForTab(_itemChanges.BastionItemsTab);

        int i = categories.Count;
        for (int j = 0; j < categories.Count; j++)
        {
            i += categories[j].BastionItems.Count;
        }

        return i;
    }

    public void Refresh()
    {
        Init(_controller, _consequencesData, _itemChanges);
    }

    public void DeleteClick()
    {
        // Removes the entry only after confirmation. The parent's Refresh then destroys and
        // rebuilds every loss label, this one included.
        StaticTagFinder.UiWindowDecision.Init(delegate
        {
            _consequencesData.ItemChanges.Remove(_itemChanges);
            _controller.Refresh();
        }, "Are you sure you want to delete this? (It cannot be undone)");
    }

    public void ResetItemOrSubcategoryDropdowns()
    {
        // Clears the chosen items and categories, for instance after the category dropdown
        // changes, then rebuilds the dropdowns.
        _itemChanges.ItemOrCategoryChanges?.Clear();
        Refresh();
    }
}
