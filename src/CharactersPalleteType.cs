/// <summary>
/// Which character palette the editor shows, with None meaning no palette.
/// </summary>
public enum CharactersPalleteType
{
	None,
	Enemies,
	Characters
}
