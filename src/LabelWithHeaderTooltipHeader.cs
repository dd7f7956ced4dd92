/*
 * Header that wraps a single label in one TooltipText, the text LabelWithHeaderTooltipBehaviour
 * reads first for its header.
 */
using System.Collections.Generic;

public class LabelWithHeaderTooltipHeader : ITooltipHeader
{
	public List<TooltipText> TooltipTexts { get; set; }

	public List<string> TooltipImagesPaths { get; set; }

	public string AdditionalText { get; set; }

	public LabelWithHeaderTooltipHeader(string label)
	{
		TooltipTexts = new List<TooltipText>
		{
			new TooltipText
			{
				Text = label
			}
		};
	}
}
