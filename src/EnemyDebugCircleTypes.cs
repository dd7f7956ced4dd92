/// <summary>
/// Debug circles for an enemy's aggro, sight and range, and for its front, side and back zones.
/// </summary>
public enum EnemyDebugCircleTypes
{
	AgroLabel,
	TrueSight,
	MaxRange,
	FarFront,
	CloseFront,
	FarSideClockwise,
	CloseSideClockwise,
	FarSideCounterClockwise,
	CloseSideCounterClockwise,
	FarBack,
	CloseBack
}
