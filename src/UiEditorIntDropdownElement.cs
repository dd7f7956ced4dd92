/*
 * One dropdown row: Setup stores its id, label text and owning dropdown, and Select passes the id
 * back to that dropdown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiEditorIntDropdownElement : MonoBehaviour
{
    public int Id { get; private set; }

    public TextMeshProUGUI Label;

    private UiEditorIntDropdown _dropdown;

    public void Setup(int id, string label, UiEditorIntDropdown dropdown)
    {
        Id = id;
        Label.text = label;
        _dropdown = dropdown;
    }

    public void Select()
    {
        _dropdown.Select(Id);
    }
}
