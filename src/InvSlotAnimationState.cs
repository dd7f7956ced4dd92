/// <summary>
/// Inventory slot scale states: two in motion and two at rest.
/// </summary>
public enum InvSlotAnimationState
{
	ScalingUp,
	ScalingDown,
	IdleScaledUp,
	IdleScaledDown
}
