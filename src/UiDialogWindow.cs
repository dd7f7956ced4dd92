/*
 * Single-button message window: InitWindow sets the message and button label, swaps in the given
 * click action and opens it; opening and closing only toggle the wanted-activity flag and apply
 * it.
 */
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.UI;

public class UiDialogWindow : UiBaseWindow
{
    public Button Button;
    public Text ButtonText;
    public Text Communique;

    public void InitWindow(string text, string buttonText, UnityEngine.Events.UnityAction actionOnClick)
    {
        Communique.text = text;
        ButtonText.text = buttonText;
        // Removing old listeners keeps the action of an earlier message from running too.
        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(actionOnClick);
        OpenWindow(null);
    }

    protected override void CloseThisWindow(Character character)
    {
        WantToBeActive = false;
        ChangeActivity();
    }

    protected override void OpenThisWindow(Character character)
    {
        WantToBeActive = true;
        ChangeActivity();
    }

    protected override void RefreshThisWindow()
    {
    }
}
