/*
 * Row form of a perk display. When the character has the perk, it sets the positive or negative
 * icon and writes the translated perk name with a bold plus or minus into its label, colored by
 * sign. When the character lacks it, the row is hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiPerkHorizontalInfo : MonoBehaviour
{
    public Image IconImage;
    public TextMeshProUGUI PerkInfo;
    public PerkType PerkType { get; private set; }
    public bool IsPositive { get; private set; }

    public void Init(CharacterBaseData charBaseData, PerkData perkData)
    {
        PerkType = perkData.PerkType;
        // A hidden row leaves IsPositive as it was, keeping its value from an earlier Init.
        if (perkData.HasPerk(charBaseData))
        {
            IsPositive = perkData.IsPositive(charBaseData);
            IconImage.sprite = IsPositive ? perkData.PositiveIcon : perkData.NegativeIcon;
            string hexColor = IsPositive ? "1ece75" : "d54022";

            PerkInfo.text = string.Format("<color=#{0}>{1} <b>{2}</b></color>", hexColor, LanguageManager.Translate(perkData.TooltipTag), IsPositive ? "+" : "-");
            
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
