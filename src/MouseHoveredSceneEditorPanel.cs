/*
 * Registers this UI panel with the hover manager while the pointer is over it and unregisters it
 * on pointer exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseHoveredSceneEditorPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        EditorSTF.MouseHoveredSceneEditorPanelManager.Register(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        EditorSTF.MouseHoveredSceneEditorPanelManager.Unregister(this);
    }

    /// <summary>
    /// Also unregisters when disabled, so an inactive panel is not counted as hovered.
    /// </summary>
    private void OnDisable()
    {
        EditorSTF.MouseHoveredSceneEditorPanelManager.Unregister(this);
    }
}
