/*
 * Shows a notification tooltip built from the data and text given to Init while the pointer is
 * over this element, and hides it on exit or when the element is disabled. SetCantWorkTooltip can
 * replace the text after Init, and ShowTooltip reads the current text at every hover.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiNotificationTooltip : UiBaseObject, IPointerEnterHandler, IPointerExitHandler
{
    public string TooltipTranslationTag;
    public event Action OnTooltipPreshow;

    private NotificationData _notificationData;
    private string _tooltipText;

    private void OnEnable()
    {
        Type = UiSelectableType;
        SubscribeToDisabler();
    }

    private void OnDisable()
    {
        // Unlike the pointer-exit path, this checks that a manager exists, and it hides whatever
        // tooltip is current, not only the one this element opened.
        if (StaticTagFinder.TooltipManager != null)
        {
            StaticTagFinder.TooltipManager.HideTooltip();
        }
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

    public void Init(NotificationData notificationData, string tooltipText)
    {
        _notificationData = notificationData;
        _tooltipText = tooltipText;
    }

    protected virtual void ShowTooltip()
    {
        if(OnTooltipPreshow != null)
        {
            OnTooltipPreshow();
        }

        ITooltipFactory factoryNotificationTooltip = new NotificationTooltipFactory(_tooltipText, _notificationData);
        StaticTagFinder.TooltipManager.ShowTooltip(factoryNotificationTooltip);
    }

    public void SetCantWorkTooltip(string tooltipTag, Character character)
    {
        string tootlipText = LanguageManager.Translate(tooltipTag);
        // Every "#" in the translated text is replaced by the character's translated name.
        tootlipText = tootlipText.Replace("#", LanguageManager.Translate(character.NameTag));
        _tooltipText = tootlipText;
    }
}
