/*
 * Edits which items an eating place offers and whether it shows buttons. Init binds a generated
 * toggle to ShowButtons, rebuilds one view per item id in AvailableItems plus a trailing drop
 * field, and makes this tab's own editor inventory the active one until the tab is disabled. Items
 * arrive through AddItem, either from the drop field or from a double click in that inventory.
 * Adding and removing edit AvailableItems and then rebuild only the item views.
 */
using System.Collections.Generic;
using static EditorSTF;
using UnityEngine;

public class UiEatingPlaceEditTab : UiEditTab
{
	public Transform ContentHolder;
	public Transform ShowButtonToggleHolder;

	public UiCraftingItemDropField UiItemDropFieldPrefab;
	public UiCraftingItem UiItemPrefab;

	private UiValueEditorEdit _uiShowButtonToggle;

	private EatingComponentData _eatingComponent;
	/// <summary>
	/// Created on the first Init and then kept; its double-click handler is subscribed only at
	/// creation, so it is never added twice.
	/// </summary>
	private EditorInventory _eatingPlaceInventory;

	private List<GameObject> _uiObjects = new List<GameObject>();

	public override void Init(BuildingBaseData buildingBaseData)
	{
		base.Init(buildingBaseData);

		if (_buildingBaseData.HasComponent(BuildingType.EatingPlace, out var eatingComponentDataBase))
		{
			_eatingComponent = (EatingComponentData)eatingComponentDataBase;
		}

		if (_uiShowButtonToggle == null)
		{
			_uiShowButtonToggle = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_eatingComponent,
				nameof(_eatingComponent.ShowButtons), ShowButtonToggleHolder);
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_eatingComponent, nameof(_eatingComponent.ShowButtons),
				_uiShowButtonToggle);
		}

		InitItems();
		InitEditorInventory();
	}

	private void InitEditorInventory()
	{
		if (_eatingPlaceInventory == null)
		{
			_eatingPlaceInventory = new EditorInventory(true);
			_eatingPlaceInventory.OnDoubleClickReceived += DoubleClickedItemReceiveHandler;
		}

		EditorInventory.SetActiveInventory(_eatingPlaceInventory);
	}
	
	void DoubleClickedItemReceiveHandler(Item item)
	{
		AddItem(item);
	}
	
	/// <summary>
	/// Hands the active inventory back when the tab is hidden, undoing the SetActiveInventory call
	/// made in Init.
	/// </summary>
	private void OnDisable()
	{
		EditorInventory.ResetActiveInventory();
	}

	void InitItems()
	{
		// This list holds both the item views and the drop field, so all of them are destroyed and
		// recreated, with the drop field added last.
		for (var i = 0; i < _uiObjects.Count; i++)
		{
			Destroy(_uiObjects[i]);
		}

		_uiObjects.Clear();

		for (var i = 0; i < _eatingComponent.AvailableItems.Count; i++)
		{
			int itemInfo = _eatingComponent.AvailableItems[i];
			var uiCraftingItem = Instantiate(UiItemPrefab, ContentHolder);
			uiCraftingItem.Init(itemInfo, this);
			_uiObjects.Add(uiCraftingItem.gameObject);
		}

		var itemDropField = Instantiate(UiItemDropFieldPrefab, ContentHolder);
		itemDropField.Init(this);
		_uiObjects.Add(itemDropField.gameObject);
	}

	public void AddItem(Item draggedItem)
	{
		// Ids are kept unique: dropping an item already on the list only refreshes the views.
		if (!_eatingComponent.AvailableItems.Contains(draggedItem.Id))
		{
			_eatingComponent.AvailableItems.Add(draggedItem.Id);
		}

		Refresh();
	}

	void Refresh()
	{
		InitItems();
	}

	public void RemoveItem(ItemInfo itemData)
	{
		if (_eatingComponent.AvailableItems.Contains(itemData.Id))
		{
			_eatingComponent.AvailableItems.Remove(itemData.Id);
		}

		EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();
		Refresh();
	}
}
