// The scenario editor's items and economy tab (J37):
//   Editor/MainUi/EconomyTabs/Workshops, CommonInventory, Items, Lootpacks, Traders   the tab buttons
//   Editor/MainUi/Economy/ItemsPalette/Palette          every item of the scenario: Items/Item1, Item2 ... (a click edits it; the last is the new item tile, its NewItem button adds one)
//   Editor/MainUi/Economy/Items/Properties              the edited item: Name, Description and the other fields, CreateNewItem, Delete, ChangeIcon
//   Editor/MainUi/Economy/Workshops, CommonInventory, Lootpacks, Traders   the other tabs' panels
//   Editor/MainUi/Economy/Workshops/UiBuildingComponentEditWindow   the first building's components; BehindButtonsHolder/UiAddBuildingComponentButtonPrefab(Clone) opens the menu of new ones (FrontButtonsHolder/ContextMenuPrefab(Clone)/ButtonsHolder/Component1 ...)
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class EditorScene
    {
        static void BuildEconomy(UiEditorManager ui, Transform mainUi)
        {
            var economy = Make.Child<_UiEconomyEditor>(mainUi, "Economy");
            ui._UiEconomyEditor = economy;
            Transform t = economy.transform;
            economy.UiTabButtonsHolder = Make.Child(mainUi, "EconomyTabs");
            economy.ItemsPaletteHolder = Make.Child(t, "ItemsPalette").transform;
            economy.UiItemsPalettePrefab = EditorPrefabs.ItemsPalette;
            economy.UiTabs = new List<UiEconomyEditorTab>
            {
                Tab<UiCraftingWorkshopsTab>(economy, "Workshops", EconomyTab.Wokrshops),
                Tab<UiCraftingCommonInventoryTab>(economy, "CommonInventory", EconomyTab.CommonInventory),
                ItemsTab(economy),
                Tab<UiLootPackEditTab>(economy, "Lootpacks", EconomyTab.Lootpacks),
                Tab<UiTradersEditTab>(economy, "Traders", EconomyTab.Traders),
            };
            foreach (UiEconomyEditorTab tab in economy.UiTabs) MainScene.Wire(tab, 5);
            // A lootpack's list shows whether it is selected by its background image.
            economy.GetComponentInChildren<UiLootPackEditTab>(true).UiLootpackListPrefab.gameObject.AddComponent<Image>();
            // An entry of the menu of new building components adds its component.
            // Its entries are named Component1, Component2 ... in their order (the building types').
            UiNewComponentContextMenu components = economy.GetComponentInChildren<UiCraftingWorkshopsTab>(true).UiBuildingComponentEditWindow.ContextMenuPrefab;
            PersistentCall.Add(components.UiButtonPrefab.Button, "onClick", components.UiButtonPrefab, "SelectComponent");
            components.ButtonsHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Component";
            foreach (UiEconomyEditorTab tab in economy.UiTabs) tab.gameObject.SetActive(false);
            economy.UiTabButtonsHolder.SetActive(false);
            economy.gameObject.SetActive(false);
        }

        /// <summary>A tab of the economy window and its button in the tab bar (the window listens to the button).</summary>
        static T Tab<T>(_UiEconomyEditor economy, string name, EconomyTab which) where T : UiEconomyEditorTab
        {
            T tab = Make.Child<T>(economy.transform, name);
            tab.Tab = which;
            tab.SelectedColor = s_Selected;
            tab.NotSelectedColor = s_NotSelected;
            tab.UiTabButton = Make.Button(economy.UiTabButtonsHolder.transform, name, null);
            return tab;
        }

        /// <summary>The items tab with the item properties window and its buttons.</summary>
        static UiCraftingItemsTab ItemsTab(_UiEconomyEditor economy)
        {
            var tab = Tab<UiCraftingItemsTab>(economy, "Items", EconomyTab.Items);
            var window = Make.Child<UiEditorItemPropertiesWindow>(tab.transform, "Properties");
            tab.UiEditorItemPropertiesWindow = window;
            Transform w = window.transform;
            window.DefaulItemsPanel = Make.Child(w, "Panel");
            window.Icon = Make.Child<Image>(w, "Icon");
            window.NameInputHolder = Make.Child(w, "Name").transform;
            window.DescriptionInputHolder = Make.Child(w, "Description").transform;
            window.InputFieldEditorItemsHolder = Make.Child(w, "Fields").transform;
            window.ComponentsHolder = Make.Child(w, "Components").transform;
            window.NewComponentsHolder = Make.Child(w, "NewComponents").transform;
            window._uiSingleComponents = new List<UiSingleComponent>();
            Make.Button(w, "ChangeIcon", window.ChangeIconClick);
            Make.Button(w, "CreateNewItem", window.CreateNewItemClick);
            Make.Button(w, "Delete", window.DeleteItemClick);
            Make.Button(w, "Close", window.CloseWindow);
            MainScene.Wire(window, 3);
            window.gameObject.SetActive(false);
            return tab;
        }
    }
}
