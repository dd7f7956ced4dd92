/*
 * Notification tooltip view whose two mouse hints are translated once in Awake. SetupTooltip does
 * nothing, so NotificationTooltipFactory writes the content text and hint visibility directly.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationTooltipBehaviour : TooltipBehaviourBase
{
	public TextMeshProUGUI ContentText;

	public GameObject LeftHintHolder;

	public TextMeshProUGUI MouseHintLeft;

	public TextMeshProUGUI MouseHintRight;

	public LayoutElement LayoutElement;

	private void Awake()
	{
		MouseHintLeft.text = LanguageManager.Translate("GuiEventTooltipAtClickGoToDestingation");
		MouseHintRight.text = LanguageManager.Translate("GuiEventTooltipAtClickDismiss");
	}

	public override void SetupTooltip(ITooltip tooltipData)
	{
	}
}
