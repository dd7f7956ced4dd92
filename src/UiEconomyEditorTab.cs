/*
 * Shows or hides one economy editor tab. Setting IsOpen toggles the tab object and colours its
 * button with SelectedColor or NotSelectedColor to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEconomyEditorTab : MonoBehaviour
{
	public Color SelectedColor;
	public Color NotSelectedColor;

	public Button UiTabButton;

	public EconomyTab Tab;
	private bool _isOpen;

	public bool IsOpen
	{
		get => _isOpen;
		set
		{
			gameObject.SetActive(value);

			SetButtonHighlight(value);

			_isOpen = value;
		}
	}

	private void SetButtonHighlight(bool value)
	{
		UiTabButton.image.color = value ? SelectedColor : NotSelectedColor;
	}
}
