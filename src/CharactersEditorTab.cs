/// <summary>
/// Tabs of the characters editor: player characters, NPCs and enemies.
/// </summary>
public enum CharactersEditorTab
{
	PlayerCharacters,
	NPCs,
	Enemies
}
