/*
 * Save As dialog for the edited scenario. OpenWindow fills in the name field, adds the screen
 * block and shows the window. SaveClick asks for confirmation when a scenario folder with that
 * name already exists, then stores the name on the mod data, saves, and closes the dialog. Each
 * change to the name is checked against the platform's invalid file name characters.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;

public class UiEditorSaveAsWindow : UiEditorPopUpWindow
{
    public TMP_InputField FilenameInputField;
    public Button SaveButton;
    public UiTextTooltip SaveButtonTooltip;

    char[] InvalidFileNameChars
    {
        get
        {
            // Fetched on first use and then cached.
            if (invalidFileNameChars_ == null)
            {
                invalidFileNameChars_ = Path.GetInvalidFileNameChars();
            }

            return invalidFileNameChars_;

        }
    }

    private char[] invalidFileNameChars_;
    public void OpenWindow(string fileName)
    {
        FilenameInputField.text = fileName == null ? string.Empty : fileName;
        InitScreenBlock();
        this.gameObject.SetActive(true);
    }

    public void CloseClick()
    {
        CloseWindow();
    }

    /// <summary>
    /// Called by UI Editor Save As Button OnClick()
    /// </summary>
    public void SaveClick()
    {
        string scenarioName = FilenameInputField.text;
        if (SiegeModSaver.IsScenarioWithNameExistInAppData(scenarioName))
        {
            StaticTagFinder.UiWindowDecision.Init(() => { SaveScenario(scenarioName); }, string.Format("Folder with name \"{0}\" already exist. Are you sure you want to replace it?", scenarioName), null, null, true, false, false);
        }
        else
        {
            SaveScenario(scenarioName);
        }
    }

    private void SaveScenario(string scenarioName)
    {
        SaveButton.interactable = false;
        FilenameInputField.interactable = false;
        EditorSTF.ModData.ModName = scenarioName;

        SiegeModSaver.SaveModToAppData(EditorSTF.ModData);
        SaveButton.interactable = true;
        FilenameInputField.interactable = true;

        CloseWindow();
    }

    public void OnInputFieldFolderNameValueChanged(string foldername)
    {
        // For example, "a/b" contains '/', which is invalid on every platform, so Save is disabled
        // and the tooltip is enabled.
        bool validName = foldername.IndexOfAny(InvalidFileNameChars) == -1;
        SaveButton.interactable = validName;
        SaveButtonTooltip.enabled = validName == false;
    }


    /// <summary>
    /// Called when input field get activated ( Began editing)
    /// </summary>
    public void SelectInputField()
    {
        // Shared static flag; DeselectInputField must follow, or the flag stays true.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    /// <summary>
    /// Called when input field get deactivated ( End editing )
    /// </summary>
    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

}
