/*
 * Edits the recipe list of a crafting building, using either its active or its passive crafting
 * component as chosen by BuildingType. Init rebuilds the tab: it destroys the old rows, fetches
 * the component, spawns one recipe row per recipe, creates or updates the include-schemes checkbox
 * and reselects a recipe. Adding, removing, moving and importing all change the component's
 * Recipes list first and then run Init again. Most of them then ask the scroll view to keep its
 * position through that rebuild. The selection is kept as an index, so after a rebuild it marks
 * whatever recipe now sits in that slot.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiCraftingEditTab : UiEditTab
{
    public UiCraftingRecipe UiCraftingRecipePrefab;
    public Transform RecipesHolder;
    public ScrollRect RecipesScrollRect;
    public UiCharacterPropToggle UiPreviousTiersToggle;
    public TMP_InputField UiMaxRecipesInputField;
    public Button AddNewRecipeButton;
    public Transform IncludeSchemesCheckboxHolder;
    private const int _MIN_CRAFT_SIMULTANIOUSLY = 1;
    /// <summary>
    /// Upper bound that UpdateMaxRecipes applies to the passive component's MaxRecipesAtOnce.
    /// </summary>
    private const int _MAX_CRAFT_SIMULTANIOUSLY = 100;
    private CraftingComponentData _craftingComponent;
    private PassiveCraftingComponentData _passiveCraftingComponent;
    private List<UiCraftingRecipe> _uiRecipes = new List<UiCraftingRecipe>();
    /// <summary>
    /// Index into _uiRecipes, where -1 means nothing is selected yet. Any value that is -1 or past
    /// the end is reset to 0 when the selection is applied.
    /// </summary>
    private int _selectedCraftingRecipeIndex = -1;
    private UiCraftingRecipe _emptyRecipe;
    private bool _includePreviousTiers;

    /// <summary>
    /// Non-null while a scroll restore is pending, which blocks a second restore from starting.
    /// </summary>
    private Coroutine _scrollerCoroutine;
    private UiCheckboxEditorEdit _uiIncludeSchemesCheckbox;
    /// <summary>
    /// Name of the component field the generated checkbox edits. The same name is used for both the
    /// active and the passive crafting component.
    /// </summary>
    private string _fieldName = "IncludeSchemesInBuildingDescription";

    public override void Init(BuildingBaseData buildingBaseData)
    {
        base.Init(buildingBaseData);
        ClearRecipes();
        // Recorded before the branches so that the widening at the end runs only on the Init that
        // created the checkbox. Later Inits just update it in place.
        bool isNewIncludeSchemesCheckbox = _uiIncludeSchemesCheckbox == null;

        if (BuildingType ==global::BuildingType.ActiveCrafting)
        {
            if (buildingBaseData.HasComponent(BuildingType.ActiveCrafting, out BuildingComponentDataBase component))
            {
                _craftingComponent = (CraftingComponentData)component;
                InitRecipes();

                if (_uiIncludeSchemesCheckbox == null)
                {
                    // Created once per tab instance; every later Init takes the update branch
                    // instead.
                    _uiIncludeSchemesCheckbox = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_craftingComponent, _fieldName, IncludeSchemesCheckboxHolder) as UiCheckboxEditorEdit;
                }
                else
                {
                    EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_craftingComponent, _fieldName, _uiIncludeSchemesCheckbox);
                }

            }
        }
        else if (BuildingType == global::BuildingType.PassiveCrafting)
        {
            if (buildingBaseData.HasComponent(BuildingType.PassiveCrafting, out BuildingComponentDataBase component))
            {
                _passiveCraftingComponent = (PassiveCraftingComponentData)component;
                // The input field shows the stored limit before the rows are built.
                UiMaxRecipesInputField.text = _passiveCraftingComponent.MaxRecipesAtOnce.ToString();
                InitRecipes();

                if (_uiIncludeSchemesCheckbox == null)
                {
                    _uiIncludeSchemesCheckbox = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_passiveCraftingComponent, _fieldName, IncludeSchemesCheckboxHolder) as UiCheckboxEditorEdit;
                }
                else
                {
                    EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_passiveCraftingComponent, _fieldName, _uiIncludeSchemesCheckbox);
                }
            }
        }

        // Widening a freshly generated checkbox happens once, right after it is created.
        if (isNewIncludeSchemesCheckbox)
        {
            _uiIncludeSchemesCheckbox.AddWidth(200);
        }
        // Instantiated rows are appended as last children. Moving the add button's parent last
        // afterwards keeps it after them when it shares their holder.
        AddNewRecipeButton.gameObject.transform.parent.SetAsLastSibling();
    }

    /// <summary>
    /// Parses the text and clamps it to the range 1 to 100, so "0" becomes 1 and "250" becomes 100.
    /// Text that cannot be parsed puts the stored value back into the field. With no passive
    /// component, nothing is stored or rewritten.
    /// </summary>
    public void UpdateMaxRecipes(string input)
    {
        int newInputValue = 1;
        if (input.TryIntParse(out newInputValue, int.MinValue, int.MaxValue))
        {
            if (newInputValue < 1)
            {
                newInputValue = 1;
            }

            if (newInputValue > _MAX_CRAFT_SIMULTANIOUSLY)
            {
                newInputValue = _MAX_CRAFT_SIMULTANIOUSLY;
            }

            if (_passiveCraftingComponent != null)
            {
                _passiveCraftingComponent.MaxRecipesAtOnce = newInputValue;
                // The field is rewritten so it shows the clamped value instead of what was typed.
                UiMaxRecipesInputField.text = _passiveCraftingComponent.MaxRecipesAtOnce.ToString();
            }
        }
        else if (_passiveCraftingComponent != null)
        {
            UiMaxRecipesInputField.text = _passiveCraftingComponent.MaxRecipesAtOnce.ToString();
        }
    }

    /// <summary>
    /// Adds a recipe whose output already holds the given item. AddNewRecipeClick below does the
    /// same with an empty recipe.
    /// </summary>
    public void AddNewRecipe(ItemInfo itemInfo)
    {
        RecipeData newRecipe = new RecipeData();
        newRecipe.Output.Add(itemInfo);

        if (BuildingType == global::BuildingType.ActiveCrafting)
        {
            _craftingComponent.Recipes.Add(newRecipe);
        }
        else if (BuildingType == global::BuildingType.PassiveCrafting)
        {
            _passiveCraftingComponent.Recipes.Add(newRecipe);
        }

        // Init destroys and respawns every row, which is why a scroll-position restore is
        // requested right after it.
        Init(_buildingBaseData);
        TryToRestoreRecipesScrollRect();
    }

    public void AddNewRecipeClick()
    {
        RecipeData newRecipe = new RecipeData();

        if (BuildingType == global::BuildingType.ActiveCrafting)
        {
            _craftingComponent.Recipes.Add(newRecipe);
        }
        else if (BuildingType == global::BuildingType.PassiveCrafting)
        {
            _passiveCraftingComponent.Recipes.Add(newRecipe);
        }

        Init(_buildingBaseData);
        TryToRestoreRecipesScrollRect();
    }


    private void IncludePreviousRecipes(bool state)
    {
        _includePreviousTiers = state;
    }

    /// <summary>
    /// Called only from Init's branches after the matching component is set, so recipes is non-null
    /// here.
    /// </summary>
    private void InitRecipes()
    {
        List<RecipeData> recipes = null;
        if (BuildingType == global::BuildingType.ActiveCrafting)
        {
            recipes =  _craftingComponent.Recipes;
        }
        else if (BuildingType == global::BuildingType.PassiveCrafting)
        {
            recipes = _passiveCraftingComponent.Recipes;
        }

        for (int i = 0; i < recipes.Count; i++)
        {
            var recipe = Instantiate(UiCraftingRecipePrefab, RecipesHolder);
            if (BuildingType == global::BuildingType.ActiveCrafting)
            {
                recipe.Init(_craftingComponent.Recipes[i], this, BuildingType);
            }
            else if (BuildingType == global::BuildingType.PassiveCrafting)
            {
                recipe.Init(_passiveCraftingComponent.Recipes[i], this, BuildingType);
            }

            // Each row reports left clicks back so the tab can move the selection to it.
            recipe.OnSingleLeftClick += CraftingRecipeItemSingleClickHandler;
            _uiRecipes.Add(recipe);
        }

        // The selection is reapplied after every rebuild because all rows were just replaced.
        TrySelectCraftingRecipeItemAndActivateInventory();
    }

    private void CraftingRecipeItemSingleClickHandler(UiCraftingRecipe uiCraftingRecipe)
    {
        // IndexOf returns -1 for a row not in the list, and the next call treats that as no
        // selection and falls back to row 0.
        _selectedCraftingRecipeIndex = _uiRecipes.IndexOf(uiCraftingRecipe);
        TrySelectCraftingRecipeItemAndActivateInventory();
        TryToRestoreRecipesScrollRect();
    }

    /// <summary>
    /// Clears the highlight on every row, clamps the index, then highlights the chosen row and
    /// makes its inventory active. For example, a stored index of 3 with only 3 rows falls back to
    /// 0. With no rows, the editor's active inventory is reset instead.
    /// </summary>
    private void TrySelectCraftingRecipeItemAndActivateInventory()
    {
        if (_uiRecipes.Count > 0)
        {
            foreach (var item in _uiRecipes)
            {
                item.SetBackgroundImageAsSelected(false);
            }

            if (_selectedCraftingRecipeIndex == -1 || _selectedCraftingRecipeIndex >= _uiRecipes.Count)
            {
                _selectedCraftingRecipeIndex = 0;
            }

            var targetItem = _uiRecipes[_selectedCraftingRecipeIndex];
            targetItem.SetBackgroundImageAsSelected(true);
            targetItem.SetThisInventoryAsActive();

        }
        else
        {
            EditorInventory.ResetActiveInventory();
        }
    }

    /// <summary>
    /// Also destroys the empty-recipe row if one exists, so a rebuild starts with no rows at all.
    /// </summary>
    private void ClearRecipes()
    {
        for (int i = 0; i < _uiRecipes.Count; i++)
        {
            Destroy(_uiRecipes[i].gameObject);
        }
        _uiRecipes.Clear();

        if (_emptyRecipe != null)
        {
            Destroy(_emptyRecipe.gameObject);
            _emptyRecipe = null;
        }
    }

    public void Refresh()
    {
        Init(_buildingBaseData);
    }

    /// <summary>
    /// List.Remove drops only the first recipe that compares equal. The rebuild then clamps the
    /// selection if it now points past the end.
    /// </summary>
    public void RemoveRecipe(RecipeData recipe)
    {
        if (BuildingType == global::BuildingType.ActiveCrafting)
        {
            _craftingComponent.Recipes.Remove(recipe);
        }
        else if (BuildingType == global::BuildingType.PassiveCrafting)
        {
            _passiveCraftingComponent.Recipes.Remove(recipe);
        }
        Refresh();
        TryToRestoreRecipesScrollRect();

    }

    /// <summary>
    /// Moves the recipe one slot earlier. A recipe at index 0 stays where it is. The selected index
    /// is not changed, so the highlight stays on the old slot, which now holds the neighbouring
    /// recipe.
    /// </summary>
    public void MoveRecipeUp(RecipeData recipe)
    {
        if (BuildingType == global::BuildingType.ActiveCrafting)
        {
            int indexOfRecipe = _craftingComponent.Recipes.IndexOf(recipe);
            if (indexOfRecipe > 0)
            {
                _craftingComponent.Recipes.RemoveAt(indexOfRecipe);
                _craftingComponent.Recipes.Insert(indexOfRecipe - 1, recipe);
            }
        }
        else if (BuildingType == global::BuildingType.PassiveCrafting)
        {
            int indexOfRecipe = _passiveCraftingComponent.Recipes.IndexOf(recipe);
            if (indexOfRecipe > 0)
            {
                _passiveCraftingComponent.Recipes.RemoveAt(indexOfRecipe);
                _passiveCraftingComponent.Recipes.Insert(indexOfRecipe - 1, recipe);
            }
        }

        Refresh();
        TryToRestoreRecipesScrollRect();
    }

    /// <summary>
    /// Moves the recipe one slot later, and the last recipe stays where it is. The selected index
    /// stays on the old slot, as in MoveRecipeUp.
    /// </summary>
    public void MoveRecipeDown(RecipeData recipe)
    {
        if (BuildingType == global::BuildingType.ActiveCrafting)
        {
            int indexOfRecipe = _craftingComponent.Recipes.IndexOf(recipe);
            if (indexOfRecipe < _craftingComponent.Recipes.Count - 1)
            {
                _craftingComponent.Recipes.RemoveAt(indexOfRecipe);
                _craftingComponent.Recipes.Insert(indexOfRecipe + 1, recipe);
            }
        }
        else if (BuildingType == global::BuildingType.PassiveCrafting)
        {
            int indexOfRecipe = _passiveCraftingComponent.Recipes.IndexOf(recipe);
            if (indexOfRecipe < _passiveCraftingComponent.Recipes.Count - 1)
            {
                _passiveCraftingComponent.Recipes.RemoveAt(indexOfRecipe);
                _passiveCraftingComponent.Recipes.Insert(indexOfRecipe + 1, recipe);
            }
        }

        Refresh();
        TryToRestoreRecipesScrollRect();

    }

    /// <summary>
    /// Copies recipes from the building that upgrades into this one, skipping any that CompareTo
    /// reports as matching a current recipe. Each copy goes through the RecipeData copy
    /// constructor, then the tab is rebuilt. No scroll restore is requested here.
    /// </summary>
    public void ImportRecipesFromPreviousTiersClick()
    {
        BuildingBaseData previousTierBuildingBaseData = EditorSTF.ModData.GetBuildingDataUpgradableTo(_buildingBaseData.Id);
        if (previousTierBuildingBaseData == null)
        {
            Debug.LogWarning("No previous building found.");
            return;
        }

        List<RecipeData> previosTierRecipes = previousTierBuildingBaseData.GetRecipes();
        List<RecipeData> currentTierRecipes = _buildingBaseData.GetRecipes();

        for (int i = 0; i < previosTierRecipes.Count; i++)
        {
            bool recipeAlreadyExist = false;
            for (int tieri = 0; tieri < currentTierRecipes.Count; tieri++)
            {
                // A match anywhere in the current list marks the recipe as existing. The inner
                // loop keeps going after a match, but the result is the same.
                if (currentTierRecipes[tieri].CompareTo(previosTierRecipes[i]))
                {
                    recipeAlreadyExist = true;
                }
            }

            if (!recipeAlreadyExist)
            {
                if (BuildingType == global::BuildingType.ActiveCrafting)
                {
                    _craftingComponent.Recipes.Add(new RecipeData(previosTierRecipes[i]));
                }
                else if (BuildingType == global::BuildingType.PassiveCrafting)
                {
                    _passiveCraftingComponent.Recipes.Add(new RecipeData(previosTierRecipes[i]));
                }
            }
        }

        Refresh();
    }

    public void TryToRestoreRecipesScrollRect()
    {
        TryToRestoreScrollRectPosition(RecipesScrollRect);
    }

    /// <summary>
    /// Only one restore runs at a time. It is not started while the scroll view is inactive in the
    /// hierarchy.
    /// </summary>
    private void TryToRestoreScrollRectPosition(ScrollRect scrollRect)
    {
        if (_scrollerCoroutine == null && scrollRect.gameObject.activeInHierarchy)
        {
            _scrollerCoroutine = StartCoroutine(ForceScrollToPos(scrollRect));
        }
    }

    /// <summary>
    /// The position is captured before the rebuilt rows are laid out, then written back at the end
    /// of the frame. This undoes any jump caused by destroying and respawning rows. Clearing the
    /// handle lets the next request start.
    /// </summary>
    private IEnumerator ForceScrollToPos(ScrollRect rectToRestore)
    {
        var pos = rectToRestore.normalizedPosition;
        yield return new WaitForEndOfFrame();
        if (rectToRestore.gameObject.activeInHierarchy)
        {
            rectToRestore.normalizedPosition = pos;
        }

        _scrollerCoroutine = null;
    }
}
