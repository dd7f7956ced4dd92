/*
 * Forwards pointer enter and exit over this element to the bastion window as hover start and end
 * for its assigned tab; pointer up is accepted but does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiBastionDetailsActivator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{
	public UiWindowBastion UiWindowBastion;
	public BastionDetailsTab Tab;

    public void OnPointerEnter(PointerEventData eventData)
    {
        UiWindowBastion.OnHoverStartsTab(Tab);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        UiWindowBastion.OnHoverEndsTab(Tab);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
