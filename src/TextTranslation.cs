/*
 * Sets a UI Text once at start to the formatted translation of a fixed progress-saved key.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextTranslation : MonoBehaviour
{
	public Text SavingProgress;
	private void Start()
	{
		SavingProgress.text = LanguageManager.Translate("GuiProgressSaved");
	}
}
