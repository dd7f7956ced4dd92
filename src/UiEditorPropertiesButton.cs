/*
 * Header button for a properties section. It keeps an on/off flag and shows it as the background
 * colour: white when active, dark blue otherwise.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class UiEditorPropertiesButton : MonoBehaviour
{
    public Button Button;
    public TextMeshProUGUI HeaderText;
    public bool IsActive { get; private set; }

    /// <summary>
    /// RGB 80, 99, 156 out of 255.
    /// </summary>
    private Color _darkBlue = new Color(80.0f / 255.0f, 99.0f / 255.0f, 156.0f / 255.0f);

    /// <summary>
    /// Sets the label and the state, repaints, and replaces any earlier click handlers with the one
    /// given.
    /// </summary>
    public void Init(string text, bool initState, UnityEngine.Events.UnityAction onClickAction)
    {
        HeaderText.text = text;
        IsActive = initState;
        SetButtonBackgroundBasedOnActiveState();
        SetOnClickHandler(onClickAction);
    }

    public void SetButtonBackgroundBasedOnActiveState()
    {
        Button.image.color = IsActive ? Color.white : _darkBlue;
    }

    public void ChangeCurrentActiveState()
    {
            // Flips the flag, and the colour follows at once.
            IsActive = !IsActive;
            SetButtonBackgroundBasedOnActiveState();
    }

    public void ActivateButton()
    {
        SetButtonActivity(true);
    }

    public void DeactivateButton()
    {
        SetButtonActivity(false);
    }

    public void SetButtonActivity(bool state)
    {
        IsActive = state;
        SetButtonBackgroundBasedOnActiveState();
    }

    private void SetOnClickHandler(UnityAction handler)
    {
        //remove previous call and add new
        Button.onClick.RemoveAllListeners();
        Button.onClick.AddListener(handler);
    }
}
