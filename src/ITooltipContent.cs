/*
 * Tooltip body: text entries, image paths and one extra text.
 */
using System.Collections.Generic;

public interface ITooltipContent
{
	List<TooltipText> TooltipTexts { get; set; }
	List<string> TooltipImagesPaths { get; set; }
	string AdditionalText { get; set; }
}
