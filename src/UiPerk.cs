/*
 * Perk icon with a tooltip for one character. It shows only when the character has the perk, with
 * the positive or negative icon and a tooltip colored by sign, holding the translated perk name
 * and a bold plus or minus. Otherwise it is hidden. PerkType is kept so the owner can refresh it
 * later.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiPerk : MonoBehaviour
{
    public Image IconImage;
    public UiTextTooltip UiTooltip;
    public PerkType PerkType { get; private set; }
    public bool IsPositive { get; private set; }

    public void Init(CharacterBaseData charBaseData, PerkData perkData)
    {
        PerkType = perkData.PerkType;
        if (perkData.HasPerk(charBaseData))
        {
            IsPositive = perkData.IsPositive(charBaseData);
            IconImage.sprite = IsPositive ? perkData.PositiveIcon : perkData.NegativeIcon;
            string hexColor = IsPositive ? "1ece75" : "d54022";
            // A positive perk whose tag translates to "Strong" gives "<color=#1ece75>Strong
            // <b>+</b></color>".
            UiTooltip.SetTranslatedTooltip(string.Format("<color=#{0}>{1} <b>{2}</b></color>", hexColor, LanguageManager.Translate(perkData.TooltipTag), IsPositive ? "+" : "-"));
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
