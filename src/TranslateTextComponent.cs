/*
 * Translates a key once at start into a UI Text or TextMeshPro label, wrapping it in optional
 * prefix and suffix text.
 */
using System;

using TMPro;

using UnityEngine;
using UnityEngine.UI;


public class TranslateTextComponent : MonoBehaviour {

	public Text UnityText;
	public TextMeshProUGUI TextMeshPro;

	public string TranslationText = string.Empty;
	//only one is entered for now, can be changed
	public string Prefix = string.Empty;
	public string Sufix = string.Empty;

	void Start ()
	{
		// Unset references are looked up on this object, Text first; when both are set, only
		// UnityText is written.
		if (UnityText == null && TextMeshPro == null)
		{
			UnityText = GetComponent<Text>();
			if (UnityText == null)
			{
				TextMeshPro = GetComponent<TextMeshProUGUI>();
			}
		}
		
		if (UnityText != null)
		{
			// A missing key shows the key text itself, since Translate falls back to it.
			UnityText.text = LanguageManager.Translate(TranslationText).Replace(@"\n", Environment.NewLine);
			// Prefix and Sufix wrap the translated text; with both empty the text stays as
			// translated.
			if (!string.IsNullOrEmpty(Prefix) || !string.IsNullOrEmpty(Sufix))
			{
				UnityText.text = string.Format("{0}{1}{2}", Prefix, UnityText.text, Sufix);
			}
		}
		else if (TextMeshPro != null)
		{
			TextMeshPro.text = LanguageManager.Translate(TranslationText).Replace(@"\n", Environment.NewLine);
			if (!string.IsNullOrEmpty(Prefix) || !string.IsNullOrEmpty(Sufix))
			{
				TextMeshPro.text = string.Format("{0}{1}{2}", Prefix, TextMeshPro.text, Sufix);
			}
		}
		else
			Debug.Log($"Komponent Text i TMP jest nullem, uzupełnij referencje w inspektorze. [{gameObject.name}]");

	}
}
