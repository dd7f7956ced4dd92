/// <summary>
/// Enemy kinds with explicit values from 1, so 0 and 9 match no member.
/// </summary>
public enum EnemyType
{
	PatrolFight				= 1,
	Guard					= 2,
	Raiding					= 3,
	Actor					= 4,
	CorpseCarrier			= 5,
	SceneCarrier			= 6,
	Commander				= 7,
	Archer					= 8,
    RaidingLadder           = 10,
    Ram                     = 11,
    Rat                     = 12,
}
