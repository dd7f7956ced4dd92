/*
 * Shows speech bubbles for a playable character. GenerateSpeech checks whether a new line may
 * interrupt the current one and may shift the situation to another enum member. It then looks up
 * the matching Speech and passes it to GenerateSpeechBubble, which builds the text and shows it
 * through the shared bubble manager. GetSpeechText replaces "#" in a line with the translated name
 * tag, or removes it for expeditions. AlreadySpeaking holds the final text; IsAlreadySpeaking and
 * ActualSpeechType hold the busy state, and SpeechHasEnded clears the flag so that non-urgent
 * lines can play again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSpeech : MonoBehaviour
{
    public Character Character;
    public bool IsAlreadySpeaking { get; private set; }
    /// <summary>
    /// Holds the text being built and then shown, not a situation.
    /// </summary>
    public string AlreadySpeaking;
    public SpeechType ActualSpeechType;

    public List<Speech> Speeches;

    private UiSpeechBubbleManager _uiSpeechBubbleManager
    {
        get
        {
            return StaticTagFinder.UiSpeechBubbleManager;
        }
    }
    public UiSpeechBubble UiSpeechBubble { get; private set; }

    /// <summary>
    /// Lists the situations that CheckForUnspeechableSpeech shifts before lookup; every other
    /// situation returns false and is spoken as it is.
    /// </summary>
    private bool IsSpeechUnspeechable(Situation situation)
    {
        switch (situation)
        {
            case Situation.Fatigued2_NonSpeechable:
                return true;
            case Situation.Fatigued3_NonSpeechable:
                return true;
            case Situation.Fatigued4_NonSpeechable:
                return true;
            case Situation.FeelingWorse_NotSpeechable:
                return true;
            case Situation.Hungry2_NonSpeechable:
                return true;
            case Situation.Hungry3_NonSpeechable:
                return true;
            case Situation.Hungry4_NonSpeechable:
                return true;
            case Situation.Sad2_NonSpeechable:
                return true;
            case Situation.Sad3_NonSpeechable:
                return true;
            case Situation.Sad4_NonSpeechable:
                return true;
            case Situation.Sad5_NonSpeechable:
                return true;
            case Situation.Sick2_NonSpeechable:
                return true;
            case Situation.Sick3_NonSpeechable:
                return true;
            case Situation.Sick4_NonSpeechable:
                return true;
            case Situation.Sick_NotSpeechable:
                return true;
            case Situation.Thirst2_NonSpeechable:
                return true;
            case Situation.Thirst3_NonSpeechable:
                return true;
            case Situation.Thirst4_NonSpeechable:
                return true;
            case Situation.Wounded2_NonSpeechable:
                return true;
            case Situation.Wounded3_NonSpeechable:
                return true;
            case Situation.Wounded4_NonSpeechable:
                return true;
            case Situation.WoundNotSpeechable:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Acts only when the chosen text contains "#": it puts the first text without "#" into
    /// AlreadySpeaking. Returns false when the chosen text has no "#" or when every text has one.
    /// </summary>
    private bool FindSpeechWithoutHash(Speech speech, int random)
    {
        if (speech.Texts[random].Contains("#"))
        {
            for (int j = 0; j < speech.Texts.Count; j++)
            {
                if (!speech.Texts[j].Contains("#"))
                {
                    AlreadySpeaking = speech.Texts[j];
                    return true;
                }
            }
        }
        return false;
    }

    private void GetSpeechText(Speech speech, SpeechType speechType, string characterNameTag)
    {
        // A random index in [0, Count), which SpeechRepetitionChecker may replace.
        int random = SpeechRepetitionChecker.CheckIfRandomTextAlreadyHasBeenUsed(speech, speechType, Random.Range(0, speech.Texts.Count));
        if (speechType == SpeechType.Expedition)
        {
            // For expeditions, characterNameTag holds comma-separated tags. When this character's
            // NameTag is among them and the chosen text contains "#", the first text without "#"
            // is used instead.
            string[] expeditionCharacters = characterNameTag.Split(',');
            for (int i = 0; i < expeditionCharacters.Length; i++)
            {
                if (Character.NameTag == expeditionCharacters[i])
                {
                    if (FindSpeechWithoutHash(speech, random))
                    {
                        // A text found here is translated; it has no "#" to replace.
                        AlreadySpeaking = LanguageManager.Translate(AlreadySpeaking);
                        return;
                    }
                }
            }
        }

        // Reached for non-expedition lines and for expedition lines that the loop did not settle.
        // Translation runs before "#" is replaced, so "#" is replaced only if it is still present
        // after translation.
        AlreadySpeaking = LanguageManager.Translate(speech.Texts[random]);
        // CheckForSpecialSpeech always returns false and leaves the text unchanged.
        CheckForSpecialSpeech(speech.Situation, ref AlreadySpeaking);

        if (speechType != SpeechType.Expedition)
        {
            AlreadySpeaking = AlreadySpeaking.Replace("#", LanguageManager.Translate(characterNameTag));
        }
        else
        {
            AlreadySpeaking = AlreadySpeaking.Replace("#", string.Empty);
        }        
    }

    private void CheckForUnspeechableSpeech(ref Situation situation, string characterNameTag)
    {
        if (IsSpeechUnspeechable(situation))
        {
            if (Character.NameTag == characterNameTag)
            {
                // Enum arithmetic: the character's own tag moves to the Situation member one place
                // later, and any other tag to the member two places later, so the result depends
                // on the declaration order of Situation.
                situation = situation + 1;
            }
            else
            {
                situation = situation + 2;
            }
        }
    }

    private bool CheckForSpecialSpeech(Situation situation, ref string speechText)
    {
        return false;
    }

    private UiBubbleInfo GetBubbleInfo(Transform whereToCenter, SpeechType speechType, string text, float timeOfBubble = 10.0f)
    {
        UiBubbleInfo bubbleInfo = new UiBubbleInfo
        {
            WhereToCenter = whereToCenter,
            WhereToStick = transform,
            AiSpeech = null,
            WhosSpeaking = this,
            SpeechType = speechType,
            TextToSay = text,
            BubbleLifeSpan = timeOfBubble
        };

        return bubbleInfo;
    }

    public bool GenerateSpeechBubble(Speech speech, SpeechType speechType, Transform whereToCenter, string characterNameTag)
    {
        if (speech != null && speech.Texts.Count > 0)
        {
            IsAlreadySpeaking = true;
            ActualSpeechType = speechType;

            GetSpeechText(speech, speechType, characterNameTag);
            
            // The bubble lasts 10 seconds here, compared with 5 for AI speech.
            UiBubbleInfo bubbleInfo = GetBubbleInfo(whereToCenter, speechType, AlreadySpeaking, 10f);

            if (UiSpeechBubble == null)
            {
                UiSpeechBubble = _uiSpeechBubbleManager.InstantiateSpeechBubble(bubbleInfo);
            }
            _uiSpeechBubbleManager.ShowSpeech(UiSpeechBubble, bubbleInfo);

            return true;
        }
        return false;
    }
    
    private bool CanSpeechBeSpoken(SpeechType speechType)
    {
        // An urgent new line may cut off only a line that is not urgent, so an alert never cuts off
        // another alert.
        bool isNewLineUrgent = speechType == SpeechType.Alarm || speechType == SpeechType.Error;
        bool isCurrentLineNotUrgent = ActualSpeechType != SpeechType.Alarm && ActualSpeechType != SpeechType.Error;
       
        // A character that is not playable never speaks, whatever its busy state.
        return (!IsAlreadySpeaking || (IsAlreadySpeaking && isNewLineUrgent && isCurrentLineNotUrgent)) && Character.IsPlayable;
    }

    /// <summary>
    /// NameTag is needed for expedition.
    /// </summary>
    public bool GenerateSpeech(Situation situation, SpeechType speechType, Transform whereToCenter, string characterNameTag = null)
    {
        if (CanSpeechBeSpoken(speechType))
        {
            // Cleared before lookup, so if the shifted situation has no Speech, the character ends
            // up not speaking and the interrupted line no longer blocks new ones.
            IsAlreadySpeaking = false;
            CheckForUnspeechableSpeech(ref situation, characterNameTag);

            // Find returns null when no entry matches, and GenerateSpeechBubble then returns
            // false.
            Speech speech = Speeches.Find(x => x.Situation == situation);
            bool generatedSpeechBubble = GenerateSpeechBubble(speech, speechType, whereToCenter, characterNameTag);                        
            return generatedSpeechBubble;
        }
        return false;
    }

    public void SpeechHasEnded()
    {
        IsAlreadySpeaking = false;
    }
}
