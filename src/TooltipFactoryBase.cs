/// <summary>
/// Subclasses report their TooltipModel and return a tooltip built from the given prefab.
/// </summary>
public abstract class TooltipFactoryBase : ITooltipFactory
{
	public abstract TooltipModel TooltipModel { get; }

	public abstract TooltipBehaviourBase CreateTooltip(TooltipBehaviourBase tooltipPrefab, float preferedWidth, float preferedHeight);
}
