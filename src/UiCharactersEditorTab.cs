/*
 * Base for a characters-editor tab page: setting IsOpen shows or hides its GameObject, and Init is
 * an empty overridable hook.
 */
using UnityEngine;

public class UiCharactersEditorTab : MonoBehaviour
{
    public CharactersEditorTab Tab;
    private bool isOpen_;

    public bool IsOpen
    {
        get
        {
            return isOpen_;
        }
        set
        {
            this.gameObject.SetActive(value);
            isOpen_ = value;
        }
    }

    public virtual void Init()
    {

    }
}
