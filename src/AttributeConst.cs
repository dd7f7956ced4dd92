/*
 * String constants naming attribute groups, so every use of a group shares one spelling. Because
 * they are const, each value is copied into referencing code at compile time, so changing one
 * needs those callers recompiled.
 */
using UnityEngine;

public static class AttributeConst
{
	public const string CharacterInfoGroup = "CharacterInfo";

	public const string NPC = "NPC";

	public const string NPCTriggerDataGroup = "NPCTriggerDataGroup";

	public const string PerksGroup = "Perks";

	public const string TodoElementToggleGroup = "TodoElementToggle";

	public const string InteractiveBaseDataToggleGroup = "InteractiveBaseData";

	public const string CharacterBaseDataToggleGroup = "CharacterBaseData";

	/// <summary>
	/// The value is TriggerEventBaseData, which differs from the field name, so string lookups must
	/// use the value.
	/// </summary>
	public const string TriggerEventDataToggleGroup = "TriggerEventBaseData";

	/// <summary>
	/// Here the value keeps the full field name, Group suffix included.
	/// </summary>
	public const string InteractiveTextEventDataToggleGroup = "InteractiveTextEventDataToggleGroup";

	/// <summary>
	/// These values end in Data where the field names end in ToggleGroup; the two heal-quality
	/// groups differ only by Sickness versus Wounds.
	/// </summary>
	public const string ItemComponentHealSicknessQualityToggleGroup = "ItemComponentHealSicknessQualityData";

	public const string ItemComponentHealWoundsQualityToggleGroup = "ItemComponentHealWoundsQualityData";

	public const string TextEventRootNodeOptions = "TextEventRootNodeOptions";

	/// <summary>
	/// Bastion groups: each value matches its field name exactly.
	/// </summary>
	public const string BastionGarrison = "BastionGarrison";

	public const string BastionMorale = "BastionMorale";

	public const string BastionScouting = "BastionScouting";

	public const string BastionVictualling = "BastionVictualling";

	public const string BastionBattleResults = "BastionBattleResults";

	public const string BastionEnemyFlee = "BastionEnemyFlee";

	public const string BastionBattleSettings = "BastionBattleSettings";

	public const string BastionBombardmentAmbienthots = "BastionBombardmentAmbienthots";

	public const string BastionBombardment = "BastionBombardment";

	public const string BastionAttackMainValues = "BastionAttackMainValues";

	public const string BastionBattleNgPlus = "BastionBattleNgPlus";

	/// <summary>
	/// General-settings groups, again with values equal to their field names.
	/// </summary>
	public const string GeneralSettingsScenarioInfo = "GeneralSettingsScenarioInfo";

	public const string GeneralSettingsTimeConstantProperty = "GeneralSettingsTimeConstantProperty";

	public const string GeneralSettingsCharacterStatisticsChangeTime = "GeneralSettingsCharacterStatisticsChangeTime";

	public const string GeneralSettingsCharacterOtherSection = "GeneralSettingsCharacterOtherSection";

	public const string GeneralSettingsCharacterThirstChange = "GeneralSettingsCharacterThirstChange";

	public const string GeneralSettingsCharacterHungerChange = "GeneralSettingsCharacterHungerChange";

	public const string GeneralSettingsCharacterFatigueChange = "GeneralSettingsCharacterFatigueChange";

	public const string TrebuchetComponentShotStrength = "TrebuchetComponentShotStrength";

	public const string TrebuchetComponentSelfDamage = "TrebuchetComponentSelfDamage";

	public const string AnimnalData = "AnimnalData";
}
