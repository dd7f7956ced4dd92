/*
 * Runs the window of a passive crafting object on top of the inventory window. Init takes the
 * object's inventory, tags it as a passive crafting container, runs the base Init and fills labels
 * and recipe hint graphics from the object's first recipe. Opening subscribes to unit-selection
 * and work-break events and opens the common inventory alongside; closing removes both
 * subscriptions. Start and stop requests go to the object, while the progress bar and inventory
 * redraws are driven from outside.
 */
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Elvivia.Windows
{
    public class UiPassiveCraftingWindow : UiInventoryWindow
    {
        public GameObject HintGraphicSingle;
        public GameObject HintGraphicMultiple;
        public Text Start;
        public Text SingleCraftingHintStart;
        public Text MultipleCraftingHintStart;
        public Text Stop;
        public UiDisplayedItem[] TooltipItems;
        public UiDisplayedItem[] SingleToolTipItems;
        public Image ProgressBarImage;

        /// <summary>
        /// Set only by Init(PassiveCraftingObject); the crafting methods dereference it, so that
        /// Init must run before them.
        /// </summary>
        private PassiveCraftingObject _currentObject;

        public void StartCrafting()
        {
            // After starting, the item context menu, the item manage window and any drag in
            // progress are cancelled.
            _currentObject.StartCrafting();
            UiManager.Instance.UiItemContextMenu.ForceHide();
            StaticTagFinder.WindowsManager.UiWindowItemManage.CloseWindow(null);
            InventorySlot.ForceStopDraggingItem();
        }

        public void StopCrafting()
        {
            _currentObject.StopCrafting();
        }

        protected override void OpenThisWindow(Character character)
        {
            base.OpenThisWindow(character);
            // Both subscriptions are removed again in CloseThisWindow; the handlers close this
            // window when another unit is selected or the crafting work is broken off.
            UnitsManager.OnUnitSelected += CloseWindowOnCharacterSelected;
            character.Action.OnWorkBreak += CloseWindowOnBreakWork;
            // The common inventory is opened next to this window.
            StaticTagFinder.CommonInventory.OpenCommonInventory(breakWork: true, hideCloseButton: false);
        }

        private void CheckIfHaveEnoughItems(Inventory inventory)
        {
            // Stops a running craft once the recipe's ingredients are no longer present; an idle
            // object is left alone.
            if (_currentObject.IsWorking && !_currentObject.HaveIngredientsForRecipe())
            {
                _currentObject.StopCrafting();
            }
        }

        protected override void CloseThisWindow(Character character)
        {
            character.Action.OnWorkBreak -= CloseWindowOnBreakWork;
            base.CloseThisWindow(character);
            UnitsManager.OnUnitSelected -= CloseWindowOnCharacterSelected;
        }

        public void Init(PassiveCraftingObject passiveCraftingObject)
        {
            _currentObject = passiveCraftingObject;
            _inventory = _currentObject.Inventory;
            // ItemPlace is set before the base Init assigns slots, so the inventory is already
            // tagged when its slots are bound.
            _inventory.ItemPlace = ItemContainer.PassiveCrafting;
            Init(_inventory, passiveCraftingObject);
            _closeButton.gameObject.SetActive(true);
            _uiHeader.HeaderText.text = LanguageManager.Translate(_currentObject.ButtonName);
            Start.text = LanguageManager.Translate("GuiStart");
            SingleCraftingHintStart.text = LanguageManager.Translate("GuiStart");
            MultipleCraftingHintStart.text = LanguageManager.Translate("GuiStart");
            Stop.text = LanguageManager.Translate("GuiCancel");
            ShowHelpGraphics();
        }

        public void UpdateProgressBar(float fillAmount)
        {
            // Image.fillAmount works in the 0 to 1 range, so callers pass a fraction, e.g. 0.25
            // for a quarter done.
            ProgressBarImage.fillAmount = fillAmount;
        }

        public PassiveCraftingObject GetCurrentObject()
        {
            return _currentObject;
        }

        public void RefreshInventory()
        {
            _inventory.ShowItemsInInventorySlots();
        }

        private void ShowHelpGraphics()
        {
            // Picks the hint layout from the first recipe's ingredient count: one ingredient uses
            // the single graphic, more than one the multiple graphic, and zero leaves both as they
            // were.
            if (_currentObject.Recipes[0].Ingredients.Count == 1)
            {
                HintGraphicSingle.SetActive(true);
                HintGraphicMultiple.SetActive(false);
                SetSingleHintGraphic();
            }
            else if (_currentObject.Recipes[0].Ingredients.Count > 1)
            {
                HintGraphicSingle.SetActive(false);
                HintGraphicMultiple.SetActive(true);
                SetMultipleHintGraphic();
            }
        }

        private void SetSingleHintGraphic()
        {
            SingleToolTipItems[0].SetItem(_currentObject.Recipes[0].Ingredients[0]);
            SingleToolTipItems[1].SetItem(_currentObject.Recipes[0].Output[0]);
        }

        private void SetMultipleHintGraphic()
        {
            // Slots 0 and 1 take ingredients and slot 2 the output; a recipe with three
            // ingredients shows only the first two, and fewer than two leaves slot 1 empty through
            // SetItem(null, true).
            TooltipItems[0].SetItem(_currentObject.Recipes[0].Ingredients[0]);

            if (_currentObject.Recipes[0].Ingredients.Count < 2)
            {
                TooltipItems[1].SetItem(null, true);
            }
            else
            {
                TooltipItems[1].SetItem(_currentObject.Recipes[0].Ingredients[1]);
            }

            TooltipItems[2].SetItem(_currentObject.Recipes[0].Output[0]);
        }

        private void CloseWindowOnCharacterSelected(Character character)
        {
            // Reselecting the crafting character keeps the window open; any other unit closes it.
            if (character != _character)
            {
                CloseWindow(_character);
            }
        }

        private void CloseWindowOnBreakWork(IInteractiveObject interactiveObject)
        {
            // Closes only when the broken work belongs to this window's object and the character
            // still has an interactive target.
            if (_currentObject == (PassiveCraftingObject)interactiveObject && _character.Action.TargetInteractive != null)
            {
                CloseWindow(_character);
            }
        }
    }
}
