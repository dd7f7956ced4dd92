/// <summary>
/// Tooltip data with a header, content and a preferred size. Footer always reads as null and
/// ignores assignment.
/// </summary>
public class LabelWithHeaderTooltip : ITooltip
{
	public ITooltipHeader Header { get; set; }

	public ITooltipContent Content { get; set; }

	public ITooltipFooter Footer
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

	public float PreferedWidth { get; set; }

	public float PreferedHeight { get; set; }

	public LabelWithHeaderTooltip(ITooltipHeader header, ITooltipContent content, float preferedWidth, float preferedHeight)
	{
		Content = content;
		Header = header;
		PreferedWidth = preferedWidth;
		PreferedHeight = preferedHeight;
	}
}
