using TMPro;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     Class for UiValueEditorEdit for int and float variables with slider
/// </summary>
public class UiValueSliderEditorEdit : UiValueEditorEdit
{
    public Slider Slider;
    public TextMeshProUGUI PerkValue;

    protected System.Type _type;

    protected int _granulation;

    protected bool _addPercentSymbol;

    public override void Init(object obj, System.Reflection.FieldInfo field, System.Action onEdit, System.Func<string, bool> condition = null, bool setAttributesAndNames = true)
    {
        base.Init(obj, field, onEdit, condition, setAttributesAndNames);
        _granulation = _sliderAttribute.Granulation;
        _addPercentSymbol = _sliderAttribute.AddPercentSymbol;
        _type = _field.FieldType;
        Slider.minValue = _sliderAttribute.RangeMin;
        Slider.maxValue = _sliderAttribute.RangeMax / _granulation;
        if (_type == typeof(int))
        {
            var value = (int) _field.GetValue(_obj);
            Slider.value = value / _granulation;
            PerkValue.text = value.ToString() + (_addPercentSymbol ? "%" : string.Empty);
        }
        else if (_type == typeof(float))
        {
            var value = (float) _field.GetValue(_obj);
            Slider.value = value / _granulation;
            PerkValue.text = value.ToString() + (_addPercentSymbol ? "%" : string.Empty);
        }
    }

    public void OverrideSliderAttribute(SiegeEditorSliderAttribute sliderAttribute)
    {
        _sliderAttribute = sliderAttribute;
        Init(_obj, _field, _onEdit, _condition, false);
    }

    protected void TrySetValue(string input)
    {
        if (_field.FieldType == typeof(float))
        {
            SetFloat(input);
        }
        else if (_field.FieldType == typeof(int))
        {
            SetInt(input);
        }
        else if (_field.FieldType == typeof(string))
        {
            SetString(input);
        }
    }

    protected override int SetInt(string input)
    {
        var min = int.MinValue;
        var max = int.MaxValue;
        if (_rangeAttribute != null)
        {
            min = (int) _rangeAttribute.RangeMin;
            max = (int) _rangeAttribute.RangeMax;
        }

        int value;
        if (input.TryIntParse(out value, min, max))
        {
            _field.SetValue(_obj, value);
        }
        else
        {
            value = (int) _field.GetValue(_obj);
        }

        return value;
    }

    protected override float SetFloat(string input)
    {
        float value;
        var min = float.MinValue;
        var max = float.MaxValue;
        if (_rangeAttribute != null)
        {
            min = _rangeAttribute.RangeMin;
            max = _rangeAttribute.RangeMax;
        }

        if (input.TryFloatParse(out value, min, max))
        {
            _field.SetValue(_obj, value);
        }
        else
        {
            value = (float) _field.GetValue(_obj) / _granulation;
        }

        return value;
    }

    public void SetValue(float value)
    {
        if (_condition != null && !_condition(value.ToString()))
        {
            return;
        }

        value = Mathf.Clamp(value, _sliderAttribute.RangeMin, _sliderAttribute.RangeMax);
        TrySetValue((value * _granulation).ToString());
        if (_type == typeof(int))
        {
            Slider.value = (int) value;
            PerkValue.text = ((int) value * _granulation) + (_addPercentSymbol ? "%" : string.Empty);
        }
        else if (_type == typeof(float))
        {
            Slider.value = value;
            PerkValue.text = (value * _granulation) + (_addPercentSymbol ? "%" : string.Empty);
        }

        if (_onEdit != null)
        {
            _onEdit();
        }
    }
}
