/*
 * Base behaviour shared by game windows: opening and closing run common side effects around the
 * subclass hooks OpenThisWindow, CloseThisWindow and RefreshThisWindow. Open and close raise
 * static events, which a window manager uses to keep its stack of open windows. Both paths end by
 * asking TimeController to recompute the pause state. Each window remembers the character it was
 * opened for and the unit selected before it, so closing can restore the earlier selection. A
 * window can also build a row of building interaction buttons; each one closes the window, starts
 * another interaction on the same building and passes the character pair on to the windows
 * registered after that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Elvivia.Windows
{
    public abstract class UiBaseWindow : UiBaseObject
    {
        /// <summary>
        /// Raised in CloseWindow after _isOpen is cleared and before CloseThisWindow runs.
        /// </summary>
        public static event Action<UiBaseWindow> OnWindowClosed;
        /// <summary>
        /// Raised in OpenWindow before OpenThisWindow runs. It is not raised when a time skip stops
        /// the open.
        /// </summary>
        public static event Action<UiBaseWindow> OnWindowOpened;

        /// <summary>
        /// Forced to false on every open outside the scene named SiegeMainScene. The manager reads
        /// it to pick the pause background drawn over the HUD and equipment.
        /// </summary>
        public bool BlockCharactersHud = false;
        /// <summary>
        /// Reset on every OpenWindow call from the active scene name, so any inspector value is
        /// overwritten at open time.
        /// </summary>
        public bool IsInMainMenu = false;
        /// <summary>
        /// When set, opening also opens the common inventory or the character backpack, and closing
        /// closes the common inventory.
        /// </summary>
        public bool OpenCommonInventory = false;
        /// <summary>
        /// When set, the manager ignores the pause key while this window is the topmost registered
        /// one.
        /// </summary>
        public bool BlockEscapeButton = false;
        /// <summary>
        /// Both holders must be assigned for InitInteractionButtons to build anything. Buttons
        /// alternate between them.
        /// </summary>
        public Transform LeftInteractionButtonsHolder;
        public Transform RightInteractionButtonsHolder;
        /// <summary>
        /// Toggled by MaskThisWindow, and only while the window is open.
        /// </summary>
        public GameObject Mask;

        /// <summary>
        /// Re-activated on every close. HideCloseButton deactivates it.
        /// </summary>
        protected Button _closeButton;
        protected bool _isOpen;
        /// <summary>
        /// The character passed to the latest OpenWindow or SetCharacters call. It may be null.
        /// </summary>
        protected Character _character;
        /// <summary>
        /// The unit selected when the window opened. SelectPreviousCharacter reselects it when its
        /// Id differs from _character's.
        /// </summary>
        protected Character _previousCharacter;
        /// <summary>
        /// Another name for _character, used by the building windows.
        /// </summary>
        protected Character dgo { get { return _character; } set { _character = value; } }
        protected abstract void CloseThisWindow(Character character);
        protected abstract void OpenThisWindow(Character Character);
        protected abstract void RefreshThisWindow();
        /// <summary>
        /// Reset to false on every successful open. When set through SetAsWasClosedByButtonClick,
        /// it suppresses the close sound and is forwarded to the common inventory and backpack on
        /// close.
        /// </summary>
        public bool WasClosedByButtonClick { get; private set; }

        /// <summary>
        /// Buttons built by the last InitInteractionButtons call. They are destroyed at the start
        /// of the next call.
        /// </summary>
        private List<UiInteractionButton> _uiInteractionButtons = new List<UiInteractionButton>();
        private float _interactionButtonScale = 1.3f;
        /// <summary>
        /// Fixed placement order for interaction buttons. A type missing from this list gets no
        /// button, even if the panel offers one.
        /// </summary>
        private List<BuildingType> _buttonsOrder = new List<BuildingType>
        {
            BuildingType.Upgrade,
            BuildingType.Dismantle,
            BuildingType.ActiveCrafting,
            BuildingType.PassiveCrafting,
            BuildingType.Workshop,
            BuildingType.AnimalRoom,
            BuildingType.Water,
            BuildingType.Dormitory,
            BuildingType.RatTrap
        };

        /// <summary>
        /// Subclasses return false to make CloseWindow skip every close step. The pause update at
        /// the end still runs.
        /// </summary>
        protected virtual bool _canCloseWindow => true;
        public virtual bool ShouldPauseBetweenInventories { get => false; }
        public virtual bool ShouldWindowPauseGame { get => true; }

        /// <summary>
        /// Hooks the window to the disabler once at start; OnDestroy undoes this.
        /// </summary>
        private void Start()
        {
            Type = UiSelectableType;
            SubscribeToDisabler();
        }

        private void OnDestroy()
        {
            UnubsribeFromDisabler();
        }

        public void RefreshWindow()
        {
            RefreshThisWindow();
        }

        public virtual void OpenWindow(Character character = null)
        {
            // Any scene other than SiegeMainScene counts as main menu. There the three flags below
            // are forced off, so inspector values apply only in the game scene.
            IsInMainMenu = SceneManager.GetActiveScene().name != "SiegeMainScene";
            OpenCommonInventory = IsInMainMenu ? false : OpenCommonInventory;
            BlockCharactersHud = IsInMainMenu ? false : BlockCharactersHud;
            BlockEscapeButton = IsInMainMenu ? false : BlockEscapeButton;
            // Captured before _character is overwritten. It is null when there is no UnitsManager.
            _previousCharacter = StaticTagFinder.UnitsManager != null ? StaticTagFinder.UnitsManager.SelectedCharacter : null;
            _character = character;

            // During a time skip in the game scene the window stays closed: no event, no hook and
            // no pause update run, although both character fields have already been replaced.
            if (!IsInMainMenu && StaticTagFinder.TimeSkipController.IsTimeSkipRunning)
            {
                return;
            }

            _isOpen = true;

            if (!IsInMainMenu)
            {
                // Clears the context menu, any item drag and the interaction panels before the new
                // window shows.
                UiManager.Instance.UiItemContextMenu.ForceHide();
                InventorySlot.ForceStopDraggingItem();
                UiManager.Instance.ForceHideAllInteractionPanels();
            }

            // In common inventory mode the shared inventory opens. Otherwise the given character's
            // backpack opens, and the true argument makes its toggle button non-interactable.
            if (OpenCommonInventory)
            {
                if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.COMMON_INVENTORY_USES))
                {
                    StaticTagFinder.CommonInventory.OpenCommonInventory();
                }
                else if (character != null)
                {
                    StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.Init(character, true);
                }
            }

            // Fired before OpenThisWindow, so the manager has already registered this window when
            // the subclass sets up.
            OnWindowOpened?.Invoke(this);
            OpenThisWindow(character);
            PlaySoundOnOpening();
            // Cleared after the open hook, so a flag left from the previous close cannot mute the
            // next close sound.
            WasClosedByButtonClick = false;

            // Selection changes only when both characters exist and their Ids differ. For example,
            // opened for Id 3 while Id 5 is selected, unit 3 is selected, and a later
            // SelectPreviousCharacter returns to 5.
            if (_character != null && _previousCharacter != null && _character.Id != _previousCharacter.Id)
            {
                StaticTagFinder.UnitsManager.TryToSelectUnit(character);
            }

            // Runs after registration, so the manager's list already includes this window.
            TimeController.UpdatePauseState();
        }

        public virtual void CloseWindow(Character character = null, bool selectPreviousCharacter = true)
        {
            // Only an open window that allows closing runs the close steps. The pause update at
            // the end runs either way.
            if (_isOpen && _canCloseWindow)
            {
                // Cleared first, so a re-entrant CloseWindow on this window, for example from an
                // event listener, finds it closed and skips the body.
                _isOpen = false;

                if (_closeButton != null)
                {
                    _closeButton.gameObject.SetActive(true);
                }

                InventorySlot.MouseOnInventoryWindow = null;
                InventorySlot.ForceStopDraggingItem();

                // The inventory manager may be absent, so the click state is reset only when it
                // exists.
                if (StaticTagFinder.InventoryManager != null)
                {
                    StaticTagFinder.InventoryManager.LeftClickReset();
                    StaticTagFinder.InventoryManager.ClearItemClickTimers();
                }

                if (!IsInMainMenu)
                {
                    UiManager.Instance.UiItemContextMenu.ForceHide();
                    InventorySlot.ForceStopDraggingItem();
                    UiWindowItemManage upgradeWindow = StaticTagFinder.WindowsManager.UiWindowItemManage;

                    // Closing any other window also closes the item manage window if it is open.
                    // The cast test leaves it out when it is the window being closed.
                    if (this as UiWindowItemManage == null && upgradeWindow.IsWindowOpen())
                    {
                        upgradeWindow.CloseWindow();
                    }
                }

                // The manager removes this window from its list here, before the subclass close
                // hook runs.
                OnWindowClosed?.Invoke(this);

                // The default close sound plays only when the close was not flagged as a button
                // click.
                if (!WasClosedByButtonClick)
                {
                    PlaySoundOnClose();
                }

                if (OpenCommonInventory)
                {
                    if (WasClosedByButtonClick)
                    {
                        StaticTagFinder.WindowsManager.UiWindowCommonInventory.SetAsWasClosedByButtonClick(true);
                    }

                    // Passes selectPreviousCharacter through, so the shared inventory follows the
                    // same reselection choice as this window.
                    StaticTagFinder.CommonInventory.CloseCommonInventory(false, false, selectPreviousCharacter);
                }

                // The backpack is closed only when a character is passed. Closing with a null
                // character leaves an open backpack alone.
                if (character != null && StaticTagFinder.WindowsManager.UiWindowCharacterBackpack._isOpen)
                {
                    if (WasClosedByButtonClick)
                    {
                        StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.SetAsWasClosedByButtonClick(true);
                    }

                    StaticTagFinder.WindowsManager.UiWindowCharacterBackpack.CloseWindow();
                }

                // The subclass hook runs after all shared cleanup.
                CloseThisWindow(character);

                if (!IsInMainMenu)
                {
                    InventorySlot.HideTooltipIfNeeded();
                }

                // Callers handing the character pair to another window pass false, so the
                // selection does not change in between.
                if (selectPreviousCharacter)
                {
                    SelectPreviousCharacter();
                }
            }

            TimeController.UpdatePauseState();
        }

        /// <summary>
        /// Uses the same check as OpenWindow: it reselects _previousCharacter only when both
        /// characters exist and their Ids differ.
        /// </summary>
        public virtual void SelectPreviousCharacter()
        {
            if (_character != null && _previousCharacter != null && _character.Id != _previousCharacter.Id)
            {
                StaticTagFinder.UnitsManager.TryToSelectUnit(_previousCharacter);
            }
        }

        protected virtual void PlaySoundOnOpening() { }

        /// <summary>
        /// Default close sound. Subclasses may replace it.
        /// </summary>
        protected virtual void PlaySoundOnClose()
        {
            StaticTagFinder.AudioController.PlayCloseButtonClickSoundEffect();
        }

        public void HideCloseButton()
        {
            _closeButton.gameObject.SetActive(false);
        }

        public Character GetCharacter()
        {
            return _character;
        }

        public bool IsWindowOpen()
        {
            return _isOpen;
        }

        /// <summary>
        /// Has no effect on a closed window or on one with no mask object.
        /// </summary>
        public void MaskThisWindow(bool state)
        {
            if (_isOpen && Mask != null)
            {
                Mask.SetActive(state);
            }
        }

        public void SetAsWasClosedByButtonClick(bool state)
        {
            WasClosedByButtonClick = state;
        }

        /// <summary>
        /// Rebuilds this window's shortcut buttons from the panel's buttons. Types are walked in
        /// _buttonsOrder. Each offered type except selectedBuildingType gets a new button, placed
        /// alternately left and right. For example, with Upgrade, Workshop and Water offered and
        /// Workshop selected, Upgrade goes left and Water goes right.
        /// </summary>
        public void InitInteractionButtons(IInteractiveObject interactiveObject, UiInteractionPanel uiPanel, BuildingType selectedBuildingType)
        {
            if (LeftInteractionButtonsHolder != null && RightInteractionButtonsHolder != null)
            {
                // Destroys the buttons from the previous build before making new ones.
                for (int i = 0; i < _uiInteractionButtons.Count; i++)
                {
                    Destroy(_uiInteractionButtons[i].gameObject);
                }

                _uiInteractionButtons.Clear();
                List<UiInteractionButton> buttonInfoList = uiPanel.GetAllButtons();
                bool placeLeftButton = true;

                for (int i = 0; i < _buttonsOrder.Count; i++)
                {
                    BuildingType buildingType = _buttonsOrder[i];
                    // Null when the panel offers no button for this type, and the type is then
                    // skipped.
                    UiInteractionButton buttonInfo = buttonInfoList.Find(x => x.GetBuildingType() == buildingType);

                    if (buttonInfo != null && buildingType != selectedBuildingType)
                    {
                        // placeLeftButton flips only after a button is placed, so skipped types
                        // leave no gap in the alternation.
                        UiInteractionButton uiButton = Instantiate(uiPanel.UiButtonPrefab, placeLeftButton ? LeftInteractionButtonsHolder : RightInteractionButtonsHolder);
                        uiButton.Initialize(interactiveObject, uiPanel, false, buttonInfo.GetComponentData());

                        switch (buildingType)
                        {
                            case BuildingType.Upgrade:
                                // Each click copies the character pair, closes this window without
                                // reselecting the previous character, and starts the matching
                                // object on the same building. It then hands the saved pair to
                                // every window registered at that point, including any window the
                                // interaction just opened.
                                uiButton.OverrideButtonAction(() =>
                                {
                                    Character tempCharacter = _character;
                                    Character tempPreviousCharacter = _previousCharacter;
                                    CloseWindow(_character, false);
                                    // The building's object is looked up at click time, not when
                                    // the button is built.
                                    UpgradeObject upgradeObject = (interactiveObject as InteractiveObjectBase).Building.InteractiveObjects.Find(x => x is UpgradeObject) as UpgradeObject;
                                    upgradeObject.StartInteractionFromWindowButton();
                                    StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(tempCharacter, tempPreviousCharacter);
                                });
                                break;
                            case BuildingType.Dismantle:
                                uiButton.OverrideButtonAction(() =>
                                {
                                    Character tempCharacter = _character;
                                    Character tempPreviousCharacter = _previousCharacter;
                                    CloseWindow(_character, false);
                                    DismantleObject dismantleObject = (interactiveObject as InteractiveObjectBase).Building.InteractiveObjects.Find(x => x is DismantleObject) as DismantleObject;
                                    dismantleObject.StartInteractionFromWindowButton();
                                    StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(tempCharacter, tempPreviousCharacter);
                                });
                                break;
                            case BuildingType.Workshop:
                                uiButton.OverrideButtonAction(() =>
                                {
                                    Character tempCharacter = _character;
                                    Character tempPreviousCharacter = _previousCharacter;
                                    CloseWindow(_character, false);
                                    WorkShopObject uiWindowCraftingObject = (interactiveObject as InteractiveObjectBase).Building.InteractiveObjects.Find(x => x is WorkShopObject) as WorkShopObject;
                                    uiWindowCraftingObject.StartInteractionFromWindowButton();
                                    StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(tempCharacter, tempPreviousCharacter);
                                });
                                break;
                            case BuildingType.ActiveCrafting:
                                uiButton.OverrideButtonAction(() =>
                                {
                                    Character tempCharacter = _character;
                                    Character tempPreviousCharacter = _previousCharacter;
                                    CloseWindow(_character, false);
                                    CraftingObject uiWindowCraftingObject = (interactiveObject as InteractiveObjectBase).Building.InteractiveObjects.Find(x => x is CraftingObject) as CraftingObject;
                                    uiWindowCraftingObject.StartInteractionFromWindowButton();
                                    StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(tempCharacter, tempPreviousCharacter);
                                });
                                break;
                            case BuildingType.PassiveCrafting:
                                uiButton.OverrideButtonAction(() =>
                                {
                                    Character tempCharacter = _character;
                                    Character tempPreviousCharacter = _previousCharacter;
                                    CloseWindow(_character, false);
                                    PassiveCraftingObject passiveCrafting = (interactiveObject as InteractiveObjectBase).Building.InteractiveObjects.Find(x => x is PassiveCraftingObject) as PassiveCraftingObject;
                                    passiveCrafting.StartInteractionFromWindowButton();
                                    StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(tempCharacter, tempPreviousCharacter);
                                });
                                break;
                            case BuildingType.AnimalRoom:
                                uiButton.OverrideButtonAction(() =>
                                {
                                    Character tempCharacter = _character;
                                    Character tempPreviousCharacter = _previousCharacter;
                                    CloseWindow(_character, false);
                                    AnimalBuildingObject passiveCrafting = (interactiveObject as InteractiveObjectBase).Building.InteractiveObjects.Find(x => x is AnimalBuildingObject) as AnimalBuildingObject;
                                    passiveCrafting.StartInteractionFromWindowButton();
                                    StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(tempCharacter, tempPreviousCharacter);
                                });
                                break;
                            case BuildingType.Water:
                                // Unlike the cases above, the water object is looked up once while
                                // the button is built. Its collect state is fixed from the item
                                // count at that moment.
                                WaterObject waterObj = (interactiveObject as InteractiveObjectBase).Building.InteractiveObjects.Find(x => x is WaterObject) as WaterObject;

                                if (waterObj.Inventory.Items.Count > 0)
                                {
                                    uiButton.SetCollectInteraction(false);
                                }

                                uiButton.OverrideButtonAction(() =>
                                {
                                    Character tempCharacter = _character;
                                    Character tempPreviousCharacter = _previousCharacter;
                                    CloseWindow(_character, false);
                                    waterObj.StartInteractionFromWindowButton();
                                    StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(tempCharacter, tempPreviousCharacter);
                                });
                                break;
                            case BuildingType.RatTrap:
                                // The rat trap is also looked up while the button is built, and
                                // its collect state comes from the product inventory count at that
                                // time.
                                RatTrapObject ratTrap = (interactiveObject as InteractiveObjectBase).Building.InteractiveObjects.Find(x => x is RatTrapObject) as RatTrapObject;

                                if (ratTrap.ProductInventory.Items.Count > 0)
                                {
                                    uiButton.SetCollectInteraction(false);
                                }

                                uiButton.OverrideButtonAction(() =>
                                {
                                    Character tempCharacter = _character;
                                    Character tempPreviousCharacter = _previousCharacter;
                                    // Unlike most cases, this close keeps the default
                                    // selectPreviousCharacter of true.
                                    CloseWindow(_character);
                                    ratTrap.StartInteractionFromWindowButton();
                                    StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(tempCharacter, tempPreviousCharacter);
                                });
                                break;
                            case BuildingType.Dormitory:
                                uiButton.OverrideButtonAction(() =>
                                {
                                    Character tempCharacter = _character;
                                    Character tempPreviousCharacter = _previousCharacter;
                                    // This close also uses the default selectPreviousCharacter of
                                    // true.
                                    CloseWindow(_character);
                                    DormitoryObject dormitoryObject = (interactiveObject as InteractiveObjectBase).Building.InteractiveObjects.Find(x => x is DormitoryObject) as DormitoryObject;
                                    dormitoryObject.StartInteractionFromWindowButton();
                                    StaticTagFinder.WindowsManager.SetAssociatedCharactersForCurrentWindows(tempCharacter, tempPreviousCharacter);
                                });
                                break;
                        }

                        uiButton.InitTooltip(buttonInfo.TooltipTag);
                        _uiInteractionButtons.Add(uiButton);
                        placeLeftButton = !placeLeftButton;
                        // Scales x and y by 1.3 and keeps z at 1.
                        uiButton.transform.localScale = new Vector3(_interactionButtonScale, _interactionButtonScale, 1f);
                    }
                }
            }
        }

        /// <summary>
        /// Base windows do not consume Enter. The manager stops at the first window that returns
        /// true.
        /// </summary>
        public virtual bool OnEnterPressed()
        {
            return false;
        }

        /// <summary>
        /// Overwrites both fields without changing unit selection. The manager uses it to carry a
        /// character pair across windows.
        /// </summary>
        public void SetCharacters(Character character, Character previousCharacter)
        {
            _character = character;
            _previousCharacter = previousCharacter;
        }
    }
}
