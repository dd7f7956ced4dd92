/// <summary>
/// Mod templates from empty to full content.
/// </summary>
public enum ModTemplateType
{
	Empty,
	BasicEconomy,
	FullEconomy,
	BasicStory,
	FullContent,
}
