/*
 * Screen-space button that tracks an ObjectSpeaker every LateUpdate, moving to its screen position
 * and destroying itself once the speaker is gone; colors switch between two inspector-set values.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiObjectEditorButton : UiInteractionButton
{
	public Color DefaultColor;
	public Color NotActiveOnStartColor;
	protected ObjectSpeaker _speaker;

	public void Init(ObjectSpeaker speaker)
	{
		_speaker = speaker;
	}

	public void SetActive(bool state)
	{
		gameObject.SetActive(state);
	}

	private void LateUpdate()
	{
		if (_speaker == null)
		{
			Destroy(gameObject);
			return;
		}
		
		transform.position = EditorSTF.Camera.WorldToScreenPoint(_speaker.transform.position);
		if (gameObject.activeSelf)
		{
			// WorldToScreenPoint gives a negative z for points behind the camera; only the image
			// is hidden, the button object stays active.
			Button.image.enabled = transform.position.z >= 0f;
		}
	}

	public void SetInteractable(bool state)
	{
		Button.interactable = state;
	}

	public void SetButtonNotActiveOnStartColor()
	{
		BackgroundImage.color = NotActiveOnStartColor;
	}

	public void SetButtonDefaultColor()
	{
		BackgroundImage.color = DefaultColor;
	}
}
