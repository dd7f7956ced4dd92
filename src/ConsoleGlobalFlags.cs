/// <summary>
/// Holds one process-wide static flag that is false until something sets it.
/// </summary>
public static class ConsoleGlobalFlags
{
	public static bool DisableScavange;
}
