/*
 * Shows one recipe ingredient: its item, the owned/required text and a background that marks
 * whether enough is owned. When the ingredient has replacements, an expand button opens a
 * UiCraftingIngredientSelector listing the alternatives. Choosing one writes the new ingredient
 * into both the SingleIngredient and the recipe's LootpackIngredients at the same index, redraws
 * this row and tells the crafting, dormitory and workstation windows. Per-image material copies
 * allow a saturation value to be set without touching the shared material.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiCraftingIngredient : MonoBehaviour
{
    public UiCraftingIngredientSelector UiIngredientSelector;
    public UiPointerOver UiPointerOverButtonRight;
    public UiPointerOver UiPointerOverButtonLeft;
    public Button ExpandButton;
    public Button CollapseButton;
    public TextMeshProUGUI AmountText;
    public InventorySlot InventorySlot;

    public GameObject BackgroundEnabled;
    public GameObject BackgroundDisabled;

    public Material Material;
    public Image[] ImagesToChangeMaterial;

    UiWindowCraftingObject _uiCrafting => StaticTagFinder.WindowsManager.UiWindowCraftingObject;
    private Material[] _materials;
    private bool _instantiatedMaterials = false;
    private string _saturationMatValueName = "_Saturation";
    private bool _ingredientsExpanded;
    private SingleIngredient _singleIngredient;
    private int _selectedAmount;
    private RecipeData _recipe;
    private int _ingredientIndex;

    public int SelectedIngredientId {
        get; private set;
    }

    public void SetIngredientCount(int amount, Inventory inventory) {
        _selectedAmount = amount;
        // Text is owned first, then required, e.g. "3/5" when 3 are held and 5 are wanted.
        AmountText.text = string.Format("{0}/{1}", inventory.GetAmountOfItemsWithId(SelectedIngredientId), amount);

        // The open selector's buttons are only refreshed when replacements exist, since only then
        // is a selector initialised.
        if (_singleIngredient.HasReplacements) {
            UiIngredientSelector.RefreshSelectedAmount(_selectedAmount);
        }

        SetBackgroundColor();
    }

    public void SetGrayedOutMaterial(bool state) {
    }

    public void SetItem(RecipeData recipe, SingleIngredient singleIngredient, int selectedItemId, int ingredientIndex, bool setBlockedColor = true, bool isPreview = false) {
        _ingredientIndex = ingredientIndex;
        _recipe = recipe;
        // The shown id always comes from singleIngredient.CurrentIngredient; the other optional
        // arguments do not change what is displayed.
        SelectedIngredientId = singleIngredient.CurrentIngredient.Id;
        Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(singleIngredient.CurrentIngredient.Id);
        InventorySlot.SetAndShowItem(item);

        _singleIngredient = singleIngredient;
        SetBackgroundColor();

        // Every SetItem collapses the selector, so changing the ingredient also closes the list.
        _ingredientsExpanded = false;
        SetExpandButton(_ingredientsExpanded);

        // Must follow SetExpandButton, which shows the expand button unconditionally; this hides
        // it again when there are no replacements.
        ExpandButton.gameObject.SetActive(singleIngredient.HasReplacements);
        UiIngredientSelector.gameObject.SetActive(_ingredientsExpanded);

        if (singleIngredient.HasReplacements) {
            UiIngredientSelector.Init(_singleIngredient, _selectedAmount, this);
        }
    }

    private void SetBackgroundColor() {
        // Compares against CurrentIngredient.Amount, not the amount passed to SetIngredientCount,
        // and reads the inventory matching the current game mode.
        bool tooExpensive = GetPossesedAmount() < _singleIngredient.CurrentIngredient.Amount;

        BackgroundEnabled.SetActive(!tooExpensive);
        BackgroundDisabled.SetActive(tooExpensive);
    }

    public void ChangeIngredinentClick() {
        // Read before closing all selectors because that call may change this row's state; a row
        // that was already open is not reopened here, so a second click closes it.
        var wasExpanded = _ingredientsExpanded;
        _uiCrafting.CloseAllIngredientSelectors();

        if (!wasExpanded) {
            _ingredientsExpanded = !_ingredientsExpanded;
            SetExpandButton(_ingredientsExpanded);
            UiIngredientSelector.gameObject.SetActive(_ingredientsExpanded);
        }

        if (_singleIngredient.HasReplacements) {
            UiIngredientSelector.Init(_singleIngredient, _selectedAmount, this);
        }
    }

    public void TryCloseIngredients() {
        if (_ingredientsExpanded) {
            _ingredientsExpanded = !_ingredientsExpanded;
            SetExpandButton(_ingredientsExpanded);
            UiIngredientSelector.gameObject.SetActive(_ingredientsExpanded);
        }
    }

    public void SelectIngredient(int id) {
        _singleIngredient.SetCurrentIngredient(id);
        // The recipe copy is updated too, so the recipe and this UI agree on the chosen ingredient
        // at _ingredientIndex.
        _recipe.LootpackIngredients[_ingredientIndex].SetCurrentIngredient(id);

        SetItem(_recipe, _singleIngredient, id, _ingredientIndex, true, false);
        // SetItem does not update the count text, so it is refreshed here with the last selected
        // amount.
        SetIngredientCount(_selectedAmount, StaticTagFinder.CommonInventory.Inventory);


        StaticTagFinder.WindowsManager.UiWindowCraftingObject.OnIngredientChanged();
        StaticTagFinder.WindowsManager.UiWindowDormitory.OnIngredientChanged();
        StaticTagFinder.WindowsManager.UiWindowWorkstation.OnIngredientChanged();
    }

    private void SetExpandButton(bool state) {
        ExpandButton.gameObject.SetActive(!state);
        CollapseButton.gameObject.SetActive(state);
    }

    public bool HaveEnoughAmountForMoreItems(int itemPrice) {
        // Example: 4 already selected, price 2, 5 owned gives 6 <= 5, so false.
        return _selectedAmount + itemPrice <= GetPossesedAmount();
    }

    private int GetPossesedAmount() {
        Inventory inventory = Inventory.GetCommonInventoryMatchingGameMode;
        return inventory.GetAmountOfItemsWithId(SelectedIngredientId);
    }

    private void TryInitMaterials() {
        // Copies are made once per component, so saturation changes affect only this ingredient's
        // images, not the shared Material asset.
        if (!_instantiatedMaterials) {
            _materials = new Material[ImagesToChangeMaterial.Length];
            for (int i = 0; i < ImagesToChangeMaterial.Length; i++) {
                _materials[i] = new Material(Material);
                ImagesToChangeMaterial[i].material = _materials[i];
            }
            _instantiatedMaterials = true;
        }
    }

    private void SetSaturationMaterial(float value) {
        TryInitMaterials();
        for (int i = 0; i < _materials.Length; i++) {
            // Applies the value to every copied material through the "_Saturation" shader
            // property.
            _materials[i].SetFloat(_saturationMatValueName, value);
        }
    }
}
