/*
 * Lists the key binding buttons of the controls tab and keeps them in step with ControlsManager.
 * Buttons refresh when this tab is shown or when one key changes. Saving writes the bindings and
 * the settings file, and reset restores defaults and raises OnControlsReset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UiControlsOptions : UiOptionsTab
{
    public List<UiControlsButton> UiButtons = new List<UiControlsButton>();

    public event Action OnControlsReset;

    public void SaveControlsClick()
    {
        StaticTagFinder.ControlsManager.SaveKeys(); 
        GameSettingsManager.SaveSettingsToFile();
    }

    public override void Init(OptionsTab tab)
    {
        base.Init(tab);

        // base.Init has already shown or hidden the tab; buttons refresh only when this tab became
        // the visible one.
        if (tab == Tab)
        {
            for (int i = 0; i < UiButtons.Count; i++)
            {
                UiButtons[i].Refresh();
            }
        }
    }

    public void ResetControlsClick()
    {
        StaticTagFinder.ControlsManager.RestoreDefaults();
        OnControlsReset?.Invoke();
    }

    public void RefreshButtonWithSiegeKey(SiegeKeyCode siegeKeyCode)
    {
        for (int i = 0; i < UiButtons.Count; i++)
        {
            // Every button bound to the key is refreshed, not just the first match.
            if (UiButtons[i].SiegeKeyCode == siegeKeyCode)
            {
                UiButtons[i].Refresh();
            }
        }
    }
}
