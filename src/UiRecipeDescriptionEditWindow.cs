/*
 * Modal window for a recipe's description text. Opening it puts a screen blocker behind the window
 * and binds a toggle to the recipe's ItemDescription flag. The tag field mask is shown or hidden
 * to match that flag. A tag input display, created once and reused, is loaded with the current
 * description and writes each edit straight into the recipe. Accept removes the blocker and hides
 * the window.
 */
using UnityEngine;
using UnityEngine.Events;

public class UiRecipeDescriptionEditWindow : MonoBehaviour {
  public GameObject UiEditorBlockPrefab;
  private GameObject _uiEditorBlock;
  public GameObject TagFieldMask;
  public UiCharacterPropToggle UiFirstRecipeToggle;

  private RecipeData _recipe;
  public Transform TagInputFieldHolder;
  private UiTagInputFieldDisplay _uiTagInputFieldDisplay;

  public void OpenWindow(RecipeData recipe) {
    _recipe = recipe;
    InitScreenBlock();

    UiFirstRecipeToggle.SetAction(SetRecipeItemDescriptionState, _recipe.ItemDescription);

    gameObject.SetActive(true);
    SetUiTagField();
  }

  private void SetUiTagField() {
    TagFieldMask.SetActive(_recipe.ItemDescription);
    // Created on the first opening only; later openings reinitialise the same display with the new
    // recipe.
    if (_uiTagInputFieldDisplay == null) {
      _uiTagInputFieldDisplay = Instantiate(EditorSTF.UiEditorManager.UiTagInputFieldDisplayPrefab, TagInputFieldHolder);
    }

    // Both calls to SetUiTagField reload the display from the recipe, so after each toggle change
    // it shows the stored description.
    _uiTagInputFieldDisplay.Init_old(_recipe.Description, UpdateDescription);
  }

  private void SetRecipeItemDescriptionState(bool state) {
    _recipe.ItemDescription = state;
    SetUiTagField();
  }

  private void UpdateDescription(string input) {
    _recipe.Description = input;
  }

  public void AcceptClick() {
    DestroyScreenBlock();
    gameObject.SetActive(false);
  }

  private void InitScreenBlock() {
    // The blocker is parented to the editor manager and this window is moved to the end of its
    // siblings, so the window draws above the blocker.
    _uiEditorBlock = Instantiate(UiEditorBlockPrefab, EditorSTF.UiEditorManager.transform);
    transform.SetAsLastSibling();
  }

  private void DestroyScreenBlock() {
    // The null check lets DestroyScreenBlock run safely when no blocker exists.
    if (_uiEditorBlock != null) {
      Destroy(_uiEditorBlock);
      _uiEditorBlock = null;
    }
  }
}
