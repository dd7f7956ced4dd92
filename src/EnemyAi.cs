/*
 * Base for enemy AI combatants that are ticked through the load balancer. Outside the editor it
 * subscribes to the scavenge manager's end event, which calls the overridable Reset. On
 * destruction it removes its load balancer tick if flagged as added, calls UnregisterActions and
 * unsubscribes. Most members are empty virtual hooks for subclasses.
 */
using UnityEngine;
using UnityEngine.AI;

public abstract class EnemyAi : CombatParticipant, ILoadBalancerTick
{
    public Sprite EditorIcon;
    public AiCharacterSearchHelper AiCharacterSearchHelper;
    public MecanimController MecanimController;
    public NavMeshAgent NavMeshAgent;
    public AiSpeech AiSpeech;
    public AiStateMachine AiStateMachine;
    public EnemyType EnemyType;
    public float TimeSinceLastAttackStart;
    public int PrefabId;
    protected bool _stunned;
    public bool AddedToLoadBalancer;
    protected int _loadBalancerId;

    #region <<< Init >>>
    protected virtual void Start()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }

        if (StaticTagFinder.ScavengeManager != null)
        {
            StaticTagFinder.ScavengeManager.OnScavengeEnded += OnScavangeEnded;
        }
    }

    protected virtual void OnDestroy()
    {
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }

        // The tick is only removed when AddedToLoadBalancer is set, and the flag is cleared
        // afterwards.
        if (AddedToLoadBalancer)
        {
            RemoveLoadBalancerTick();
            AddedToLoadBalancer = false;
        }
        UnregisterActions();
        if (StaticTagFinder.ScavengeManager != null)
        {
            StaticTagFinder.ScavengeManager.OnScavengeEnded -= OnScavangeEnded;
        }
    }
    #endregion

    public virtual void UpdateTick()
    {

    }

    protected virtual void ReturningToBase()
    {
    }

    public virtual void AddLoadBalancerTick()
    {
        // The returned id is kept for GetId and for unregistering.
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public virtual void RemoveLoadBalancerTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    protected virtual void RegisterActions()
    {
    }

    protected virtual void UnregisterActions()
    {

    }

    #region <<< Utils >>>
    public int GetId() { return _loadBalancerId; }

    /// <summary>
    /// True when the agent is within stopping distance and either has no path or a squared speed of
    /// at most 0.5, about 0.71 units per second. For example, an agent inside range but moving at 1
    /// unit per second counts as not stopped.
    /// </summary>
    protected bool HasAgentStopped()
    {
        if (NavMeshAgent.remainingDistance <= NavMeshAgent.stoppingDistance)
        {
            if (!NavMeshAgent.hasPath || NavMeshAgent.velocity.sqrMagnitude <= 0.5f)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    private void OnScavangeEnded()
    {
        Reset();
    }

    protected virtual void Reset()
    {

    }
}
