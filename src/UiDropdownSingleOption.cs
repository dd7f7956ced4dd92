/*
 * One entry of UiDropdown: Setup stores its index and owner, fills the label, translated when the
 * string is a tag, and activates the clone; a click passes the stored index to the owner's
 * SelectOption.
 */
using TMPro;
using UnityEngine;

public class UiDropdownSingleOption : MonoBehaviour
{
    public TextMeshProUGUI Text;

    private UiDropdown _myDropdown;
    private int _myIndex;

    public void Setup(int index, string content, bool isTag, UiDropdown myDropdown)
    {
        _myDropdown = myDropdown;
        _myIndex = index;
        Text.text = isTag ? LanguageManager.Translate(content) : content;
        gameObject.SetActive(true);
    }

    public void ThisOptionSelected()
    {
        _myDropdown.SelectOption(_myIndex);
    }
}
