/*
 * Runtime state for one trader: its data, a trade inventory built on its own GameObject, and the
 * indexes of item stacks already added. A new trader starts with stack 0. A loaded trader restores
 * its used indexes, then either its saved inventory or stack 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Trader : MonoBehaviour
{
    public TradeUnlimitedInventory UnlimitedInventory { get; private set; }
    public TraderData TraderData { get; private set; }

    /// <summary>
    /// Used indexes ensure each stack is added at most once.
    /// </summary>
    private List<int> _usedStacksIndexes = new List<int>();
    public List<int> UsedStacksIndexes { get { return _usedStacksIndexes; }}

    public void Init(TraderData traderData)
    {
        TraderData = traderData;
        gameObject.name = traderData.Name;
        SetInventory();
        TryAddStack(0);
    }

    public void Init(TraderSaveGameRow row)
    {
        TraderData = new TraderData(row.TraderData);
        gameObject.name = TraderData.Name;
        // The saved indexes are copied item by item into a fresh list.
        _usedStacksIndexes = new List<int>();

        foreach (var usedStackIndex in row.UsedStacksIndexes)
        {
            _usedStacksIndexes.Add(usedStackIndex);
        }
        SetInventory();
        // If stack 0 is already among the restored indexes, TryAddStack only logs a warning and
        // adds no items.
        if (row.UnlimitedInventory == null)        //if this is not ExchangeOffice and he does not have any items in inventory we add initial items
        {
            TryAddStack(0);
        }
        else
        {
            UnlimitedInventory.Inventory.SetInventory(row.UnlimitedInventory);
        }
    }

    /// <summary>
    /// Both components live on this GameObject and are linked both ways. The TraderStack place is
    /// what TradeManager.GetInventoryToMoveOnClick matches, and rotting is off for food held here.
    /// </summary>
    void SetInventory()
    {
        UnlimitedInventory = gameObject.AddComponent<TradeUnlimitedInventory>();
        Inventory inventory = gameObject.AddComponent<Inventory>();
        inventory.UnlimitedInventoryHolder = UnlimitedInventory;
        UnlimitedInventory.Inventory = inventory;
        inventory.Slots = 50000;
        inventory.ItemPlace = ItemContainer.TraderStack;
        inventory.DisableFoodRotting = true;
    }

	public void TryAddStack(int stackId)
	{
		// The index must be unused and within range of a non-empty stack list. With 3 stacks,
		// stackId 3 is rejected and logged.
		if (!_usedStacksIndexes.Contains(stackId) && TraderData.TraderStacks != null && TraderData.TraderStacks.Count > 0 &&
		    stackId < TraderData.TraderStacks.Count && stackId >= 0)
		{
			UnlimitedInventory.AddItems(TraderData.TraderStacks[stackId].Items);
			_usedStacksIndexes.Add(stackId);
		}
		else
		{
			Debug.LogWarningFormat("[{0}] Can't add new stack of items.", LanguageManager.Translate(TraderData.Name));
		}
	}
	
	/// <summary>
	/// Subscribed to the save row's OnSaveRequested in TradeManager.LoadTradeManager.
	/// </summary>
	public void SaveRequested(ISaveGameRow row)
    {
        row.SetData(this);
    }
}
