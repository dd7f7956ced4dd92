/*
 * Part of a node's UI that forwards clicks, tagged with its inset type, and scroll events to the
 * owning node item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiNodeInset : MonoBehaviour, IScrollHandler
{
    public NodeInsetType InsetType;
    public Image Background;
    public UiNodeItemBase UiNode;
    
    public void OnClick()
    { 
        UiNode.StartConnectAction(InsetType);
    }

    public virtual void OnScroll(PointerEventData pointerEventData)
    {
        UiNode.OnScroll(pointerEventData);
    }
}
