/*
 * Tooltip header made of text entries and image paths.
 */
using System.Collections.Generic;

public interface ITooltipHeader
{
	List<TooltipText> TooltipTexts { get; set; }
	List<string> TooltipImagesPaths { get; set; }
}
