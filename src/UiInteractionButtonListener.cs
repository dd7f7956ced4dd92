/*
 * Receives Unity pointer events on the button's object and forwards each one to the linked
 * UiInteractionButton. On click, it plays that button's stored clip when the clicked button is
 * interactable, and the error sound otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiInteractionButtonListener : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler, ISoundPlayable
{
	public UiInteractionButton UiInteractionButton;
	
	public virtual void OnPointerEnter(PointerEventData eventData)
	{
		UiInteractionButton.OnPointerEnter(eventData);
	}

	public virtual void OnPointerExit(PointerEventData eventData)
	{
		UiInteractionButton.OnPointerExit(eventData);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		UiInteractionButton.OnPointerUp(eventData);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		UiInteractionButton.OnPointerDown(eventData);
	}

	public void PlaySoundOnClick(LastClickedButtonEventArgs eventArgs)
	{
		// The stored clip is set by SendToWork, or by Initialize for disabled data.
		if (eventArgs.LastClickedButton.interactable)
		{
			StaticTagFinder.AudioController.PlayInterfaceSound(UiInteractionButton.GetCorrectAudioClip);
		}
		else
		{
			StaticTagFinder.AudioController.PlayErrorSound();
		}
	}
}
