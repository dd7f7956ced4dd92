using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bar of the bastion window (defense, armament or victualling). The current value fills one
/// image and the preview, the value once the bastion box is sent, fills another behind it, both
/// as parts of the maximum. A section starts locked behind DisabledImage until UnlockSection.
/// </summary>
public class UiBastionSection : MonoBehaviour
{
    public Image CurrentValueBar;
    public Image ChangedValueBar;
    public TextMeshProUGUI ValueText;
    public Image SectionImage;
    public Image DisabledImage;
    public UiTextTooltip UiTextTooltip;
    /// <summary>
    /// Second bar of the section, e.g. water next to food; only its bars are used.
    /// </summary>
    public UiBastionSection UiAdditionalProgressBar;
    /// <summary>
    /// Shown for a few seconds when wounded soldiers cannot use some of this section's items.
    /// </summary>
    public GameObject SoldiersInjuredWarning;

    public Color DefaultColor = Color.white;
    public Color AddedColor = Color.green;
    public Color LessColor = Color.red;

    private const float _INJURED_WARNING_TIME = 3f;
    private float _injuredWarningTimer;

    private void Update()
    {
        if (_injuredWarningTimer > 0f)
        {
            // Unscaled, because the game is paused while the bastion window is open.
            _injuredWarningTimer -= Time.unscaledDeltaTime;
            if (_injuredWarningTimer <= 0f && SoldiersInjuredWarning != null)
            {
                SoldiersInjuredWarning.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The bar values fill the bars and the plain values are written as text: the preview's
    /// points when showPoints is set, otherwise the preview's share of the maximum in percent.
    /// With colorByChange the text is coloured by how the preview differs from now. A maximum of 0
    /// leaves both bars empty.
    /// </summary>
    public void UpdateBar(float barValue, float value, float changedBarValue, float changedValue, float maxValue, bool showPoints, bool colorByChange)
    {
        SetFill(CurrentValueBar, barValue, maxValue);
        SetFill(ChangedValueBar, changedBarValue, maxValue);

        if (ValueText != null)
        {
            ValueText.text = showPoints
                ? Mathf.RoundToInt(changedValue).ToString()
                : string.Format("{0}%", maxValue > 0f ? Mathf.RoundToInt(changedValue / maxValue * 100f) : 0);
        }

        if (colorByChange)
        {
            SetTextColor(changedValue > value ? AddedColor : changedValue < value ? LessColor : DefaultColor);
        }
    }

    /// <summary>
    /// Bars only: the current value and the preview, both as parts of the maximum.
    /// </summary>
    public void UpdateBar(float value, float changedValue, float maxValue)
    {
        SetFill(CurrentValueBar, value, maxValue);
        SetFill(ChangedValueBar, changedValue, maxValue);
    }

    public void SetTextColor(Color color)
    {
        if (ValueText != null)
        {
            ValueText.color = color;
        }
    }

    /// <summary>
    /// Shows or hides the section's state icon; a null sprite keeps the current one.
    /// </summary>
    public void SetSectionImage(bool state, Sprite sprite)
    {
        SectionImage.gameObject.SetActive(state);
        if (sprite != null)
        {
            SectionImage.sprite = sprite;
        }
    }

    public void UnlockSection()
    {
        DisabledImage.gameObject.SetActive(false);
    }

    public void OnTabSoldiersInjuredInOnePack()
    {
        if (SoldiersInjuredWarning != null)
        {
            SoldiersInjuredWarning.SetActive(true);
            _injuredWarningTimer = _INJURED_WARNING_TIME;
        }
    }

    private static void SetFill(Image bar, float value, float maxValue)
    {
        if (bar != null)
        {
            bar.fillAmount = maxValue > 0f ? Mathf.Clamp01(value / maxValue) : 0f;
        }
    }
}
