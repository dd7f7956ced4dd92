/*
 * Row that edits one required item for a move-to-bastion consequence. A dropdown picks an item
 * from the possible list or one of two special "any food" and "any drink" entries, and an input
 * field sets the amount, clamped to the range 1 to 999. Both write straight into the shared
 * ItemInfo, and delete asks the owning window to remove it.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UiMoveToBastionItemSelect : MonoBehaviour
{
	private const int _MIN_ITEMS_COUNT = 1;
	private const int _MAX_ITEMS_COUNT = 999;

	public TMP_Dropdown Dropdown;
	public TMP_InputField InputField;
	
	private ItemInfo _itemData;
	
	private List<int> _selectedItems;
	private List<int> _possibleItems;

	private UiConsequenceEditWindow _controller;

	public void Init(UiConsequenceEditWindow controller, ItemInfo itemData, List<int> selectedItems, List<int> possibleItems)
	{
		_controller = controller;
		_itemData = itemData;
		_possibleItems = possibleItems;
		_selectedItems = selectedItems;
		
		InitDropdown();
		// Passes the stored amount through the same clamp, which corrects an out-of-range amount
		// and fills the field on open.
		OnInputValueChanged(_itemData.Amount.ToString());
	}

	private void InitDropdown()
	{
		List<TMP_Dropdown.OptionData> list = new List<TMP_Dropdown.OptionData>(); 
		
		
		for (int i = 0; i < _possibleItems.Count; i++)
		{
			var possibleItem = StaticTagFinder.ItemDatabase.GetItemRefByItemID(_possibleItems[i]);
			
			TMP_Dropdown.OptionData itemData = new TMP_Dropdown.OptionData()
			{
				text = LanguageManager.Translate(possibleItem.Name)
			};
			
			list.Add(itemData);
		}
		
		// The two special entries are appended last, so they sit at Count-2 and Count-1, and
		// SelectItem relies on that order. With three possible items, indexes 0 to 2 are items, 3
		// is any food and 4 is any drink.
		TMP_Dropdown.OptionData anyFood = new TMP_Dropdown.OptionData()
		{
			text = "Any food"
		};
		TMP_Dropdown.OptionData anyDrink = new TMP_Dropdown.OptionData()
		{
			text = "Any drink"
		};
		
		list.Add(anyFood);
		list.Add(anyDrink);
		
		Dropdown.ClearOptions();
		Dropdown.AddOptions(list);

		if (_itemData.Id == SpecialItemsIds.AnyFoodBastion)
		{
			Dropdown.value = Dropdown.options.Count - 2;
		}
		else if (_itemData.Id == SpecialItemsIds.AnyDrinkBastion)
		{
			Dropdown.value = Dropdown.options.Count - 1;
		}
		else
		{
			// The other options were built in the order of the possible list, so an item's index
			// in that list is its dropdown index.
			Dropdown.value = _possibleItems.IndexOf(_itemData.Id);
		}
		
		Dropdown.onValueChanged.RemoveAllListeners();
		Dropdown.onValueChanged.AddListener(x => { SelectItem(x); });
	}
	
	private void SelectItem(int x)
	{
		if (x == Dropdown.options.Count - 2)
		{
			_itemData.Id = SpecialItemsIds.AnyFoodBastion;
		}
		else if (x == Dropdown.options.Count - 1)
		{
			_itemData.Id = SpecialItemsIds.AnyDrinkBastion;
		}
		else
		{
			_itemData.Id = _possibleItems[x];
		}
	}
	
	public void OnInputValueChanged(string input)
	{
		int value;
		// When parsing fails, the amount is unchanged and the field is rewritten with it. Example:
		// "0" becomes 1 and "5000" becomes 999.
		if (input.TryIntParse(out value))
		{
			if (value < _MIN_ITEMS_COUNT)
			{
				value = _MIN_ITEMS_COUNT;
			}

			if (value > _MAX_ITEMS_COUNT)
			{
				value = _MAX_ITEMS_COUNT;
			}

			_itemData.Amount = value;
		}

		InputField.text = _itemData.Amount.ToString();
	}
	
	public void DeleteClick()
	{
		_controller.RemoveMoveToBastionItemSelect(_itemData);
	}


	public void SelectInputField()
	{
		EditorHotkeysController.IsInputFieldActive = true;
	}

	public void DeselectInputField()
	{
		EditorHotkeysController.IsInputFieldActive = false;
	}
}
