/*
 * Base class for components that the shared load balancer ticks through UpdateTick. Enabling the
 * component registers it under UpdateTick and keeps the id it gets back. Disabling it unregisters
 * it using that id. Both steps are skipped when no load balancer is found.
 */
using UnityEngine;

public abstract class LoadBalancerTick : MonoBehaviour, ILoadBalancerTick
{
    /// <summary>
    /// Holds -1 until registration returns an id. SafeUnregister receives it by ref, so the call
    /// can change the stored value.
    /// </summary>
    private int _loadBalancerId = -1;

    public abstract void UpdateTick();

    public virtual void RemoveLoadBalancerTick()
    {
        if (StaticTagFinder.LoadBalancer != null)
        {
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
        }
    }

    public virtual void AddLoadBalancerTick()
    {
        if (StaticTagFinder.LoadBalancer != null)
        {
            _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
        }
    }

    protected virtual void OnEnable()
    {
        AddLoadBalancerTick();
    }

    protected virtual void OnDisable()
    {
        RemoveLoadBalancerTick();
    }
}
