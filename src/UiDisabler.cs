/*
 * Keeps registries of hideable UI elements, split into three lists by each element's Type: always
 * visible, visible on interaction, and dynamic. Subscribing adds an element once and ignores
 * duplicates. Unsubscribing removes it from the list that matches its current Type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class UiDisabler : MonoBehaviour
{
    private List<IUiHideable> _staticHideables = new List<IUiHideable>();
    private List<IUiHideable> _staticInteractiveHideables = new List<IUiHideable>();
    private List<IUiHideable> _dynamicHideables = new List<IUiHideable>();
    
    public bool IsStaticHideablesActive = true;
    public bool IsStaticInteractiveHideablesActive = true;
    public bool IsDynamicHideablesActive = true;

    public void SubscribeHideable(IUiHideable hideable)
    {
        // Elements whose Type is not one of the three handled cases are not stored.
        switch (hideable.Type)
        {
            case UiType.StaticVisible:
                if(!_staticHideables.Contains(hideable))
                    _staticHideables.Add(hideable);
                break;
            
            case UiType.StaticVisibleOnInteraction:
                if(!_staticInteractiveHideables.Contains(hideable))
                    _staticInteractiveHideables.Add(hideable);
                break;
            
            case UiType.Dynamic:
                if(!_dynamicHideables.Contains(hideable))
                    _dynamicHideables.Add(hideable);
                break;
        }
    }

    /// <summary>
    /// The list is chosen by Type at call time, so an element whose Type changed after subscribing
    /// is looked up in the other list. Elements that are not found are ignored by List.Remove.
    /// </summary>
    public void UnsubscribeHideable(IUiHideable hideable)
    {
        switch (hideable.Type)
        {
            case UiType.StaticVisible:
                _staticHideables.Remove(hideable);
                break;
            case UiType.StaticVisibleOnInteraction:
                _staticInteractiveHideables.Remove(hideable);
                break;
            case UiType.Dynamic:
                _dynamicHideables.Remove(hideable);
                break;
        }
    }
}
