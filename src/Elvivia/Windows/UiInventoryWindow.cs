/*
 * Presents an Inventory as a grid of item slots with optional Take All, Leave All and Upgrade
 * buttons, and moves its items out on request. Init binds the inventory and interactive object,
 * builds the buttons only on its first call, then rebuilds or reuses the slot list and redraws the
 * items on every call. OpenThisWindow and CloseThisWindow toggle visibility and the inventory's
 * ActiveInventory flag. OpenThisWindow also stores the character in _character, which TakeAll and
 * the close paths depend on. Pointer enter and exit publish the hovered window through a static on
 * InventorySlot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Elvivia.Windows
{
    public class UiInventoryWindow : UiBaseWindow, IPointerEnterHandler, IPointerExitHandler
    {
        public RectTransform BackgroundRect;
        public Image BackgroundImage;
        public TextMeshProUGUI Header;
        public Transform SlotsHolder;
        public TextMeshProUGUI ButtonText;
        public UiInventoryWindowType WindowType;
        public bool CloseWindowOnAllItemsTaken;

        //Prefab Slots
        [Header("Prefab Slots")]
        public Transform TakeAllSlot;
        public Transform LeaveAllSlot;
        public Transform HeaderSlot;

        public Transform UpgradeSlot;
        [Header("Custom Prefabs")]
        public UiButtonHolder TakeAllCustomPrefab;
        public UiButtonHolder LeaveAllCustomPrefab;
        public UiWindowHeader HeaderCustomPrefab;
        public UiButtonHolder UpgradeCustomPrefab;

        public override bool ShouldPauseBetweenInventories => !StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge);
        /// <summary>
        /// Guards one-time creation of buttons in Init, so rebinding the window to another
        /// inventory does not instantiate duplicate buttons.
        /// </summary>
        protected bool _uiInitialized;
        protected Inventory _inventory;
        /// <summary>
        /// Stays null until the first TryCreateInventorySlots call with a non-null inventory; after
        /// that the same list is passed back for refreshing.
        /// </summary>
        protected List<InventorySlot> _inventorySlots;
        protected IInteractiveObject _interactiveObject;

        protected UiButtonHolder _takeAll;
        protected UiButtonHolder _leaveAll;
        protected UiButtonHolder _upgrade;
        protected UiWindowHeader _uiHeader;

        public TutorialContext TutorialContext;

        public void Init(Inventory inventory, IInteractiveObject interactiveObject = null)
        {
            _inventory = inventory;
            _interactiveObject = interactiveObject;

            // Buttons are built once per window instance; Take All and Leave All are skipped if
            // the first Init has no inventory, and later calls do not create them.
            if (!_uiInitialized)
            {
                if (ButtonText != null)
                {
                    ButtonText.text = LanguageManager.Translate("GuiTakeAll");
                }

                if (_inventory != null)
                {
                    CreateTakeAllButton();
                    CreateLeaveAllButton();
                }

                CreateHeader();
                CreateUpgradeButton();
                _uiInitialized = true;
            }

            if (_inventory != null)
            {
                // Slots must exist before the inventory is told about them, and both loops below
                // read the list.
                TryCreateInventorySlots();
                _inventory.AssignInventorySlots(_inventorySlots);

                // Every slot is cleared first so slots past the current item count do not keep
                // items from a previously bound inventory.
                for (int i = 0; i < _inventorySlots.Count; i++)
                {
                    _inventorySlots[i].ClearItemSlot();
                }

                // Shows min(slot count, item count) items by index: with 6 slots and 4 items,
                // slots 0–3 show items and 4–5 stay empty; with 4 slots and 6 items only the first
                // 4 appear here.
                for (int i = 0; i < _inventorySlots.Count && i < _inventory.Items.Count; i++)
                {
                    _inventorySlots[i].ShowItem(_inventory.Items[i]);
                }
            }

            if (Header != null)
            {
                Header.text = LanguageManager.Translate("GuiPile");
            }

            // Runs on every Init, so the close and upgrade listeners are rebound and the buttons
            // re-enabled each time.
            SetButtons();
            ButtonsSetActive(true);

            if (TutorialContext != TutorialContext.None)
            {
                StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext);
            }
        }

        /// <summary>
        /// Enter acts like pressing Take All, and the method always returns true.
        /// </summary>
        public override bool OnEnterPressed()
        {
            TakeAll();
            return true;
        }

        /// <summary>
        /// Binds the window's slots to an inventory without clearing or redrawing them, unlike
        /// Init.
        /// </summary>
        public void AssignWindowInventorySlotsToInventory(Inventory inventory)
        {
            _inventory = inventory;
            TryCreateInventorySlots();
            inventory.AssignInventorySlots(_inventorySlots);
        }

        public Inventory GetInventory()
        {
            return _inventory;
        }

        /// <summary>
        /// Moves every item into the character's backpack in Scavenge mode, otherwise into the
        /// common inventory; it relies on _character having been set by OpenThisWindow.
        /// </summary>
        public void TakeAll()
        {
            // The click sound plays before the game mode check, so it is heard even when the
            // method returns early.
            StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();

            if (StaticTagFinder.GameModeManager == null)
            {
                return;
            }

            Inventory inventoryToMoveInto;

            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            {
                inventoryToMoveInto = _character.Equipment.Backpack;
            }
            else
            {
                inventoryToMoveInto = StaticTagFinder.CommonInventory.Inventory;
            }

            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(
                _inventory, inventoryToMoveInto, _character.Action, false);

            // Closes only when the flag is set and the source inventory ended up empty; if
            // anything remains the window stays open.
            if (CloseWindowOnAllItemsTaken && _inventory.Items.Count == 0)
            {
                CloseWindow(_character);
            }
        }

        public void CloseWindowAndDontBreakAction()
        {
            // A null character is what makes CloseThisWindow skip BreakWork, so the character's
            // current action continues.
            CloseWindow(null);
        }

        public void CloseWindowFromCode()
        {
            CloseWindow(_character);
        }

        public void CloseWindowClick()
        {
            SetAsWasClosedByButtonClick(true);
            CloseWindow(_character);
        }

        public void Upgrade()
        {
            MaskThisWindow(true);
        }

        public void ShowWindow()
        {
            WantToBeActive = true;
            ChangeActivity();
        }

        public void HideWindow()
        {
            WantToBeActive = false;
            ChangeActivity();
        }

        protected override void CloseThisWindow(Character character)
        {
            // A rummage object whose inventory was emptied gets its progress reset to 0; a
            // non-rummage object or one still holding items is left alone.
            RummageObject rummageObject = _interactiveObject as RummageObject;

            if (rummageObject != null && rummageObject.HaveEmptyInventory())
            {
                rummageObject.Progress = 0;
            }

            HideWindow();

            if (_inventory != null)
            {
                _inventory.ActiveInventory = false;
            }

            StaticTagFinder.InventoryManager.CloseCurrentWindowIfNeeded();

            if (character != null)
            {
                character.Action.BreakWork();
            }

            // Hides the shared item tooltip only when the item it shows belongs to this inventory,
            // leaving tooltips for other windows untouched.
            if (_inventory != null && _inventory.Items.Contains(UiManager.Instance.UiItemToolTip.Item))
            {
                UiManager.Instance.UiItemToolTip.HideItemTooltip();
            }
        }

        protected override void OpenThisWindow(Character character)
        {
            // Slots are redrawn before the window becomes visible; _character is assigned
            // afterwards, so it is only current once this method completes.
            RefreshThisWindow();
            ShowWindow();
            _character = character;

            if (_inventory != null)
            {
                _inventory.ActiveInventory = true;
            }

            if (Mask != null)
            {
                MaskThisWindow(false);
            }
        }

        protected override void RefreshThisWindow()
        {
            if (_inventory != null)
            {
                _inventory.ShowItemsInInventorySlots();
            }
        }

        protected virtual void TryCreateInventorySlots()
        {
            if (_inventory != null)
            {
                // After the first call the existing list is reused through RefreshSlots instead of
                // instantiating a new set under SlotsHolder.
                if (_inventorySlots != null)
                {
                    _inventorySlots = StaticTagFinder.InventoryManager.RefreshSlots(_inventorySlots, _inventory.Slots, _inventory, SlotsHolder, null, true, false, false);
                }
                else
                {
                    _inventorySlots = StaticTagFinder.InventoryManager.CreateUiInventorySlots(_inventory.Slots, _inventory, SlotsHolder, null);
                }
            }
        }

        protected void CreateTakeAllButton()
        {
            // No Take All button is made without a slot transform or for the common inventory
            // window itself.
            if (TakeAllSlot != null && WindowType != UiInventoryWindowType.CommonInventory)
            {
                // A per-window custom prefab overrides the shared prefab from WindowsManager;
                // Leave All and Upgrade follow the same rule.
                if (TakeAllCustomPrefab == null)
                {
                    _takeAll = Instantiate(StaticTagFinder.WindowsManager.TakeAllButtonPrefab, TakeAllSlot);
                }
                else
                {
                    _takeAll = Instantiate(TakeAllCustomPrefab, TakeAllSlot);
                }

                _takeAll.Text.text = LanguageManager.Translate("GuiTakeAll");
                // Clearing listeners first leaves exactly one TakeAll handler even if the prefab
                // came with its own.
                _takeAll.Button.onClick.RemoveAllListeners();
                _takeAll.Button.onClick.AddListener(delegate { TakeAll(); });
            }
        }

        protected void CreateLeaveAllButton()
        {
            if (LeaveAllSlot != null && WindowType != UiInventoryWindowType.CommonInventory)
            {
                if (LeaveAllCustomPrefab == null)
                {
                    _leaveAll = Instantiate(StaticTagFinder.WindowsManager.LeaveAllButtonPrefab, LeaveAllSlot);
                }
                else
                {
                    _leaveAll = Instantiate(LeaveAllCustomPrefab, LeaveAllSlot);
                }

                if (_leaveAll.Text != null)
                {
                    // Every window type falls into the default case and gets the same translated
                    // text.
                    switch (WindowType)
                    {
                        default:
                            {
                                _leaveAll.Text.text = LanguageManager.Translate("GuiDefaultLeaveAllText");
                                break;
                            }
                    }
                }

                _leaveAll.Button.onClick.RemoveAllListeners();
            }
        }

        protected void CreateHeader()
        {
        }

        protected void CreateUpgradeButton()
        {
            if (UpgradeSlot != null)
            {
                if (UpgradeCustomPrefab == null)
                {
                    _upgrade = Instantiate(StaticTagFinder.WindowsManager.UpgradeButtonPrefab, UpgradeSlot);
                }
                else
                {
                    _upgrade = Instantiate(UpgradeCustomPrefab, UpgradeSlot);
                }

                _upgrade.Text.text = LanguageManager.Translate("GuiUpgrade");
                _upgrade.Button.onClick.RemoveAllListeners();
                _upgrade.Button.onClick.AddListener(delegate { Upgrade(); });
            }
        }

        protected void SetButtons()
        {
            if (_uiHeader != null && _uiHeader.CloseButton != null)
            {
                _closeButton = _uiHeader.CloseButton;
                _closeButton.onClick.RemoveAllListeners();
                _closeButton.onClick.AddListener(delegate { CloseWindow(_character); });
            }

            if (_upgrade != null)
            {
                _upgrade.Button.onClick.RemoveAllListeners();
                _upgrade.Button.onClick.AddListener(delegate { Upgrade(); });
            }
        }

        /// <summary>
        /// Unset buttons are skipped; Unity's object comparison also treats destroyed buttons as
        /// missing.
        /// </summary>
        protected void ButtonsSetActive(bool state)
        {
            if (_takeAll)
            {
                _takeAll.gameObject.SetActive(state);
            }

            if (_leaveAll != null)
            {
                _leaveAll.gameObject.SetActive(state);
            }

            if (_closeButton)
            {
                _closeButton.gameObject.SetActive(state);
            }
        }
        /// <summary>
        /// MouseOnInventoryWindow is one static shared by all inventory windows, so it holds the
        /// window most recently entered.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            InventorySlot.MouseOnInventoryWindow = this;
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            // Exit clears the static unconditionally, even if another window was entered in
            // between.
            InventorySlot.MouseOnInventoryWindow = null;
        }
    }
}
