/*
 * Binds a checkbox widget to a bool field of an object by reflection. Init reads the field to set
 * the initial state and installs SetValue as the click callback, so each user toggle writes the
 * new bool back to the field and then runs the edit callback. The state is shown by switching
 * between two buttons, with exactly one active at a time. SetInteractable tints the label and both
 * buttons, while IsInteractable separately gates clicks.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiCheckboxEditorEdit : UiValueEditorEdit
{
    public Color InteractableColor;
    public Color NotInteractableColor;
    public RectTransform TextHolder;
    public Button CheckboxOnButton;
    public Button CheckboxOffButton;

    /// <summary>
    /// Mirrors the displayed state: the On button is active exactly when this is true.
    /// </summary>
    protected bool        _isOn;
    
    /// <summary>
    /// Invoked with the new state by ToggleClick only; SetToggle and
    /// ToggleClickWithoutTriggeringAction leave it untouched.
    /// </summary>
    protected event Action<bool>  _action;
    /// <summary>
    /// Checked only by ToggleClick; SetInteractable below does not change it.
    /// </summary>
    protected bool          isInteractable_ = true;

    public bool IsOn => _isOn;

    public bool IsInteractable
    {
        get => isInteractable_;
        set => isInteractable_ = value;
    }

    public override void Init(object obj, FieldInfo field, Action onEdit, Func<string, bool> condition = null, bool setAttributesAndNames = true)
    {
        base.Init(obj, field, onEdit, condition, setAttributesAndNames);
        SetTooltip();
        // The field must hold a bool, since unboxing any other type throws.
        SetAction(SetValue, (bool)_field.GetValue(_obj));
    }

    private void SetTooltip()
    {
        if (_customTextTooltipAttribute != null)
        {
            var content = _customTextTooltipAttribute.Content;
            var isTag = _customTextTooltipAttribute.IsTag;

            // The same tooltip goes on both buttons because only one of them is visible at a time.
            CheckboxOnButton.gameObject.AddOrSetTextTooltip(content, isTag);
            CheckboxOffButton.gameObject.AddOrSetTextTooltip(content, isTag);
        }
    }

    public void SetValue(bool value)
    {
        _field.SetValue(_obj, value);
        if (_onEdit != null)
        {
            _onEdit();
        }
    }

    /// <summary>
    /// SetToggle runs before the action is stored and never invokes it, so setting the initial
    /// state does not write the field or fire the edit callback.
    /// </summary>
    public void SetAction(Action<bool> action, string propName, bool state)
    {
        SetToggle(state);
        FieldText.text = propName;
        _action = action;
    }
    
    public void SetAction(Action<bool> action, bool state)
    {
        SetToggle(state);
        _action = action;
    }

    public void ToggleClick()
    {
        if (IsInteractable)
        {
            _isOn = !_isOn;
            CheckboxOnButton.gameObject.SetActive(_isOn);
            CheckboxOffButton.gameObject.SetActive(!_isOn);

            if (_action != null)
            {
                _action.Invoke(_isOn);
            }
        }
    }
    
    /// <summary>
    /// Unlike ToggleClick, this ignores IsInteractable and calls no action, so the visual state can
    /// be synced from code.
    /// </summary>
    public void ToggleClickWithoutTriggeringAction()
    {
        _isOn = !_isOn;
        CheckboxOnButton.gameObject.SetActive(_isOn);
        CheckboxOffButton.gameObject.SetActive(!_isOn);
    }

    public void SetToggle(bool state)
    {
        _isOn = state;
        CheckboxOnButton.gameObject.SetActive(_isOn);
        CheckboxOffButton.gameObject.SetActive(!_isOn);
    }

    public override void SetInteractable(bool state)
    {
        base.SetInteractable(state);
        FieldText.color = state ? InteractableColor : NotInteractableColor;
        CheckboxOnButton.interactable = state;
        CheckboxOffButton.interactable = state;

        CheckboxOnButton.image.color = state ? InteractableColor : NotInteractableColor;
        CheckboxOffButton.image.color = state ? InteractableColor : NotInteractableColor;
    }

    /// <summary>
    /// Gives the text holder, both buttons and the root rect the same height.
    /// </summary>
    public void SetHeight(float value)
    {
        TextHolder.SetHeight(value);

        var onRectTrans = (RectTransform) CheckboxOnButton.transform;
        var offRectTrans = (RectTransform) CheckboxOffButton.transform;

        onRectTrans.SetHeight(value);
        offRectTrans.SetHeight(value);

        var mainRectTrans = (RectTransform) transform;
        mainRectTrans.SetHeight(value);
    }

    /// <summary>
    /// Widens the text holder and both buttons relative to their current width, for example 100 +
    /// 20 = 120. A negative value shrinks them, and the root rect is left unchanged.
    /// </summary>
    public void AddWidth(int value)
    {
        TextHolder.SetWidth(TextHolder.rect.width + value);

        var onRectTrans = (RectTransform) CheckboxOnButton.transform;
        var offRectTrans = (RectTransform) CheckboxOffButton.transform;

        onRectTrans.SetWidth(onRectTrans.rect.width + value);
        offRectTrans.SetWidth(offRectTrans.rect.width + value);
    }
}
