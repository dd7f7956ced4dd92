/// <summary>
/// Builds a tooltip from a prefab at a preferred size and exposes its model.
/// </summary>
public interface ITooltipFactory
{
	TooltipModel TooltipModel { get; }
	TooltipBehaviourBase CreateTooltip(TooltipBehaviourBase tooltipPrefab, float preferedWidth, float preferedHeight);
}
