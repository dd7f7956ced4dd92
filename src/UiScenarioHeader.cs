/*
 * Sets the header text to the translation of the given tag.
 */
using TMPro;

using UnityEngine;

public class UiScenarioHeader : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public void Init(string tag)
    {
        Text.text = LanguageManager.Translate(tag);
    }
}
