/*
 * Plain serializable data models for a text-event node graph, map triggers, traders, vegetable and
 * water-source interactives, waypoints and workshop buildings. Most classes follow one pattern: a
 * parameterless constructor for XML serialization, a copy constructor that takes a model instance,
 * and often a constructor that rebuilds the object from a save-game row. A few classes add small
 * rules on top of their fields: keeping the node graph's links consistent, pricing items through
 * trader multipliers, turning item lists into random-value entries, and keeping waypoint links
 * free of duplicates.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// XmlInclude lets XmlSerializer write and read RandomValueChance instances wherever this graph
/// holds their base type.
/// </summary>
[Serializable]
[XmlInclude(typeof(RandomValueChance))]
public class TextEventBaseData
{
    /// <summary>
    /// Ids of the nodes the event starts from; the add and toggle methods below keep it free of
    /// duplicates.
    /// </summary>
    public List<int> FirstNodeIds = new List<int>();

    [SiegeEditorGroup("TextEventRootNodeOptions")] 
    public string Name;
    
    public int Id;
    public NodeData AnyNodeData;
    public float UiRootNodePosX = 150f;
    public float UiRootNodePosY = 1400f;
    /// <summary>
    /// -1 is the default for both battle-based autoactivation values.
    /// </summary>
    public int AutoactivateAfterBattle = -1;
    public int AutoactivateDayAfterBattle = -1;
    
    [SiegeEditorGroup("TextEventRootNodeOptions")] 
    public int AutoactivateDay;
    
    [SiegeEditorGroup("TextEventRootNodeOptions")] 
    public bool EndDemo;
    
    [SiegeEditorGroup("TextEventRootNodeOptions")] 
    public bool EndPreview;
    
    [SiegeEditorGroup("TextEventRootNodeOptions")] 
    public bool EndGame;
    
    /// <summary>
    /// Every node of the event; other nodes point to these by id through their NextNodeIds.
    /// </summary>
    public List<NodeData> Nodes = new List<NodeData>();
    
    public List<string> SearchTags = new List<string>();

    public TextEventBaseData()
    {

    }

    /// <summary>
    /// Builds a new Nodes list that holds the same node instances as the model, while SearchTags
    /// and FirstNodeIds get copied lists and AnyNodeData goes through NodeData's copy constructor.
    /// </summary>
    public TextEventBaseData(TextEventBaseData modelData)
    {
        Id = modelData.Id;
        Name = modelData.Name;

        Nodes = new List<NodeData>();
        for (int i = 0; i < modelData.Nodes.Count; i++)
        {
            Nodes.Add(modelData.Nodes[i]);
        }

        SearchTags = new List<string>(modelData.SearchTags);
        AnyNodeData = new NodeData(modelData.AnyNodeData);

        UiRootNodePosX = modelData.UiRootNodePosX;
        UiRootNodePosY = modelData.UiRootNodePosY;
        FirstNodeIds = new List<int>(modelData.FirstNodeIds);

        AutoactivateAfterBattle = modelData.AutoactivateAfterBattle;
        AutoactivateDayAfterBattle = modelData.AutoactivateDayAfterBattle;
        AutoactivateDay = modelData.AutoactivateDay;
        EndDemo = modelData.EndDemo;
        EndPreview = modelData.EndPreview;
        EndGame = modelData.EndGame;
    }
    
    /// <summary>
    /// Skips ids already present, so FirstNodeIds never gains a duplicate through this method.
    /// </summary>
    public void AddFirstNodeId(int id)
    {
        if (!FirstNodeIds.Contains(id))
        {
            FirstNodeIds.Add(id);
        }
    }
    
    /// <summary>
    /// List.Remove drops only the first match; since adding never creates duplicates, that clears
    /// the id.
    /// </summary>
    public void RemoveFirstNodeId(int id)
    {
        if (FirstNodeIds.Contains(id))
        {
            FirstNodeIds.Remove(id);
        }
    }
    
    /// <summary>
    /// Toggles membership: calling it twice with the same id leaves FirstNodeIds as it was.
    /// </summary>
    public void AddOrRemoveFirstNodeId(int id)
    {
        if (FirstNodeIds.Contains(id))
        {
            FirstNodeIds.Remove(id);
        }
        else
        {
            FirstNodeIds.Add(id);
        }
    }
    
    /// <summary>
    /// A node counts as reachable if it is a start node, a successor of AnyNodeData, or a successor
    /// of any node in Nodes. Example: with FirstNodeIds {1} and node 1 pointing to {2}, ids 1 and 2
    /// give true and id 3 gives false.
    /// </summary>
    public bool IsNodeConnectedFromAnything(int nodeId)
    {
        if (FirstNodeIds.Contains(nodeId))
        {
            return true;
        }
        
        for (int i = 0; i < AnyNodeData.NextNodeIds.Count; i++)
        {
            if (AnyNodeData.NextNodeIds.Contains(nodeId))
            {
                return true;
            }
        }

        for (int i = 0; i < Nodes.Count; i++)
        {
            if (Nodes[i].NextNodeIds.Contains(nodeId))
            {
                return true;
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Drops the node from the start ids and from every other node's successors before removing it,
    /// so no link is left pointing at a missing id.
    /// </summary>
    public void RemoveNode(NodeData nodeData)
    {
        RemoveFirstNodeId(nodeData.Id);
        for (int i = 0; i < Nodes.Count; i++)
        {
            Nodes[i].RemoveNextNode(nodeData.Id);
        }
        
        Nodes.Remove(nodeData);
    }
}
[Serializable]
public class TextEventTriggerData
{
    #region Fields-EditorHiddenInTablet

    public int Id;
    public List<TriggerElement> TriggerEffects = new List<TriggerElement>();
    /// <summary>
    /// Both trigger flags start as true, the same values SetDefaultTriggerSettings restores.
    /// </summary>
    public bool IsTrigger = true;
    public bool IsTriggeredBySomething = true;
    public List<InteractiveButtonIconPaths> InteractiveButtonIconPaths = new List<InteractiveButtonIconPaths>();

    /// <summary>
    /// -1 means no map mark is shown (see ShowMapMark).
    /// </summary>
    public int MapMarkIndex = -1;
    [SiegeEditorGroup("InteractiveTextEventDataToggleGroup", "TriggerEventBaseData")]
    public bool ActivateAtStart;
    [SiegeEditorGroup("InteractiveTextEventDataToggleGroup")]
    public bool FlashAtFirstApperance;
    [SiegeEditorGroup("InteractiveTextEventDataToggleGroup")]
    public bool FlashUntilFirstInteraction;
    [SiegeEditorGroup("InteractiveTextEventDataToggleGroup")]
    public bool NeverHide;
    [SiegeEditorGroup("InteractiveTextEventDataToggleGroup", "TriggerEventBaseData")]
    public bool ForceActivationAtTheEndOfDay;
    public SiegeVector3 Position;
    public SiegeQuaternion Rotation;
    public SiegeVector3 Scale;
    public uint? SubscribeToCharacterOfId;
    public List<MapMarkData> MapMarks = new List<MapMarkData>();
    public int MapMarkLayer;
    public int LayerMask;

    #endregion Fields-EditorHiddenInTablet

    /// <summary>
    /// 31 sets the lowest five bits (binary 11111), so a new trigger starts on layers 0 to 4.
    /// </summary>
    public TextEventTriggerData()
    {
        LayerMask = 31; //mask
    }

    /// <summary>
    /// TriggerEffects, icon paths and map marks are rebuilt element by element through their copy
    /// constructors; a null icon list in the model becomes an empty list.
    /// </summary>
    public TextEventTriggerData(TextEventTriggerData modelData)
    {
        Id = modelData.Id;
        LayerMask = modelData.LayerMask;
        ActivateAtStart = modelData.ActivateAtStart;
        FlashAtFirstApperance = modelData.FlashAtFirstApperance;
        FlashUntilFirstInteraction = modelData.FlashUntilFirstInteraction;
        NeverHide = modelData.NeverHide;
        ForceActivationAtTheEndOfDay = modelData.ForceActivationAtTheEndOfDay;

        Position = modelData.Position;
        Rotation = modelData.Rotation;
        Scale = modelData.Scale;

        TriggerEffects = new List<TriggerElement>();
        for (int i = 0; i < modelData.TriggerEffects.Count; i++)
        {
            TriggerEffects.Add(new TriggerElement(modelData.TriggerEffects[i]));
        }

        SubscribeToCharacterOfId = modelData.SubscribeToCharacterOfId;
        IsTrigger = modelData.IsTrigger;
        IsTriggeredBySomething = modelData.IsTriggeredBySomething;

        if (modelData.InteractiveButtonIconPaths == null)
        {
            InteractiveButtonIconPaths = new List<InteractiveButtonIconPaths>();
        }
        else
        {
            InteractiveButtonIconPaths = new List<InteractiveButtonIconPaths>();
            for (int i = 0; i < modelData.InteractiveButtonIconPaths.Count; i++)
            {
                InteractiveButtonIconPaths.Add(new InteractiveButtonIconPaths(modelData.InteractiveButtonIconPaths[i]));
            }
        }

        MapMarkIndex = modelData.MapMarkIndex;
        MapMarks = new List<MapMarkData>();
        for (int i = 0; i < modelData.MapMarks.Count; i++)
        {
            MapMarks.Add(new MapMarkData(modelData.MapMarks[i]));
        }

        MapMarkLayer = modelData.MapMarkLayer;
    }

    /// <summary>
    /// The row's RootNodeId becomes this trigger's Id; the row's effect, icon and map mark rows are
    /// each turned back into live objects.
    /// </summary>
    public TextEventTriggerData(TextEventTriggerDataSaveGameRow row)
    {
        Id = row.RootNodeId;
        LayerMask = row.LayerMask;
        ActivateAtStart = row.ActivateAtStart;
        FlashAtFirstApperance = row.FlashAtFirstApperance;
        FlashUntilFirstInteraction = row.FlashUntilFirstInteraction;
        NeverHide = row.NeverHide;
        ForceActivationAtTheEndOfDay = row.ForceActivationAtTheEndOfDay;

        Position = row.Position;
        Rotation = row.Rotation;
        Scale = row.Scale;

        TriggerEffects = new List<TriggerElement>();
        foreach (TriggerElementSaveGameRow element in row.TriggerEffects)
        {
            TriggerEffects.Add(new TriggerElement(element));
        }

        SubscribeToCharacterOfId = row.SubscribeToCharacterOfId;
        IsTrigger = row.IsTrigger;
        IsTriggeredBySomething = row.IsTriggeredBySomething;

        InteractiveButtonIconPaths = new List<InteractiveButtonIconPaths>();
        foreach (InteractiveButtonIconPathsSaveGameRow element in row.InteractiveButtonIconPaths)
        {
            InteractiveButtonIconPaths.Add(new InteractiveButtonIconPaths(element));
        }

        MapMarkIndex = row.MapMarkIndex;
        MapMarks = new List<MapMarkData>();
        foreach (MapMarkDataSaveGameRow mark in row.MapMarks)
        {
            MapMarks.Add(new MapMarkData(mark));
        }

        MapMarkLayer = row.MapMarkLayer;
    }

    /// <summary>
    /// True for any index from 0 up, so the default of -1 hides the mark.
    /// </summary>
    public bool ShowMapMark => MapMarkIndex >= 0;

    /// <summary>
    /// Fills in one entry each for Activate, Deactivate, Destroy, SetIcon and HideMapMark, but only
    /// when the list is null or empty; a list that already has entries is left as it is.
    /// </summary>
    public void TryInitTriggerEffects()
    {
        if (TriggerEffects == null || TriggerEffects.Count == 0)
        {
            TriggerEffects = new List<TriggerElement>()
            {
                new TriggerElement() {TriggerEfectType = TriggerEffectType.Activate},
                new TriggerElement() {TriggerEfectType = TriggerEffectType.Deactivate},
                new TriggerElement() {TriggerEfectType = TriggerEffectType.Destroy},
                new TriggerElement() {TriggerEfectType = TriggerEffectType.SetIcon},
                new TriggerElement() {TriggerEfectType = TriggerEffectType.HideMapMark}
            };
        }
    }

    /// <summary>
    /// Resets only the trigger and display flags; position, effects, map marks and layers keep
    /// their values.
    /// </summary>
    public void SetDefaultTriggerSettings()
    {
        IsTriggeredBySomething = true;
        IsTrigger = true;
        ActivateAtStart = false;
        FlashAtFirstApperance = false;
        FlashUntilFirstInteraction = false;
        NeverHide = false;
        ForceActivationAtTheEndOfDay = false;
    }
    
    /// <summary>
    /// Hidden state is stored inverted, so a row with IsHidden false restores ActivateAtStart as
    /// true.
    /// </summary>
    public void RestoreValues(TextEventTriggerSaveGameRow row)
    {
        ActivateAtStart = !row.IsHidden;
        FlashAtFirstApperance = row.FlashAtFirstApperance;
        FlashUntilFirstInteraction = row.FlashUntilFirstInteraction;
        MapMarkIndex = row.CurrentMapMarkIndex;
    }
}

[Serializable]
public class TraderData
{
    public int Id;

    [SiegeEditorCustomWidth(540)]
    public string Name;
    public string StartingText;

    /// <summary>
    /// These three lists stay null after the parameterless constructor; the copy constructor reads
    /// their Count and so needs all three set.
    /// </summary>
    public List<TraderReactionData> TraderReactions;
    public List<TraderStack> TraderStacks;
    public List<TraderMultiplierData> Multipliers;

    public TraderData()
    {
        
    }

    public TraderData(TraderData modelData)
    {
        Id = modelData.Id;
        Name = modelData.Name;
        StartingText = modelData.StartingText;

        TraderReactions = new List<TraderReactionData>();
        for (int i = 0; i < modelData.TraderReactions.Count; i++)
        {
            TraderReactions.Add(new TraderReactionData(modelData.TraderReactions[i]));
        }

        TraderStacks = new List<TraderStack>();
        for (int i = 0; i < modelData.TraderStacks.Count; i++)
        {
            TraderStacks.Add(new TraderStack(modelData.TraderStacks[i]));
        }

        Multipliers = new List<TraderMultiplierData>();
        for (int i = 0; i < modelData.Multipliers.Count; i++)
        {
            Multipliers.Add(new TraderMultiplierData(modelData.Multipliers[i]));
        }
    }

    public TraderData(TraderDataSaveGameRow row)
    {
        Id = row.Id;
        Name = row.Name;
        StartingText = row.StartingText;

        TraderReactions = new List<TraderReactionData>();
        foreach (TraderReactionDataSaveGameRow reaction in row.TraderReactions)
        {
            TraderReactions.Add(new TraderReactionData(reaction));
        }

        TraderStacks = new List<TraderStack>();
        foreach (TraderStackSaveGameRow stack in row.TraderStacks)
        {
            TraderStacks.Add(new TraderStack(stack));
        }

        Multipliers = new List<TraderMultiplierData>();
        foreach (TraderMultiplierDataSaveGameRow multipler in row.Multipliers)
        {
            Multipliers.Add(new TraderMultiplierData(multipler));
        }
    }

    /// <summary>
    /// Returns 1 for an id the item database doesn't know. Otherwise the first multiplier whose
    /// Items contains the id scales the base buy value; later matches are ignored. Example: Buy 1.5
    /// on an item with BuyValue 10 gives 15, and with no matching multiplier the result is 10.
    /// </summary>
    public float GetBuyValueForItemWithId(int id)
    {
        Item itemRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(id);

        if (itemRef == null)
        {
            return 1;
        }

        for (int j = 0; j < Multipliers.Count; j++)
        {
            TraderMultiplierData mult = Multipliers[j];

            for (int k = 0; k < mult.Items.Count; k++)
            {
                int itemId = mult.Items[k];

                if (itemId == id)
                {
                    return mult.Buy * itemRef.BuyValue;
                }
            }
        }

        return itemRef.BuyValue;
    }

    /// <summary>
    /// Mirrors GetBuyValueForItemWithId with the Sell factor and SellValue, including the return of
    /// 1 for unknown ids.
    /// </summary>
    public float GetSellValueForItemWithId(int id)
    {
        Item itemRef = StaticTagFinder.ItemDatabase.GetItemRefByItemID(id);

        if (itemRef == null)
        {
            return 1;
        }

        for (int j = 0; j < Multipliers.Count; j++)
        {
            TraderMultiplierData mult = Multipliers[j];

            for (int k = 0; k < mult.Items.Count; k++)
            {
                int itemId = mult.Items[k];

                if (itemId == id)
                {
                    return mult.Sell * itemRef.SellValue;
                }
            }
        }

        return itemRef.SellValue;
    }

    /// <summary>
    /// A multiplier with Sell 0, or a non-positive base sell value, makes the item unsellable; an
    /// unknown id yields 1 and so counts as sellable.
    /// </summary>
    public bool CanSellItemToTrader(int id)
    {
        float value = GetSellValueForItemWithId(id);
        return value > 0;
    }
}
[Serializable]
public class TraderMultiplierData
{
    public List<int> Items = new List<int>();

    /// <summary>
    /// 1 is the neutral factor for both Sell and Buy, leaving the item's base price unchanged.
    /// </summary>
    public float Sell = 1;
    public float Buy = 1;

    public TraderMultiplierData()
    {
        
    }

    public TraderMultiplierData(TraderMultiplierData modelData)
    {
        Items = new List<int>(modelData.Items);
        Sell = modelData.Sell;
        Buy = modelData.Buy;
    }

    public TraderMultiplierData(TraderMultiplierDataSaveGameRow row)
    {
        Items = new List<int>();
        foreach (int item in row.Items)
        {
            Items.Add(item);
        }
        Sell = row.Sell;
        Buy = row.Buy;
    }
}
[Serializable]
public class TraderReactionData
{
    public RelationshipOfOrder RelationshipOfOrder;
    public float Ratio;

    [SiegeEditorCustomWidth(540)]
    public string ReactionText;
    public bool AcceptOffer;

    public TraderReactionData()
    {
        
    }

    public TraderReactionData(TraderReactionData modelData)
    {
        RelationshipOfOrder = modelData.RelationshipOfOrder;
        Ratio = modelData.Ratio;
        ReactionText = modelData.ReactionText;
        AcceptOffer = modelData.AcceptOffer;
    }

    public TraderReactionData(TraderReactionDataSaveGameRow row)
    {
        RelationshipOfOrder = row.RelationshipOfOrder;
        Ratio = row.Ratio;
        ReactionText = row.ReactionText;
        AcceptOffer = row.AcceptOffer;
    }


}
[Serializable]
public class TraderStack
{
    /// <summary>
    /// Each stack item is copied through RandomValue's copy constructor in the copy and save-row
    /// constructors.
    /// </summary>
    public List<RandomValue> Items = new List<RandomValue>();

    public TraderStack()
    {
        
    }

    public TraderStack(TraderStack modelData)
    {
        Items = new List<RandomValue>();
        for (int i = 0; i < modelData.Items.Count; i++)
        {
            Items.Add(new RandomValue(modelData.Items[i]));
        }
    }

    public TraderStack(TraderStackSaveGameRow row)
    {
        Items = new List<RandomValue>();
        foreach (RandomValueSaveGameRow item in row.Items)
        {
            Items.Add(new RandomValue(item));
        }
    }
}

[Serializable]
public class VegetableData : InteractiveBaseData
{
    /// <summary>
    /// XmlIgnore keeps Progress and VegetablesCount out of serialized data, so they hold runtime
    /// state only.
    /// </summary>
    [XmlIgnore]
    public float Progress;

    public List<RandomValue> Items = new List<RandomValue>();

    [XmlIgnore]
    public int VegetablesCount { get; set; }

    public VegetableData()
    {
        
    }

    public VegetableData(VegetableData modelData) : base(modelData)
    {
        Items = new List<RandomValue>();
        for (int i = 0; i < modelData.Items.Count; i++)
        {
            Items.Add(new RandomValue(modelData.Items[i]));
        }
    }

    /// <summary>
    /// Items are copied only when the model really is a VegetableData; for any other type the list
    /// from the field initializer stays empty.
    /// </summary>
    public VegetableData(InteractiveBaseData modelData) : base(modelData)
    {
        var vegetableData = modelData as VegetableData;
        if (vegetableData != null)
        {
            Items = new List<RandomValue>();
            for (int i = 0; i < vegetableData.Items.Count; i++)
            {
                Items.Add(new RandomValue(vegetableData.Items[i]));
            }
        }
    }

    public VegetableData(SmallInteractiveEditorObject modelObject) : base(modelObject)
    {

    }

    /// <summary>
    /// Replaces Items with one entry per input item. A LootpackItem is checked first and sets only
    /// LootpackId. A RandomItem copies its min and max amounts. Any other item gets a fixed amount,
    /// with Min and Max equal; for example, Amount 3 gives Min 3 and Max 3.
    /// </summary>
    public void UpdateRandomItems(List<Item> items)
    {
        Items.Clear();
        for (int i = 0; i < items.Count; i++)
        {
            RandomValue v = new RandomValue();
            v.Id = items[i].Id;

            var lootpack = items[i] as LootpackItem;
            if (lootpack != null)
            {
                v.LootpackId = lootpack.LootpackId;
            }
            else
            {
                var x = items[i] as RandomItem;
                if (x != null)
                {
                    v.Min = x.MinAmount;
                    v.Max = x.MaxAmount;
                }
                else
                {
                    v.Min = items[i].Amount;
                    v.Max = items[i].Amount;
                }
            }

            Items.Add(v);
        }
    }

    /// <summary>
    /// Passes this object to the save row, which does the writing.
    /// </summary>
    public override void SaveRequested(ISaveGameRow saveGameRow)
    {
        saveGameRow.SetData(this);
    }
}

[Serializable]
public class WaterSourceBaseData : InteractiveBaseData
{
    public bool InfinityAmount;
    public int StartAmount;

    public WaterSourceBaseData()
    {

    }

    /// <summary>
    /// The water fields are copied only from a WaterSourceBaseData; any other model leaves them at
    /// false and 0.
    /// </summary>
    public WaterSourceBaseData(InteractiveBaseData modelData) : base(modelData)
    {
        var data = modelData as WaterSourceBaseData;
        if (data != null)
        {
            InfinityAmount = data.InfinityAmount;
            StartAmount = data.StartAmount;
        }
    }
}
[Serializable]
public class WaypointBaseData
{
    public int Id;
    public SiegeVector3 Position;
    public SiegeVector3 Rotation;
    public int LayerMask;

    /// <summary>
    /// Outgoing links to other waypoints, each stored with a chance value.
    /// </summary>
    public List<ChanceWaypoint> NextWaypoints = new List<ChanceWaypoint>();
    public float StandTimeMin = 1;
    public float StandTimeMax = 1;
    public List<WaypointSpeechData> Speeches = new List<WaypointSpeechData>();

    public WaypointBaseData()
    {
        // Same default layer mask as TextEventTriggerData: layers 0 to 4.
        LayerMask = 31;
    }

    public WaypointBaseData(WaypointBaseData modelData)
    {
        Id = modelData.Id;
        LayerMask = modelData.LayerMask;

        // Both lists are new, but they share their entries with the model; WaypointSpeechData is a
        // class, so the speech entries are the same instances.
        NextWaypoints = new List<ChanceWaypoint>(modelData.NextWaypoints);
        StandTimeMin = modelData.StandTimeMin;
        StandTimeMax = modelData.StandTimeMax;
        Speeches = new List<WaypointSpeechData>(modelData.Speeches);

        Position = modelData.Position;
        Rotation = modelData.Rotation;
    }



    /// <summary>
    /// Adds a link with chance 10 only when no link with that id exists, so each target appears at
    /// most once.
    /// </summary>
    public void AddNextWaypoint(int id)
    {
        ChanceWaypoint wp = NextWaypoints.Find(x => x.Id == id);
        if (wp == null)
        {
            NextWaypoints.Add(new ChanceWaypoint(id, 10f));
        }
    }

    public void RemoveNextWaypoint(int id)
    {
        ChanceWaypoint wp = NextWaypoints.Find(x => x.Id == id);
        if (wp != null)
        {
            NextWaypoints.Remove(wp);
        }
    }
}

[Serializable]
public class WaypointSpeechData
{
    public bool IsOnWaypointReached;
    public Situation SpeechTag;
    public float SpeechChance;
}
[Serializable]
public class WorkshopBuildingData
{
    public int Id;
    public bool IsDisabled;

    public string IconDefaultPath = String.Empty;
    public string IconHighlightedPath = String.Empty;
    public string IconPressedPath = String.Empty;
    public List<ItemInfo> Cost = new List<ItemInfo>();
    public float BuildTime;

    /// <summary>
    /// Recipe and IsFromUpgrade are excluded from XML and are not carried over by the copy
    /// constructor.
    /// </summary>
    [XmlIgnore]
    public RecipeData Recipe;

    [XmlIgnore]
    public bool IsFromUpgrade;

    public WorkshopBuildingData()
    {
        
    }

    public WorkshopBuildingData(WorkshopBuildingData workshopBuildingData)
    {
        Id = workshopBuildingData.Id;
        IsDisabled = workshopBuildingData.IsDisabled;
        IconDefaultPath = workshopBuildingData.IconDefaultPath;
        IconHighlightedPath = workshopBuildingData.IconHighlightedPath;
        IconPressedPath = workshopBuildingData.IconPressedPath;

        // Cost entries are appended to the list from the field initializer, each through
        // ItemInfo's copy constructor.
        for (int i = 0; i < workshopBuildingData.Cost.Count; i++)
        {
            ItemInfo info = new ItemInfo(workshopBuildingData.Cost[i]);

            Cost.Add(info);
        }

        BuildTime = workshopBuildingData.BuildTime;
    }
}
