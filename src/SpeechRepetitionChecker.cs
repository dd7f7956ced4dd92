using System.Collections.Generic;
using System;

public static class SpeechRepetitionChecker
{
    public static Dictionary<SpeechType, string> LastUsedSpeech = new Dictionary<SpeechType, string>();

    public static void PopulateDictionary()
    {
        foreach(SpeechType status in Enum.GetValues(typeof(SpeechType)))
        {
            if (!LastUsedSpeech.ContainsKey(status))
            {
                LastUsedSpeech.Add(status, string.Empty);
            }
        }
    }

    /// <summary>
    /// Has a side effect: whenever the text differs, it is stored as the new last text for this
    /// type.
    /// </summary>
    public static bool CheckIfSpeechHasBeenDoubledAndIfWeShouldReroll(SpeechType type, string RolledText)
    {
        string lastSpeechTextUsed = string.Empty;

        LastUsedSpeech.TryGetValue(type, out lastSpeechTextUsed);

        if (RolledText == lastSpeechTextUsed)
        {
            UnityEngine.Debug.Log("Trying to roll a new text because last used was the same : Rolled text " + RolledText);

            return true; //if yes then we should reroll for a new text
        }
        else
        {
            //we rolled a new text so we can still use this script and then the last used will be replaced with the current one
            LastUsedSpeech[type] = RolledText;
            return false;
        }
    }

    public static int CheckIfRandomTextAlreadyHasBeenUsed(Speech speech, SpeechType speechType, int randomText)
    {
        // With a single text, rerolling could never produce a different one, so it is accepted
        // even when repeated.
        if (speech.Texts.Count > 1)
        {
            if (CheckIfSpeechHasBeenDoubledAndIfWeShouldReroll(speechType, speech.Texts[randomText]))
            {
                // Rerolls until the text differs from the last one stored. If every entry holds
                // the same string, this never ends.
                while (CheckIfSpeechHasBeenDoubledAndIfWeShouldReroll(speechType, speech.Texts[randomText]))
                {
                    randomText = UnityEngine.Random.Range(0, speech.Texts.Count);
                }
            }
        }

        return randomText;
    }
}
