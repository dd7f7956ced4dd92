/// <summary>
/// Tooltip data that carries only content and a preferred size. Header and Footer always read as
/// null and ignore assignment.
/// </summary>
public class LabelTooltip : ITooltip
{
	public ITooltipHeader Header
	{
		get
		{
			return null;
		}
		set
		{
		}
	}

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

	public LabelTooltip(ITooltipContent content, float preferedWidth, float preferedHeight)
	{
		Content = content;
		PreferedWidth = preferedWidth;
		PreferedHeight = preferedHeight;
	}
}
