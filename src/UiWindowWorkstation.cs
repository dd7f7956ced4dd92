/*
 * Shows the buildings a workstation can construct, lets the player preview or select one, checks
 * its ingredient cost against the current inventory and starts construction. Init stores the
 * workshop object and its component data. Opening the window registers a load-balancer tick,
 * resets to page 1 and calls Refresh, which rebuilds two rows of eight slots per page and
 * auto-selects the first slot. Slot hover and click handlers feed SelectBuilding, which sets the
 * visible slot and then rebuilds the ingredient widgets and the build button state through
 * RefreshSelectedBuildingUi. A second click on the same building within the double-click window,
 * timed by UpdateTick, builds right away.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using UnityEngine.Assertions;
using System;
using System.Linq;
using System.Text;
using Elvivia.Windows;

/// <summary>
/// Implements ILoadBalancerTick so that UpdateTick runs while the window is open. GetId returns the
/// id received when registering.
/// </summary>
public class UiWindowWorkstation : UiBaseWindow, ILoadBalancerTick
{
    public UiBuildingRow UiBuildingRowPrefab;
    public UiCraftingIngredient UiIngredientPrefab;
    /// <summary>
    /// InitRows reads indices 0 and 1, so this array needs at least two holders: one for the first
    /// row and one for the second.
    /// </summary>
    public Transform[] RowsHolder;
    public Transform IngredientsHolder;

    private WorkShopObject _workShopObject;
    private WorkshopComponentData _workshopComponent;

    public GameObject DefaultPanel;
    public GameObject SelectBuildingPanel;
    public Button MoveUpButton;
    public Button MoveDownButton;
    public TextMeshProUGUI MoveUpButtonPageNumber;
    public TextMeshProUGUI MoveDownButtonPageNumber;

    public GameObject Header1Holder;
    public GameObject Header2Holder;
    public TextMeshProUGUI Header1Text;
    public TextMeshProUGUI Header2Text;
    public Color DefaultHeaderColor;
    public Color DisabledHeaderColor;


    private UiBuildingSlot _previewedBuildingSlot;
    private UiBuildingSlot _selectedBuildingSlot;
    private BuildingBaseData _buildingBaseData;

    public Button BuildButton;
    public TextMeshProUGUI ButtonText;
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI BuildText;
    public TextMeshProUGUI DescriptionText;

    private UiTextTooltip _uiBuildButtonTooltip;

    /// <summary>
    /// The double-click window is 0.25 seconds. _lastClickTimer accumulates unscaled time, so
    /// pausing the game does not stop it.
    /// </summary>
    float _doubleClickTime = .25f;
    float _lastClickTimer;

    /// <summary>
    /// Two rows make up a page, so each page holds up to 16 buildings.
    /// </summary>
    private int _buildingsInOneRow = 8;

    private List<UiBuildingRow> _uiBuildingRows = new List<UiBuildingRow>();
    private List<UiCraftingIngredient> _uiIngredients = new List<UiCraftingIngredient>();
    private UiBuildingSlot _lastClickedSlot;

    /// <summary>
    /// This dereferences the visible slot, so callers need a non-null selected or previewed slot
    /// first.
    /// </summary>
    WorkshopBuildingData _visibleBuilding => _visibleBuildingSlot.WorkshopBuildingData;

    /// <summary>
    /// While a preview is on, the hovered slot takes priority over the clicked one for everything
    /// shown.
    /// </summary>
    UiBuildingSlot _visibleBuildingSlot => _isPreviewOn ? _previewedBuildingSlot : _selectedBuildingSlot;

    bool _isPreviewOn;
    int _loadBalancerId;
    bool _startedBuilding;
    int _currentPage;

    private void Start()
    {
        // Clicks only register on parts of the button image whose alpha is at least 0.5, so
        // transparent corners are ignored.
        MoveUpButton.image.alphaHitTestMinimumThreshold = .5f;
        MoveDownButton.image.alphaHitTestMinimumThreshold = .5f;
    }

    public void UpdateTick()
    {
        _lastClickTimer += Time.unscaledDeltaTime;
    }

    public override bool OnEnterPressed()
    {
        // Enter triggers the build button only when the selected building is affordable, and plays
        // the error sound otherwise. It returns true in both cases.
        if (HaveEnoughItemsForSelectedBuilding())
        {
            BuildButton.onClick.Invoke();
        }
        else
        {
            StaticTagFinder.AudioController.PlayErrorSound();
        }
        return true;
    }

    public void Init(WorkShopObject workShopObject, WorkshopComponentData workshopCompData, UiInteractionPanel uiInteractionPanel)
    {
        _startedBuilding = false;
        // Remembers which character was selected when the interaction began.
        StaticTagFinder.BuildingController.SelectedCharacterOnStartInteraction = StaticTagFinder.UnitsManager.SelectedCharacter;
        _workShopObject = workShopObject;
        _workshopComponent = workshopCompData;
        StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.Building);
        // The economy summary tutorial is only offered from day 7 onward.
        if (Castle.Day >= 7)
        {
            StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.EconomySummary);
        }

        InitInteractionButtons(workShopObject, uiInteractionPanel, BuildingType.Workshop);
        InitHeaders();
    }

    void InitHeaders()
    {
        var stationBuilding = StaticTagFinder.IODatabase.GetBuildingData(_workShopObject.Building.BuildingId);
        HeaderText.text = stationBuilding.GetTranslatedNameWithTier();
        Header1Text.text = $"{LanguageManager.Translate(stationBuilding.Name)} {BuildingTier.I.ToString()}";
        Header2Text.text = $"{LanguageManager.Translate(stationBuilding.Name)} {BuildingTier.II.ToString()}";
    }

    public void CloseWindowClick()
    {
        CloseWindow(dgo);
    }

    public void BuildClick()
    {
        // The flag is set before closing so that SelectPreviousCharacter skips its base call for
        // this interaction. Construction uses the clicked slot, not a previewed one.
        _startedBuilding = true;
        CloseWindow(null);
        StaticTagFinder.BuildingController.Build(_selectedBuildingSlot.WorkshopBuildingData, dgo.Action);
    }

    void RefreshSelectedBuildingUi(bool isPreview = false)
    {
        // This reads _buildingBaseData, so SelectBuilding must assign it before calling this
        // method.
        BuildText.text = $"{LanguageManager.Translate("GuiBuild")}: {_buildingBaseData.GetTranslatedNameWithTier()}";
        // Existing ingredient widgets are destroyed and the list is cleared, so each refresh
        // starts from an empty holder.
        for (int i = 0; i < _uiIngredients.Count; i++)
        {
            Destroy(_uiIngredients[i].gameObject);
        }

        _uiIngredients.Clear();
        // Ensures the visible building has a recipe before its SelectedSingleIngredients are
        // indexed below.
        InitRecipes();
        Inventory inventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        List<ItemInfo> cost = _visibleBuilding.Cost;
        bool canBuild = true;
        var recipe = _visibleBuilding.Recipe;
        for (int i = 0; i < cost.Count; i++)
        {
            var uiIngredient = Instantiate(UiIngredientPrefab, IngredientsHolder);
            _uiIngredients.Add(uiIngredient);

            // Cost entry i is paired with the recipe's selected ingredient i. The inventory count
            // is taken for that selected item id. For example, a cost of 3 with only 2 of the
            // selected item disables the build button.
            int selectedItemId = recipe.SelectedSingleIngredients[i].Id;

            int itemCount = inventory.GetAmountOfItemsWithId(selectedItemId);
            uiIngredient.SetItem(recipe, new SingleIngredient(cost[i]), selectedItemId, i, true, isPreview);
            uiIngredient.SetIngredientCount(cost[i].Amount, inventory);
            if (itemCount < cost[i].Amount)
            {
                canBuild = false;
            }
        }

        // The tooltip component is added once and reused on later refreshes.
        if (_uiBuildButtonTooltip == null)
        {
            _uiBuildButtonTooltip = BuildButton.gameObject.AddComponent<UiTextTooltip>();
        }

        // An empty tag is used when the building is affordable. Otherwise the tag points to the
        // not-enough-resources text.
        _uiBuildButtonTooltip.TooltipTranslationTag = canBuild ? string.Empty : "TooltipNotEnoughResources";
        BuildButton.interactable = canBuild;

        ButtonText.text = LanguageManager.Translate("GuiBuild");
    }

    /// <summary>
    /// Repeats the affordability test from RefreshSelectedBuildingUi, but always against the
    /// clicked slot, ignoring any preview, and without touching the UI.
    /// </summary>
    private bool HaveEnoughItemsForSelectedBuilding()
    {
        Inventory inventory = StaticTagFinder.InventoryManager.GetProperInventoryForActualMode();
        bool hasEnoughResources = true;
        var recipe = _selectedBuildingSlot.WorkshopBuildingData.Recipe;
        List<ItemInfo> cost = _selectedBuildingSlot.WorkshopBuildingData.Cost;

        for (int i = 0; i < cost.Count; i++)
        {
            int selectedItemId = recipe.SelectedSingleIngredients[i].Id;

            int itemCount = inventory.GetAmountOfItemsWithId(selectedItemId);
            var ingredient = new SingleIngredient(cost[i]);
            if (itemCount < cost[i].Amount)
            {
                hasEnoughResources = false;
            }
        }

        return hasEnoughResources;
    }

    private void InitRecipes()
    {
        // A recipe is only created when none exists or it has no ingredients, so ingredient
        // choices already made are kept.
        if (_visibleBuilding.Recipe == null || _visibleBuilding.Recipe.Ingredients.Count == 0)
        {
            InitRecipeForSelectingIngredients(_visibleBuilding);
        }
    }

    private void InitRecipeForSelectingIngredients(WorkshopBuildingData buildingData)
    {
        // Overwrites the Recipe on the building data object itself. The recipe is built from the
        // build cost, and its production time is set to the build time.
        buildingData.Recipe = new RecipeData(buildingData.Cost) { ProductionTime = buildingData.BuildTime };
    }

    private void InitRecipeForSelectingIngredients(UpgradeComponentData upgradeData)
    {
        // Same idea for upgrades: the recipe comes from the upgrade cost and uses the upgrade
        // time.
        upgradeData.Recipe = new RecipeData(upgradeData.UpgradeCost) { ProductionTime = upgradeData.UpgradeTime };
    }

    /// <summary>
    /// A preview only swaps the previewed slot. A real selection also moves the highlight, checks
    /// for a double-click and restarts the click timer.
    /// </summary>
    public void SelectBuilding(UiBuildingSlot uiBuildingSlot, bool isPreview = false, bool stoppingPreview = false)
    {
        if (isPreview)
        {
            _previewedBuildingSlot = uiBuildingSlot;
        }
        else
        {
            RefreshBuildingButtons(uiBuildingSlot);

            // Builds on a second click of the same building id within 0.25 seconds, provided the
            // build button is enabled from the last refresh. For example, a click resets the timer
            // to 0 and a repeat click 0.2 seconds later builds. Restoring the selection after a
            // preview passes stoppingPreview so that it never counts as a click.
            if (!stoppingPreview && BuildButton.interactable && _lastClickedSlot != null
                && _lastClickTimer <= _doubleClickTime && _lastClickedSlot.WorkshopBuildingData.Id == uiBuildingSlot.WorkshopBuildingData.Id)
            {
                BuildClick();
                return;
            }

            _selectedBuildingSlot = uiBuildingSlot;

            _lastClickTimer = 0;
            _lastClickedSlot = uiBuildingSlot;
        }

        // Uses the visible slot, which is the previewed one when StartPreviewBuilding has already
        // turned _isPreviewOn on.
        _buildingBaseData = StaticTagFinder.IODatabase.GetBuildingData(_visibleBuilding.Id);

        RefreshSelectedBuildingUi(isPreview);

        DefaultPanel.SetActive(true);
        SelectBuildingPanel.SetActive(false);

        BuildButton.gameObject.SetActive(true);
        // The second argument tells the recipe description whether a description precedes it.
        DescriptionText.text = $"{LanguageManager.Translate(_buildingBaseData.Description)}" +
            $"{_buildingBaseData.GetRecipesOrConstructionsDescription(null, !string.IsNullOrEmpty(_buildingBaseData.Description))}";
    }

    /// <summary>
    /// Builds a comma-separated, translated list of thisItems and bolds each item that is absent
    /// from baseItems, as decided by List.Contains. For example, this [A, B] with base [A] gives
    /// two newlines, the Recipes label, a newline, then "A, &lt;b&gt;B&lt;/b&gt;". The result is
    /// empty if either list is empty.
    /// </summary>
    string GetBoldedRecipesComparingThiBuildingAndBase(List<Item> thisItems, List<Item> baseItems, bool hasTitle = true)
    {
        if (thisItems.Count > 0 && baseItems.Count > 0)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}{0}{1}:{2}", hasTitle ? Environment.NewLine : string.Empty, LanguageManager.Translate("GuiRecipes"), Environment.NewLine);
            for (int i = 0; i < thisItems.Count; i++)
            {
                var endBuildingItem = thisItems[i];
                var translatedName = LanguageManager.Translate(endBuildingItem.Name);
                if (baseItems.Contains(endBuildingItem))
                {
                    sb.Append(translatedName);
                }
                else
                {
                    sb.AppendFormat("<b>{0}</b>", translatedName);
                }

                if (i < thisItems.Count - 1)
                {
                    sb.Append(", ");
                }
            }
            return sb.ToString();
        }
        return string.Empty;
    }

    public void StartPreviewBuilding(UiBuildingSlot buildingSlot)
    {
        // Hovering the slot that is already selected starts no preview.
        if (_selectedBuildingSlot != buildingSlot)
        {
            _isPreviewOn = true;
            SelectBuilding(buildingSlot, true);
        }
    }

    public void StopPreviewBuilding(UiBuildingSlot buildingSlot)
    {
        // Only the slot currently previewed can end the preview. The selection is then re-shown,
        // or the select prompt appears if nothing is selected.
        if (_previewedBuildingSlot == buildingSlot)
        {
            _isPreviewOn = false;
            _previewedBuildingSlot = null;
            if (_selectedBuildingSlot != null)
            {
                SelectBuilding(_selectedBuildingSlot, false, true);
            }
            else
            {
                SelectBuildingPanel.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Clears the preview state without redrawing anything. The window close path uses it.
    /// </summary>
    public void StopPreviewAnyBuilding()
    {
        _previewedBuildingSlot = null;
        _isPreviewOn = false;
    }

    public void MoveUpClick()
    {
        // Paging itself does no bounds check. RefreshMoveButtonsActivity hides the buttons at the
        // edges: up is shown only above page 1, and down only when the next page's first row has
        // entries.
        _currentPage--;
        Refresh();
    }

    public void MoveDownClick()
    {
        _currentPage++;
        Refresh();
    }

    private void RefreshMoveButtonsActivity()
    {
        List<WorkshopBuildingData> nextPageFirstRowBuildings = GetBuildingsListForCurrentPage(_currentPage + 1, true);

        var pageNumberString = $"{_currentPage} / {GetTotalPageCount()}";
        MoveUpButtonPageNumber.text = pageNumberString;
        MoveDownButtonPageNumber.text = pageNumberString;

        MoveDownButton.gameObject.SetActive(nextPageFirstRowBuildings.Count > 0);

        if (_currentPage > 1)
        {
            MoveUpButton.gameObject.SetActive(true);
        }
        else
        {
            MoveUpButton.gameObject.SetActive(false);
        }
    }

    private int GetTotalPageCount()
    {
        // Divides the component's building count by one row of 8 and rounds up. For example, 10
        // buildings gives 1.25, which becomes 2.
        float buildingsPerPage = (float)_workshopComponent.Buildings.Count / _buildingsInOneRow;
        return (int)Mathf.Ceil(buildingsPerPage);
    }

    /// <summary>
    /// Passing null clears the highlight on every slot. Otherwise only the matching slot is marked
    /// as selected.
    /// </summary>
    private void RefreshBuildingButtons(UiBuildingSlot uiBuildingSlot)
    {
        for (int i = 0; i < _uiBuildingRows.Count; i++)
        {
            for (int j = 0; j < _uiBuildingRows[i].UiBuildingSlots.Count; j++)
            {
                var slot = _uiBuildingRows[i].UiBuildingSlots[j];
                if (slot == uiBuildingSlot)
                {
                    slot.OnSelected(true);
                }
                else
                {
                    slot.OnSelected(false);
                }
            }
        }
    }

    override protected void CloseThisWindow(Character character)
    {
        // Unregisters the tick and drops any preview before the window deactivates. BreakWork runs
        // only when a character is given.
        RemoveLoadBalancerTick();

        StopPreviewAnyBuilding();
        WantToBeActive = false;
        ChangeActivity();

        if (character != null)
        {
            character.Action.BreakWork();
        }
    }

    override protected void OpenThisWindow(Character Character)
    {
        AddLoadBalancerTick();
        // Every opening starts from page 1.
        _currentPage = 1;
        Refresh();

        // Header 2 is greyed out when the first slot of the second row comes from the upgrade, or
        // is BlockInDemo while PetsManager.IsPtaki is set.
        if (_uiBuildingRows.Count > 1 && _uiBuildingRows[1].UiBuildingSlots.Count > 0)
        {
            var petCheckerBuilding = PetsManager.IsPtaki && StaticTagFinder.IODatabase.GetBuildingData(_uiBuildingRows[1].UiBuildingSlots[0].WorkshopBuildingData.Id).BlockInDemo;
            if (petCheckerBuilding || _uiBuildingRows[1].UiBuildingSlots[0].WorkshopBuildingData.IsFromUpgrade)
            {
                Header2Text.color = DisabledHeaderColor;
            }
            else
            {
                Header2Text.color = DefaultHeaderColor;
            }
        }
        else
        {
            Header2Text.color = DefaultHeaderColor;
        }
    }

    void Refresh()
    {
        // Resets all click and preview state so that a click from before the page change cannot
        // form a double-click.
        _lastClickTimer = 0;
        _isPreviewOn = false;
        _lastClickedSlot = null;
        InitRows();
        WantToBeActive = true;
        ChangeActivity();

        _selectedBuildingSlot = null;
        _previewedBuildingSlot = null;
        DefaultPanel.SetActive(false);
        SelectBuildingPanel.SetActive(true);
        RefreshBuildingButtons(null);
        RefreshMoveButtonsActivity();
        // Auto-selects the first slot of the first row. Because _lastClickedSlot is now null, this
        // cannot trigger a build.
        if (_uiBuildingRows.Count > 0 && _uiBuildingRows[0].UiBuildingSlots != null && _uiBuildingRows[0].UiBuildingSlots.Count > 0)
        {
            SelectBuilding(_uiBuildingRows[0].UiBuildingSlots[0]);
        }
    }
    public override void SelectPreviousCharacter()
    {
        if (!_startedBuilding)
        {
            base.SelectPreviousCharacter();
        }
    }
    private void InitRows()
    {
        // Both row instances are created once and reused on later refreshes.
        if (_uiBuildingRows.Count == 0)
        {
            var row1 = Instantiate(UiBuildingRowPrefab, RowsHolder[0]);
            _uiBuildingRows.Add(row1);
            var row2 = Instantiate(UiBuildingRowPrefab, RowsHolder[1]);
            _uiBuildingRows.Add(row2);
        }

        List<WorkshopBuildingData> buildingsListForCurrentPageFirstRow = GetBuildingsListForCurrentPage(_currentPage, true);
        List<WorkshopBuildingData> buildingsListForCurrentPageSecondRow = GetBuildingsListForCurrentPage(_currentPage, false);

        for (int i = 0; i < _uiBuildingRows.Count; i++)
        {
            // Even-index rows get the first-row list and odd-index rows get the second. Each
            // header is hidden when its row is empty.
            if (i % 2 == 0)
            {
                _uiBuildingRows[i].Init(buildingsListForCurrentPageFirstRow, this);
                Header1Holder.SetActive(buildingsListForCurrentPageFirstRow.Count > 0);
            }
            else
            {
                _uiBuildingRows[i].Init(buildingsListForCurrentPageSecondRow, this);
                Header2Holder.SetActive(buildingsListForCurrentPageSecondRow.Count > 0);
            }
        }
    }

    private List<WorkshopBuildingData> GetBuildingsListForCurrentPage(int page, bool isFirstRow)
    {
        List<WorkshopBuildingData> buildingsList = new List<WorkshopBuildingData>();
        // Page 1 covers positions 0 to 7 in the first row and 8 to 15 in the second. Page 2 starts
        // at 16 and 24.
        int startValue = isFirstRow ? (page - 1) * _buildingsInOneRow * 2 : (page - 1) * _buildingsInOneRow * 2 + _buildingsInOneRow;
        // RangeInt.end is start + length, so the range covers 8 positions.
        RangeInt buildingIds = new RangeInt(startValue, _buildingsInOneRow);

        int actualStart = 0;
        // A copy is used so that adding upgrade buildings leaves the component's list unchanged.
        // IsFromUpgrade is still reset on the shared data objects.
        List<WorkshopBuildingData> allBuildingsForThisTier = new List<WorkshopBuildingData>(_workshopComponent.Buildings);
        for (int i = 0; i < allBuildingsForThisTier.Count; i++)
        {
            allBuildingsForThisTier[i].IsFromUpgrade = false;
        }

        //Doing this manually so that only base building upgrade gets to upgrade, without a need of a chain
        //otherwise the adding will be dynamic, so the farm workbench would have access to all new buildings from both upgrades
        //like making barrel from both container and farm upgrade

        UpgradeComponentData upgradeData;
        BuildingBaseData thisBuildingData = StaticTagFinder.IODatabase.GetBuildingData(_workShopObject.Building.BuildingId);
        if (thisBuildingData.HasUpgrade(out upgradeData))
        {
            BuildingBaseData upgradeBuilding = StaticTagFinder.IODatabase.GetBuildingData(upgradeData.NextBuildingId);
            // Buildings from the upgrade's workshop that already appear by id are skipped. The
            // rest are appended after the base ones and flagged IsFromUpgrade.
            if (upgradeBuilding.HasComponent(BuildingType.Workshop, out BuildingComponentDataBase compData))
            {
                var workshopCompData = compData as WorkshopComponentData;
                for (int i = 0; i < workshopCompData.Buildings.Count; i++)
                {
                    if (!allBuildingsForThisTier.Exists(x => x.Id == workshopCompData.Buildings[i].Id))
                    {
                        workshopCompData.Buildings[i].IsFromUpgrade = true;
                        allBuildingsForThisTier.Add(workshopCompData.Buildings[i]);
                    }
                }
            }
        }

        for (int i = 0; i < allBuildingsForThisTier.Count; i++)
        {
            var buildingId = allBuildingsForThisTier[i];

            //silenty fall back
            var buildingData = StaticTagFinder.IODatabase.GetBuildingData(buildingId.Id);
            // Entries unknown to the database are skipped and take up no position.
            if (buildingData == null)
                continue;
            // Only entries whose position falls inside [start, end) are kept. For example, with 8
            // to 16, positions 8 through 15 are kept.
            if (actualStart < buildingIds.end && actualStart >= buildingIds.start)
            {
                buildingsList.Add(buildingId);
            }

            actualStart++;

            if (actualStart > buildingIds.end)
            {
                break;
            }
        }

        return buildingsList;
    }

    public void OnIngredientChanged()
    {
        // Ingredient changes are ignored while the window is closed.
        if (!_isOpen)
        {
            return;
        }
        RefreshSelectedBuildingUi();
    }


    public void RemoveLoadBalancerTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }

    protected override void RefreshThisWindow()
    {
    }
}
