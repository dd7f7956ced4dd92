/*
 * Turns the highlight image on while the pointer is over this UI element and off when the pointer
 * leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiHoverHighlighter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image TextHighlighterImage;

    public void OnPointerEnter(PointerEventData eventData)
    {
        TextHighlighterImage.enabled = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TextHighlighterImage.enabled = false;
    }
}
