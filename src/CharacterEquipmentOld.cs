/*
 * Tracks what a character holds in hand and which ammo it uses, on top of a backpack inventory
 * that most queries forward to. Equipping goes through TryToEquipItem. It may park the request
 * while the character interacts with an object. Otherwise it updates CurrentEquippedItem and
 * CurrentEquippedAmmo, swaps the visible weapon prefab, refreshes the UI slot and raises
 * OnTorchEquipped when the torch state changes. Backpack change events are hooked in Start outside
 * the siege editor. They re-pick the best item when the equipped item or its ammo has left the
 * backpack. Castle mode can show a weapon prefab without changing the equipped state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterEquipmentOld : MonoBehaviour
{
    /// <summary>
    /// Raised from RefreshTorchEquipped only when the torch state flips, passing the character and
    /// whether it now holds an item with a light component.
    /// </summary>
    public static event Action<Character, bool> OnTorchEquipped;

    public Character Character;
    public CharacterEquipment VisibleEquipment;

    public Inventory Backpack;

    /// <summary>
    /// The prefab and torch code treat null, or an item whose Id is int.MaxValue, as holding
    /// nothing, which shows the default club prefab.
    /// </summary>
    public Item CurrentEquippedItem;
    /// <summary>
    /// Set only together with a weapon whose in-hand component needs ammo, and cleared whenever the
    /// hand gets a non-ammo item or is emptied.
    /// </summary>
    public Item CurrentEquippedAmmo;

    /// <summary>
    /// Last torch state reported through OnTorchEquipped; RefreshTorchEquipped compares against it
    /// so the event fires only on changes.
    /// </summary>
    private bool _haveTorch;

    /// <summary>
    /// CustomId of an item whose equip was postponed by TryToEquipItem; it is read only while
    /// _isItemEquippingDelayed is set.
    /// </summary>
    private Guid _itemIdDelayedToEquip;
    private bool _isItemEquippingDelayed = false;

    public static ItemComponentType[] AvailableHandComponents = new ItemComponentType[]
        { ItemComponentType.MeleeWeapon, ItemComponentType.RangedWeapon, ItemComponentType.Light, ItemComponentType.Demolish };

    /// <summary>
    /// Set by SetWeaponPrefabInCastleMode to whether a non-default item is being shown.
    /// </summary>
    public bool IsUsingCastleWeapon = false;

    private void Start()
    {
        // In the siege editor no backpack event is hooked, so OnBackpackStateChanged never runs
        // there.
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }
        
        this.Backpack.OnInventoryStateChanged += OnBackpackStateChanged;
    }

    private void OnDestroy()
    {
        this.Backpack.OnInventoryStateChanged -= OnBackpackStateChanged;
    }

    public void ActiveInventoryContentMayChanged()
    {
        this.HasEquippedRangedWeaponAndAmmo();
    }

    public void InitStartingItems(CharacterData data)
    {
        Debug.Log("Character starting items - not implemented");
    }
    

    public Inventory OpenBackpack()
    {
        StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.Init(Character, false);
        return this.Backpack;
    }

    public void MoveItemsToCommonInventory()
    {
        StaticTagFinder.CommonInventory.TakeAllItemsFromBackpack(this);
    }

    public bool IsBackpackOpen()
    {
        // Reports the ActiveInventory flag that SetBackpackActive and
        // SetAllPlayableCharactersInventoriesInactive set, not the state of the UI window.
        return this.Backpack.ActiveInventory;
    }

    /// <summary>
    /// An entry matches only when both its Id and its Slot match, so two stacks of the same Id in
    /// different slots are told apart. Null entries are skipped, and a null argument returns false.
    /// </summary>
    public bool ContainsItem(Item item)
    {
        if (item == null)
        {
            return false;
        }
        for (int i = 0 ; i < this.Backpack.Items.Count ; i++)
        {
            Item it = this.Backpack.Items[i];
            if (it != null)
            {
                if (it.Id == item.Id && it.Slot == item.Slot)
                {
                    return true;
                }
            }
        }
        return false;
    }

    
    /// <summary>
    /// Clears the ActiveInventory flag on every playable character's backpack, so IsBackpackOpen
    /// returns false for all of them afterwards.
    /// </summary>
    public static void SetAllPlayableCharactersInventoriesInactive()
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0 ; i < characters.Count ; i++)
        {
            characters[i].Equipment.SetBackpackActive(false);
        }
    }

    public void HideOrShowInventory(bool state)
    {
        if (state == false)
        {
            for (int i = 0 ; i < this.Backpack.InventorySlots.Count ; i++)
            {
                // Only slots whose index is below Backpack.Slots are hidden or shown. Any slot
                // objects beyond that count keep their current visibility.
                if (i < this.Backpack.Slots)
                {
                    this.Backpack.InventorySlots[i].HideSlot();
                }
            }
        }
        else
        {
            for (int i = 0 ; i < this.Backpack.InventorySlots.Count ; i++)
            {
                if (i < this.Backpack.Slots)
                {
                    this.Backpack.InventorySlots[i].ShowSlot();
                }
            }
        }
    }

    public void SetBackpackActive(bool state)
    {
        this.Backpack.ActiveInventory = state;
    }

    public bool HaveCrowbar()
    {
        return this.Backpack.HaveAnyItemWithComponent( ItemComponentType.Demolish );
    }

    public void RemoveOneItemOfId(int id)
    {
        // The presence check makes the call do nothing when the backpack holds no item of that id.
        if (this.Backpack.HaveAnyItemOfId( id ) == true)
        {
            this.Backpack.RemoveOneItemOfId( id );
        }
    }

    public List< Item > GetAllItemOfId(int id)
    {
        return Backpack.GetAllItemsOfId(id);
    }

    /// <summary>
    /// Kontroluje pouze item v Backpacku
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool HaveAnyItemOfId(int id)
    {
        bool res = this.Backpack.HaveAnyItemOfId(id);
        return res;
    }

    public bool HaveAnyItemOfIdInEquipment(int id)
    {
        bool res = this.Backpack.HaveAnyItemOfId( id );
        return res;
    }

    public bool HaveAnyItemWithComponent(ItemComponentType compType)
    {
        return this.Backpack.HaveAnyItemWithComponent(compType);
    }

    public void RemoveOneItemWithComponent(ItemComponentType compType)
    {
        Item item;
        // The matching item reported by the backpack is handed to RemoveOneItem; nothing happens
        // when no item has the component.
        if ( this.Backpack.HaveAnyItemWithComponent( compType, out item ) == true )
        {
            this.Backpack.RemoveOneItem( item );
        }
    }

    public void RefreshEqSlot()
    {
        UiManager.Instance.UiCharacterInventory.EquipmentSlot.Init(this);
    }

    /// <summary>
    /// Adds the ranged weapon's Damage and the ammo's BonusDamage, then scales the sum by the
    /// character's ranged perk multiplier. For example, Damage 10, BonusDamage 2 and a multiplier
    /// of 1.5 give 18. Without an equipped ranged weapon that has ammo left, the sum stays 0 and so
    /// does the result.
    /// </summary>
    public float GetRangedWeaponPlusAmmoDamage()
    {
        ItemComponentBase icb = null;
        float dmg = 0;
        if (this.HasEquippedRangedWeaponAndAmmo())
        {
            if (this.CurrentEquippedItem.HasComponent(ItemComponentType.RangedWeapon, out icb))
            {
                ItemComponentRangedWeapon irw = (ItemComponentRangedWeapon)icb;
                dmg += irw.Damage;
            }

            if (this.CurrentEquippedAmmo.HasComponent(ItemComponentType.Ammo, out icb))
            {
                ItemComponentAmmo irw = (ItemComponentAmmo)icb;
                dmg += irw.BonusDamage;
            }
        }

        dmg *= Character.CharacterPerksModifier.RangedAttackMultiplier;
        return dmg;
    }

    /// <summary>
    /// Compares in-hand Priority values. It returns true when the candidate's priority is strictly
    /// higher than the equipped item's, or when no equipped item has an in-hand component. It
    /// returns false for equal priority or for a candidate without an in-hand component.
    /// </summary>
    public bool IsBetterThanCurrentEquippedItem(Item item)
    {
        ItemComponentBase p = null;
        if (item.HasComponent(ItemComponentType.InHand, out p))
        {
            ItemComponentInHand iihThisItem = p as ItemComponentInHand;
            int priority = iihThisItem.Priority;

            ItemComponentBase o = null;
            if (CurrentEquippedItem != null && CurrentEquippedItem.HasComponent(ItemComponentType.InHand, out o))
            {
                iihThisItem = o as ItemComponentInHand;
                if (iihThisItem.Priority < priority)
                {
                    return true;
                }
                return false;
            }
            {
                return true;
            }
        }
        return false;
    }

    public bool HaveMeleeWeapon()
    {
        return Backpack.HaveAnyItemWithComponent(ItemComponentType.MeleeWeapon);
    }

    public bool HasRangedWeapon()
    {
        return this.Backpack.HaveAnyItemWithComponent(ItemComponentType.RangedWeapon);
    }

    public bool HasEquippedRangedWeaponAndAmmo()
    {
        // Ammo counts only while its Amount is above zero. A weapon without a ranged component
        // always gives false.
        return this.CurrentEquippedItem != null && this.CurrentEquippedItem.HasComponent(ItemComponentType.RangedWeapon) && this.CurrentEquippedAmmo != null && this.CurrentEquippedAmmo.Amount > 0;
    }
    
    /// <summary>
    /// Collects the in-hand items and drops those with priority below 1. It also drops items that
    /// need ammo when the backpack has none. It then equips the highest-priority item, or empties
    /// the hand when nothing remains.
    /// </summary>
    public void EquipTheBestItem()
    {
        List<Item> bestMeleeWeaponItems = Backpack.GetAllItemsWithComponent(ItemComponentType.InHand, false, false);
        int j = bestMeleeWeaponItems.Count;
        // Walking the list from the end lets RemoveAt drop entries without skipping the one that
        // follows.
        while (j-- > 0)
        {
            ItemComponentBase icb = null;
            Item item = bestMeleeWeaponItems[j];
            if (item.HasComponent(ItemComponentType.InHand, out icb))
            {
                ItemComponentInHand iihThisItem = icb as ItemComponentInHand;
                if (iihThisItem.Priority < 1)
                {
                    bestMeleeWeaponItems.RemoveAt(j);
                }
                else if (iihThisItem.NeedsAmmo &&
                    Backpack.GetAllItemsWithComponent(ItemComponentType.Ammo, true, false).Count == 0)
                {
                    bestMeleeWeaponItems.RemoveAt(j);
                }
            }
        }

        if (bestMeleeWeaponItems.Count > 0)
        {
            // Returning y minus x sorts by descending priority. With priorities 3 and 5, comparing
            // 3 to 5 gives 2, so the item with 5 lands at index 0. Ties have no guaranteed order
            // because List.Sort is unstable.
            bestMeleeWeaponItems.Sort((x, y) =>
            {
                int xp = 0;
                int yp = 0;
                ItemComponentBase inHandComponent = null;
                if (x.HasComponent(ItemComponentType.InHand, out inHandComponent))
                {
                    ItemComponentInHand iihThisItem = inHandComponent as ItemComponentInHand;
                    xp = iihThisItem.Priority;
                }

                if (y.HasComponent(ItemComponentType.InHand, out inHandComponent))
                {
                    ItemComponentInHand iihThisItem = inHandComponent as ItemComponentInHand;
                    yp = iihThisItem.Priority;
                }
                return yp - xp;
            });
            TryToEquipItem(bestMeleeWeaponItems[0]);
        }
        else
        {
            TryToEquipItem(null);
        }
    }

    /// <summary>
    /// Replays a postponed equip by looking up the stored CustomId in the backpack, then clears the
    /// delay so the replay happens once. The return value says whether a delayed request existed,
    /// not whether equipping succeeded.
    /// </summary>
    public bool TryEquippingDelayedItem()
    {
        if (_isItemEquippingDelayed)
        {
            TryToEquipItem(Backpack.GetItemWithGuid(_itemIdDelayedToEquip));
            _itemIdDelayedToEquip = Guid.Empty;
            _isItemEquippingDelayed = false;

            return true;
        }

        return false;
    }

    private void TryDelayEquippingItem(Item item)
    {
        // A delay is marked even for a null item, so a later TryEquippingDelayedItem still runs. A
        // newer delay overwrites an older one.
        _isItemEquippingDelayed = true;
        if (item == null)
        {
            _itemIdDelayedToEquip = Guid.Empty;
        }
        else
        {
            _itemIdDelayedToEquip = item.CustomId;
        }
        return;
    }

    public bool TryToEquipItem(Item item, bool forceArming = false)
    {
        // this item is not in the backpack
        if (item != null && item.InInventory.ItemPlace != ItemContainer.Backpack && item.InInventory.ItemPlace != ItemContainer.CommonInventory)
        {
            // Only items sitting in the backpack or the common inventory can be equipped; anything
            // else is refused before any state changes.
            return false;
        }

        // While the character interacts with an object that has saved its in-hand item, the
        // request is stored rather than applied. The UI slot is refreshed and false is returned.
        if (Character.Action.IsInteractingWithObject && Character.Action.TargetInteractive != null)
        {
            var io = Character.Action.TargetInteractive as InteractiveObjectBase;
            if (io.ItemInHandSaved)
            {
                TryDelayEquippingItem(item);
                RefreshEqSlot();
                return false;
            }
        }

        // A direct equip that gets past the delay check drops any request still pending.
        _isItemEquippingDelayed = false;
        _itemIdDelayedToEquip = Guid.Empty;

        bool res = false;
        // Outside the Scavenge and ScavengeTextEvent modes every request is handled like a null
        // item: the hand and the ammo are cleared and false is returned.
        if (item == null || (!StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge) && !StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.ScavengeTextEvent)))
        {
            // item can null if equipping melee sabre at the start of the game
            CurrentEquippedItem = null;
            CurrentEquippedAmmo = null;
            res = false;
        }
        else
        {
            ItemComponentBase icb;
            if (item.HasComponent(ItemComponentType.InHand, out icb))
            {
                ItemComponentInHand iih = icb as ItemComponentInHand;
                if (iih.NeedsAmmo)
                {
                    //we need to find ammo in the inventory
                    List<Item> ammos = Backpack.GetAllItemsWithComponent(ItemComponentType.Ammo, true);
                    if (ammos != null && ammos.Count > 0)
                    {
                        CurrentEquippedItem = item;
                        CurrentEquippedAmmo = ammos[0];
                        res = true;
                    }
                    else
                    {
                        res = false;
                    }
                }
                else
                {
                    CurrentEquippedItem = item;
                    CurrentEquippedAmmo = null;
                    res = true;
                }
            }
            else
            {
                // Items without an in-hand component are refused and leave the current equipment
                // untouched.
                res = false;
            }
        }
        // These steps run on every path past the delay check, even after a refusal, so the prefab,
        // the UI slot and the torch event follow the state just set.
        SetWeaponPrefab(forceArming);

        this.RefreshEqSlot();

        RefreshTorchEquipped();

        if (item != null && item.InInventory != null)
        {
            item.InInventory.Refresh();
        }
        return res;
    }

    private void RefreshTorchEquipped()
    {
        var hasTorch = this.CurrentEquippedItem != null && this.CurrentEquippedItem.Id != int.MaxValue && this.CurrentEquippedItem.HasComponent(ItemComponentType.Light);

        // _haveTorch is updated only while OnTorchEquipped has subscribers, so with none attached
        // the stored state can lag behind the hand.
        if (OnTorchEquipped != null && hasTorch != _haveTorch)
        {
            _haveTorch = hasTorch;
            OnTorchEquipped(Character, hasTorch);
        }
    }

    public bool CanEquipItem(Item item)
    {
        // Outside SCAVENGE mode, or for a null item, nothing can be equipped.
        if (!StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) || item == null)
        {
            return false;
        }
        ItemComponentBase icb;
        if (item.HasComponent(ItemComponentType.InHand, out icb))
        {
            ItemComponentInHand iih = icb as ItemComponentInHand;
            if (iih.NeedsAmmo)
            {
                // Ammo is looked up in the item's own inventory here, not specifically in the
                // backpack.
                List<Item> ammos = item.InInventory.GetAllItemsWithComponent(ItemComponentType.Ammo, true);
                if (ammos.Count > 0)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Pokud se lisi zobrazeny predmet v inventari od toho predmetu, co je skutecne vybran, pokusi se vybrat spravny predmet.
    /// </summary>
    public void OnBackpackStateChanged(Inventory inv)
    {
        if (!StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            return;

        // Re-picks only when a non-default equipped item or ammo is missing from the changed
        // inventory's list, for example when the last ammo stack was removed. The prefab and slot
        // are refreshed on every change either way.
        if ((this.CurrentEquippedItem != null && this.CurrentEquippedItem.Id != int.MaxValue && !inv.Items.Contains(this.CurrentEquippedItem)) || (this.CurrentEquippedAmmo != null && this.CurrentEquippedAmmo.Id != int.MaxValue && !inv.Items.Contains(this.CurrentEquippedAmmo)))
        {
            this.EquipTheBestItem();
        }

        SetWeaponPrefab();
        RefreshEqSlot();
    }

    public void SetWeaponPrefabInCastleMode(Item item)
    {
        // Shows the item's prefab without touching CurrentEquippedItem. The action code then
        // re-evaluates its activity type using IsUsingCastleWeapon.
        SetWeaponPrefab(false, true, item);

        IsUsingCastleWeapon = item != null && item.Id != int.MaxValue;
        Character.Action.TryChangeActivityType();
    }

    private void SetWeaponPrefab(bool forceArming = false, bool equippingForCastleMode = false, Item castleModeItem = null)
    {
        // Castle mode shows castleModeItem and skips the backpack and CanEquipItem checks.
        // Otherwise CurrentEquippedItem must still be in the backpack and be equippable, or the
        // default weapon is shown.
        Item itemToEquip =  equippingForCastleMode ? castleModeItem : CurrentEquippedItem;
        string prefab = string.Empty;

        var charHasDefaultItem = itemToEquip == null || itemToEquip.Id == int.MaxValue;
        var charHasDefaultItemAmmo = this.CurrentEquippedAmmo == null || this.CurrentEquippedAmmo.Id == int.MaxValue;
        if (!charHasDefaultItem)
        {
            if ((!Backpack.Items.Contains(itemToEquip) || !CanEquipItem(itemToEquip)) && !equippingForCastleMode)
            {
                prefab = GetDefaultWeapon();
            }
            else
            {
                ItemComponentInHand weaponComponent = itemToEquip.GetComponentOfType(ItemComponentType.InHand) as ItemComponentInHand;
                // An item without an in-hand component also falls back to the default prefab.
                if (weaponComponent == null)
                {
                    prefab = GetDefaultWeapon();
                }
                else
                {
                    prefab = weaponComponent.PrefabName;
                }
            }
        }
        else
        {
            prefab = GetDefaultWeapon();
        }

        EquipmentPrefab ep = VisibleEquipment.Equip(prefab, Assets.Scripts.RaceEnum.Race.None, false);

        // The arming animation is requested only on demand, and only after the prefab has been
        // swapped.
        if (forceArming)
        {
            Character.MecanimController.RequestActivityState(CharacterStateType.Arming);
        }
    }

    private string GetDefaultWeapon()
    {
        // Fallback prefab name used whenever no usable in-hand item is shown.
        return "prefab_WarriorsClub";
    }

    private void MoveItemToBackpackOrCommonInventory(Item item)
    {
        Inventory targetInventory = null;
        // The target is the common inventory while the character is inside the castle, and the
        // backpack otherwise.
        if (this.Character.IsInsideCastle)
        {
            targetInventory = StaticTagFinder.CommonInventory.Inventory;
        }
        else
        {
            targetInventory = this.Backpack;
        }

        // Moves every item of the inventory holding the given item, not that item alone.
        StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(item.InInventory, targetInventory, null, false);
    }

    public void OverrideCurrentEquipmentPartWithoutChangingInventory(string prefabName, Slot slot)
    {
        // Changes only the visible prefab of one slot and leaves the inventory as it is;
        // RevertToInventoryConsistantEquipmentPart restores the slot.
        if (VisibleEquipment.OverrideCurrentEquipmentPartWithoutChangingInventory(prefabName, slot))
        {
            EquipmentPrefab ep = this.VisibleEquipment.EquippedObjects[(int)slot];
        }
    }

    public void RevertToInventoryConsistantEquipmentPart(Slot slot)
    {
        if (VisibleEquipment.RevertToInventoryConsistantEquipmentPart(slot))
        {
            EquipmentPrefab ep = this.VisibleEquipment.EquippedObjects[(int)slot];
        }
    }
}
