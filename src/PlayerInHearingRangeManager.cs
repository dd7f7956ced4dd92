/*
 * Keeps one hearing range marker per enemy, keyed by the enemy's instance ID and parented to this
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInHearingRangeManager : MonoBehaviour
{
    public PlayerInHearingRangePositioner PrefabRef;
    private Dictionary<int, PlayerInHearingRangePositioner> _spawnedObjects = new Dictionary<int, PlayerInHearingRangePositioner>();

    public void ShowHearingRangeForEnemy(GameObject enemy, Color col)
    {
        PlayerInHearingRangePositioner marker;

        // A marker is created only on the first show; later shows reuse it, and Setup reactivates
        // it after a hide.
        if (!_spawnedObjects.TryGetValue(enemy.GetInstanceID(), out marker))
        {
            marker = Instantiate(PrefabRef, transform);
            _spawnedObjects.Add(enemy.GetInstanceID(), marker);
        }

        marker.Setup(transform, enemy.transform, col);
    }

    public void HideHearingRangeForEnemy(GameObject enemy)
    {
        PlayerInHearingRangePositioner marker;

        if (_spawnedObjects.TryGetValue(enemy.GetInstanceID(), out marker))
        {
            if (marker != null && marker.gameObject)
            {
                // Hiding only deactivates the marker; the entry stays, so a later show reuses it.
                marker.gameObject.SetActive(false);
            }
        }
    }

    public void RemoveHeadingRangeForEnemy(GameObject enemy)
    {
        PlayerInHearingRangePositioner marker;

        if (_spawnedObjects.TryGetValue(enemy.GetInstanceID(), out marker))
        {
            // Removal destroys the marker and forgets the key, so the next show creates a new one.
            Destroy(marker.gameObject);
            _spawnedObjects.Remove(enemy.GetInstanceID());
        }
    }
}
