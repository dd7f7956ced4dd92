/*
 * Keeps a list of live enemies inside the character's trigger collider. An enemy is added once
 * when it enters and is subscribed to its death event. It is removed when it exits or dies.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterCollider : MonoBehaviour
{
    public SphereCollider SphereCollider;
    public List<FightTarget> CloseEnemies = new List<FightTarget>();

    private void OnTriggerEnter(Collider other)
    {
        EnemyDie enemy;
        if (other.TryGetComponentInObjectAndParent(out enemy) && enemy.IsAlive &&
            !CloseEnemies.Contains(enemy))
        {
            CloseEnemies.Add(enemy);
            enemy.EnemyDied += RemoveEnemy;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        EnemyDie enemy;
        if (other.TryGetComponentInObjectAndParent(out enemy))
        {
            RemoveEnemy(enemy);
        }
    }

    public void Enable()
    {
        CloseEnemies.Clear();
    }

    /// <summary>
    /// Removing an enemy that is not in the list leaves the list unchanged, and unsubscribing a
    /// handler that was never added does nothing.
    /// </summary>
    public void RemoveEnemy(EnemyDie target)
    {
        CloseEnemies.Remove(target);
        target.EnemyDied -= RemoveEnemy;
    }
}
