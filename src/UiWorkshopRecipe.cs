/*
 * One recipe entry in a crafting window: a pair of buttons, of which only one is active at a time,
 * with slots for the recipe's output items. Init binds the entry to a controller and recipe,
 * routes both buttons' clicks to one callback and builds the slots, while pointer enter and exit
 * ask that controller to start and stop previewing the recipe. InitAsUpgradableDisabledButton
 * instead shows a non-interactive, greyed-out disabled button and leaves controller and recipe
 * unset, so hovering it does nothing. IsSelected swaps the sprites of both buttons.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiWorkshopRecipe : MonoBehaviour
{
	public Button         EnabledButton;
	public Button         DisabledButton;
	public Sprite         EnabledSpriteDefault;
	public Sprite         EnabledSpriteHighlighted;
	public Sprite         EnabledSpriteSelected;
	public Sprite         DisabledSpriteDefault;
	public Sprite         DisabledSpriteHighlighted;
	public Sprite         DisabledSpriteSelected;
	public Sprite         DisabledButtonSprite;
	public UiTextTooltip  NotAvailableYetTooltip;
	public InventorySlot  UiSlotPrefabBig;
	public InventorySlot  UiSlotPrefabSmall;
	public Transform      ItemsHolder;

	private List<InventorySlot> _uiItems = new List<InventorySlot>();
	private InventorySlot       _spawnnedSlot;
	private Vector2             _smallSize = new Vector2(48f, 48f);
	private Vector2             _bigSize = new Vector2(72f, 72f);
	private bool                isSelected_;
	private RecipeData          _recipeData;
	private UiWindowCraftingObject _controller;
	/// <summary>
	/// Written by every SetItemImages call; Init passes the current value back in, so a preview
	/// flag from an earlier call carries over.
	/// </summary>
	private bool _isPreview = false;

	public bool IsSelected
	{
		get
		{
			return isSelected_;
		}

		set
		{
			// Sprites are reapplied on every set, even when the value is unchanged.
			SetButtonsSprites(value);
			isSelected_ = value;
		}
	}

	public void OnPointerEnter()
	{
		// Both are null until Init runs and stay null after InitAsUpgradableDisabledButton, so
		// hover is ignored in those states.
		if (_controller != null && _recipeData != null)
		{
			_controller.StartPreviewRecipe(_recipeData);
		}
	}

	public void OnPointerExit()
	{
		if (_controller != null && _recipeData != null)
		{
			_controller.StopPreviewRecipe(_recipeData);
		}
	}

	/// <summary>
	/// Turns on specified button, sets as default
	/// For preview of recipe with disabled actions use
	/// </summary>
	public void SetEnabled(bool state)
	{
		// Exactly one of the two buttons is active; both share the same click callback from Init.
		EnabledButton.gameObject.SetActive(state);
		DisabledButton.gameObject.SetActive(!state);
	}

	public void SetItemImages(List<ItemInfo> itemsToDisplay, bool hideAmount = false, bool isPreview = false, bool setAsGrayedOut = false)
	{
		_isPreview = isPreview;

		// Old slots are destroyed first so repeated calls replace the slots rather than adding to
		// them.
		for (int i = 0; i < _uiItems.Count; i++)
		{
			Destroy(_uiItems[i].gameObject);
		}

		_uiItems.Clear();

		// Two or more items use the small slot prefab; one or zero use the big one.
		if (itemsToDisplay.Count > 1)
		{
			_spawnnedSlot = UiSlotPrefabSmall;
		}
		else
		{
			_spawnnedSlot = UiSlotPrefabBig;
		}

		_uiItems = StaticTagFinder.InventoryManager.CreateUiInventorySlots(itemsToDisplay.Count, null, ItemsHolder, _spawnnedSlot, false, true, false);

		// Indexes itemsToDisplay with the slot index, so it relies on getting no more slots than
		// items.
		for (int i = 0; i < _uiItems.Count; i++)
		{
			InventorySlot tempInventorySlotLocal = _uiItems[i];
			bool          hideItemAmount = hideAmount;

			// A count of exactly one is always hidden, even when hideAmount is false: three of an
			// item shows "3", a single item shows no number.
			if (itemsToDisplay[i].Amount == 1)
			{
				hideItemAmount = true;
			}

			tempInventorySlotLocal.HideAmount = hideItemAmount;
			tempInventorySlotLocal.ForceShowDefaultAmount = true;

			tempInventorySlotLocal.SetAndShowItem(
					StaticTagFinder.ItemDatabase.SpawnItemOfID(itemsToDisplay[i].Id, itemsToDisplay[i].Amount), false
				);

			if (setAsGrayedOut)
			{
				tempInventorySlotLocal.SetSaturationMaterial(0f);
			}
		}
	}

	public void Init(UiWindowCraftingObject controller, RecipeData itemRecipe, UnityAction onClick)
	{
		_controller = controller;
		_recipeData = itemRecipe;

		// Removing first keeps a repeated Init from stacking listeners, which would run onClick
		// more than once per click.
		EnabledButton.onClick.RemoveAllListeners();
		EnabledButton.onClick.AddListener(onClick);

		DisabledButton.onClick.RemoveAllListeners();
		DisabledButton.onClick.AddListener(onClick);

		SetItemImages(itemRecipe.Output, false, _isPreview);
	}

	public void InitAsUpgradableDisabledButton(UiWindowCraftingObject controller, RecipeData itemRecipe)
	{
		EnabledButton.onClick.RemoveAllListeners();
		DisabledButton.onClick.RemoveAllListeners();

		// Replacing the whole SpriteState leaves highlighted and pressed sprites unset; only the
		// disabled look matters here.
		DisabledButton.spriteState = new SpriteState()
									 {
										 disabledSprite = DisabledButtonSprite
									 };

		// With interactable off, the button shows the disabledSprite assigned above.
		DisabledButton.interactable = false;
		NotAvailableYetTooltip.enabled = true;

		SetEnabled(false);
		SetItemImages(itemRecipe.Output, false, false, true);
	}

	private void SetButtonsSprites(bool isSelected)
	{
		EnabledButton.image.sprite = isSelected ? EnabledSpriteSelected : EnabledSpriteDefault;
		DisabledButton.image.sprite = isSelected ? DisabledSpriteSelected : DisabledSpriteDefault;

		// When selected, hover and press keep the selected sprite so the look stays fixed; the
		// disabled sprite is the default one either way.
		SpriteState enabledButtonSpriteState = new SpriteState()
		                                       {
			                                       highlightedSprite = isSelected ? EnabledSpriteSelected : EnabledSpriteHighlighted,
			                                       pressedSprite = isSelected ? EnabledSpriteSelected : EnabledSpriteHighlighted,
			                                       disabledSprite = isSelected ? EnabledSpriteDefault : EnabledSpriteDefault
		                                       };

		SpriteState disabledButtonSpriteState = new SpriteState()
		                                        {
			                                        highlightedSprite = isSelected ? DisabledSpriteSelected : DisabledSpriteHighlighted,
			                                        pressedSprite = isSelected ? DisabledSpriteSelected : DisabledSpriteHighlighted,
			                                        disabledSprite = isSelected ? DisabledSpriteDefault : DisabledSpriteDefault
		                                        };

		EnabledButton.spriteState = enabledButtonSpriteState;
		DisabledButton.spriteState = disabledButtonSpriteState;
	}
}
