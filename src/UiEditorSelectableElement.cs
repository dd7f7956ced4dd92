/*
 * Base for selectable editor list rows. It tints the button with one of two colours and leaves
 * clicks to subclasses through empty virtual methods.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiEditorSelectableElement : MonoBehaviour
{
    public Color SelectedColor;
    public Color NotSelectedColor;
    public Button Button;

    public virtual void SetSelectedColor(bool state)
    {
        Button.image.color = state ? SelectedColor : NotSelectedColor;
    }

    public virtual void SelectClick()
    {
        
    }

    public virtual void DeleteClick()
    {
    }
}
