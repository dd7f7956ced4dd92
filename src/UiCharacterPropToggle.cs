/*
 * Shows a checkbox-style toggle whose state lives in _isOn and is mirrored onto CheckMark,
 * optionally with a property name and tooltip text. A SetAction overload sets the starting state
 * and the callback. ToggleClick then flips the state and reports it, while SetToggle and
 * ToggleClickWithoutTriggeringAction change it silently.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterPropToggle : UiComponentValueInput
{
    public GameObject CheckMark;
    public GameObject ToolTipHolder;
    public Text TooltipText;
    public Text PropNameText;
    protected bool _isOn;
    protected bool isInteractable_ = true;

    public bool IsOn { get { return _isOn; } }

    public bool IsInteractable
    {
        get { return isInteractable_; }
        set { isInteractable_ = value; }
    }

    /// <summary>
    /// Kept apart from the base class's input callback, and assigning it in SetAction replaces any
    /// earlier subscriber rather than adding one.
    /// </summary>
    protected event Action<bool> _action;

    public void SetAction(Action<bool> action, string propName, string tooltip, bool state)
    {
        SetToggle(state);

        if(TooltipText != null)
            TooltipText.text = tooltip;
        if(PropNameText != null)
            PropNameText.text = propName;

        _action = action;
    }

    public void SetAction(Action<bool> action, bool state)
    {
        SetToggle(state);
        _action = action;
    }

    public void ToggleClick()
    {
        // When IsInteractable is false the click is ignored entirely, so neither the state nor the
        // checkmark changes.
        if(IsInteractable)
        {
            _isOn = !_isOn;
            CheckMark.SetActive(_isOn);

            if(_action != null)
                _action(_isOn);
        }
    }

    public void ToggleClickWithoutTriggeringAction()
    {
        _isOn = !_isOn;
        CheckMark.SetActive(_isOn);
    }

    public void SetToggle(bool state)
    {
        _isOn = state;
        CheckMark.SetActive(state);
    }

    public void TooltipSetActive(bool state)
    {
        if(ToolTipHolder != null)
            ToolTipHolder.SetActive(state);
    }
}
