/*
 * Instantiates a prefab when a condition allows it and can remove it again. Setup spawns at once
 * when forced or in the editor; otherwise it follows game mode changes and evaluates the current
 * mode immediately. Once the spawned ISpawnable reports destruction, the spawner stops listening
 * and never spawns again. A spawned object without ISpawnable can be despawned whenever the
 * condition fails.
 */
using System;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject ObjectToBeSpawned;

    public Action<GameObject> OnSpawn;

    public bool IsSpawnedEnemyDead;

    private GameObject _spawnedObject;
    private ISpawnable _spawnable;
    private Func<bool> _spawnCondition;

    public void Setup(GameObject toBeSpawned, Func<bool> spawnCondition)
    {
        Setup(toBeSpawned, spawnCondition, out GameObject _, false);
    }

    public void Setup(GameObject toBeSpawned, Func<bool> spawnCondition, out GameObject forcedInstance, bool forceSpawn = false)
    {
        ObjectToBeSpawned = toBeSpawned;
        _spawnCondition = spawnCondition;

        if (spawnCondition == null)
        {
            Debug.LogFormat("<color=yellow>Spawned object ({0}) has no spawning confition. Object will be spawned but won't consider any spawning conditions.</color>", toBeSpawned.name);
        }
        if (ObjectToBeSpawned.GetComponent<ISpawnable>() == null)
        {
            Debug.LogFormat("<color=yellow>Spawned object ({0}) should have component that implement ISpawnable. Object will be spawned but won't consider any despawning conditions - will be despawned on first hour change.</color>", toBeSpawned.name);
        }

        if (forceSpawn || SiegeEditorMainController.IsEditor)
        {
            Spawn();
        }
        else if (!SiegeEditorMainController.IsEditor)
        {
            StaticTagFinder.GameModeManager.OnGameModeChanged += GameModeChanged;
            GameModeChanged(StaticTagFinder.GameModeManager.ActualMode);
        }
        // The currently spawned object, which is null if nothing has spawned yet.
        forcedInstance = _spawnedObject;
    }

    private bool ShouldBeSpawned()
    {
        // No condition means always spawn.
        return _spawnCondition != null ? _spawnCondition.Invoke() : true;
    }

    private bool ShouldBeDespawned()
    {
        // Without an ISpawnable, the object may always be despawned.
        return _spawnable != null ? _spawnable.ShouldBeDespawned : true;
    }

    private void QueueSpawn()
    {
        StaticTagFinder.SpawnersManager.QueueSpawn(this);
    }

    public void Spawn()
    {
        if (IsSpawnedEnemyDead)
        {
            return;
        }

        _spawnedObject = Instantiate(ObjectToBeSpawned);
        _spawnable = _spawnedObject.GetComponent<ISpawnable>();
        if (_spawnable != null)
        {
            _spawnable.OnSpawnableDestroyed += () => OnEnemyKilled();
        }

        // Raised after instantiating, so the listener can place and configure the new object.
        OnSpawn?.Invoke(_spawnedObject);
    }

    private void Despawn()
    {
        Destroy(_spawnedObject);
    }

    private void GameModeChanged(GameMode mode)
    {
        // Spawns only if nothing is spawned yet; when the condition is false, the current object
        // is destroyed if it allows despawning.
        if (ShouldBeSpawned())
        {
            if (_spawnedObject == null)
            {
                Spawn();
            }
        }
        else if (ShouldBeDespawned() && _spawnedObject != null)
        {
            Despawn();
        }
    }

    private void OnEnemyKilled()
    {
        // Unsubscribes only outside the editor and while a core loop exists.
        if(!SiegeEditorMainController.IsEditor && StaticTagFinder.CoreLoop != null)
        {
            StaticTagFinder.GameModeManager.OnGameModeChanged -= GameModeChanged;
        }
        // This flag makes Spawn do nothing from now on.
        IsSpawnedEnemyDead = true;
    }

    public void SaveRequested(ISaveGameRow saveGameRow)
    {
        saveGameRow.SetData(this);
    }

}
