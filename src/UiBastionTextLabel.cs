/*
 * Fills a label text and a value text with the two strings passed to Init.
 */
using TMPro;
using UnityEngine;

public class UiBastionTextLabel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _labelText;
    [SerializeField] private TextMeshProUGUI _valueText;

    public void Init(string labelText, string valueText)
    {
        _labelText.text = labelText;
        _valueText.text = valueText;
    }
}
