/*
 * Shows a confirmation prompt with an optional toggle and wires the caller's actions onto its
 * accept and cancel buttons. Init clears and rebuilds the listeners on every call, so one instance
 * serves every prompt. When a start window is given, closing the prompt closes that window after
 * an accept if CloseStartWindowOnAccept is set, and reopens it otherwise. Show and InitWithToggle
 * wrap an Action<bool> that receives the toggle state. In Update, the confirm and cancel keys
 * click the same buttons.
 */
using System;
using Elvivia.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UiWindowDecision : UiBaseWindow
{
    public TextMeshProUGUI Communique;
    public Button AcceptButton;
    public Button CancelButton;
    public GameObject ToggleHolder;
    public Toggle Toggle;
    public TextMeshProUGUI ToggleText;
    public Image BackgroundImage;
    public bool CloseStartWindowOnAccept = true;

    public KeyCode ConfirmKey = KeyCode.Return;
    public KeyCode CancelKey = KeyCode.Escape;

    private UiBaseWindow _associatedWindow;
    private bool _acceptClicked;

    private void Update()
    {
        // A key only acts on a button that is both active in the hierarchy and interactable, so in
        // accept-only mode the hidden cancel button ignores Escape.
        if(Input.GetKeyDown(ConfirmKey) && IsButtonClickable(AcceptButton))
        {
            AcceptButton.onClick.Invoke();
        }

        if(Input.GetKeyDown(CancelKey) && IsButtonClickable(CancelButton))
        {
            // The cancel key is ignored in the SiegeMainScene and MenuStart scenes, so there only
            // a click on the cancel button cancels.
            if(SceneManager.GetActiveScene().name != "SiegeMainScene" && 
               SceneManager.GetActiveScene().name != "MenuStart")
            {
                CancelButton.onClick.Invoke();
            }
        }
    }

    private bool IsButtonClickable(Button button)
    {
        return button.gameObject.activeInHierarchy && button.interactable;
    }

    public void InitWithToggle(Action<bool> onAcceptAction, string text, string toggleText, bool toggleInitValue, Character character = null)
    {
        // The toggle is set before Show, so the accept callback reads the shown value unless the
        // player changes it.
        Toggle.isOn = toggleInitValue;
        ToggleText.text = toggleText;
        Show(onAcceptAction, text, character, true);
    }

    public void Init(UnityEngine.Events.UnityAction acceptAction, string communiqueText, UnityEngine.Events.UnityAction cancelAction = null,
        UiBaseWindow startWindow = null, bool open = true, bool acceptOnly = false, bool showToggle = false)
    {

        if (ToggleHolder != null) ToggleHolder.SetActive(showToggle);
        CancelButton.gameObject.SetActive(!acceptOnly);

        // The flag is reset on each Init, so an accept on an earlier prompt does not make a later
        // cancel close its start window.
        _acceptClicked = false;
        _associatedWindow = startWindow;

        // accept

        AcceptButton.onClick.RemoveAllListeners();

        // Only with a start window and CloseStartWindowOnAccept does accepting also close that
        // window; otherwise closing reopens it. The flag is set before the close below reads it.
        if (CloseStartWindowOnAccept && startWindow != null)
        {
            AcceptButton.onClick.AddListener(delegate { _acceptClicked = true; });
        }

        // This listener is added before acceptAction, so the prompt's close runs before the
        // caller's code.
        AcceptButton.onClick.AddListener(delegate { CloseWindow(); });

        // add other action to accept button
        if (acceptAction != null)
        {
            AcceptButton.onClick.AddListener(acceptAction);
        }

        // cancel ---------
        CancelButton.onClick.RemoveAllListeners();
        // Cancel closes with selectPreviousCharacter false, while the accept close uses the
        // default of true.
        CancelButton.onClick.AddListener(delegate { CloseWindow(null, false); });

        // add other action
        if (cancelAction != null)
        {
            CancelButton.onClick.AddListener(cancelAction);
        }

        Communique.text = LanguageManager.Translate(communiqueText);

        if (open)
        {
            OpenWindow();
        }
    }

    private void Show(Action<bool> onAcceptAction, string text, Character character, bool showToggle)
    {
        // When no character is given, the selected character is used.
        character = character != null ? character : StaticTagFinder.UnitsManager.SelectedCharacter;

        // Used to show it above the other opened windows, otherwise it is hidden below them
        transform.SetAsLastSibling();

        UnityEngine.Events.UnityAction acceptAction = delegate
        {
            onAcceptAction(Toggle != null ? Toggle.isOn : false);
            // The close listener from Init has already run by now; this second close passes the
            // resolved character.
            CloseThisWindow(character);
        };

        UnityEngine.Events.UnityAction cancelAction = delegate { CloseThisWindow(character); };
        // open is false because OpenWindow(character) follows with the resolved character.
        // startWindow is null, so CloseThisWindow opens or closes no other window.
        Init(acceptAction, text, cancelAction, null, false, false, showToggle);
        OpenWindow(character);
    }

    public override void OpenWindow(Character character = null)
    {
        base.OpenWindow(character);

        if (UiManager.Instance != null)
        {
            // The pause background is hidden every time the prompt opens, whenever a UiManager
            // instance exists.
            UiManager.Instance.HidePauseBackground();
        }
    }

    public override void CloseWindow(Character character = null, bool selectPreviousCharacter = true)
    {
        base.CloseWindow(character, selectPreviousCharacter);
    }

    protected override void CloseThisWindow(Character character)
    {
        gameObject.SetActive(false);

        if (_associatedWindow != null)
        {
            if (_acceptClicked)
            {
                _associatedWindow.CloseWindow(character);
            }
            else
            {
                _associatedWindow.OpenWindow(character);
            }
        }

        // The pause state is re-evaluated after this window and any start window have changed.
        TimeController.UpdatePauseState();
    }

    protected override void OpenThisWindow(Character Character)
    {
        gameObject.SetActive(true);
    }

    protected override void RefreshThisWindow()
    {
    }

    public static void ForceCloseWindow()
    {
        // This only acts when a decision window instance exists.
        if (StaticTagFinder.DoesWindowDecisionExist){

            StaticTagFinder.UiWindowDecision.CloseWindow();
        }
    }
}
