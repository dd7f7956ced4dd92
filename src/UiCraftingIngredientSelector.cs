/*
 * Dropdown of alternative ingredients for one UiCraftingIngredient. Init rebuilds one
 * UiIngredientSelectButton per option except the controller's currently selected id. Buttons
 * report clicks back here, and SelectIngredient closes the dropdown before passing the choice to
 * the controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiCraftingIngredientSelector : MonoBehaviour
{
    public UiIngredientSelectButton UiIngredientSelectButtonPrefab;
    public UiCraftingIngredient UiCraftingIngredient;
    public Transform IngredientsHolder;

    UiCraftingIngredient _controller;
    int _selectedAmount;
    List<UiIngredientSelectButton> _uiButtons = new List<UiIngredientSelectButton>();

    public void Init(SingleIngredient ingredients, int selectedAmount, UiCraftingIngredient controller) {
        _selectedAmount = selectedAmount;
        _controller = controller;


        // Old buttons are destroyed and forgotten before rebuilding, so repeated Init calls do not
        // stack buttons.
        for (int i = 0; i < _uiButtons.Count; i++) {
            Destroy(_uiButtons[i].gameObject);
        }

        _uiButtons.Clear();

        List<ItemInfo> ingredientsList = ingredients.Ingredients;

        for (int i = 0; i < ingredientsList.Count; i++) {
            // The current ingredient is skipped, and so is any other option with the same id.
            if(ingredientsList[i].Id != _controller.SelectedIngredientId) {
                UiIngredientSelectButton uiButton = Instantiate(UiIngredientSelectButtonPrefab, IngredientsHolder);
                // Each button starts with the option's own recipe amount; RefreshSelectedAmount
                // later replaces it with the shared selected amount.
                uiButton.Init(ingredientsList[i], ingredientsList[i].Amount, this);
                _uiButtons.Add(uiButton);
            }
        }
    }

    public void RefreshSelectedAmount(int selectedAmount) { 
        _selectedAmount = selectedAmount;

        for (int i = 0; i < _uiButtons.Count; i++) {
            _uiButtons[i].RefreshSelectedAmount(selectedAmount);
        }
    }

    public bool IsPointerOverIngredient() {
        // True if any button reports the pointer over it; false when there are no buttons.
        for (int i = 0; i < _uiButtons.Count; i++) {
            if (_uiButtons[i].IsPointerOver) {
                return true;
            }
        }

        return false;
    }

    public void SelectIngredient(int id) {
        gameObject.SetActive(false);
        // The tooltip opened by the hovered button is hidden explicitly because the panel is
        // deactivated before that button's exit handler would hide it.
        UiManager.Instance.UiItemToolTip.HideItemTooltip();
        _controller.SelectIngredient(id);
    }
}
