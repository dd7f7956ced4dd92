/*
 * Loads every I2 Localization term into two in-memory tables, one for the chosen game language and
 * one for English, and serves lookups and rich-text formatting from them. The static constructor
 * runs Load once: LoadRegistry picks the language from the saved setting or the system locale,
 * then LoadLanguage fills the tables. Lookups never call I2 again, so after ChangeLanguage the
 * text changes only once LoadLanguage or FakeConstructor runs. When the game language is English
 * both tables are one dictionary object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using I2.Loc;

using JetBrains.Annotations;

using UnityEngine;

public static class LanguageManager
{
	/// <summary>
	/// Name I2 uses for English; also the fallback for empty translations and for unmapped
	/// Languages values.
	/// </summary>
	const string DefaultLanguage = "English";
	public static Languages GameLanguage;

	/// <summary>
	/// Holds the term list only while LoadLanguage runs; it is emptied at the end.
	/// </summary>
	static List<string> _tags;
	static Dictionary<string, string> LanguageBase;
	/// <summary>
	/// Shares the LanguageBase instance whenever GameLanguage is EN.
	/// </summary>
	static Dictionary<string, string> EnglishBase;

	static LanguageManager()
	{
		_tags = new List<string>();
		LanguageBase = new Dictionary<string, string>();
		EnglishBase = new Dictionary<string, string>();

		Load();
	}

	/// <summary>
	/// Reloads language and tables on request; the first use of the class has already run Load once
	/// through the static constructor.
	/// </summary>
	public static void FakeConstructor()
	{
		Load();
	}

	static void Load()
	{
		LoadRegistry();
		LoadLanguage();
	}

	/// <summary>
	/// Both Chinese and ChineseSimplified give CN, and every unlisted system language gives EN.
	/// </summary>
	public static Languages TryGettingSystemLanguage()
	{
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Bulgarian:
				return Languages.BUL;
			case SystemLanguage.Dutch:
				return Languages.DUT;
			case SystemLanguage.English:
				return Languages.EN;
			case SystemLanguage.French:
				return Languages.FR;
			case SystemLanguage.German:
				return Languages.DE;
			case SystemLanguage.Greek:
				return Languages.GRE;
			case SystemLanguage.Italian:
				return Languages.ITA;
			case SystemLanguage.Polish:
				return Languages.PL;
			case SystemLanguage.Portuguese:
				return Languages.POR;
			case SystemLanguage.Russian:
				return Languages.RU;
			case SystemLanguage.Spanish:
				return Languages.ES;
			case SystemLanguage.Swedish:
				return Languages.SWE;
			case SystemLanguage.Turkish:
				return Languages.TR;
			case SystemLanguage.Japanese:
				return Languages.JAP;
			case SystemLanguage.Chinese:
				return Languages.CN;
			case SystemLanguage.ChineseSimplified:
				return Languages.CN;
			case SystemLanguage.ChineseTraditional:
				return Languages.CNT;
			case SystemLanguage.Korean:
				return Languages.KO;
			default:
				return Languages.EN;
		}
	}
	public static void LoadRegistry()
	{
		// An empty stored value means no choice was saved, so the system language is used; it is
		// not written back here.
		var registryKey = GlobalDataSave.GetString("Language", string.Empty);
		if (!string.IsNullOrEmpty(registryKey))
		{
			// Parsing ignores case, so a stored "pl" gives PL; a value naming no Languages member
			// makes Enum.Parse throw.
			GameLanguage = (Languages)Enum.Parse(typeof(Languages), registryKey, true);
		}
		else
		{
			GameLanguage = TryGettingSystemLanguage();
			Debug.Log("RegKey was null, assigning GameLanguage from system and setting " + GameLanguage.ToString());
		}
	}

	public static void LoadLanguage()
	{
		// None gets one retry from the saved setting, and English if that still gives None.
		if (GameLanguage == Languages.None)
		{
			Debug.Log($"GameLanguage {GameLanguage} is null, reloading from registry.");
			LoadRegistry();
		}
		if (GameLanguage == Languages.None)
		{
			Debug.LogError("Couldn't load language, switching to english");
			GameLanguage = Languages.EN;
		}
		_tags = new List<string>(LocalizationManager.GetTermsList());
		string LongLanguageNameBase = GetLongNameFromShortcut(GameLanguage);
		FillLocalization(LongLanguageNameBase, LanguageBase);

		if (GameLanguage != Languages.EN)
		{
			// After an earlier English load EnglishBase is the same object as LanguageBase, so
			// filling English into it would overwrite the new language's entries; it gets its own
			// dictionary first.
			if (ReferenceEquals(EnglishBase, LanguageBase))
			{
				EnglishBase = new Dictionary<string, string>();
			}
			LongLanguageNameBase = GetLongNameFromShortcut(Languages.EN);
			FillLocalization(LongLanguageNameBase, EnglishBase);
		}
		else
		{
			EnglishBase = LanguageBase;
		}

		_tags.Clear();
	}

	/// <summary>
	/// Writes one entry per term, replacing existing values; a term empty in longLanguage takes
	/// whatever the English lookup returns instead.
	/// </summary>
	static void FillLocalization(string longLanguage, Dictionary<string, string> database)
	{
		for (int i = 0; i < _tags.Count; i++)
		{
			var translation = LocalizationManager.GetTermTranslation(_tags[i], true, 0, true, false, null, longLanguage);
			if (string.IsNullOrEmpty(translation))
			{				
				translation = LocalizationManager.GetTermTranslation(_tags[i], true, 0, true, false, null, DefaultLanguage);
			}

			if (database.ContainsKey(_tags[i]))
			{
				database[_tags[i]] = translation;
			}
			else
			{
				database.Add(_tags[i], translation);
			}
		}
	}

	[PublicAPI]
	public static bool IsInLocalization(string wordType)
	{
		if (string.IsNullOrEmpty(wordType))
		{
			return false;
		}

		// A key stored with a null value counts as absent, the same as a missing key.
		LanguageBase.TryGetValue(wordType, out var value);
		if (value == null)
		{

			return false;
		}
		return true;
	}

	[PublicAPI]
	public static string GetEnglishTranslation(string wordType)
	{
		if (string.IsNullOrEmpty(wordType))
		{
			return wordType;
		}

		EnglishBase.TryGetValue(wordType, out var value);

		if (value == null)
		{
			value = $"English translation missing for sentence: {wordType}";
			Debug.LogError(value);
		}

		return value;
	}

	/// <summary>
	/// With ignoreError true a missing term falls back to the key itself; with false it gives null,
	/// returned unchanged. Each colour pattern also matches a bare &lt;&gt;, since its word part is
	/// optional.
	/// </summary>
	[PublicAPI]
	public static string GetFormatedTranslation(this string translationKey, bool ignoreError = false)
	{
		string translation = ignoreError ? GetTranslationWithDebug(translationKey) : GetTranslation(translationKey);
		if (translation != null)
		{
			string regexGreen = @"(<)((green){0,1})(>)";
			string regexYellow = @"(<)((yellow){0,1})(>)";
			string regexRed = @"(<)((red){0,1})(>)";
			string regexBlue = @"(<)((blue){0,1})(>)";

			bool green = Regex.IsMatch(translation, regexGreen, RegexOptions.IgnoreCase);
			bool yellow = Regex.IsMatch(translation, regexYellow, RegexOptions.IgnoreCase);
			bool red = Regex.IsMatch(translation, regexRed, RegexOptions.IgnoreCase);
			bool blue = Regex.IsMatch(translation, regexBlue, RegexOptions.IgnoreCase);
			// Named colours win: only those four tags are rewritten, green first, so a bare <>
			// becomes the green tag. For example "<red>Hit</>" becomes "<color=#d54022>Hit</>"
			// here and "<color=#d54022>Hit</color>" after the closing-tag step.
			if (green || yellow || red || blue)
			{
				if (green)
				{
					// zielony szary 1ece75
					translation = Regex.Replace(translation, regexGreen, $"<color=#{"1ece75"}>", RegexOptions.IgnoreCase);
				}
				if (yellow)
				{
					// zolty szary dfd23d
					translation = Regex.Replace(translation, regexYellow, $"<color=#{"dfd23d"}>", RegexOptions.IgnoreCase);
				}
				if (red)
				{
					// czerwony d54022
					translation = Regex.Replace(translation, regexRed, $"<color=#{"d54022"}>", RegexOptions.IgnoreCase);
				}
				if (blue)
				{
					// niebieski 3FB3C7FF
					translation = Regex.Replace(translation, regexBlue, $"<color=#{"3FB3C7FF"}>", RegexOptions.IgnoreCase);
				}
			}
			else
			{
				// Every tag of letters, digits, spaces and an optional leading # turns into a
				// colour tag: "<#ff0000>x" gives "<color=#ff0000>x", and "<b>" gives "<color=b>".
				string regexEveryColor = @"(<)(#{0,1}[a-z A-Z 0-9]*)(>)";
				translation = Regex.Replace(translation, regexEveryColor, $"<color=$2>");
			}
			// Closing tags of the same shape, such as </>, </b> or </#ff0000>, become </color> in
			// both branches.
			translation = Regex.Replace(translation, @"<\/#{0,1}[a-z A-Z 0-9]*>", $"</color>");
			// Literal backslash-n pairs become real line breaks before trimming.
			translation = translation.Replace(@"\n", Environment.NewLine);
			return translation.Trim();
		}
		return null;
	}

	[PublicAPI]
	public static string GetTranslationWithDebug(string wordType)
	{
		// A missing key is returned as its own text, so the UI shows the key rather than nothing.
		if (string.IsNullOrEmpty(wordType))
		{
			return wordType;
		}

		if (!LanguageBase.TryGetValue(wordType, out var value))
		{
			value = wordType;
		}

		return value;
	}

	[PublicAPI]
	public static string GetTranslation(string wordType)
	{
		// Gives null for a missing key; a null key makes the dictionary throw
		// ArgumentNullException.
		LanguageBase.TryGetValue(wordType, out var value);
		return value;
	}

	public static string Translate(this string input)
	{
		// Empty input gives an empty string, null gives null, and a missing term gives its
		// formatted key.
		return input.GetFormatedTranslation(true);
	}

	public static bool HasTranslation(this string input)
	{
		// Checks presence only, so a key stored with a null value counts here, unlike
		// IsInLocalization.
		return LanguageBase.ContainsKey(input);
	}
	public static string TranslateEnglish(this string input)
	{
		return GetEnglishTranslation(input);
	}

	/// <summary>
	/// Collects, per I2 language name, each character used across all terms, with the same English
	/// fallback as FillLocalization; it reads I2 directly, not the loaded tables.
	/// </summary>
	public static Dictionary<string, List<char>> GetAllCharacters()
	{
		Dictionary<string, List<char>> database = new Dictionary<string, List<char>>();
		List<string> tags = new List<string>(LocalizationManager.GetTermsList());
		foreach (Languages language in Enum.GetValues(typeof(Languages)))
		{
			string longNameBase = GetLongNameFromShortcut(language);
			// Several enum values share a name, such as BR and POR, so later ones are only logged.
			if (!database.ContainsKey(longNameBase))
			{
				database.Add(longNameBase, new List<char>());
				HashSet<char> characters = new HashSet<char>();
				for (int i = 0; i < tags.Count; i++)
				{
					string translation = LocalizationManager.GetTermTranslation(tags[i], true, 0, true, false, null, longNameBase);
					if (string.IsNullOrEmpty(translation))
					{
						translation = LocalizationManager.GetTermTranslation(tags[i], true, 0, true, false, null, DefaultLanguage);
					}

					foreach (char character in translation ?? string.Empty)
					{
						characters.Add(character);
					}
				}

				// The HashSet drops repeats, so each character appears once, in no guaranteed
				// order.
				database[longNameBase] = characters.ToList();
			}
			else
			{
				Debug.LogFormat("language duplicate: {0}", longNameBase);
			}
		}

		return database;
	}

	public static void ChangeLanguage(Languages language)
	{
		// Only stores the choice and sets GameLanguage; the tables keep the old language until
		// LoadLanguage runs.
		GlobalDataSave.SetString("Language", language.ToString());
		GameLanguage = language;

	}

	/// <summary>
	/// BR and POR share one name, and None or any unlisted value gives English.
	/// </summary>
	static string GetLongNameFromShortcut(Languages language)
	{
		switch (language)
		{
			case Languages.PL:
				return "Polish";
			case Languages.EN:
				return DefaultLanguage;
			case Languages.DE:
				return "German";
			case Languages.RU:
				return "Russian";
			case Languages.ITA:
				return "Italian";
			case Languages.GRE:
				return "Greek";
			case Languages.DUT:
				return "Dutch";
			case Languages.BUL:
				return "Bulgarian";
			case Languages.FR:
				return "French";
			case Languages.BR:
			case Languages.POR:
				return "Portuguese Brazilian";
			case Languages.SWE:
				return "Swedish";
			case Languages.TR:
				return "Turkish";
			case Languages.ES:
				return "Spanish";
			case Languages.CN:
				return "Chinese";
			case Languages.JAP:
				return "Japanese";
			case Languages.CNT:
				return "Chinese Traditional";
			case Languages.KO:
				return "Korean";
			default:
				return DefaultLanguage;
		}
	}
}
