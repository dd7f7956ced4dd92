/*
 * Tracks every open window in opening order by listening to UiBaseWindow's static open and close
 * events, and routes keyboard input to those windows. The pause key closes the topmost window
 * unless it blocks escape, with separate handling for the bastion window, building placement and
 * the main menu options. Enter is offered to windows from top to bottom. The same list answers
 * queries about open windows, drives the work button on the character portrait, and decides which
 * blur and gray background is drawn behind windows.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elvivia.Windows
{
    public class _UiWindowsManager : MonoBehaviour
    {
        [Header("Prefabs")]
        public Button CloseButtonPrefab;
        public UiButtonHolder TakeAllButtonPrefab;
        public UiButtonHolder LeaveAllButtonPrefab;
        public UiButtonHolder UpgradeButtonPrefab;
        public UiWindowHeader HeaderPrefab;

        [Header("Windows")]
        public UiInventoryWindow UiPile;
        public UiInventoryWindow UiWindowBastionBox;
        public UiInventoryWindow UiWindowVegetables;
        public UiWindowRatTrap UiWindowRatTrap;
        public UiWindowWorkstation UiWindowWorkstation;
        public UiWindowRepair UiWindowRepair;
        public UiWindowCraftingObject UiWindowCraftingObject;
        public UiWindowCharacterBio UiWindowCharacterBio;
        public UiWindowGameMenu UiWindowGameMenu;
        public UiWindowItemManage UiWindowItemManage;
        public UiBackpackWindow UiWindowCharacterBackpack;
        public UiWindowNightChoices UiWindowNightChoices;
        public UiWindowCommonInventory UiWindowCommonInventory;
        public UiWindowBreakPassiveCrafting UiWindowBreakPassiveCrafting;
        public UiWindowDormitory UiWindowDormitory;
        public UiWindowWaterSource UiWindowWaterSource;
        public UiWindowTrade UiWindowTrade;
        public UiWindowBastion UiWindowBastion;
        public UiWindowDaySummary UiWindowDaySummary;
        public UiWindowUpgrade UiWindowUpgrade;
        public UiWindowDismantle UiWindowDismantle;
        public UiWindowDoneTutorials UiWindowDoneTutorials;
        public UiTutorial UiTutorial;
        public UiWindowEconomySummary UiWindowEconomySummary;
        /// <summary>
        /// Switches Update to the main menu key handling and makes UpdateBlurAndGrayOutScreen
        /// return at once.
        /// </summary>
        public bool IsInMainMenu = false;

        public UiOptions UiWindowGameOptions { get => StaticTagFinder.UiOptions; }
        public UiWindowDecision UiWindowGameDecision { get => StaticTagFinder.UiWindowDecision; }
        public bool ExpeditionMode { get => IsExpeditionModeOn(); }

        /// <summary>
        /// Ordered by time of first registration, so the last entry is the topmost window. It holds
        /// no duplicates.
        /// </summary>
        private List<UiBaseWindow> _registredWindows = new List<UiBaseWindow>();

        private void Awake()
        {
            // The events are static, so OnDestroy must remove these handlers to stop calls into a
            // destroyed manager.
            UiBaseWindow.OnWindowOpened += RegisterWindow;
            UiBaseWindow.OnWindowClosed += UnregisterWindow;
        }

        private void Update()
        {
            if (!IsInMainMenu)
            {
                if (SiegeInput.GetKeyUp(SiegeKeyCode.Pause) && CanUseEscapeButtonToCloseWindows())
                {
                    // While a building is being placed, the pause key cancels placement instead of
                    // affecting windows.
                    if (!StaticTagFinder.BuildingController.BuildingNow)
                    {
                        // With the bastion window open, a registered decision window is cancelled
                        // first, then a day summary is closed, and only after that does the
                        // bastion window itself close.
                        if (UiWindowBastion.IsWindowOpen())
                        {
                            UiWindowDecision decisionWindow = _registredWindows.Find(x => x is UiWindowDecision) as UiWindowDecision;
                            UiWindowDaySummary daySummaryWindow = _registredWindows.Find(x => x is UiWindowDaySummary) as UiWindowDaySummary;

                            if (decisionWindow != null)
                            {
                                decisionWindow.CancelButton.onClick.Invoke();
                            }
                            else if (daySummaryWindow != null)
                            {
                                daySummaryWindow.CloseWindowClick();
                            }
                            else
                            {
                                UiWindowBastion.CloseWindow();
                            }
                        }
                        else if (_registredWindows.Count > 0)
                        {
                            // The last registered window is treated as the one on top.
                            UiBaseWindow topWindow = _registredWindows[_registredWindows.Count - 1];

                            if (!topWindow.BlockEscapeButton)
                            {
                                topWindow.CloseWindow(topWindow.GetCharacter());
                            }
                        }
                        else
                        {
                            // With no window registered, the pause key opens the game menu and
                            // plays a click.
                            StaticTagFinder.WindowsManager.UiWindowGameMenu.GameMenuClick();
                            StaticTagFinder.AudioController.PlayCommonButtonClickSoundEffect();
                        }
                    }
                    else
                    {
                        StaticTagFinder.BuildingController.StopBuilding();
                    }
                }
                else if (Input.GetKeyDown(KeyCode.Return))
                {
                    // Enter and Backspace are checked only in frames where the pause key branch
                    // did not run.
                    InvokeEnterPressedEvents();
                }
                else if (Input.GetKeyDown(KeyCode.Backspace) && UiTutorial.IsWindowOpen() && UiTutorial.BackButton.gameObject.activeSelf)
                {
                    UiTutorial.BackButton.onClick.Invoke();
                }
            }
            else
            {
                if (SiegeInput.GetKeyUp(SiegeKeyCode.Pause))
                {
                    // In the main menu, an open decision window takes the pause key first.
                    // Otherwise the keybinds panel is cancelled before the options window itself.
                    UiWindowDecision decisionWindow = _registredWindows.Find(x => x is UiWindowDecision) as UiWindowDecision;

                    if (decisionWindow == null)
                    {
                        if (UiWindowGameOptions.IsWindowOpen())
                        {
                            UiOptionsKeybindsManager keybindsWindow = UiWindowGameOptions.UiOptionsKeybindsManager;

                            if (keybindsWindow.gameObject.activeSelf)
                            {
                                keybindsWindow.Cancel();
                            }
                            else
                            {
                                UiWindowGameOptions.Cancel();
                            }
                        }
                    }
                    else
                    {
                        decisionWindow.CancelButton.onClick.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// An open tutorial takes Enter on its own. Otherwise windows are asked from the last
        /// registered to the first until one returns true.
        /// </summary>
        private void InvokeEnterPressedEvents()
        {
            if (UiTutorial.IsWindowOpen())
            {
                UiTutorial.OnEnterPressed();
            }
            else
            {
                // i-- > 0 starts at Count - 1 and finishes after index 0. An empty list skips the
                // loop.
                for (int i = _registredWindows.Count; i-- > 0;)
                {
                    if (_registredWindows[i].OnEnterPressed()) break;
                }
            }
        }

        /// <summary>
        /// While a tutorial is open, the pause key works only if the done-tutorials window was open
        /// when the tutorial started. Otherwise it is refused during an expedition or a running
        /// fade, and while night choices are open unless the item manage window is also open.
        /// </summary>
        private bool CanUseEscapeButtonToCloseWindows()
        {
            if (UiTutorial.IsWindowOpen())
            {
                return UiTutorial.WasDoneTutorialsWindowOpenWhenTutorialStarted;
            }

            return !ExpeditionMode
                && !StaticTagFinder.FadeController.IsFadeRunning()
                && (!UiWindowNightChoices.IsWindowOpen() || UiWindowItemManage.IsWindowOpen());
        }

        private void OnDestroy()
        {
            UiBaseWindow.OnWindowOpened -= RegisterWindow;
            UiBaseWindow.OnWindowClosed -= UnregisterWindow;
        }

        /// <summary>
        /// Skips null entries. Every registered window gets the same pair, including one that was
        /// just opened.
        /// </summary>
        public void SetAssociatedCharactersForCurrentWindows(Character character, Character previousCharacter)
        {
            for (int i = 0; i < _registredWindows.Count; i++)
            {
                if (_registredWindows[i] != null)
                {
                    _registredWindows[i].SetCharacters(character, previousCharacter);
                }
            }
        }

        public bool IsAnyWindowOpen()
        {
            for (int i = 0; i < _registredWindows.Count; i++)
            {
                if (_registredWindows[i].IsWindowOpen())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hands out the live list instance, so the caller sees later registrations and removals.
        /// </summary>
        public bool IsAnyWindowOpen(out List<UiBaseWindow> windows)
        {
            windows = _registredWindows;

            return IsAnyWindowOpen();
        }

        /// <summary>
        /// Contains keeps a reopened window from being listed twice, but it does not move that
        /// window to the top.
        /// </summary>
        public void RegisterWindow(UiBaseWindow window)
        {
            if (!_registredWindows.Contains(window))
            {
                _registredWindows.Add(window);
            }

            if (!window.IsInMainMenu)
            {
                // After an add the count is at least 1, so outside the main menu registration
                // always makes the work button non-interactable.
                UiManager.Instance.UiCharacterPanel.UiCharacterPortrait.SetWorkButtonInteractable(_registredWindows.Count == 0);
            }
        }

        /// <summary>
        /// Walks backwards because each close raises OnWindowClosed and removes that window, which
        /// would shift the unvisited entries in a forward loop.
        /// </summary>
        public void CloseAllWindows()
        {
            for (int i = _registredWindows.Count - 1; i >= 0; i--)
            {
                _registredWindows[i].CloseWindow(_registredWindows[i].GetCharacter());
            }
        }

        private void UnregisterWindow(UiBaseWindow window)
        {
            if (_registredWindows.Contains(window))
            {
                _registredWindows.Remove(window);
            }

            if (!window.IsInMainMenu)
            {
                // The work button becomes interactable again once the last window is removed.
                UiManager.Instance.UiCharacterPanel.UiCharacterPortrait.SetWorkButtonInteractable(_registredWindows.Count == 0);
            }
        }

        private bool IsExpeditionModeOn()
        {
            InventoryManager onv = StaticTagFinder.InventoryManager;

            // An expedition or an active expedition event counts as expedition mode, and this
            // blocks the pause key in CanUseEscapeButtonToCloseWindows.
            if (onv.IsOnExpedition || StaticTagFinder.UiExpeditionEventManager.IsActive)
            {
                return true;
            }

            return false;
        }

        public bool IsAnyWindowPausingTheGame()
        {
            for (int i = 0; i < _registredWindows.Count; i++)
            {
                if (_registredWindows[i].ShouldWindowPauseGame)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Recomputes the screen treatment from scratch. The pause background is hidden first. With
        /// any window open, the HUD extras are hidden and one background is chosen: HUD-blocking
        /// windows take priority, then between-inventory windows, otherwise the background goes
        /// under the equipment. No background is shown while a day summary is registered.
        /// </summary>
        public void UpdateBlurAndGrayOutScreen()
        {
            if (IsInMainMenu)
            {
                return;
            }

            UiManager.Instance.HidePauseBackground();

            if (IsAnyWindowOpen())
            {
                HideObjectsOnWindowOpened();

                if (!IsThereWindowWithOwnBlurAndGrayScreen())
                {
                    if (IsAnyWindowOverEquipmentAndHud())
                    {
                        UiManager.Instance.ShowPauseBackgroundOverHudAndEquipment();
                    }
                    else if (ShouldGrayOutBetweenInventories())
                    {
                        UiManager.Instance.ShowPauseBackgroundBetweenInventories();
                    }
                    else
                    {
                        UiManager.Instance.ShowPauseBackgroundUnderEquipment();
                    }
                }
            }
        }

        private bool IsThereWindowWithOwnBlurAndGrayScreen()
        {
            return _registredWindows.Exists(x => x is UiWindowDaySummary);
        }

        private void HideObjectsOnWindowOpened()
        {
            UiManager.Instance.SpeechBubblesHolder.gameObject.SetActive(false);
            UiManager.Instance.UiCharactersProgressBarsHolder.SetActive(false);
            UiManager.Instance.ObjectButtonsHolder.SetActive(false);
            UiManager.Instance.BuildingHealthBarsHolder.gameObject.SetActive(false);
            // Depth of field stays on unless one of the window types listed in
            // ShouldEnableDefaultBlur is registered.
            StaticTagFinder.PostProcessBehaviour.profile.depthOfField.enabled = ShouldEnableDefaultBlur();
            UiManager.Instance.UiItemContextMenu.ForceHide();
        }

        private bool ShouldEnableDefaultBlur()
        {
            return !_registredWindows.Exists(x => x is UiWindowDaySummary || x is UiWindowGameMenu || x is UiOptions || x is UiWindowDoneTutorials);
        }

        /// <summary>
        /// True only when exactly one window is registered and it is the common inventory.
        /// </summary>
        public bool IsOnlyCommonInventoryOpened()
        {
            return _registredWindows.Count == 1 && _registredWindows[0] is UiWindowCommonInventory;
        }

        /// <summary>
        /// excludeWindow leaves one window out of the check. Null entries are skipped.
        /// </summary>
        public bool IsAnyWindowOpenedWithCommonInventory(UiBaseWindow excludeWindow = null)
        {
            for (int i = 0; i < _registredWindows.Count; i++)
            {
                UiBaseWindow window = _registredWindows[i];

                if (window != null && window != excludeWindow && window.OpenCommonInventory)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsAnyWindowOverEquipmentAndHud()
        {
            for (int i = 0; i < _registredWindows.Count; i++)
            {
                if (_registredWindows[i].BlockCharactersHud)
                {
                    return true;
                }
            }

            return false;
        }

        private bool ShouldGrayOutBetweenInventories()
        {
            for (int i = 0; i < _registredWindows.Count; i++)
            {
                if (_registredWindows[i].ShouldPauseBetweenInventories)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
