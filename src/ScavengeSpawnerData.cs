/*
 * Extends InteractiveBaseData with a scavenge spawner's active, blocked and demo-block flags and a
 * camera yaw. InitDefaultMapMarks fills MapMarks with copies of the database defaults only when it
 * is empty, and the three mark getters read fixed positions 0, 1 and 2 as the active, selected and
 * blocked marks, so they need at least three marks. TryInitTriggerEffects supplies Activate,
 * Deactivate and SetBlocked effects when none exist.
 */
using System.Collections.Generic;

[System.Serializable]
public class ScavengeSpawnerData : InteractiveBaseData
{
	public bool IsActive;
	public bool IsBlocked;
	public bool BlockInDemo;
	public float CameraYRotation;

	public ScavengeSpawnerData() : base()
	{

	}
	public ScavengeSpawnerData(SmallInteractiveEditorObject modelObject) : base(modelObject)
	{
	}

	/// <summary>
	/// The spawner fields are copied only when the model is itself a ScavengeSpawnerData; otherwise
	/// they keep their defaults.
	/// </summary>
	public ScavengeSpawnerData(InteractiveBaseData modelData) : base(modelData)
	{
		ScavengeSpawnerData data = modelData as ScavengeSpawnerData;
		if (data != null)
		{
			this.IsActive = data.IsActive;
			this.IsBlocked = data.IsBlocked;
			this.CameraYRotation = data.CameraYRotation;
			this.BlockInDemo = data.BlockInDemo;
		}
	}

	public void InitDefaultMapMarks()
	{
		if (MapMarks.Count == 0)
		{
			List<MapMarkData> defaultMapMarks = StaticTagFinder.IODatabase.DefaultScavengeSpawnerMapMarks;
			MapMarks = new List<MapMarkData>();
			for (int i = 0; i < defaultMapMarks.Count; i++)
				MapMarks.Add(new MapMarkData(defaultMapMarks[i]));
		}
	}

	public override void TryInitTriggerEffects()
	{
		if (TriggerEffects == null || TriggerEffects.Count == 0)
			TriggerEffects = new List<TriggerElement>()
		{
			new TriggerElement() {TriggerEfectType = TriggerEffectType.Activate},
			new TriggerElement() {TriggerEfectType = TriggerEffectType.Deactivate},
			new TriggerElement() {TriggerEfectType = TriggerEffectType.SetBlocked}
		};
	}

	public MapMarkData GetActiveMarkData()
	{
		return MapMarks[0];
	}

	public MapMarkData GetSelectedMarkData()
	{
		return MapMarks[1];
	}

	public MapMarkData GetBlockedMarkData()
	{
		return MapMarks[2];
	}
}
