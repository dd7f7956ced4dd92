/*
 * Drives a workshop's crafting window. It lists the building's recipes, followed by disabled
 * buttons for recipes that only its next upgrade offers. It shows the chosen recipe's ingredients
 * and output, and hands a concrete recipe and quantity to the crafting object. Init rebuilds the
 * recipe buttons and invokes the first button, and OnRecipeClick leads to LoadSingleRecipe.
 * Hovering another recipe swaps in a preview; the _isPreviewOn flag decides whether shared view
 * code reads the previewed or the selected recipe and quantity. RefreshDisplayedItems re-checks
 * stock after every quantity or ingredient change and enables or disables crafting.
 */
using Elvivia.Windows;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiWindowCraftingObject : UiInventoryWindow
{
    /// <summary>
    /// Filled by Instance on first access through a scene search.
    /// </summary>
    private static UiWindowCraftingObject _instance;

    public Transform RecipesHolder;
    public Transform IngredientSlotsHolder;
    public UiWorkshopRecipe UiWorkshopRecipePrefab;
    public UiCraftingIngredient UiIngredientPrefab;
    public UiWorkshopOutput UiWorkshopOutput;
    public Button CraftButton;
    public GameObject DefaultPanel;
    public GameObject NoRecipesPanel;
    public TextMeshProUGUI ProductLabelText;
    public TextMeshProUGUI IngredientsLabelText;
    public TextMeshProUGUI RecipesLabel;
    public TextMeshProUGUI SelectRecipe;
    public TextMeshProUGUI CraftButtonText;

    /// <summary>
    /// Quantity for the selected recipe; set to 1 on every Init and whenever a recipe loads with
    /// resetQuantity.
    /// </summary>
    private int _baseQuantityToProduce = 1;
    /// <summary>
    /// Separate quantity used while previewing, so hovering another recipe leaves the selected
    /// recipe's amount untouched.
    /// </summary>
    private int _quantityOnPreview = 1;
    private bool _isPreviewOn;

    private RecipeData _previewedRecipe;
    private RecipeData _selectedRecipe;

    /// <summary>
    /// Static, so the "don't show again" choice from the confirmation dialog is shared by every
    /// instance and outlives closing the window.
    /// </summary>
    private static bool _disableConfirmation;

    /// <summary>
    /// View methods read this instead of a field, so the same code renders either the hovered
    /// preview or the selected recipe.
    /// </summary>
    private RecipeData _displayedRecipe => _isPreviewOn ? _previewedRecipe : _selectedRecipe;

    /// <summary>
    /// Reads and writes go to the preview or base quantity by _isPreviewOn; for example, setting 3
    /// during a preview leaves _baseQuantityToProduce as it was.
    /// </summary>
    private int _displayedQuantity
    {
        get => _isPreviewOn ? _quantityOnPreview : _baseQuantityToProduce;
        set
        {
            if (_isPreviewOn)
            {
                _quantityOnPreview = value;
            }
            else
            {
                _baseQuantityToProduce = value;
            }
        }
    }

    /// <summary>
    /// Pooled ingredient rows: row i belongs to single ingredient i of the displayed recipe, which
    /// RecalculateIngredients and GetRealRecipeFromSelectedIngredients rely on.
    /// </summary>
    private List<UiCraftingIngredient> _uiIngredients = new List<UiCraftingIngredient>();
    private List<UiWorkshopRecipe> _uiWorkshopRecipes = new List<UiWorkshopRecipe>();
    /// <summary>
    /// Buttons for next-tier recipes, kept apart so selection logic only walks _uiWorkshopRecipes.
    /// </summary>
    private List<UiWorkshopRecipe> _uiUpgradableWorkshopRecipes = new List<UiWorkshopRecipe>();

    private List<RecipeData> _recipes;

    private Character _interactingCharacter;
    private BuildingBaseData _buildingBaseData;
    /// <summary>
    /// Prevents registering the mouse callbacks twice when the window opens again.
    /// </summary>
    private bool _mouseActionsRegistered;

    /// <summary>
    /// Searches the scene whenever the cache is null, which under Unity's == also covers a
    /// destroyed object.
    /// </summary>
    public static UiWindowCraftingObject Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UiWindowCraftingObject>();
            }

            return _instance;
        }
    }
    public UiTextTooltip CreateButtonTooltip;
    /// <summary>
    /// Gives the output panel a back-reference to this window and hooks the tooltip event, which
    /// OnDestroy unhooks.
    /// </summary>
    private void Start()
    {
        CraftButtonText.text = LanguageManager.Translate("TooltipActiveCrafting");
        UiWorkshopOutput.WorkshopUIController = this;
        CreateButtonTooltip.OnTooltipPreshow += CreateButtonTooltipPreshow;
    }

    /// <summary>
    /// Enter invokes the craft button's listeners only when a recipe is selected and its chosen
    /// ingredients are in stock; otherwise it plays the error sound. It returns true in both cases.
    /// </summary>
    public override bool OnEnterPressed()
    {
        bool enoughItemsForRecipe = _selectedRecipe != null && HaveEnoughItemsForRecipe(_selectedRecipe);

        if (enoughItemsForRecipe)
        {
            CraftButton.onClick.Invoke();
        }
        else
        {
			StaticTagFinder.AudioController.PlayErrorSound();
		}

        return true;
    }
    public Material Material;

    /// <summary>
    /// TryInitMaterials gives each image its own copy of Material, so saturation changes stay per
    /// image and leave the shared asset alone.
    /// </summary>
    public Image[] ImagesToChangeMaterial;
    private Material[] _materials;
    private bool _instantiatedMaterials;
    private string _saturationMatValueName = "_Saturation";

    /// <summary>
    /// Sets up one opening: stores the context, resets the quantity to 1, rebuilds the recipe
    /// buttons, fills the translated labels and builds the interaction buttons. NoRecipesPanel is
    /// shown first; if any recipe button exists, the first one's button is invoked and marked
    /// selected.
    /// </summary>
    public void Init(Character character, List<RecipeData> recipes, IInteractiveObject interactiveObject,
        BuildingBaseData buildingBaseData, bool isDormitory = false)
    {
        Debug.Log("init crafting window");
        _interactiveObject = interactiveObject;
        _interactingCharacter = character;
        _recipes = recipes;
        _buildingBaseData = buildingBaseData;

        _baseQuantityToProduce = 1;

        LoadRecipes();

        Header.text = buildingBaseData.GetTranslatedNameWithTier();

        IngredientsLabelText.text = LanguageManager.Translate("GuiIngredientLabelText");
        RecipesLabel.text = LanguageManager.Translate("GuiRecipes");
        SelectRecipe.text = LanguageManager.Translate("GuiSelectRecipe");

        NoRecipesPanel.SetActive(true);

        if (_uiWorkshopRecipes.Count > 0)
        {
            _uiWorkshopRecipes[0].EnabledButton.onClick.Invoke();
            _uiWorkshopRecipes[0].IsSelected = true;
        }

        // The interactive object must be an InteractiveObjectBase for the cast to work; passive
        // crafting objects get the passive building type.
        InitInteractionButtons(_interactiveObject, (_interactiveObject as InteractiveObjectBase)
            .GetInteractionPanel(), _interactiveObject is PassiveCraftingObject ? BuildingType.PassiveCrafting : BuildingType.ActiveCrafting);
    }

    /// <summary>
    /// Stores the recipe in the preview or selected slot by isPreview; _isPreviewOn must already
    /// match so that _displayedRecipe points at it. It then rebuilds ingredients, output and label,
    /// and re-checks stock. forceSelectAvaliableMaterials picks the first affordable alternative
    /// for each ingredient; false keeps earlier choices, which StopPreviewRecipe uses when
    /// restoring the selection.
    /// </summary>
    public void LoadSingleRecipe(RecipeData itemRecipe, bool resetQuantity = true, bool isPreview = false, bool forceSelectAvaliableMaterials = true)
    {
        Item itemRef = itemRecipe.Output[0].GetItemRefFromDB();

        DefaultPanel.SetActive(true);
        NoRecipesPanel.SetActive(false);

        if (isPreview)
        {
            _previewedRecipe = itemRecipe;
        }
        else
        {
            _selectedRecipe = itemRecipe;
        }

        // LoadIngredients must run first: the stock check inside LoadOuput reads the ingredient
        // IDs chosen in the rows it fills.
        LoadIngredients(forceSelectAvaliableMaterials);
        LoadOuput(resetQuantity);
        SetOutputLabelText();

        if (resetQuantity)
        {
            _displayedQuantity = 1;
        }
        RefreshDisplayedItems();
    }

    /// <summary>
    /// When stock is short, the craft button and output icon are disabled, LoadOuput(true) drops
    /// the quantity back to 1, and every output amount shows 0. Otherwise each output shows its
    /// Amount times the quantity; for example, Amount 2 at quantity 3 shows 6.
    /// </summary>
    private void RefreshDisplayedItems()
    {
        bool haveEnoughIngredientsForDisplayedRecipe = HaveEnoughItemsForRecipe(_displayedRecipe);
        if (!haveEnoughIngredientsForDisplayedRecipe)
        {
            PriceExceedStock(true);
            LoadOuput(true);
        }
        else
        {
            PriceExceedStock(false);
        }

        RecalculateIngredients();

        if (haveEnoughIngredientsForDisplayedRecipe)
        {
            UiWorkshopOutput.SetAmount(GetItemAmounts(_displayedRecipe.Output));
        }
        else
        {
            UiWorkshopOutput.SetAmount(GetZeroAmounts(_displayedRecipe.Output.Count));
        }
    }

    /// <summary>
    /// Called from the mouse handler when a click lands outside every ingredient row and arrow.
    /// </summary>
    public void CloseAllIngredientSelectors()
    {
        for (int i = 0; i < _uiIngredients.Count; i++)
        {
            _uiIngredients[i].TryCloseIngredients();
        }
    }

    /// <summary>
    /// Ignored for the already selected recipe. Any other recipe turns on preview mode and loads
    /// with only the preview quantity reset to 1, so the selection and its quantity stay intact.
    /// </summary>
    public void StartPreviewRecipe(RecipeData recipeData)
    {
        if (_selectedRecipe != recipeData)
        {
            _isPreviewOn = true;
            LoadSingleRecipe(recipeData, true, true);
        }
    }

    /// <summary>
    /// Only the currently previewed recipe may end the preview, so a late exit from an earlier
    /// hovered button is ignored. Restoring the selection passes false for both resetQuantity and
    /// forceSelect, which keeps its quantity and ingredient choices unless stock has run short.
    /// </summary>
    public void StopPreviewRecipe(RecipeData recipeData)
    {
        if (_previewedRecipe == recipeData)
        {
            _isPreviewOn = false;
            if (_selectedRecipe != null)
            {
                LoadSingleRecipe(_selectedRecipe, false, false, false);
            }
            else
            {
                NoRecipesPanel.SetActive(true);
            }
        }
    }

    public void StopPreviewAnyRecipe()
    {
        // Runs before _isPreviewOn is cleared, so during a preview only the preview quantity
        // resets and the base quantity stays.
        _displayedQuantity = 1;
        _selectedRecipe = null;
        _previewedRecipe = null;
        _isPreviewOn = false;
    }

    /// <summary>
    /// Builds "&lt;GuiCraft&gt;: A &amp; B" from the translated output names, putting " &amp; "
    /// after every name except the last; a single output gives "&lt;GuiCraft&gt;: A".
    /// </summary>
    private void SetOutputLabelText()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendFormat("{0}: ", LanguageManager.Translate("GuiCraft"));

        for (int i = 0; i < _displayedRecipe.Output.Count; i++)
        {
            if (i < _displayedRecipe.Output.Count - 1)
            {
                sb.AppendFormat("{0} & ", LanguageManager.Translate(StaticTagFinder.ItemDatabase.GetItemRefByItemID(_displayedRecipe.Output[i].Id).Name));
            }
            else
            {
                sb.Append(LanguageManager.Translate(StaticTagFinder.ItemDatabase.GetItemRefByItemID(_displayedRecipe.Output[i].Id).Name));
            }
        }

        ProductLabelText.text = sb.ToString();
    }

    protected override void OpenThisWindow(Character character)
    {
        base.OpenThisWindow(character);
        // Registers the click handlers that close open ingredient selectors; CloseThisWindow
        // removes them.
        TryRegisterMouseActions();
        StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.Crafting);
    }

    /// <summary>
    /// Close button handler: closes without a character and then breaks the interacting character's
    /// work.
    /// </summary>
    public void CloseWindowClick()
    {
		CloseWindow(null);
        _interactingCharacter.Action.BreakWork();
    }

    /// <summary>
    /// Clears the preview and selection state so the next Init starts from scratch, and removes the
    /// mouse callbacks.
    /// </summary>
    protected override void CloseThisWindow(Character character)
    {
        base.CloseThisWindow(character);

        IInteractiveObject interactiveObject = StaticTagFinder.UnitsManager.SelectedCharacterAction.TargetInteractive;
        StopPreviewAnyRecipe();
        TryUnregisterMouseActions();
    }

    /// <summary>
    /// Asks for confirmation when replacements are selected and a flagged lootpack uses a non-first
    /// alternative, unless the player has ticked "don't show again". The dialog's callback stores
    /// the toggle value and then crafts.
    /// </summary>
    public void ApplyClicked()
    {
        if (!_disableConfirmation && _selectedRecipe.HasReplacementsSelected && ShouldMessageBeShown())
        {
            StaticTagFinder.WindowsManager.UiWindowGameDecision.InitWithToggle((disable) =>
            {
                _disableConfirmation = disable;
				FinalizeCrafting();
			}, LanguageManager.Translate("GuiCraftingUseBadMaterial"), LanguageManager.Translate("GuiDontShowAgain"), _disableConfirmation);
        }
        else
        {
            FinalizeCrafting();
        }
    }

    /// <summary>
    /// Returns true as soon as any lootpack ingredient whose data sets ShowMessageIsNotOptimal has
    /// an alternative other than index 0 chosen. The same index i is used for Ingredients and
    /// LootpackIngredients, so those lists must line up.
    /// </summary>
    private bool ShouldMessageBeShown()
    {
        for (int i = 0; i < _selectedRecipe.Ingredients.Count; i++)
        {
            ItemInfo ingredient = _selectedRecipe.Ingredients[i];
            if (ingredient.IsLootPack)
            {
                LootpackData lootpackdata = StaticTagFinder.ItemDatabase.GetLootpackDataForCraftingFromId(ingredient.LootpackIndex);
                if (lootpackdata != null)
                {
                    if (lootpackdata.ShowMessageIsNotOptimal)
                    {
                        if (_selectedRecipe.LootpackIngredients[i].CurrentIngredientIndex != 0)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The quantity and the concrete recipe are taken before the window closes. The target comes
    /// from the selected character's action: active crafting closes without a character, and
    /// passive crafting passes the interacting character and its action. Afterwards the item
    /// context menu, the item-manage window and any item drag are cancelled.
    /// </summary>
    private void FinalizeCrafting()
    {
        int quantityOnCraft = _displayedQuantity;
        IInteractiveObject interactiveObject = StaticTagFinder.UnitsManager.SelectedCharacterAction.TargetInteractive;
        CraftingObject craftingObject = interactiveObject as CraftingObject;
        PassiveCraftingObject passiveCraftingObject = interactiveObject as PassiveCraftingObject;
        RecipeData realRecipe = GetRealRecipeFromSelectedIngredients(_selectedRecipe);

        if (craftingObject != null)
        {
            CloseWindow(null, true);
            craftingObject.StartCrafting(realRecipe, quantityOnCraft, false);
        }
        else if (passiveCraftingObject != null)
        {
            CloseWindow(_interactingCharacter, true);
            passiveCraftingObject.StartCrafting(_interactingCharacter.Action, realRecipe, quantityOnCraft);
        }

        UiManager.Instance.UiItemContextMenu.ForceHide();
        StaticTagFinder.WindowsManager.UiWindowItemManage.CloseWindow(null, true);
        InventorySlot.ForceStopDraggingItem();
    }

    /// <summary>
    /// Builds a new RecipeData from the recipe and replaces each single ingredient's Id with the
    /// one chosen in the matching UI row, so the result names concrete items. This relies on row i
    /// belonging to ingredient i.
    /// </summary>
    private RecipeData GetRealRecipeFromSelectedIngredients(RecipeData recipe)
    {
        RecipeData realRecipe = new RecipeData(recipe);
        realRecipe.SelectedSingleIngredients.Clear();
        for (int i = 0; i < recipe.SelectedSingleIngredients.Count; i++)
        {
            ItemInfo itemInfo = new ItemInfo(recipe.SelectedSingleIngredients[i]);
            itemInfo.Id = _uiIngredients[i].SelectedIngredientId;
            realRecipe.SelectedSingleIngredients.Add(itemInfo);
        }

        return realRecipe;
    }


    /// <summary>
    /// Rejects steps that would go below 1: at quantity 1, AddQuantity(-1) does nothing; at 3 it
    /// gives 2 and refreshes.
    /// </summary>
    public void AddQuantity(int quantity)
    {
        if (_displayedQuantity + quantity < 1)
        {
            return;
        }
        _displayedQuantity += quantity;
        RefreshDisplayedItems();
    }

    /// <summary>
    /// Ignored while the window is closed, so ingredient-row events outside an open window don't
    /// refresh the view.
    /// </summary>
    public void OnIngredientChanged()
    {
        if (!_isOpen)
        {
            return;
        }
        RefreshDisplayedItems();
    }

    /// <summary>
    /// Each row's required amount is the quantity times its per-craft Amount, checked against the
    /// common inventory; for example, 4 per craft at quantity 3 needs 12. The plus and minus images
    /// are shown or hidden to match.
    /// </summary>
    public void RecalculateIngredients()
    {
        Inventory inv = StaticTagFinder.CommonInventory.Inventory;
        for (int i = 0; i < _displayedRecipe.SelectedSingleIngredients.Count; i++)
        {
            _uiIngredients[i].SetIngredientCount(_displayedQuantity * _displayedRecipe.SelectedSingleIngredients[i].Amount, inv);
        }
        UiWorkshopOutput.AddButton.image.enabled = HaveEnoughIngredientsForMoreItems();
        UiWorkshopOutput.DecrementButton.image.enabled = CanCraftLessItems();
    }

    /// <summary>
    /// Plus is available only if every row can cover one more craft and, for passive objects, the
    /// quantity is still below MaxRecipesAtOnce.
    /// </summary>
    private bool HaveEnoughIngredientsForMoreItems()
    {
        for (int i = 0; i < _displayedRecipe.SelectedSingleIngredients.Count; i++)
        {
            int ingredientAmount = _displayedRecipe.SelectedSingleIngredients[i].Amount;
            if (!_uiIngredients[i].HaveEnoughAmountForMoreItems(ingredientAmount))
            {
                return false;
            }
        }

        PassiveCraftingObject passiveCraftingObject = _interactiveObject as PassiveCraftingObject;
        if (passiveCraftingObject != null)
        {
            if (_displayedQuantity >= passiveCraftingObject.MaxRecipesAtOnce)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Minus is available only at quantity 2 or more.
    /// </summary>
    private bool CanCraftLessItems()
    {
        return _displayedQuantity - 1 > 0;
    }

    /// <summary>
    /// Destroys both button lists so that rebuilding for another building doesn't stack buttons.
    /// </summary>
    private void DestroySpawnedRecipes()
    {
        for (int i = 0; i < _uiWorkshopRecipes.Count; i++)
        {
            Destroy(_uiWorkshopRecipes[i].gameObject);
        }

        _uiWorkshopRecipes.Clear();

        for (int i = 0; i < _uiUpgradableWorkshopRecipes.Count; i++)
        {
            Destroy(_uiUpgradableWorkshopRecipes[i].gameObject);
        }

        _uiUpgradableWorkshopRecipes.Clear();
    }

	/// <summary>
	/// Adds one button per recipe with at least one output, enabled if any alternative of each
	/// lootpack ingredient is in stock at the current quantity. The click lambda captures uiRecipe
	/// and recipeData, which are new locals in each iteration.
	/// </summary>
	private void SpawnAvailableRecipes()
	{
		List<RecipeData> recipes = _recipes;

		for (int i = 0; i < recipes.Count; i++)
		{
			RecipeData recipeData = recipes[i];

			if (recipeData.Output.Count > 0)
			{
				Sprite output = StaticTagFinder.ItemDatabase.GetSpriteForItem(recipeData.Output[0].Id);
				UiWorkshopRecipe uiRecipe = Instantiate(UiWorkshopRecipePrefab, RecipesHolder);
				uiRecipe.Init(this, recipeData, () =>
				{
					OnRecipeClick(uiRecipe, recipeData);
				});

				_uiWorkshopRecipes.Add(uiRecipe);

				bool enabled = HaveEnoughItemsForRecipe(recipes[i], true);

				uiRecipe.SetEnabled(enabled);
			}
		}
	}

	/// <summary>
	/// Adds disabled buttons for next-tier recipes whose output no current recipe already produces.
	/// </summary>
	private void SpawnUpgradableRecipes()
    {
        UpgradeComponentData upgradeComponentData;
        if (_buildingBaseData.HasUpgrade(out upgradeComponentData))
        {
            var nextLevelBuildingData = StaticTagFinder.IODatabase.GetBuildingData(upgradeComponentData.NextBuildingId);
            List<RecipeData> recipes = nextLevelBuildingData.GetRecipes();
            for (int i = 0; i < recipes.Count; i++)
            {
                RecipeData upgradableRecipe = recipes[i];
                if (upgradableRecipe.Output.Count > 0 && !IsSameOutputExistsInRecipes(upgradableRecipe))
                {
                    Sprite output = StaticTagFinder.ItemDatabase.GetSpriteForItem(upgradableRecipe.Output[0].Id);
                    UiWorkshopRecipe uiRecipe = Instantiate(UiWorkshopRecipePrefab, RecipesHolder);
                    uiRecipe.InitAsUpgradableDisabledButton(this, upgradableRecipe);
                    _uiUpgradableWorkshopRecipes.Add(uiRecipe);
                }
            }
        }
    }

    /// <summary>
    /// Compares with HasTheSameOutputAs rather than reference identity.
    /// </summary>
    private bool IsSameOutputExistsInRecipes(RecipeData upgradableRecipe)
    {
        for (int i = 0; i < _recipes.Count; i++)
        {
            if (_recipes[i].HasTheSameOutputAs(upgradableRecipe))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Available recipes are spawned before upgradable ones, so the upgradable buttons follow them
    /// in RecipesHolder.
    /// </summary>
    private void LoadRecipes()
    {
        DestroySpawnedRecipes();
        SpawnAvailableRecipes();
        SpawnUpgradableRecipes();
    }

    /// <summary>
    /// Clicking the selected recipe again does nothing. Otherwise the preview state is cleared
    /// first, so LoadSingleRecipe writes to _selectedRecipe with _isPreviewOn false.
    /// </summary>
    private void OnRecipeClick(UiWorkshopRecipe uiRecipe, RecipeData recipeData)
    {
        if (_selectedRecipe != recipeData)
        {
            StopPreviewAnyRecipe();
            SelectRecipeAndDeslectOther(uiRecipe);
            LoadSingleRecipe(recipeData, true);
        }
    }

    /// <summary>
    /// Only the available recipe buttons take part; upgradable buttons are left unchanged.
    /// </summary>
    private void SelectRecipeAndDeslectOther(UiWorkshopRecipe uiRecipe)
    {
        for (int i = 0; i < _uiWorkshopRecipes.Count; i++)
        {
            UiWorkshopRecipe curRecipe = _uiWorkshopRecipes[i];
            if (curRecipe == uiRecipe)
            {
                curRecipe.IsSelected = true;
            }
            else
            {
                curRecipe.IsSelected = false;
            }
        }
    }

    /// <summary>
    /// Creates a pool of 20 rows on first use and hides the rows past the displayed recipe's
    /// single-ingredient count. It then fills one row per lootpack ingredient, picking the first
    /// affordable alternative first when forced. Counts here use one craft's amount;
    /// RecalculateIngredients scales them later.
    /// </summary>
    private void LoadIngredients(bool forceSelectAvaliableMaterials)
    {
        Inventory inv = Inventory.GetCommonInventoryMatchingGameMode;

        if (_uiIngredients.Count == 0)
        {
            for (int i = 0; i < 20; i++)
            {
                UiCraftingIngredient uiCraftingIngredient = Instantiate(UiIngredientPrefab, IngredientSlotsHolder);
                _uiIngredients.Add(uiCraftingIngredient);
            }
        }

        for (int i = _uiIngredients.Count - 1; i > _displayedRecipe.SelectedSingleIngredients.Count - 1; i--)
        {
            _uiIngredients[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _displayedRecipe.LootpackIngredients.Count; i++)
        {
            _uiIngredients[i].gameObject.SetActive(true);
            if (forceSelectAvaliableMaterials)
            {
                SetProperSingleIngredientIndex(_displayedRecipe.LootpackIngredients[i], inv);
            }
            _uiIngredients[i].SetItem(_displayedRecipe, _displayedRecipe.LootpackIngredients[i], _displayedRecipe.LootpackIngredients[i].CurrentIngredientIndex, i, true, _isPreviewOn);
            _uiIngredients[i].SetIngredientCount(_displayedRecipe.LootpackIngredients[i].CurrentIngredient.Amount, inv);
        }
    }

    /// <summary>
    /// Picks the first alternative in list order that covers one craft. For example, if A needs 5
    /// with 2 held and B needs 3 with 4 held, B is chosen. If none qualifies, the current choice
    /// stays.
    /// </summary>
    private void SetProperSingleIngredientIndex(SingleIngredient ingredient, Inventory inventory)
    {
        for (int i = 0; i < ingredient.Ingredients.Count; i++)
        {
            if (inventory.GetAmountOfItemsWithId(ingredient.Ingredients[i].Id) >= ingredient.Ingredients[i].Amount)
            {
                ingredient.SetCurrentIngredient(ingredient.Ingredients[i].Id);
                break;
            }
        }
    }

    /// <summary>
    /// Optionally resets the quantity, shows the output amounts (zeros when stock is short) and the
    /// output icons. The description comes from the first output item when the recipe's
    /// ItemDescription flag is set, and from the recipe's own text otherwise.
    /// </summary>
    private void LoadOuput(bool resetQuantity)
    {
        if (resetQuantity)
        {
            _displayedQuantity = 1;
        }

        if (HaveEnoughItemsForRecipe(_displayedRecipe))
        {
            UiWorkshopOutput.SetAmount(GetItemAmounts(_displayedRecipe.Output));
        }
        else
        {
            UiWorkshopOutput.SetAmount(GetZeroAmounts(_displayedRecipe.Output.Count));
        }



        Item itemRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(_displayedRecipe.Output[0].Id);

        UiWorkshopOutput.UiRecipeFakeButton.SetItemImages(_displayedRecipe.Output, true, _isPreviewOn, false);
        if (_displayedRecipe.ItemDescription)
        {
            UiWorkshopOutput.ItemDescription.text = LanguageManager.Translate(itemRef.Description);
        }
        else
        {
            UiWorkshopOutput.ItemDescription.text = LanguageManager.Translate(_displayedRecipe.Description);
        }
    }

    /// <summary>
    /// true means the cost exceeds stock: crafting is disabled and the output icon is greyed.
    /// </summary>
    private void PriceExceedStock(bool value)
    {
        CraftButton.interactable = !value;
        UiWorkshopOutput.UiRecipeFakeButton.SetEnabled(!value);
    }

    /// <summary>
    /// With countAnyIngredientInLootpack, each lootpack ingredient passes if any alternative is in
    /// stock at the current quantity. Otherwise only the alternatives chosen in the UI rows count.
    /// For example, at quantity 3, "2 wood or 2 stone" with 6 stone held passes the first mode even
    /// when wood is chosen.
    /// </summary>
    private bool HaveEnoughItemsForRecipe(RecipeData recipeData, bool countAnyIngredientInLootpack = false)
    {
        Inventory inv = StaticTagFinder.CommonInventory.Inventory;

        if (countAnyIngredientInLootpack)
        {
            //for actual recipe
            for (int i = 0; i < recipeData.LootpackIngredients.Count; i++)
            {
                SingleIngredient lootpack = recipeData.LootpackIngredients[i];
                bool haveEnough = false;
                for (int j = 0; j < lootpack.Ingredients.Count; j++)
                {
                    ItemInfo ingredient = recipeData.LootpackIngredients[i].Ingredients[j];
                    int itemId = ingredient.Id;
                    if (inv.HaveEnoughItemsOfId(itemId, ingredient.Amount * _displayedQuantity))
                    {
                        haveEnough = true;
                        break;
                    }
                }
                if (!haveEnough)
                {
                    return false;
                }
            }

            return true;
        }
        else
        {
            RecipeData realRecipe = GetRealRecipeFromSelectedIngredients(recipeData);
            return inv.HaveEveryItemFromList(realRecipe.SelectedSingleIngredients, _displayedQuantity);
        }
    }

    private UiWorkshopRecipe GetUiWorkshopRecipePanel(RecipeData itemRecipe)
    {
        for (int i = 0; i < _recipes.Count; i++)
        {
            if (_recipes[i] == itemRecipe)
            {
                return _uiWorkshopRecipes[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Scales each output by the displayed quantity; outputs of 1 and 2 at quantity 4 give [4, 8].
    /// </summary>
    private int[] GetItemAmounts(List<ItemInfo> items)
    {
        int[] amounts = new int[items.Count];
        for (int i = 0; i < items.Count; i++)
        {
            amounts[i] = items[i].Amount * _displayedQuantity;
        }
        return amounts;
    }

    /// <summary>
    /// Returns one zero per output, so the amount labels stay matched to the outputs.
    /// </summary>
    private int[] GetZeroAmounts(int count)
    {
        int[] amounts = new int[count];
        for (int i = 0; i < count; i++)
        {
            amounts[i] = 0;
        }
        return amounts;
    }

    /// <summary>
    /// Runs before the tooltip shows: it clears the tag while crafting is possible and sets the
    /// not-enough-resources text otherwise.
    /// </summary>
    private void CreateButtonTooltipPreshow()
    {
        CreateButtonTooltip.TooltipTranslationTag = CraftButton.interactable ? string.Empty : "TooltipNotEnoughResources";
    }

    private void TryRegisterMouseActions()
    {
        if (!_mouseActionsRegistered)
        {
            StaticTagFinder.ControlsManager.RegisterMouseAction(SiegeMouse.LeftMouseDown, CloseItemsMenuOnClick);
            StaticTagFinder.ControlsManager.RegisterMouseAction(SiegeMouse.RightMouseDown, CloseItemsMenuOnClick);
            _mouseActionsRegistered = true;
        }
    }

    private void TryUnregisterMouseActions()
    {
        if (_mouseActionsRegistered)
        {
            StaticTagFinder.ControlsManager.UnregisterMouseAction(SiegeMouse.LeftMouseDown, CloseItemsMenuOnClick);
            StaticTagFinder.ControlsManager.UnregisterMouseAction(SiegeMouse.RightMouseDown, CloseItemsMenuOnClick);
            _mouseActionsRegistered = false;
        }
    }

    /// <summary>
    /// Either mouse button closes open ingredient selectors unless the pointer is over a selector
    /// or a row's left or right arrow, so clicks there still reach them.
    /// </summary>
    private void CloseItemsMenuOnClick()
    {
        if (!IsPointerOverOtherIngredientOrButton())
        {
            CloseAllIngredientSelectors();
        }
    }

    private bool IsPointerOverOtherIngredientOrButton()
    {
        for (int i = 0; i < _uiIngredients.Count; i++)
        {
            if (_uiIngredients[i].UiIngredientSelector.IsPointerOverIngredient() ||
                _uiIngredients[i].UiPointerOverButtonRight.IsPointerOver ||
                _uiIngredients[i].UiPointerOverButtonLeft.IsPointerOver)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clones Material once per image on first use and assigns the clone to that image.
    /// </summary>
    private void TryInitMaterials()
    {
        if (!_instantiatedMaterials)
        {
            _materials = new Material[ImagesToChangeMaterial.Length];

            for (int i = 0; i < ImagesToChangeMaterial.Length; i++)
            {
                _materials[i] = new Material(Material);
                ImagesToChangeMaterial[i].material = _materials[i];
            }

            _instantiatedMaterials = true;
        }
    }

    /// <summary>
    /// Writes the _Saturation value to every cloned material, creating the clones first if needed.
    /// </summary>
    private void SetSaturationMaterials(float value)
    {
        TryInitMaterials();
        for (int i = 0; i < _materials.Length; i++)
        {
            _materials[i].SetFloat(_saturationMatValueName, value);
        }
    }

    /// <summary>
    /// Unhooks the tooltip event added in Start.
    /// </summary>
    private void OnDestroy()
    {
        CreateButtonTooltip.OnTooltipPreshow -= CreateButtonTooltipPreshow;
    }
}

/// <summary>
/// Ingredient row that counts from the selected character's backpack and shows "needed/held", for
/// example "3/5".
/// </summary>
public class UiWorkshopIngredient : MonoBehaviour
{
    public InventorySlot InventorySlot;
    public Image CountBackgroundImage;
    public Text CountText;
    public int ItemID;

    private int _count;
    private int _countInInventory;

    public void SetIngredientCount(int amount)
    {
        Inventory inv = StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.Backpack;
        _countInInventory = inv.GetAmountOfItemsWithId(ItemID);
        _count = amount;
        CountText.text = string.Format("{0}/{1}", _count, _countInInventory);
    }

    public void SetItem(ItemInfo itemInfo)
    {
        ItemID = itemInfo.Id;
        InventorySlot.SetAndShowItem(itemInfo.GetItemRefFromDB(), false);
    }

    public void SetImage()
    {

    }

    public bool HaveEnoughIngredients()
    {
        return _count <= _countInInventory;
    }

    /// <summary>
    /// Checks room for one more unit: with 5 needed and 5 held, it returns false.
    /// </summary>
    public bool HaveEnoughAmountForMoreItems()
    {
        return _count + 1 <= _countInInventory;
    }
}


/// <summary>
/// Output panel; keeps a pool of amount labels, one for each recipe output.
/// </summary>
public class UiWorkshopOutput : MonoBehaviour
{
    [HideInInspector]
    public UiWindowCraftingObject WorkshopUIController;
    public TextMeshProUGUI ItemName;
    public TextMeshProUGUI ItemDescription;
    public Button AddButton;
    public Button DecrementButton;
    public UiWorkshopRecipe UiRecipeFakeButton;
    public UiCraftingAmount UiCraftingAmountPrefab;
    public Transform CraftingAmountsHolder;

    private List<UiCraftingAmount> _uicraftingAmounts = new List<UiCraftingAmount>();

    /// <summary>
    /// Grows the label pool to the array's length, updates each label, then destroys surplus labels
    /// from the end. For example, 3 labels and a 1-item array destroy labels 2 and then 1.
    /// AddButton is then moved last among its siblings.
    /// </summary>
    public void SetAmount(int[] amountToProduce)
    {
        for (int i = 0; i < amountToProduce.Length; i++)
        {
            UiCraftingAmount uiCraftingAmount = null;

            if (_uicraftingAmounts.Count - 1 < i)
            {
                uiCraftingAmount = Instantiate(UiCraftingAmountPrefab, CraftingAmountsHolder);
                _uicraftingAmounts.Add(uiCraftingAmount);
            }

            uiCraftingAmount = _uicraftingAmounts[i];
            uiCraftingAmount.SetAmount(amountToProduce[i]);
         }

        if (_uicraftingAmounts.Count > amountToProduce.Length)
        {
            for (int i = _uicraftingAmounts.Count; i > amountToProduce.Length; i--)
            {
                Destroy(_uicraftingAmounts[i - 1].gameObject);
                _uicraftingAmounts.Remove(_uicraftingAmounts[i - 1]);
            }
        }

        AddButton.transform.SetAsLastSibling();
    }
}
