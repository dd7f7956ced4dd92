using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One recipe row of a crafting building: its ingredients and outputs as item slots, each list
/// ended by a drop field, and its production time. An added item gets a slot of its own, while a
/// removal rebuilds the row from the recipe data. The row owns an editor inventory, so a double
/// click in the item palette adds an ingredient to the recipe whose inventory is active.
/// </summary>
public class UiCraftingRecipe : MonoBehaviour, IEditorItemContaier, IPointerClickHandler
{
    public event Action<UiCraftingRecipe> OnSingleLeftClick;

    public Sprite DefaultBackground;
    public Sprite SelectedBackground;

    public Transform IngredientsHolder;
    public Transform OutputHolder;
    public TMP_InputField UiProductionTimeActiveCraftingInputField;

    public UiCraftingItem UiCraftingItemPrefab;
    public UiCraftingItemDropField UiCraftingItemDropFieldPrefab;

    protected RecipeData _recipe;
    protected List<UiCraftingItem> _uiCraftingItems = new List<UiCraftingItem>();
    protected UiCraftingItemDropField _uiDropFieldInput;
    protected UiCraftingItemDropField _uiDropFieldOutput;

    private UiCraftingEditTab _controller;
    private BuildingType _buildingType;
    private EditorInventory _recipeInventory;
    private Image _backgroundImage;

    private void Awake()
    {
        _backgroundImage = GetComponent<Image>();
    }

    /// <summary>
    /// Clears the shared active inventory, so a hidden row no longer receives palette double
    /// clicks.
    /// </summary>
    private void OnDisable()
    {
        EditorInventory.ResetActiveInventory();
    }

    public void Init(RecipeData recipe, UiCraftingEditTab controller, BuildingType buildingType)
    {
        _recipe = recipe;
        _controller = controller;
        _buildingType = buildingType;

        ClearAll();

        for (int i = 0; i < recipe.Ingredients.Count; i++)
        {
            UiCraftingItem uiItem = Instantiate(UiCraftingItemPrefab, IngredientsHolder);
            uiItem.Init(recipe.Ingredients[i], this, this);
            _uiCraftingItems.Add(uiItem);
        }

        // The drop fields come after the items, so each list ends with its drop field.
        _uiDropFieldInput = Instantiate(UiCraftingItemDropFieldPrefab, IngredientsHolder);
        _uiDropFieldInput.Init(this, false);

        if (OutputHolder != null)
        {
            for (int i = 0; i < recipe.Output.Count; i++)
            {
                UiCraftingItem uiItem = Instantiate(UiCraftingItemPrefab, OutputHolder);
                uiItem.Init(recipe.Output[i], this, this);
                _uiCraftingItems.Add(uiItem);
            }

            _uiDropFieldOutput = Instantiate(UiCraftingItemDropFieldPrefab, OutputHolder);
            _uiDropFieldOutput.Init(this, true);
        }

        UiProductionTimeActiveCraftingInputField.text = recipe.ProductionTime.ToString();

        InitInventory();
    }

    /// <summary>
    /// Destroys every item slot and both drop fields.
    /// </summary>
    protected void ClearAll()
    {
        for (int i = 0; i < _uiCraftingItems.Count; i++)
        {
            Destroy(_uiCraftingItems[i].gameObject);
        }

        _uiCraftingItems.Clear();

        if (_uiDropFieldInput != null)
        {
            Destroy(_uiDropFieldInput.gameObject);
            _uiDropFieldInput = null;
        }

        if (_uiDropFieldOutput != null)
        {
            Destroy(_uiDropFieldOutput.gameObject);
            _uiDropFieldOutput = null;
        }
    }

    /// <summary>
    /// The inventory is created once, so repeated Init calls do not stack handlers; it is made the
    /// active one on every call.
    /// </summary>
    protected void InitInventory()
    {
        if (_recipeInventory == null)
        {
            _recipeInventory = new EditorInventory(true);
            _recipeInventory.OnDoubleClickReceived += HandleDoubleClickReceived;
        }

        SetThisInventoryAsActive();
    }

    public void SetThisInventoryAsActive()
    {
        EditorInventory.SetActiveInventory(_recipeInventory);
    }

    private void HandleDoubleClickReceived(Item item)
    {
        AddItem(item, false);
    }

    /// <summary>
    /// A plain item starts with a full stack, a lootpack with an amount of 1. Lootpacks are
    /// refused as outputs, because an output must be a real item.
    /// </summary>
    public virtual void AddItem(Item draggedItem, bool isOutput)
    {
        if (draggedItem == null || (isOutput && draggedItem is LootpackItem))
        {
            return;
        }

        ItemInfo itemInfo = new ItemInfo(draggedItem);
        itemInfo.Amount = draggedItem is LootpackItem ? 1 : Mathf.Max(1, draggedItem.MaxStack);
        AddItemInfo(itemInfo, isOutput);
    }

