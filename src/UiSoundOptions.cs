/*
 * Binds three volume sliders and their number labels to the music, sound-effect and master volume
 * values in GameSettings. SetupCore gives each slider one change listener and shows the starting
 * values, and UpdateCore later pushes the current settings back into the same controls. When the
 * user drags a slider, its handler stores the whole-number value through _options and refreshes
 * the label, unless _hardValueSet is true.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiSoundOptions : UiOptionsCategory
{
    public Slider MusicVolumeSlider;
    public Slider SfxVolumeSlider;
    public Slider MasterVolumeSlider;
    public TextMeshProUGUI MusicVolumePercent;
    public TextMeshProUGUI SfxVolumePercent;
    public TextMeshProUGUI MasterVolumePercent;

    protected override void SetupCore(GameSettings gameSettings)
    {
        SetSliderAndLabel(MusicVolumeSlider, MusicVolumePercent, gameSettings.MusicVolume, SetMusicVolume);
        SetSliderAndLabel(SfxVolumeSlider, SfxVolumePercent, gameSettings.SfxVolume, SetSfxVolume);
        SetSliderAndLabel(MasterVolumeSlider, MasterVolumePercent, gameSettings.MasterVolume, SetMasterVolume);
    }

    private void SetSliderAndLabel(Slider slider, TextMeshProUGUI label, int value, System.Action action)
    {
        // Clearing first stops repeated setup calls from stacking listeners, which would save the
        // setting more than once per change.
        slider.onValueChanged.RemoveAllListeners();
        // The slider's new value is ignored here, and each handler reads the slider itself.
        slider.onValueChanged.AddListener(a =>
        {
            action();
        });

        UpdateSlider(slider, label, value);
    }

    private void UpdateSlider(Slider slider, TextMeshProUGUI label, int value)
    {
        // Assigning value can raise onValueChanged, so the handlers also run during setup and
        // updates, and _hardValueSet decides whether they write back.
        slider.value = value;
        label.text = value.ToString();
    }

    protected override void UpdateCore(GameSettings gameSettings)
    {
        Debug.LogError("INFORMATIONAL LOG Trying to UpdateCore");
        
        UpdateSlider(
            MusicVolumeSlider,
            MusicVolumePercent,
            gameSettings.MusicVolume);

        UpdateSlider(
            SfxVolumeSlider,
            SfxVolumePercent,
            gameSettings.SfxVolume);

        UpdateSlider(
            MasterVolumeSlider,
            MasterVolumePercent,
            gameSettings.MasterVolume);
    }

    private void SetMusicVolume()
    {
        if (!_hardValueSet)
        {
            _options.SetSettingValue(SettingType.MusicVolume, (int)MusicVolumeSlider.value);
            MusicVolumePercent.text = MusicVolumeSlider.value.ToString();
        }
    }

    private void SetSfxVolume()
    {
        if (!_hardValueSet)
        {
            _options.SetSettingValue(SettingType.SfxVolume, (int)SfxVolumeSlider.value);
            SfxVolumePercent.text = SfxVolumeSlider.value.ToString();
        }
    }

    private void SetMasterVolume()
    {
        if (!_hardValueSet)
        {
            _options.SetSettingValue(SettingType.MasterVolume, (int)MasterVolumeSlider.value);
            MasterVolumePercent.text = MasterVolumeSlider.value.ToString();
        }
    }
}
