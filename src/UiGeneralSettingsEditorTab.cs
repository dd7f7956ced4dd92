/*
 * Base class for general settings tabs: keeps the settings object given to Init and ties the open
 * flag to the GameObject's active state.
 */
using UnityEngine;

public class UiGeneralSettingsEditorTab : MonoBehaviour
{
    public GeneralSettingsEditorTab Tab;
    
    private bool isOpen_;
    public bool IsOpen
    {
        get => isOpen_;
        // Setting the flag also shows or hides the tab's GameObject.
        set
        {
            gameObject.SetActive(value);
            isOpen_ = value;
        }
    }

    /// <summary>
    /// Assigned by Init; subclasses call base.Init first so their builders can read it.
    /// </summary>
    protected ModGeneralSettings _data;
    
    public virtual void Init(ModGeneralSettings data)
    {
        _data = data;
    }
}
