/*
 * Describes a crafting recipe: ingredient and output item lists, preparation and production times,
 * a description, and a chosen substitute for each ingredient. Each ingredient becomes a
 * SingleIngredient slot, built lazily when LootpackIngredients is read; a lootpack ingredient
 * expands into every craftable item of that pack, and the slot's CurrentIngredientIndex picks one
 * of them. The selected-ingredient accessors read those slots, while ApplyRecipeOnInventory and
 * the comparison methods work on the raw Ingredients and Output lists. Instances are built from an
 * ItemRecipe, another RecipeData or a save row.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RecipeData
{
	public List<ItemInfo> Ingredients = new List<ItemInfo>();
	public List<ItemInfo> Output = new List<ItemInfo>();
	public float PreparationTime;
	public float ProductionTime = 10;

	public string Description;
	public bool ItemDescription = true;

	/// <summary>
	/// Built lazily from Ingredients and not serialized; a save game keeps the substitute choices as
	/// selected ingredient ids.
	/// </summary>
	private List<SingleIngredient> _lootpackIngredients;

	/// <summary>
	/// Per-slot chosen item ids; the save-row constructor fills it and applies each id to the
	/// matching slot.
	/// </summary>
	[XmlIgnore]
	private List<int> _selectedIngredients;
	private bool _selectedInitialized;

	public RecipeData()
	{

	}

	/// <summary>
	/// Keeps the passed list itself, so later changes through either reference affect both.
	/// </summary>
	public RecipeData(List<ItemInfo> ingredients)
	{
		Ingredients = ingredients;
	}

	/// <summary>
	/// The lists are new but hold the same ItemInfo objects as the recipe, so changing an entry's
	/// Id here, as ChangeIngredientsIds does, changes the recipe's entry too.
	/// </summary>
	public RecipeData(ItemRecipe recipe)
	{
		this.ProductionTime = recipe.ProductionTime;
		this.Ingredients = new List<ItemInfo>(recipe.Ingredients);
		this.Output = new List<ItemInfo>(recipe.Output);
	}

	/// <summary>
	/// Copies every ingredient and output as new ItemInfo objects.
	/// </summary>
	public RecipeData(RecipeData modelRecipe)
	{
		for (int i = 0; i < modelRecipe.Ingredients.Count; i++)
			Ingredients.Add(new ItemInfo(modelRecipe.Ingredients[i]));
		for (int i = 0; i < modelRecipe.Output.Count; i++)
			Output.Add(new ItemInfo(modelRecipe.Output[i]));

		// Ingredients must already be copied here: reading LootpackIngredients builds this
		// recipe's slots from them, and Copy then replaces each slot's items and chosen index with
		// the model's, keeping the substitutes selected in the model.
		for (int i = 0; i < modelRecipe.LootpackIngredients.Count; i++)
			LootpackIngredients[i].Copy(modelRecipe.LootpackIngredients[i]);

		PreparationTime = modelRecipe.PreparationTime;
		ProductionTime = modelRecipe.ProductionTime;
		ItemDescription = modelRecipe.ItemDescription;
		Description = modelRecipe.Description;

	}

	public RecipeData(RecipeDataSaveGameRow saveGameRow)
	{
		Ingredients = new List<ItemInfo>();
		foreach (ItemInfoSaveGameRow itemInfo in saveGameRow.Ingredients)
			Ingredients.Add(new ItemInfo(itemInfo));

		Output = new List<ItemInfo>();
		foreach (ItemInfoSaveGameRow itemInfo in saveGameRow.Output)
			Output.Add(new ItemInfo(itemInfo));

		PreparationTime = saveGameRow.PreparationTime;
		ProductionTime = saveGameRow.ProductionTime;
		ItemDescription = saveGameRow.ItemDescription;
		Description = saveGameRow.Description;
		_selectedIngredients = new List<int>();

		foreach (int id in saveGameRow.SelectedIngredients)
			_selectedIngredients.Add(id);

		// Each slot takes back the item chosen for it; an id the slot does not list keeps its first
		// choice.
		for (int i = 0; i < _selectedIngredients.Count; i++)
			LootpackIngredients[i].SetCurrentIngredient(_selectedIngredients[i]);

		_selectedInitialized = saveGameRow.SelectedInitialized;
	}



	/// <summary>
	/// Slots come from Ingredients as they are when SetIngredientsList builds them;
	/// ChangeIngredientsIds, ChangeIngredientsToRotten and RemoveItemInfo change Ingredients only,
	/// not slots already built.
	/// </summary>
	[XmlIgnore]
	public List<SingleIngredient> LootpackIngredients
	{
		get
		{
			SetIngredientsList();
			return _lootpackIngredients;
		}

	}

	/// <summary>
	/// Builds a new list on each read, holding each slot's current ItemInfo object itself rather
	/// than a copy.
	/// </summary>
	[XmlIgnore]
	public List<ItemInfo> SelectedSingleIngredients
	{
		get
		{
			List<ItemInfo> items = new List<ItemInfo>();
			for (int i = 0; i < LootpackIngredients.Count; i++)
			{
				items.Add(LootpackIngredients[i].CurrentIngredient);
			}
			return items;
		}

	}

	public bool SelectedInitialized
	{
		get
		{
			return _selectedInitialized;
		}
	}

	/// <summary>
	/// True when any slot has picked an option other than its first one, index 0.
	/// </summary>
	[XmlIgnore]
	public bool HasReplacementsSelected
	{
		get
		{
			for (int i = 0; i < LootpackIngredients.Count; i++)
				if (LootpackIngredients[i].CurrentIngredientIndex != 0)
				{
					return true;
				}
			return false;
		}
	}

	/// <summary>
	/// Builds one slot per ingredient in the same order, so slot i matches Ingredients[i] and the
	/// i-th saved selection id.
	/// </summary>
	private void SetIngredientsList()
	{
		if (_lootpackIngredients.IsNullOrEmpty())
		{
			_lootpackIngredients = new List<SingleIngredient>();
			for (int i = 0; i < Ingredients.Count; i++)
			{
				SingleIngredient singleIngredient = new SingleIngredient(Ingredients[i]);
			
				_lootpackIngredients.Add(singleIngredient);
			}
		}
	}

	/// <summary>
	/// Scales copies, not the slots' entries: an ingredient of amount 2 with multiplier 3 comes
	/// back as 6 while the slot still holds 2.
	/// </summary>
	public List<ItemInfo> GetSelectedIngredients(int multiplier)
	{
		List<ItemInfo> items = new List<ItemInfo>();
		for (int i = 0; i < SelectedSingleIngredients.Count; i++)
		{
			ItemInfo info = new ItemInfo(SelectedSingleIngredients[i]);
			info.Amount *= multiplier;
			items.Add(info);
		}
		return items;
	}

	/// <summary>
	/// Removes from Ingredients when the item is there and otherwise from Output, so at most one
	/// list changes.
	/// </summary>
	public void RemoveItemInfo(ItemInfo itemInfo)
	{
		if (Ingredients.Contains(itemInfo))
			Ingredients.Remove(itemInfo);
		else if (Output.Contains(itemInfo))
			Output.Remove(itemInfo);
	}

	/// <summary>
	/// Looks only at the first output entry, so Output must hold at least one item.
	/// </summary>
	public bool IsOutputChangeable()
	{
		Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(Output[0].Id);
		return item.IsChangeable;
	}

	/// <summary>
	/// Removes the raw ingredients, not the selected substitutes, then adds every output.
	/// </summary>
	public void ApplyRecipeOnInventory(Inventory inventory)
	{
		for (int i = 0; i < Ingredients.Count; i++)
		{
			inventory.RemoveItemsFromInventory(Ingredients[i].Id, Ingredients[i].Amount);
		}

		for (int i = 0; i < Output.Count; i++)
		{
			inventory.AddItem(Output[i].Id, Output[i].Amount);
		}
	}

	/// <summary>
	/// Compares entry by entry in order, so [A×1, B×2] against [B×2, A×1] is false even though the
	/// contents match.
	/// </summary>
	public bool HasTheSameOutputAs(RecipeData recipeData)
	{
		if (recipeData.Output.Count != Output.Count)
		{
			return false;
		}
		for (int i = 0; i < Output.Count; i++)
		{
			ItemInfo firstItemInfo = Output[i];
			ItemInfo secondItemInfo = recipeData.Output[i];

			if (firstItemInfo.Id != secondItemInfo.Id || firstItemInfo.Amount != secondItemInfo.Amount)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Same order-sensitive comparison as HasTheSameOutputAs, but checks only ids, so A×1 and A×5
	/// count as equal.
	/// </summary>
	public bool HasTheSameOutputAsIgnoringAmount(RecipeData recipeData)
	{
		if (recipeData.Output.Count != Output.Count)
		{
			return false;
		}
		for (int i = 0; i < Output.Count; i++)
		{
			ItemInfo firstItemInfo = Output[i];
			ItemInfo secondItemInfo = recipeData.Output[i];

			if (firstItemInfo.Id != secondItemInfo.Id)
			{
				return false;
			}
		}

		return true;
	}


	/// <summary>
	/// Checks in one direction and ignores order: every ingredient and output of this recipe needs
	/// an entry with equal id and amount in the other, so this [A×1] against [A×1, B×1] is true,
	/// but the reverse call is false.
	/// </summary>
	public bool CompareTo(RecipeData comparedRecipe)
	{
		for (int j = 0; j < Ingredients.Count; j++)
		{
			bool foundMatchingPair = false;

			for (int i = 0; i < comparedRecipe.Ingredients.Count; i++)
			{
				if (AreItemsTheSame(comparedRecipe.Ingredients[i], Ingredients[j]))
				{
					foundMatchingPair = true;
				}
			}

			if (!foundMatchingPair)
			{
				return false;
			}
		}

		for (int index = 0; index < Output.Count; index++)
		{
			bool foundMatchingPair = false;

			for (int i = 0; i < comparedRecipe.Output.Count; i++)
			{
				if (AreItemsTheSame(comparedRecipe.Output[i], Output[index]))
				{
					foundMatchingPair = true;
				}
			}

			if (!foundMatchingPair)
			{
				return false;
			}
		}

		return true;

	}

	private bool AreItemsTheSame(ItemInfo firstItem, ItemInfo secondItem)
	{
		return firstItem.Id == secondItem.Id && firstItem.Amount == secondItem.Amount;
	}

	/// <summary>
	/// Runs once per instance, setting every selected id to the ingredient's own id.
	/// </summary>
	private void TryInitSelectedList()
	{
		if (_selectedInitialized == false)
		{
			_selectedIngredients = new List<int>();
			for (int i = 0; i < Ingredients.Count; i++)
			{
				_selectedIngredients.Add(Ingredients[i].Id);
			}
			_selectedInitialized = true;
		}
	}

	/// <summary>
	/// Replaces every ingredient with a matching id, not only the first, and logs each change.
	/// </summary>
	public void ChangeIngredientsIds(int inputId, int outputId)
	{
		for (int i = 0; i < Ingredients.Count; i++)
		{
			if (Ingredients[i].Id == inputId)
			{
				Debug.LogFormat("Changed {0} to {1}", inputId, outputId);
				Ingredients[i].Id = outputId;
			}
		}
	}

	/// <summary>
	/// Only items that are changeable and have a rotting component switch to their rotten id;
	/// amounts stay the same.
	/// </summary>
	public void ChangeIngredientsToRotten()
	{
		for (int i = 0; i < Ingredients.Count; i++)
		{
			Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(Ingredients[i].Id);
			ItemComponentBase itemComponent;
			if (item.IsChangeable && item.HasComponent(ItemComponentType.Rotting, out itemComponent))
			{
				ItemComponentRotting itemComponentRotting = itemComponent as ItemComponentRotting;
				Ingredients[i].Id = itemComponentRotting.ItemIdAfterChange;
			}
		}
	}

}

/// <summary>
/// One ingredient position in a recipe, holding the items that can fill it and which of them is
/// chosen.
/// </summary>
public class SingleIngredient
{
	public List<ItemInfo> Ingredients = new List<ItemInfo>();


	/// <summary>
	/// A lootpack ingredient becomes copies of the pack's craftable items with amounts multiplied,
	/// e.g. pack items of amount 1 and 2 for an ingredient of amount 3 give 3 and 6; any other
	/// ingredient is stored as the same ItemInfo object.
	/// </summary>
	public SingleIngredient(ItemInfo itemInfo)
	{
		if (itemInfo.IsLootPack)
		{
			List<ItemInfo> itemInfoes = StaticTagFinder.ItemDatabase.GetItemsForCraftingFromLootpack(itemInfo.LootpackIndex);
			List<ItemInfo> newIngredientItemInfoes = new List<ItemInfo>();
			for (int i = 0; i < itemInfoes.Count; i++)
			{
				newIngredientItemInfoes.Add(new ItemInfo(itemInfoes[i]));
			}

			for (int i = 0; i < newIngredientItemInfoes.Count; i++)
			{
				newIngredientItemInfoes[i].Amount *= itemInfo.Amount;
				Ingredients.Add(newIngredientItemInfoes[i]);
			}
		}
		else
		{
			Ingredients.Add(itemInfo);
		}
	}

	/// <summary>
	/// Replaces this slot's items with copies of the source's and takes over its chosen index.
	/// </summary>
	public void Copy(SingleIngredient objToCopyFrom)
	{
		Ingredients.Clear();
		for (int i = 0; i < objToCopyFrom.Ingredients.Count; i++)
			this.Ingredients.Add(new ItemInfo(objToCopyFrom.Ingredients[i]));
		this.CurrentIngredientIndex = objToCopyFrom.CurrentIngredientIndex;
	}

	/// <summary>
	/// Starts at 0, the first option.
	/// </summary>
	public int CurrentIngredientIndex { get; private set; }

	public bool HasReplacements
	{
		get
		{
			return Ingredients.Count > 1;
		}
	}

	/// <summary>
	/// The loop doesn't stop at a match, so if an id occurs more than once the last occurrence
	/// wins.
	/// </summary>
	public void SetCurrentIngredient(int id)
	{
		for (int i = 0; i < Ingredients.Count; i++)
		{
			if (Ingredients[i].Id == id)
			{
				CurrentIngredientIndex = i;
			}
		}
	}

	/// <summary>
	/// Throws when the slot has no items, for example a lootpack with no craftable items.
	/// </summary>
	public ItemInfo CurrentIngredient
	{
		get { return Ingredients[CurrentIngredientIndex]; }
	}

}
