// The scenario editor's building components: the tabs of Editor/MainUi/Economy/Workshops/UiBuildingComponentEditWindow,
// one a component, which BehindButtonsHolder/<component>/Button opens. Each is named after its component (Main, Workshop,
// Upgrade, Repair ...; ActiveCrafting is Recipes, PassiveCrafting PassiveRecipes) and holds the fields its code reads, named
// after them (Dormitory/UiSleepLimitInputField; the generated fields after their label, e.g. Main/NameInputHolder/Name/Input).
// Rows are named after what they show: Recipes/RecipesHolder/Recipe1/IngredientsHolder/Wood/{UiInputField, CloseButton},
// Recipes/RecipesHolder/Recipe1/{MoveUpButton, MoveDownButton, DeleteButton, EditDescriptionButton},
// Workshop/ContentHolder/<building>/{ProductionTimeInputField, MoveUpButton, MoveDownButton, Remove, ChangeIcon},
// Repair/RepairStagesHolder/<n>/{UiPercentInputField, Delete}, RatTrap/UiInventory/PreviewedItemsHolder/<item>/{QuantityInputField,
// ChanceInputField, DeleteButton} (Rummage's too).
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class EditorScene
    {
        static UiEditTab[] ComponentTabs(UiBuildingComponentEditWindow window)
        {
            var main = ComponentTab<UiMainEditTab>(window, "Main", BuildingType.None);
            Make.Button(main.transform, "MainModel", () => main.SelectModelClick(true));
            Make.Button(main.transform, "BuildModel", () => main.SelectModelClick(false));
            Make.Button(main.transform, "Delete", main.DeleteBuildingClick);
            MainScene.Wire(main, 4);
            // The model window (the Main and Repair tabs'): a model named after its path (Buildings-BuildingWell/Button), Close.
            UiBuildingModelSelectWindow models = main.UiBuildingModelSelectWindowPrefab;
            Once<NamedByLabel>(models.UiPaletteItemPrefab).Label = models.UiPaletteItemPrefab.NameText;
            OnceButton(models, "Close", "CloseWindow");

            // The workshop's buildings, its Add button last in their list (AddNew/AddNewBuildingButton), the new building's
            // dropdown (UiAddNewConstructionPrefab(Clone)/AvailableBuildingsDropdown) and the import from the previous tier.
            var workshop = ComponentTab<UiWorkshopEditTab>(window, "Workshop", BuildingType.Workshop);
            workshop.ContentHolder = Make.Child(workshop.transform, "ContentHolder").transform;
            workshop.AddNewBuildingButton = Make.Button(Make.Child(workshop.ContentHolder, "AddNew").transform, "AddNewBuildingButton", workshop.AddNewConstructionBuildingButtonClick);
            Make.Button(workshop.transform, "ImportFromPreviousTiers", workshop.ImportBuildingsFromPreviousTiers);
            MainScene.Wire(workshop, 4);
            // A building's row and a repair stage show whether they are selected by their background image.
            UiWorkshopBuild build = workshop.UiWorkshopBuildPrefab;
            Once<Image>(build);
            PersistentCall.Add(build.ProductionTimeInputField, "onEndEdit", build, "UpdateBuildTime");
            OnceButton(build, "Remove", "RemoveThisBuilding");
            OnceButton(build, "ChangeIcon", "ChangeIconClick");
            Once<NamedByLabel>(build).Label = build.BuildingName;
            UiAddNewConstruction construction = workshop.UiAddNewConstructionPrefab;
            PersistentCall.Add(construction.AvailableBuildingsDropdown, "onValueChanged", construction, "DropdownValueChanged");
            OnceButton(construction, "Delete", "DeleteButtonClick");

            var upgrade = ComponentTab<UiUpgradeEditTab>(window, "Upgrade", BuildingType.Upgrade);
            MainScene.Wire(upgrade, 4);
            upgrade.UpgradeTimeInputField.onEndEdit.AddListener(upgrade.UpdateUpgradeTime);
            UiUpgradeBuilding card = upgrade.UiUpgradeBuildingPrefab;
            PersistentCall.Add(card.OpenBuildingButton, "onClick", card, "OnClick");
            Once<NamedByLabel>(card).Label = card.Name;

            var repair = ComponentTab<UiRepairEditTab>(window, "Repair", BuildingType.Repair);
            repair.UiPartialRepairToggle = PropToggle(repair.transform, "PartialRepair");
            Make.Button(repair.transform, "SelectModel", repair.InitSelectModelWindow);
            MainScene.Wire(repair, 4);
            repair.UiRepairTimeInputField.onEndEdit.AddListener(repair.UpdateRepairTime);
            repair.UiMinimumRepairSizeInputField.onEndEdit.AddListener(repair.UpdateMinimumRepairSize);
            repair.UiDamagePercentInputField.onEndEdit.AddListener(repair.UpdateStartHealthPercent);
            repair.UiDurabilityMultiplierField.onEndEdit.AddListener(repair.UpdateDurabilityMultiplier);
            UiRepairStage stage = repair.UiRepairStagePrefab;
            Once<Image>(stage);
            PersistentCall.Add(stage.UiPercentInputField, "onEndEdit", stage, "UpdateRepairPercentStage");
            Once<NamedByLabel>(stage).Label = stage.RepairNumberText;
            OnceButton(stage, "Delete", "DeleteStageClick");

            var rummage = ComponentTab<UiRummageEditTab>(window, "Rummage", BuildingType.Rummage);
            MainScene.Wire(rummage, 4);
            rummage.UiInteractionTimeInputField.onEndEdit.AddListener(rummage.UpdateInteractionTime);
            rummage.UiResourcesNumberField.onEndEdit.AddListener(rummage.UpdateResourcesNumber);
            rummage.UiItemIdInputField.onEndEdit.AddListener(rummage.UpdateItemId);
            rummage.UiInventory.UiEditorItemPrefab = EditorPrefabs.EditorItemChance;

            var ratTrap = ComponentTab<UiRatTrapEditTab>(window, "RatTrap", BuildingType.RatTrap);
            MainScene.Wire(ratTrap, 4);
            ratTrap.UiTrapChanceInputField.onEndEdit.AddListener(ratTrap.UpdateTrapChance);
            ratTrap.UiMaxDayDropInputField.onEndEdit.AddListener(ratTrap.UpdateMaxDayDropInputField);
            CraftingItem(ratTrap.UiItemPrefab);
            ratTrap.UiInventory.UiEditorItemPrefab = EditorPrefabs.EditorItemChance;

            var dormitory = ComponentTab<UiDormitoryEditTab>(window, "Dormitory", BuildingType.Dormitory);
            MainScene.Wire(dormitory, 4);
            dormitory.UiSleepLimitInputField.onEndEdit.AddListener(dormitory.UpdateSleepLimit);
            dormitory.UiStartBedsInputField.onEndEdit.AddListener(dormitory.UpdateStartBedsCount);
            dormitory.UiDormitoryRecipe.UiProductionTimeActiveCraftingInputField.onEndEdit.AddListener(dormitory.UiDormitoryRecipe.UpdateProductionTime);

            UiEditTab[] tabs =
            {
                main, workshop, RecipesTab(window, "Recipes", BuildingType.ActiveCrafting), RecipesTab(window, "PassiveRecipes", BuildingType.PassiveCrafting),
                upgrade, repair, ComponentTab<UiDismantleEditTab>(window, "Dismantle", BuildingType.Dismantle), rummage, ratTrap,
                ComponentTab<UiWaterEditTab>(window, "Water", BuildingType.Water), dormitory,
                ComponentTab<UiEatingPlaceEditTab>(window, "EatingPlace", BuildingType.EatingPlace),
                ComponentTab<UiAnimalRoomEditTab>(window, "AnimalRoom", BuildingType.AnimalRoom),
                ComponentTab<UiTrebuchetEditTab>(window, "Trebuchet", BuildingType.Trebuchet),
            };
            // The tabs whose code only reads fields are wired here (wiring a wired one again fills nothing).
            foreach (UiEditTab tab in tabs)
            {
                MainScene.Wire(tab, 4);
                tab.gameObject.SetActive(false);
            }
            return tabs;
        }

        static T ComponentTab<T>(UiBuildingComponentEditWindow window, string name, BuildingType type) where T : UiEditTab
        {
            T tab = Make.Child<T>(window.transform, name);
            tab.BuildingType = type;
            return tab;
        }

        /// <summary>
        /// The tab of a building's ActiveCrafting or PassiveCrafting component: its recipes (RecipesHolder/Recipe1 ...), each with
        /// its ingredients and outputs and its production time (UiProductionTimeActiveCraftingInputField), its MoveUpButton,
        /// MoveDownButton, DeleteButton and EditDescriptionButton, the passive one's UiMaxRecipesInputField, AddNewRecipeButton
        /// and ImportFromPreviousTiers.
        /// </summary>
        static UiCraftingEditTab RecipesTab(UiBuildingComponentEditWindow window, string name, BuildingType type)
        {
            var tab = ComponentTab<UiCraftingEditTab>(window, name, type);
            tab.UiCraftingRecipePrefab = MainScene.UiPrefab<UiCraftingRecipe>("UiCraftingRecipe");
            PersistentCall.Add(tab.UiCraftingRecipePrefab.UiProductionTimeActiveCraftingInputField, "onEndEdit", tab.UiCraftingRecipePrefab, "UpdateProductionTime");
            OnceButton(tab.UiCraftingRecipePrefab, "MoveUpButton", "MoveUpClick");
            OnceButton(tab.UiCraftingRecipePrefab, "MoveDownButton", "MoveDownClick");
            OnceButton(tab.UiCraftingRecipePrefab, "DeleteButton", "DeleteClick");
            OnceButton(tab.UiCraftingRecipePrefab, "EditDescriptionButton", "EditDescriptionClick");
            CraftingItem(tab.UiCraftingRecipePrefab.UiCraftingItemPrefab);
            Make.Button(tab.transform, "ImportFromPreviousTiers", tab.ImportRecipesFromPreviousTiersClick);
            MainScene.Wire(tab, 4);
            tab.UiMaxRecipesInputField.onEndEdit.AddListener(tab.UpdateMaxRecipes);
            tab.RecipesHolder.gameObject.AddComponent<IntroScene.NumberedChildren>().Prefix = "Recipe";
            return tab;
        }

        /// <summary>A button of a kept prefab that calls <paramref name="method"/> on it, made the first time only.</summary>
        static void OnceButton(Component prefab, string name, string method)
        {
            ButtonIn(prefab.transform, name, prefab, method);
        }

        /// <summary>An item row of a recipe or a component's list (kept prefab): named after its item; its amount field and CloseButton change and remove it.</summary>
        static void CraftingItem(UiCraftingItem item)
        {
            PersistentCall.Add(item.UiInputField, "onEndEdit", item, "UpdateItemAmount");
            PersistentCall.Add(item.CloseButton, "onClick", item, "RemoveItemClick");
            Once<NamedByItem>(item);
        }
    }
}
