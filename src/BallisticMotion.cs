/*
 * Moves an object along a gravity arc using position-based (Verlet-style) integration, ticked at
 * fixed steps by the load balancer instead of Unity's own FixedUpdate. Initialize registers the
 * tick, places the object and enables motion. Each tick derives velocity from the last two
 * positions, adds any queued impulse and gravity, and turns the object to face its motion.
 */
using UnityEngine;

public class BallisticMotion : MonoBehaviour, ILoadBalancerFixedUpdateTick
{
    private Vector3 _lastPos;
    private Vector3 _impulse;
    private float _gravity;
    private int _loadBalancerId;

    public bool IsEnabled;
    private bool _shootWasFired;


    public void Initialize(Vector3 pos, float gravity)
    {
        AddLoadBalancerFixedTick();

        transform.position = pos;
        _lastPos = transform.position;
        _gravity = gravity;
        IsEnabled = true;

        _shootWasFired = true;
    }

    private void OnDestroy()
    {
        // Registration happens only in Initialize, so unregistering is limited to objects that
        // were initialized.
        if(_shootWasFired) 
            RemoveLoadBalancerFixedTick();
    }

    public void UpdateFixedTick()
    {
        if (!IsEnabled)
            return;

        float dt = Time.fixedDeltaTime;

        Vector3 g = -_gravity * Vector3.up;

        Vector3 pos = transform.position;
        // This is the displacement over one step rather than a per-second velocity, so it is added
        // without dt. The first tick after Initialize has zero velocity because both positions
        // match.
        Vector3 velocity = (pos - _lastPos);// p - p0

        //new pos = p + Vp - p0 + vFd + Ad^2
        Vector3 newPos = pos + velocity + _impulse * dt + g*dt* dt;

        //note old pos for next tick delta calculation
        _lastPos = pos;

        //set new pos
        transform.position = newPos;
        // _lastPos already holds the old position, so forward points along this step's movement.
        transform.forward = (newPos - _lastPos);
        
        //clear impulse
        _impulse = Vector3.zero;
    }

    public void AddImpulse(Vector3 impulse)
    {
        // Impulses add up until the next tick, which applies them once, scaled by dt, and then
        // clears them.
        _impulse += impulse;
    }

    public void RemoveLoadBalancerFixedTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.FixedUpdateTick, this);
    }

    public void AddLoadBalancerFixedTick()
    {
        _loadBalancerId =
            StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.FixedUpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }

}
