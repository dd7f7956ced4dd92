/// <summary>
/// Attack phases valued 0 to 4, from NotAttacking through Released.
/// </summary>
public enum AttackPhase
{
	NotAttacking,
	Aiming,
	Holding,
	Releasing,
	Released
}
