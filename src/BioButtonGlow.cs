using UnityEngine;
using UnityEngine.UI;

public class BioButtonGlow : MonoBehaviour
{
	/// <summary>
	/// Refreshes the marker for whichever character is selected at call time.
	/// </summary>
	public void SetNewEntryGraphic()
	{
		UiManager.Instance.UiCharacterPanel.SetNewEntryGraphic(StaticTagFinder.UnitsManager.SelectedCharacter);
	}
}
