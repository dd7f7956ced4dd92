/// <summary>
/// Block quality grades; UNDEFINED is 0, so a default value reads as UNDEFINED.
/// </summary>
public enum CharacterBlockQuality
{
	UNDEFINED,
	PerfectBlock,
	ImperfectBlock,
	BlockChance,
	NoBlock
}
