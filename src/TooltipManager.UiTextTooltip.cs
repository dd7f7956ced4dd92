/*
 * Shows a text tooltip for this element on pointer enter and hides it on exit, through the shared
 * TooltipManager at preferred width 300. The text comes from a translated tag, from the raw tag,
 * or from a string given to SetTranslatedTooltip, optionally under a translated header. The
 * instance remembers which tooltip it opened, so disabling it hides only that one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UiTextTooltip : UiBaseObject, IPointerEnterHandler, IPointerExitHandler {
	public string TooltipHeaderTranslationTag;
	public string TooltipTranslationTag;

	public bool IsTooltipTranslationTag = true;
	
	public event Action OnTooltipPreshow;

	private TooltipBehaviourBase _tooltip;
	private bool _isTooltipTranslatedAlready;
	private string _translatedTooltip;
	
	private void OnEnable() {
		Type = UiSelectableType;
		SubscribeToDisabler();
	}
	
	private void OnDisable() {
		UnubsribeFromDisabler();
		// Comparing with the manager's current tooltip keeps a disable here from hiding a tooltip
		// that another element has opened since.
		if (StaticTagFinder.TooltipManager != null && _tooltip == StaticTagFinder.TooltipManager.Tooltip) {
			StaticTagFinder.TooltipManager.HideTooltip();
		}
	}

	public void OnPointerEnter(PointerEventData eventData) {
		ShowTooltip();
	}

	public void OnPointerExit(PointerEventData eventData) {
		StaticTagFinder.TooltipManager.HideTooltip();
	}

	public void SetTranslatedTooltip(string tooltip) {
		// The flag is never cleared, so from now on this string replaces the translated
		// TooltipTranslationTag in both branches that translate.
		_isTooltipTranslatedAlready = true;
		_translatedTooltip = tooltip;
	}
	
	protected virtual void ShowTooltip() {
		if (OnTooltipPreshow != null) {
			OnTooltipPreshow();
		}

		if (!string.IsNullOrEmpty(TooltipTranslationTag) || !string.IsNullOrEmpty(_translatedTooltip)) {
			// When the tag is not a translation tag, it is shown as given, untranslated.
			if (!IsTooltipTranslationTag) {
				ITooltipFactory factoryLabel = new LabelTooltipFactory(TooltipTranslationTag);
				StaticTagFinder.TooltipManager.ShowTooltip(factoryLabel, 300);
				_tooltip = StaticTagFinder.TooltipManager.Tooltip;
			} else if (string.IsNullOrEmpty(TooltipHeaderTranslationTag)) {
				ITooltipFactory factoryLabel = new LabelTooltipFactory(_isTooltipTranslatedAlready ? _translatedTooltip : LanguageManager.Translate(TooltipTranslationTag));
				StaticTagFinder.TooltipManager.ShowTooltip(factoryLabel, 300);
				_tooltip = StaticTagFinder.TooltipManager.Tooltip;
			} else {
				ITooltipFactory factoryLabel = new LabelWithHeaderTooltipFactory(LanguageManager.Translate(TooltipHeaderTranslationTag), _isTooltipTranslatedAlready ? _translatedTooltip : LanguageManager.Translate(TooltipTranslationTag));
				StaticTagFinder.TooltipManager.ShowTooltip(factoryLabel, 300);
				_tooltip = StaticTagFinder.TooltipManager.Tooltip;
			}
		}

		if (SiegeEditorMainController.IsEditor)
		{
			StaticTagFinder.TooltipManager.TooltipsHolder.SetAsLastSibling();
		}
	}
}
