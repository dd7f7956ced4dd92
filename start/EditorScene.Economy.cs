// The scenario editor's items and economy tab:
//   Editor/MainUi/EconomyTabs/Workshops, CommonInventory, Items, Lootpacks, Traders   the tab buttons
//   Editor/MainUi/Economy/ItemsPalette/Palette          every item of the scenario: Items/Item1, Item2 ... (a click edits it; the last is the new item tile, its NewItem button adds one)
//   Editor/MainUi/Economy/Items/Properties              the edited item: Name, Description and the other fields, CreateNewItem, Delete, ChangeIcon;
//                                                       NewComponents/<component>/On, Off adds or removes a component
//   Editor/MainUi/Economy/Workshops, CommonInventory, Lootpacks, Traders   the other tabs' panels
//   Editor/MainUi/Economy/Workshops/BuildingsHolder/<building>/Select   selects a building (named as the list shows it)
//   Editor/MainUi/Economy/Workshops/UiBuildingComponentEditWindow   the selected building's components: BehindButtonsHolder/<component>/Button
//                 opens one (its tab: EditorScene.Buildings.cs); BehindButtonsHolder/UiAddBuildingComponentButtonPrefab(Clone)
//                 opens the menu of new ones (FrontButtonsHolder/ContextMenuPrefab(Clone)/ButtonsHolder/Component1 ...)
//                 CommonOptionsPanel/IsDisabled/Toggle disables the selected component, CommonOptionsPanel/ChangeIconButton changes its icon
//   Editor/MainUi/Economy/Lootpacks/TabsHolder/<lootpack>/Button   selects a lootpack; ListsHolder/#<lootpack id>-<n> its lists
//                 (DeleteListButton deletes one)
//   Editor/MainUi/Economy/Traders/StacksHolder/#<n>, MultipliersHolder/#<n>   a trader's stacks and multipliers: DeleteListButton;
//                 a multiplier's BuyInputField, SellInputField; TraderReactionsHolder/Reaction<n>/{UiMoveUpButton, UiMoveDownButton,
//                 EditButton, DeleteButton}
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
            // The rows the tabs make are named after what they show, and their buttons call the rows' methods.
            UiCraftingWorkshopsTab workshops = economy.GetComponentInChildren<UiCraftingWorkshopsTab>(true);
            workshops.UiBuildingSelectItemPrefab = EditorPrefabs.BuildingSelectItem;
            workshops.UiBuildingComponentEditWindow.UiButtonPrefab = EditorPrefabs.ComponentTabButton;
            UiLootPackEditTab lootpacks = economy.GetComponentInChildren<UiLootPackEditTab>(true);
            lootpacks.UiTabPrefab = EditorPrefabs.LootpackTab;
            workshops.UiBuildingComponentEditWindow.ComponentTabs = ComponentTabs(workshops.UiBuildingComponentEditWindow);
            // The selected component's common options (hidden for Main and Repair): CommonOptionsPanel/IsDisabled/Toggle
            // disables the component, CommonOptionsPanel/ChangeIconButton opens the icon window.
            UiBuildingComponentEditWindow componentWindow = workshops.UiBuildingComponentEditWindow;
            componentWindow.IsDisabled.transform.SetParent(componentWindow.CommonOptionsPanel.transform, false);
            Make.Button(componentWindow.IsDisabled.transform, "Toggle", componentWindow.IsDisabled.ToggleClick);
            Make.Button(componentWindow.CommonOptionsPanel.transform, "ChangeIconButton", componentWindow.ChangeIconClick);
            // A lootpack's list and a trader's stack and multiplier show whether they are selected by their background image
            // and are named after the number they show (ListsHolder/#1-2, StacksHolder/#1); a trader's row selects it and is
            // named after its label ("[1] Wandering trader"); an item's component is named after its component.
            Once<Image>(lootpacks.UiLootpackListPrefab);
            Once<NamedByLabel>(lootpacks.UiLootpackListPrefab).Label = lootpacks.UiLootpackListPrefab.IndexText;
            UiTradersEditTab traders = economy.GetComponentInChildren<UiTradersEditTab>(true);
            foreach (UiItemList list in new UiItemList[] { traders.UiTraderStackListPrefab, traders.UiTraderMultiplierListPrefab })
            {
                Once<Image>(list);
                Once<NamedByLabel>(list).Label = list.IndexText;
            }
            // A lootpack's list and a trader's stack and multiplier are deleted by their DeleteListButton; a multiplier's
            // BuyInputField and SellInputField set its ratios.
            OnceButton(lootpacks.UiLootpackListPrefab, "DeleteListButton", "DeleteListClick");
            OnceButton(traders.UiTraderStackListPrefab, "DeleteListButton", "DeleteListClick");
            UiTraderMultiplierList multiplier = traders.UiTraderMultiplierListPrefab;
            OnceButton(multiplier, "DeleteListButton", "DeleteListClick");
            PersistentCall.Add(multiplier.BuyInputField, "onEndEdit", multiplier, "UpdateBuyRatio");
            PersistentCall.Add(multiplier.SellInputField, "onEndEdit", multiplier, "UpdateSellRatio");
            TraderReactions(traders);
            PersistentCall.Add(traders.UiEditorSelectableElementTraderPrefab.Button, "onClick", traders.UiEditorSelectableElementTraderPrefab, "SelectClick");
            Once<NamedByLabel>(traders.UiEditorSelectableElementTraderPrefab).Label = traders.UiEditorSelectableElementTraderPrefab.LabelText;
            UiSingleComponent component = economy.GetComponentInChildren<UiEditorItemPropertiesWindow>(true).UiSingleComponentPrefab;
            Once<NamedByLabel>(component).Label = component.ComponentName;
            // Its UiButtonSetMain makes it the item's main component; a value field is named after its label
            // (Components/Demolish/ComponentInputHolder/Demolish time:/Input).
            PersistentCall.Add(component.UiButtonSetMain, "onClick", component, "SetMainClick");
            UiComponentValueInput value = component.UiInputPrefab;
            PersistentCall.Add(value.Input, "onEndEdit", value, "UpdateValue");
            PersistentCall.Add(value.Input, "onEndEdit", value, "UpdateInputField");
            Once<NamedByLabel>(value).Label = value.Name;
            // An entry of the menu of new building components adds its component.
            // Its entries are named Component1, Component2 ... in their order (the building types').
            UiNewComponentContextMenu components = workshops.UiBuildingComponentEditWindow.ContextMenuPrefab;
            PersistentCall.Add(components.UiButtonPrefab.Button, "onClick", components.UiButtonPrefab, "SelectComponent");
            Once<IntroScene.NumberedChildren>(components.ButtonsHolder).Prefix = "Component";
            foreach (UiEconomyEditorTab tab in economy.UiTabs) tab.gameObject.SetActive(false);
            economy.UiTabButtonsHolder.SetActive(false);
            economy.gameObject.SetActive(false);
        }

        /// <summary>
        /// The component <typeparamref name="T"/> of a prefab that the wiring made: such a prefab is kept from one editor scene to
        /// the next, so what the start adds to it is added the first time only, as the prefab holds it.
        /// </summary>
        static T Once<T>(Component prefab) where T : Component
        {
            return prefab.GetComponent<T>() ?? prefab.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// A trader's reactions (Traders/TraderReactionsHolder/Reaction1 ...): UiMoveUpButton and UiMoveDownButton move one,
        /// EditButton opens it in the reaction window (Editor/UiTraderReactionEditWindowPrefab(Clone)), DeleteButton deletes it.
        /// The window's UiRatioInputField sets its ratio, the toggles Relation/&lt;relation&gt; how the ratio is compared and
        /// AcceptOfferToggle and RefuseOfferToggle whether the offer is taken (one toggle of each group is on).
        /// </summary>
        static void TraderReactions(UiTradersEditTab traders)
        {
            UiTraderReactionLabel label = traders.UiTraderReactionLabelPrefab;
            PersistentCall.Add(label.UiMoveUpButton, "onClick", label, "MoveUpClick");
            PersistentCall.Add(label.UiMoveDownButton, "onClick", label, "MoveDownClick");
            OnceButton(label, "EditButton", "EditClick");
            OnceButton(label, "DeleteButton", "DeleteClick");
            Once<IntroScene.NumberedChildren>(traders.TraderReactionsHolder).Prefix = "Reaction";
            UiTraderReactionEditWindow window = traders.UiTraderReactionEditWindowPrefab;
            PersistentCall.Add(window.UiRatioInputField, "onEndEdit", window, "UpdateRatio");
            PersistentCall.Add(window.AcceptOfferToggle, "onValueChanged", window, "SetOfferTogglesBasedOnAccept");
            if (window.RelationshipOfRatioToggles != null && window.RelationshipOfRatioToggles.Length > 0) return;
            // A group's first toggle is on in the prefab, as a group has one on (so the window's copy wakes with no change).
            window.AcceptOfferToggle.group = window.RefuseOfferToggle.group = Make.Child<ToggleGroup>(window.transform, "Offer");
            window.AcceptOfferToggle.SetIsOnWithoutNotify(true);
            // The toggles in the order of RelationshipOfOrder, whose value the code takes as their index.
            ToggleGroup relations = Make.Child<ToggleGroup>(window.transform, "Relation");
            string[] names = System.Enum.GetNames(typeof(RelationshipOfOrder));
            window.RelationshipOfRatioToggles = new Toggle[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                Toggle toggle = Make.Child<Toggle>(relations.transform, names[i]);
                toggle.group = relations;
                PersistentCall.Add(toggle, "onValueChanged", window, "RelationRatioToggleClick", i.ToString());
                window.RelationshipOfRatioToggles[i] = toggle;
            }
            window.RelationshipOfRatioToggles[0].SetIsOnWithoutNotify(true);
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
            window.UiComponentTogglePrefab = EditorPrefabs.ComponentToggle;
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
