/*
 * Fires a burst of oil or water physics projectiles from EmitStart toward EmitDirection. Activate
 * picks the prefab and starts a coroutine. That coroutine repeats OilProjectilesCount times: it
 * waits ProjectilesInterval seconds, instantiates one projectile and pushes it with a force. The
 * component registers with the load balancer on Start and unregisters on destroy. Its tick serves
 * only the DebugFire flag, firing one burst and clearing it.
 */
using System.Collections;
using UnityEngine;

public class OilSource : MonoBehaviour, ILoadBalancerTick
{
    public OilProjectile OilPrefab;
    public OilProjectile WaterPrefab;

    public Transform EmitStart;
    public Transform EmitDirection;

    public bool DebugFire;

    public float _forceMultiplier = 20.0f;

    public int OilProjectilesCount = 10;

    public float ProjectilesInterval = 0.1f;

    public float Spread = 0.1f;

    private int _loadBalancerId;

    private bool _isWater;

    public void Activate(bool isWater)
    {
        // _isWater is read again at each emission, so a later Activate call also switches the
        // prefab for any burst still running.
        _isWater = isWater;
        SpawnProjectiles();
    }

    private void Start()
    {
        AddLoadBalancerTick();
    }

    private void OnDestroy()
    {
        RemoveLoadBalancerTick();
    }

    public void UpdateTick()
    {
        if (DebugFire)
        {
            SpawnProjectiles();
            DebugFire = false;
        }
    }

    private void SpawnProjectiles()
    {
        StartCoroutine(FiringCorotuine());
    }

    private IEnumerator FiringCorotuine()
    {
        for (int i = 0; i < OilProjectilesCount; i++)
        {
            // The wait comes before each shot, so the first projectile appears one interval after
            // activation; the defaults of 10 shots at 0.1 s span about 1 s.
            yield return new WaitForSeconds(ProjectilesInterval);
            EmitProjectile();
        }
    }

    private void EmitProjectile()
    {
        OilProjectile currentPrefab = _isWater ? WaterPrefab : OilPrefab;

        var projectile = Instantiate(currentPrefab, EmitStart.position, Quaternion.identity);

        // Spread scales each coordinate of the EmitStart-to-EmitDirection offset by up to ±Spread
        // of itself, so the jitter grows with that offset and is zero on any axis where the
        // offset is 0.
        float x = EmitDirection.position.x + (EmitDirection.position.x - EmitStart.position.x) *
            Random.Range(0.0f, Spread) * RandomSign();
        float y = EmitDirection.position.y + (EmitDirection.position.y - EmitStart.position.y) *
            Random.Range(0.0f, Spread) * RandomSign();
        float z = EmitDirection.position.z + (EmitDirection.position.z - EmitStart.position.z) *
            Random.Range(0.0f, Spread) * RandomSign();

        Vector3 target = new Vector3(x, y, z);
        Vector3 direction = target - EmitStart.position;

        // The force is proportional to the distance between EmitStart and the jittered target, so
        // moving EmitDirection farther away launches projectiles harder.
        Vector3 force = direction * _forceMultiplier;
        projectile.RigidBody.AddForce(force);
    }

    private int RandomSign()
    {
        // The integer upper bound of Random.Range is exclusive, so this picks 0 or 1, giving -1 or
        // +1 with equal odds.
        return Random.Range(0, 2) == 0 ? -1 : 1;
    }


    public void RemoveLoadBalancerTick()
    {
        // Unregistration is skipped when no load balancer exists.
        if (StaticTagFinder.LoadBalancer != null)
        {
            LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
        }
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }
}
