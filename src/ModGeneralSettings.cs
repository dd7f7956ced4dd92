/*
 * Holds a mod's tunable general settings: thirst, hunger and fatigue changes tied to four
 * stat-change hours, day and night time pacing, unarmed combat values, sight range, trebuchet
 * damage on buildings, the attacking and defending nations, and lists of layer settings and areas.
 * The SiegeEditor attributes on most fields give them a group, a value range or slider and a label
 * for an editing UI; the nations, the two lists and the stat-change hours get no range here.
 * GetCopy makes an independent deep copy through an XML round-trip, so a public field of a type
 * XmlSerializer cannot handle would make copying throw.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

[System.Serializable]
public class ModGeneralSettings
{
	/// <summary>
	/// Unlike the morning thirst change further down, the noon, afternoon and evening thirst
	/// changes have no initializer and start at 0; the hunger group below follows the same pattern.
	/// </summary>
	[SiegeEditorGroup("GeneralSettingsCharacterThirstChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Noon change")]
	public int NoonThirstChange;
	[SiegeEditorGroup("GeneralSettingsCharacterThirstChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Afternoon change")]
	public int AfternoonThirstChange;
	[SiegeEditorGroup("GeneralSettingsCharacterThirstChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Evening change")]
	public int EveningThirstChange;

	[SiegeEditorGroup("GeneralSettingsCharacterHungerChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Noon change")]
	public int NoonHungerChange;
	[SiegeEditorGroup("GeneralSettingsCharacterHungerChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Afternoon change")]
	public int AfternoonHungerChange;
	[SiegeEditorGroup("GeneralSettingsCharacterHungerChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Evening change")]
	public int EveningHungerChange;

	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Morning change")]
	public int MorningFatigueChange;

	/// <summary>
	/// Has no initializer, so it starts at the enum's zero value, while AttackingNation at the end
	/// defaults to Ismir.
	/// </summary>
	public NationType DefendingNation;


	[SiegeEditorGroup("GeneralSettingsTimeConstantProperty")]
	[SiegeEditorRange(1, 100, false)]
	[SiegeEditorTagNameField("Daytime hour realtime length (s)")]
	public int DayGameHourInSeconds = 15;
	[SiegeEditorGroup("GeneralSettingsTimeConstantProperty")]
	[SiegeEditorRange(1, 100, false)]
	[SiegeEditorTagNameField("Nighttime hour realtime length (s)")]
	public int NightGameHourInSeconds = 30;
	/// <summary>
	/// The three multipliers share a 0.1 to 10 range, with defaults of 1 for normal, 2 for
	/// speeded-up and 0.5 for slowed-down time.
	/// </summary>
	[SiegeEditorGroup("GeneralSettingsTimeConstantProperty")]
	[SiegeEditorRange(0.1f, 10, false)]
	[SiegeEditorTagNameField("Default time scale multiplier")]
	public float DefaultTimeScale = 1;
	[SiegeEditorGroup("GeneralSettingsTimeConstantProperty")]
	[SiegeEditorRange(0.1f, 10, false)]
	[SiegeEditorTagNameField("Speed up time scale multiplier")]
	public float SpeedUpTimeScale = 2;
	[SiegeEditorGroup("GeneralSettingsTimeConstantProperty")]
	[SiegeEditorRange(0.1f, 10, false)]
	[SiegeEditorTagNameField("Slow down time scale multiplier")]
	public float SlowDownTimeScale = 0.5f;
	/// <summary>
	/// Slider from 1 to 24 in steps of 1; the defaults 6 and 22 put the night switch 16 hours after
	/// the day switch.
	/// </summary>
	[SiegeEditorSlider(1, 24, 1, false)]
	[SiegeEditorTagNameField("Start day hour")]
	public int DayStartHour = 6;
	[SiegeEditorSlider(1, 24, 1, false)]
	[SiegeEditorTagNameField("Start night hour")]
	public int NightStartHour = 22;
	/// <summary>
	/// Both lists start empty rather than null, so callers can iterate a fresh instance without a
	/// null check.
	/// </summary>
	public List<LayerSettingsData> LayerSettings = new List<LayerSettingsData>();

	public List<AreaModData> Areas = new List<AreaModData>();

	/// <summary>
	/// These four hours (defaults 6, 12, 18, 21) pair by name with the morning, noon, afternoon and
	/// evening change amounts and carry no range attribute.
	/// </summary>
	[SiegeEditorGroup("GeneralSettingsCharacterStatisticsChangeTime")]
	[SiegeEditorTagNameField("Morning change hour")]
	public int MorningStatChangeHour = 6;
	[SiegeEditorGroup("GeneralSettingsCharacterStatisticsChangeTime")]
	[SiegeEditorTagNameField("Noon change hour")]
	public int NoonStatChangeHour = 12;
	[SiegeEditorGroup("GeneralSettingsCharacterStatisticsChangeTime")]
	[SiegeEditorTagNameField("Afternoon change hour")]
	public int AfternoonStatChangeHour = 18;
	[SiegeEditorGroup("GeneralSettingsCharacterStatisticsChangeTime")]
	[SiegeEditorTagNameField("Evening change hour")]
	public int EveningStatChangeHour = 21;


	[SiegeEditorGroup("GeneralSettingsCharacterOtherSection")]
	[SiegeEditorRange(0, 100, false)]
	[SiegeEditorTagNameField("No weapon attack damage")]
	public float HandAttackDamage = 12.0f;
	[SiegeEditorGroup("GeneralSettingsCharacterOtherSection")]
	[SiegeEditorRange(0, 100, false)]
	[SiegeEditorTagNameField("No weapon assasssination damage")]
	public float BaseAssasinateHealthTake = 30.0f;
	[SiegeEditorGroup("GeneralSettingsCharacterOtherSection")]
	[SiegeEditorRange(10, 999, false)]
	[SiegeEditorTagNameField("Sight range")]
	public float CharacterNightSightRange = 100.0f;
	[SiegeEditorGroup("GeneralSettingsCharacterOtherSection")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Disease health range")]
	public int NewDisease = -20;
	/// <summary>
	/// Declared apart from the other thirst fields but tagged with the same group, as is the
	/// morning hunger change below.
	/// </summary>
	[SiegeEditorGroup("GeneralSettingsCharacterThirstChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Morning change")]
	public int MorningThirstChange = -30;
	[SiegeEditorGroup("GeneralSettingsCharacterHungerChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Morning change")]
	public int MorningHungerChange = -20;

	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Noon change")]
	public int NoonFatigueChange = -5;
	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Afternoon change")]
	public int AfternoonFatigueChange = -10;
	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Evening change")]
	public int EveningFatigueChange = -11;
	/// <summary>
	/// The two night values for scavenging and scouting default to negative numbers (-21, -16),
	/// while the bed and ground night values default to positive ones (50, 36).
	/// </summary>
	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Night change – scavenge")]
	public int FatigueRestoredAtScavenge = -21;
	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Night change – scouting")]
	public int FatigueRestoredAtScouting = -16;
	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Night change – bedsleep")]
	public int MaxFatigueRestoredInBed = 50;
	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Night change –  on the ground")]
	public int MaxFatigueRestoredOnGround = 36;
	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Day hour change in bed")]
	public int FatigueOnTickRestoredInBed = 5;
	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(-100, 100, false)]
	[SiegeEditorTagNameField("Day hour change on the ground")]
	public int FatigueOnTickRestoredOnGround = 3;
	/// <summary>
	/// Its range starts at 1, not -100 like the other fatigue values, and it defaults to 90.
	/// </summary>
	[SiegeEditorGroup("GeneralSettingsCharacterFatigueChange")]
	[SiegeEditorRange(1, 100, false)]
	[SiegeEditorTagNameField("Change on the ground –  max limit")]
	public int MaxFatigueRestoredWhenSleepingAtNightOnGround = 90;

	[SiegeEditorRange(0, 100, false)]
	[SiegeEditorTagNameField("Stone Projectile Damage")]
	public float TrebuchetStoneDamageOnBuilding = 80;

	public NationType AttackingNation = NationType.Ismir;

	/// <summary>
	/// Serializes this instance into memory and reads it back, so the result shares no lists or
	/// objects with the original; only what XmlSerializer writes survives the copy.
	/// </summary>
	public ModGeneralSettings GetCopy()
	{
		using (MemoryStream stream = new MemoryStream())
		{
			XmlSerializer serializer = new XmlSerializer(typeof(ModGeneralSettings));

			serializer.Serialize(stream, this);

			// The stream must be rewound after writing, or Deserialize would start reading at its
			// end and find no data.
			stream.Position = 0;
			return serializer.Deserialize(stream) as ModGeneralSettings;
		}
	}
}
