/*
 * Fills one status row for a character stat. If the stat has no icon the row is hidden. Otherwise
 * the icon and text take the manager's colour for the stat, and the row stays visible unless that
 * colour equals VeryGoodColor. The improvement indicator is updated in both cases.
 */
using I2.Loc;using UnityEngine;using UnityEngine.UI;using TMPro;public class UiCharacterStatus:MonoBehaviour{
    public Image StatusIcon;public TextMeshProUGUI StatusText;public UiCharacterStatusImprovement StatusImprovement;Character _character;
    public void SetStatus(Character character,BaseStats baseStats){
        Statistics statistics=character.Statistics.BaseStatsToStatistics(baseStats);Sprite icon=StaticTagFinder.StatisticsManager.GetIcon(statistics);_character=character;
        if(icon==null){gameObject.SetActive(false);}else{Init(icon,statistics,baseStats);}StatusImprovement.SetStatusImprovement(character.Statistics,baseStats);
    }void Init(Sprite icon,Statistics statistic,BaseStats baseStats){
        StatusIcon.sprite=icon;StatusText.text=StatisticsManager.EnumToStringChanger(statistic);Color actualColor=StaticTagFinder.StatisticsManager.GetColorForSituationEnum(statistic);StatusIcon.color=actualColor;StatusText.color=actualColor;
        gameObject.SetActive(actualColor!=StaticTagFinder.StatisticsManager.VeryGoodColor);
    }
}
