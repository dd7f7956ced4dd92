/*
 * Describes one node of a text event graph: its text, requirements, consequences, trader, music,
 * sound and image, its position in the editor UI and its links to following nodes by id.
 * Requirements and consequences are edited through the add and remove helpers, and outgoing links
 * through the next-node helpers.
 */
using System.Collections.Generic;

[System.Serializable]
public class NodeData
{
	public int Id;
	[SiegeEditorTagNameField("Text")]
	[SiegeEditorCustomWidth(380)]
	[SiegeEditorCustomHeight(120)]
	public string Description;
	public string SpecialExpression;
	public List<NodeRequirement> NodeRequirements = new List<NodeRequirement>();
	public List<NodeConsequence> NodeConsequences = new List<NodeConsequence>();
	public bool IsIncomingConnectionsHidden;
	public bool IsHiddenIfRequirementsNotMet;
	public TextEventNodeType NodeType;
	public TextEventButtonType TextEventButtonType;
	/// <summary>
	/// These three ids start at -1 rather than 0 when not set.
	/// </summary>
	public int TraderId = -1;
	public int BackgroundMusicId = -1;
	public int SoundId = -1;
	public string ImagePath;
	public float UiPosX;
	public float UiPosY;
	public List<int> NextNodeIds = new List<int>();

	public NodeData()
	{

	}

	/// <summary>
	/// Copies every field except Id, so the new node has Id 0 until it is assigned.
	/// </summary>
	public NodeData(NodeData modelData)
	{
		Description = modelData.Description;
		SpecialExpression = modelData.SpecialExpression;
		IsIncomingConnectionsHidden = modelData.IsIncomingConnectionsHidden;
		IsHiddenIfRequirementsNotMet = modelData.IsHiddenIfRequirementsNotMet;
		NodeType = modelData.NodeType;
		TraderId = modelData.TraderId;
		BackgroundMusicId = modelData.BackgroundMusicId;
		SoundId = modelData.SoundId;
		TextEventButtonType = modelData.TextEventButtonType;
		ImagePath = modelData.ImagePath;
		NodeRequirements = new List<NodeRequirement>();
		NodeConsequences = new List<NodeConsequence>();

		// Each requirement and consequence goes through its own copy constructor, so editing the
		// copy's entries leaves the model's entries untouched.
		for (int i = 0; i < modelData.NodeRequirements.Count; i++)
			NodeRequirements.Add(new NodeRequirement(modelData.NodeRequirements[i]));
		for (int i = 0; i < modelData.NodeConsequences.Count; i++)
			NodeConsequences.Add(new NodeConsequence(modelData.NodeConsequences[i]));

		UiPosX = modelData.UiPosX;
		UiPosY = modelData.UiPosY;
		// A new list of the same ids, so linking or unlinking on the copy doesn't change the
		// model.
		NextNodeIds = new List<int>(modelData.NextNodeIds);
	}


	/// <summary>
	/// Ignores an id already present, so this path never adds duplicate links.
	/// </summary>
	public void AddNextNode(int id)
	{
		if (NextNodeIds.Contains(id) == false)
			NextNodeIds.Add(id);
	}

	public void RemoveNextNode(int id)
	{
		if (NextNodeIds.Contains(id))
			NextNodeIds.Remove(id);
	}

	/// <summary>
	/// Toggles a link: a present id is removed, an absent one is added, so two calls with the same
	/// id restore the original list.
	/// </summary>
	public void AddOrRemvoeNextNodeId(int id)
	{
		if (NextNodeIds.Contains(id))
			NextNodeIds.Remove(id);
		else
			NextNodeIds.Add(id);
		
	}

	/// <summary>
	/// Find yields the first consequence of that type or null, so this is true when at least one
	/// exists.
	/// </summary>
	public bool HasConsequence(NodeConsequenceType consequenceType)
	{
		return NodeConsequences.Find(x => x.NodeConsequenceType == consequenceType) != null;
	}

	public bool HasConsequence(NodeConsequenceType consequenceType, out NodeConsequence nodeConsequence)
	{
		nodeConsequence = NodeConsequences.Find(x => x.NodeConsequenceType == consequenceType);
		return nodeConsequence != null;
	}

	/// <summary>
	/// Adds without checking for an existing consequence of the same type; HasConsequence then
	/// reports only the first of them.
	/// </summary>
	public void TryAddNewConsequence(NodeConsequenceType consequenceType)
	{
		NodeConsequences.Add(new NodeConsequence(consequenceType));
	}
	public void TryRemoveConsequence(NodeConsequence nodeConsequence)
	{
		if (NodeConsequences.Contains(nodeConsequence))
			NodeConsequences.Remove(nodeConsequence);
	}

	public void TryAddNewRequirement(NodeRequirementType requirementType)
	{
		NodeRequirements.Add(new NodeRequirement(requirementType));
	}

    /// <summary>
    /// A null argument is ignored; an entry not in the list leaves it unchanged.
    /// </summary>
    public void TryRemoveRequirement(NodeRequirement nodeRequirement) 
    {
        if (nodeRequirement != null)
            NodeRequirements.Remove(nodeRequirement);
    }
}
