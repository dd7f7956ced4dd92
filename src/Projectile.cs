/*
 * A physics projectile that damages the first fight target it collides with and is destroyed on
 * any collision. Init must be called to set the damage and shooter; with no shooter, hits deal no
 * damage. A fixed-update load-balancer tick turns a disabled collider on once more than 0.3 s have
 * accumulated.
 */
using UnityEngine;

public class Projectile : MonoBehaviour, ILoadBalancerFixedUpdateTick
{
    public ProjectileMovement ProjectileMovement;
    public Rigidbody Rigidbody;
    public GameObject ProjectileBody;
    public Collider Collider;
    public BallisticMotion Motion;

    private readonly float _collisionStarts = 0.3f;
    private float _arrowDamage;
    private Character _whoFiredMe;
    private float _collisionTimer;
    private bool _hittedSomebody;

    private int _loadBalancerId;

    private void Start()
    {
        AddLoadBalancerFixedTick();
    }

    private void OnDestroy()
    {
        RemoveLoadBalancerFixedTick();
    }

    private void OnCollisionEnter(Collision collision)
    {
        FightTarget fightTarget;
        if (!_hittedSomebody)
        {
            if (ExtensionMethods.TryGetComponentInParent(collision.collider, out fightTarget))
            {
                if (_whoFiredMe != null)
                {
                    // The flag is set before damage is applied, so a second contact in the same
                    // lifetime cannot deal damage again.
                    _hittedSomebody = true;
                    fightTarget.ChangeHitPoints(_whoFiredMe.CharacterDie, _arrowDamage, false, true);
                }
            }
        }
        // The projectile is destroyed on every collision, whether or not it hit a target.
        Destroy(gameObject);
    }

    public void UpdateFixedTick()
    {
        _collisionTimer += Time.deltaTime;
        // Once the collider is enabled, this check does nothing more, though the timer keeps
        // growing.
        if (!Collider.enabled && _collisionTimer > _collisionStarts)
        {
            Collider.enabled = true;
        }
    }

    public void Init(float arrowDamage, Character whoShottedMe)
    {
        _whoFiredMe = whoShottedMe;
        _arrowDamage = arrowDamage;
    }

    public void RemoveLoadBalancerFixedTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.FixedUpdateTick, this);
    }

    public void AddLoadBalancerFixedTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.FixedUpdateTick);
    }
}
