/*
 * Stores a behaviour tree in an asset as a flat node array and evaluates it at runtime.
 * BehaviourTreeData indexes the nodes by id, takes the node whose parent is -1 as the root, and
 * binds each action node to the given behaviour. Evaluation recurses from the root. A sequence
 * fails on its first failing child, a selector succeeds on its first succeeding child, and an
 * action node calls the matching IBehaviour method.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BehaviourTree", menuName = "ScriptableObjects/BehaviourTree", order = 1)]
public class BehaviourTree : ScriptableObject
{
    public Node[] Nodes;
}

public class BehaviourTreeData
{
    private System.Collections.Generic.Dictionary<int, Node> _nodes = new System.Collections.Generic.Dictionary<int, Node>();
    private Node _root;
    private bool _debugTree = false;

    public BehaviourTreeData(Node[] nodes, IBehaviour behaviour)
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            Node node = nodes[i];

            if (node.ParentNode == -1)
            {
                // If several nodes have parent -1, the last one in the array becomes the root.
                this._root = node;
            }

            if (node.Type == NodeType.Action)
            {
                node.ActionNode.Setup(behaviour);
            }

            // Dictionary.Add throws on a duplicate NodeId, so node ids must be unique within the
            // array.
            this._nodes.Add(node.NodeId, node);
        }
    }

    public void EvaluateTree()
    {
        this.EvaluateNode(this._root);
    }

    private bool EvaluateNode(Node node)
    {
        if (node.Type == NodeType.Action)
            return node.ActionNode.Evaluate();

        if(node.Type == NodeType.Sequence)
        {
            for (int i = 0; i < node.ChildNodes.Length; i++)
            {
                // Each child id must be a key in _nodes, otherwise the lookup throws
                // KeyNotFoundException.
                if (!EvaluateNode(_nodes[node.ChildNodes[i]]))
                {
                    if (_debugTree) Debug.LogFormat("Failed on Sequence name: {0}, node name: {1}", node.NodeName, _nodes[node.ChildNodes[i]].NodeName);
                    return false;
                }
            }
            // A sequence with no children succeeds.
            return true;
        }
        else if(node.Type == NodeType.Selector)
        {
            for (int i = 0; i < node.ChildNodes.Length; i++)
            {
                if (EvaluateNode(_nodes[node.ChildNodes[i]]))
                {
                    if (_debugTree) Debug.LogFormat("Succes on Selector name: {0}, node name: {1}", node.NodeName, _nodes[node.ChildNodes[i]].NodeName);
                    return true;
                }
            }
            // A selector with no children fails.
            return false;
        }

        // Any node type other than action, sequence or selector evaluates as failure.
        return false;
    }
}

[System.Serializable]
public struct ActionNode
{
    public ActionType ActionType;

    /// <summary>
    /// Assigned by Setup; Evaluate dereferences it, so Setup must run first.
    /// </summary>
    private IBehaviour _behaviour;

    public void Setup(IBehaviour behaviour)
    {
        this._behaviour = behaviour;
    }

    public bool Evaluate()
    {
        switch (this.ActionType)
        {
            case ActionType.Init:
                return this._behaviour.Init();
            case ActionType.Fight:
                return this._behaviour.Fight();
            case ActionType.RunAway:
                return this._behaviour.RunAway();
            case ActionType.Passive:
                return this._behaviour.Passive();
        }

        // Action types without a case here evaluate as failure.
        return false;
    }
}
