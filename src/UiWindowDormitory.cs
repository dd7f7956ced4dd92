/*
 * Lets the player build a new bed in a dormitory from selectable ingredients held in the common
 * inventory. Init reads the dormitory's component data, fills the texts and picks a panel. While
 * the bed count differs from SleepLimit, it rebuilds one ingredient widget per recipe ingredient;
 * otherwise it shows the full-beds panel with the build button disabled. OnIngredientChanged and
 * SetCraftButton recompute whether building is allowed from the ids selected in the widgets.
 * Building closes the window and passes that list to the dormitory.
 */
using System.Collections.Generic;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiWindowDormitory : UiBaseWindow
{
    public UiTextTooltip UiButtonTooltip;
    public Button CraftButton;
    public UiCraftingIngredient UiCraftingIngredientPrefab;
    public Transform IngredientsHolder;

    public GameObject DefaultPanel;
    public GameObject FullBedsPanel;
    public TextMeshProUGUI BuildNewBedText;
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI BedsText;
    public TextMeshProUGUI BedDescription;
    public TextMeshProUGUI AllSpaceUsed;
    public TextMeshProUGUI BuildText;

    private DormitoryObject _dormitoryObject;
    private DormitoryComponentData _dormitoryCompData;

    private readonly List<UiCraftingIngredient> _uiIngredients = new List<UiCraftingIngredient>();

    private void Start()
    {
        BuildText.text = LanguageManager.Translate("GuiBuild");
    }

    public void Init(DormitoryObject dormitoryObject)
    {
        _dormitoryObject = dormitoryObject;
        // The cast throws InvalidCastException if the object's component data is not a
        // DormitoryComponentData.
        _dormitoryCompData = (DormitoryComponentData)_dormitoryObject.ComponentData;
        SetUiText();
        SetCraftButton(_dormitoryCompData.BedRecipe.SelectedSingleIngredients);
        
        // For example, with a SleepLimit of 4, four bed spots show the full panel, while three
        // rebuild the ingredient widgets.
        if (_dormitoryObject.BedSleepingManager.SleepingSpots.Count != _dormitoryCompData.SleepLimit)
        {
            InitIngredients();
            SetCraftButton(_dormitoryCompData.BedRecipe.SelectedSingleIngredients);
            DefaultPanel.SetActive(true);
            FullBedsPanel.SetActive(false);
        }
        else
        {
            SetButtonInteractable(false);
            DefaultPanel.SetActive(false);
            FullBedsPanel.SetActive(true);
        }

        InitInteractionButtons(_dormitoryObject, _dormitoryObject.GetInteractionPanel(), BuildingType.Dormitory);
    }

    public override bool OnEnterPressed()
    {
        if (CraftButton.interactable)
        {
            CraftButton.onClick.Invoke();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }

        return true;
    }

    private void InitIngredients()
    {
        // destroy all prefabs 
        for (int i = 0; i < _uiIngredients.Count; i++)
        {
            Destroy(_uiIngredients[i].gameObject);
        }

        _uiIngredients.Clear();

        for (int i = 0; i < _dormitoryCompData.BedRecipe.SelectedSingleIngredients.Count; i++)
        {
            UiCraftingIngredient uiIngredient = Instantiate(UiCraftingIngredientPrefab, IngredientsHolder);
            _uiIngredients.Add(uiIngredient);

            // Each widget gets its own SingleIngredient built from the recipe entry, plus its
            // index i, which GetItemsToBuildBed relies on to pair the widget with the recipe
            // amount.
            SingleIngredient ingredient = new SingleIngredient(_dormitoryCompData.BedRecipe.SelectedSingleIngredients[i]);

            uiIngredient.SetItem(_dormitoryCompData.BedRecipe, ingredient, _dormitoryCompData.BedRecipe.SelectedSingleIngredients[i].Id, i, true);

            uiIngredient.SetIngredientCount(ingredient.CurrentIngredient.Amount, StaticTagFinder.CommonInventory.Inventory);
        }
    }

    protected override void CloseThisWindow(Character character)
    {
        WantToBeActive = false;
        ChangeActivity();

        if (character != null)
        {
            character.Action.BreakWork();
        }
    }


    protected override void OpenThisWindow(Character Character)
    {
        WantToBeActive = true;
        ChangeActivity();
    }

    protected override void RefreshThisWindow()
    {
    }

    public void CloseWindowClick()
    {
        CloseWindow(dgo);
        dgo.Action.BreakWork();
    }

    public void BuildBedClick()
    {
        // CloseThisWindow does not clear _uiIngredients, so GetItemsToBuildBed can still read the
        // widgets' selections after the close.
        CloseWindow();
        _dormitoryObject.StartBuildingBed(GetItemsToBuildBed());
    }

    private void SetUiText()
    {
        // For example, 2 bed spots out of 5 sleeping objects reads "<Beds>: 2/5".
        BedsText.text = string.Format("{0}: {1}/{2}", LanguageManager.Translate("DormitoryBeds"), _dormitoryObject.BedSleepingManager.SleepingSpots.Count, _dormitoryObject.AllSleepingObjects.Count);
        BuildNewBedText.text = LanguageManager.Translate("DormitoryBuildNewBed");
        HeaderText.text = LanguageManager.Translate(StaticTagFinder.IODatabase.GetBuildingData(_dormitoryObject.Building.BuildingId).Name);
        BedDescription.text = LanguageManager.Translate("DormitoryNewBedDescription");
        AllSpaceUsed.text = string.Format("{0}: {1}/{2}", LanguageManager.Translate("DormitoryBeds"), _dormitoryObject.BedSleepingManager.SleepingSpots.Count, _dormitoryObject.AllSleepingObjects.Count);
    }

    public void OnIngredientChanged()
    {
        // Changes that arrive while the window is closed leave the button as it is.
        if (!_isOpen)
        {
            return;
        }

        List<ItemInfo> itemsToBuild = GetItemsToBuildBed();
        SetCraftButton(itemsToBuild);
    }

    private List<ItemInfo> GetItemsToBuildBed()
    {
        List<ItemInfo> itemsToBuild = new List<ItemInfo>();
        // Widget i's chosen id is paired with the amount of recipe ingredient i, so the widgets
        // must be in recipe order; an empty widget list gives an empty list.
        for (int i = 0; i < _uiIngredients.Count; i++)
        {
            ItemInfo info = new ItemInfo()
            {
                Id = _uiIngredients[i].SelectedIngredientId,
                Amount = _dormitoryCompData.BedRecipe.SelectedSingleIngredients[i].Amount
            };
            itemsToBuild.Add(info);
        }

        return itemsToBuild;
    }

    private void SetCraftButton(List<ItemInfo> itemsToBuild)
    {
        Inventory inventory = StaticTagFinder.CommonInventory.Inventory;
        // Building needs a free ground sleeping spot as well as every listed item, and if either
        // is missing the button is disabled.
        bool thereIsFreeGroundSpot = _dormitoryObject.GroundSleepingManager.SleepingSpots.Count > 0;

        if (thereIsFreeGroundSpot && inventory.HaveEveryItemFromList(itemsToBuild, 1))
        {
            SetButtonInteractable(true);
        }
        else
        {
            SetButtonInteractable(false);
        }
    }

    private void SetButtonInteractable(bool state)
    {
        CraftButton.interactable = state;
        // The tooltip is enabled only while the button is disabled.
        UiButtonTooltip.enabled = !state;

        if (!state)
        {
            // At SleepLimit the tooltip uses the max-items tag; every other disabled state uses
            // the not-enough-resources tag.
            UiButtonTooltip.TooltipTranslationTag = _dormitoryObject.BedSleepingManager.SleepingSpots.Count == _dormitoryCompData.SleepLimit ? "GuiMaxBastionItems" : "TooltipNotEnoughResources";
        }
    }
}
