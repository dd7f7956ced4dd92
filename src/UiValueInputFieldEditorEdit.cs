/*
 * Text input form of the value editor, for float, int and string fields. Init sizes the widget
 * from the width and height attributes, then passes the stored value through TrySetValue.
 * TrySetValue sets the input's content type from the field type and goes through the overridden
 * SetFloat, SetInt or SetString, which write the field and put the result back in the input.
 * OnEndEdit checks the optional condition first: if it fails, the text reverts to the stored
 * value; otherwise the input is written and the edit callback runs. TrySetValue leaves fields of
 * any other type untouched.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiValueInputFieldEditorEdit : UiValueEditorEdit
{
    public Color InteractableColor;
    public Color NotInteractableColor;
    
    public TMP_InputField InputField;

    protected bool isInteractable_ = true;
    public bool IsInteractable
    {
        get { return isInteractable_; }
        set { isInteractable_ = value; }
    }

    public override void Init(object obj, FieldInfo field, Action onEdit, Func<string, bool> condition = null, bool setAttributesAndNames = true)
    {
        base.Init(obj, field, onEdit, condition, setAttributesAndNames);

        RectTransform rectTransform = transform as RectTransform;
        // Width and height are changed only when the matching attribute is present; otherwise the
        // prefab's size is kept.
        if (_customWidthAttribute != null)
        {
            rectTransform.SetWidth(_customWidthAttribute.Width);
        }

        if (_customHeightAttribute != null)
        {
            rectTransform.SetHeight(_customHeightAttribute.Height);
        }

        // Passes the stored value through the same parse path, so the input shows it and its
        // content type is set. A null string shows as empty text and stays null until edited.
        object value = _field.GetValue(_obj);
        if (value == null)
            InputField.text = string.Empty;
        else
            TrySetValue(value.ToString());
    }

    public void OnEndEdit(string input)
    {
        // A failed condition restores the text from the stored value, and neither writes the field
        // nor calls the callback.
        if (_condition != null && !_condition(input))
        {
            // Convert.ToString turns a null field value into an empty string.
            InputField.text = Convert.ToString(_field.GetValue(_obj));
            return;
        }

        TrySetValue(input);

        // The callback runs after every accepted edit, even when parsing failed and the field kept
        // its old value.
        if (_onEdit != null)
        {
            _onEdit();
        }
    }

    public override void OverrideRangeAttribute(SiegeEditorRangeAttribute rangeAttribute, bool overrideText = false)
    {
        base.OverrideRangeAttribute(rangeAttribute, overrideText);
        // The stored value is applied again under the new range, and the input text is refreshed.
        TrySetValue(_field.GetValue(_obj).ToString());
    }

    protected void TrySetValue(string input)
    {
        // The type match is exact, so fields of any other type keep their value and content type.
        if (_field.FieldType == typeof(float))
        {
            InputField.contentType = TMP_InputField.ContentType.DecimalNumber;
            SetFloat(input);
        }
        else if (_field.FieldType == typeof(int))
        {
            InputField.contentType = TMP_InputField.ContentType.IntegerNumber;
            SetInt(input);
        }
        else if (_field.FieldType == typeof(string))
        {
            InputField.contentType = TMP_InputField.ContentType.Standard;
            SetString(input);
        }
    }

    protected override float SetFloat(string input)
    {
        float value = base.SetFloat(input);
        // The input shows the value actually stored; for example, typing "2.50" into a float field
        // shows "2.5".
        InputField.text = value.ToString();
        return value;
    }

    protected override int SetInt(string input)
    {
        int value = base.SetInt(input);
        InputField.text = value.ToString();
        return value;
    }

    protected override string SetString(string input)
    {
        string value = base.SetString(input);
        InputField.text = value;
        return value;
    }

    public override void SetInteractable(bool state)
    {
        base.SetInteractable(state);
        FieldText.color = state ? InteractableColor : NotInteractableColor;
        // The label colour and input interactivity both follow the new state.
        InputField.interactable = state;
    }

    public void SelectInputField()
    {
        // This shared flag is the same one UiTriggerEffectInput sets while its input field is
        // selected.
        EditorHotkeysController.IsInputFieldActive = true;
    }

    public void DeselectInputField()
    {
        EditorHotkeysController.IsInputFieldActive = false;
    }

}
