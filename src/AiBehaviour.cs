using UnityEngine;

/// <summary>
/// Base class for ai behaviour - depending on implementation has default behaviour trees
/// </summary>
public abstract class AiBehaviour : AiSystemBase, ILoadBalancerTick, IBehaviour, ILoadBalancer
{
    [SerializeField]
    private BehaviourTree _behaviourTree;

    private int _loadBalancerId;

    private BehaviourTreeData _behaviourTreeData;

    /// <summary>
    /// Builds the tree data first and then registers for ticks, so UpdateTick never runs without
    /// tree data.
    /// </summary>
    protected override void Setup()
    {
        _behaviourTreeData = new BehaviourTreeData(_behaviourTree.Nodes, this);

        AddLoadBalancerTick();
    }

    /// <summary>
    /// The update which update behaviour tree data
    /// </summary>
    public virtual void UpdateTick()
    {
        _behaviourTreeData.EvaluateTree();
    }

    protected override void Dead()
    {
        // Stops ticking before disabling the agent, so the tree is not evaluated against a
        // disabled agent.
        RemoveLoadBalancerTick();
        //remove nav mesh agent to stop moving
        _manager.NavmeshAgent.enabled = false;
    }

    /// <summary>
    /// Removes the load balancer tick.
    /// </summary>
    public void RemoveLoadBalancerTick()
    {
        // The id is passed by reference so the unregister call can update it.
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }
    /// <summary>
    /// Adds load balancer tick.
    /// </summary>
    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }
    /// <summary>
    /// Get current load balancer id
    /// </summary>
    /// <returns>The load balancer identifier</returns>
    public int GetId()
    {
        return _loadBalancerId;
    }

    /// <summary>
    /// The init state
    /// </summary>
    /// <returns></returns>
    public virtual bool Init()
    {
        return false;
    }

    /// <summary>
    /// The fight state
    /// </summary>
    /// <returns></returns>
    public virtual bool Fight()
    {
        return false;
    }

    /// <summary>
    /// The run away default state
    /// </summary>
    /// <returns></returns>
    public virtual bool RunAway()
    {
        return false;
    }

    /// <summary>
    /// The passive default state
    /// </summary>
    /// <returns></returns>
    public virtual bool Passive()
    {
        return false;
    }
}
