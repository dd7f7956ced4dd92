/*
 * Drives the scavenge HUD's alert display: the district alert pips and icon, the up and down
 * arrows, the aggro glow, and a banner that names a newly entered district and then fades. Start
 * translates the header, refreshes everything and subscribes to three ScavengeManager events, and
 * OnDestroy removes the same three handlers. Every alert lookup goes through
 * StaticTagFinder.AlertManager for DisplayedDistrict, which only OnDistrictChanged sets. The
 * banner fades in over 0.5 s and, when that finishes, a coroutine waits 5 s and then starts a 1.5
 * s fade-out tween.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiAlertLevel : MonoBehaviour
{
    /// <summary>
    /// SetGlowOnAggroOn applies GlowAggroColor and SetGlowOnHearingScavenger applies
    /// GlowDefaultColor, both on GlowImage.
    /// </summary>
    public Color GlowAggroColor;
    public Color GlowDefaultColor;
    public Image GlowImage;

    /// <summary>
    /// RefreshAlertLevel maps these five sprites one to one onto AlertLevel ZeroLevel through
    /// FourthLevel.
    /// </summary>
    public Sprite SpriteLevel0;
    public Sprite SpriteLevel1;
    public Sprite SpriteLevel2;
    public Sprite SpriteLevel3;
    public Sprite SpriteLevel4;
    public CanvasGroup DistrictInfoCanvasGroup;
    /// <summary>
    /// RefreshAll lights exactly one of these three pips and shows the disabled sprite on the other
    /// two: ZeroLevel lights low, FirstLevel and SecondLevel light medium, ThirdLevel and
    /// FourthLevel light high.
    /// </summary>
    public Image LowAlertLevelImage;
    public Image MediumAlertLevelImage;
    public Image HighAlertLevelImage;
    public Sprite LowAlertLevelSprite;
    public Sprite LowAlertLevelDisabled;
    public Sprite MediumAlertLevelSprite;
    public Sprite MediumAlertLevelSpriteDisabled;
    public Sprite HighAlertLevelSprite;
    public Sprite HighAlertLevelSpriteDisabled;

    public TextMeshProUGUI EnteringAreaHeaderText;
    public TextMeshProUGUI DistrictNameText;

    public Sprite UpArrowSprite;
    public Sprite UpDoubleArrowSprite;

    public UiTextTooltip UiImageTextTooltip;
    public UiTextTooltip UiUpArrowTextTooltip;
    public UiTextTooltip UiDowArrowTextTooltip;
    public Image AlertImage;

    /// <summary>
    /// Holds its default value until OnDistrictChanged runs, and every alert-level lookup in this
    /// class uses it.
    /// </summary>
    public District DisplayedDistrict { get; private set; }

    public Image UpArrowImage;
    public GameObject Holder;
    public GameObject DistrictAlertLevelHolder;
    public GameObject DownArrowHolder;
    public GameObject UpArrowHolder;
    public Transform ScavengeHolder;
    public Transform NightChoicesHolder;

    /// <summary>
    /// Kept so that a new district change, or a new hide request, can stop a pending hide
    /// countdown. It is cleared once the fade-out tween has started.
    /// </summary>
    private Coroutine _hidingNewDistrictUiCoroutine;
    /// <summary>
    /// The last fade-out tween. A new hide coroutine pauses it so that an old fade stops lowering
    /// the banner alpha.
    /// </summary>
    private LTDescr _hidingLTDescr;
    /// <summary>
    /// Times in seconds, so a full banner cycle runs 0.5 + 5 + 1.5 = 7 s.
    /// </summary>
    private float _fadeInTime = 0.5f;
    private float _displayedTime = 5.0f;
    private float _fadeOutTime = 1.5f;


    private void Start()
    {
        EnteringAreaHeaderText.text = LanguageManager.Translate("GuiNewZoneEnter");
        RefreshActivity();
        RefreshAll();
        // Each subscription here must have a matching removal in OnDestroy, or the manager keeps
        // calling into a destroyed component.
        StaticTagFinder.ScavengeManager.OnScavengeAlertLevelSafeHourPassed += RefreshArrows;
        StaticTagFinder.ScavengeManager.OnScavengeStarted += OnScavengeStarted;
        StaticTagFinder.ScavengeManager.OnScavengeEnded += OnScavengeEnded;
    }

    private void OnScavengeEnded()
    {
        RefreshActivity();
    }

    /// <summary>
    /// A new scavenge may start in another district or game state, so everything is redrawn,
    /// including arrows and glow.
    /// </summary>
    private void OnScavengeStarted()
    {
        RefreshActivity();
        RefreshAll();
        RefreshArrows();
        RefreshGlow();
    }

    private void OnDestroy()
    {
        StaticTagFinder.ScavengeManager.OnScavengeAlertLevelSafeHourPassed -= RefreshArrows;
        StaticTagFinder.ScavengeManager.OnScavengeStarted -= OnScavengeStarted;
        StaticTagFinder.ScavengeManager.OnScavengeEnded -= OnScavengeEnded;
    }

    /// <summary>
    /// The HUD is shown only when scavenge mode is on and the game mode is also Scavenge. Otherwise
    /// both holders are hidden.
    /// </summary>
    public void RefreshActivity()
    {
        var isActive = StaticTagFinder.ScavengeManager.IsScavengeModeOn &&
                       StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.Scavenge);
        Holder.SetActive(isActive);
        DistrictAlertLevelHolder.SetActive(isActive);
        // Refreshes the sprites only while the holder is visible.
        if(Holder.activeSelf)
            RefreshAll();

        // Moves the holder under ScavengeHolder when it is shown. When it is hidden, the holder
        // keeps its current parent.
        if (isActive)
            Holder.transform.parent = ScavengeHolder;
    }

    public void OnAlertLevelChanged()
    {
        RefreshAll();
    }

    public void OnEnemyDiedThisNight()
    {
        RefreshAll();
        RefreshArrows();
    }

    public void RefreshArrowsAndGlow()
    {
        RefreshArrows();
        RefreshGlow();
    }

    /// <summary>
    /// The up arrow shows after aggro or an enemy death, and it switches to the double sprite and
    /// tooltip when an enemy died. The down arrow needs the safe hour to have passed with no aggro
    /// and no death. Example: safe hour passed with HadAggro and EnemyDied both false shows down
    /// only. With EnemyDied true, down is hidden and up shows the double arrow.
    /// </summary>
    private void RefreshArrows()
    {
        var isAnyAlarmTriggered = StaticTagFinder.AlertManager.HadAggro || StaticTagFinder.AlertManager.EnemyDied;
        DownArrowHolder.SetActive(StaticTagFinder.ScavengeManager.ScavengeAlertLevelSafeHourPassed && !isAnyAlarmTriggered && !StaticTagFinder.AlertManager.EnemyDied);
        UpArrowImage.sprite =  StaticTagFinder.AlertManager.EnemyDied ? UpDoubleArrowSprite : UpArrowSprite;
        UiUpArrowTextTooltip.TooltipTranslationTag = StaticTagFinder.AlertManager.EnemyDied ? "TooltipAlertLevelDoubleUp" : "TooltipAlertLevelUp";
        UiDowArrowTextTooltip.TooltipTranslationTag = "TooltipAlertLevelDown";
        UpArrowHolder.SetActive(isAnyAlarmTriggered);
    }

    /// <summary>
    /// Sets the alpha at once without stopping the hide coroutine, so a running fade tween keeps
    /// writing alpha afterwards.
    /// </summary>
    public void HideDistrictInfo()
    {
        DistrictInfoCanvasGroup.alpha = 0.0f;
    }

    public void OnDistrictChanged(District district)
    {
        DisplayedDistrict = district;
        RefreshAll();
        // Uses the first area whose District matches. If there is none, DistrictNameText keeps the
        // previous district's name.
        var areaData = StaticTagFinder.ModGeneralSettings.Areas.Find(x => x.District == district);
        if (areaData != null)
        {
            DistrictNameText.text = LanguageManager.Translate(areaData.Name);
        }
        // Alpha is reset to 0 so the fade starts from invisible. A pending hide countdown is
        // stopped so that it cannot start fading out partway through the new banner.
        DistrictInfoCanvasGroup.alpha = 0.0f;
        if (_hidingNewDistrictUiCoroutine != null)
        {
            StopCoroutine(_hidingNewDistrictUiCoroutine);
            _hidingNewDistrictUiCoroutine = null;
        }

        // Tweens alpha from 0 to 1 over _fadeInTime with easeInQuart. On completion it chains into
        // the hide countdown.
        LeanTween.value(gameObject, 0f, 1f, _fadeInTime).setOnUpdate((float val) =>
        {
            DistrictInfoCanvasGroup.alpha = val;
        }).setEase(LeanTweenType.easeInQuart).setOnComplete(HideDistrictChangedUiAfterFewSeconds);
    }

    /// <summary>
    /// Stops any running countdown first, so only one hide coroutine exists at a time.
    /// </summary>
    private void HideDistrictChangedUiAfterFewSeconds()
    {
        if (_hidingNewDistrictUiCoroutine != null)
        {
            StopCoroutine(_hidingNewDistrictUiCoroutine);
        }

        _hidingNewDistrictUiCoroutine = StartCoroutine(HideDistrictUiCoroutine());
    }

    private IEnumerator HideDistrictUiCoroutine()
    {
        // Pauses the previous fade-out tween before the wait, so it cannot pull the alpha down
        // while the banner is displayed again.
        if (_hidingLTDescr != null)
        {
            _hidingLTDescr.pause();
        }
        yield return new WaitForSeconds(_displayedTime);
        _hidingLTDescr = LeanTween.value(gameObject, 1.0f, 0f, _fadeOutTime).setOnUpdate((float val) =>
        {
            DistrictInfoCanvasGroup.alpha = val;
        }).setEase(LeanTweenType.easeOutQuart);

        // From here the fade-out is tracked only by _hidingLTDescr, so a null handle means no
        // countdown is pending.
        _hidingNewDistrictUiCoroutine = null;

    }

    /// <summary>
    /// Does nothing while there is no ScavengerCharacter. An AlertLevel outside the five cases
    /// leaves the icon and tooltip unchanged. The tooltip tags group the levels: Zero is Min, First
    /// and Second are Medium, Third and Fourth are Max.
    /// </summary>
    public void RefreshAlertLevel()
    {
        var scavenger = StaticTagFinder.ScavengeManager.ScavengerCharacter;
        if (scavenger != null)
        {
            Debug.Log("Refreshing alert level");
            switch (StaticTagFinder.AlertManager.GetAlertLevelInDistrict(DisplayedDistrict))
            {
                case AlertLevel.ZeroLevel:
                    AlertImage.sprite = SpriteLevel0;
                    UiImageTextTooltip.TooltipTranslationTag = "TooltipAlertLevelMin";
                    break;
                case AlertLevel.FirstLevel:
                    AlertImage.sprite = SpriteLevel1;
                    UiImageTextTooltip.TooltipTranslationTag = "TooltipAlertLevelMedium";
                    break;
                case AlertLevel.SecondLevel:
                    AlertImage.sprite = SpriteLevel2;
                    UiImageTextTooltip.TooltipTranslationTag = "TooltipAlertLevelMedium";
                    break;
                case AlertLevel.ThirdLevel:
                    AlertImage.sprite = SpriteLevel3;
                    UiImageTextTooltip.TooltipTranslationTag = "TooltipAlertLevelMax";
                    break;
                case AlertLevel.FourthLevel:
                    AlertImage.sprite = SpriteLevel4;
                    UiImageTextTooltip.TooltipTranslationTag = "TooltipAlertLevelMax";
                    break;
            }
        }
    }

    /// <summary>
    /// Updates the three pips under the same scavenger check, then always calls RefreshAlertLevel,
    /// which repeats its own check.
    /// </summary>
    private void RefreshAll()
    {
        var scavenger = StaticTagFinder.ScavengeManager.ScavengerCharacter;
        if (scavenger != null)
        {
            Debug.Log("Refreshing district header sprites");
            switch (StaticTagFinder.AlertManager.GetAlertLevelInDistrict(DisplayedDistrict))
            {
                case AlertLevel.ZeroLevel:
                    LowAlertLevelImage.sprite = LowAlertLevelSprite;
                    MediumAlertLevelImage.sprite = MediumAlertLevelSpriteDisabled;
                    HighAlertLevelImage.sprite = HighAlertLevelSpriteDisabled;
                    break;
                case AlertLevel.FirstLevel:
                    LowAlertLevelImage.sprite = LowAlertLevelDisabled;
                    MediumAlertLevelImage.sprite = MediumAlertLevelSprite;
                    HighAlertLevelImage.sprite = HighAlertLevelSpriteDisabled;
                    break;
                case AlertLevel.SecondLevel:
                    LowAlertLevelImage.sprite = LowAlertLevelDisabled;
                    MediumAlertLevelImage.sprite = MediumAlertLevelSprite;
                    HighAlertLevelImage.sprite = HighAlertLevelSpriteDisabled;
                    break;
                case AlertLevel.ThirdLevel:
                    LowAlertLevelImage.sprite = LowAlertLevelDisabled;
                    MediumAlertLevelImage.sprite = MediumAlertLevelSpriteDisabled;
                    HighAlertLevelImage.sprite = HighAlertLevelSprite;
                    break;
                case AlertLevel.FourthLevel:
                    LowAlertLevelImage.sprite = LowAlertLevelDisabled;
                    MediumAlertLevelImage.sprite = MediumAlertLevelSpriteDisabled;
                    HighAlertLevelImage.sprite = HighAlertLevelSprite;
                    break;
            }
        }

        // Keeps the large icon in step with the pips on every full refresh.
        RefreshAlertLevel();
    }

    /// <summary>
    /// In NightChoices the glow is first turned off, and the aggro check below still runs. In any
    /// other mode that isn't GameMode.SCAVENGE, it returns and leaves the glow as it is. Otherwise
    /// aggro shows the glow in GlowAggroColor, and no aggro hides it.
    /// </summary>
    private void RefreshGlow()
    {
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.NightChoices))
        {
            SetGlowOff();
        }
        else if (!StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
        {
            return;
        }

        if (StaticTagFinder.ScavengeAggroController.IsAggroOn)
        {
            SetGlowOnAggroOn();
        }
        else
        {
            SetGlowOff();
        }
    }


    /// <summary>
    /// Activates the glow object before tinting it, because SetGlowOff hides it by deactivating the
    /// object.
    /// </summary>
    private void SetGlowOnAggroOn()
    {
        GlowImage.gameObject.SetActive(true);
        GlowImage.color = GlowAggroColor;
    }

    private void SetGlowOff()
    {
        GlowImage.gameObject.SetActive(false);
    }

    private void SetGlowOnHearingScavenger()
    {
        GlowImage.gameObject.SetActive(true);
        GlowImage.color = GlowDefaultColor;
    }
}
