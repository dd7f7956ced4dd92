/*
 * Shows the cost of upgrading a building to its next form and starts the upgrade. Init stores the
 * upgrade object and rebuilds one ingredient row per cost entry, checking the mode's main
 * inventory for enough of each. It also writes the next building's description and sets up the
 * interaction buttons. The upgrade button is enabled only when every cost is covered. UpgradeClick
 * closes the window, starts upgrading and hands any returned object to the character's action,
 * while closing breaks the character's current work.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UiWindowScript
/// </summary>
public class UiWindowUpgrade : Elvivia.Windows.UiBaseWindow
{
    public TextMeshProUGUI ButtonText;
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI DescriptionText;
    public Transform IngredientsHolder;
    public UiCraftingIngredient UiIngredientPrefab;

    public Button UpgradeButton;
    public UiTextTooltip UpgradeButtonTooltip;

    UpgradeObject _upgradeObj;

    private List<UiCraftingIngredient> _uiIngredients = new List<UiCraftingIngredient>();

    /// <summary>
    /// These labels are set once. The tooltip tag is always the not-enough-resources text, and
    /// InitItemsAndSetButton only switches the tooltip on or off.
    /// </summary>
    private void Start()
    {
        UpgradeButtonTooltip.TooltipTranslationTag = "TooltipNotEnoughResources";
        ButtonText.text = LanguageManager.Translate("GuiUpgrade");
        HeaderText.text = LanguageManager.Translate("GuiUpgrade");
    }

    /// <summary>
    /// Rows and the button are set before the description, and the interaction buttons come last;
    /// isFromWorkstation is not read.
    /// </summary>
    public void Init(UpgradeObject upgradeObject, bool isFromWorkstation)
    {
        _upgradeObj = upgradeObject;
        InitItemsAndSetButton();
        InitDescription();
        InitInteractionButtons(upgradeObject,upgradeObject.GetInteractionPanel(),BuildingType.Upgrade);
    }

    public override bool OnEnterPressed()
    {
        if (UpgradeButton.interactable)
        {
            UpgradeButton.onClick.Invoke();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }

        return true;
    }

    /// <summary>
    /// The description is the next building's translated text followed by its
    /// recipes-or-constructions text. For a workshop, the current building's list of buildings is
    /// passed; otherwise null is passed. The flag is true when the next building has a non-empty
    /// description.
    /// </summary>
    private void InitDescription()
    {
        var building = _upgradeObj.GetBuildingBaseData();
        UpgradeComponentData upgradeData = _upgradeObj.UpgradeComponent;
        BuildingBaseData nextBuildingBase = StaticTagFinder.IODatabase.GetBuildingData(upgradeData.NextBuildingId);
        BuildingComponentDataBase baseBuildingComponent = null;
        List<WorkshopBuildingData> availableBuildings = null;
        if (building.HasComponent(BuildingType.Workshop, out baseBuildingComponent))
        {
            WorkshopComponentData workshopData = baseBuildingComponent as WorkshopComponentData;
            availableBuildings = workshopData.Buildings;
            DescriptionText.text = string.Format("{0}{1}", LanguageManager.Translate(nextBuildingBase.Description),
                nextBuildingBase.GetRecipesOrConstructionsDescription(availableBuildings,
                    !string.IsNullOrEmpty(nextBuildingBase.Description)));
        }
        else
        {
            DescriptionText.text = string.Format("{0}{1}", LanguageManager.Translate(nextBuildingBase.Description),
                nextBuildingBase.GetRecipesOrConstructionsDescription(null,
                    !string.IsNullOrEmpty(nextBuildingBase.Description)));
        }
    }

    /// <summary>
    /// Destroys the rows from an earlier Init so they do not pile up. A missing or empty recipe is
    /// replaced with one built from UpgradeCost, with UpgradeTime as its production time.
    /// </summary>
    private void InitItemsAndSetButton()
    {
        for (int i = 0; i < _uiIngredients.Count; i++)
        {
            Destroy(_uiIngredients[i].gameObject);
        }
        _uiIngredients.Clear();
        if (_upgradeObj.UpgradeComponent.Recipe == null || _upgradeObj.UpgradeComponent.Recipe.Ingredients.Count == 0)
        {
            _upgradeObj.UpgradeComponent.Recipe = new RecipeData(_upgradeObj.UpgradeComponent.UpgradeCost){ProductionTime = _upgradeObj.UpgradeComponent.UpgradeTime};
        }
        //generate resource slots:
        Inventory mainInventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();

        var requiredItems = _upgradeObj.UpgradeComponent.UpgradeCost;

        bool buttonInteractible = true;
        RecipeData recipeData = _upgradeObj.UpgradeComponent.Recipe;

        // For cost entry j, the item id comes from the recipe's selected ingredient j, so
        // SelectedSingleIngredients needs at least as many entries as UpgradeCost. Any entry that
        // falls short, e.g. 3 owned of 5 needed, disables the button.
        for (int j = 0; j < requiredItems.Count; j++)
        {
            UiCraftingIngredient newIngredientUi = Instantiate(UiIngredientPrefab, IngredientsHolder);
            _uiIngredients.Add(newIngredientUi);
            int selectedItemId = recipeData.SelectedSingleIngredients[j].Id;
            int itemAmountInInventory = mainInventory.GetAmountOfItemsWithId(selectedItemId);
            SingleIngredient singleIng =
                new SingleIngredient(requiredItems[j]);
            
            newIngredientUi.SetItem(recipeData, singleIng, selectedItemId, j, setBlockedColor: true, isPreview: true);
            newIngredientUi.SetIngredientCount(requiredItems[j].Amount, mainInventory);

            if (itemAmountInInventory < requiredItems[j].Amount)
            {
                buttonInteractible = false;
            }
        }
        UpgradeButton.interactable = buttonInteractible;

        // The tooltip is shown only while the button is disabled.
        if (buttonInteractible)
        {
            UpgradeButtonTooltip.enabled = false;
        }
        else
        {
            UpgradeButtonTooltip.enabled = true;
        }
    }

    /// <summary>
    /// Hides the window and, when a character is given, breaks that character's current work.
    /// </summary>
    protected override void CloseThisWindow(Character character)
    {
        gameObject.SetActive(false);
        if (character != null)
        {
            character.Action.BreakWork();
        }
    }

    protected override void OpenThisWindow(Character Character)
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Nothing to refresh here; the window content is rebuilt by Init.
    /// </summary>
    protected override void RefreshThisWindow()
    {
    }

    public void CloseWindowClick()
    {
        CloseWindow(dgo, true);
    }

    /// <summary>
    /// dgo is read once into ch, which is used both to close the window and to start the
    /// interaction on the returned object. Nothing starts when StartUpgrading returns null.
    /// </summary>
    public void UpgradeClick()
    {
        Character ch = dgo;
        CloseWindow(ch, true);
        TemplateObject result = _upgradeObj.StartUpgrading();
        if (result != null)
        {
            result.StartInteraction(ch.Action, 0);
        }
    }
}
