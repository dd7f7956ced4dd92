/*
 * Queues spawners and spawns at most one per load balancer tick, in queue order, so spawns spread
 * over several ticks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnersManager : LoadBalancerTick
{
    private Queue<Spawner> _spawners = new Queue<Spawner>();

    public void QueueSpawn(Spawner spawner)
    {
        _spawners.Enqueue(spawner);
    }

    public override void UpdateTick()
    {
        if(_spawners.Count > 0)
        {
            Spawner spawner = _spawners.Dequeue();
            spawner.Spawn();
        }
    }
}
