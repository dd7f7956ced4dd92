/*
 * Shows and edits the dormitory's bed recipe: its ingredients, a drop field for adding more, and
 * the production time. Every change is written to the recipe data, and then Init rebuilds the
 * whole view from that data. The controlling dormitory tab is kept so these reruns of Init can
 * pass it again.
 */
using static EditorSTF;
using TMPro;
using UnityEngine;

public class UiDormitoryRecipe : UiCraftingRecipe
{
	private const float _MIN_PROD_T = 1;
	private const float _MAX_PROD_T = 9999;

	private UiDormitoryEditTab _dormitoryController;

	public void Init(RecipeData recipeData, UiDormitoryEditTab controller)
	{
		_dormitoryController = controller;
		_recipe = recipeData;

		ClearAll();

		if (recipeData.Ingredients.Count > 0)
		{
			for (var i = 0; i < recipeData.Ingredients.Count; i++)
			{
				var uiCraftingItem = Instantiate(UiCraftingItemPrefab, IngredientsHolder);
				uiCraftingItem.Init(recipeData.Ingredients[i], this, this);
				_uiCraftingItems.Add(uiCraftingItem);
			}
		}

		// Created after the ingredient views so the drop field sits at the end of
		// IngredientsHolder.
		_uiDropFieldInput = Instantiate(UiCraftingItemDropFieldPrefab, IngredientsHolder);
		_uiDropFieldInput.Init(this);

		UiProductionTimeActiveCraftingInputField.text = recipeData.ProductionTime.ToString();

		InitInventory();
	}

	/// <summary>
	/// The inventory is reinitialised either way; only switching expansion off also resets the
	/// active editor inventory.
	/// </summary>
	public void HandleInventoryState(bool activate)
	{
		InitInventory();

		if (!activate)
		{
			EditorInventory.ResetActiveInventory();
		}
	}
	
	
	public override void RemoveItem(ItemInfo itemInfo)
	{
		_recipe.RemoveItemInfo(itemInfo);
		Init(_recipe, _dormitoryController);

		OnItemRemovedOrAdded();
	}

	/// <summary>
	/// Parsed times are clamped to 1–9999, so 0.5 becomes 1. Text that does not parse leaves the
	/// time as it was, and Init rewrites the field from the recipe in both cases.
	/// </summary>
	public override void UpdateProductionTime(string input)
	{
		if (input.TryFloatParse(out var value))
		{
			if (value < _MIN_PROD_T)
			{
				value = _MIN_PROD_T;
			}

			if (value > _MAX_PROD_T)
			{
				value = _MAX_PROD_T;
			}

			_recipe.ProductionTime = value;
		}
		
		Init(_recipe, _dormitoryController);
	}

	protected override void OnItemRemovedOrAdded()
	{
		EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();
	}
}
