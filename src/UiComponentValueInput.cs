/*
 * Binds a labelled text input to a callback that receives the entered value as a float, int or
 * string, chosen by ValueType. Init sets the label, starting text, callback and type, and
 * UpdateValue forwards each edit.
 */
using System;
using TMPro;
using UnityEngine;

public class UiComponentValueInput : MonoBehaviour
{
    public RectTransform RectTransform;
    public TextMeshProUGUI Name;
    public TMP_InputField Input;
    public ComponentValueInputType ValueType;
    private event Action<object> OnInputChanged;

    public void UpdateValue(string input)
    {
        if(ValueType == ComponentValueInputType.Float)
        {
            float value;
            // float.TryParse and int.TryParse use the current culture. Text that fails to parse,
            // such as "1.5" for Int, is dropped without calling the callback.
            if(float.TryParse(input, out value))
            {
                if(OnInputChanged != null)
                    OnInputChanged(value);
            }
        }
        else if(ValueType == ComponentValueInputType.Int)
        {
            int value;
            if(int.TryParse(input, out value))
            {
                if(OnInputChanged != null)
                    OnInputChanged(value);
            }
        }
        else if(ValueType == ComponentValueInputType.String)
        {
            if(OnInputChanged != null)
                OnInputChanged(input);
        }
    }

    public void UpdateInputField(string input)
    {

    }

    public void Init(string name, Action<object> onInputChanged, object value, ComponentValueInputType valueType)
    {
        // value must be non-null, because its ToString supplies the starting text.
        Input.text = value.ToString();
        Name.text = name;
        OnInputChanged = onInputChanged;
        ValueType = valueType;
    }
}
