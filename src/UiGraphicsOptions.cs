/*
 * Fills the graphics controls (resolution, quality preset, display mode, vertical sync) from a
 * settings object and forwards the user's choices to the options window through
 * _options.SetSettingValue. SetupCore builds the option lists and binds the handlers, while
 * UpdateCore only moves the selections to match new settings. Each handler returns early while
 * _hardValueSet is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UiGraphicsOptions : UiOptionsCategory
{
    public UiDropdown Preset;
    public UiDropdown Resolution;
    public UiDropdown DisplayMode;
    public Toggle VSyncToggle;

    /// <summary>
    /// A dropdown index is a position in these lists, so each handler reads back the value from the
    /// same list that was passed to SetDropdown.
    /// </summary>
    private List<string> _resolutions = new List<string>();
    private List<Pair<string, OptionsPreset>> _presets = new List<Pair<string, OptionsPreset>>();
    private List<Pair<string, bool>> _displayMode = new List<Pair<string, bool>>();

    protected override void SetupCore(GameSettings gameSettings)
    {
        foreach (var pair in Resolutions.ResolutionsDict)
        {
            // Only resolutions that reach the minimum size are offered.
            if (pair.Value.Second)
            {
                _resolutions.Add(pair.Key);
            }
        }

        foreach (OptionsPreset value in Enum.GetValues(typeof(OptionsPreset)))
        {
            // Custom never gets an entry, so FindIndex returns -1 when the current preset is
            // Custom.
            if (value != OptionsPreset.Custom)
            {
                // The label is a translation tag, e.g. "GuiOptionsVideoQualityHigh".
                Pair<string, OptionsPreset> preset = new Pair<string, OptionsPreset>("GuiOptionsVideoQuality" + value.ToString(), value);
                _presets.Add(preset);
            }
        }

        // A saved resolution that is not in the list, such as one below the minimum size, is
        // appended so the dropdown can still select it.
        if (!_resolutions.Contains(gameSettings.Resolution.GetResolutionString()))
        {
            _resolutions.Add(gameSettings.Resolution.GetResolutionString());
        }

        // Fullscreen is at index 0 and Windowed at index 1, so FindIndex on
        // gameSettings.Fullscreen picks 0 for true and 1 for false.
        _displayMode.Add(new Pair<string, bool>("GuiOptionsVideoDisplayModeFullscreen", true));
        _displayMode.Add(new Pair<string, bool>("GuiOptionsVideoDisplayModeWindowed", false));

        SetDropdown(Resolution, _resolutions, _resolutions.IndexOf(gameSettings.Resolution.GetResolutionString()), SetResolution);
        SetDropdown(Preset, _presets.Select(a => a.First).ToList(), _presets.FindIndex(a => a.Second == gameSettings.SelectedPreset), SetPreset);
        SetDropdown(DisplayMode, _displayMode.Select(a => a.First).ToList(), _displayMode.FindIndex(a => a.Second == gameSettings.Fullscreen), SetFulscreen);
        SetToggle(VSyncToggle, gameSettings.VSync, SetVerticalSync);
    }

    protected override void UpdateCore(GameSettings gameSettings)
    {
        Debug.LogError("INFORMATIONAL LOG Trying to UpdateCore");
        UpdateDropdown(Resolution, _resolutions.IndexOf(gameSettings.Resolution.GetResolutionString()));
        UpdateDropdown(Preset, _presets.FindIndex(a => a.Second == gameSettings.SelectedPreset));
        UpdateDropdown(DisplayMode, _displayMode.FindIndex(a => a.Second == gameSettings.Fullscreen));
        VSyncToggle.isOn = gameSettings.VSync;
    }

    private void SetDropdown(UiDropdown dropdown, List<string> values, int selectedIndex, Action<int> onSelected)
    {
        dropdown.Setup(values, onSelected, selectedIndex, true);
    }

    private void UpdateDropdown(UiDropdown dropdown, int selectedIndex)
    {
        dropdown.SelectOption(selectedIndex);
    }

    /// <summary>
    /// Clearing the listeners first means that repeated setup leaves one handler. Assigning isOn
    /// after AddListener calls SetVerticalSync when the value changes, subject to the _hardValueSet
    /// check.
    /// </summary>
    private void SetToggle(Toggle toggle, bool initialValue, UnityEngine.Events.UnityAction<bool> onValueChangedHandler)
    {
        toggle.onValueChanged.RemoveAllListeners();
        toggle.onValueChanged.AddListener(onValueChangedHandler);
        toggle.isOn = initialValue;
    }

    private void SetPreset(int index)
    {
        if (_hardValueSet)
        {
            return;
        }
        _options.SetSettingValue(SettingType.SelectedPreset, (OptionsPreset)index);
    }

    private void SetResolution(int index)
    {
        if (_hardValueSet)
        {
            return;
        }
        // Sends the "WxH" string, which UiOptions converts back into a vector.
        _options.SetSettingValue(SettingType.Resolution, _resolutions[index]);
    }

    private void SetFulscreen(int index)
    {
        if (_hardValueSet)
        {
            return;
        }
        _options.SetSettingValue(SettingType.Fullscreen, _displayMode[index].Second);
    }

    private void SetVerticalSync(bool value)
    {
        if (_hardValueSet)
        {
            return;
        }
        _options.SetSettingValue(SettingType.VSync, value);
    }
}
