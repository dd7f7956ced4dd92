/*
 * Hosts the options window with sound, graphics and controls tabs. Start wires each tab button to
 * ChangeTab and subscribes the Init of every UiOptionsTab to OnTabChanged, so a tab change is
 * broadcast to every tab along with the chosen tab. OnEnable resets to no tab and refreshes the
 * translated labels each time the window is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Elvivia.Windows;

public class UiWindowGameOptions : UiBaseWindow
{
    public Button SoundButton;
    public Button GraphicsButton;
    public Button ControlsButton;
    public Button CancelButton;

    public Text InfoText;
    public Text Cancel;
    public Text Controls;
    public Text Reset;

    public Text ControlsSave;

    public Text Graphics;

    public Text Sound;
    public Text MusicVolume;
    public Text EffectsVolume;

    public Text SoundSave;

    public List<UiOptionsTab> UiOptionsTab;

    public event Action<OptionsTab> OnTabChanged;

    /// <summary>
    /// Only ChangeTab sets this, and only when OnTabChanged has subscribers.
    /// </summary>
    OptionsTab _currentTab;

    private void Start()
    {
        SoundButton.onClick.RemoveAllListeners();
        SoundButton.onClick.AddListener(delegate {
            ChangeTab(OptionsTab.Sound);
        });

        GraphicsButton.onClick.RemoveAllListeners();
        GraphicsButton.onClick.AddListener(delegate {
            ChangeTab(OptionsTab.Graphics);
        });

        ControlsButton.onClick.RemoveAllListeners();
        ControlsButton.onClick.AddListener(delegate {
            ChangeTab(OptionsTab.Controls);
        });
        InitOptionsTabs();
        Type = UiSelectableType;
        SubscribeToDisabler();
    }

    private void OnEnable()
    {
        // On the first enable this runs before Start has subscribed the tabs, so OnTabChanged is
        // null and the call does nothing; later enables reset every tab to None.
        ChangeTab(OptionsTab.None);

        InfoText.text = LanguageManager.Translate("GuiInfoText");
        Cancel.text = LanguageManager.Translate("GuiCancel");
        Controls.text = LanguageManager.Translate("GuiControls");
        Reset.text = LanguageManager.Translate("GuiReset");

        ControlsSave.text = LanguageManager.Translate("GuiApply");

        Graphics.text = LanguageManager.Translate("GuiOptionsVideoHeader");

        Sound.text = LanguageManager.Translate("GuiOptionsAudioHeader");
        MusicVolume.text = LanguageManager.Translate("GuiOptionsAudioMusicVolume");
        EffectsVolume.text = LanguageManager.Translate("GuiOptionsAudioEffectsVolume");

        SoundSave.text = LanguageManager.Translate("GuiApply");
    }

    private void OnDestroy()
    {
        UnubsribeFromDisabler();
    }

    protected override void CloseThisWindow(Character character)
    {
        WantToBeActive = false;
        ChangeActivity();
    }

    protected override void OpenThisWindow(Character Character)
    {
        WantToBeActive = true;
        ChangeActivity();
    }

    protected override void RefreshThisWindow()
    {
    }

    public void CancelClick()
    {
        CloseWindow();

    }

    public T GetOptionsTab<T>()
    {
        for (int i = 0; i < UiOptionsTab.Count; i++)
        {
            // Returns the first tab whose instance is assignable to T.
            if (UiOptionsTab[i] is T)
            {
                return (T)Convert.ChangeType(UiOptionsTab[i], typeof(T));
            }
        }

        // With no match, the element at index 1 is converted instead.
        return (T)Convert.ChangeType(UiOptionsTab[1], typeof(T));
    }

    public void ChangeTab(OptionsTab tab)
    {
        // With no subscribers nothing changes, including the info text and _currentTab.
        if (OnTabChanged != null)
        {
            OnTabChanged(tab);
            SetInfoText(string.Empty);
            _currentTab = tab;
        }
    }

    public void SetInfoText(string text)
    {
        InfoText.text = text;
    }

    private void InitOptionsTabs()
    {
        for (int i = 0; i < UiOptionsTab.Count; i++)
        {
            // Start runs once per component, so each tab's Init is added only once.
            OnTabChanged += UiOptionsTab[i].Init;
        }
    }
}
