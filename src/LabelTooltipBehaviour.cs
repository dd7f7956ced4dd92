/*
 * Shows the first content text in one text field and passes the preferred size to an optional
 * LayoutElement.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LabelTooltipBehaviour : TooltipBehaviourBase
{
	public TextMeshProUGUI MainTextComponent;

	[SerializeField]
	private LayoutElement _layoutElement;

	public override void SetupTooltip(ITooltip tooltipData)
	{
		// The content needs at least one text, and that text is made white whatever colour it
		// carried.
		tooltipData.Content.TooltipTexts[0].TextColor = Color.white;
		SetupUITextComponent(MainTextComponent, tooltipData.Content.TooltipTexts[0]);
		if (_layoutElement != null)
		{
			// NaN maps to -1, which makes the LayoutElement ignore that preference.
			_layoutElement.preferredWidth = (float.IsNaN(tooltipData.PreferedWidth) ? (-1f) : tooltipData.PreferedWidth);
			_layoutElement.preferredHeight = (float.IsNaN(tooltipData.PreferedHeight) ? (-1f) : tooltipData.PreferedHeight);
		}
	}
}
