/*
 * Clicks the assigned button when its hotkey goes down, unless an input field is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPaletteNavigationButton : MonoBehaviour
{
	public KeyCode Hotkey;
	public Button Button;

	private void Update()
	{
		if (Input.GetKeyDown(Hotkey) && !EditorHotkeysController.IsInputFieldActive)
			Button.onClick.Invoke();
	}
}
