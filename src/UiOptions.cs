/*
 * Runs the options window. It clones the current settings into a cancel snapshot and a working
 * copy, pushes the working copy into the Graphics, Sound and Other panels, and receives their
 * edits through SetSettingValue. Volume edits are also sent to GameSettingsManager at once, while
 * the other fields wait for Apply. Apply, Cancel and Revert commit, restore or reset the settings
 * through GameSettingsManager, asking for confirmation where the code shows it, and closing the
 * window always restores the cancel snapshot.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Elvivia.Windows;
using UnityEngine.Audio;
using System.Runtime.CompilerServices;

public class UiOptions : UiBaseWindow
{
    public UiGraphicsOptions Graphics;
    public UiSoundOptions Sound;
    public UiOtherOptions Other;
    public GameObject Holder;
    public GameObject KeyBindsHolder;
    public GameObject Blur;

    public UiOptionsKeybindsManager UiOptionsKeybindsManager;

    public event Action OnOptionsClosed;

    public bool AnyChangeWasMade
    {
        get;
        private set;
    }

    /// <summary>
    /// _initialGameSettings is what Cancel and closing restore, _localGameSettings receives the
    /// edits, and _applySettings is the copy taken when Apply is pressed.
    /// </summary>
    GameSettings _initialGameSettings;
    GameSettings _localGameSettings;
    GameSettings _applySettings;

    void Awake()
    {
        // A second instance destroys itself before registering Init, so only the first one drives
        // the panels.
        if (FindObjectsOfType<UiOptions>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }
        GameSettingsManager.AddOrInvokePostLoadingAction(Init);
    }

    void Init()
    {
        Graphics.Init(this, GameSettingsManager.GameSettings);
        Sound.Init(this, GameSettingsManager.GameSettings);
        Other.Init(this, GameSettingsManager.GameSettings);
    }

    void UpdateSettings()
    {
        // Two separate clones are taken, so editing the working copy never changes the cancel
        // snapshot.
        _initialGameSettings = GameSettingsManager.GameSettings.Clone();
        _localGameSettings = GameSettingsManager.GameSettings.Clone();
        
        Graphics.UpdateValues(_localGameSettings);
        Sound.UpdateValues(_localGameSettings);
        Other.UpdateValues(_localGameSettings);
    }

    public void SetSettingValue(SettingType settingType, object value)
    {
        switch (settingType)
        {
            case SettingType.SelectedPreset:
                _localGameSettings.SelectedPreset = (OptionsPreset)value;
                break;
            case SettingType.MasterVolume:
                _localGameSettings.MasterVolume = (int)value;
                
                // Volume values also go to GameSettingsManager right away, as text.
                GameSettingsManager.SetSettingValue(settingType, value.ToString());
                break;
            case SettingType.MusicVolume:
                _localGameSettings.MusicVolume = (int)value;
                
                GameSettingsManager.SetSettingValue(settingType, value.ToString());

                break;
            case SettingType.SfxVolume:
                _localGameSettings.SfxVolume = (int)value;
                
                GameSettingsManager.SetSettingValue(settingType, value.ToString());
                break;
            case SettingType.Resolution:
                _localGameSettings.Resolution = ((string)value).GetResolutionVector();
                break;
            case SettingType.Fullscreen:
                _localGameSettings.Fullscreen = (bool)value;
                break;
            case SettingType.Language:
                // Language is not a GameSettings field. It goes straight to LanguageManager
                // instead of into the working copy.
                LanguageManager.ChangeLanguage((Languages)value);
                break;
            case SettingType.VSync:
                _localGameSettings.VSync = (bool)value;
                break;
            default:
                break;
        }
        
        // Set for every call, including a repeated value or an unhandled setting type.
        AnyChangeWasMade = true;
    }

    public void Apply()
    {
        if (AnyChangeWasMade)
        {
            // Copied at Apply time, so edits made while the confirmation dialog is open do not
            // change what gets committed.
            _applySettings = _localGameSettings.Clone();

            StaticTagFinder.UiWindowDecision.Init(() =>
            {
                GameSettingsManager.SetNewGameSettings(_applySettings.Clone());
                Debug.LogError($"INFORMATIONAL LOG Trying to update settings via UiWindowDecision.Init");
                // The snapshots must be refreshed before CloseWindow, because CloseThisWindow
                // calls FinalizeCancel. With _initialGameSettings now equal to the applied values,
                // that restore keeps them.
                UpdateSettings();
                CloseWindow(null, true);
            }, "GuiOptionsApplyConfirmation", null, this);
        }
        else
        {
            CloseWindow(null, true);
        }
    }

    public void Cancel()
    {
        if (AnyChangeWasMade)
        {
            StaticTagFinder.UiWindowDecision.Init(() =>
            {
                FinalizeCancel();
                CloseWindow(null, true);
            }, "GuiOptionsCancelConfirmation", null, this);
        }
        else
        {
            FinalizeCancel();
            CloseWindow(null, true);
        }
    }

    void FinalizeCancel()
    {
        GameSettingsManager.SetNewGameSettings(_initialGameSettings.Clone());
        UpdateSettings();
    }

    public void Revert()
    {
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            // Defaults are the High preset, the widest resolution, volumes at 10, fullscreen on
            // and VSync off. They take effect when the dialog is confirmed, without Apply.
            GameSettingsManager.SetNewGameSettings(new GameSettings());
            UpdateSettings();
        }, "GuiOptionsResetConfirmation", null, this);
    }

    public void ResetTutorials()
    {
        TutorialsManager.ResetTutorial();
    }

    protected override void CloseThisWindow(Character character)
    {
        // Closing discards any edits that were not applied by restoring the snapshot taken when
        // the window opened.
        FinalizeCancel();
        Holder.SetActive(false);
        KeyBindsHolder.SetActive(false);
        Blur.SetActive(false);

        OnOptionsClosed?.Invoke();
        UiWindowDecision.ForceCloseWindow();
    }

    protected override void OpenThisWindow(Character Character)
    {
        
        transform.SetAsLastSibling();

        // The blur backdrop is shown only in the scene named "SiegeMainScene".
        bool scenMain = SceneManager.GetActiveScene().name == "SiegeMainScene";
        Blur.SetActive(scenMain);
        // A decision window reopens the window it was asked from when it closes; a window still
        // showing keeps its edits and its cancel snapshot.
        bool alreadyShown = Holder.activeSelf;
        Holder.SetActive(true);
        KeyBindsHolder.SetActive(false);
        if (alreadyShown)
        {
            return;
        }

        // Fresh snapshots and a cleared change flag happen only when the window was not already
        // showing.
        GameSettingsManager.AddOrInvokePostLoadingAction(UpdateSettings);

        AnyChangeWasMade = false;
    }

    public void OpenKeybinds()
    {
        Holder.SetActive(false);
        KeyBindsHolder.SetActive(true);
    }

    protected override void RefreshThisWindow()
    {
        
    }

    public void FixResolution()
    {
        StartCoroutine(FixResolutionC());
    }

    IEnumerator FixResolutionC()
    {
        // Waits two end-of-frame points before reading the current resolution.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // A ratio below MinRatio forces the height to width / 1.6 and keeps the fullscreen flag.
        // For example, 1280x1024 (1.25) becomes 1280x800.
        float ratio = Screen.currentResolution.width / (float)Screen.currentResolution.height;
        int resX = Screen.currentResolution.width;
        if (ratio < Resolutions.MinRatio)
        {
            int expectedVal = (int)(resX / Resolutions.DefaultRatio);
            UnityEngine.Debug.LogFormat("Ratio was: {0}, res: {1}, forcing {2}x{3}", ratio, Screen.currentResolution, resX, expectedVal);
            Screen.SetResolution(resX, expectedVal, Screen.fullScreen);
        }
    }
}
