/*
 * Destroys itself ten seconds after Start and damages the first FightTarget it collides with; the
 * _hittedSomebody flag makes later collisions do nothing.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class OilProjectile : MonoBehaviour
{
    public Rigidbody RigidBody;

    private float _particleLifeTime = 10f;

    private float _damage = 12f;

    private bool _hittedSomebody;
    

    private void Start()
    {
        Object.Destroy(gameObject, _particleLifeTime);
    }
    
    

    private void OnCollisionEnter(Collision collision)
    {
        if (!_hittedSomebody && collision.collider.TryGetComponent(out FightTarget target))
        {
            // Passes no source object and the fixed damage of 12.
            target.ChangeHitPoints(null, _damage, false, true);
            _hittedSomebody = true;
        }
    }
}
