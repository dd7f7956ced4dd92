/// <summary>
/// Look of a generated value edit. UiValueEditorGenerator picks the prefab whose PrefabType
/// matches, and falls back to Default when no prefab of the asked look exists. Default is 0.
/// </summary>
public enum ValueEditorEditType
{
	Default,
	Bastion,
	BastionAttackDelay,
	BastionItem,
	BastionSettings,
	Characters
}
