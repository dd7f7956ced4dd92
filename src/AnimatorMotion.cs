/// <summary>
/// Locomotion states valued 0 to 6, with Idle first and Swimming last.
/// </summary>
public enum AnimatorMotion
{
	Idle,
	Walking,
	Running,
	Sprinting,
	Falling,
	Jumping,
	Swimming
}
