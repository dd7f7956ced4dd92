using TMPro;
using UnityEngine.UI;

/// <summary>
///     Label with one text and two input fields. Used in edit tab ui with water label.
/// </summary>
public class UiWaterProductionLabel : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Caption and low/high inputs are assigned in the inspector; only the caption is set here.
    /// </summary>
    public TextMeshProUGUI Text;
    public TMP_InputField InputFieldLow;
    public TMP_InputField InputFieldHigh;

    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    float _valueLow;

    public void Init(string text)
    {
        Text.text = text;
    }
}
