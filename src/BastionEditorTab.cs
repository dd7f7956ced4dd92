/// <summary>
/// Four editor tabs valued 0 to 3 in declaration order.
/// </summary>
public enum BastionEditorTab
{
	MainProperites,
	BastionItems,
	BattleSettings,
	Attacks
}
