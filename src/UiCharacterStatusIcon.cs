/*
 * Sets one large status icon for a character stat, coloured by the stat's situation. It then
 * refreshes the improvement badge and passes the tooltip the stat, a colour, and the tag and
 * colour of the badge's current recovering state.
 */
using I2.Loc;using UnityEngine;using UnityEngine.UI;using TMPro;public class UiCharacterStatusIcon:MonoBehaviour{
    public UiCharacterStatusImprovement UiCharacterStatusImprovement;public Image StatusIcon;[SerializeField]UiStatusIconTooltip _uiTooltip;Character _character;BaseStats _statsType;
    StatisticsManager _statsManager=>StaticTagFinder.StatisticsManager;
    public void Init(Character character,BaseStats baseStats){
        // The tooltip component is added on the first Init if none is assigned.
        _character=character;_statsType=baseStats;Statistics statistics=character.Statistics.BaseStatsToStatistics(baseStats);Color c=_statsManager.GetColorForSituationEnum(statistics);if(_uiTooltip==null){_uiTooltip=gameObject.AddComponent<UiStatusIconTooltip>();}
        Sprite sprite=StaticTagFinder.StatisticsManager.GetLargeIcon(statistics);
        StatusIcon.sprite=sprite;StatusIcon.color=c;UiCharacterStatusImprovement.SetStatusImprovement(_character.Statistics,_statsType);RecoveringState restingState=UiCharacterStatusImprovement.GetCurrentRestingState();
        string tag=UiCharacterStatusImprovement.GetTagForRestingState(restingState,_statsType);Color colorForRestingState=UiCharacterStatusImprovement.GetColorForRestingState(restingState);
        // VeryGoodColor appears in the tooltip as GoodColor; all other colours pass through
        // unchanged.
        _uiTooltip.Init(statistics,c==_statsManager.VeryGoodColor?_statsManager.GoodColor:c,tag,colorForRestingState);
    }
}
