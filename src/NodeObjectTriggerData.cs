/// <summary>
/// Identifies which text-event node a trigger points at, either a whole root node or one node
/// within it, created empty, copied from another instance or restored from a save row. Equals
/// treats two non-node triggers as equal when their root ids match and two node triggers when both
/// ids match, never matches a node trigger with a non-node one, and ignores IsRootNodeTrigger.
/// IsTheSame matches on root id alone when nodeId is -1; otherwise it needs a node trigger with
/// both ids equal.
/// </summary>
[System.Serializable]
public class NodeObjectTriggerData : System.IEquatable<NodeObjectTriggerData>
{
    public bool IsRootNodeTrigger;
    public bool IsNodeTrigger;
    public int NodeId = -1;
    public int RootNodeId = -1;

    public NodeObjectTriggerData()
    {

    }

    public NodeObjectTriggerData(NodeObjectTriggerData modelData)
    {
        IsRootNodeTrigger = modelData.IsRootNodeTrigger;
        IsNodeTrigger = modelData.IsNodeTrigger;
        NodeId = modelData.NodeId;
        RootNodeId = modelData.RootNodeId;
    }

    public NodeObjectTriggerData(NodeObjectTriggerDataSaveGameRow saveGameRow) 
    {
        IsRootNodeTrigger = saveGameRow.IsRootNodeTrigger;
        IsNodeTrigger = saveGameRow.IsNodeTrigger;
        NodeId = saveGameRow.NodeId;
        RootNodeId = saveGameRow.RootNodeId;
    }

    public bool Equals(NodeObjectTriggerData other)
    {
        if (other.IsNodeTrigger == false && IsNodeTrigger == false)
        {
            return other.RootNodeId.Equals(RootNodeId);
        }
        else if (other.IsNodeTrigger && IsNodeTrigger)
        {
            return this.NodeId == other.NodeId && other.RootNodeId.Equals(RootNodeId);
        }

        return false;
    }

    public bool IsTheSame(int rootNodeId, int nodeId)
    {
        if (nodeId == -1)
            return RootNodeId.Equals(rootNodeId);

        return IsNodeTrigger && RootNodeId.Equals(rootNodeId) && nodeId == NodeId;
    }

}
