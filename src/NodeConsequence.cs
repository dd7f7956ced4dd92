/*
 * Serializable record for one consequence of a node. It carries fields for every kind of
 * consequence, and NodeConsequenceType decides which of them apply. The copy constructor rebuilds
 * RewardItems, Items, BastionItems and StatisticsChange through their element copy constructors.
 * RewardCharacters, TraderStacksToAdd and Statuses become new lists holding the same elements. The
 * type constructor fills in defaults for moving to a destination and for the two status-change
 * types.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NodeConsequence
{
    public NodeConsequenceType NodeConsequenceType;
    public ConsequenceInventoryType ConsequenceInventoryType;
    public BastionDefenderState BastionDefenderState;
    public bool IsBastionBox;
    public bool DisplaySiegeInfo;
    public bool IsFlatValue;
    public int Value;
    public string Text;
    public string ImageName;

    [SiegeEditorRange(1, 999, false)]
    public int TimeDelay;
    /// <summary>
    /// Lists start empty rather than null, so the copy constructor can read Count from any instance
    /// made by either other constructor.
    /// </summary>
    public List<RandomValue> RewardItems = new List<RandomValue>();
    public List<ItemInfo> Items = new List<ItemInfo>();
    public List<ItemInfo> BastionItems = new List<ItemInfo>();
    public List<CharacterStatisticChange> StatisticsChange = new List<CharacterStatisticChange>();
    public List<uint> RewardCharacters = new List<uint>();
    public int TraderId;
    public List<int> TraderStacksToAdd = new List<int>();
    public int MoveToDestinationObjectID;
    public List<StatusState> Statuses = new List<StatusState>();

    public NodeConsequence()
    {
    }

    public NodeConsequence(NodeConsequence modelData)
    {
        NodeConsequenceType = modelData.NodeConsequenceType;
        ConsequenceInventoryType = modelData.ConsequenceInventoryType;
        BastionDefenderState = modelData.BastionDefenderState;
        IsBastionBox = modelData.IsBastionBox;
        DisplaySiegeInfo = modelData.DisplaySiegeInfo;
        IsFlatValue = modelData.IsFlatValue;
        Value = modelData.Value;
        Text = modelData.Text;
        ImageName = modelData.ImageName;
        // Each list is rebuilt rather than assigned, so adding to or removing from the copy's
        // lists leaves the source's lists unchanged.
        RewardItems = new List<RandomValue>();
        for (var i = 0; i < modelData.RewardItems.Count; i++)
        {
            RewardItems.Add(new RandomValue(modelData.RewardItems[i]));
        }
        Items = new List<ItemInfo>();
        for (var i = 0; i < modelData.Items.Count; i++)
        {
            Items.Add(new ItemInfo(modelData.Items[i]));
        }
        BastionItems = new List<ItemInfo>();
        for (var i = 0; i < modelData.BastionItems.Count; i++)
        {
            BastionItems.Add(new ItemInfo(modelData.BastionItems[i]));
        }
        StatisticsChange = new List<CharacterStatisticChange>();
        for (var i = 0; i < modelData.StatisticsChange.Count; i++)
        {
            StatisticsChange.Add(new CharacterStatisticChange(modelData.StatisticsChange[i]));
        }

        RewardCharacters = new List<uint>(modelData.RewardCharacters);
        TimeDelay = modelData.TimeDelay;
        TraderId = modelData.TraderId;
        TraderStacksToAdd = new List<int>(modelData.TraderStacksToAdd);
        MoveToDestinationObjectID = modelData.MoveToDestinationObjectID;
        Statuses = new List<StatusState>();
        for (var i = 0; i < modelData.Statuses.Count; i++)
        {
            // Statuses elements are added as they are, without a copy constructor.
            Statuses.Add(modelData.Statuses[i]);
        }
    }

    public NodeConsequence(NodeConsequenceType consequenceType)
    {
        NodeConsequenceType = consequenceType;

        if (consequenceType == NodeConsequenceType.MoveToDestination)
        {
            // The first placed DestinationObjectData becomes the default target. If none is
            // placed, MoveToDestinationObjectID stays 0.
            var destination = EditorSTF.ModData.InteractivesModule.PlacedSmallInteractivesData.Find(x => x is DestinationObjectData) as DestinationObjectData;
            if (destination != null)
            {
                MoveToDestinationObjectID = destination.ObjectID;
            }
        }
        else if (consequenceType == NodeConsequenceType.ChangeBastionStatus)
        {
            // ChangeBastionStatus starts with four slots set to Nothing and
            // ChangeNightActionsStatus with two. Every other type keeps the empty list.
            Statuses = new List<StatusState> { StatusState.Nothing, StatusState.Nothing, StatusState.Nothing, StatusState.Nothing };
        }
		else if (consequenceType == NodeConsequenceType.ChangeNightActionsStatus)
		{
			Statuses = new List<StatusState> { StatusState.Nothing, StatusState.Nothing };
		}
    }
}
