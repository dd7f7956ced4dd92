/*
 * Edits the dismantle settings of a building in the editor: a time value and a list of items
 * handed back on dismantling. Init pulls the Dismantle component from the building data, binds a
 * generated input field to its DismantleTime and rebuilds one item view per returned item,
 * followed by a drop field. AddItem and RemoveItem change the component's list directly and then
 * call Refresh, which reruns Init so the views always mirror the list.
 */
using System.Collections.Generic;
using static EditorSTF;
using UnityEngine;

public class UiDismantleEditTab : UiEditTab
{
	public Transform DismantleTimeInputHolder;
	public Transform ItemsHolder;
	public UiCraftingItemDropField UiItemDropFieldPrefab;
	public UiCraftingItem UiCraftingItemPrefab;
	
	private DismantleComponentData _dismantleComponent;
	private UiCraftingItemDropField _uiDropField;
	private UiValueInputFieldEditorEdit _uiTimeInputField;

	/// <summary>
	/// Item views made by the last InitItems; every rebuild destroys and replaces them.
	/// </summary>
	private List<UiCraftingItem> _uiItems = new List<UiCraftingItem>();

	public override void Init(BuildingBaseData buildingBaseData)
	{
		base.Init(buildingBaseData);

		// Without a Dismantle component Init stops here, keeping the earlier component reference
		// and leaving the existing views as they are.
		if (_buildingBaseData.HasComponent(BuildingType.Dismantle, out var dismantleComponentDataBase))
		{
			_dismantleComponent = (DismantleComponentData)dismantleComponentDataBase;
		}
		else
		{
			return;
		}

		// The time field is generated once and then reused; later calls only push the component's
		// current DismantleTime into it.
		if (_uiTimeInputField == null)
		{
			_uiTimeInputField =
				EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_dismantleComponent,
					nameof(_dismantleComponent.DismantleTime), DismantleTimeInputHolder) as
					UiValueInputFieldEditorEdit;
			RectTransform rectTransform = _uiTimeInputField.transform as RectTransform;
			rectTransform.SetWidth(310);
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_dismantleComponent, nameof(_dismantleComponent.DismantleTime),
				_uiTimeInputField);
		}

		// The label is set after both branches, so it replaces whatever text the generator put on
		// the field.
		_uiTimeInputField.FieldText.text = "Dismantle time (min)";

		InitItems();
	}

	void InitItems()
	{
		// Unlike the item views, the drop field is created once and kept across rebuilds.
		if (_uiDropField == null)
		{
			_uiDropField = Instantiate(UiItemDropFieldPrefab, ItemsHolder);
			_uiDropField.Init(this);
		}

		for (var i = 0; i < _uiItems.Count; i++)
		{
			Destroy(_uiItems[i].gameObject);
		}

		_uiItems.Clear();

		for (var i = 0; i < _dismantleComponent.ItemsToReturn.Count; i++)
		{
			ItemInfo itemInfo = _dismantleComponent.ItemsToReturn[i];
			var uiCraftingItem = Instantiate(UiCraftingItemPrefab, ItemsHolder);
			uiCraftingItem.Init(itemInfo, this);
			_uiItems.Add(uiCraftingItem);
		}

		// New item views are instantiated as the last children of ItemsHolder, after the reused
		// drop field; moving the drop field last puts it back at the end of the list.
		_uiDropField.transform.SetAsLastSibling();
	}
	
	public void AddItem(Item draggedItem)
	{
		// A dropped item is added with its full MaxStack as the amount, and dropping the same item
		// again adds a separate entry.
		ItemInfo itemData = new ItemInfo()
		{
			Id = draggedItem.Id,
			Amount = draggedItem.MaxStack
		};

		_dismantleComponent.ItemsToReturn.Add(itemData);
		Refresh();
	}

	public void RemoveItem(ItemInfo itemData)
	{
		_dismantleComponent.ItemsToReturn.Remove(itemData);
		Refresh();
	}

	public void Refresh()
	{
		Init(_buildingBaseData);
	}
}
