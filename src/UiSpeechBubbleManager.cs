/*
 * Owns all speech bubbles. It instantiates them from a prefab, keeps them in _uiSpeeches, and on
 * each load-balancer tick advances their lifetimes, fires alarm ticks and starts fade-outs. Fades
 * are coroutines on this manager that lerp background and text alpha and end by calling
 * OnSpeechEnds. Every bubble is hidden instantly on the registered game-mode change and at the
 * start of each new day. Hidden bubbles stay in the list and can be shown again through
 * ShowSpeech. Only EnemyCanNoLongerSpeak removes one and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiSpeechBubbleManager : MonoBehaviour, ILoadBalancerTick
{

    public UiSpeechBubble SpeechBubblePrefab;

    private float                       _timer;
    /// <summary>
    /// Seconds that a bubble's TimeSinceLastTick must reach before it gets its next alarm tick.
    /// </summary>
    private const float                 _timerTick = 0.025f;
    private int _loadBalancerId;

    /// <summary>
    /// Every bubble created by InstantiateSpeechBubble, shown or hidden, until
    /// EnemyCanNoLongerSpeak removes it.
    /// </summary>
    private List<UiSpeechBubble>        _uiSpeeches = new List<UiSpeechBubble>();


    void Start()
    {
        AddLoadBalancerTick();
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge, true, InstantHideAllSpeeches, new []{GameMode.NightChoices});

        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.VeryHigh, InstantHideAllSpeeches);
    }

    private void OnDestroy()
    {
        RemoveLoadBalancerTick();
    }

    #region ILoadBalancerTick

    public void RemoveLoadBalancerTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }

    #endregion

    // this calls in LoadBalancer class 
    public void UpdateTick()
    {
        // Each bubble is advanced by the current frame's deltaTime.
        _timer = Time.deltaTime;
        UpdateSpeechBubbles(_uiSpeeches);
    }

    private void UpdateSpeechBubbles(List<UiSpeechBubble> speechBubbles)
    {
        for (var index = speechBubbles.Count - 1; index >= 0; index--)
        {
            var uiSpeechBubble = speechBubbles[index];
            // Counting pauses while a fade runs, so the lifespan starts once the fade-in has
            // finished. Example: MaxLifeSpan 3 at 0.02 s per tick expires after 150 counted ticks.
            if (!uiSpeechBubble.IsChangingAlpha && uiSpeechBubble.IsActive)
            {
                uiSpeechBubble.ActualLifeSpan += _timer;
                uiSpeechBubble.TimeSinceLastTick += _timer;
            }
            // Expiry is checked before the alarm tick, so a bubble that expires gets no alarm tick
            // in that pass. StartDeactivatingSpeech clears IsActive, so the fade-out starts only
            // once.
            if (uiSpeechBubble.ActualLifeSpan >= uiSpeechBubble.MaxLifeSpan && uiSpeechBubble.IsActive)
            {
                StartDeactivatingSpeech(uiSpeechBubble);
            }
            else if (uiSpeechBubble.TimeSinceLastTick >= _timerTick)
            {
                uiSpeechBubble.NextAlarmTick();
            }
        }
    }

    private void InstantHideAllSpeeches()
    {
        for (var i = 0; i < _uiSpeeches.Count; i++)
        {
            InstantHideSpeech(_uiSpeeches[i]);
        }
    }

    /// <summary>
    /// A null bubble is ignored. Otherwise both alphas drop to 0 at once, with no coroutine, and
    /// the owner is notified.
    /// </summary>
    public void InstantHideSpeech(UiSpeechBubble uiSpeechBubble)
    {
        if (uiSpeechBubble != null)
        {
            uiSpeechBubble.Situation = Situation.None;
            uiSpeechBubble.ActualLifeSpan = 0f;
            uiSpeechBubble.IsChangingAlpha = false;
            var backgroundColor = uiSpeechBubble.BackgroundImage.color;
            var textColor = uiSpeechBubble.Text.color;

            uiSpeechBubble.BackgroundImage.color = new Color(backgroundColor.r, backgroundColor.g, backgroundColor.b, 0);
            uiSpeechBubble.Text.color = new Color(textColor.r, textColor.g, textColor.b, 0);
            uiSpeechBubble.OnSpeechEnds();
        }
    }

    private void StartDeactivatingSpeech(UiSpeechBubble uiSpeechBubble)
    {
        uiSpeechBubble.IsActive = false;
        StartCoroutine(FadeTo(uiSpeechBubble, 0.0f, uiSpeechBubble.HideTime));
    }

    private IEnumerator FadeTo(UiSpeechBubble uiSpeechBubble, float value, float time)
    {
        // Counting starts from zero once the fade ends and IsChangingAlpha is cleared again.
        uiSpeechBubble.ActualLifeSpan = 0f;
        uiSpeechBubble.IsChangingAlpha = true;
        var initBackgroundColor = uiSpeechBubble.BackgroundImage.color;
        var initTextColor = uiSpeechBubble.Text.color;
        var startBackgroundAlpha = initBackgroundColor.a;
        // A target of 1 means a fade-in, so the background returns to its captured prefab alpha,
        // for example 0.8, while the text goes to full 1.
        var desiredBackgroundAlpha = value == 1.0f ? uiSpeechBubble.InitBackgroundAlphaValue : value;
        var startTextAlpha = initTextColor.a;
        // t advances by deltaTime / time each frame. For example, time 0.5 at 0.02 s per frame
        // steps by 0.04, which takes about 25 frames.
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / time)
        {
            var newBackgroundColor = new Color(initBackgroundColor.r, initBackgroundColor.g, initBackgroundColor.b,
                Mathf.Lerp(startBackgroundAlpha, desiredBackgroundAlpha, t));
            var newTextColor = new Color(initTextColor.r, initTextColor.g, initTextColor.b, Mathf.Lerp(startTextAlpha, value, t));

            uiSpeechBubble.BackgroundImage.color = newBackgroundColor;
            uiSpeechBubble.Text.color = newTextColor;
            yield return null;
        }

        // The loop exits before t reaches 1, so the final values are written exactly here.
        uiSpeechBubble.BackgroundImage.color = new Color(initBackgroundColor.r, initBackgroundColor.g, initBackgroundColor.b, desiredBackgroundAlpha);
        uiSpeechBubble.Text.color = new Color(initTextColor.r, initTextColor.g, initTextColor.b, value);
        uiSpeechBubble.OnSpeechEnds();
    }

    /// <summary>
    /// Blocks the first bubble found for this character. ShowSpeech then refuses it, and the bubble
    /// stays in the list.
    /// </summary>
    public void CharacterCanNoLongerSpeak(CharacterSpeech whosSpeaking)
    {
        var speechOfThisCharacter = _uiSpeeches.Find(x => x.CharacterSpeech == whosSpeaking);
        if(speechOfThisCharacter != null)
            speechOfThisCharacter.IsBlocked = true;
    }

    public void EnemyCanNoLongerSpeak(AiSpeech whosSpeaking)
    {
        var speechOfThisCharacter = _uiSpeeches.Find(x => x.AiSpeech == whosSpeaking);
        if(speechOfThisCharacter != null)
        {
            speechOfThisCharacter.IsBlocked = true;
            // Removed from the list right away so the tick stops updating it, while Destroy is
            // delayed by 10 s.
            _uiSpeeches.Remove(speechOfThisCharacter);
            Destroy(speechOfThisCharacter.gameObject, 10f);
        }
    }

    public void ShowSpeech(UiSpeechBubble uiSpeech, UiBubbleInfo bubbleInfo)
    {
        // A bubble is shown only when it exists, is not fading, not already active and not
        // blocked.
        if ((uiSpeech != null) && (!uiSpeech.IsChangingAlpha && !uiSpeech.IsActive && !uiSpeech.IsBlocked))
        {
            uiSpeech.IsActive = true;
            uiSpeech.InitValues(bubbleInfo);
            StartCoroutine(FadeTo(uiSpeech, 1.0f, uiSpeech.ShowTime));
        }
    }

    public UiSpeechBubble InstantiateSpeechBubble(UiBubbleInfo bubbleInfo)
    {
        var speechBubble = Instantiate(SpeechBubblePrefab, UiManager.Instance.SpeechBubblesHolder);
        // Shown before it is registered. InitValues activates the object before FadeTo reads
        // InitBackgroundAlphaValue.
        ShowSpeech(speechBubble, bubbleInfo);
        RegisterSpeechBubble(speechBubble);
        return speechBubble;
    }

    private void RegisterSpeechBubble(UiSpeechBubble uiSpeechBubble)
    {
        _uiSpeeches.Add(uiSpeechBubble);
    }
}
