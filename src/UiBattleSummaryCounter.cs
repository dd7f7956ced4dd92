/*
 * Fills one row of the post-battle summary with an icon, a count and a translated caption. Callers
 * either pass all four values directly or pass a battle result and a counter type, from which the
 * sprite, caption and count are chosen. A positive count marks a loss and switches the icon and
 * count color to their error variants. For morale the number is hidden, and the icon and caption
 * follow the bastion's current morale and the sign of the change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiBattleSummaryCounter : MonoBehaviour
{
    public Image Icon;
    public TextMeshProUGUI CountText;
    public TextMeshProUGUI InfoText;
    
    
    public Sprite DefaultDeadSoldiersSprite;
    public Sprite ErrorDeadSoldiersSprite;
    
    public Sprite DefaultWoundedSoldiersSprite;
    public Sprite ErrorWoundedSoldiersSprite;
    
    public Sprite DefaultWallsDamageSprite;
    public Sprite ErrorWallsDamageSprite;
    
    public Sprite MoraleBroken;
    public Sprite MoraleDown;
    public Sprite MoraleStable;
    public Sprite MoraleUp;

    public Color DefaultTextColor;
    public Color ErrorTextColor;
    
    /// <summary>
    /// Sets the widgets straight from the arguments; unlike the other overload it leaves the count
    /// text's active state as it is.
    /// </summary>
    public void Init(Sprite sprite, int count, string text, Color textColor)
    {
        Icon.sprite = sprite;
        CountText.text = count.ToString();
        InfoText.text = text;
        CountText.color = textColor;
    }

    public void Init(BastionBattleResultData battleResultData, BattleSummaryCounterType type)
    {
        int count = 0;
        // Re-enabled on every call because the morale branch hides the count and the same counter
        // may be reused for another type.
        CountText.gameObject.SetActive(true);
        
        if (type == BattleSummaryCounterType.SoldiersDeaths)
        {
            count = battleResultData.DeadDefenders;
            Icon.sprite = count > 0 ? ErrorDeadSoldiersSprite : DefaultDeadSoldiersSprite;
            InfoText.text = LanguageManager.Translate("GuiSummaryBattleSoldiersKilled");
        }
        else if (type == BattleSummaryCounterType.SoldiersWounds)
        {
            count = battleResultData.WoundedDefenders;
            Icon.sprite = count > 0 ? ErrorWoundedSoldiersSprite : DefaultWoundedSoldiersSprite;
            InfoText.text = LanguageManager.Translate("GuiSummaryBattleSoldiersWounded");
        }
        else if (type == BattleSummaryCounterType.WallsDamage)
        {
            // The fortification change is negated so wall loss reads as a positive count: a change
            // of -12.7 truncates to -12 and becomes 12, giving the error sprite and color, while a
            // gain of 5 shows -5 with the default look.
            count = -(int)battleResultData.FortificationsChange;
            Icon.sprite = count > 0 ? ErrorWallsDamageSprite : DefaultWallsDamageSprite;
            InfoText.text = LanguageManager.Translate("GuiSummaryBattleWallsDamage");
        }
        else if (type == BattleSummaryCounterType.MoraleChange)
        {
            CountText.gameObject.SetActive(false);
            count = battleResultData.MoraleChange;
            
            // Broken morale is checked first, so a bastion at its minimum morale shows the broken
            // icon whatever the sign of the change.
            if (StaticTagFinder.BastionManager.CurrentData.CurrentMorale == StaticTagFinder.BastionManager.InitData.MinMorale)
            {
                Icon.sprite = MoraleBroken;
                InfoText.text = LanguageManager.Translate("GuiSummaryBattleMoraleBroken");
            }
            else if (count < 0)
            {
                Icon.sprite = MoraleDown;
                InfoText.text = LanguageManager.Translate("GuiSummaryBattleMoraleDown");
            }
            else if (count == 0)
            {
                Icon.sprite = MoraleStable;
                InfoText.text = LanguageManager.Translate("GuiSummaryBattleMoraleStable");
            }
            else
            {
                Icon.sprite = MoraleUp;
                InfoText.text = LanguageManager.Translate("GuiSummaryBattleMoraleUp");
            }
        }

        // An unmatched type keeps count at 0 and leaves icon and caption untouched, so only "0" in
        // the default color is written.
        CountText.color = count > 0 ? ErrorTextColor : DefaultTextColor;
        CountText.text = count.ToString();
    }
}
