/*
 * Builds and animates the text-event window: a description is split into paragraph widgets, option
 * buttons are pooled, and both fade in with staggered delays taken from fixed settings or from
 * each paragraph's reading time. Fader start and end events are tracked so the manager knows when
 * every fade has finished, and a left click while fades run skips them all. Showing, hiding and
 * text changes go through UiSketchTransition, whose fades call ChangeDescription, ShowEventWindow
 * or HideEventWindow on the event manager while their overlay is opaque.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiTextEventsManager : MonoBehaviour
{
    public Inventory TextEventRewardsInventory;
    public Button BackToEditorButton;
    public Button ResetButton;
    public GameObject ExpeditionEventBackground;
    public GameObject ExpeditionDecorators;
    public GameObject ExpeditionEventOptions;
    public UiSketchTransition SketchTransitions;
    
    public Transform ButtonsHolder;
    public UiExpeditionEventButton UiExpeditionEventButtonPrefab; 

    public UiParagraphDescription UiParagraphDescriptionPrefab;
    public Transform ParagraphsHolder;

    /// <summary>
    /// True from ShowEventWindow until HideEventWindow or BackToEditorButtonClick.
    /// </summary>
    public bool IsActive;
    
    public bool ShouldBeAnimated = true;

    public float DelayBeforeStartSec;
    
    public float ParagraphFadeInDurationSec = 0.5f;
    [Header("Set none for static delaying between paragraphs and buttons")]
    public ReadingSpeed ReadingSpeed = ReadingSpeed.Medium;
    [Header("Set next 2 options only if Reading Speed is None")]
    public float DelayBetweenParagraphs = 0.5f;
    public float DelayBeforeButtonsAppearSec = 0.5f;
    public bool    ClampMaxDelay = true;
    public float    MaxParagraphDelaySec = 4;
    public float ButtonsFadeInDurationSec = 0.5f;

    public LeanTweenType ParagraphEasingType = LeanTweenType.easeOutExpo;
    public LeanTweenType ButtonsEasingType = LeanTweenType.easeOutExpo;
    
    
    /// <summary>
    /// Buttons are pooled across events, while paragraphs are destroyed and rebuilt for each
    /// description.
    /// </summary>
    private List<UiExpeditionEventButton> _uiButtons = new List<UiExpeditionEventButton>();
    private List<UiParagraphDescription> _uiParagraphs = new List<UiParagraphDescription>();

    /// <summary>
    /// Every fader of the current description, paragraphs first and then buttons.
    /// </summary>
    private List<AlphaFaderBase> _objectsToAnimate = new List<AlphaFaderBase>();
    /// <summary>
    /// Faders that reported a start but no end yet; this list and _animationDone are cleared only
    /// when a new animation starts.
    /// </summary>
    private List<AlphaFaderBase> _currentRunningAnimation = new List<AlphaFaderBase>();
    private List< AlphaFaderBase> _animationDone = new List<AlphaFaderBase>();
    
    private string _description;

    private bool _wasAnimationStarted;
    private bool _isAnimationEnded;
    /// <summary>
    /// Delay given to the buttons, kept so that buttons set up while paragraphs are still fading
    /// get the same delay.
    /// </summary>
    private float _totalDelay;

    private bool _isAnimationRunning => _wasAnimationStarted && _isAnimationEnded == false;
    

    private UiCharacterPanel _uiCharacterPanel => UiManager.Instance.UiCharacterPanel;
    
    #region MONO_BEHAVIOUR
    
    /// <summary>
    /// Input reads the mouse directly, so the click is seen whatever UI element is under it.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (_isAnimationRunning)
            {
                SkipAllAnimations();
            }
        }
    }
    
    #endregion

    /// <summary>
    /// Runs the black fade without hiding, which opens the event window at the fade's opaque start.
    /// </summary>
    public void Init()
    {
        SketchTransitions.HideEverything(false);
    }

    #region TEXT_EVENTS
    
    /// <summary>
    /// Blocks the camera and hides the character panel while the event is shown; HideEventWindow
    /// shows the panel again, and what closes the event (its fade out, a time skip or the end of
    /// the scavenge) frees the camera.
    /// </summary>
    public void ShowEventWindow()
    {
        IsActive = true;

        CameraSystem.BlockCamera();

        if (UiManager.Instance != null)
        {
            UiManager.Instance.UiCharacterPanel.gameObject.SetActive(false);
        }

        ExpeditionEventBackground.SetActive(true);
        ExpeditionDecorators.SetActive(true);
        ExpeditionEventOptions.SetActive(true);
    }

    /// <summary>
    /// Goes through the black fade, which at full black frees the camera and calls HideEventWindow
    /// on the manager found through StaticTagFinder.
    /// </summary>
    public void StartHidingEventWindow()
    {
        SketchTransitions.HideEverything(true);
    }

    public void HideEventWindow()
    {
        IsActive = false;

        if (UiManager.Instance != null)
        {
            UiManager.Instance.UiCharacterPanel.gameObject.SetActive(true);
        }

        ExpeditionEventBackground.SetActive(false);
        ExpeditionDecorators.SetActive(false);
        ExpeditionEventOptions.SetActive(false);
    }
    
    public void ShowEditorButtons()
    {
        BackToEditorButton.gameObject.SetActive(true);
        ResetButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// An empty sprite path keeps the current sketch; the description always goes through the text
    /// fade, which applies it later through ChangeDescription.
    /// </summary>
    public void ChangeDescriptionAndImage(string description, string spritePath, string transitionTexturePath)
    {
        if (string.IsNullOrEmpty(spritePath) == false)
        {
            SketchTransitions.LoadNewWithAnimationSprite(spritePath, transitionTexturePath);
        }

        SketchTransitions.LoadNewDescription(description);
    }

    public void ChangeDescription(string description)
    {
        _description = description;
        
        InitParagraphs();

        // Old faders are cleared first, so their events stop reaching this manager before the new
        // delays are set.
        if (ShouldBeAnimated)
        {
            ClearObjectsToAnimateList();
            InitAnimatingObjectsWithDelay();
            StartAnimations();
        }
    }

    private void InitParagraphs()
    {
        UiParagraphDescription uiParagraph;
        // Only the exact sequence "\r\n\r\n" separates paragraphs: "A\r\n\r\nB" gives two, text
        // with bare \n breaks stays one paragraph, and an empty description gives none.
        var paragraphs = _description.Split(new[] { "\r\n\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        DestroyParagraphs();

        for (int i = 0; i < paragraphs.Length; i++)
        {
            uiParagraph = Instantiate(UiParagraphDescriptionPrefab, ParagraphsHolder);
            uiParagraph.Init(paragraphs[i], ShouldBeAnimated, ParagraphFadeInDurationSec, ParagraphEasingType);
            _uiParagraphs.Add(uiParagraph);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, but the list is cleared at once, so the old
    /// widgets are no longer tracked.
    /// </summary>
    private void DestroyParagraphs()
    {
        for (int i = 0; i < _uiParagraphs.Count; i++)
        {
            Destroy(_uiParagraphs[i].gameObject);
        }
        
        _uiParagraphs.Clear();
    }

    private void ClearObjectsToAnimateList()
    {
        AlphaFaderBase objectToAnimate;
        for (int i = 0; i < _objectsToAnimate.Count; i++)
        {
            objectToAnimate = _objectsToAnimate[i];
            // Handlers are removed before SkipAnimation, so any end event it raises is not
            // counted.
            objectToAnimate.OnAnimationStarted -= RegisterAnimatedObject;
            objectToAnimate.OnAnimationEnd -= UnregisterAnimatedObject;
            objectToAnimate.SkipAnimation();
        }
        _objectsToAnimate.Clear();
    }

    /// <summary>
    /// Each paragraph gets the running total as its delay. With ReadingSpeed None,
    /// DelayBeforeStartSec 0 and DelayBetweenParagraphs 0.5, three paragraphs start at 0, 0.5 and
    /// 1.0, and adding DelayBeforeButtonsAppearSec 0.5 puts every button at 1.5. Otherwise each
    /// paragraph's reading delay, the last one's included, is added after it: delays of 3 and 6
    /// with a 4-second cap give starts of 0 and 3 and buttons at 7.
    /// </summary>
    private void InitAnimatingObjectsWithDelay()
    {
        _totalDelay = DelayBeforeStartSec;
        AlphaFaderBase objectToAnimate;
        for (int i = 0; i < _uiParagraphs.Count; i++)
        {
            objectToAnimate = _uiParagraphs[i].TextMeshProFader;
            objectToAnimate.SetDelay(_totalDelay);
            if (ReadingSpeed == ReadingSpeed.None)
            {
                if (i != _uiParagraphs.Count - 1)
                {
                    _totalDelay += DelayBetweenParagraphs;
                }
            }
            else
            {
                float delayBasedOnReadingSpeedDelay = _uiParagraphs[i].GetDelayBasedOnReadingSpeed(ReadingSpeed, true);
                if (ClampMaxDelay)
                {
                    delayBasedOnReadingSpeedDelay = Mathf.Clamp(delayBasedOnReadingSpeedDelay, 0f, MaxParagraphDelaySec);
                }
                _totalDelay += delayBasedOnReadingSpeedDelay;
            }

            objectToAnimate.OnAnimationStarted += RegisterAnimatedObject;
            objectToAnimate.OnAnimationEnd += UnregisterAnimatedObject;
            _objectsToAnimate.Add(objectToAnimate);
        }
        
        if (ReadingSpeed == ReadingSpeed.None)
        {
            _totalDelay += DelayBeforeButtonsAppearSec;
        }

        // All pooled buttons share one delay, including any hidden by the last InitUiButtons.
        for (int i = 0; i < _uiButtons.Count; i++)
        {
            objectToAnimate = _uiButtons[i].TextEventButtonFader;
            objectToAnimate.SetDelay(_totalDelay);
            
            objectToAnimate.OnAnimationStarted += RegisterAnimatedObject;
            objectToAnimate.OnAnimationEnd += UnregisterAnimatedObject;
            _objectsToAnimate.Add(objectToAnimate);
        }
    }

    private void RegisterAnimatedObject(AlphaFaderBase alphaFader)
    {
        if (_currentRunningAnimation.Contains(alphaFader) == false)
        {
            _currentRunningAnimation.Add(alphaFader);
        }
    }

    /// <summary>
    /// Faders that never reported a start are ignored. The animation counts as ended only when none
    /// is running and every tracked fader has ended; three paragraphs and two buttons need five end
    /// events.
    /// </summary>
    private void UnregisterAnimatedObject(AlphaFaderBase alphaFader)
    {
        if (_currentRunningAnimation.Contains(alphaFader) == true)
        {
            _currentRunningAnimation.Remove(alphaFader);
            _animationDone.Add(alphaFader);

            if (_currentRunningAnimation.Count == 0 && _objectsToAnimate.Count == _animationDone.Count)
            {
                _isAnimationEnded = true;
                _wasAnimationStarted = false;
                SketchTransitions.BlackWindow.raycastTarget = false;
            }
        }
    }

    /// <summary>
    /// Does nothing when there are no faders, so _isAnimationRunning stays false and clicks are not
    /// taken as skips. The tracking lists are cleared first so counts from the previous description
    /// don't carry over.
    /// </summary>
    private void StartAnimations()
    {
        if (_objectsToAnimate.Count > 0)
        {
            _currentRunningAnimation.Clear();
            _animationDone.Clear();
            SketchTransitions.BlackWindow.raycastTarget = true;
            _isAnimationEnded = false;
        
            for (int i = 0; i < _objectsToAnimate.Count; i++)
            {
                _objectsToAnimate[i].StartAnimation();
            }
            _wasAnimationStarted = true;
        }
    }

    /// <summary>
    /// Marks the animation ended directly instead of waiting for end events, and turns off the
    /// black overlay as a raycast target.
    /// </summary>
    private void SkipAllAnimations()
    {
        for (int i = 0; i < _objectsToAnimate.Count; i++)
        {
            _objectsToAnimate[i].SkipAnimation();
        }
        _isAnimationEnded = true;
        _wasAnimationStarted = false;
        SketchTransitions.BlackWindow.raycastTarget = false;
    }
    
    /// <summary>
    /// Reuses pooled buttons by index and instantiates only past the pool's end: with a pool of 4,
    /// two nodes reuse buttons 0 and 1 and hide 2 and 3, while five nodes reuse all four and create
    /// one.
    /// </summary>
    public void InitUiButtons(RootNode rootNode, List<TextEventNode> nodes,
                              Character character, bool startedEventNodeTree = true)
    {
        for (int i = 0; i < nodes.Count; i++)
        {
            TextEventNode node = nodes[i];
            UiExpeditionEventButton uiButton;

            if (i >= _uiButtons.Count && _uiButtons.Count < nodes.Count)
            {
                uiButton = Instantiate(UiExpeditionEventButtonPrefab, ButtonsHolder);
                _uiButtons.Add(uiButton);
            }
            else
            {
                uiButton = _uiButtons[i];
            }
            
            uiButton.Init(rootNode,node, character, i, startedEventNodeTree, ShouldBeAnimated,
                          ButtonsFadeInDurationSec, ButtonsEasingType);

            // A button set up while fades run joins the tracking at the stored button delay. It is
            // registered by hand and gets no start handler, since it is already counted as
            // running.
            if (ShouldBeAnimated && _isAnimationRunning)
            {
                AlphaFaderBase fader = uiButton.TextEventButtonFader;
                if (_objectsToAnimate.Contains(fader) == false)
                {
                    fader.SetDelay(_totalDelay);
                    fader.OnAnimationEnd += UnregisterAnimatedObject;
                    _objectsToAnimate.Add(fader);
                    RegisterAnimatedObject(fader);
                    fader.StartAnimation();
                }
            }
        }

        // Hidden buttons are also made non-interactable, so IsAnyButtonInteractable ignores them.
        if (_uiButtons.Count > nodes.Count)
        {
            for (int i = nodes.Count; i < _uiButtons.Count; i++)
            {
                _uiButtons[i].Button.gameObject.SetActive(false);
                _uiButtons[i].Button.interactable = false;
            }
        }
    }

    public bool IsAnyButtonInteractable()
    {
        for (int i = 0; i < _uiButtons.Count; i++)
        {
            if (_uiButtons[i].Button.interactable)
            {
                return true;
            }
        }

        return false;
    }

    public void TryClickFirstButton()
    {
        if (_uiButtons.Count > 0)
        {
            _uiButtons[0].ButtonClicked(false);
        }
    }

    /// <summary>
    /// Closes the panels directly rather than through HideEventWindow, so the character panel is
    /// not shown again; it also ends test mode and stops the current music.
    /// </summary>
    public void BackToEditorButtonClick()
    {
        IsActive = false;
        BackToEditorButton.gameObject.SetActive(false);
        ResetButton.gameObject.SetActive(false);
        ExpeditionEventBackground.SetActive(false);
        ExpeditionDecorators.SetActive(false);
        ExpeditionEventOptions.SetActive(false);
        UiEditorTextEvents.IsTestModeOn = false;

        StaticTagFinder.AudioController.CurrentMusicSoundSource.Stop();
    }
    
    /// <summary>
    /// Closes the window the same way, then asks the editor to launch the last text event again.
    /// </summary>
    public void ResetClick()
    {
        BackToEditorButtonClick();
        EditorSTF.UiEditorManager.UiEditorTextEvents.LaunchLastTextEvent();
    }
    
    #endregion
    
    
}
