/// <summary>
/// Three attack-event states, with NoAttack as the zero default.
/// </summary>
public enum AttackEventState
{
	NoAttack,
	Attacking,
	RunningAway
}
