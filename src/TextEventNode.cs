/*
 * Holds one serializable node of a text event, including its requirements, its consequences, its
 * presentation data and the ids of the nodes that follow it. InitData fills the node from a
 * NodeData and records which text event it belongs to. NextNodes turns the stored ids into node
 * objects through RootNodeManager within that event. AreAllRequirementsMet checks each requirement
 * and combines the results with the stored expression, and ResolveConsequences passes the node's
 * consequences to TextEventConsequencesResolver.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TextEventNode
{
    /// <summary>
    /// Not serialized, so it is set only by InitData. NextNodes needs it to look up follow-up nodes
    /// inside the right text event.
    /// </summary>
    [NonSerialized]
    private int _textEventId;
    public int Id;
    public List<NodeRequirement> NodeRequirements = new List<NodeRequirement>();
    public string RequirementsExpresion;
    private List<int> _nextNodeIds = new List<int>();

    public List<ItemInfo> MoveItemsToBastion = new List<ItemInfo>();

	public BiographyTag NoteForAll;
	public BiographyTag NoteForCharactersOnExpedition;
	public BiographyTag NoteForCharactersThatWerentOnExpedition;
	public BiographyTag NoteForMultipleCharactersThatWerentOnExpedition;
    [NonSerialized]
    private List<TextEventNode> nextNodes_ = new List<TextEventNode>();
    [NonSerialized]
    private bool _nodesCached = false;
    /// <summary>
    /// Whenever _nodesCached is false, each read asks RootNodeManager for the nodes whose ids are
    /// in _nextNodeIds within this node's text event.
    /// </summary>
    public List<TextEventNode> NextNodes
    {
        get
        {
            if (!_nodesCached)
            {
                nextNodes_ = StaticTagFinder.RootNodeManager.GetNodesWithIdForInTextEvent(_nextNodeIds, _textEventId);
            }
            return nextNodes_;
        }
    }

    public EventButtonType NodeType;
    public int BackgroundMusicId = -1;
    public int SoundId = -1;
    public string DefaultThisNodeButtonTextTag = "GuiContinue";

    public string Description;
    public List<NodeConsequence> NodeConsequences = new List<NodeConsequence>();

    public TextEventButtonType ImageButtonType;
    public string SpritePath;

    public int TraderId;
    public bool IsHiddenIfRequirementsNotMet;

    /// <summary>
    /// The lists are assigned by reference, so this node shares them with nodeData. TraderId is
    /// copied only for Trade nodes. A node type other than Button, Narration or Trade leaves
    /// NodeType unchanged.
    /// </summary>
    public void InitData(NodeData nodeData, int textEventId)
    {
        Id = nodeData.Id;
        _textEventId = textEventId;

        Description = nodeData.Description;

        NodeConsequences = nodeData.NodeConsequences;
        NodeRequirements = nodeData.NodeRequirements;

        ImageButtonType = nodeData.TextEventButtonType;
        SpritePath = nodeData.ImagePath;
        RequirementsExpresion = nodeData.SpecialExpression;

        if (nodeData.NodeType == TextEventNodeType.Button)
        {
            NodeType = EventButtonType.Button;
        }
        else if (nodeData.NodeType == TextEventNodeType.Narration)
        {
            NodeType = EventButtonType.Narration;
        }
        else if (nodeData.NodeType == TextEventNodeType.Trade)
        {
            NodeType = EventButtonType.Trade;
            TraderId = nodeData.TraderId;
        }

        IsHiddenIfRequirementsNotMet = nodeData.IsHiddenIfRequirementsNotMet;
        BackgroundMusicId = nodeData.BackgroundMusicId;
        SoundId = nodeData.SoundId;
        _nextNodeIds = nodeData.NextNodeIds;
    }

    public void ResolveConsequences(RootNode rootNode, Character character)
    {
        TextEventConsequencesResolver.ResolveConsequences(character, rootNode, NodeConsequences);
    }

    /// <summary>
    /// With no requirements, a blank expression or a null character, the node counts as available.
    /// An expression without any digit is logged as an error and fails.
    /// </summary>
    public bool AreAllRequirementsMet(Character character)
    {
        if (NodeRequirements.Count == 0 ||
            RequirementsExpresion.IsNullOrWhiteSpace() || character == null)
        {
            return true;
        }

        if (!RequirementsExpresion.ContainsDigit())
        {
            Debug.LogError("RequirementsExpresion is wrongly filled");
            return false;
        }

        // Evaluates every requirement, in NodeRequirements order, and passes the results with the
        // expression to RpnEvaluate.
        var reqList = new List<bool>();
        for (int i = 0; i < NodeRequirements.Count; i++)
        {
            reqList.Add(NodeRequirements[i].IsRequirementMet(character));
        }
        return RpnEvaluate.CheckExpression(reqList, RequirementsExpresion);
    }

    /// <summary>
    /// Notifies each requirement, in list order, that this node was chosen for the character.
    /// </summary>
    public void NodeIsSelected(Character character)
    {
        for (int i = 0; i < NodeRequirements.Count; i++)
        {
            NodeRequirements[i].RequirementIsSelected(character);
        }
    }

    /// <summary>
    /// Returns true as soon as one follow-up node's requirements are met, and false when there are
    /// no follow-up nodes. With a null character, any follow-up node counts.
    /// </summary>
    public bool HaveAnyActiveDecision(Character character)
    {
        if (NextNodes.Count > 0)
        {
            for (int i = 0; i < NextNodes.Count; i++)
            {
                if (NextNodes[i].AreAllRequirementsMet(character))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
