/// <summary>
/// Three-way release setting: False is 0, True is 1, and Prepare is 2.
/// </summary>
public enum AttackReleaseMode
{
	False,
	True,
	Prepare
}
