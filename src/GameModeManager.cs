/*
 * Tracks the current and previous game mode as bit flags and runs callbacks when the mode changes.
 * Callers register BooleanAction entries per mode. ChangeGameMode records the old mode, calls the
 * old mode's entries with false and the new mode's entries with true, sets up UI for a few exact
 * modes, picks music and finally raises OnGameModeChanged. A request for TEXT_EVENT is first
 * rewritten to a castle or scavenge variant based on the current mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for managing game modes.
/// </summary>
public class GameModeManager : MonoBehaviour
{
    public event Action<GameMode> OnGameModeChanged;

    #region Data

    public AudioListener CamerAudioListenerReference;

    private GameMode actualMode_ = GameMode.Castle;
    private GameMode previousMode_ = GameMode.Castle;

    private Dictionary<GameMode, List<BooleanAction>> _gameModeChangedActions =
        new Dictionary<GameMode, List<BooleanAction>>();

    #endregion

    /// <summary>
    /// Bitwise test: true if the current mode shares any bit with the argument, so a combined value
    /// checks for any of its parts, and a zero value is always false.
    /// </summary>
    public bool CheckIfGameModeIs(GameMode gameMode)
    {
        // Return if in actualMode exist gameMode
        return ((ActualMode & gameMode) != 0);
    }

    public bool CheckIfGameModeWas(GameMode gameMode)
    {
        // Return if in previousMode exist gameMode
        return ((PreviousMode & gameMode) != 0);
    }

    

    public void Start()
    {
        CamerAudioListenerReference = StaticTagFinder.CameraSystem.GetComponent<AudioListener>();
    }

    public GameMode ActualMode
    {
        get { return actualMode_; }
        set
        {
            // Each assignment is logged; the PreviousMode setter logs nothing.
            Debug.LogFormat("Set ActualMode from <color=red>{0}</color> to <color=green>{1}</color>",actualMode_,value);
            actualMode_ = value;
        }
    }

    public GameMode PreviousMode
    {
        get { return previousMode_; }
        set { previousMode_ = value; }
    }

    public BooleanAction RegisterGameModeChangedAction(GameMode mode, bool state, Action action,
        params GameMode[] previousGameModes)
    {
        // Lists are created lazily per mode; registering the same action twice adds two entries.
        if (!_gameModeChangedActions.ContainsKey(mode))
        {
            _gameModeChangedActions.Add(mode, new List<BooleanAction>());
        }

        BooleanAction booleanAction = new BooleanAction(state, action, previousGameModes);
        _gameModeChangedActions[mode].Add(booleanAction);
        // The returned handle, together with the same mode, is what
        // UnRegisterGameModeChangedAction needs.
        return booleanAction;
    }

    public void UnRegisterGameModeChangedAction(GameMode mode, BooleanAction action)
    {
        // An unknown mode or an entry not in the list is ignored.
        if (_gameModeChangedActions.ContainsKey(mode))
        {
            _gameModeChangedActions[mode].Remove(action);
        }
    }

    public void CallActions(GameMode mode, bool state)
    {
        // Lookup uses the exact mode value, not the bitwise test, so entries under a combined mode
        // run only when that exact value is passed.
        if (_gameModeChangedActions.ContainsKey(mode))
        {
            List<BooleanAction> actions = _gameModeChangedActions[mode];
            for (int i = 0; i < actions.Count; i++)
            {
                // Each entry gets the state and PreviousMode, so PreviousMode must be set before
                // this is called.
                actions[i].TryCallAction(state, PreviousMode);
            }
        }
    }

    /// <summary>
    /// Change game mode.
    /// </summary>
    public void ChangeGameMode(GameMode mode, bool forceChangeMusic = false)
    {
        // This comparison uses the requested mode, before the TEXT_EVENT rewrite below.
        if (mode == ActualMode)
            return;

        if (mode == GameMode.TEXT_EVENT)
        {
            // If the current mode has the SCAVENGE bit, TEXT_EVENT becomes ScavengeTextEvent;
            // otherwise, with the CASTLE bit, it becomes CastleTextEvent; with neither bit it
            // stays TEXT_EVENT.
            if ((ActualMode & GameMode.SCAVENGE) != 0)
                mode = GameMode.ScavengeTextEvent;
            else if ((ActualMode & GameMode.CASTLE) != 0)
                mode = GameMode.CastleTextEvent;
        }

        PreviousMode = ActualMode;
        ActualMode = mode;
        Debug.Log("Game mode changed from: " + PreviousMode + " to " + ActualMode + " " + Time.time);
        // Leaving actions run before entering ones, and both see the mode just left as
        // PreviousMode.
        CallActions(PreviousMode, false);
        CallActions(ActualMode, true);

        // Only these exact values get UI setup; any other mode skips it.
        switch (ActualMode)
        {
            case GameMode.Castle:
                SetBaseMode();
                break;
            case GameMode.PlacingBuilding:
                SetBuildingMode();
                break;
            case GameMode.NightChoices:
                SetNightChoicesMode();
                break;
            case GameMode.Scavenge:
                SetExplorationMode();
                break;
            case GameMode.PreparingDefence:
                SetPreparringToAttackMode();
                break;
        }
        
        // Music follows the final mode after UI setup; forceChangeMusic is passed through
        // unchanged.
        StaticTagFinder.AudioController.PlayMusicBasedOnGameMode(ActualMode, forceChangeMusic);

        // Subscribers are told last, after actions, UI and music.
        if (OnGameModeChanged != null)
            OnGameModeChanged(ActualMode);
    }

    public bool IsPreparingOrOnExpedition()
    {
        // True when the current mode shares any bit with TEXT_EVENT.
        return (ActualMode & GameMode.TEXT_EVENT) != 0; 
    }

    private void SetBaseMode()
    {
        UiManager.Instance.ObjectButtonsHolder.SetActive(true);
        UiManager.Instance.UiCharactersProgressBarsHolder.SetActive(true);
        UiManager.Instance.SpeechBubblesHolder.gameObject.SetActive(true);
        UiManager.Instance.BuildingHealthBarsHolder.gameObject.SetActive(true);
        UiManager.Instance.InventoryAndCharacterPanelSetActive(true);
        StaticTagFinder.GlobalEventController.UiWeather.Show(true);
        UiManager.Instance.UiCharacterInventory.gameObject.SetActive(true);

        ChangeGlobalActivityStateOfOurCharactersBecauseOfModeChanged();
    }

    private void SetBuildingMode()
    {
    }

    private void SetNightChoicesMode()
    {
    }

    private void SetExplorationMode()
    {
    }

    private void SetExpeditionMode() // Need to be used when user separate character for expedition
    {
        UiManager.Instance.UiCharacterInventory.gameObject.SetActive(false);
    }

    private void SetPreparringToAttackMode()
    {
        UiManager.Instance.InventoryAndCharacterPanelSetActive(false);
        UiManager.Instance.MenuButton.interactable = false;
        TimeController.StopTime();
    }

    private void ChangeGlobalActivityStateOfOurCharactersBecauseOfModeChanged()
    {
       // Every playable character re-evaluates its activity for the new mode.
       var characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
       
       for (int i = 0; i < characters.Count; i++)
       {
           characters[i].Action.ChangeActivityTypeOnSceneChange();           
       }
    }
}
