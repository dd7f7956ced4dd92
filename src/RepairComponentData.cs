/*
 * Holds repair settings and prices repairs over RepairStages, where each stage has a Percent
 * threshold and a cost per block. Costs scale in blocks of MinimumRepairSize, and stage lookups
 * depend on list order. The copy constructor deep-copies the stages so copies can change
 * independently.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


public class RepairComponentData : BuildingComponentDataBase
{
	public string RepairModelPath;
	public bool CanBeAttacked;
	public bool PartialRepair;
	public bool DamageAtStart;
	public bool ChangeModel = true;
	public float RepairTime = 20;
	public int MinimumRepairSize = 10;
	public List<RepairStage> RepairStages = new List<RepairStage>();
	public float StartHealthPercent = 80;
	public float DurabilityMultiplier = 1;


	public RepairComponentData() { }
	/// <summary>
	/// Clones each stage and its cost entries, so editing the copy's lists leaves the source
	/// untouched.
	/// </summary>
	public RepairComponentData(RepairComponentData source) : base(source)
	{
		RepairModelPath = source.RepairModelPath;
		CanBeAttacked = source.CanBeAttacked;
		ChangeModel = source.ChangeModel;
		PartialRepair = source.PartialRepair;
		RepairTime = source.RepairTime;
		MinimumRepairSize = source.MinimumRepairSize;
		RepairStages = new List<RepairStage>();
		for (int i = 0; i < source.RepairStages.Count; i++)
		{
			RepairStages.Add(new RepairStage(source.RepairStages[i]));
		}
		DamageAtStart = source.DamageAtStart;
		StartHealthPercent = source.StartHealthPercent;
		DurabilityMultiplier = source.DurabilityMultiplier;
	}
	/// <summary>
	/// BuildingType ends as Repair whatever type was passed.
	/// </summary>
	public RepairComponentData(BuildingType type) : base(type)
	{
		BuildingType = BuildingType.Repair;
	}
	/// <summary>
	/// Sets nothing itself; fields keep their initializer defaults.
	/// </summary>
	public RepairComponentData(RepairObject repairObject)
	{

	}

    /// <summary>
    /// Charges every stage in full. Example: Percent 30, MinimumRepairSize 10 and Amount 5 give
    /// (30/10)*5 = 15, and the same item IDs across stages are summed.
    /// </summary>
    public Dictionary<int, int> GetTotalCostDict()
    {
		Dictionary<int, int> resources = new Dictionary<int, int>();
        for (int i = 0; i < RepairStages.Count; i++)
		{
			RepairStage stage = RepairStages[i];
			for (int j = 0; j < stage.Cost.Count; j++)
			{
				ItemInfo cost = stage.Cost[j];
				int itemCost = (int)((stage.Percent / MinimumRepairSize) * cost.Amount);
				if (resources.ContainsKey(cost.Id))
				{
					resources[cost.Id] += itemCost;
				}
				else
				{
					resources.Add(cost.Id, itemCost);
				}
			}
		}
		return resources;
    }

	public List<ItemInfo> GetTotalCost()
	{
		var resources = GetTotalCostDict();
		List<ItemInfo> items = new List<ItemInfo>();
		foreach (var res in resources)
		{
			Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(res.Key);
			ItemInfo itemInfo = new ItemInfo { Id = res.Key, Amount = res.Value };
			items.Add(itemInfo);
		}
		return items;
	}
	/// <summary>
	/// Counts only stages at or above currentHealth. Example: Percent 50, health 35 and size 10
	/// round to 2 blocks, so Amount 4 costs 8; a stage exactly at health still costs one block.
	/// </summary>
	public List<ItemInfo> GetCostForRepair(float currentHealth)
	{
		Dictionary<int, int> resources = new Dictionary<int, int>();
        for (int i = 0; i < RepairStages.Count; i++)
		{
			RepairStage stage = RepairStages[i];
			if (stage.Percent >= currentHealth)
			{
				for (int j = 0; j < stage.Cost.Count; j++)
				{
					ItemInfo cost = stage.Cost[j];
					int itemCost = (int)(RoundUp(stage.Percent - currentHealth, MinimumRepairSize) * cost.Amount);
					if (resources.ContainsKey(cost.Id))
					{
						resources[cost.Id] += itemCost;
					}
					else
					{
						resources.Add(cost.Id, itemCost);
					}
				}
			}
		}
		List<ItemInfo> items = new List<ItemInfo>();
		foreach (var res in resources)
		{
			Item item = StaticTagFinder.ItemDatabase.GetItemRefByItemID(res.Key);
			ItemInfo itemInfo = new ItemInfo { Id = res.Key, Amount = res.Value };
			items.Add(itemInfo);
		}
		return items;
	}
	/// <summary>
	/// Returns the first matching stage's own Cost list, not a copy, so changing the result changes
	/// the stage.
	/// </summary>
	public List<ItemInfo> GetCostForRepairOneStage(float currentHealth)
	{
		for (int i = 0; i < RepairStages.Count; i++)
		{
			RepairStage stage = RepairStages[i];
			if (stage.Percent >= currentHealth)
			{
				return stage.Cost;
			}
		}
		return new List<ItemInfo>();
	}

	/// <summary>
	/// Returns the first stage in list order whose Percent is below currentHealth, or null if none
	/// is.
	/// </summary>
	public RepairStage GetNextRepairStage(float currentHealth)
	{
		for (int i = 0; i < RepairStages.Count; i++)
		{
			RepairStage stage = RepairStages[i];
			if (stage.Percent < currentHealth)
			{
				return stage;
			}
		}
		return null;
	}

	/// <summary>
	/// Scans from the end for a Percent above currentHealth; otherwise returns the first stage, or
	/// null for an empty list.
	/// </summary>
	public RepairStage GetPreviousRepairStage(float currentHealth)
	{
		for (int i = RepairStages.Count - 1; i >= 0; i--)
		{
			RepairStage stage = RepairStages[i];
			if (stage.Percent > currentHealth)
			{
				return stage;
			}
		}
		return RepairStages.Count > 0 ? RepairStages[0] : null;
	}

	/// <summary>
	/// Truncates (number + divider) / divider, for example (15 + 10) / 10 = 2.5 gives 2.
	/// </summary>
	private float RoundUp(float number, float divider)
	{
		return (int)((number + divider) / divider);
	}

}


[Serializable]
public class RepairStage
{
	public List<ItemInfo> Cost = new List<ItemInfo>();
	public float Percent = 10;

	public RepairStage() { }
	/// <summary>
	/// Copies Percent and builds each cost entry with the ItemInfo copy constructor.
	/// </summary>
	public RepairStage(RepairStage modelData)
	{
		Percent = modelData.Percent;
		Cost = new List<ItemInfo>();
		for (int i = 0; i < modelData.Cost.Count; i++)
		{
			Cost.Add(new ItemInfo(modelData.Cost[i]));
		}
	}
}
