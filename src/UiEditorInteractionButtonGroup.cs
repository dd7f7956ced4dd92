/*
 * Makes a list of editor buttons behave like radio buttons. At Start each button is marked as a
 * group member and its click event is hooked; a click on a different button turns the last clicked
 * one off. SetActiveButtonWithIndex and SetButtonAsActive select from code by turning every button
 * off and one on, without raising click events.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiEditorInteractionButtonGroup : MonoBehaviour
{
    /// <summary>
    /// Null until the first click or selection from code, so the first click turns nothing off.
    /// </summary>
    private UiEditorInteractionButton _lastClickedButton;

    /// <summary>
    /// Buttons added after Start are neither marked as members nor subscribed.
    /// </summary>
    public List<UiEditorInteractionButton> ButtonGroup = new List<UiEditorInteractionButton>();

    private void Start()
    {
        foreach (UiEditorInteractionButton button in ButtonGroup)
        {
            button.SetAsGroupMember();
            button.OnButtonClicked += ButtonClickHandler;
        }
    }

    private void OnDestroy()
    {
        foreach (UiEditorInteractionButton button in ButtonGroup)
            button.OnButtonClicked -= ButtonClickHandler;
    }

    private void ButtonClickHandler(UiEditorInteractionButton button)
    {
        if (button != _lastClickedButton && _lastClickedButton != null)
            _lastClickedButton.TurnOffButton();        

        _lastClickedButton = button;
    }

    private void TurnOffGroupedButtons()
    {
        foreach (UiEditorInteractionButton button in ButtonGroup)
            button.TurnOffButton();
    }

    public void SetActiveButtonWithIndex(int index)
    {
        // Out-of-range indexes only log an error and change nothing.
        if (index >= 0 && index < ButtonGroup.Count)
        {
            TurnOffGroupedButtons();
            ButtonGroup[index].TurnOnButton();
            _lastClickedButton = ButtonGroup[index];
        }
        else        
            Debug.LogErrorFormat("Can't set button with index {0} as active, ButtonGroup has {1} buttons", index, ButtonGroup.Count);
    }

    public void SetButtonAsActive(UiEditorInteractionButton button)
    {
        if (ButtonGroup.Contains(button))
        {
            TurnOffGroupedButtons();
            button.TurnOnButton();
            _lastClickedButton = button;            
        }
        else        
            Debug.LogErrorFormat("Group doesn't contains this button item. Check \"SetButtonAsActive\" method");        
    }

}
