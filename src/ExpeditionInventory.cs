/*
 * Binds a character's backpack to a grid of UI slots. Init replaces any existing slot objects with
 * new ones, created for the maximum character inventory size, and Refresh asks the inventory to
 * redraw its items into them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionInventory : MonoBehaviour
{
    public Inventory Inventory;
    public Text OwnerText;
    public Image OwnerAvatar;

    public Transform SlotsHolder;
    public InventorySlot HandSlot;
    public InventorySlot AmmoSlot;
    public InventorySlot WaterSkin;

    private Character _character;
    private List<InventorySlot> _inventorySlots;

    public void Init(Character character, bool showEqSlots = true)
    {
        _character = character;

        if (OwnerText != null)
        {
            OwnerText.text = LanguageManager.Translate("NightJobCarryOnInventory");
        }

        if (OwnerAvatar != null)
        {
            OwnerAvatar.sprite = character.Avatar;
        }

        Inventory = character.Equipment.Backpack;
        // The backpack is marked active before its UI slots are created.
        Inventory.ActiveInventory = true;

        // Destroyed children stay until the end of the frame, so childCount does not change during
        // this loop. The new slots are created next to the old ones, and the old ones disappear
        // afterwards.
        for (var i = 0; i < SlotsHolder.childCount; i++)
        {
            Destroy(SlotsHolder.GetChild(i).gameObject);
        }

        _inventorySlots =
            StaticTagFinder.InventoryManager.CreateUiInventorySlots(InteractiveConstants.MaxCharacterInventorySlots, Inventory, SlotsHolder, null, true, false, false);
    }

    public void Refresh()
    {
        Inventory.ShowItemsInInventorySlots(true);
    }
}
