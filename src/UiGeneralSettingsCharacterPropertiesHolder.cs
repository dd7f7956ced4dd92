/*
 * Holds a header text and a child transform into which value-editor rows for one settings group
 * are spawned.
 */
using UnityEngine;
using TMPro;

public class UiGeneralSettingsCharacterPropertiesHolder : MonoBehaviour
{
    public TextMeshProUGUI Header;
    public Transform ItemsHolder;

    public void Init(string header)
    {
        Header.text = header;
    }
}
