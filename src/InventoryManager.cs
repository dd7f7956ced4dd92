/*
 * Routes items between the game's inventories in response to clicks, drag-and-drop and game
 * actions, and counts what the player's characters and common inventory hold. Clicks come in
 * through LeftClickItem on mouse down; UpdateTick then resolves each mouse-up as either a double
 * click (move the whole stack, equip or use) or, once the click timer runs out, a single click
 * (move one unit). Drops come in through TryDropItem and TryMoveItem, which pick a path from the
 * target's ItemContainer kind, the game mode and the open windows, and mostly end in
 * DefaultMoveItem, StackItems, SwapItems, ChangeItemSlot or the static MoveItemToAnotherInventory.
 * Shared state is the dictionary of registered inventories keyed by instance id, the list of open
 * inventories, and the list of items whose click is still pending. Start must run before
 * UpdateTick, because it caches the mouse controller and registers the tick with the load
 * balancer.
 */
using System;
using System.Collections.Generic;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

/// <summary>
/// UpdateTick is driven by the load balancer, which Start joins and OnDestroy leaves, rather than
/// by a Unity Update method.
/// </summary>
public class InventoryManager : MonoBehaviour, ILoadBalancerTick, ILoadBalancer
{
    public bool IsOnExpedition;
    public bool IsAnimalRoomOn;
    /// <summary>
    /// Default prefab cloned by CreateUiInventorySlots and RefreshSlots when no Prefab argument is
    /// given.
    /// </summary>
    public InventorySlot InventorySlotPrefab;
	/// <summary>
	/// Cloned by SetExpeditionInventorySlotsForCharacters whenever there are more characters than
	/// pooled expedition panels.
	/// </summary>
	public ExpeditionInventory ExpeditionInventoryPrefab;
    public UiItemDragged ItemDragged;
    public List<Inventory> CurrentCharacterEqInventories;
    /// <summary>
    /// Parent of the expedition panels; the hide and load methods toggle it as a whole, on top of
    /// each panel's own active state.
    /// </summary>
    public Transform ExpeditionInventoriesHolder;
    public bool CharSlotsInitialized;
	/// <summary>
	/// Pool of expedition panels reused by index: panel i shows the i-th character of the list
	/// passed to the setup and load methods, and surplus panels stay hidden.
	/// </summary>
	public List<ExpeditionInventory> ExpeditionInventories = new List<ExpeditionInventory>();

    public Action<Character> CharacterMovedBowInInventory;

	/// <summary>
	/// Window in unscaled seconds for a double click; once an item's LastClickTimer reaches it, the
	/// pending click is resolved as a single click.
	/// </summary>
	private readonly float _doubleClickInterval = 0.25f;
	/// <summary>
	/// Set on mouse down in LeftClickItem and on mouse up in UpdateTick; here both positions are
	/// only written to the log.
	/// </summary>
	private Vector2 _mouseDownPos = Vector2.zero;
	private Vector2 _mouseUpPos = Vector2.zero;
	/// <summary>
	/// Raised by LeftClickItem for a non-null item and lowered by LeftClickReset; UpdateTick reacts
	/// to a mouse-up only while it is raised.
	/// </summary>
	private bool _itemLeftClicked;
	/// <summary>
	/// Item of the previous handled mouse-up; a double click counts only if the item clicked now is
	/// the same object.
	/// </summary>
	private Item _lastClickedItem;
	/// <summary>
	/// Item pressed on the latest mouse down; the following mouse-up counts only if it lands on
	/// this item's slot.
	/// </summary>
	private Item _nowClickedItem;

	private MouseController _mouseController;
    /// <summary>
    /// Every registered inventory, keyed by its Unity instance id; lookups, refreshes and the
    /// fallback target search in GetNextActiveInventory all read it.
    /// </summary>
    private Dictionary<int, Inventory> _registredInventories = new Dictionary<int, Inventory>();
    /// <summary>
    /// Inventories currently open on screen, without duplicates; IsAnotherInventoryOpen scans it
    /// for a container kind outside the character's own.
    /// </summary>
    private List<Inventory> _activeInventories = new List<Inventory>();

    /// <summary>
    /// Checked before most routing below, because while trading, moves go through
    /// TryMoveItemInTrade or TradeClickMove instead of the usual paths.
    /// </summary>
    public bool IsTradeActive
    {
        get
        {
            return StaticTagFinder.WindowsManager.UiWindowTrade.IsActive();
        }
    }

	private ItemDatabase _itemDb => StaticTagFinder.ItemDatabase;
	/// <summary>
	/// Resolved again on each access, so it follows whatever reward inventory the expedition event
	/// manager holds at the time.
	/// </summary>
	private Inventory _textEventRewardsInventory => StaticTagFinder.UiExpeditionEventManager.TextEventRewardsInventory;

	/// <summary>
	/// Items that got a mouse-up and wait either for a second click or for their timer to reach the
	/// interval. An item leaves this list with its LastClickTimer and MouseUpClicks reset to zero.
	/// </summary>
	private List<Item> _itemsToMoveOnClick = new List<Item>();
	/// <summary>
	/// Id handed out by the load balancer on registration; it is passed back on removal and
	/// returned by GetId.
	/// </summary>
	private int _loadBalancerId;

    /// <summary>
    /// True while the night choices window is open; EquipOrUseItem then equips onto the scavenger
    /// selected in that window.
    /// </summary>
    public bool PreparingExploration => StaticTagFinder.WindowsManager.UiWindowNightChoices.IsWindowOpen();

    /// <summary>
    /// Reads the static drag state kept by InventorySlot, so it reports a drag started from any
    /// slot, whichever inventory that slot belongs to.
    /// </summary>
    public bool IsItemBeingDragged
    {
        get
        {
            if (InventorySlot.ItemBeingDragged == null) {
                return false;
            } else {
                return true;
            }
        }
    }

    /// <summary>
    /// Two passes per tick: the first resolves a mouse-up into a double-click action, the second
    /// ages each pending click and turns expired ones into one-unit moves. Example: a mouse-up adds
    /// the item with timer 0, and the second pass raises the timer to about one frame. A second
    /// mouse-up at 0.2 s finds a timer below 0.25 and the same item as last time, so the whole
    /// stack is acted on. With no second click, the timer reaches 0.25 and one unit is moved
    /// instead.
    /// </summary>
    public void UpdateTick()
    {
		// The mouse-up counts only over a slot, and only if that slot still holds the item pressed
		// on mouse down; a release anywhere else leaves the pending list as it is.
		if (_mouseController.LeftMouseUp)
		{
			if (InventorySlot.IsMouseOnSlot)
			{
				if (_itemLeftClicked && _nowClickedItem != null && _nowClickedItem.Slot == InventorySlot.MouseOnSlot)
				{
					// Each item is queued once; a repeated mouse-up on an item already waiting
					// does not raise MouseUpClicks again, and the earlier count is enough for the
					// check below.
					if (_itemsToMoveOnClick.Contains(_nowClickedItem) == false)
					{
						_itemsToMoveOnClick.Add(_nowClickedItem);
						_nowClickedItem.MouseUpClicks++;
						_nowClickedItem.SetMouseUpBackgroundOnItemSlot();
					}

					_mouseUpPos = Input.mousePosition;

					Debug.LogFormat("down: {0} up: {1}", _mouseDownPos, _mouseUpPos);

					int i = _itemsToMoveOnClick.Count;

					// Walks backwards so a removal cannot shift entries not yet visited; the break
					// stops after the first item that qualifies.
					while (i-- > 0)
					{
						var item = _itemsToMoveOnClick[i];
						// LastClickTimer != 0 rules out an item queued on this same mouse-up,
						// since the timer only grows in the second pass;
						// InventoryStillContainsThisItem drops items that left their inventory in
						// the meantime.
						if (item != null &&
							item.LastClickTimer != 0 &&
							item.LastClickTimer < _doubleClickInterval &&
							item.MouseUpClicks > 0 &&
							_nowClickedItem == _lastClickedItem &&
							item.InventoryStillContainsThisItem()
						)
						{
							UiManager.Instance.UiItemContextMenu.ForceHideIfItIsThisItem(item);
							item.MouseUpClicks = 0;
							item.LastClickTimer = 0;
							_itemsToMoveOnClick.Remove(item);

							// With another non-personal inventory open, or the item in an
							// equipment slot, the double click moves the whole stack; otherwise a
							// usable item is used and anything else goes to EquipOrUseItem with
							// equip set.
							if (IsAnotherInventoryOpen(item) || item.IsInEquipmentSlot())
							{
                                MoveItemStackToNextActiveInventory(item, true);
							}
							else if (item.IsUsable())
							{
								EquipOrUseItem(item);
							}
                            else
							{
								EquipOrUseItem(item, true);
							}
							// LeftClickReset clears the whole pending list, so no other waiting
							// item also fires a single-click move once the double click is
							// handled.
							LeftClickReset();
							break;
						}
					}
					// Stored after the check above so the next mouse-up is compared against this
					// one.
					_lastClickedItem = _nowClickedItem;
				}
			}
		}

		//count all items even if mouse up or not
		int j = _itemsToMoveOnClick.Count;
		// Runs every tick whether or not the mouse was released; it iterates backwards because
		// entries are removed during the loop.
		while (j-- > 0)
		{
			var item = _itemsToMoveOnClick[j];
			if (item != null)
			{
				// Unscaled time keeps the double-click window the same length when the game's time
				// scale is changed or set to zero.
				item.LastClickTimer += Time.unscaledDeltaTime;
				if (item.LastClickTimer >= _doubleClickInterval)
				{
					UiManager.Instance.UiItemContextMenu.ForceHideIfItIsThisItem(item);
					_itemsToMoveOnClick.Remove(item);
					item.LastClickTimer = 0;
					item.MouseUpClicks = 0;

					// An expired click moves one unit only when another inventory is open;
					// otherwise the click just lapses with no action.
					if (IsAnotherInventoryOpen(item))
					{
						MoveOneItemFromStackToNextActiveInventory(item);
					}
				}
			}
			else
			{
				// Entries that became null are dropped so the list cannot fill with dead
				// references.
				_itemsToMoveOnClick.Remove(item);
			}
		}
    }

	/// <summary>
	/// Rebuilds the common inventory from the first row of the save table: the old items are
	/// cleared, the row is loaded, the window is initialised with the loaded inventory, and rotting
	/// items are checked last, after the items exist.
	/// </summary>
	public void LoadCommonInventory(ISaveGameTable inventoriesTable)
    {	
        StaticTagFinder.CommonInventory.Inventory.Items.Clear();
	    StaticTagFinder.CommonInventory.Inventory.SetInventory(inventoriesTable.Rows[0], true);
	    StaticTagFinder.WindowsManager.UiWindowCommonInventory.Init(StaticTagFinder.CommonInventory.Inventory);
		StaticTagFinder.CommonInventory.CheckForRottingItems();
    }

    /// <summary>
    /// Zeroes the click counters of every pending item before emptying the list, so an item clicked
    /// again later starts fresh instead of inheriting an old timer.
    /// </summary>
    public void ClearItemClickTimers()
    {
        for (int i = 0; i < _itemsToMoveOnClick.Count; i++) {
            Item item = _itemsToMoveOnClick[i];
            if (item != null) {
                item.LastClickTimer = 0;
                item.MouseUpClicks = 0;
            }
        }
        _itemsToMoveOnClick.Clear();
    }

