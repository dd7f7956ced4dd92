using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages hints which are being displayed during the loading
/// </summary>
public class LoadingHintsManager : MonoBehaviour
{
	public LoadingHints LoadingHints;

	/// <summary>
	/// Starts at -1 so that the first increment selects index 0.
	/// </summary>
	private int _orderIndex = -1;
	/// <summary>
	/// Holds raw Content (tag or text), not translations. It is kept per instance and shared by
	/// both selection modes.
	/// </summary>
	private List<string> _cachedDisplayedContent = new List<string>();
	private string TranslatedDemoLoadingString_;
	private string TranslatedDemoLoadingString
	{
		get
		{
			// A null or empty translation is not cached, so it is requested again on the next
			// read.
			if (string.IsNullOrEmpty(TranslatedDemoLoadingString_))
			{
				TranslatedDemoLoadingString_ = LanguageManager.Translate("LoadingScreenWait");
			}
			return TranslatedDemoLoadingString_;
		}
	}

	/// <summary>
	/// Game gets by default: random with returned bool = true.
	/// Should it be first run better decision is to get by order.
	/// If it is not first run last condition is executed - gets by not repeating itself
	/// </summary>
	public string GetProperTranslatedHint()
	{
		// When this flag is set, the fixed wait text replaces every hint.
		if (PetsManager.IsPtaki)
		{
			return TranslatedDemoLoadingString;
		}

		// A missing key reads as 0, so hints are shown in order until the pref is changed.
		if (GlobalDataSave.GetInt(PrefKeys.IsFirstGameEverStarted, 0) == 0)
		{
			return GetTranslatedHintInOrderToDisplay();
		}
		else
		{
			return GetUniqueTranslatedHintToDisplay();
		}
	}

	/// <summary>
	/// Gets hints by order and returns from scriptable object
	/// </summary>
	/// <returns>String to display in loading screen, if no hints returns empty string</returns>
	public string GetTranslatedHintInOrderToDisplay()
	{
		int hintsCount = LoadingHints.Hints.Count;
		_orderIndex++;

		// Wraps to 0. With an empty list, index 0 fails the check below and the error path returns
		// empty.
		if (_orderIndex >= hintsCount)
		{
			_orderIndex = 0;
		}

		if (_orderIndex < hintsCount)
		{
			SingleHint hint = LoadingHints.Hints[_orderIndex];
			string     content = hint.Content;
			// The untranslated Content is cached because the unique filter compares against
			// Content.
			_cachedDisplayedContent.Add(content);

			if (hint.IsTag == true)
			{
				content = LanguageManager.Translate(hint.Content);
			}

			return content;
		}

		Debug.LogError("[LoadingHintsManager] There is no hints in manager, please add some in scriptable object and try again");
		return string.Empty;
	}

	/// <summary>
	/// Gets hints excluding already displayed once and returns from scriptable object
	/// </summary>
	/// <returns>String to display in loading screen, if no hints returns empty string</returns>
	public string GetUniqueTranslatedHintToDisplay()
	{
		List<SingleHint> uniqueHints = GetUniqueSingleRandomHints();

		// if all hints were already displayed - start over with the full list

		if (uniqueHints.Count == 0)
		{
			// Starts a new round once every hint has been shown. An empty hint list still ends up
			// at the error below.
			uniqueHints = new List<SingleHint>(this.LoadingHints.Hints);
			_cachedDisplayedContent.Clear();
		}

		int amountOfUniqueHints = uniqueHints.Count;

		if (amountOfUniqueHints == 0)
		{
			Debug.LogError("[LoadingHintsManager] There is no hints in manager, please add some in scriptable object and try again");
			return string.Empty;
		}

		// The integer Random.Range excludes the maximum, so the index is always within the list.
		int rndIndex = Random.Range(0, amountOfUniqueHints);

		SingleHint hint = uniqueHints[rndIndex];
		string     content = hint.Content;
		_cachedDisplayedContent.Add(content);

		if (hint.IsTag == true)
		{
			content = LanguageManager.Translate(hint.Content);
		}

		return content;
	}

	/// <summary>
	/// Choses from hints list these which are not already displayed (determines by cached content)
	/// </summary>
	private List<SingleHint> GetUniqueSingleRandomHints()
	{
		List<SingleHint> cachedUniqueHints = new List<SingleHint>();

		int amount = LoadingHints.Hints.Count;

		for (int i = 0; i < amount; i++)
		{
			SingleHint hint = LoadingHints.Hints[i];

			if (_cachedDisplayedContent.Contains(hint.Content) == false)
			{
				cachedUniqueHints.Add(hint);
			}
		}

		return cachedUniqueHints;
	}
}

/// <summary>
/// One hint to display
/// </summary>
[System.Serializable]
public class SingleHint
{
	/// <summary>
	/// String which will be displayed
	/// </summary>
	public string Content;
	/// <summary>
	/// If true content is a translation tag
	/// </summary>
	public bool   IsTag;

}
