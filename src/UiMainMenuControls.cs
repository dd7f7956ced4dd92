/*
 * Drives the controls menu: a list of rebinding buttons, one for each SiegeKeyCode except None,
 * plus restore, apply and cancel buttons. Init must be called with the MainMenu first. It shows
 * the panel, builds the buttons on the first call and only refreshes them afterwards. Each of the
 * three actions hides the panel and returns to the options menu through the controller.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UiMainMenuControls : MonoBehaviour
{
    public Transform RestoreButtonPlace;
    public Transform SaveButtonPlace;
    public Transform CancelButtonPlace;
    public UiMenuStartButton UiMenuButtonPrefab;
    public UiControlsButton UiButtonPrefab;
    public Transform ButtonsHolder;
    public TextMeshProUGUI HeaderText;
    
    private bool _buttonsInitialized;
    private MainMenu _controller;
    private List<UiControlsButton> _uiButtons = new List<UiControlsButton>();

    public void Init(MainMenu controller)
    {
        _controller = controller;
        gameObject.SetActive(true);
        // Building again would instantiate a second set of buttons under ButtonsHolder, so later
        // calls only refresh the existing buttons.
        if (!_buttonsInitialized)
        {
            HeaderText.text = LanguageManager.Translate("GuiControls");
            InitButtons();
            _buttonsInitialized = true;
        }
        else
        {
            RefreshButtons();
        }
    }

    public void CancelClick()
    {
        gameObject.SetActive(false);
        _controller.OptionsClick();
    }

    public void SaveClick()
    {
        // Apply stores the current key bindings first and then writes the settings file.
        StaticTagFinder.ControlsManager.SaveKeys();
        GameSettingsManager.SaveSettingsToFile();
        gameObject.SetActive(false);
        _controller.OptionsClick();
    }

    public void RestoreToDefaultClick()
    {
        StaticTagFinder.ControlsManager.RestoreDefaults();
        // Refreshing keeps the existing buttons in step with the restored bindings.
        RefreshButtons();
        gameObject.SetActive(false);
        _controller.OptionsClick();
    }

    private void InitButtons()
    {
        var keyCodes = System.Enum.GetValues(typeof(SiegeKeyCode));
        int row = 0;
        for (int i = 0; i < keyCodes.Length; i++)
        {
            // None is skipped, so it never gets a rebinding button.
            if ((SiegeKeyCode)keyCodes.GetValue(i) == SiegeKeyCode.None)
            {
                continue;
            }

            var uiButton = Instantiate(UiButtonPrefab, ButtonsHolder);
            uiButton.Init((SiegeKeyCode)keyCodes.GetValue(i));
            _uiButtons.Add(uiButton);
            row++;
        }

        
        // The three action buttons are created only once here. Each comes from the same prefab and
        // gets translated text and a listener on its click event.
        var restoreToDefaultButton = Instantiate(UiMenuButtonPrefab, RestoreButtonPlace);
        restoreToDefaultButton.Text.text = LanguageManager.Translate("GuiRestoreButtonsToDefault");
        restoreToDefaultButton.Button.onClick.AddListener(RestoreToDefaultClick);
        
        var saveButton = Instantiate(UiMenuButtonPrefab, SaveButtonPlace);
        saveButton.Text.text = LanguageManager.Translate("GuiApply");
        saveButton.Button.onClick.AddListener(SaveClick);

        var cancelButton = Instantiate(UiMenuButtonPrefab, CancelButtonPlace);
        cancelButton.Text.text = LanguageManager.Translate("GuiCancel");
        cancelButton.Button.onClick.AddListener(CancelClick);
    }

    private void RefreshButtons()
    {
        for (int i = 0; i < _uiButtons.Count; i++)
        {
            _uiButtons[i].Refresh();
        }
    }
}
