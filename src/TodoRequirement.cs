using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

//Some todo prefab should have a list of requirements that must be accomplished to meet the todo.
//Those requirements are described by this class.

[System.Serializable]
public class TodoRequirement
{
  public TodoRequirementType TodoRequirementType;
  public BastionConsequenceCategory BastionConsequenceCategory;
  /// <summary>
  /// Node triggers checked together by CanActivateNode; every entry has to match.
  /// </summary>
  public List<NodeObjectTriggerData> NodeTriggersData = new List<NodeObjectTriggerData>();
  
  public bool RemoveAfterActivation;
  public bool FirstTimeEquipped;
  public RelationshipOfOrder RelationshipOfOrder;
  
  public RequirementInventoryType RequirementInventoryType;
  
  public List<ItemInfo> Resources = new List<ItemInfo>();

  /// <summary>
  /// Starts at 1 for requirements made without a copied or saved value.
  /// </summary>
  public int Day = 1;

  [SiegeEditorTagNameField("ID")]
  [SiegeEditorCustomWidth(150)]
  public int PileId;
  public List<int> OtherTasks = new List<int>();

  [SiegeEditorTagNameField("ID")]
  [SiegeEditorCustomWidth(150)]
  public int ItemId;
  public int BuildingId;
  public int BedsOwned;
  public int BattleId;
  
  public List<uint> CharacterIds = new List<uint>();
  public int LossPoints;
  public bool IsCorpse;
  public float BuildingDamagePercent;
  public List<CharacterStatusData> CharacterStatuses = new List<CharacterStatusData>();
  public List<AnimalStatusData> AnimalStatuses = new List<AnimalStatusData>();

  public BastionRequirementData BastionRequirementData = new BastionRequirementData();

  public bool Condition;
    
  /// <summary>
  /// Keeps the field initializers, so every list is empty and Day is 1; BastionRequirementData is
  /// not given a type here.
  /// </summary>
  public TodoRequirement()
  {
  }
  
  public TodoRequirement(TodoRequirementType type)
  {
    TodoRequirementType = type;
    // SetType runs after the type is stored so the bastion data matches this requirement from the
    // start.
    BastionRequirementData.SetType(type);
  }
  
  /// <summary>
  /// Copies a template requirement. Each list is rebuilt rather than shared, so changing the copy's
  /// triggers, resources or statuses leaves the template untouched.
  /// </summary>
  public TodoRequirement(TodoRequirement modelData)
  {
    TodoRequirementType = modelData.TodoRequirementType;
    BastionConsequenceCategory = modelData.BastionConsequenceCategory;
    NodeTriggersData = new List<NodeObjectTriggerData>();
    for (int i = 0; i < modelData.NodeTriggersData.Count; i++)
    {
      NodeTriggersData.Add(new NodeObjectTriggerData(modelData.NodeTriggersData[i]));
    }
    RemoveAfterActivation = modelData.RemoveAfterActivation;
    FirstTimeEquipped = modelData.FirstTimeEquipped;
    RelationshipOfOrder = modelData.RelationshipOfOrder;
    
    RequirementInventoryType = modelData.RequirementInventoryType;
    
    Resources = new List<ItemInfo>();
    for (int i = 0; i < modelData.Resources.Count; i++)
    {
      Resources.Add(new ItemInfo(modelData.Resources[i]));
    }

    Day = modelData.Day;
    
    IsCorpse = modelData.IsCorpse;
    PileId = modelData.PileId;
    ItemId = modelData.ItemId;
    BuildingId = modelData.BuildingId;
    BedsOwned = modelData.BedsOwned;
    BattleId = modelData.BattleId;
    LossPoints = modelData.LossPoints;
    BuildingDamagePercent = modelData.BuildingDamagePercent;
    // Lists of plain ints and uints are copied in one step; the lists of objects need a copy per
    // element.
    OtherTasks = new List<int>(modelData.OtherTasks);
    CharacterIds = new List<uint>(modelData.CharacterIds);
    CharacterStatuses = new List<CharacterStatusData>();
    
    for (int i = 0; i < modelData.CharacterStatuses.Count; i++)
    {
      CharacterStatuses.Add(new CharacterStatusData(modelData.CharacterStatuses[i]));
    }
    
    AnimalStatuses = new List<AnimalStatusData>();
    
    for (int i = 0; i < modelData.AnimalStatuses.Count; i++)
    {
      AnimalStatuses.Add(new AnimalStatusData(modelData.AnimalStatuses[i]));
    }
    
    BastionRequirementData = new BastionRequirementData(modelData.BastionRequirementData);
    // The copied bastion data is given the template's requirement type again after the copy.
    BastionRequirementData.SetType(modelData.TodoRequirementType);
    Condition = modelData.Condition;
  }

