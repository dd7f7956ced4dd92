/*
 * Shows a status-icon tooltip while the pointer is over this element and hides it when the pointer
 * leaves. Init must supply the statistic and colours before the first hover, because ShowTooltip
 * reads those fields to build a coloured header, an optional bracketed translated note and the
 * translated description. It then hands all three to the shared TooltipManager through a
 * StatusIconTooltipFactory.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiStatusIconTooltip : UiBaseObject, IPointerEnterHandler, IPointerExitHandler
{
    public string TooltipTranslationTag;
    public event Action OnTooltipPreshow;

    private Statistics _statistics;
    private Color _headerColor;
    private string _additionalInfoHeaderTag;
    private Color _additionalInfoColor;

    private void OnEnable()
    {
        Type = UiSelectableType;
        SubscribeToDisabler();
    }

    private void OnDisable()
    {
        UnubsribeFromDisabler();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        StaticTagFinder.TooltipManager.HideTooltip();
    }

    public void Init(Statistics statistics, Color color, string additionalInfoHeaderTag, Color additionalInfoColor)
    {
        _statistics = statistics;
        _headerColor = color;
        _additionalInfoHeaderTag = additionalInfoHeaderTag;
        _additionalInfoColor = additionalInfoColor;
    }

    protected virtual void ShowTooltip()
    {
        // The event is raised before any field is read, so a handler that calls Init changes what
        // this show displays.
        if(OnTooltipPreshow != null)
        {
            OnTooltipPreshow();
        }

        string tooltipHeader = StatisticsManager.EnumToStringChanger(_statistics);
        string additionalInfo = string.Empty;
        string tooltipText = StatisticsManager.GetStatisticTranslatedDescription(_statistics);

        // ToHtmlStringRGBA gives eight hex digits, so the colour's alpha is kept in the rich-text
        // tag.
        tooltipHeader = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(_headerColor), tooltipHeader);

        if (!String.IsNullOrEmpty(_additionalInfoHeaderTag))
        {
            additionalInfo = string.Format("(<color=#{0}>{1}</color>)", ColorUtility.ToHtmlStringRGBA(_additionalInfoColor), LanguageManager.Translate(_additionalInfoHeaderTag));
        }

        ITooltipFactory factory = new StatusIconTooltipFactory(tooltipHeader, additionalInfo, 50f, tooltipText);
        StaticTagFinder.TooltipManager.ShowTooltip(factory);
    }
}
