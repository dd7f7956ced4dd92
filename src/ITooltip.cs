/// <summary>
/// Tooltip made of header, content and footer parts, with a preferred width and height.
/// </summary>
public interface ITooltip
{
	ITooltipHeader Header { get; set; }
	ITooltipContent Content { get; set; }
	ITooltipFooter Footer { get; set; }
	float PreferedWidth { get; set; }
	float PreferedHeight { get; set; }
}
