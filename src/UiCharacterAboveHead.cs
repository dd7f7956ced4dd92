/*
 * Drives a floating panel above one character, with a selection indicator, a progress bar, an
 * animated action label with a counter, and a speed-up button. Initialize binds the panel to its
 * character only once. It hands the panel to that character's action progress bar and pins it to
 * the bar's followed object. ActivateProgressBar starts a looping coroutine that rewrites the
 * label with cycling dots until DeactivateProgressBar stops all coroutines. A static death event
 * destroys the panel when its own character dies.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterAboveHead : UiBaseObject
{
    [Header("Sprites")]
    public Sprite DefaultBarImage;
    public Sprite CriticalStatisticsBarImage;
    public Sprite InterruptingWorkBarImage;
    public Sprite IndicatorSelectedImage;
    public Sprite IndicatorNotSelectedImage;

    [Header("GameObjects")]
    public GameObject IndicatorBackground;

    [Header("RectTransforms")]
    public RectTransform IndicatorRect;

    [Header("UI Components")]
    public Image IndicatorBackgroundImage;
    public Image Indicator;
    public Image BarImage;
    public TextMeshProUGUI ActionText;
    public TextMeshProUGUI Counter;
    public UiInteractionButton UiSpeedUpButton;

    [Header("Other GameObjects")]
    public GameObject CounterHolder;
    public GameObject ProgressBarHolder;
    public UiStickToObject StickToObject;

    /// <summary>
    /// Number of dots the next MakeDots pass appends; with _maxDots at 3 it cycles through 1, 2, 3,
    /// 0.
    /// </summary>
    private int _dots = 1;
    private int _maxDots = 3;
    private WorkType _workType;
    private string _workTypeName;
    private Character _character;
    private bool _initialized = false;
    /// <summary>
    /// Anchored Y positions of the indicator: the selection bounce rises from 45 to 67 in 0.2 s and
    /// drops back in 0.1 s.
    /// </summary>
    private float _downIndicatorOffset = 45f;
    private float _upIndicatorOffset = 67f;
    private float _moveUpTime = 0.2f;
    private float _moveDownTime = 0.1f;

    private void Awake()
    {
        UiSpeedUpButton.SetButtonSprites(StaticTagFinder.IODatabase.SpeedUpGatheringIcon);
        UiSpeedUpButton.Button.onClick.AddListener(SpeedUpGatherClicked);
        UiSpeedUpButton.InitTooltip("TooltipPileFastGathering");

        Type = UiSelectableType;

        SubscribeToDisabler();
    }

    private void OnDestroy()
    {
        // The handler sits on a static event, so it must be removed here or the event would keep
        // calling into a destroyed panel.
        Character.OnCharacterDies -= TryDestroyThisUi;
        UnubsribeFromDisabler();
    }

    public void Initialize(Character character)
    {
        // The guard makes Initialize run once: a second call neither rebinds the character nor
        // adds a second death handler.
        if (!_initialized)
        {
            _character = character;
            Character.OnCharacterDies += TryDestroyThisUi;

            // RefreshIndicator reads _character, so the assignment above has to come first; with a
            // null character it hides the indicator.
            RefreshIndicator();

            character.Action.ProgressBar.SetCharacterProgressBar(character.Action, this);

            // Zero offsets keep the panel exactly on the object the progress bar follows.
            StickToObject.InitPositions(0, 0, character.Action.ProgressBar.ObjectToFollow);

            _initialized = true;
        }
    }

    public void SetBarImageColor(InteractionSpeedType speedyType)
    {
        // Speed types not listed keep the current sprite.
        switch (speedyType)
        {
            case InteractionSpeedType.Default:
                BarImage.sprite = DefaultBarImage;
                break;
            case InteractionSpeedType.Slowed:
                BarImage.sprite = InterruptingWorkBarImage;
                break;
            case InteractionSpeedType.CriticallySlowed:
                BarImage.sprite = CriticalStatisticsBarImage;
                break;
        }
    }

    public void ActivateProgressBar(WorkType workType, bool showBar = true, bool showCounter = false)
    {
        // Resets the fill and the dot count so each new work starts from an empty bar and a single
        // dot.
        BarImage.fillAmount = 0;
        _dots = 1;
        ProgressBarHolder.SetActive(showBar);

        // The translated name is cached because MakeDots rebuilds the label from it on every tick.
        _workTypeName = LanguageManager.Translate(WorkTypeManager.ToTranslateableString(workType));
        ActionText.text = _workTypeName;

        CounterHolder.SetActive(showCounter);

        // The loop runs until DeactivateProgressBar calls StopAllCoroutines or the GameObject is
        // disabled, which also stops Unity coroutines.
        StartCoroutine(MakeDots());
    }

    public void DeactivateProgressBar()
    {
        BarImage.fillAmount = 0;

        ProgressBarHolder.SetActive(false);
        CounterHolder.SetActive(false);
        ActionText.text = string.Empty;

        // Ends the MakeDots loop; any other coroutine on this component stops too.
        StopAllCoroutines();
    }

    public void UpdateProgressBar(float amount)
    {
        // Image fill range is 0 to 1, so callers pass progress as a fraction.
        BarImage.fillAmount = amount;
    }

    public void ShowOrHideBar(bool value)
    {
        // Only the bar image is toggled; the holder, label and counter keep their state.
        BarImage.enabled = value;
    }

    public void SetCounter(int count)
    {
        Counter.text = count.ToString();
    }

    IEnumerator MakeDots()
    {
        while (true)
        {
            var dots = string.Empty;

            // Trace: _dots 1 gives "Name.", 2 gives "Name..", 3 gives "Name...", then 4 equals
            // _maxDots + 1 and resets to 0, giving plain "Name", and the cycle repeats.
            if (_dots == _maxDots + 1)
                _dots = 0;

            for (var i = 0; i < _dots; i++)
                dots = string.Format("{0}.", dots);

            _dots++;

            ActionText.text = string.Format("{0}{1}", _workTypeName, dots);

            yield return WaitConstants.MakeDotsDelay;
        }
    }

    public void TryBreakWork()
    {
        // Each `as` cast yields null for other types, so the first matching type wins and any
        // other target falls back to BreakWork.
        var crafting = _character.Action.TargetInteractive as CraftingObject;
        var dismanting = _character.Action.TargetInteractive as DismantleObject;
        var templateObject = _character.Action.TargetInteractive as TemplateObject;

        if (crafting != null)
        {
            crafting.BreakPausedCrafting();
        }
        else if (dismanting != null)
        {
            dismanting.BreakPausedDismantling();
        }
        else if (templateObject != null)
        {
            templateObject.CancelBuilding();
        }
        else _character.Action.BreakWork();
    }

    public void SetIndicatorOnCharacterDeselected()
    {

        // Non-playable characters show no indicator background; here it is hidden only when the
        // reference is assigned.
        if (_character.IsPlayable)
        {
            Indicator.sprite = IndicatorNotSelectedImage;
            // The background takes clicks only while the character is not selected; the selected
            // state turns raycasting off again.
            IndicatorBackgroundImage.raycastTarget = true;
        }
        else if (IndicatorBackground != null)
            IndicatorBackground.SetActive(false);
    }

    public void SetIndicatorOnCharacterSelected(bool initAnimation = true)
    {
        if (_character.IsPlayable)
        {
            IndicatorBackground.SetActive(true);
            Indicator.sprite = IndicatorSelectedImage;

            // Passing false applies the selected look without the bounce.
            if (initAnimation)
            {
                StartIndicatorAnimation();
            }

            IndicatorBackgroundImage.raycastTarget = false;
        }
        else
        {
            IndicatorBackground.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the indicator from the character's current state rather than from a select or deselect
    /// transition, so it is safe to call at any time.
    /// </summary>
    public void RefreshIndicator()
    {
        if (_character != null && _character.IsPlayable)
        {
            IndicatorBackground.SetActive(true);
            Indicator.sprite = _character.IsSelected
                ? IndicatorSelectedImage
                : IndicatorNotSelectedImage;
            IndicatorBackgroundImage.raycastTarget = !_character.IsSelected;
        }
        else
        {
            IndicatorBackground.SetActive(false);
        }
    }

    private void StartIndicatorAnimation()
    {
        // Two tweens form one bounce: the first rises 45→67 over 0.2 s, the second waits 0.2 s and
        // then falls 67→45 in 0.1 s. Both ignore time scale, so the bounce also plays while the
        // game is paused or slowed.
        LeanTween.value(gameObject, _downIndicatorOffset, _upIndicatorOffset,
                        _moveUpTime).setOnUpdate((float val) =>
        {
            IndicatorRect.anchoredPosition = new Vector2(0, val);
        }).setIgnoreTimeScale(true);

        LeanTween.value(gameObject, _upIndicatorOffset, _downIndicatorOffset,
                        _moveDownTime).setOnUpdate((float val) =>
        {
            IndicatorRect.anchoredPosition = new Vector2(0, val);
        }).setIgnoreTimeScale(true).setDelay(_moveUpTime);
    }

    public void SelectCharacter()
    {
        StaticTagFinder.UnitsManager.TryToSelectUnit(_character);
    }

    public void SpeedUpGatherClicked()
    {
        _character.Action.ProgressBar.SpeedUp();
    }

    private void TryDestroyThisUi(Character character)
    {
        // The static event fires for every death, so only this panel's own character destroys it.
        if (character == _character)
        {
            Destroy(gameObject);
        }
    }
} 
