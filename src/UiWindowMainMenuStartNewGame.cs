/*
 * Shows a yes/no prompt. The two buttons are built on the first Init, and their listeners are
 * rewired on every call.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UiWindowMainMenuStartNewGame : MonoBehaviour {

    public TextMeshProUGUI HeaderText;
    public UiMenuStartButton UiMenuStartButtonPrefab;
    public Transform AcceptButtonSlot;
    public Transform DeclineButtonSlot;

    private UiMenuStartButton _uiYesButton;
    private UiMenuStartButton _uiNoButton;
    private bool _initialized;

	public void Init(UnityEngine.Events.UnityAction acceptAction, UnityEngine.Events.UnityAction cancelAction)
    {
        if (!_initialized)
        {
            _uiYesButton = Instantiate(UiMenuStartButtonPrefab, AcceptButtonSlot);
            _uiYesButton.Text.text = LanguageManager.Translate("GuiYes");
            _uiNoButton = Instantiate(UiMenuStartButtonPrefab, DeclineButtonSlot);
            _uiNoButton.Text.text = LanguageManager.Translate("GuiNo");
            // The header's current text serves as the translation key, and the _initialized guard
            // keeps it from being translated a second time.
            HeaderText.text = LanguageManager.Translate(HeaderText.text);
            _initialized = true;
        } 

        // Listeners are replaced on each call so earlier callbacks do not fire again; only the no
        // button also closes the prompt.
        _uiYesButton.Button.onClick.RemoveAllListeners();
        _uiYesButton.Button.onClick.AddListener(acceptAction);

        _uiNoButton.Button.onClick.RemoveAllListeners();
        _uiNoButton.Button.onClick.AddListener(cancelAction);

        _uiNoButton.Button.onClick.AddListener(Close);

        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
