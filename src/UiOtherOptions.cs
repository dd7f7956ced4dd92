/*
 * Fills the language dropdown of the other options category and handles a choice made in it.
 * SetupCore builds label and language pairs whose list index equals the dropdown index, and
 * UpdateCore reselects the current language. SetLanguage turns a user selection into a decision
 * prompt whose callback stores the setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UiOtherOptions : UiOptionsCategory
{
    public UiDropdown Language;
    private List<Pair<string, Languages>> _languages = new List<Pair<string, Languages>>();

    protected override void SetupCore(GameSettings gameSettings)
    {
        // Labels come from keys built from the enum name, e.g. Languages.EN gives
        // "GuiOptionsLanguageEN"; the order of these lines fixes the dropdown order.
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.EN), Languages.EN));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.PL), Languages.PL));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.RU), Languages.RU));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.TR), Languages.TR));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.CN), Languages.CN));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.CNT), Languages.CNT));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.FR), Languages.FR));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.ITA), Languages.ITA));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.DE), Languages.DE));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.ES), Languages.ES));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.BR), Languages.BR));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.JAP), Languages.JAP));
        _languages.Add(new Pair<string, Languages>(LanguageManager.Translate("GuiOptionsLanguage" + Languages.KO), Languages.KO));

        // If the current language is not in the list, index 0 (English) is selected.
        int languageIndex = _languages.FindIndex(a => a.Second == LanguageManager.GameLanguage);

        SetDropdown(Language, _languages.Select(a => a.First).ToList(), (languageIndex >= 0 ? languageIndex : 0), SetLanguage);
    }

    protected override void UpdateCore(GameSettings gameSettings)
    {
        Debug.LogError("INFORMATIONAL LOG Trying to UpdateCore");
        int languageIndex = _languages.FindIndex(a => a.Second == LanguageManager.GameLanguage);
        UpdateDropdown(Language, (languageIndex >= 0 ? languageIndex : 0));
    }

    private void SetDropdown(UiDropdown dropdown, List<string> values, int selectedIndex, Action<int> onSelected)
    {
        dropdown.Setup(values, onSelected, selectedIndex);
    }

    private void UpdateDropdown(UiDropdown dropdown, int selectedIndex)
    {
        dropdown.SelectOption(selectedIndex);
    }

    /// <summary>
    /// Returns early while _hardValueSet is true, so selections made from code by Setup or
    /// SelectOption never raise the prompt.
    /// </summary>
    private void SetLanguage(int index)
    {
        if (_hardValueSet)
        {
            return;
        }

        // The setting is not changed here; SetSettingValue runs only inside the callback handed to
        // the decision window, which looks up the language by the captured dropdown index when it
        // runs.
        StaticTagFinder.UiWindowDecision.Init(() => _options.SetSettingValue(SettingType.Language, _languages[index].Second), "GuiLanguageChangedRestartGameNotification");
    }
}
