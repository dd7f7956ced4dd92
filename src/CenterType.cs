/// <summary>
/// Two centering modes: All is 0 and Solo is 1.
/// </summary>
public enum CenterType
{
	All,
	Solo
}
