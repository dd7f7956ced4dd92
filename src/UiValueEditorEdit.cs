/*
 * Base for editor widgets bound by reflection to one field of a target object. Init stores the
 * object, FieldInfo, edit callback, optional condition and attribute flag. With the flag set, it
 * reads the Siege editor attributes on the field and sets the label to the translated tag name or
 * the proper-cased field name, adding the range when asked, and sets a tooltip. UpdateUI reruns
 * Init against another object, and optionally another field, while keeping the callbacks. SetFloat
 * and SetInt parse input within the range attribute's bounds and write it to the field, or return
 * the field's current value when parsing fails; subclasses override them to display the result.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiValueEditorEdit : MonoBehaviour
{
    public TextMeshProUGUI FieldText;
    /// <summary>
    /// Type of UI prefab
    /// </summary>
    public ValueEditorEditType PrefabType;

    protected object _obj;
    protected FieldInfo _field;
    protected Action _onEdit;
    protected Func<string, bool> _condition;
    protected bool _setAttributesAndNames;

    /// <summary>
    /// These cached attributes are refreshed only when Init runs with setAttributesAndNames true;
    /// otherwise they keep what an earlier call left, and start as null.
    /// </summary>
    protected SiegeEditorRangeAttribute _rangeAttribute;
    protected SiegeEditorSliderAttribute _sliderAttribute;
    protected SiegeEditorTagNameFieldAttribute _tagNameAttribute;
    protected SiegeEditorCustomHeightAttribute _customHeightAttribute;
    protected SiegeEditorCustomWidthAttribute _customWidthAttribute;
    protected SiegeEditorCustomTextTooltipAttribute _customTextTooltipAttribute;

    /// <summary>
    /// Virtual function determines how UiValueEditorEdit is being initialized
    /// </summary>
    /// <param name="obj">Object containing initialized field</param>
    /// <param name="field">Target initialized field</param>
    /// <param name="onEdit">Callback to call after data is being changed (set effect execution)</param>
    /// <param name="condition">Additional condition. If not null setting field data returns 'Func' result</param>
    /// <param name="setAttributesAndNames">Should this edit be adjusted by siege attributes</param>
    public virtual void Init(object obj, FieldInfo field, Action onEdit, Func<string, bool> condition = null, bool setAttributesAndNames = true)
    {
        _obj = obj;
        _field = field;
        _onEdit = onEdit;
        _condition = condition;
        _setAttributesAndNames = setAttributesAndNames;
        
        if (setAttributesAndNames)
        {
            SetAttributesAndName();
        }
    }

    /// <summary>
    /// Updates an UI based on stored data
    /// </summary>
    public virtual void UpdateUI(object obj)
    {
        // Rebinding reuses the stored field, callback, condition and flag, so only the target
        // object changes.
        Init(obj, _field, _onEdit, _condition, _setAttributesAndNames);
    }

    public virtual void UpdateUI(object obj, FieldInfo field)
    {
        Init(obj, field, _onEdit, _condition, _setAttributesAndNames);
    }

    public virtual void SetOnEditAction(Action newAction)
    {
        _onEdit = newAction;
    }
    
    private void SetAttributesAndName()
    {
        _rangeAttribute = Attribute.GetCustomAttribute(_field, typeof(SiegeEditorRangeAttribute)) as SiegeEditorRangeAttribute;
        _sliderAttribute = Attribute.GetCustomAttribute(_field, typeof(SiegeEditorSliderAttribute)) as SiegeEditorSliderAttribute;
        _tagNameAttribute = Attribute.GetCustomAttribute(_field, typeof(SiegeEditorTagNameFieldAttribute)) as SiegeEditorTagNameFieldAttribute;
        _customHeightAttribute = Attribute.GetCustomAttribute(_field, typeof(SiegeEditorCustomHeightAttribute)) as SiegeEditorCustomHeightAttribute;
        _customWidthAttribute = Attribute.GetCustomAttribute(_field, typeof(SiegeEditorCustomWidthAttribute)) as SiegeEditorCustomWidthAttribute;
        _customTextTooltipAttribute = Attribute.GetCustomAttribute(_field, typeof(SiegeEditorCustomTextTooltipAttribute)) as SiegeEditorCustomTextTooltipAttribute;
        // A tag name attribute takes priority and is translated; without one, the field name is
        // proper-cased.
        string name = _tagNameAttribute != null ? LanguageManager.Translate(_tagNameAttribute.Name) : _field.Name.ToProperCase();

        if (_rangeAttribute != null && _rangeAttribute.IsDisplayedAsString)
        {
            // For example, a range from 0 to 10 on a field labelled "Speed" gives "Speed (0 ;
            // 10)".
            FieldText.text = $"{name} ({_rangeAttribute.RangeMin} ; {_rangeAttribute.RangeMax})";
        }
        else
        {
            FieldText.text = $"{name}";
        }

        if (_customTextTooltipAttribute != null)
        {
            FieldText.gameObject.AddOrSetTextTooltip(_customTextTooltipAttribute.Content, _customTextTooltipAttribute.IsTag);
        }
    }

    /// <summary>
    /// Later SetFloat and SetInt calls use the new bounds; the label is rewritten only when
    /// overrideText is true.
    /// </summary>
    public virtual void OverrideRangeAttribute(SiegeEditorRangeAttribute rangeAttribute, bool overrideText = false)
    {
        _rangeAttribute = rangeAttribute;
        if (overrideText)
        {
            string name = _tagNameAttribute != null ? LanguageManager.Translate(_tagNameAttribute.Name) : _field.Name.ToProperCase();
            FieldText.text = $"{name} ({_rangeAttribute.RangeMin} ; {_rangeAttribute.RangeMax})";
        }
    }

    /// <summary>
    /// Sets a field as a float value based on a given input.
    /// </summary>
    /// <param name="input"></param>
    protected virtual float SetFloat(string input)
    {
        float newFloat;
        // Without a range attribute, the bounds passed to the parser are the whole float range.
        float min = float.MinValue;
        float max = float.MaxValue;
        
        if (_rangeAttribute != null)
        {
            min = _rangeAttribute.RangeMin;
            max = _rangeAttribute.RangeMax;
        }

        if (input.TryFloatParse(out newFloat, min, max))
        {
            _field.SetValue(_obj, newFloat);
        }
        else
        {
            // When parsing fails, the field is left as it was and its current value is returned,
            // so callers can show the last stored value; the field must hold a float.
            newFloat = (float) _field.GetValue(_obj);
        }

        return newFloat;
    }

    protected virtual string SetString(string input)
    {
        _field.SetValue(_obj, input);
        return input;
    }

    protected virtual int SetInt(string input)
    {
        int min = int.MinValue;
        int max = int.MaxValue;

        if (_rangeAttribute != null)
        {
            // The float bounds are cast to int, which truncates toward zero; for example, RangeMin
            // 0.9 becomes 0 and RangeMax 10.7 becomes 10.
            min = (int) _rangeAttribute.RangeMin;
            max = (int) _rangeAttribute.RangeMax;
        }

        int newInt = int.MinValue;
        if (input.TryIntParse(out newInt, min, max))
        {
            _field.SetValue(_obj, newInt);
        }
        else
        {
            // When parsing fails, the current int in the field is returned unchanged.
            newInt = (int) _field.GetValue(_obj);
        }
        
        return newInt;
    }

    /// <summary>
    /// The base does nothing; subclasses override it to enable or disable their controls.
    /// </summary>
    public virtual void SetInteractable(bool state)
    {

    }

}
