/*
 * A single speech bubble on the UI canvas. InitValues fills in its text, owner and lifespan, sizes
 * the rect from the text length and activates the object. UiSpeechBubbleManager then drives its
 * lifetime, alarm fade and alpha fades through the public fields. In Start the bubble registers
 * with the load balancer, and each UpdateTick moves it to CharacterToStick's screen position. When
 * a speech ends, it notifies CharacterSpeech if that is set, and AiSpeech otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiSpeechBubble : UiBaseObject, ILoadBalancerTick
{
    public CharacterSpeech     CharacterSpeech;
    public AiSpeech           AiSpeech;
    public Transform          CharacterToStick;
    public Transform          WhereToCenter;
    public bool               IsActive { get; set; }
    public bool               IsBlocked { get; set; }
    public bool               IsChangingAlpha { get; set; }
    public TextMeshProUGUI    Text;
    public Image              BackgroundImage;
    public RectTransform      BubbleTransform;
    public RectTransform      Offset;
    public Situation          Situation;
    public SpeechType         SpeechType;
    /// <summary>
    /// The manager advances TimeSinceLastTick and ActualLifeSpan. HideTime and ShowTime are the
    /// durations of the manager's fades, and MaxLifeSpan is the number of seconds shown before the
    /// fade-out starts.
    /// </summary>
    public float  TimeSinceLastTick;
    public float  ActualLifeSpan;
    public float  HideTime;
    public float  ShowTime;
    public float  MaxLifeSpan;
    public Image         AlarmImage;
    /// <summary>
    /// Captured in Awake so that a fade-in restores the background to the prefab's alpha rather
    /// than to 1.
    /// </summary>
    public float         InitBackgroundAlphaValue { get; private set; }


    private int                 _tickCounter;
    /// <summary>
    /// Declared as a float so that the division in CountBubbleWidth keeps its fraction.
    /// </summary>
    private const float         _charactersInLine = 28;
    private const int           _basicBubbleHeight = 10;
    private const int           _newLineBubbleHeight = 25;
    private const int           _singleLineBubbleHeight = 35;
    private const int           _basicBubbleWidth = 300;
    private const float         _enemyBubbleWidthModitifier = .8f;
    private RectTransform       _bubbleRectTransform;
    private Canvas              _canvas;
    /// <summary>
    /// Each alarm tick subtracts 0.025 alpha, so 50 ticks remove 1.25 in total before the image is
    /// hidden.
    /// </summary>
    private float               _alarmAlphaColorTick = 0.025f;
    private int                 _maxAlarmTicks = 50;
    private int                 _loadBalancerId;

    private void Awake()
    {
        InitBackgroundAlphaValue = BackgroundImage.color.a;
    }

    private void Start()
    {
        AddLoadBalancerTick();
        _bubbleRectTransform = transform as RectTransform;
        _canvas              = UiManager.Instance.Canvas;
        Type = UiSelectableType;
        SubscribeToDisabler();
    }

    private  void OnDestroy()
    {
        RemoveLoadBalancerTick();
        UnubsribeFromDisabler();

    }

    public void UpdateTick()
    {
        if (CharacterToStick != null)
        {
            // WorldToScreenPoint gives pixel coordinates, which are used directly as this UI
            // element's position so the bubble follows the character.
            transform.position = StaticTagFinder.CameraMain.WorldToScreenPoint(CharacterToStick.position);
        }
    }

    /// <summary>
    /// FadeTo calls this after both a fade-in and a fade-out, and InstantHideSpeech calls it too.
    /// Clearing IsChangingAlpha lets the manager resume counting the lifespan.
    /// </summary>
    public void OnSpeechEnds()
    {
        IsChangingAlpha = false;
        if (CharacterSpeech != null)
        {
            CharacterSpeech.SpeechHasEnded();
        }
        else if (AiSpeech != null)
        {
            AiSpeech.SpeechHasEnded();
        }
    }

    public void OnPointerDown()
    {
    }

    /// <summary>
    /// The manager calls this once TimeSinceLastTick reaches its threshold. Resetting the time here
    /// spaces the ticks out, and the counter hides the alarm after _maxAlarmTicks calls.
    /// </summary>
    public void NextAlarmTick()
    {
        _tickCounter++;
        TimeSinceLastTick = 0;
        AlarmImage.color -= new Color(0, 0, 0, _alarmAlphaColorTick);
        if (_tickCounter >= _maxAlarmTicks)
            AlarmImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Example: 20 characters give 10 + 35 = 45. For 60 characters the loop runs at i = 0, 28 and
    /// 56, giving 10 + 3 × 25 = 85.
    /// </summary>
    private int CountBubbleHeight(string text)
    {
        var newY = _basicBubbleHeight;
        if (text.Length <= _charactersInLine)
            newY += _singleLineBubbleHeight;
        else
        {
            for (var i = 0; i < text.Length; i += (int)_charactersInLine)
                newY += _newLineBubbleHeight;
        }
        return newY;
    }

    /// <summary>
    /// Only enemy bubbles shrink. For example, 14 characters give 300 × 14 / 28 = 150, and 28 or
    /// more give 240. Every other speech type uses 300.
    /// </summary>
    private int CountBubbleWidth(string text)
    {
        var newX = 0;
        if (SpeechType == SpeechType.Enemy)
        {
            if (text.Length < _charactersInLine)
                newX = (int)(_basicBubbleWidth * (text.Length / _charactersInLine));
            else
                newX = 240;
        }
        else
        {
            newX = _basicBubbleWidth;
        }
        return newX;
    }

    public void InitValues(UiBubbleInfo bubbleInfo)
    {
        Text.text        = bubbleInfo.TextToSay;
        SpeechType       = bubbleInfo.SpeechType;
        CharacterSpeech  = bubbleInfo.WhosSpeaking;
        AiSpeech        = bubbleInfo.AiSpeech;
        CharacterToStick = bubbleInfo.WhereToStick;
        // Called right after CharacterToStick is set, so the bubble is placed before its first
        // load-balancer tick.
        UpdateTick();
        WhereToCenter = bubbleInfo.WhereToCenter;
        BubbleTransform.sizeDelta = new Vector2(CountBubbleWidth(bubbleInfo.TextToSay), CountBubbleHeight(bubbleInfo.TextToSay));
        if (AiSpeech != null)
            Situation = AiSpeech.AlreadySpeaking;
        if (SpeechType == SpeechType.Enemy)
        {
            AlarmImage.gameObject.SetActive(true);
        }
        else if (SpeechType == SpeechType.Hint)
        {
            AlarmImage.gameObject.SetActive(false);
        }
        else
        {
            AlarmImage.gameObject.SetActive(false);
        }
        // Resetting the lifespan gives each new speech the full MaxLifeSpan from bubbleInfo.
        ActualLifeSpan = 0.0f;
        MaxLifeSpan  = bubbleInfo.BubbleLifeSpan;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the bubble at once with no fade. On the AI path it calls SpeechEnds rather than
    /// SpeechHasEnded.
    /// </summary>
    public void EndSpeech()
    {
        gameObject.SetActive(false);
        if (CharacterSpeech != null)
        {
            CharacterSpeech.SpeechHasEnded();
        }
        else if (AiSpeech != null)
        {
            AiSpeech.SpeechEnds();
        }
    }

    #region ILoadBalancerTick

    public void RemoveLoadBalancerTick()
    {
        // SafeUnregister takes the id by ref.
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
}
