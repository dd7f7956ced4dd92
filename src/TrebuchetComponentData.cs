/*
 * Holds trebuchet settings whose fields the siege editor shows under labels and groups. Resource
 * requirement is a flag plus an item list. Shot strengths default to 3, 2 and 1, each with an
 * editor range of 0 to 100.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


public class TrebuchetComponentData : BuildingComponentDataBase
{
	[SiegeEditorTagNameField("Resource required")] public bool IsResourceRequired = false;

	public List<ItemInfo> RequiredItems = new List<ItemInfo>();

	[SiegeEditorGroup("TrebuchetComponentShotStrength")]
	[SiegeEditorRange(0f, 100f)]
	[SiegeEditorTagNameField("Very effective")] public int VeryEffectiveShotStrength = 3;

	[SiegeEditorGroup("TrebuchetComponentShotStrength")]
	[SiegeEditorRange(0f, 100f)]
	[SiegeEditorTagNameField("Effective")] public int EffectiveShotStrength = 2;

	[SiegeEditorGroup("TrebuchetComponentShotStrength")]
	[SiegeEditorRange(0f, 100f)]
	[SiegeEditorTagNameField("Not effective")] public int NotEffectiveShotStrength = 1;

	/// <summary>
	/// AttacksToDestroyThisObject (default 3) and HealthOnDestroyAfterAttack (default 59, range 1
	/// to 100) share the self-damage group.
	/// </summary>
	[SiegeEditorGroup("TrebuchetComponentSelfDamage")]
	[SiegeEditorRange(0f, 100f)]
	[SiegeEditorTagNameField("Number of shots to indicate self damage")] public int AttacksToDestroyThisObject = 3;

	[SiegeEditorGroup("TrebuchetComponentSelfDamage")]
	[SiegeEditorRange(1f,100f)]
	[SiegeEditorTagNameField("Level of self damage (%)")] public float HealthOnDestroyAfterAttack = 59;


	public TrebuchetComponentData() : base() { }
	public TrebuchetComponentData(BuildingType type) : base(type) { }

}
