/*
 * Main tab of the general settings: builds scenario info and time-constant editors, a pair of day
 * and night start-hour sliders, two nation dropdowns and per-layer settings. Each builder creates
 * its widgets on the first Init and updates them on later ones. The two hour sliders keep night
 * after day by pushing the other slider whenever one crosses it, and Update clamps them to fixed
 * bounds every frame. Changing the defending nation also notifies the layer editor.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;


public class UiGeneralSettingsEditorTabMain : UiGeneralSettingsEditorTab
{
    public Transform LeftSidePropertiesHolder;
    public Transform TimeVarsHolder;
    public Transform SliderHolder;

    public UiLayerSettings UiLayerSettingsPrefab;
    public Transform LayerSettingsHolder;

    public TMP_Dropdown DefendingNationDropdown;
    public TMP_Dropdown AttackingNationDropdown;
    
    private UiValueEditorEdit[] _uiModMainProperties;
    
    private UiValueEditorEdit[] _uiModTimeVarsSettings;

    private UiValueEditorEdit _uiDayStartHourSlider;
    private UiValueEditorEdit _uiNightStartHourSlider;
    
    /// <summary>
    /// Typed views of the two hour editors, used to read and move the sliders directly; they are
    /// null until the sliders exist, which the handlers and Update check.
    /// </summary>
    private UiValueSliderEditorEdit _cachedDaySlider;
    private UiValueSliderEditorEdit _cachedNightSlider;



    private readonly List<UiLayerSettings> _uiLayerSettings = new List<UiLayerSettings>();
    
    public override void Init(ModGeneralSettings data)
    {
        base.Init(data);
        InitMainSettings();
        InitLayerSettings();
    }
    
    private void InitMainSettings()
    {
        InitScenarioInfo();
        InitTimeVarsEditor();
        InitDayNightTimeSliders();
        InitNationsDropdowns();
    }

    /// <summary>
    /// Lists every NationType in declaration order, so the dropdown index equals the enum value
    /// only while the enum values run 0, 1, 2 without gaps.
    /// </summary>
    private void InitNationsDropdowns()
    {
        var data = (NationType[]) Enum.GetValues(typeof(NationType));
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < data.Length; i++)
        {
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData();
            option.text = data[i].ToString();
            options.Add(option);
        }

        DefendingNationDropdown.ClearOptions();
        DefendingNationDropdown.AddOptions(options);
        AttackingNationDropdown.ClearOptions();
        AttackingNationDropdown.AddOptions(options);

        DefendingNationDropdown.value = (int)_data.DefendingNation;
        AttackingNationDropdown.value = (int)_data.AttackingNation;

        // Listeners are cleared before being added so repeated Inits do not stack handlers.
        DefendingNationDropdown.onValueChanged.RemoveAllListeners();
        DefendingNationDropdown.onValueChanged.AddListener(SetDefendingNation);
        
        AttackingNationDropdown.onValueChanged.RemoveAllListeners();
        AttackingNationDropdown.onValueChanged.AddListener(SetAttackingNation);
    }

    private void SetDefendingNation(int value)
    {
        _data.DefendingNation = (NationType)value;
        EditorSTF.LayerEditorController.OnDefendingNationChanged();
    }
    
    private void SetAttackingNation(int value)
    {
        _data.AttackingNation = (NationType)value;
    }
    
    private void InitScenarioInfo()
    {
        // Scenario info is read from the mod's main module, unlike the other editors which use the
        // general settings object.
        MainModule mainModule = EditorSTF.ModData.MainModule;
        if (_uiModMainProperties == null)
        {
            _uiModMainProperties = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(mainModule, LeftSidePropertiesHolder, null, null,
                ValueEditorEditType.Default, new string[]{"GeneralSettingsScenarioInfo"});
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(mainModule, _uiModMainProperties, new string[]{"GeneralSettingsScenarioInfo"});
        }
        
    }
    
    private void InitTimeVarsEditor()
    {
        if (_uiModTimeVarsSettings == null)
        {
            _uiModTimeVarsSettings = EditorSTF.UiValueEditorGenerator.GenerateUiEdits(_data, TimeVarsHolder, null, null,
                ValueEditorEditType.Bastion, new string[]{"GeneralSettingsTimeConstantProperty"});
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateValueEditorEdits(_data, _uiModTimeVarsSettings, new string[]{"GeneralSettingsTimeConstantProperty"});
        }
    }

    private void InitDayNightTimeSliders()
    {
        if (_uiDayStartHourSlider == null)
        {
            _uiDayStartHourSlider = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_data, "DayStartHour",
                SliderHolder, OnDayStartHourSliderValueChangedHandler, CanDayStartHourSliderValueBeChanged,
                ValueEditorEditType.Default);
            // The cast requires the generator to return a slider editor for this field; any other
            // type throws here.
            _cachedDaySlider = (UiValueSliderEditorEdit) _uiDayStartHourSlider;
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_data, "DayStartHour", _uiDayStartHourSlider);
        }
        
        if (_uiNightStartHourSlider == null)
        {
            _uiNightStartHourSlider = EditorSTF.UiValueEditorGenerator.GenerateSingleUiField(_data, "NightStartHour",
                SliderHolder, OnNightStartHourSliderValueChangedHandler, CanNightStartHourSliderValueBeChanged,
                ValueEditorEditType.Default);
            _cachedNightSlider = (UiValueSliderEditorEdit) _uiNightStartHourSlider;
        }
        else
        {
            EditorSTF.UiValueEditorGenerator.UpdateSingleValueEditorUi(_data, "NightStartHour", _uiNightStartHourSlider);
        }
    }

    /// <summary>
    /// Clamps every frame: a day hour above 23 is set to 23 and a night hour below 2 is set to 2,
    /// in both slider and data.
    /// </summary>
    private void Update()
    {
        if (_cachedDaySlider == null || _cachedNightSlider == null)
            return;

        int dayValue = (int)_cachedDaySlider.Slider.value;
        int nightValue = (int)_cachedNightSlider.Slider.value;
        if (dayValue > 23)
        {
            _cachedDaySlider.Slider.value = 23;
            _data.DayStartHour = 23;
        }

        if (nightValue < 2)
        {
            _cachedNightSlider.Slider.value = 2;
            _data.NightStartHour = 2;
        }
    }

    /// <summary>
    /// When day reaches or passes night, night is moved to one past day. Example: day 10 with night
    /// 8 sets night to 11.
    /// </summary>
    private void OnDayStartHourSliderValueChangedHandler()
    {
        if (_cachedDaySlider == null || _cachedNightSlider == null)
            return;

        int dayValue = (int)_cachedDaySlider.Slider.value;
        int nightValue = (int)_cachedNightSlider.Slider.value;
        if (dayValue >= nightValue)
        {
            int newValue = dayValue + 1;
            _cachedNightSlider.Slider.value = newValue;
            _data.NightStartHour = newValue;
        }
    }
    
    /// <summary>
    /// Typed input is accepted only when it parses as an integer of at most 23; unparsable text is
    /// rejected.
    /// </summary>
    private bool CanDayStartHourSliderValueBeChanged(string input)
    {
        bool result = false;
        int parsedValue;
        if (input.TryIntParse(out parsedValue))
        {
            result = parsedValue <= 23;
        }
            
        return result;
    }
    
    private void OnNightStartHourSliderValueChangedHandler()
    {
        if (_cachedDaySlider == null || _cachedNightSlider == null)
            return;

        int dayValue = (int)_cachedDaySlider.Slider.value;
        int nightValue = (int)_cachedNightSlider.Slider.value;
        // Keeps night strictly after day by moving the day hour to one below night.
        if (nightValue <= dayValue)
        {
            // Example: night 5 with day 7 sets day to 4.
            int newValue = nightValue - 1;
            _cachedDaySlider.Slider.value = newValue;
            _data.DayStartHour = newValue;
        }
    }

    /// <summary>
    /// Typed input is accepted only when it parses as an integer of at least 1.
    /// </summary>
    private bool CanNightStartHourSliderValueBeChanged(string input)
    {
        bool result = false;
        int parsedValue;
        if (input.TryIntParse(out parsedValue))
        {
            result = parsedValue >= 1;
        }
            
        return result;
    }
    

    /// <summary>
    /// Outside the Unity editor only the first layer is shown, with its layer text hidden, so
    /// LayerSettings must have at least one entry. In the editor there is one row per layer.
    /// </summary>
    private void InitLayerSettings()
    {
        if (!Application.isEditor)
        {
            var data = _data.LayerSettings[0];
            UiLayerSettings newUi = null;
            if (_uiLayerSettings.Count == 0)
            {
                newUi = Instantiate(UiLayerSettingsPrefab, LayerSettingsHolder);
                _uiLayerSettings.Add(newUi);
            }
            else
            {
                newUi = _uiLayerSettings[0];
            }
            newUi.Init(data);
            newUi.LayerText.gameObject.SetActive(false);
        }
        else
        {
            for (int i = 0; i < _data.LayerSettings.Count; i++)
            {
                var data = _data.LayerSettings[i];
                UiLayerSettings newUi = null;
                
                // Rows are reused by index and a new one is made only while there are fewer rows
                // than layers. Example: 3 layers and no rows create three rows; a second Init
                // reuses all three. Rows beyond the layer count are left as they are.
                if (_uiLayerSettings.Count < _data.LayerSettings.Count)
                {
                    newUi = Instantiate(UiLayerSettingsPrefab, LayerSettingsHolder);
                    _uiLayerSettings.Add(newUi);
                }
                else
                {
                    newUi = _uiLayerSettings[i];
                }
                
                newUi.Init(data);
            }
        }
    }
}
