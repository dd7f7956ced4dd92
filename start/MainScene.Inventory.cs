// The scene SiegeMainScene: the item windows as the editor saves them (the common inventory, the pile and
// vegetable windows, the amount window, the item context menu, the scavenger's equipment slot and backpack button) and the
// tags the slots carry.
using System.Reflection;
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>
        /// Names the item slots under a window after the item they show as the player reads it ("Bread"), an empty
        /// slot "Slot" and its number, the context menu's buttons after their label ("Use"), and the entries of the
        /// equipment slot's list after their item ("Torch") or "Fist", so that a typed line can point at one; the game
        /// never reads these names.
        /// </summary>
        public sealed class NamedAfterItem : MonoBehaviour
        {
            static readonly FieldInfo s_EntryItem = typeof(UiEquipmentItemSelect).GetField("_item", BindingFlags.Instance | BindingFlags.NonPublic);
            static readonly FieldInfo s_EntryFist = typeof(UiEquipmentItemSelect).GetField("_isFist", BindingFlags.Instance | BindingFlags.NonPublic);

            void LateUpdate()
            {
                foreach (InventorySlot slot in GetComponentsInChildren<InventorySlot>())
                {
                    string name = slot.CurrentItem != null ? LanguageManager.Translate(slot.CurrentItem.Name) : "Slot" + slot.Slot;
                    if (slot.name != name) slot.name = name;
                }
                foreach (UiItemContextMenuButton button in GetComponentsInChildren<UiItemContextMenuButton>())
                    if (button.name != button.Text.text) button.name = button.Text.text;
                foreach (UiEquipmentItemSelect entry in GetComponentsInChildren<UiEquipmentItemSelect>())
                {
                    string name = (bool)s_EntryFist.GetValue(entry) ? "Fist" : LanguageManager.Translate(((Item)s_EntryItem.GetValue(entry)).Name);
                    if (entry.name != name) entry.name = name;
                }
            }
        }

        static void Inventories()
        {
            // The common inventory's window keeps its root (and the button that opens it) active; its panel starts hidden.
            UiWindowCommonInventory common = Object.FindObjectOfType<UiWindowCommonInventory>(true);
            foreach (Component part in new Component[] { common.HeaderText, common.CloseButton, common.TabsHolder, common.FrameImage })
                part.transform.SetParent(common.Window, false);
            common.Window.gameObject.SetActive(false);
            common.gameObject.SetActive(true);

            // The slot the inventory windows are filled with is a UI object; the slots carry the tag by which the input
            // controller knows the pointer is over a slot.
            InventoryManager manager = Object.FindObjectOfType<InventoryManager>();
            manager.InventorySlotPrefab = UiPrefab<InventorySlot>("InventorySlotPrefab");
            manager.InventorySlotPrefab.gameObject.tag = "UiInventorySlot";
            common.UiTabPrefab.SlotPrefab.gameObject.tag = "UiInventorySlot";

            // A pile's or a patch's window opens the common inventory beside it (the backpack when scavenging).
            _UiWindowsManager windows = Object.FindObjectOfType<_UiWindowsManager>();
            windows.UiPile.OpenCommonInventory = true;
            windows.UiWindowVegetables.OpenCommonInventory = true;

            // The amount window: the slider sits in its holder and shows the amount it is set to; a cancel button closes it.
            UiWindowItemManage manage = windows.UiWindowItemManage;
            manage.Slider.transform.SetParent(manage.SliderHolder.transform, false);
            manage.Slider.onValueChanged.AddListener(v => manage.ShowAmount((int)v));
            Make.Button(manage.transform, "CancelButton", manage.Cancel);

            // The animal room's window (a building inventory): its root stays active (the game finds it by type), its panel
            // starts hidden; using an item looks whether it is open.
            UiAnimalBuilding animals = Wire(Panel<UiAnimalBuilding>(windows.transform));
            FillSerializedDefaults(animals.gameObject, true);
            ((GameObject)typeof(UiAnimalBuilding).GetField("_panel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(animals)).SetActive(false);

            // The items' context menus start hidden.
            foreach (UiContextMenuBase contextMenu in Object.FindObjectsOfType<UiContextMenuBase>())
                contextMenu.gameObject.SetActive(false);
            UiItemContextMenu menu = Object.FindObjectOfType<UiItemContextMenu>(true);
            UiCharacterInventory hud = UiManager.Instance.UiCharacterInventory;
            foreach (Component named in new Component[] { common, windows.UiPile, windows.UiWindowVegetables, windows.UiWindowCharacterBackpack, menu, hud.EqItemsSelectHolder })
                named.gameObject.AddComponent<NamedAfterItem>();

            // The scavenger's HUD: the backpack button opens the backpack; an entry of the equipment slot's list is a button
            // that equips its item (or the fist), the listener the editor stores with the entry.
            hud.UiBackpackButton.Button.onClick.AddListener(hud.BackpackButtonClick);
            UiEquipmentItemSelect entry = UiManager.Instance.EquipmentSlotPrefab.UiEquipmentItemSelectPrefab;
            EngineHost.MakePrefab(() =>
            {
                Button button = entry.gameObject.AddComponent<Button>();
                Dress(button);
                PersistentCall.Add(button, "onClick", entry, "OnClick");
                return entry.gameObject;
            });
        }
    }
}
