/*
 * Main menu window for creating a new scenario. Opening it fills the name field with a translated
 * default and builds three dropdowns. Only the template type dropdown changes state, by storing
 * the chosen ModTemplateType. The name is checked against the platform's invalid file name
 * characters to enable the create button. Creating stores a ScenarioCreationData in a static field
 * on SiegeEditorMainController and loads the SiegeEditor scene behind the loading screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UiEditorNewScenarioWindow : MonoBehaviour
{
    public TMP_Dropdown ScenarioTemplateDropdown;
    public TMP_Dropdown TemplateTypeDropdown;
    public TMP_Dropdown ScenarioVersionDropdown;
    public TMP_InputField NameInputField;
    public TMP_InputField AuthorInputField;
    public Button CreateScenarioButton;
    public UiTextTooltip CantCreateScenarioTooltip;

    /// <summary>
    /// Not reset on opening, so reopening the window shows the last chosen template.
    /// </summary>
    private ModTemplateType _choosenTemplate = ModTemplateType.FullContent;
    /// <summary>
    /// Translation key for each template type. SetTemplateTypeDropdown looks up every enum value
    /// here, so a value without an entry throws KeyNotFoundException.
    /// </summary>
    private Dictionary<ModTemplateType, string> _templateTags = new Dictionary<ModTemplateType, string>
    {
        { ModTemplateType.Empty, "GuiScenarioEditor_Template_Empty" },
        { ModTemplateType.BasicEconomy, "GuiScenarioEditor_Template_BasicEconomy" },
        { ModTemplateType.FullEconomy, "GuiScenarioEditor_Template_FullEconomy" },
        { ModTemplateType.BasicStory, "GuiScenarioEditor_Template_BasicStory" },
        { ModTemplateType.FullContent, "GuiScenarioEditor_Template_FullContent" },
    };

    /// <summary>
    /// Translated on first use and cached afterward.
    /// </summary>
    private string DefaultScenarioNameText
    {
        get
        {
            if (defaultScenarioName_ == null)
            {
                defaultScenarioName_ = LanguageManager.Translate("GuiScenarioEditor_NewScenario");
            }
            return defaultScenarioName_;
        }
    }

    /// <summary>
    /// Taken from Path.GetInvalidFileNameChars on first use and cached.
    /// </summary>
    char[] InvalidFileNameChars
    {
        get
        {
            if (invalidFileNameChars_ == null)
            {
                invalidFileNameChars_ = Path.GetInvalidFileNameChars();
            }
            return invalidFileNameChars_;
        }
    }

    private string defaultScenarioName_;
    private char[] invalidFileNameChars_;

    public void OpenWindow()
    {
        NameInputField.text = DefaultScenarioNameText;
        InitDropdowns();
        this.gameObject.SetActive(true);
    }

    private void InitDropdowns()
    {
        SetScenarioTemplateDropdown();
        SetTemplateTypeDropdown();
        SetScenarioVersionDropdown();
    }

    private void SetScenarioTemplateDropdown()
    {
        List<TMP_Dropdown.OptionData> templates = new List<TMP_Dropdown.OptionData>()
        {
            new TMP_Dropdown.OptionData()
            {
                text = LanguageManager.Translate("GuiBaseGame")
            }
        };

        ScenarioTemplateDropdown.ClearOptions();
        ScenarioTemplateDropdown.AddOptions(templates);
        ScenarioTemplateDropdown.value = 0;
        ScenarioTemplateDropdown.onValueChanged.RemoveAllListeners();
        ScenarioTemplateDropdown.onValueChanged.AddListener(OnScenarioTemplateDropdownValueChanged);
    }

    /// <summary>
    /// Adds one option per ModTemplateType, in the order Enum.GetValues returns them, which is
    /// sorted by value. Option index and enum value are cast straight into each other here and in
    /// the listener. That match holds only while the values run 0, 1, 2 and so on without gaps.
    /// </summary>
    private void SetTemplateTypeDropdown()
    {
        ModTemplateType[] enumValues = (ModTemplateType[])Enum.GetValues(typeof(ModTemplateType));
        List<TMP_Dropdown.OptionData> optionDatas = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < enumValues.Length; i++)
        {
            TMP_Dropdown.OptionData data = new TMP_Dropdown.OptionData()
            {
                text = LanguageManager.Translate(_templateTags[enumValues[i]])
            };
            optionDatas.Add(data);
        }

        TemplateTypeDropdown.ClearOptions();
        TemplateTypeDropdown.AddOptions(optionDatas);
        // The value is set before the listener is attached, and old listeners are removed first,
        // so reopening does not add duplicates.
        TemplateTypeDropdown.value = (int)_choosenTemplate;
        TemplateTypeDropdown.onValueChanged.RemoveAllListeners();
        TemplateTypeDropdown.onValueChanged.AddListener(OnLoadFromTemplateDropdownValueChanged);
    }

    /// <summary>
    /// Has one option and no listener.
    /// </summary>
    private void SetScenarioVersionDropdown()
    {
        List<TMP_Dropdown.OptionData> versions = new List<TMP_Dropdown.OptionData>()
        {
            new TMP_Dropdown.OptionData()
            {
                text = LanguageManager.Translate("GuiScenarioEditor_Version_Onboarding")
            }
        };

        ScenarioVersionDropdown.ClearOptions();
        ScenarioVersionDropdown.AddOptions(versions);
        ScenarioVersionDropdown.value = 0;
    }

    /// <summary>
    /// Returns to the left menu, while BackClick returns to the mod selector.
    /// </summary>
    public void CloseClick()
    {
        this.gameObject.SetActive(false);
        StaticTagFinder.MainMenu.LeftMenuHolder.SetActive(true);
    }

    public void BackClick()
    {
        this.gameObject.SetActive(false);
        StaticTagFinder.MainMenu.UiModSelector.gameObject.SetActive(true);
    }

    /// <summary>
    /// The name and author are used as typed. The button is interactable only while
    /// OnScenarioNameInputValueChanged found no invalid character.
    /// </summary>
    public void CreateScenarioClick()
    {
        SiegeEditorMainController.ScenarioCreationData = new ScenarioCreationData(_choosenTemplate, NameInputField.text, AuthorInputField.text);
        StaticTagFinder.LoadingScreen.ShowLoadingScreen(() =>
        {
            SceneManager.LoadScene("SiegeEditor");
        });
    }

    public void OnScenarioNameInputValueChanged(string input)
    {
        // IndexOfAny returns -1 when no character is in the invalid set, so an empty name also
        // counts as valid. For example, "My/Map" contains '/', which is invalid, and that disables
        // the button and shows the tooltip.
        bool nameIsValid = input.IndexOfAny(InvalidFileNameChars) == -1;
        CreateScenarioButton.interactable = nameIsValid;
        CantCreateScenarioTooltip.enabled = !nameIsValid;
    }

    public void OnScenarioTemplateDropdownValueChanged(int value)
    {

    }

    public void OnLoadFromTemplateDropdownValueChanged(int value)
    {
        _choosenTemplate = (ModTemplateType)value;
    }

    /// <summary>
    /// Sets the same static hotkey flag as UiEditorManager.SelectInputField.
    /// </summary>
    public void SelectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }
}
