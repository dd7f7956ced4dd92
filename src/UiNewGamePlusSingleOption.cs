/*
 * Pairs a slider with a list of scale values for one setting type: the slider position is an index
 * into Scale, and the label shows the translated name of the indexed value.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UiNewGamePlusSingleOption
{
    private const string _prefix = "GuiNewGame";
    public Slider Slider;
    public StartingGameSettingsSettingType SettingType;
    public TextMeshProUGUI Label;
    public List<StartingGameSettingsScale> Scale;

    public StartingGameSettingsScale CurrentScale
    {
        get
        {
            return Scale[Mathf.RoundToInt(Slider.value)];
        }
    }

    public void Init()
    {
        Slider.minValue = 0;
        Slider.maxValue = Scale.Count - 1;
        Slider.wholeNumbers = true;
        Slider.onValueChanged.AddListener(OnValueChanged);
        // Starts at the middle, e.g. five scale values give maxValue 4 and value 2; the listener
        // is added first so that setting the value can fill the label.
        Slider.value = Slider.maxValue / 2f;
    }

    void OnValueChanged(float floatVal)
    {
        int val = Mathf.RoundToInt(floatVal);
        // The tag is the prefix plus the enum name, e.g. Medium gives GuiNewGameMedium.
        Label.text = LanguageManager.Translate(string.Format("{0}{1}", _prefix, Scale[val].ToString()));
    }
}