  /// <summary>
  /// Rebuilds a requirement from saved data. Null parts of the row fall back to empty defaults so
  /// such rows still load.
  /// </summary>
  public TodoRequirement(TodoRequirementSaveGameRow row)
  {
    TodoRequirementType = row.TodoRequirementType;
    BastionConsequenceCategory = row.BastionConsequenceCategory;
    RequirementInventoryType = row.RequirementInventoryType;
    NodeTriggersData = new List<NodeObjectTriggerData>();
    foreach (var triggerData in row.NodeTriggersData)
    {
      NodeTriggersData.Add(new NodeObjectTriggerData(triggerData));
    }

    RemoveAfterActivation = row.RemoveAfterActivation;
    FirstTimeEquipped = row.FirstTimeEquipped;
    RelationshipOfOrder = row.RelationshipOfOrder;
    
    Resources = new List<ItemInfo>();
    foreach (var item in row.Resources)
    {
      Resources.Add(new ItemInfo(item));
    }

    Day = row.Day;
    
    PileId = row.PileId;
    ItemId = row.ItemId;
    BuildingId = row.BuildingId;
    BedsOwned = row.BedsOwned;
    BattleId = row.BattleId;
    LossPoints = row.LossPoints;
    IsCorpse = row.IsCorpse;
    BuildingDamagePercent = row.BuildingDamagePercent;
    OtherTasks = new List<int>();
    
    foreach (int task in row.OtherTasks)
    {
      OtherTasks.Add(task);
    }

    CharacterStatuses = new List<CharacterStatusData>();
    
    foreach (var status in row.CharacterStatuses)
    {
      CharacterStatuses.Add(new CharacterStatusData(status));
    }
    
    AnimalStatuses = new List<AnimalStatusData>();
    
    foreach (var status in row.AnimalStatuses)
    {
      AnimalStatuses.Add(new AnimalStatusData(status));
    }

    // A missing id list becomes an empty one instead of null, so later code can iterate it.
    CharacterIds = row.CharacterIds != null ? row.CharacterIds : new List<uint>();
    // Without a saved bastion block a default one is made; SetType below gives it the type in
    // either case.
    BastionRequirementData = row.BastionRequirement != null ? new BastionRequirementData(row.BastionRequirement) : new BastionRequirementData();
    BastionRequirementData.SetType(row.TodoRequirementType);
    Condition = row.Condition;
  }
  
  /// <summary>
  /// Returns true only if every node trigger is met by activatedNodes, whose keys are root node ids
  /// and whose values list the activated node ids under that root. No triggers means true. Example:
  /// with {5: [2, 7]}, a node trigger for root 5 and node 7 passes, while one for node 3 fails and
  /// makes the whole call return false.
  /// </summary>
  public bool CanActivateNode(Dictionary <int, List<int>> activatedNodes)
  {
    for (int i = 0; i < NodeTriggersData.Count; i++)
    {
      bool activated = false;
      NodeObjectTriggerData trigger = NodeTriggersData[i];

      // A root-only trigger is met as soon as its root id appears as a key, whatever nodes are
      // listed under it.
      if (trigger.IsRootNodeTrigger && !trigger.IsNodeTrigger && activatedNodes.ContainsKey(trigger.RootNodeId))
      {
        activated = true;
      }
      else if (trigger.IsNodeTrigger && activatedNodes.ContainsKey(trigger.RootNodeId)
                                     && activatedNodes[trigger.RootNodeId].Contains(trigger.NodeId))
      {
        activated = true;
      }

      if (!activated)
      {
        // Stops at the first unmet trigger.
        return false;
      }
    }

    return true;
  }
}
