/*
 * Moves a projectile by Verlet-style integration each fixed tick. The next position is the current
 * one plus the previous step's displacement, plus the queued impulse scaled by the time step and
 * gravity scaled by its square. Initialize must set position, gravity and type before ticking. It
 * also sets the previous position equal to the current one, so motion starts only from impulses
 * and gravity. Stones and corpses tumble about a random axis while other types face their motion.
 * Listed types are destroyed after rising to a threshold height and then dropping below it.
 */
using UnityEngine;

public class ProjectileMovement : MonoBehaviour, ILoadBalancerFixedUpdateTick, ILoadBalancer
{
    public Vector3 CurrentDirection;

    public bool DontChangePosition;

    public float _rotationSpeed = 1f;

    private ProjectileType _projectileType;
    private Vector3 _lastPosition;
    private Vector3 _impulse;
    private float _gravity;
    private bool reachedGroundLevel;
    private Vector3 _randomRotationAxis;
    private int _loadBalancerId;

    private void Start()
    {
        AddLoadBalancerFixedTick();
    }

    private void OnDestroy()
    {
        RemoveLoadBalancerFixedTick();
    }

    public void AddImpulse(Vector3 impulse)
    {
        // Impulses add up until the next tick, which applies them once and clears them.
        _impulse += impulse;
    }

    public void Initialize(Vector3 position, float gravity, ProjectileType projectileType, float rotationSpeed = 1.0f)
    {
        // These are integer components from 0 to 359; the vector serves only as a rotation axis
        // direction.
        _randomRotationAxis = new Vector3(Random.Range(0, 360), 
            Random.Range(0, 360), Random.Range(0, 360));

        transform.position = position;
        _lastPosition = position;
        _gravity = gravity;
        _projectileType = projectileType;
        _rotationSpeed = rotationSpeed;
    }

    public void UpdateFixedTick()
    {
        float deltaTime = Time.fixedDeltaTime;

        Vector3 gravityAcceleration = -_gravity * Vector3.up;

        Vector3 currentProjField = transform.position;
        // This is displacement per tick, not per second. With DontChangePosition set, the
        // transform does not move, so the next tick sees zero displacement.
        CurrentDirection = currentProjField - _lastPosition;

        // For example, gravity 10 and a 0.02 s step add 10 × 0.0004 = 0.004 units of downward
        // displacement on each tick.
        Vector3 newPosition = currentProjField +
                              CurrentDirection +
                              _impulse * deltaTime +
                              gravityAcceleration * deltaTime * deltaTime;
        _impulse = Vector3.zero;

        _lastPosition = currentProjField;

        if (!DontChangePosition)
        {
            transform.position = newPosition;
        }

        // Rotation uses newPosition even when DontChangePosition keeps the transform in place.
        RotateProjectile(newPosition, deltaTime);

        if (_projectileType == ProjectileType.ImportantCorpse || _projectileType == ProjectileType.Corpse ||
            _projectileType == ProjectileType.Stone)
        {
            // Corpses and stones use a threshold of 500 and plain projectiles 400; any other type
            // is never destroyed by this check.
            float height = 500;
            TryDestroyProjectile(height);
        }
        else if (_projectileType == ProjectileType.Projectile)
        {
            float height = 400;
            TryDestroyProjectile(height);
        }
    }

    private void RotateProjectile(Vector3 newPosition, float deltaTime)
    {
        if (_projectileType == ProjectileType.Stone)
        {
            transform.Rotate(_randomRotationAxis, _rotationSpeed * deltaTime);
        }
        else if (_projectileType == ProjectileType.ImportantCorpse || _projectileType == ProjectileType.Corpse)
        {
            transform.Rotate(_randomRotationAxis, _rotationSpeed / 2 * deltaTime);
        }
        else
        {
            // By this point _lastPosition already holds the current position, so forward points
            // along this tick's step.
            transform.forward = newPosition - _lastPosition;
        }
    }

    private void TryDestroyProjectile(float height)
    {
        // Destruction needs the object first to reach the height and later fall below it. One that
        // never reaches the height is never destroyed here.
        if (transform.position.y >= height)
        {
            reachedGroundLevel = true;
        }
        else if (transform.position.y < height && reachedGroundLevel)
        {
            Destroy(gameObject);
        }
    }

    public void RemoveLoadBalancerFixedTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.FixedUpdateTick, this);
    }

    public void AddLoadBalancerFixedTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.FixedUpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }
}
