/*
 * Serializable record of a root node id, a node id and an enable flag, with a copy constructor.
 */
using UnityEngine;

[System.Serializable]
public class ChangeNodeState
{
	public int RootNodeId;
	public int NodeId;
	public bool Enable;

	public ChangeNodeState()
	{
	}

	public ChangeNodeState(ChangeNodeState modelData)
	{
		RootNodeId = modelData.RootNodeId;
		NodeId = modelData.NodeId;
		Enable = modelData.Enable;
	}
}
