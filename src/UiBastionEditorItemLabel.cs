/*
 * Builds and updates one editor row for a single bastion item inside a pack. Init stores the
 * controller, item, pack and tab, shows the row number, fills the item slots, builds the input
 * fields and then sets which toggles can be used. Every widget is created once, the first time it
 * is needed, and updated in place on later calls, so SetInputs can run again after any toggle
 * change. Dropping an item into a slot, or removing one, writes an item ID into the BastionItem
 * (-1 means empty) and asks the controller to refresh. The Victualling tab shows only the base
 * item slot, with read-only feed and drink values and amount fields; other tabs also show broken
 * and dependent slots and the value and strength/armour checkboxes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static EditorSTF;

public class UiBastionEditorItemLabel : MonoBehaviour, IEditorItemContaier, IPointerClickHandler
{
	// eventlistener for checking if label was clicket
	public event Action<UiCraftingRecipe> OnSingleLeftClick;

	// ( editor only )
	public TextMeshProUGUI IndexText;

	// prefab
	public UiCraftingItem UiCraftingItemPrefab;

	// main data from this label
	private BastionItemsTab _tab;
	private UiBastionEditorTabBastionItems _controller;
	private BastionItem _bastionItem;
	private BastionItemPack _pack;
	/// <summary>
	/// Worked out on every read by finding the item in the pack's list, so it follows removals and
	/// reordering; it is -1 if the item is no longer in the pack.
	/// </summary>
	private int _index { get { return _pack.BastionItems.IndexOf(_bastionItem); } }

	// used for display item ui
	public Transform BaseItemHolder;
	public Transform BrokenItemHolder;
	public Transform DependentItemHolder;
	public UiCraftingItemDropField UiBaseItemDropField;
	public UiCraftingItemDropField UiBrokenItemDropField;
	public UiCraftingItemDropField UiDependentItemDropField;
	private UiCraftingItem _uiBaseItem;
	private UiCraftingItem _uiBrokenItem;
	private UiCraftingItem _uiDependentItem;

	// used with items that are Victualling type
	public UiBastionTextLabel UiBastionTextLabelPrefab;
	private UiBastionTextLabel _uiFeedValue;
	private UiBastionTextLabel _uiDrinkValue;

	// main input field and checkbox holders
	public Transform ValueHolder;
	private UiValueEditorEdit _uiValueEdit;
	public Transform BaseCheckboxesHolder;
	private UiValueEditorEdit _uiAddValueToStrength;
	private UiValueEditorEdit _uiAddValueToArmour;
	private UiValueEditorEdit _uiValueItemDependent;
	public Transform AmountValuesHolder;
	private UiValueEditorEdit _uiStartAmount;
	private UiValueEditorEdit _uiMaxAmount;
	public Transform AdditionalCheckboxesHolder;
	private UiValueEditorEdit _uiMultiplyMaxAmountByDefenders;
	private UiValueEditorEdit _uiCountWoundedDefenders;
    private UiValueEditorEdit _uiMaxAmountIsItemDependent;

    public void OnPointerClick ( PointerEventData eventData )
	{
		if ( eventData.button == PointerEventData.InputButton.Left && OnSingleLeftClick != null )
		{
		}
	}

	// only used when creating Ui label
	public void Init(UiBastionEditorTabBastionItems controller, BastionItem item, BastionItemPack pack, BastionItemsTab tab, bool initAsEmpty = false)
	{
		_controller = controller;
		_bastionItem = item;
		_pack = pack;
		_tab = tab;

		// Shown as 1-based: the third item in the pack has IndexOf 2, so the label reads "#3".
		IndexText.text = $"#{_index + 1}";

        SetItems();
        SetInputs();
        // Must come after SetInputs, because it calls SetInteractable on fields that SetInputs
        // creates.
        RefreshTogglesInteractivity();
    }

	public void AddItem ( Item item, BastionItemEditorType type )
	{
		// Writes the dropped item's Id into the slot that matches type. Any other type changes no
		// ID but still triggers a refresh.
		if ( type == BastionItemEditorType.Base )
		{
			_bastionItem.ItemID = item.Id;
		}
		else if ( type == BastionItemEditorType.Broken )
		{
			_bastionItem.BrokenItemId = item.Id;
		}
        else if (type == BastionItemEditorType.Dependent)
        {
            _bastionItem.DependentItemId = item.Id;

        }

        OnItemRemovedOrAdded();
    }

	//IEditorItemContaier
	public void AddItem ( Item draggedItem, bool isOutput )
	{
		OnItemRemovedOrAdded();
	}

	public void RemoveItem(BastionItemEditorType type)
	{
		if ( type == BastionItemEditorType.Base )
		{
			// -1 marks an empty slot, so the item lookup in SetItems finds nothing and the drop
			// field is shown again.
			_bastionItem.ItemID = -1;
		}
		else if ( type == BastionItemEditorType.Broken )
		{
			_bastionItem.BrokenItemId = -1;
		}
        else if (type == BastionItemEditorType.Dependent)
        {
            _bastionItem.DependentItemId = -1;
            // Both item-dependent flags are cleared with the dependent item, since their toggles
            // can only be used while a dependent item exists.
            _bastionItem.MaxAmountIsItemDependent = false;
            _bastionItem.ValueIsItemDependent = false;

        }

        OnItemRemovedOrAdded();
	}

	//IEditorItemContaier
	public void RefreshContainer()
	{

	}

	//IEditorItemContaier
	public void RemoveItem ( Item item )
	{
	}

	//IEditorItemContaier
	public void AddItem ( int id, int minAmount, int maxAmount, int lootpackId = -1 )
	{
	}

	private void OnItemRemovedOrAdded()
	{
		_controller.Refresh();
	}

	public void DeleteClick()
	{
		// The delegate passed to the decision window removes this item from the pack and refreshes
		// the controller; the removal itself does not happen here.
		StaticTagFinder.UiWindowDecision.Init ( delegate
		{
			_pack.BastionItems.Remove ( _bastionItem );
			_controller.Refresh();

		}, "Are you sure you want to delete this? (It cannot be undone)" );
	}

	private void SetBaseItem()
	{
		UiBaseItemDropField.Init ( this, BastionItemEditorType.Base );

		Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID ( _bastionItem.ItemID );
		// The drop field and the item view are always shown as opposites: the drop field is
		// visible only when the ID resolves to no item.
		UiBaseItemDropField.gameObject.SetActive ( item == null );

		if ( _uiBaseItem == null )
		{
			_uiBaseItem = Instantiate ( UiCraftingItemPrefab, BaseItemHolder );
			// The close button is hidden only on the base item view; the broken and dependent
			// views keep theirs.
			_uiBaseItem.CloseButton.gameObject.SetActive ( false );
		}

		_uiBaseItem.Init ( _bastionItem.ItemID, this, BastionItemEditorType.Base );
		_uiBaseItem.gameObject.SetActive ( item != null );
	}

	private void SetItems()
	{
		SetBaseItem();

		// Victualling rows have only a base item, so the broken and dependent views and drop
		// fields are never created for them.
		if ( _tab == BastionItemsTab.Victualling )
		{
			return;
		}

		UiBrokenItemDropField.Init ( this, BastionItemEditorType.Broken );
		UiDependentItemDropField.Init ( this, BastionItemEditorType.Dependent );

		if ( _uiBrokenItem == null )
		{
			_uiBrokenItem = Instantiate ( UiCraftingItemPrefab, BrokenItemHolder );
		}

		if ( _uiDependentItem == null )
		{
			_uiDependentItem = Instantiate ( UiCraftingItemPrefab, DependentItemHolder );
		}

		Item item = null;

		// broken item
		item = StaticTagFinder.ItemDatabase.GetItemRefByItemID ( _bastionItem.BrokenItemId );
		// Same show/hide rule as the base slot, applied to the broken item ID.
		UiBrokenItemDropField.gameObject.SetActive ( item == null );
		_uiBrokenItem.gameObject.SetActive ( item != null );
		_uiBrokenItem.Init ( _bastionItem.BrokenItemId, this, BastionItemEditorType.Broken );

        // dependent item
        item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(_bastionItem.DependentItemId);
        UiDependentItemDropField.gameObject.SetActive(item == null);
        _uiDependentItem.gameObject.SetActive(item != null);
        _uiDependentItem.Init(_bastionItem.DependentItemId, this, BastionItemEditorType.Dependent);
    }

	/// <summary>
	/// Each field follows one pattern: create it the first time, update it from the item on later
	/// calls. Later steps depend on the fields existing.
	/// </summary>
	private void SetBaseInputs()
	{
		if ( _uiValueEdit == null)
		{
			_uiValueEdit = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "Value", ValueHolder, null, null, ValueEditorEditType.BastionItem);
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "Value", _uiValueEdit );
		}

		if ( _uiAddValueToStrength == null )
		{
			// Bound to AddValueToArmour on purpose; the strength checkbox is set below to show
			// that flag's negation.
			_uiAddValueToStrength = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "AddValueToArmour", BaseCheckboxesHolder, null, null, ValueEditorEditType.Default );
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "AddValueToArmour", _uiAddValueToStrength );
		}

		UiCheckboxEditorEdit strengthCheckbox = _uiAddValueToStrength as UiCheckboxEditorEdit;
		// The two checkboxes act as a pair over one bool, with exactly one of them checked. For
		// example, AddValueToArmour false leaves strength checked and armour unchecked.
		strengthCheckbox.SetAction ( SetAddValueToStrength, "Add value to strength", !_bastionItem.AddValueToArmour  );

		if ( _uiAddValueToArmour == null )
		{
			_uiAddValueToArmour = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "AddValueToArmour", BaseCheckboxesHolder, null, null, ValueEditorEditType.Default );
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "AddValueToArmour", _uiAddValueToArmour );
		}

		UiCheckboxEditorEdit armourCheckbox = _uiAddValueToArmour as UiCheckboxEditorEdit;
		armourCheckbox.SetAction ( SetAddValueToArmour, "Add value to armour",_bastionItem.AddValueToArmour );

        if (_uiValueItemDependent == null)
        {
            _uiValueItemDependent = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_bastionItem, "ValueIsItemDependent", BaseCheckboxesHolder, null, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_bastionItem, "ValueIsItemDependent", _uiValueItemDependent);
        }

        if ( _uiStartAmount == null)
		{
			_uiStartAmount = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "StartAmount", AmountValuesHolder, null, null, ValueEditorEditType.BastionItem );
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "StartAmount", _uiStartAmount );
		}

		if ( _uiMaxAmount == null )
		{
			_uiMaxAmount = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "MaxAmount", AmountValuesHolder, null, null, ValueEditorEditType.BastionItem );
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "MaxAmount", _uiMaxAmount );
		}

		if ( _uiMultiplyMaxAmountByDefenders == null )
		{
			// Only this field gets a change callback, so changing it can clear
			// CountWoundedDefenders and update whether that toggle can be used.
			_uiMultiplyMaxAmountByDefenders = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "MultiplyMaxAmountByDefenders", AdditionalCheckboxesHolder, OnMultiplyMxAmountByDefendersChanged, null, ValueEditorEditType.Default );
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "MultiplyMaxAmountByDefenders", _uiMultiplyMaxAmountByDefenders );
		}

		if ( _uiCountWoundedDefenders == null )
		{
			_uiCountWoundedDefenders = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "CountWoundedDefenders", AdditionalCheckboxesHolder, null, null, ValueEditorEditType.Default );
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "CountWoundedDefenders", _uiCountWoundedDefenders );
		}

        if (_uiMaxAmountIsItemDependent == null)
        {
            _uiMaxAmountIsItemDependent = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_bastionItem, "MaxAmountIsItemDependent", AdditionalCheckboxesHolder, null, null, ValueEditorEditType.Default);
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_bastionItem, "MaxAmountIsItemDependent", _uiMaxAmountIsItemDependent);
        }
    }

	/// <summary>
	/// Places the same defender checkboxes under BaseCheckboxesHolder and the amount fields under
	/// ValueHolder, so the victualling layout differs from the base one.
	/// </summary>
	private void SetVictuallingInputs()
	{
		if ( _uiMultiplyMaxAmountByDefenders == null )
		{
			_uiMultiplyMaxAmountByDefenders = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "MultiplyMaxAmountByDefenders", BaseCheckboxesHolder, OnMultiplyMxAmountByDefendersChanged, null, ValueEditorEditType.Default );
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "MultiplyMaxAmountByDefenders", _uiMultiplyMaxAmountByDefenders );
		}

		if ( _uiCountWoundedDefenders == null )
		{
			_uiCountWoundedDefenders = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "CountWoundedDefenders", BaseCheckboxesHolder, null, null, ValueEditorEditType.Default );
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "CountWoundedDefenders", _uiCountWoundedDefenders );
		}

		if ( _uiFeedValue == null)
		{
			_uiFeedValue = Instantiate ( UiBastionTextLabelPrefab, ValueHolder );
		}

		if ( _uiDrinkValue == null)
		{
			_uiDrinkValue = Instantiate ( UiBastionTextLabelPrefab, ValueHolder );
		}

		// Finds the property data for the base item; if none matches, food and drink stay null and
		// both labels are hidden.
		ItemPropertiesBaseData item = EditorSTF.ModData.ItemPropertiesData.Find ( x => _bastionItem.ItemID == x.Id );

		ItemComponentFood food = null;
		ItemComponentDrink drink = null;

		if ( item != null )
		{
			if ( item.HasComponent( ItemComponentType.Drink ) )
			{
				// The component is only read if HasComponent reports it; a component that fails
				// the cast leaves the value null, and its label is hidden.
				drink = item.Components.Find ( x => x.ComponentType == ItemComponentType.Drink ) as ItemComponentDrink;
			}
			if ( item.HasComponent ( ItemComponentType.Food ) )
			{
				food = item.Components.Find ( x => x.ComponentType == ItemComponentType.Food ) as ItemComponentFood;
			}
		}

		if ( food != null )
		{
			_uiFeedValue.gameObject.SetActive ( true );
			_uiFeedValue.Init ( "Feed value", food.FeedValue.ToString() );
		}
		else
		{
			_uiFeedValue.gameObject.SetActive ( false );
		}

		if ( drink != null )
		{
			_uiDrinkValue.gameObject.SetActive ( true );
			// Drink shows ThirstRegen, while food shows FeedValue; both are read-only text labels,
			// not editable fields.
			_uiDrinkValue.Init ( "Drink value", drink.ThirstRegen.ToString() );
		}
		else
		{
			_uiDrinkValue.gameObject.SetActive ( false );
		}

		if ( _uiStartAmount == null )
		{
			_uiStartAmount = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "StartAmount", ValueHolder, null, null, ValueEditorEditType.BastionItem );
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "StartAmount", _uiStartAmount );
		}

		if ( _uiMaxAmount == null )
		{
			_uiMaxAmount = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField ( _bastionItem, "MaxAmount", ValueHolder, null, null, ValueEditorEditType.BastionItem );
		}
		else
		{
			EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi ( _bastionItem, "MaxAmount", _uiMaxAmount );
		}
	}
	

	private void SetInputs()
	{
		// Branches on the tab this row was created with; the tab never changes after Init.
		if ( _tab == BastionItemsTab.Victualling )
		{
			SetVictuallingInputs();
		}
		else
		{
			SetBaseInputs();
		}
	}

	private void SetAddValueToStrength( bool state )
	{
		// Checking strength sets AddValueToArmour to false. SetInputs then redraws both
		// checkboxes, so the armour box turns unchecked.
		_bastionItem.AddValueToArmour = !state;

		SetInputs();
	}

	private void SetAddValueToArmour ( bool state )
	{
		_bastionItem.AddValueToArmour = state;

		SetInputs();
	}

	private void OnMultiplyMxAmountByDefendersChanged ()
	{
		// Counting wounded defenders only applies while multiplying by defenders, so switching
		// multiply off also clears it.
		if ( _bastionItem.MultiplyMaxAmountByDefenders == false )
		{
			_bastionItem.CountWoundedDefenders = false;
		}

		SetInputs();
		// Runs after SetInputs so that the wounded toggle is enabled or disabled to match the new
		// MultiplyMaxAmountByDefenders value.
		RefreshTogglesInteractivity(); 
	}

    private void RefreshTogglesInteractivity()
    {
        Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(_bastionItem.DependentItemId);

		// The item-dependent toggles exist only on non-Victualling tabs; they can be used only
		// while DependentItemId resolves to an item.
		if ( _tab != BastionItemsTab.Victualling )
		{
			_uiValueItemDependent.SetInteractable(item != null);
			_uiMaxAmountIsItemDependent.SetInteractable(item != null);
		}

		_uiCountWoundedDefenders.SetInteractable ( _bastionItem.MultiplyMaxAmountByDefenders );
    }
}
