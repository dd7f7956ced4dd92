/*
 * Applies a header text and a main text, then passes the preferred size to an optional
 * LayoutElement, mapping NaN to -1 so that preference is ignored.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LabelWithHeaderTooltipBehaviour : TooltipBehaviourBase
{
	public TextMeshProUGUI HeaderTextComponent;

	public TextMeshProUGUI MainTextComponent;

	[SerializeField]
	private LayoutElement _layoutElement;

	public override void SetupTooltip(ITooltip tooltipData)
	{
		// Only the main text is forced white; the header keeps its own colour. Both the content
		// and the header need a first text.
		tooltipData.Content.TooltipTexts[0].TextColor = Color.white;
		SetupUITextComponent(MainTextComponent, tooltipData.Content.TooltipTexts[0]);
		SetupUITextComponent(HeaderTextComponent, tooltipData.Header.TooltipTexts[0]);
		if (_layoutElement != null)
		{
			_layoutElement.preferredWidth = (float.IsNaN(tooltipData.PreferedWidth) ? (-1f) : tooltipData.PreferedWidth);
			_layoutElement.preferredHeight = (float.IsNaN(tooltipData.PreferedHeight) ? (-1f) : tooltipData.PreferedHeight);
		}
	}
}
