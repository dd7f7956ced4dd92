/// <summary>
/// Block kinds: None is 0, then three directional blocks, then Shield at 4.
/// </summary>
public enum BlockType
{
	None,
	BlockR,
	BlockL,
	BlockUp,
	Shield
}
