/*
 * Drives speech bubbles for one AI-controlled object. Start copies the situation-to-text list from
 * the shared speech database. GenerateSpeechBubble picks a line for a situation, translates it and
 * shows it through the shared bubble manager, and SpeechEnds hides it again. IsAlreadySpeaking and
 * AlreadySpeaking are the shared state: while IsAlreadySpeaking is true, every new request is
 * refused, so the current speech must end first. One bubble is created on first use and reused for
 * every later line.
 */
using System.Collections.Generic;
using UnityEngine;

public class AiSpeech : MonoBehaviour
{
    public GameObject AiWhereAttachedIsSpeech;
    public bool IsAlreadySpeaking { get; private set; }
    /// <summary>
    /// Read from StaticTagFinder on every access rather than cached, so OnDestroy checks the value
    /// it holds at that moment.
    /// </summary>
    private UiSpeechBubbleManager _uiSpeechBubbleManager
    {
        get
        {
            return StaticTagFinder.UiSpeechBubbleManager;            
        }
    }
    private UiSpeechBubble _uiSpeech;

    public List<Speech> Speeches = new List<Speech>();
    /// <summary>
    /// Situation of the current line, reset to Situation.None by SpeechEnds; AiSpeechManager
    /// searches speakers by this value.
    /// </summary>
    public Situation AlreadySpeaking;
    
    void Start()
    {
        Speeches = StaticTagFinder.SpeechDB.Speeches;
    }

    private void OnDestroy()
    {
        // The speaker is removed from the manager only while a manager is still available.
        if (_uiSpeechBubbleManager != null)
        {
            _uiSpeechBubbleManager.EnemyCanNoLongerSpeak(this);
        }
    }

    public void SpeechEnds()
    {
        _uiSpeechBubbleManager.InstantHideSpeech(_uiSpeech);
        IsAlreadySpeaking = false;
        AlreadySpeaking = Situation.None;
    }

    public bool GenerateSpeechBubble(Situation situation, SpeechType speechType, Transform whereToCenter, string characterName = null)
    {
        if (IsAlreadySpeaking)
        {
            return false;
        }

        // Find returns the first entry for the situation, so later entries with the same situation
        // are never used.
        Speech speeches = Speeches.Find(x => x.Situation == situation);
        if (speeches != null && speeches.Texts.Count > 0)
        {
            IsAlreadySpeaking = true;
            string text = LanguageManager.Translate(GetSpeechText(speeches, speechType, characterName));
            Debug.Log(string.Format("{0} powiedziałem speecha {1}", AiWhereAttachedIsSpeech.name, situation.ToString()));
            
            AlreadySpeaking = situation;
            
            UiBubbleInfo bubbleInfo = GetBubbleInfo(whereToCenter, speechType, text, 5);

            if (_uiSpeech == null)
            {
                _uiSpeech = _uiSpeechBubbleManager.InstantiateSpeechBubble(bubbleInfo);
            }
            _uiSpeechBubbleManager.ShowSpeech(_uiSpeech, bubbleInfo);

            return true;
        }
        else
        {
            Debug.Log(string.Format("{0} nie mam wpiętego odpowiedniego speecha do: {1} {2}", AiWhereAttachedIsSpeech.name, situation.ToString(),speechType.ToString()));
        }

        return false;
    }

    private string GetSpeechText(Speech speech, SpeechType speechType, string characterName)
    {
        // Starts from a random index in [0, Count), which SpeechRepetitionChecker may replace;
        // with three texts, Random.Range(0, 3) gives 0, 1 or 2.
        int random = SpeechRepetitionChecker.CheckIfRandomTextAlreadyHasBeenUsed(speech, speechType, Random.Range(0, speech.Texts.Count));

        return speech.Texts[random];
    }

    private UiBubbleInfo GetBubbleInfo(Transform whereToCenter, SpeechType speechType, string text, float timeOfBubble = 5.0f)
    {
        UiBubbleInfo bubbleInfo = new UiBubbleInfo
        {
            WhereToCenter = whereToCenter,
            WhereToStick = transform,
            AiSpeech = this,
            WhosSpeaking = null,
            SpeechType = speechType,
            TextToSay = text,
            BubbleLifeSpan = timeOfBubble
        };

        return bubbleInfo;
    }

    /// <summary>
    /// Clears only the busy flag; unlike SpeechEnds, it leaves the bubble and AlreadySpeaking
    /// unchanged.
    /// </summary>
    public void SpeechHasEnded()
    {
        IsAlreadySpeaking = false;
    }
}
