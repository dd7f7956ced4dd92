/*
 * Describes a crafting step: ingredients are removed from an inventory, outputs are added, and the
 * step has a production time. The copy constructor duplicates each ItemInfo, so edits to a copy
 * leave the model recipe unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ItemRecipe
{
    public float ProductionTime;
    public List<ItemInfo> Ingredients = new List<ItemInfo>();
    public List<ItemInfo> Output = new List<ItemInfo>();

    public ItemRecipe(ItemRecipe modelRecipe)
    {
        Ingredients.Clear();
        Output.Clear();

        ProductionTime = modelRecipe.ProductionTime;

        for (int i = 0; i < modelRecipe.Ingredients.Count; i++)
        {
            Ingredients.Add(new ItemInfo(modelRecipe.Ingredients[i]));
        }

        for (int i = 0; i < modelRecipe.Output.Count; i++)
        {
            Output.Add(new ItemInfo(modelRecipe.Output[i]));
        }

    }

    public bool HaveEnoughItems()
    {
        Debug.Log("sprawdzanie czy ma sie wystarczajaco itemków");
        return true;
    }

    /// <summary>
    /// Looks only at the first output. An empty Output list, or an id missing from the database,
    /// throws.
    /// </summary>
    public bool IsOutputChangeable()
    {
        var item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(Output[0].Id);

        return item.IsChangeable;
    }

    /// <summary>
    /// Removes all ingredients before adding the outputs and performs no checks itself.
    /// Availability must be confirmed before calling.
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
}
