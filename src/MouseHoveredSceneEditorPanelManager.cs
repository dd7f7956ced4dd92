/*
 * Reports whether any editor panel is currently registered as hovered by the pointer.
 */
using UnityEngine;

public class MouseHoveredSceneEditorPanelManager : BaseGenericManager<MouseHoveredSceneEditorPanel>
{
    public bool IsMouseHoverOnAnyEditorPanel => _registeredObjects.Count > 0;
}
