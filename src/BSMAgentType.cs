/// <summary>
/// Agent type enum with a single member, CityEnemy, valued 0.
/// </summary>
public enum BSMAgentType
{
	CityEnemy
}