    /// <summary>
    /// The mouse controller is cached before the tick is registered, because UpdateTick reads it on
    /// every tick.
    /// </summary>
    private void Start()
    {
        _mouseController = StaticTagFinder.MouseController;
	    AddLoadBalancerTick();
	}

    /// <summary>
    /// Leaving the load balancer here stops it from ticking a destroyed manager.
    /// </summary>
    private void OnDestroy()
    {
        RemoveLoadBalancerTick();
    }

    /// <summary>
    /// Clones slots objects under holder and returns them. An unblocked slot gets Slot equal to its
    /// index; a blocked slot gets Slot 0 and is marked Inactive. With slots at 0 an empty list is
    /// returned and nothing is assigned to the inventory.
    /// </summary>
    public List<InventorySlot> CreateUiInventorySlots(int slots, Inventory inventory, Transform holder, InventorySlot Prefab = null, bool assignInventorySlots = true, bool blocked = false, bool hideAmount = false)
    {
        List<InventorySlot> newInventorySlots = new List<InventorySlot>();

        for (int i = 0; i < slots; i++)
        {
            InventorySlot newSlot = null;
            if (Prefab == null)
            {
                newSlot = Instantiate(InventorySlotPrefab, holder);
            }
            else
            {
                newSlot = Instantiate(Prefab, holder);
            }

            // All blocked slots share index 0, so they do not map to separate positions in the
            // inventory.
            if (blocked)
            {
                newSlot.Slot = 0;
            }
            else
            {
                newSlot.Slot = i;
            }

            newSlot.InInventory = inventory;
            newSlot.CurrentItem = null;
            newSlot.Inactive = blocked;
            newSlot.HideAmount = hideAmount;
            newInventorySlots.Add(newSlot);
            // Called after each slot is added, with the list built so far; the last call passes
            // all new slots. With assignInventorySlots false the caller must assign them itself.
            if (assignInventorySlots)
            {
                inventory.AssignInventorySlots(newInventorySlots);
            }
        }

        return newInventorySlots;
    }

	/// <summary>
	/// Reuses an existing slot list for a new slot count. Example: with 10 slots and slotsNumber 6,
	/// slots 6 to 9 are deactivated but stay in the list, and slots 0 to 5 are reset. With 4 slots
	/// and slotsNumber 6, two slots are created and appended, and all six are reset.
	/// </summary>
	public List<InventorySlot> RefreshSlots(List<InventorySlot> slots, int slotsNumber, Inventory inventory, Transform holder, InventorySlot Prefab = null, bool assignInventorySlots = true, bool blocked = false, bool hideAmount = false)
    {
        if (slotsNumber < slots.Count)
            {
                for (int i = slotsNumber; i < slots.Count; i++)
                {
                    slots[i].gameObject.SetActive(false);
                }
            }
            else if (slotsNumber > slots.Count)
            {
                // Only the missing difference is created; the new slots already get their index,
                // blocked flag and amount setting, and the loop below sets them again.
                slots.AddRange(CreateUiInventorySlots(slotsNumber - slots.Count, inventory, holder, Prefab, assignInventorySlots, blocked, hideAmount));
            }

            // Resets only the first slotsNumber slots and leaves their active state unchanged;
            // items are cleared here and are expected to be drawn again later.
            for (int i = 0; i < slotsNumber; i++)
            {
                if (blocked)
                {
                    slots[i].Slot = 0;
                }
                else
                {
                    slots[i].Slot = i;
                }

                slots[i].CurrentItem = null;
                slots[i].Inactive = blocked;
                slots[i].HideAmount = hideAmount;
                slots[i].SetItemBackgroundOff();
            }

            // The whole list, slots deactivated above included, is handed to the inventory.
            if(assignInventorySlots)
                inventory.AssignInventorySlots(slots);

            return slots;
    }

    /// <summary>
    /// Adds each inventory at most once, so a window that opens twice is still counted once by
    /// IsAnotherInventoryOpen.
    /// </summary>
    public void RegisterOpenInventory(Inventory inventory)
    {
        if (!_activeInventories.Contains(inventory))
            _activeInventories.Add(inventory);
    }

    public void UnregisterOpenInventory(Inventory inventory)
    {
        if (_activeInventories.Contains(inventory))
            _activeInventories.Remove(inventory);
    }
    
    /// <summary>
    /// The duplicate check compares values, but the entry is stored under the instance id, which
    /// lookups and UnregisterInventory use.
    /// </summary>
    public void RegisterInventory(Inventory inventory)
    {
        if (!_registredInventories.ContainsValue(inventory))
            _registredInventories.Add(inventory.GetInstanceID(), inventory);
    }

    /// <summary>
    /// An unknown id logs a warning and returns null, so callers must handle null.
    /// </summary>
    public Inventory GetInventoryByInstanceId(int id)
    {
        if (_registredInventories.ContainsKey(id))
            return _registredInventories[id];

        else
        {
            Debug.LogWarning("No inventory with instance id: " + id);
            return null;
        }
    }

    /// <summary>
    /// An unknown id only logs a warning; nothing throws.
    /// </summary>
    public void UnregisterInventory(int id)
    {
        if (_registredInventories.ContainsKey(id))
            _registredInventories.Remove(id);
        
        else
            Debug.LogWarning("No inventory with instance id: " + id);
    }

    /// <summary>
    /// Amount-weighted average of the two rot times. Example: 2 units with RotTime 10 and 3 units
    /// with RotTime 20 give (20 + 60) / 5 = 16. If either item is not changeable the result is 0.
    /// </summary>
    public float CombineRotTimes(Item firstItem, Item secondItem)
    {
        if (firstItem.IsChangeable && secondItem.IsChangeable)
            return ((firstItem.RotTime * firstItem.Amount) + (secondItem.RotTime * secondItem.Amount))/(firstItem.Amount + secondItem.Amount);
        else
            return 0;
    }

    /// <summary>
    /// Lists each active registered inventory in the debug panel, labelled by its owner's NameTag
    /// or, without an owner, by its game object's name.
    /// </summary>
    public void DebugAllActiveInventories()
    {
        UiManager.Instance.UiDebug.Clear();

        foreach (KeyValuePair<int, Inventory> kvp in _registredInventories)
        {
            if (kvp.Value.ActiveInventory)
            {
                if (kvp.Value.Owner != null)
                    UiManager.Instance.UiDebug.AddLine(string.Format("{0}: {1}",kvp.Value.Owner.Character.NameTag,kvp.Value.ActiveInventory));
                else
                    UiManager.Instance.UiDebug.AddLine(string.Format("{0}: {1}",kvp.Value.gameObject.name,kvp.Value.ActiveInventory));
            }
        }
    }

    /// <summary>
    /// Moves every item that is not in use into targetInventory. Whatever is left afterwards,
    /// in-use items included, triggers the full-inventory speech and notification when a character
    /// action is given, and is dropped into the world when dropExcessItems is set.
    /// </summary>
    public void MoveAllItemsFromInventoryToInventory(Inventory startInventory, Inventory targetInventory, CharacterAction characterAction = null, bool dropExcessItems = false)
    {
        // The items are copied to a separate list first, because each move removes an item from
        // startInventory.Items while it is being walked.
        List<Item> itemsToMove = new List<Item>();
        for (int i = 0; i < startInventory.Items.Count; i++)
        {
            Item item = startInventory.Items[i];
            if (!item.IsInUse)
            {
                itemsToMove.Add(item);
            }
        }

        for (int i = 0; i < itemsToMove.Count; i++)
        {
            MoveItemToAnotherInventory(itemsToMove[i], targetInventory);
        }

        // Non-empty means something stayed behind, either in use or without room in the target.
        bool inventoryIsNotEmpty = startInventory.Items.Count > 0;
        if (inventoryIsNotEmpty && characterAction != null)
        {
            StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.FullInventory, SpeechType.Error), characterAction.Character);

            StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.FullEq,characterAction.transform, characterAction.Character);
        }

        // Walks backwards because ForceDropItem takes items out of this same list.
        if (inventoryIsNotEmpty && dropExcessItems)
        {
            // Drop all items that are left.
            int i = startInventory.Items.Count;
            while (i-- > 0)
            {
                ForceDropItem(startInventory.Items[i]);
            }
        }
    }

    /// <summary>
    /// Entry point for dropping an item on a given slot. A null item, a null target, an OnlyTake
    /// target and a light-source target with an item that has no Light component are all refused.
    /// The rest is routed by trade state and target kind. The error sound plays on the fall-through
    /// path and on a failed trade move when playInterfaceSound is set.
    /// </summary>
    public bool TryMoveItem(Item item, Inventory targetInventory, int targetSlot, bool skipEquipment = false, bool playInterfaceSound = true)
    {
        if (targetInventory != null && targetInventory.ItemPlace != ItemContainer.OnlyTake && item != null)
        {
            Debug.Log(
                $"Moving {LanguageManager.Translate(item.Name)} from slot {item.Slot} [{item.InInventory.Name} inventory] to slot {targetSlot} [{targetInventory.Name} inventory]");
            // This refusal returns without the error sound that the final fall-through plays.
            if (targetInventory.ItemPlace == ItemContainer.LightSource && !item.HasComponent(ItemComponentType.Light))
            {
                return false;
            }
            if (IsTradeActive)
            {
                // The source is captured before the move, because a successful move points
                // item.InInventory at the target.
                Inventory sourceInventory = item.InInventory;

                bool moved = TryMoveItemInTrade(item, targetInventory, targetSlot);

                StaticTagFinder.WindowsManager.UiWindowTrade.OnItemMoved(sourceInventory, targetInventory);

                if (!moved && playInterfaceSound)
                {
                    StaticTagFinder.AudioController.PlayItemErrorSound();
                }

                return moved;
            }
            else if (targetInventory.ItemPlace == ItemContainer.MaxOnePieceOfItem)
            {
                // A one-piece target ignores targetSlot and moves a single unit to whatever
                // GetNextActiveInventory picks.
                return MoveOneItemFromStackToNextActiveInventory(item);
            }
            else if (targetInventory.ItemPlace == ItemContainer.CommonInventory)
            {
                // Dropping onto the common inventory from the same inventory only re-sorts its
                // tabs and then falls through to the error sound and false.
                if (targetInventory != item.InInventory)
                {
                    StaticTagFinder.CommonInventory.MoveItemTo(item);
                    return true;
                }
                else
                {
                    StaticTagFinder.WindowsManager.UiWindowCommonInventory.SetItemsInTabs();
                }
            }
            else
            {
                // Every other container kind gets the slot-level move, stack or swap.
                return DefaultMoveItem(item, targetInventory, targetSlot);
            }
        }
        if (playInterfaceSound)
        {
            StaticTagFinder.AudioController.PlayItemErrorSound();
        }

        return false;
    }

    /// <summary>
    /// Places an item on a slot: an empty slot or the item's own slot means a plain move, the same
    /// kind of item means stacking, and anything else means a swap. It returns StackItems' result
    /// when stacking and true otherwise; the swap result only decides whether to try equipping.
    /// </summary>
    private bool DefaultMoveItem(Item item, Inventory targetInventory, int targetSlot)
    {
        // Moving from a non-backpack container into a backpack may auto-equip the item when it
        // beats the current gear.
        bool tryEquip = item.InInventory != null && item.InInventory.ItemPlace != ItemContainer.Backpack && targetInventory != null && targetInventory.ItemPlace == ItemContainer.Backpack;
        // Leaving the common inventory lets ChangeItemSlot split a stack larger than MaxStack.
        bool isFromCommonInventory = item.InInventory.ItemPlace == ItemContainer.CommonInventory && targetInventory.ItemPlace != ItemContainer.CommonInventory;

        Item targetItem = null;
	    // Without UI slots, as for an inventory not on screen, the occupant is found by matching
	    // Slot in the item list. With slots, it is read from the slot; a targetSlot outside the
	    // range leaves targetItem null, so it is handled as an empty slot.
	    if (targetInventory.InventorySlots == null || targetInventory.InventorySlots.Count == 0)
	    {
		    for (int i = 0; i < targetInventory.Items.Count; i++)
		    {
			    Item possibleItemToSwap = targetInventory.Items[i];
			    if (possibleItemToSwap.Slot == targetSlot)
			    {
				    targetItem = possibleItemToSwap;
				    break;
			    }
		    }
	    }
	    else if(targetInventory.InventorySlots.Count > targetSlot)
	    {
		    targetItem = targetInventory.InventorySlots[targetSlot].CurrentItem;
	    }

	    if (targetItem == null || targetItem == item)
        {
            ChangeItemSlot(item, targetInventory, targetSlot, isFromCommonInventory);

            if (tryEquip)
            {
                TryEquipItemOnMoved(item);
            }
        }
        else
        {
            // Two changeable items stack by their changeable-item rule; otherwise stacking needs
            // equal ids.
            bool itemAndTargetItem = targetItem.IsChangeable && item.IsChangeable;
            bool sameItem = itemAndTargetItem ? targetItem.IsStackableWithAnotherChangeableItem(item) : targetItem.Id == item.Id;
            if (sameItem)
            {
                return StackItems(item, item.InInventory, targetInventory, targetSlot);
            }
            else
            {
                bool swapped = SwapItems(item, targetInventory, targetSlot);
                if (tryEquip && swapped)
                {
                    TryEquipItemOnMoved(item);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Only acts in SCAVENGE mode. The item must be in the selected character's equipment unless
    /// skipEqCheck is set, and it is equipped only if it beats the item now worn.
    /// MoveItemToAnotherInventory passes skipEqCheck as true.
    /// </summary>
    private bool TryEquipItemOnMoved(Item item, bool skipEqCheck = false)
    {
	    if (!StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
	    {
		    return false;
	    }
        CharacterEquipmentOld charEq = StaticTagFinder.UnitsManager.SelectedCharacter.Equipment;
        if (charEq.ContainsItem(item) || skipEqCheck)
        {
            if (charEq.IsBetterThanCurrentEquippedItem(item))
            {
                return charEq.TryToEquipItem(item, false);
            }
        }
        return false;
    }

    /// <summary>
    /// Allowed trade moves: into the player offer from the backpack or the player offer; into the
    /// trader offer or trader stack from either trader container; from the player offer back to the
    /// backpack; and rearranging inside one inventory. Example: backpack to trader stack matches
    /// none of these and returns false.
    /// </summary>
    private bool TryMoveItemInTrade(Item item, Inventory targetInventory, int targetSlot)
    {
        ItemContainer from = item.InInventory.ItemPlace;
        ItemContainer to = targetInventory.ItemPlace;

        // Offer and stack targets take items through their unlimited holder, so no slot index is
        // used.
        if (to == ItemContainer.TradePlayerOffer)
        {
            if (from == ItemContainer.Backpack || from == ItemContainer.TradePlayerOffer)
            {
                targetInventory.UnlimitedInventoryHolder.MoveItemToUnlimitedInventory(item);
                return true;
            }
        }
        else if (to == ItemContainer.TraderOffer)
        {
            if (from == ItemContainer.TraderStack || from == ItemContainer.TraderOffer)
            {
                targetInventory.UnlimitedInventoryHolder.MoveItemToUnlimitedInventory(item);
                return true;
            }
        }
        else if (to == ItemContainer.TraderStack)
        {
            if (from == ItemContainer.TraderStack || from == ItemContainer.TraderOffer)
            {
                targetInventory.UnlimitedInventoryHolder.MoveItemToUnlimitedInventory(item);
                return true;
            }
        }
        else if (to == ItemContainer.Backpack && from == ItemContainer.TradePlayerOffer)
        {
            // Taking an offered item back into the backpack uses the ordinary slot move, so it can
            // land on a chosen slot.
            return DefaultMoveItem(item, targetInventory, targetSlot);
        }

        // Reordering inside one inventory is allowed for every container, including those that
        // refuse moves from elsewhere.
        if (item.InInventory == targetInventory)
        {
            return DefaultMoveItem(item, targetInventory, targetSlot);
        }

        return false;
    }

    /// <summary>
    /// Reports whether the mouse is over a fully transparent pixel of the window's background
    /// texture; TryDropItem treats such a drop as a drop outside the window. Missing background
    /// references log a warning and count as not transparent.
    /// </summary>
    private bool IsCursorOnTransparentPlaceInWindow(UiInventoryWindow uiInventoryWindow)
    {
        RectTransform backgroundRect = uiInventoryWindow.BackgroundRect;
        Image backgroundImage = uiInventoryWindow.BackgroundImage;
        if (backgroundRect == null || backgroundImage == null)
        {
            Debug.LogWarning("You have to assign background image and rect transform to inventory window: " + uiInventoryWindow.gameObject.name);
            return false;
        }

        Vector2 posOnImage;
        // The position GetPositionOnImage returns is multiplied by the rect's width and height
        // below to give the pixel coordinates passed to GetPixel.
        PrineRel.Tools.GetPositionOnImage(backgroundImage, Input.mousePosition, out posOnImage);
	    return ((Texture2D)backgroundImage.mainTexture).GetPixel(
	        (int)(posOnImage.x * backgroundRect.GetWidth()),
	        (int)(posOnImage.y * backgroundRect.GetHeight()))
			    .a == 0;
    }

    /// <summary>
    /// Called when a drag ends. The first branch that matches wins, in this order: equipment slot,
    /// inventory window, character portrait, rewards inventory as source, modes that use the common
    /// inventory, backpack in Scavenge mode, and finally any item still in its inventory.
    /// </summary>
    public void TryDropItem(Item item)
    {
	    var gameMode = StaticTagFinder.GameModeManager.ActualMode;
	    // Clearing the hovered window first makes the branches below treat a drop on a transparent
	    // part of a window as a drop outside it.
	    if (InventorySlot.MouseOnInventoryWindow != null && IsCursorOnTransparentPlaceInWindow(InventorySlot.MouseOnInventoryWindow))
	    {
		    InventorySlot.MouseOnInventoryWindow = null;
	    }
	    if (InventorySlot.IsMouseOnEquipmentSlot)
	    {
		    // A failed equip redraws the source inventory so the dragged item returns to its slot.
		    if (!StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.TryToEquipItem(item))
		    {
			    item.InInventory.Refresh();

			    StaticTagFinder.AudioController.PlayItemErrorSound();
		    }
	    }
	    else if (InventorySlot.MouseOnInventoryWindow != null)
	    {
		    // A drop on another window moves or stacks the item; a drop back on its own window
		    // only redraws it.
		    Inventory targetInventory = InventorySlot.MouseOnInventoryWindow.GetInventory();

		    if (targetInventory != item.InInventory)
		    {
			    InitDropWindowOrStackItems(item, targetInventory);
		    }
		    else
		    {
			    item.InInventory.Refresh();
		    }
		}
	    else if (InventorySlot.IsMouseOnCharacterPortrait)
	    {
		    // A drop on a portrait uses a usable item and tries to equip anything else.
		    bool equip = !item.IsUsable();
		    EquipOrUseItem(item, equip);
	    }
		else if (item.InInventory == _textEventRewardsInventory)
	    {
		    // Items dragged out of the event rewards inventory snap back instead of being dropped.
		    item.InInventory.Refresh();
	    }
	    else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.COMMON_INVENTORY_USES))
	    {
		    // In modes that use the common inventory, dropping outside any window sends the item
		    // there instead of the world.
		    StaticTagFinder.CommonInventory.MoveItemToUnlimitedInventory(item);
	    }
		else if (item.InInventory.ItemPlace == ItemContainer.Backpack && gameMode == GameMode.Scavenge)
	    {
			// The common inventory takes the item if it is open, else the active rewards
			// inventory; the drop window is then opened for the item either way.
			if (StaticTagFinder.CommonInventory.IsActive)
			{
				MoveItemToAnotherInventory(item, StaticTagFinder.CommonInventory.Inventory);
			}
			else if (_textEventRewardsInventory.ActiveInventory)
			{
				MoveItemToAnotherInventory(item, _textEventRewardsInventory);
			}
		    var itemManagePanel = StaticTagFinder.WindowsManager.UiWindowItemManage;
		    if (itemManagePanel.IsWindowOpen())
		    {
			    itemManagePanel.CloseWindow();
		    }
		    itemManagePanel.InitDropWindow(item);
	    }
	    else if (item.InventoryStillContainsThisItem())
	    {
		    // The item-manage panel is opened as a drop window; InitDropWindowOrStackItems without
		    // a target does only that.
		    InitDropWindowOrStackItems(item);
	    }
    }

    /// <summary>
    /// Drops the whole stack.
    /// </summary>
    public void ForceDropItem(Item item)
    {
        ForceDropItem(item, item.Amount);
    }

    /// <summary>
    /// Puts amountToDrop units into a dropped-items pile near the scavenger or the inventory's
    /// object. In CASTLE and NightChoices modes the item goes to the common inventory instead,
    /// whatever the amount.
    /// </summary>
    public void ForceDropItem(Item item, int amountToDrop, bool removeFromStartInventory = true)
    {
	    var position = Vector3.zero;

        // This path passes the whole item to MoveItemToAnotherInventory, so amountToDrop and
        // removeFromStartInventory have no effect here.
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE) || StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.NightChoices))
        {
            MoveItemToAnotherInventory(item, StaticTagFinder.CommonInventory.Inventory);
            return;
        } 
        else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            position = StaticTagFinder.ScavengeManager.ScavengerCharacter.transform.position;
        } 
        else
        {
            position = item.InInventory.gameObject.transform.position;
        }

        // Sweeps a sphere of radius 15 downward for 15 units from the position and takes the first
        // hit that is a dropped-items pile with room for the item.
        float range = 15f;
		RaycastHit[] hits = Physics.SphereCastAll(position, range, Vector3.down, range);
		bool gotDroppedItemsObject = false;
		PileObject droppedItemsPile = null;
        for (int i = 0; i < hits.Length; i++)
        {
            Collider collider = hits[i].collider;

            if (collider.TryGetComponentInObjectAndParent(out droppedItemsPile))
            {
                //DroppedItemInventory specify if object is a trash pile; Pile Inventory specify if there is a place for item
                if (droppedItemsPile.DroppedItemInventory && droppedItemsPile.Inventory.HavePlaceForItem(item))
                {
                    gotDroppedItemsObject = true;
                    break;
                }
            }
        }

        // TryGetComponentInObjectAndParent can fill droppedItemsPile from a pile that failed the
        // test, so the flag, not the variable, decides whether a new pile is made.
        if (!gotDroppedItemsObject)
        {
            // The new pile starts with no model and a button, an empty loot list and AlreadyLooted
            // set; it is registered with the save system so it persists.
            PileBaseData pileBaseData = new PileBaseData
            {
                ShowModelAtStart = false, ShowButtonAtStart = true, ModelId = 9, Items = new List<RandomValue>(), Position = position.ToSiegeVector3(), AlreadyLooted =  true, LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
            };

            droppedItemsPile = StaticTagFinder.IODatabase.InstantiatePile(pileBaseData, null, true, PileType.DroppedItems);
            droppedItemsPile.DroppedItemInventory = true;
            StaticTagFinder.IODatabase.RegisterPileToSaveSystem(droppedItemsPile);
        }

        // A partial drop moves a copy and lowers the original. Example: a stack of 5 with
        // amountToDrop 2 puts a copy of 2 in the pile and leaves 3; an original that reaches 0 or
        // less is taken out of its inventory's list.
        if (removeFromStartInventory)
        {
            if (item.Amount == amountToDrop)
            {
                MoveItemToAnotherInventory(item, droppedItemsPile.Inventory);
            }
            else
            {
                Item itemCopy = new Item(item);
                itemCopy.Amount = amountToDrop;
                int rest = droppedItemsPile.Inventory.GetFreePlaceAmountForItem(itemCopy);
                MoveItemToAnotherInventory(itemCopy, droppedItemsPile.Inventory);
                item.Amount -= amountToDrop;
                if (item.Amount <= 0)
                {
                    item.InInventory.Items.Remove(item);
                }
            }
        }
        else
        {
            // Without removal the pile receives a copy and the source stack keeps its full amount.
            Item itemCopy = new Item(item);
            itemCopy.Amount = amountToDrop;
            droppedItemsPile.Inventory.AddItem(ref itemCopy);
        }
    }

    /// <summary>
    /// With no target, only the drop window opens. With a target, the item is placed in targetSlot,
    /// or in the first free slot when targetSlot is -1. If no slot is free, it is stacked onto the
    /// first compatible stack when there is room, and otherwise snaps back. An item already in the
    /// target is left untouched.
    /// </summary>
    private void InitDropWindowOrStackItems(Item item, Inventory targetInventory = null, int targetSlot = -1)
    {
	    if (targetInventory == null)
	    {
		    var itemManagePanel = StaticTagFinder.WindowsManager.UiWindowItemManage;
		    if (itemManagePanel.IsWindowOpen())
		    {
			    itemManagePanel.CloseWindow();
		    }
		    itemManagePanel.InitDropWindow(item);
		    return;
	    }

        if (targetSlot == -1 && targetInventory != null)
        {
            targetSlot = targetInventory.GetFirstFreeSlot();
        }
        if (item.InInventory != targetInventory)
        {
	        var itemManagePanel = StaticTagFinder.WindowsManager.UiWindowItemManage;
	        if (itemManagePanel.IsWindowOpen())
	        {
		        itemManagePanel.CloseWindow();
	        }
	        // Still -1 after GetFirstFreeSlot means the target has no empty slot, so stacking is
	        // the only remaining option.
	        if (targetSlot == -1 && targetInventory != null)
	        {
		        if (targetInventory.HavePlaceForItem(item, true))
		        {
			        Item itemToStackWith = targetInventory.GetFirstStackableItemWithGivenItem(item);
			        // Stacking is requested by aiming the move at the slot of the existing stack;
			        // a failed move redraws the source so the item returns to its place.
			        if (!TryMoveItem(item, targetInventory, itemToStackWith.Slot, true))
			        {
				        item.InInventory.Refresh();
			        }
			        return;
		        }
		        item.InInventory.Refresh();
		        return;
			}
			if (!TryMoveItem(item, targetInventory, targetSlot, true))
			{
				item.InInventory.Refresh();
			}
        }
    }

    /// <summary>
    /// With equip set, the character is the night choices window's selected scavenger while
    /// exploration is being prepared, else the selected unit, else the first scavenge or scout
    /// character. Without equip, an item with a positive amount is used. Only a successful equip
    /// returns true; using an item returns false.
    /// </summary>
    public bool EquipOrUseItem(Item item, bool equip = false)
    {
	    if (equip)
	    {
		    Character ch = null;
		    if (PreparingExploration)
		    {
			    ch = StaticTagFinder.WindowsManager.UiWindowNightChoices.GetSelectedScavenger();
		    }
		    else
		    {
			    ch = StaticTagFinder.UnitsManager.SelectedCharacter;
		    }
		    if (ch == null) 
		    {
			    //if no character is selected take the first scavenger or scout
			    ch = StaticTagFinder.WindowsManager.UiWindowNightChoices.GetFirstScavengeOrScoutCharacter();
		    }

		    if (ch != null)
		    {
			    bool equiped = ch.Equipment.TryToEquipItem(item);
			    // After an equip with the common inventory open its window is redrawn, with the
			    // item passed only for stackable items.
			    if (equiped && StaticTagFinder.CommonInventory.IsActive)
			    {
				    StaticTagFinder.WindowsManager.UiWindowCommonInventory.RefreshWindow(item.IsStackable ? item : null);
			    }

			    return equiped;
		    }
	    }
	    else if (item.Amount > 0)
	    {
		    UseItem(item);
	    }

	    return false;
    }

    /// <summary>
    /// True during trade. In NightChoices mode it depends on whether some scavenger or guard
    /// inventory accepts the item. Otherwise it is true when an open inventory's kind is not common
    /// inventory, backpack, water skin, hand or ammo, such as a pile. The item is used only in the
    /// NightChoices branch.
    /// </summary>
    public bool IsAnotherInventoryOpen(Item item = null)
    {
	    var gameMode = StaticTagFinder.GameModeManager.ActualMode;
	    if(IsTradeActive)
        {
			return true;
        }
        if (gameMode == GameMode.NightChoices)
        {
            //check if any character is scavenger
            Inventory ch = StaticTagFinder.WindowsManager.UiWindowNightChoices.GetFirstScavengeOrGuardProperInventory(item);
            return ch != null;
        }

		for (int i = 0; i < _activeInventories.Count; i++)
	    {
		    var itemPlace = _activeInventories[i].ItemPlace;
		    if (itemPlace != ItemContainer.CommonInventory 
		        && itemPlace != ItemContainer.Backpack 
		        && itemPlace != ItemContainer.WaterSkin
				&& itemPlace != ItemContainer.Hand
				&& itemPlace != ItemContainer.Ammo)
		    {
			    return true;
		    }
	    }

	    return false;
    }

    /// <summary>
    /// Prefers the common inventory over the selected character's backpack, and returns null when
    /// neither is open.
    /// </summary>
    public Inventory GetActiveInventory()
    {
        Inventory targetInventory = null;
        if (StaticTagFinder.CommonInventory.IsActive)
        {
            targetInventory = StaticTagFinder.CommonInventory.Inventory;
        }
        else if (StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.IsWindowOpen())
        {
            targetInventory = StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.Backpack;
        }
        return targetInventory;
    }

    /// <summary>
    /// Moves a single unit. Outside trade a copy of amount 1 is moved and the original loses one
    /// unit only if that move succeeded. In trade the call goes to the stack move, whose
    /// single-click path moves one unit itself.
    /// </summary>
    private bool MoveOneItemFromStackToNextActiveInventory(Item item)
    {
        if (!item.InventoryStillContainsThisItem())
        {
            return false;
        }

        Inventory nextInventory = GetNextActiveInventory(item);
        // The target must exist, accept more than taking, and have a slot for this item id, before
        // any copy is made.
        if (nextInventory != null && nextInventory.ItemPlace != ItemContainer.OnlyTake && nextInventory.HaveSlotForItemOfId(item.Id))
        {
            if (IsTradeActive)
            {
                return MoveItemStackToNextActiveInventory(item, false);
            }
            else
            {
                Item oneItem = new Item(item);
                oneItem.Amount = 1;
                if (MoveItemStackToNextActiveInventory(oneItem, false))
                {
                    item.InInventory.RemoveOneItem(item);
                    return true;
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Click-driven move of an item to the inventory GetNextActiveInventory picks, in this
    /// priority: a one-piece target, trade, an item owned by a character, the common inventory, the
    /// backpack window, and finally any other target. isDoubleClick matters only in the trade and
    /// common-inventory paths.
    /// </summary>
    public bool MoveItemStackToNextActiveInventory(Item item, bool isDoubleClick)
    {	
	    bool moved = false;

		var nextOne = GetNextActiveInventory(item);
		Inventory targetInventory = nextOne;
	    // A one-piece target takes priority over every other rule below, trade included.
	    if (nextOne != null && targetInventory.ItemPlace == ItemContainer.MaxOnePieceOfItem && item.InventoryStillContainsThisItem())
	    {
		    return MoveOneItemFromStackToNextActiveInventory(item);
	    }

		if (IsTradeActive)
	    {
		    Inventory sourceInventory = item.InInventory;

			moved = TradeClickMove(item, isDoubleClick, out targetInventory);

		    if (moved)
		    {
			    StaticTagFinder.WindowsManager.UiWindowTrade.OnItemMoved(sourceInventory, targetInventory);
			}
	    }
	    else if (item.InInventory.Owner != null)
	    {
		    // An owned item goes to the common inventory when it is open, otherwise to the target
		    // found above.
		    if (StaticTagFinder.CommonInventory.IsActive)
		    {
			    moved = MoveItemToOrFromCommonInventoryOnClick(item, isDoubleClick);
		    }
		    else if (targetInventory != null)
		    {
			    if (targetInventory.ItemPlace == ItemContainer.MaxOnePieceOfItem)
			    {
				    moved = MoveOneItemFromStackToNextActiveInventory(item);
			    }
			    else
			    {
				    moved = MoveItemToAnotherInventory(item, targetInventory);
			    }
		    }
	    }
	    else if (StaticTagFinder.CommonInventory.IsActive)
	    {
		    if (StaticTagFinder.WindowsManager.UiWindowBastion.IsWindowOpen())
		    {
			    // The bastion's staged amount is measured before and after the move. Example: 3
			    // before and 5 after reports a change of 2 to the limit notification.
			    int oldAmount = StaticTagFinder.InteractiveObjectManager.BastionBox.BeforeSendInventory.GetAmountOfItemsWithId(item.Id);
			    moved = MoveItemToOrFromCommonInventoryOnClick(item, isDoubleClick);
			    int newAmount = StaticTagFinder.InteractiveObjectManager.BastionBox.BeforeSendInventory.GetAmountOfItemsWithId(item.Id);

			    TryAddBastionNotification(moved, item, newAmount - oldAmount);
			}
			else
			{
				moved = MoveItemToOrFromCommonInventoryOnClick(item, isDoubleClick);
			}
	    }
	    else if (StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.IsWindowOpen())
	    {
		    Inventory backpack = StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.Backpack;
		    moved = CheckIfMovingFromCommonInventoryAndTryMoveToNextActiveInventory(item, backpack);
	    }
	    else if (targetInventory != null)
	    {
		    moved = CheckIfMovingFromCommonInventoryAndTryMoveToNextActiveInventory(item, targetInventory);
	    }

	    return moved;
    }

    /// <summary>
    /// Reports only when the move succeeded and the clicked item's inventory, after the move, is
    /// the common inventory.
    /// </summary>
    private void TryAddBastionNotification(bool itemMoved, Item item, int itemChange)
    {
        if (itemMoved && item.InInventory.ItemPlace == ItemContainer.CommonInventory)
        {
            StaticTagFinder.WindowsManager.UiWindowBastion.TryAddItemLimitReachedNotification(item, itemChange);
        }
    }

    /// <summary>
    /// Moves an item into or out of the common inventory on click. In NightChoices mode, items
    /// leave the common inventory for the first suitable scavenger or guard inventory, and any
    /// other item goes back to the common inventory. In other modes the item goes into the common
    /// inventory, or out to the next active inventory. Returns false when nothing moved.
    /// </summary>
    private bool MoveItemToOrFromCommonInventoryOnClick(Item item, bool doubleClick)
    {
        Inventory targetInventory;
        bool anotherInventoryOpen = IsAnotherInventoryOpen(item);

        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.NightChoices))
        {
	        if (item.InInventory.ItemPlace == ItemContainer.CommonInventory)
	        {
		        targetInventory = StaticTagFinder.WindowsManager.UiWindowNightChoices.GetFirstScavengeOrGuardProperInventory(item);

		        if (targetInventory != null)
		        {
			        if (doubleClick)
			        {
				        return MoveFromCommonInventoryOnDoubleClick(item, targetInventory);
			        }
			        else
			        {
				        return MoveFromCommonInventoryOnSingleClick(item, targetInventory);
			        }
		        }
	        }
	        else
	        {
				// Despite its name, this variable holds the source inventory, which is redrawn
				// after the move along with the common inventory window.
				var commonInventory = item.InInventory;
				targetInventory = StaticTagFinder.CommonInventory.Inventory;
		        if(MoveItemToAnotherInventory(item, targetInventory))
				{
					StaticTagFinder.WindowsManager.UiWindowCommonInventory.RefreshWindow();
					commonInventory.Refresh();
					return true;
				}
	        }
        }
        else if(item.InInventory != StaticTagFinder.CommonInventory.Inventory)
        {
	        targetInventory = StaticTagFinder.CommonInventory.Inventory;
	        return MoveItemToAnotherInventory(item, targetInventory);
        }
        else if (item.InInventory == StaticTagFinder.CommonInventory.Inventory)
        {
            // Outside NightChoices mode the destination comes from the general target rules, and
            // double and single clicks then share the same split logic as in NightChoices.
            targetInventory = GetNextActiveInventory(item);

            if (doubleClick)
            {
                return MoveFromCommonInventoryOnDoubleClick(item, targetInventory);
            }
            else
            {
                return MoveFromCommonInventoryOnSingleClick(item, targetInventory);
            }
        }
	    return false;
    }
	
    /// <summary>
    /// The trade manager chooses the destination. A double click moves the whole item; a single
    /// click moves a copy of amount 1 and removes one unit from the source only if that copy
    /// landed. targetInventory is set even when it is null.
    /// </summary>
    private bool TradeClickMove(Item item, bool isDoubleClick, out Inventory targetInventory)
    {
		bool moved = false;
	    targetInventory = StaticTagFinder.TradeManager.GetInventoryToMoveOnClick(item);
	    Inventory sourceInventory = item.InInventory;

	    if (targetInventory != null)
		{
				if (isDoubleClick)
				{
					moved = MoveItemToAnotherInventory(item, targetInventory);
				}
				else
				{
					Item oneItem = new Item(item);
					oneItem.Amount = 1;
					if(MoveItemToAnotherInventory(oneItem, targetInventory))
					{
						sourceInventory.RemoveOneItem(item);
						moved = true;
					}
				}
		}

	    // After a successful move the source is restacked, unneeded trade slots are hidden and the
	    // trader's reaction is recomputed; a failed move plays the error sound.
	    if (moved)
	    {
		    StaticTagFinder.WindowsManager.UiWindowTrade.StackItemsIfNeeded(sourceInventory);
		    StaticTagFinder.WindowsManager.UiWindowTrade.HideNotNeededInventorySlots();
		    StaticTagFinder.WindowsManager.UiWindowTrade.RefreshTraderReaction();
	    }
	    else
	    {
		    StaticTagFinder.AudioController.PlayItemErrorSound();
	    }

	    return moved;
    }

    /// <summary>
    /// Passes the whole item on; how much of it fits is left to MoveItemToAnotherInventory and the
    /// target's AddItem.
    /// </summary>
    private bool MoveFromCommonInventoryOnSingleClick(Item item, Inventory targetInventory)
    {
		Debug.Log("from inventory single click");
        return MoveItemToAnotherInventory(item, targetInventory);
    }

    /// <summary>
    /// Moves at most one stack's worth out of the common inventory: enough to fill the first stack
    /// of the same id in the target, or one full MaxStack when there is none. Example: a target
    /// stack at 7 of 10 and 5 clicked units give 3 moved and 2 left in the common inventory.
    /// </summary>
    private bool MoveFromCommonInventoryOnDoubleClick(Item item, Inventory targetInventory)
    {
        if (targetInventory.ItemPlace == ItemContainer.OnlyTake)
        {
            return false;
        }
        // Sorting by slot number makes the list order follow slot numbers before the first stack
        // of this id is searched.
        targetInventory.SortItemsBySlotNumber();

        Item itemSlottedWithSameItem = targetInventory.GetFirstItemOfID(item.Id);
        if (itemSlottedWithSameItem != null)
        {
            int itemPlaceLeft = itemSlottedWithSameItem.MaxStack - itemSlottedWithSameItem.Amount;
            if (item.Amount > itemPlaceLeft)
            {
                Item oneItem = new Item(item);
                oneItem.Amount = itemPlaceLeft;
                if (MoveItemToAnotherInventory(oneItem, targetInventory))
                {
                    item.InInventory.RemoveSpecificItem(item, itemPlaceLeft);
                    return true;
                }
                return false;
            }
            else
            {
                return MoveItemToAnotherInventory(item, targetInventory);
            }
        }
        else
        {
            // Example: 25 units with MaxStack 10 and no matching stack move a copy of 10 and leave
            // 15; 8 units fall through and move whole.
            if (item.Amount > item.MaxStack)
            {
                Item oneItem = new Item(item);
                oneItem.Amount = item.MaxStack;
                if (MoveItemToAnotherInventory(oneItem, targetInventory))
                {
                    item.InInventory.RemoveSpecificItem(item, item.MaxStack);
                    return true;
                }

                return false;
            }
        }
        return MoveItemToAnotherInventory(item, targetInventory);
    }

    /// <summary>
    /// A stack of more than one unit leaving the common inventory opens the item-manage panel for
    /// choosing an amount, aimed at the target's first free slot, and returns false because nothing
    /// has moved yet. Any other item moves at once.
    /// </summary>
    private bool CheckIfMovingFromCommonInventoryAndTryMoveToNextActiveInventory(Item item, Inventory targetInventory)
    {
        if (item.InInventory.ItemPlace == ItemContainer.CommonInventory && item.Amount > 1)
        {
			var itemManagePanel = StaticTagFinder.WindowsManager.UiWindowItemManage;
			if (itemManagePanel.IsWindowOpen())
			{
				itemManagePanel.CloseWindow();
			}
			itemManagePanel.InitForCommonInventory(item, targetInventory, targetInventory.GetFirstFreeSlot());
        }
		else
		{
			return MoveItemToAnotherInventory(item, targetInventory);
		}
		return false;
    }

    /// <summary>
    /// Uses the item for the selected character's action; nothing happens without a selected
    /// character or with an amount of 0. In SCAVENGE mode the current window closes before use, in
    /// other modes after it.
    /// </summary>
    public void UseItem(Item item)
    {
        Character character = StaticTagFinder.UnitsManager.SelectedCharacter;

        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            if (item.Amount > 0 && character != null)
            {
                CloseCurrentWindowIfNeeded();
                item.UseItem(character.Action);
            }
        }
        else
        {
            if (item.Amount > 0 && character != null)
            {
                item.UseItem(character.Action);
                CloseCurrentWindowIfNeeded();
            }
        }
    }

    public bool IsCommonInventeoryOrBackpackOpen()
    {
        return StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.IsWindowOpen() || StaticTagFinder.CommonInventory.IsActive;
    }

    /// <summary>
    /// The first five checks are exclusive: the first open window among water source, pile,
    /// vegetables, rat trap and animal building is closed and the method returns. If none of them
    /// is open, the common inventory, backpack and bastion box are each closed if open. Example:
    /// with a pile and a backpack open, only the pile closes.
    /// </summary>
    public void CloseCurrentWindowIfNeeded()
    {
		if (StaticTagFinder.WindowsManager.UiWindowWaterSource.IsWindowOpen())
        {
            StaticTagFinder.WindowsManager.UiWindowWaterSource.CloseWindowFromCode();
            return;
        }


        if (StaticTagFinder.WindowsManager.UiPile.IsWindowOpen())
        {
            StaticTagFinder.WindowsManager.UiPile.CloseWindowAndDontBreakAction();
            return;
        }

        if (StaticTagFinder.WindowsManager.UiWindowVegetables.IsWindowOpen())
	    {
		    StaticTagFinder.WindowsManager.UiWindowVegetables.CloseWindowAndDontBreakAction();
			return;
	    }
		if (StaticTagFinder.WindowsManager.UiWindowRatTrap.IsWindowOpen())
	    {
		    StaticTagFinder.WindowsManager.UiWindowRatTrap.CloseWindowAndDontBreakAction();
			return;
	    }

		if (StaticTagFinder.UiAnimalBuilding.IsWindowOpen())
	    {
		    StaticTagFinder.UiAnimalBuilding.CloseWindow();
			return;
	    }
		
		if (StaticTagFinder.CommonInventory.IsActive)
        {
            StaticTagFinder.CommonInventory.CloseCommonInventory(true, true, true);
        }
        if (StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.IsWindowOpen())
        {
            StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.CloseWindow(StaticTagFinder.UnitsManager.SelectedCharacter);
        }
        if (StaticTagFinder.WindowsManager.UiWindowBastionBox.IsWindowOpen())
        {
            StaticTagFinder.WindowsManager.UiWindowBastionBox.CloseWindowFromCode();
        }
    }

    /// <summary>
    /// The item-manage panel is closed first, if open, so it is set up afresh as a split window for
    /// this item.
    /// </summary>
    public void SplitItem(Item item)
    {
        var itemManagePanel = StaticTagFinder.WindowsManager.UiWindowItemManage;
        if (itemManagePanel.IsWindowOpen())
        {
            itemManagePanel.CloseWindow();
        }
        itemManagePanel.InitSplitWindow(item);
    }

	/// <summary>
	/// Core move of a whole item between inventories, shared by most paths above. In-use items and
	/// moves within one inventory return false. Common-inventory and unlimited-holder targets take
	/// the item through their own methods and report true. Other targets go through AddItem, and
	/// the source stack is removed only if the target had room beforehand.
	/// </summary>
	public static bool MoveItemToAnotherInventory(Item item, Inventory targetInventory)
    {
	    if (item.IsInUse || item.InInventory == targetInventory)
	    {
		    return false;
	    }

        // Computed before the move, because a successful move changes item.InInventory.
        bool tryEquip = item.InInventory != null && item.InInventory.ItemPlace != ItemContainer.Backpack && targetInventory != null && targetInventory.ItemPlace == ItemContainer.Backpack;

        if (targetInventory.ItemPlace == ItemContainer.CommonInventory)
        {
            StaticTagFinder.CommonInventory.MoveItemToUnlimitedInventory(item);
            return true;
        }
        else if (targetInventory.UnlimitedInventoryHolder != null)
        {
            targetInventory.UnlimitedInventoryHolder.MoveItemTo(item);
            return true;
        }
        
        // Room is checked before AddItem, because adding changes the target's free space; this
        // value decides below whether the source stack is removed.
        bool havePlaceForItem = targetInventory.HavePlaceForItem(item);
        
        var inventoryInWhichWasTheItem = item.InInventory;
        // AddItem takes the item by ref, so item may refer to a different object afterwards; the
        // calls below use that reference.
        bool added = targetInventory.AddItem(ref item);
        // An item coming out of the common inventory is logged as a changed item there while any
        // amount of it remains.
        if (added && (inventoryInWhichWasTheItem.ItemPlace == ItemContainer.CommonInventory) && item.Amount > 0)
        {
	        StaticTagFinder.CommonInventory.AddToChangedItems(item, true);
        }

        if (havePlaceForItem)
        {
            inventoryInWhichWasTheItem.RemoveItemStack(item);
        }

        // On failure both inventories raise their state-changed event, so their views are rebuilt
        // from the unchanged data.
        if (!added)
		{
			if (inventoryInWhichWasTheItem != null)
			{
				inventoryInWhichWasTheItem.CallOnInventoryStateChanged();
			}
			if (targetInventory != null)
			{
				targetInventory.CallOnInventoryStateChanged();
			}
		}

        if (added && tryEquip)
        {
	        // The method is static, so the equip attempt goes through the manager instance from
	        // StaticTagFinder, with the equipment check skipped.
	        StaticTagFinder.InventoryManager.TryEquipItemOnMoved(item, true);
        }

        return added;
    }

    /// <summary>
    /// Creates a new item of the given id and amount from the item database; an unknown id logs an
    /// error and returns null.
    /// </summary>
    public Item SpawnItemOfID(int id, int amount, float rotTime = -1)
    {
        int iterator = -1;
        // Scans the whole list and keeps the last index whose Id matches.
        for (int i = 0; i < _itemDb.Items.Count; i++)
        {
            if (_itemDb.Items[i].Id == id)
            {
                iterator = i;
            }
        }

        if (iterator == -1)
        {
            Debug.LogError("Can't find item of ID: " + id);
            return null;
        }

        Item newItem = _itemDb.CreateNewItem(id, amount);
        // -1 means no rot time was given, so the database entry's RotTime is used. Example:
        // SpawnItemOfID(id, 3) gives 3 units with the database rot time.
        newItem.RotTime = rotTime != -1 ? rotTime : _itemDb.Items[iterator].RotTime;
        return newItem;
    }

    /// <summary>
    /// Puts an item into a slot already known to be empty or its own. Stacks from the common
    /// inventory larger than MaxStack are split; other items move whole. The target's amount of
    /// this id is measured before and after so a move into the bastion's staged inventory can
    /// report the change.
    /// </summary>
    public void ChangeItemSlot(Item item, Inventory targetInventory, int targetSlot, bool isFromCommonInventory = false)
    {
	    int amountBefore = targetInventory.GetAmountOfItemsWithId(item.Id);
        Debug.Log("Changing item slot.");
        bool moveToNewInventory = item.InInventory != targetInventory;

        // Example: 25 units with MaxStack 10 put a new stack of 10 in the target slot and leave 15
        // in the common inventory; both inventories are redrawn and raise their state-changed
        // event.
        if (isFromCommonInventory && (item.Amount > item.MaxStack))
        {
            Item oneBuildItem = new Item(item);
            oneBuildItem.Slot = targetSlot;
            oneBuildItem.Amount = oneBuildItem.MaxStack;
            oneBuildItem.InInventory = targetInventory;
            targetInventory.Items.Add(oneBuildItem);
            item.Amount -= item.MaxStack;
            item.InInventory.Refresh();
            item.InInventory.CallOnInventoryStateChanged();
            targetInventory.Refresh();
            targetInventory.CallOnInventoryStateChanged();

            if (moveToNewInventory)
            {
                item.TryPlayScaleAnimation();
                oneBuildItem.TryPlayScaleAnimation();
            }
        }
        else
        {           
			//Set slot to targetSlot
			item.Slot = targetSlot;

            // The item is added to the target before it is removed from its old inventory, which
            // is still reachable through item.InInventory until that field is reassigned below.
            if(moveToNewInventory)
            {
                targetInventory.Items.Add(item);
                item.InInventory.RemoveItemStack(item);
            }           
            
			// Slot objects are updated only for an active inventory, which is expected to have
			// slots shown; an inactive one picks up the item from its list later.
			if (targetInventory.ActiveInventory)
			{
				targetInventory.InventorySlots[targetSlot].CurrentItem = item;
			}

            //Apply changes, to the target inventory
            item.InInventory = targetInventory;
            // By this point item.InInventory has been set to the target, so the redraw and
            // state-changed event apply to the target only.
            item.InInventory.Refresh();
            item.InInventory.CallOnInventoryStateChanged();
            item.TryPlayScaleAnimation();
        }

        int amountAfter = targetInventory.GetAmountOfItemsWithId(item.Id);

        // The difference between the two amounts is the number of units the bastion's staged
        // inventory gained.
        if (targetInventory == StaticTagFinder.InteractiveObjectManager.BastionBox.BeforeSendInventory)
        {
            StaticTagFinder.WindowsManager.UiWindowBastion.TryAddItemLimitReachedNotification(item, amountAfter-amountBefore);
        }
    }

    /// <summary>
    /// Redraws each active registered inventory from its item list.
    /// </summary>
    public void RefreshAllActiveInventories()
    {
        foreach (KeyValuePair<int, Inventory> kvp in _registredInventories)
        {
            if (kvp.Value.ActiveInventory)
            {
                kvp.Value.ShowItemsInInventorySlots();
            }
        }
    }

    /// <summary>
    /// Stack items based on id or component type if it is changeable
    /// </summary>
    public List<Item> ForceStackItems(List<Item> items)
    {
	    // Merges items of the same kind into one entry and returns the merged list; no MaxStack
	    // limit is applied and kept items have their Amount changed in place. Example: [A id 1 ×2,
	    // B id 2 ×1, C id 1 ×3] is walked from the end: C is kept, B is kept, A is added to C,
	    // giving [B, C ×5] after the reverse.
	    var stackedItems = new List<Item>();
	    int i = items.Count;
	    while (i-- > 0)
	    {
		    Item item = items[i];
		    Item itemToStackWith = null;
		    if (item.IsChangeable)
		    {
			    itemToStackWith = stackedItems.Find(x => x.IsStackableWithAnotherChangeableItem(item));
		    }
		    else
		    {
			    itemToStackWith = stackedItems.Find(x => x.Id == item.Id);
		    }

		    if (itemToStackWith != null)
		    {
			    // Items with MaxStack 1 are kept as separate entries even when they match.
			    if (itemToStackWith.MaxStack > 1)
			    {
				    itemToStackWith.Amount += item.Amount;
			    }
			    else
			    {
				    stackedItems.Add(item);
			    }
		    }
		    else
		    {
			    stackedItems.Add(item);
		    }
	    }

	    // The list was built from the end, so reversing it brings the kept items back to their
	    // input order.
	    stackedItems.Reverse();
	    return stackedItems;
    }

    /// <summary>
    /// Stacks item onto the one in the target slot, reading that item from the slot object, so the
    /// target must have slots shown. The return value is true when some amount changed and false
    /// when the target was in use or already full.
    /// </summary>
    private bool StackItems(Item item, Inventory sourceInventory, Inventory targetInventory, int targetSlot)
    {
        Debug.Log(string.Format("stacking items. Item {0} slots: {1}-{2}", LanguageManager.Translate(item.Name), item.Slot, targetSlot));
        Item targetItem = targetInventory.InventorySlots[targetSlot].CurrentItem;
		// An in-use target refuses the stack and the source is redrawn so the dragged item
		// returns.
		if (targetItem.IsInUse)
		{
			sourceInventory.Refresh();
			return false;
		}
        bool sourceRefresh = false;
        bool targetRefresh = false;
        bool repositionCommonInventoryWindow = false;

        // Example with MaxStack 10: 4 onto 3 gives 7 in the target and removes the source stack; 5
        // onto 8 fills the target to 10 and leaves 3 in the source.
        int amountSum = item.Amount + targetItem.Amount;
        if (amountSum <= targetItem.MaxStack)
        {
            targetItem.RotTime = CombineRotTimes(item, targetItem);
            targetItem.Amount = amountSum;
            targetRefresh = true;

            sourceInventory.RemoveItemStack(item);

			// The source slot object is cleared only when its index is within the slot list.
			if (item.InInventory.InventorySlots.Count > item.Slot)
			{
				item.InInventory.InventorySlots[item.Slot].CurrentItem = null;
			}

            repositionCommonInventoryWindow = true;
        }
        else if (amountSum > targetItem.MaxStack)
        {
            // Only a target that was not yet full counts as changed.
            if (targetItem.Amount < targetItem.MaxStack)
            {
                targetRefresh = true;
                repositionCommonInventoryWindow = true;
            }

            targetItem.RotTime = CombineRotTimes(item, targetItem);
            item.RotTime = CombineRotTimes(item, targetItem);

            // The room left in the target is what the source gives up; with no room left and a
            // source outside the common inventory, the two stacks swap places instead.
            int restAmount = targetItem.MaxStack - targetItem.Amount;
            targetItem.Amount = targetItem.MaxStack;

            if (restAmount > 0)
            {
                item.InInventory.RemoveSpecificItem(item, restAmount);
                sourceRefresh = true;
                repositionCommonInventoryWindow = true;
            }
            else if (restAmount == 0 && item.InInventory.ItemPlace != ItemContainer.CommonInventory)
            {
                SwapItems(item, targetItem.InInventory, targetItem.Slot);
                item.InInventory.InventorySlots[item.Slot].InitAmountAnimation();
                targetItem.InInventory.InventorySlots[targetItem.Slot].InitAmountAnimation();
            }
        }


        // Both inventories raise their state-changed event whichever branch ran; common-inventory
        // sides are redrawn through the common window, the others through Refresh.
        sourceInventory.CallOnInventoryStateChanged();
        targetInventory.CallOnInventoryStateChanged();

		if (sourceInventory.ItemPlace == ItemContainer.CommonInventory)
		{
			StaticTagFinder.WindowsManager.UiWindowCommonInventory.RefreshWindow(item);
		}
		else
		{
			sourceInventory.Refresh();
		}
		if (targetInventory.ItemPlace == ItemContainer.CommonInventory)
		{
			StaticTagFinder.WindowsManager.UiWindowCommonInventory.RefreshWindow(targetItem);
		}
		else
		{
			targetInventory.Refresh();
      }

        //if common inventory window is open and change of any of items is different from 0 - recalculate inventory window position
        if (repositionCommonInventoryWindow && sourceRefresh)
        {
			// Reported only when an amount changed and the flag for that side is set; a source
			// whose whole stack was merged does not get this call.
			sourceInventory.OnAmountChanged(item);
		}
		if (repositionCommonInventoryWindow && targetRefresh)
		{
			targetInventory.OnAmountChanged(targetItem);
		}
        return repositionCommonInventoryWindow;
    }

    /// <summary>
    /// Exchanges item with the item in the target slot. The swap is refused when the source is
    /// OnlyTake, when the source is the ammo container and the target item is not an arrow, or when
    /// the target item is in use; each refusal redraws the source so the dragged item returns.
    /// </summary>
    private bool SwapItems(Item item, Inventory targetInventory, int targetSlot)
    {
        Item targetItem = targetInventory.InventorySlots[targetSlot].CurrentItem;
		Inventory inventoryInWhichWasItem = item.InInventory;

	    if (inventoryInWhichWasItem.ItemPlace == ItemContainer.OnlyTake)
	    {
		    StaticTagFinder.AudioController.PlayItemErrorSound();

		    inventoryInWhichWasItem.Refresh();
		    return false;
	    }
		// Only arrows can be swapped into the ammo container.
		if (targetItem.Id != SpecialItemsIds.Arrow && inventoryInWhichWasItem.ItemPlace == ItemContainer.Ammo)
		{
			inventoryInWhichWasItem.Refresh();
			return false;
		}
		if (targetItem.IsInUse)
		{
			inventoryInWhichWasItem.Refresh();
			return false;
		}

		Debug.Log(
            $"Swaping {LanguageManager.Translate(item.Name)} with {LanguageManager.Translate(targetItem.Name)}. From inv {item.InInventory.Name} to inv {targetInventory.Name}. Slots {item.Slot}<->{targetSlot}");

	    if (item.InInventory != targetInventory)
	    {
			// From the common inventory, the displaced item goes into its unlimited storage
			// instead of taking over the dragged item's slot there.
			if (inventoryInWhichWasItem.ItemPlace == ItemContainer.CommonInventory)
		    {
				StaticTagFinder.CommonInventory.MoveItemToUnlimitedInventory(targetItem);
			    inventoryInWhichWasItem.RemoveItemStack(item, true);
			    targetInventory.Items.Add(item);
			    targetInventory.RemoveItemStack(targetItem, true);
			    StaticTagFinder.WindowsManager.UiWindowCommonInventory.RefreshWindow();
		    }
		    else
		    {
			    // Between two slotted inventories, each item is taken out of its own item list and
			    // added to the other's.
			    inventoryInWhichWasItem.RemoveItemStack(item, true);
			    inventoryInWhichWasItem.Items.Add(targetItem);
			    targetInventory.RemoveItemStack(targetItem, true);
			    targetInventory.Items.Add(item);
		    }
	    }

        // targetItem takes item's old slot before item.Slot is overwritten. Example: item in slot
        // 2 and target in slot 5 end up in slots 5 and 2.
        targetItem.Slot = item.Slot;
        item.Slot = targetSlot;
        item.InInventory = targetInventory;
        targetItem.InInventory = inventoryInWhichWasItem;

        item.InInventory.Refresh();
        targetItem.InInventory.Refresh();

        item.TryPlayScaleAnimation();
        targetItem.TryPlayScaleAnimation();

        item.InInventory.CallOnInventoryStateChanged();
        targetItem.InInventory.CallOnInventoryStateChanged();
        return true;
    }

    /// <summary>
    /// Hides every pooled panel, creates panels until there is one per character, then initialises
    /// and shows panel i for character i. Example: with 3 panels and 5 characters, 2 are created;
    /// with 5 panels and 2 characters, 3 stay hidden.
    /// </summary>
    private void SetExpeditionInventorySlotsForCharacters(List<Character> characters)
    {
	    for (int j = 0; j < ExpeditionInventories.Count; j++)
	    {
		    ExpeditionInventories[j].gameObject.SetActive(false);
	    }

	    for (int i = 0; i < characters.Count; i++)
	    {
			ExpeditionInventory expeditionInventory;
		    if (ExpeditionInventories.Count <= i)
		    {
				expeditionInventory = Instantiate(ExpeditionInventoryPrefab, ExpeditionInventoriesHolder);
			    ExpeditionInventories.Add(expeditionInventory);
			}
			else
		    {
				expeditionInventory = ExpeditionInventories[i];
			}
			expeditionInventory.Init(characters[i], true);
		    expeditionInventory.gameObject.SetActive(true);
		}
    }

    /// <summary>
    /// Clearing the rewards inventory's ActiveInventory flag together with its object matters,
    /// because TryDropItem checks that flag before sending items there.
    /// </summary>
    public void HideExpeditionInventories()
    {
        ExpeditionInventoriesHolder.gameObject.SetActive(false);
		_textEventRewardsInventory.gameObject.SetActive(false);
	    _textEventRewardsInventory.ActiveInventory = false;

        for (int i = 0; i < ExpeditionInventories.Count; i++)
        {
            ExpeditionInventories[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ExpeditionInventories must already hold an entry for each character, as
    /// SetExpeditionInventorySlotsForCharacters ensures; a shorter list makes the index throw.
    /// </summary>
    private void LoadExpeditionPlanningInventories(List<Character> characters)
    {
        ExpeditionInventoriesHolder.gameObject.SetActive(true);
        for (int i = 0; i < characters.Count; i++)
        {
		    ExpeditionInventories[i].Refresh();
	    }
    }

    /// <summary>
    /// Shows the expedition panels and the rewards inventory. With a character list, every playable
    /// backpack is made inactive first, so only the listed characters' backpacks stay active, each
    /// paired with the panel of the same index. With null, the panels already visible are only
    /// redrawn.
    /// </summary>
    private void LoadOnExpeditionInventories(List<Character> characters)
    {
        ExpeditionInventoriesHolder.gameObject.SetActive(true);
		_textEventRewardsInventory.gameObject.SetActive(true);
		_textEventRewardsInventory.ActiveInventory = true;

	    _textEventRewardsInventory.ShowItemsInInventorySlots();

		if (characters != null)
        {
            List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
	        for (int i = 0; i < playableCharacters.Count; i++)
	        {
		        var inventory = playableCharacters[i].Equipment.Backpack;
				inventory.ActiveInventory = false;
			}
            for (int i = 0; i < characters.Count; i++)
            {
				var inventory = characters[i].Equipment.Backpack;
				ExpeditionInventories[i].gameObject.SetActive(true);
	            inventory.ActiveInventory = true;
	            inventory.ShowItemsInInventorySlots();

			}
        }
        else
        {
            for (int i = 0; i < ExpeditionInventories.Count; i++)
            {
                if (ExpeditionInventories[i].gameObject.activeSelf)
                {
					ExpeditionInventories[i].Inventory.ShowItemsInInventorySlots();
				}
            }
        }
    }

    /// <summary>
    /// Applies the same active state to every playable character's backpack.
    /// </summary>
    public void SetCharacterInventoriesActive(bool state)
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].Equipment.SetBackpackActive(state);
        }
    }

    /// <summary>
    /// Checks component requirements, needing any one of them when needAnyComponent is set and
    /// every one otherwise. In CASTLE mode amounts are counted over all playable backpacks plus the
    /// common inventory; in other modes only over the given character's backpack. Example: need 2
    /// Food and 1 Drink with all required, owning 3 Food and 0 Drink, returns false at Drink.
    /// </summary>
    public static bool DoCharacterHaveComponent(CharacterEquipmentOld characterEquipment, List<ItemComponentInfo> itemComponentInfos, bool needAnyComponent)
    {
        int amountOwned;
        for (int i = 0; i < itemComponentInfos.Count; i++)
        {
            ItemComponentInfo itemComponentInfo = itemComponentInfos[i];
            bool haveComponentAmount;
	        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
	        {
				amountOwned = CountItemsWithComponent(itemComponentInfo.Type);
		        haveComponentAmount = amountOwned >= itemComponentInfo.Amount;
	        }
	        else
	        {
				amountOwned = characterEquipment.Backpack.GetAllItemsWithComponent(itemComponentInfo.Type).CountItems();
		        haveComponentAmount = amountOwned >= itemComponentInfo.Amount;
	        }

	        if (needAnyComponent && haveComponentAmount)
            {
                return true;
            }
            if (!needAnyComponent && !haveComponentAmount)
            {
                return false;
            }
        }


        // Reached after the loop only if no early return fired: with any required, nothing
        // matched; with all required, everything matched. An empty list therefore returns false
        // with any and true with all.
        if (needAnyComponent)
        {
            return false;
        }
        return true; //if every has enough stuff return true
    }

    /// <summary>
    /// Forgets the pressed and last-clicked items and empties the pending list, so the next
    /// mouse-up starts a fresh click sequence.
    /// </summary>
    public void LeftClickReset()
    {
		_itemLeftClicked = false;
        _lastClickedItem = null;
        _nowClickedItem = null;

	    ClearItemClickTimers();
    }

    /// <summary>
    /// Mouse-down half of click handling: hides the context menu and records the pressed item for
    /// UpdateTick.
    /// </summary>
    public void LeftClickItem(Item item)
    {
		UiManager.Instance.UiItemContextMenu.ForceHide();

		_mouseDownPos = Input.mousePosition;
	    _nowClickedItem = item;
	    // A null item leaves _itemLeftClicked as it was, but UpdateTick also needs a non-null
	    // pressed item, so the following mouse-up is ignored.
	    if (item != null)
	    {
		    _itemLeftClicked = true;
		}
	}

	/// <summary>
	/// Sums the id over every playable character's backpack plus the common inventory.
	/// </summary>
	private static int CountItems(int Id)
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        int amount = 0;
        for (int i = 0; i < characters.Count; i++)
        {
            amount += CountItemsInCharacter(characters[i].Equipment, Id);
        }
        amount += StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithId(Id);
        return amount;
    }

    /// <summary>
    /// Backpacks only; the common inventory is not counted here.
    /// </summary>
    public static int CountItemsInCharacters(List<Character> characters, int Id)
    {
        int amount = 0;
        for (int i = 0; i < characters.Count; i++)
        {
            CharacterEquipmentOld charEq = characters[i].Equipment;
            amount += CountItemsInCharacter(charEq, Id);
        }
        return amount;
    }

    public static int CountItemsInCharacter(CharacterEquipmentOld characterEquipment, int Id)
    {
        return characterEquipment.Backpack.GetAmountOfItemsWithId(Id);
    }

    /// <summary>
    /// Compares against every pooled panel, hidden ones included.
    /// </summary>
    public bool IsItemInExpInventory(Item item)
    {
	    for (int i = 0; i < ExpeditionInventories.Count; ++i)
	    {
		    if (item.InInventory == ExpeditionInventories[i].Inventory)
		    {
			    return true;
		    }
	    }
	    return false;
    }

    /// <summary>
    /// Maps a requirement's inventory type to an inventory; null when no character is selected for
    /// Backpack, for both bastion-history types, and for any unknown type.
    /// </summary>
    public Inventory GetInventoryBasedOnRequirementType(RequirementInventoryType inventoryType)
    {
        switch (inventoryType)
        {
            case RequirementInventoryType.Backpack:
                if (StaticTagFinder.UnitsManager.SelectedCharacter != null)
                {
                    return StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.Backpack;
                }
                else
                {
                    return null;
                }
            case RequirementInventoryType.BastionPanelInventory:
                return StaticTagFinder.InteractiveObjectManager.BastionBox.BeforeSendInventory;
            case RequirementInventoryType.CommonInventory:
                return StaticTagFinder.CommonInventory.Inventory;
            case RequirementInventoryType.CurrentInventory:
                return GetProperInventoryForActualMode();
            case RequirementInventoryType.ItemsSentToBastionToday:
			case RequirementInventoryType.ItemsSentToBastionSinceTaskActivated:
				return null;
            default:
                return null;
        }
    }

	/// <summary>
	/// CASTLE mode uses the common inventory; SCAVENGE and NightChoices use the scavenger's
	/// backpack, or the common inventory when there is no scavenger; any other mode returns null.
	/// </summary>
	public Inventory GetProperInventoryForActualMode()
	{
		Inventory inventory = null;
		if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
		{
			inventory = StaticTagFinder.CommonInventory.Inventory;
		}
		else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) ||
		         StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.NightChoices))
		{
			if (StaticTagFinder.ScavengeManager.ScavengerCharacter != null)
			{
				inventory = StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.Backpack;
			}
			else
			{
				inventory = StaticTagFinder.CommonInventory.Inventory;
			}
		}
		return inventory;
	}

	/// <summary>
	/// Picks where a clicked item goes, by the first rule that applies: the open common inventory,
	/// the trade manager, the bastion's staged inventory, a NightChoices scavenger or guard
	/// inventory, the pile and backpack windows in SCAVENGE mode, and finally the registered
	/// inventories.
	/// </summary>
	private Inventory GetNextActiveInventory(Item item)
    {
		//if there is a common inventory and item is not from it move to the common inventory
		if(StaticTagFinder.CommonInventory.IsActive && item.InInventory != StaticTagFinder.CommonInventory.Inventory)
		{
			return StaticTagFinder.CommonInventory.Inventory;
		}

        //when trade is opened player can't choose the target inventory, so the trade decides where the item goes
        if (IsTradeActive)
        {
            // When nothing fits, the trade manager's choice is still returned as is, even null, so
            // the later rules are not tried.
            return StaticTagFinder.TradeManager.GetInventoryToMoveOnClick(item);
        }

        if (StaticTagFinder.WindowsManager.UiWindowBastion.IsWindowOpen())
        {
            return StaticTagFinder.InteractiveObjectManager.BastionBox.BeforeSendInventory;
        }

        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.NightChoices))
        {
            return StaticTagFinder.WindowsManager.UiWindowNightChoices.GetFirstScavengeOrGuardProperInventory(item);
        }

	    if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
	    {
		    // With both the pile and backpack windows open, items cross between them; an item from
		    // elsewhere, or an open backpack window alone, sends the item to the scavenger's
		    // backpack.
		    UiInventoryWindow pileWindow = StaticTagFinder.WindowsManager.UiPile;
		    UiBackpackWindow backpackWindow = StaticTagFinder.WindowsManager.UiWindowCharacterBackpack;
		    Inventory pileInventory = pileWindow.GetInventory();
		    Inventory characterInventory = StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.Backpack;

			// if both of them are open, move items between them when moving items from one inventory
		    if (pileWindow.IsWindowOpen() && backpackWindow.IsWindowOpen())
		    {
			    if (item.InInventory == pileInventory)
			    {
				    return characterInventory;
			    }

			    if (item.InInventory == characterInventory)
			    {
				    return pileInventory;
			    }
		    }
		    // if only backpack is open, move items from backpack
		    if (backpackWindow.IsWindowOpen())
		    {
			    return characterInventory;
		    }
	    }

	    //if nothing applies to player custom play condition, then iterate through inventories
		foreach (KeyValuePair<int, Inventory> kvp in _registredInventories)
        {
            // The fallback takes the first active registered inventory without an owner, other
            // than the item's own; Dictionary enumeration order is not guaranteed, so with several
            // candidates the choice is not fixed by this code.
            Inventory inventory = kvp.Value;
            if (inventory.ActiveInventory && item.InInventory != inventory && inventory.Owner == null)
            {
                return inventory;
            }
        }
        return null;
    }

    /// <summary>
    /// Null entries in the params array are skipped, so callers can pass inventories that may not
    /// exist.
    /// </summary>
    public int GetAmountOfItemFromInventories(int itemId, params Inventory[] inventories)
    {
        int invSum = 0;
        for (int i = 0; i < inventories.Length; i++)
        {
            Inventory inv = inventories[i];
            if (inv != null)
            {
                invSum += inv.GetAmountOfItemsWithId(itemId);
            }
        }

        return invSum;
    }

    /// <summary>
    /// Tests the listed items against the common inventory together with the scavenger's backpack,
    /// when there is a scavenger. Each relationship has its own branch, and a relationship that
    /// fails its test, or has no branch, returns false.
    /// </summary>
    public bool CheckItemOwnedRequirementInCommonInventoryAndBackpack(RelationshipOfOrder relationshipOfOrder, List<ItemInfo> items)
    {
        Inventory backpack = null;
        if (StaticTagFinder.ScavengeManager.ScavengerCharacter != null)
        {
            backpack = StaticTagFinder.ScavengeManager.ScavengerCharacter.Equipment.Backpack;
        }

        if (relationshipOfOrder == RelationshipOfOrder.HigherThanOrExactly)
        {
            // LowerThan is the negation of the HigherThanOrExactly check; Any needs each listed id present
            // in the store or backpack.
            bool checkinventory = StaticTagFinder.CommonInventory.Inventory.HaveEveryItemFromList(items, 1, backpack != null ? backpack.Items : null);
            if (checkinventory)
            {
                return true;
            }
        }

        // Exactly is the only branch that passes the backpack inventory itself rather than its
        // item list.
        if (relationshipOfOrder == RelationshipOfOrder.Exactly)
        {
            bool checkinventory = StaticTagFinder.CommonInventory.Inventory.HaveExactlyEveryItemFromList(items, backpack);
            if (checkinventory)
            {
                return true;
            }
        }

        if (relationshipOfOrder == RelationshipOfOrder.LowerThan)
        {
            var checkinventory = StaticTagFinder.CommonInventory.Inventory.HaveEveryItemFromList(items, 1, backpack != null ? backpack.Items : null);
            if (!checkinventory)
            {
                return true;
            }
        }

        if (relationshipOfOrder == RelationshipOfOrder.Any)
        {
            bool isSatisfied = true;
            for (int i = 0; i < items.Count; i++)
            {
                // Any item can fail this check, so the final result needs all of them to pass; an
                // empty list leaves isSatisfied true.
                bool checkinventory = StaticTagFinder.CommonInventory.Inventory.HaveAnyItemOfId(items[i].Id);
	            bool backpackResult = false;
	            if (backpack != null)
	            {
					backpackResult = backpack.HaveAnyItemOfId(items[i].Id);
				}
				if (!checkinventory && !backpackResult)
                {
                    isSatisfied = false;
                }
            }

            if (isSatisfied)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// itemInfo is passed by ref, so the amount still needed carries from one character to the
    /// next. Example: needing 5 with 3 in the first backpack asks the second for 2; once it reaches
    /// 0, later characters remove nothing.
    /// </summary>
    public static void RemoveItemsFromCharacters(List<Character> characters, ref ItemInfo itemInfo)
    {
        for (int i = 0; i < characters.Count; i++)
        {
            CharacterEquipmentOld charEq = characters[i].Equipment;
            RemoveItemsFromCharacter(charEq, ref itemInfo);
        }
    }

    public static void RemoveItemsFromCharacter(CharacterEquipmentOld characterEquipment, ref ItemInfo itemInfo)
    {
        // Loops until the requested amount is removed or a removal returns zero because the
        // backpack holds no more.
        while (itemInfo.Amount > 0)
        {
            int removed = characterEquipment.Backpack.RemoveItemsFromInventory(itemInfo.Id, itemInfo.Amount);
            if (removed <= 0)
            {
                break;
            }
            itemInfo.Amount -= removed;
        }
    }

    /// <summary>
    /// Sums items of the component type over every playable backpack plus the common inventory.
    /// </summary>
    private static int CountItemsWithComponent(ItemComponentType compType)
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        int amount = 0;
        for (int i = 0; i < characters.Count; i++)
        {
            amount += characters[i].Equipment.Backpack.GetAmountOfItemsWithType(compType);
        }
        amount += StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithType(compType);

        return amount;
    }

    /// <summary>
    /// True when the counted wood, over all backpacks and the common inventory, is at least
    /// EventConstants.NoWood.
    /// </summary>
    public bool HaveWood()
    {
        int haveCount = CountItems(EventConstants.WoodId);
        if (haveCount < EventConstants.NoWood)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same food total as FoodCount, compared with EventConstants.NoFood; true when it is at least
    /// that value.
    /// </summary>
    public bool HaveFood()
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        int amount = 0;
        for (int i = 0; i < characters.Count; i++)
        {
            amount += characters[i].Equipment.Backpack.GetAmountOfItemsWithType(ItemComponentType.Food);
        }
        amount += StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithType(ItemComponentType.Food);

        if (amount < EventConstants.NoFood)
        {
            return false;
        }
        return true;
    }

    public int FoodCount()
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        int amount = 0;
        for (int i = 0; i < characters.Count; i++)
        {
            amount += characters[i].Equipment.Backpack.GetAmountOfItemsWithType(ItemComponentType.Food);
        }
        amount += StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithType(ItemComponentType.Food);
        return amount;
    }

    /// <summary>
    /// Drinks are counted over all playable backpacks plus the common inventory, by component type,
    /// not by id.
    /// </summary>
    public int DrinksCount()
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        int amount = 0;
        for (int i = 0; i < characters.Count; i++)
        {
            amount += characters[i].Equipment.Backpack.GetAmountOfItemsWithType(ItemComponentType.Drink);
        }
        amount += StaticTagFinder.CommonInventory.Inventory.GetAmountOfItemsWithType(ItemComponentType.Drink);
        return amount;
    }
    

    /// <summary>
    /// Arrows are counted by id, over all playable backpacks plus the common inventory, and
    /// compared with EventConstants.NoProjectile.
    /// </summary>
    public bool HaveProjectiles()
    {
        int haveCount = CountItems(SpecialItemsIds.Arrow);
        if (haveCount < EventConstants.NoProjectile)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// False only when some playable character's health statistic differs from Sickness0 and no
    /// item with a HealSickness component is held; with nobody ill it is true even with no
    /// medicine.
    /// </summary>
    public bool HaveMedicines()
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        bool haveCharactersIll = false;
        //sickness
        var have = CountItemsWithComponent(ItemComponentType.HealSickness);
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].Statistics.GetHealthStatistics() != Statistics.Sickness0)
            {
                haveCharactersIll = true;
            }
        }
        if (haveCharactersIll && have == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// False only when some playable character's hit points statistic differs from Wounds0 and no
    /// item with a HealWounds component is held.
    /// </summary>
    public bool HaveBandages()
    {
	    List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        bool haveCharactersWounded = false;
        var have = CountItemsWithComponent(ItemComponentType.HealWounds);
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].Statistics.GetHitPointsStatistics() != Statistics.Wounds0)
            {
                haveCharactersWounded = true;
            }
        }
        if (haveCharactersWounded && have == 0)
        {
            return false;
        }
        return true;
    }

	#region ILoadBalancerTick implementation

	/// <summary>
	/// Called from OnDestroy; the id is passed by ref to the unregister call together with the
	/// UpdateTick type used at registration.
	/// </summary>
	public void RemoveLoadBalancerTick()
	{
		LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
	}

	/// <summary>
	/// Called from Start after the mouse controller is cached; the returned id is kept for GetId
	/// and for removal.
	/// </summary>
	public void AddLoadBalancerTick()
	{
		_loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

	public int GetId()
	{
		return _loadBalancerId;
	}
	#endregion
}
