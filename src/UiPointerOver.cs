/*
 * Tracks whether the pointer is over this UI element using EventSystem enter and exit events, and
 * clears the flag on disable because no exit event arrives while the element is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiPointerOver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public bool IsPointerOver { get; private set; }

	private void OnDisable()
	{
		IsPointerOver = false;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		IsPointerOver = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		IsPointerOver = false;
	}

}
