/*
 * Content that wraps a single label in one TooltipText; image paths and additional text stay null.
 */
using System.Collections.Generic;

public class LabelTooltipContent : ITooltipContent
{
	public List<TooltipText> TooltipTexts { get; set; }

	public List<string> TooltipImagesPaths { get; set; }

	public string AdditionalText { get; set; }

	public LabelTooltipContent(string label)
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
