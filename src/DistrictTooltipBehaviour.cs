/*
 * Shows a district's header, description and three resource texts, and marks an AlertLevel on
 * three images. One image gets its enabled sprite and the other two get their disabled sprites.
 * Data enters only through Init, which writes the texts and then picks the sprites, since
 * SetupTooltip does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DistrictTooltipBehaviour : TooltipBehaviourBase
{
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI DescriptionText;
    public TextMeshProUGUI PlentyText;
    public TextMeshProUGUI AverageText;
    public TextMeshProUGUI FewText;
    public Image LowAlertLevelImage;
    public Image MediumAlertLevelImage;
    public Image HighAlertLevelImage;

    /// <summary>
    /// Each of the three images has an enabled and a disabled sprite, chosen per alert level in
    /// SetImages.
    /// </summary>
    public Sprite LowAlertLevelSprite;
    public Sprite LowAlertLevelDisabled;
    public Sprite MediumAlertLevelSprite;
    public Sprite MediumAlertLevelSpriteDisabled;
    public Sprite HighAlertLevelSprite;
    public Sprite HighAlertLevelSpriteDisabled;

    public override void SetupTooltip(ITooltip tooltipData)
    {
    }

    public void Init(string header, string description, string plentyResources, string averageResources, string fewResources, 
        AlertLevel alertLevel)
    {
        HeaderText.text = header;
        DescriptionText.text = description;
        PlentyText.text = plentyResources;
        AverageText.text = averageResources;
        FewText.text = fewResources;
        SetImages(alertLevel);
    }

    /// <summary>
    /// Five levels map onto three images. ZeroLevel lights the low image, FirstLevel and
    /// SecondLevel both light the medium image, and ThirdLevel and FourthLevel both light the high
    /// image.
    /// </summary>
    private void SetImages(AlertLevel alertLevel)
    {
        // A value outside these five cases matches no branch and leaves the sprites from the
        // previous call as they were.
        switch (alertLevel)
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
}