    /// <summary>
    /// Adds the entry to the recipe and one slot for it before the list's drop field, without
    /// rebuilding the rest of the row.
    /// </summary>
    private void AddItemInfo(ItemInfo itemInfo, bool isOutput)
    {
        Transform holder = isOutput ? OutputHolder : IngredientsHolder;
        UiCraftingItemDropField dropField = isOutput ? _uiDropFieldOutput : _uiDropFieldInput;

        if (isOutput)
        {
            _recipe.Output.Add(itemInfo);
        }
        else
        {
            _recipe.Ingredients.Add(itemInfo);
        }

        if (holder != null)
        {
            UiCraftingItem uiItem = Instantiate(UiCraftingItemPrefab, holder);
            uiItem.Init(itemInfo, this, this);
            _uiCraftingItems.Add(uiItem);

            if (dropField != null)
            {
                dropField.transform.SetAsLastSibling();
            }
        }

        OnItemRemovedOrAdded();
    }

    /// <summary>
    /// Removal rebuilds the whole row from the recipe data.
    /// </summary>
    public virtual void RemoveItem(ItemInfo itemInfo)
    {
        _recipe.RemoveItemInfo(itemInfo);
        Refresh();
        OnItemRemovedOrAdded();
    }

    /// <summary>
    /// Only positive times are taken; the field is rewritten with the stored time either way.
    /// </summary>
    public virtual void UpdateProductionTime(string input)
    {
        float value;
        if (input.TryFloatParse(out value) && value > 0f)
        {
            _recipe.ProductionTime = value;
        }

        UiProductionTimeActiveCraftingInputField.text = _recipe.ProductionTime.ToString();
    }

    /// <summary>
    /// Rebuilt rows change height, so the recipe list keeps its scroll position.
    /// </summary>
    protected virtual void OnItemRemovedOrAdded()
    {
        EditorSTF.UiEditorManager.UiItemTooltip.HideItemTooltip();

        if (_controller != null)
        {
            _controller.TryToRestoreRecipesScrollRect();
        }
    }

    public void SetBackgroundImageAsSelected(bool state)
    {
        if (_backgroundImage != null)
        {
            _backgroundImage.sprite = state ? SelectedBackground : DefaultBackground;
        }
    }

    public void DeleteClick()
    {
        StaticTagFinder.UiWindowDecision.Init(() => _controller.RemoveRecipe(_recipe), "Are you sure you want to delete this recipe? (It cannot be undone)");
    }

    public void MoveUpClick()
    {
        _controller.MoveRecipeUp(_recipe);
    }

    public void MoveDownClick()
    {
        _controller.MoveRecipeDown(_recipe);
    }

    public void EditDescriptionClick()
    {
        EditorSTF.UiEditorManager.UiRecipeDescriptionEditWindow.OpenWindow(_recipe);
    }

    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && OnSingleLeftClick != null)
        {
            OnSingleLeftClick(this);
        }
    }

    private void Refresh()
    {
        if (_controller != null)
        {
            Init(_recipe, _controller, _buildingType);
        }
    }

    #region IEditorItemContaier

    /// <summary>
    /// Rebuilds the row from the recipe data.
    /// </summary>
    public void RefreshContainer()
    {
        Refresh();
    }

    /// <summary>
    /// Removes the first ingredient or output that shows this item, as when the item is dropped on
    /// a bin.
    /// </summary>
    public void RemoveItem(Item item)
    {
        ItemInfo itemInfo = FindItemInfo(_recipe.Ingredients, item);
        if (itemInfo == null)
        {
            itemInfo = FindItemInfo(_recipe.Output, item);
        }

        if (itemInfo != null)
        {
            RemoveItem(itemInfo);
        }
    }

    /// <summary>
    /// Adds an ingredient of the given id; the amount is the larger of the two amounts.
    /// </summary>
    public void AddItem(int id, int minAmount, int maxAmount, int lootpackId = -1)
    {
        ItemInfo itemInfo = new ItemInfo(id, Mathf.Max(1, Mathf.Max(minAmount, maxAmount)));
        itemInfo.LootpackIndex = lootpackId;
        AddItemInfo(itemInfo, false);
    }

    #endregion

    private static ItemInfo FindItemInfo(List<ItemInfo> itemInfos, Item item)
    {
        LootpackItem lootpackItem = item as LootpackItem;
        for (int i = 0; i < itemInfos.Count; i++)
        {
            ItemInfo itemInfo = itemInfos[i];
            bool matches = lootpackItem != null ? itemInfo.LootpackIndex == lootpackItem.LootpackId : itemInfo.LootpackIndex < 0 && itemInfo.Id == item.Id;
            if (matches)
            {
                return itemInfo;
            }
        }

        return null;
    }
}
