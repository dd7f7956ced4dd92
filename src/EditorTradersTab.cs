/// <summary>
/// Tabs of the traders editor, with None as zero for no tab.
/// </summary>
public enum EditorTradersTab
{
	None,
	Trade,
	Stacks,
	Multipliers
}
