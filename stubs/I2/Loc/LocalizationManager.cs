// Replacement for the I2 Localization package's I2.Loc.LocalizationManager: the terms and their
// translations are read from the data file Resources/I2Languages.txt (tab-separated, UTF-8; the
// header row is "Key" followed by one language name a column, e.g. English, Polish; then one row a
// term: the term, then its text in each language; an empty cell is a missing translation; blank
// lines are skipped). Right-to-left fixing and parameters are not applied (no such language or
// parameter is in the data).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string DataFile = "I2Languages";

        static List<string> s_Languages;
        static List<string> s_Terms;
        static Dictionary<string, string[]> s_Translations;

        static LocalizationManager()
        {
            EngineHost.AddResetAction(() => s_Terms = null);
        }

        static void EnsureLoaded()
        {
            if (s_Terms != null) return;
            s_Languages = new List<string>();
            s_Terms = new List<string>();
            s_Translations = new Dictionary<string, string[]>();
            TextAsset asset = Resources.Load<TextAsset>(DataFile);
            if (asset == null)
            {
                Debug.LogError("Localization data " + DataFile + " not found in Resources");
                return;
            }
            string[] lines = asset.text.Split('\n');
            bool header = true;
            foreach (string raw in lines)
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0) continue;
                string[] cells = line.Split('\t');
                if (header)
                {
                    for (int i = 1; i < cells.Length; i++) s_Languages.Add(cells[i].Trim());
                    header = false;
                    continue;
                }
                string term = cells[0].Trim();
                if (term.Length == 0) continue;
                var texts = new string[s_Languages.Count];
                for (int i = 0; i < texts.Length; i++) texts[i] = i + 1 < cells.Length ? cells[i + 1] : "";
                if (!s_Translations.ContainsKey(term)) s_Terms.Add(term);
                s_Translations[term] = texts;
            }
        }

        /// <summary>Every term in the data, in file order.</summary>
        public static List<string> GetTermsList()
        {
            EnsureLoaded();
            return new List<string>(s_Terms);
        }

        /// <summary>
        /// The term's text in <paramref name="overrideLanguage"/> (the first language of the data when
        /// null): "" when that cell is empty, null when the term or the language is not in the data.
        /// </summary>
        public static string GetTermTranslation(string term, bool FixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null,
            string overrideLanguage = null)
        {
            EnsureLoaded();
            string[] texts;
            if (term == null || !s_Translations.TryGetValue(term, out texts)) return null;
            int column = overrideLanguage == null ? 0 : s_Languages.FindIndex(l => string.Equals(l, overrideLanguage, StringComparison.OrdinalIgnoreCase));
            if (column < 0 || column >= texts.Length) return null;
            return texts[column];
        }
    }
}
