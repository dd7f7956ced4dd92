/*
 * Sets the assigned TextMeshPro label once at start to the formatted translation of its key.
 */
using TMPro;

using UnityEngine;

public class TMProTextTranslator : MonoBehaviour
{
	public string TextToTranslate;

	public TextMeshProUGUI Text;

	void Start()
	{
		Text.text = LanguageManager.Translate(TextToTranslate);
	}
}
