/*
 * Runs a developer console and debug hotkeys, active in the editor or when the console
 * command-line argument is given. Each frame Update reads keys: backquote and Escape toggle or
 * close the panel, and Enter sends the typed text to ConsoleController and appends the result to
 * the log text. The arrow keys walk a wrap-around history of sent commands, and Tab appends the
 * controller's command suggestions. A second block maps single letter keys to canned commands or
 * direct scene changes while the panel is hidden. Panel events focus the input field on open and
 * clear it on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiConsole : MonoBehaviour
    {
        public InputField InputField;
        public Text OldMessageRef;
        public UiConsolePanel Panel;
        public bool Debug;

        /// <summary>
        /// Typed and hotkey commands all go through this one controller; a null or empty result is
        /// printed as success.
        /// </summary>
        private ConsoleController _controller = new ConsoleController();

        private List<string> _commandsUsed = new List<string>();
        /// <summary>
        /// History index: -1 before anything is sent, and Count right after each send, so it may
        /// sit one past the last entry.
        /// </summary>
        private int _lastArrowIndex = -1;

        private void Start()
        {
            Panel.OnPanelEnabled += delegate
            {
                // Invoke finds the method by its name string, so renaming DelayedCall stops the
                // focus without any compile error.
                Invoke("DelayedCall", 0.3f);
            };

            Panel.OnPanelDisabled += delegate
            {
                InputField.text = string.Empty;
            };

            if (CommandLineArgs.HasArg(CommandLineArgs.Console))
            {
                UnityEngine.Debug.Log("Command console enabled.");
            }
        }

        private void DelayedCall()
        {
            InputField.ActivateInputField();
        }

        private void Update()
        {
            if (Application.isEditor || CommandLineArgs.HasArg(CommandLineArgs.Console))
            {
                if (Input.GetKeyDown(KeyCode.BackQuote))
                {
                    Panel.ChangeState();
                }

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    Panel.SetState(false);
                }

                // Empty input is ignored, and the command is stored in history before it runs, so
                // a failing command can still be recalled.
                if (Input.GetKeyDown(KeyCode.Return) && Panel.IsActive && !InputField.text.Equals(String.Empty))
                {
                    AddCommandToLastUsed();

                    ProcessAndPrintText();

                    InputField.text = String.Empty;
                    InputField.ActivateInputField();
                }

                if (Input.GetKeyDown(KeyCode.UpArrow) && Panel.IsActive && _commandsUsed.Count > 0)
                {
                    // Up steps back and wraps to the newest entry: with three commands, index 0
                    // becomes 2.
                    if (_lastArrowIndex - 1 >= 0)
                    {
                        _lastArrowIndex--;
                    }
                    else
                    {
                        _lastArrowIndex = _commandsUsed.Count - 1;
                    }

                    ShowLastCommand();
                }

                if (Input.GetKeyDown(KeyCode.DownArrow) && Panel.IsActive && _commandsUsed.Count > 0)
                {
                    // Down steps forward and wraps to the oldest: with three commands, index 2
                    // becomes 0.
                    if (_lastArrowIndex + 1 >= _commandsUsed.Count)
                    {
                        _lastArrowIndex = 0;
                    }
                    else
                    {
                        _lastArrowIndex++;
                    }

                    ShowLastCommand();
                }

                if (Input.GetKeyDown(KeyCode.Tab) && Panel.IsActive)
                {
                    // Only the log gets the suggestions for the current text; the input field
                    // itself is left unchanged.
                    OldMessageRef.text += string.Format("{0}\n", _controller.GetAvailableCommands(InputField.text));                  
                }
            }

            // && binds tighter than ||, so this runs when keyboard debugs are on in the editor, or
            // when the console argument is given and keyboard debugs are off; unlike the block
            // above, the panel's state does not gate entry.
            if (_controller.EnableKeyboardDebugs && Application.isEditor || CommandLineArgs.HasArg(CommandLineArgs.Console) && !_controller.EnableKeyboardDebugs)
            {
                // Hotkeys test the panel component's own GameObject, not Panel.IsActive, which
                // reads the child panel object that SetState toggles.
                if (Input.GetKeyDown(KeyCode.K) && !Panel.gameObject.activeSelf)
                {
                    _controller.ForwardCommand("c_tp");
                }

                if (Input.GetKeyDown(KeyCode.G) && !Panel.gameObject.activeSelf)
                {
                    _controller.ForwardCommand("c_god true");
                }

                if (Input.GetKeyDown(KeyCode.C) && !Panel.gameObject.activeSelf)
                {
                    _controller.ForwardCommand("ch_stat");
                }

                if (Input.GetKeyDown(KeyCode.N) && !Panel.gameObject.activeSelf)
                {
                    // Outside scavenge the clock is set to 21:45 and first-day time passing is
                    // unlocked; in scavenge it jumps to 22:02 from hour 22 on, to 0 at hour 6 or
                    // earlier, and does nothing for hours in between.
                    if (!StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
                    {
                        _controller.ForwardCommand("ch_time hour 21 45");
                        StaticTagFinder.CoreLoop.DebugUnlockFirstDayTimePassing();
                    }
                    else
                    if (Castle.Hour >= 22)
                    {
                        _controller.ForwardCommand("ch_time hour 22 02");
                    }
                    else
                    if (Castle.Hour <= 6)
                    {
                        _controller.ForwardCommand("ch_time hour 0");
                    }
                }

                if (Input.GetKeyDown(KeyCode.F) && !Panel.gameObject.activeSelf)
                {
                    _controller.ForwardCommand("debugai");
                }

                if (Input.GetKeyDown(KeyCode.P) && !Panel.gameObject.activeSelf)
                {
                    StaticTagFinder.FowManager.FowVisualActive = false;
                    UnityEngine.Debug.Log("Command console: Fow disabled.");
                }

                if (Input.GetKeyDown(KeyCode.O) && !Panel.gameObject.activeSelf)
                {
                    StaticTagFinder.UnitsManager.SelectedCharacter.Action.NavMeshAgent.Warp(new Vector3(1398, 429, 1508));
                    // Every DemolishObject whose GameObject name contains the rummage obstacle
                    // prefab name is destroyed, wherever it sits in the scene.
                    DemolishObject[] objs = FindObjectsOfType<DemolishObject>();
                    for (int i = 0; i < objs.Length; i++)
                    {
                        if (objs[i].name.Contains("Prefab_RummageObstacle"))
                        {
                            Destroy(objs[i].gameObject);
                        }
                    }

                    UnityEngine.Debug.Log("Command console: character teleported and rummage destroyed.");
                }

                if (Input.GetKeyDown(KeyCode.U) && !Panel.gameObject.activeSelf)
                {
                    StaticTagFinder.UnitsManager.SelectedCharacter.Action.NavMeshAgent.Warp(new Vector3(1835.0f, 303.4f, 2790.0f));

                    UnityEngine.Debug.Log("Command console: character teleported.");
                }

                if (Input.GetKeyDown(KeyCode.B) && !Panel.gameObject.activeSelf)
                {
                    _controller.ForwardCommand("debugnavmesh");
                }
            }
        }

        public void TryResetDebugEnemyAi()
        {
            _controller.ResetDebugAi();
        }

        private void OnGUI()
        {
            if (Debug && GUILayout.Button("Open console"))
            {
                Panel.ChangeState();
            }
        }

        private void ShowLastCommand()
        {
            // Needs a non-empty history and an in-range index, which the arrow handling ensures
            // before it calls. The caret is moved to the end so typing continues after the
            // recalled text.
            string commandText = _commandsUsed[_lastArrowIndex];
            InputField.text = commandText;
            InputField.caretPosition = commandText.Length;
        }

        private void AddCommandToLastUsed()
        {
            if (!InputField.text.Equals(String.Empty))
            {
                _commandsUsed.Add(InputField.text);

                // One past the end, so the next Up lands on the newest command (Count - 1) and the
                // next Down wraps to entry 0.
                _lastArrowIndex = _commandsUsed.Count;
            }
        }

        private void ProcessAndPrintText()
        {
            string error = _controller.ForwardCommand(InputField.text);
            // Each log line echoes the command followed by its error text or "success.".
            OldMessageRef.text += string.Format("{0} : {1}\n", InputField.text, string.IsNullOrEmpty(error) ? "success." : error);
        }
    }
