/*
 * Creates one Spawner per enemy entry and sets up what happens to each spawned instance. Patrol
 * and guard enemies get their prefab by PrefabId and a spawn condition based on scavenge mode, the
 * local alert level and difficulty. Other types only log an error and get a spawner that is never
 * set up. When the spawner instantiates, OnEnemySpawned places and turns the enemy. In editor mode
 * it then strips gameplay components; in play mode it sets health and patrol data and registers
 * the enemy with the enemy controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyDB : ScriptableObject
{
    public List<EnemyPatrolFight> EnemyPatrolFightPrefab;

    public Spawner InstantiateEenemySpawner(EnemyBaseData enemyData, Transform holder, bool isEditor = false, bool forceInstantiate = false)
    {
        GameObject output;
        // Same as the overload below, with the forced instance discarded.
        return InstantiateEnemySpawner(enemyData, holder, out output, isEditor, forceInstantiate);
    }

    public Spawner InstantiateEnemySpawner(EnemyBaseData enemyData, Transform holder, out GameObject forcedInstance, bool isEditor = false, bool forceInstantiate = false)
    {
        var enemySpawner = new GameObject($"Spawner_{enemyData.EnemyType}").AddComponent<Spawner>();

        // Subscribed before Setup, because Setup can spawn at once and OnSpawn must already be set
        // for that instance to be placed.
        enemySpawner.OnSpawn += (go) => OnEnemySpawned(go, enemyData, holder, isEditor);

        forcedInstance = null;

        switch (enemyData.EnemyType)
        {
            case EnemyType.PatrolFight:
            case EnemyType.Guard:
                Func<bool> predicate = () =>
                {
                    // No spawn unless the scavenge mode bit is set and a scavenger character
                    // exists; this holds in the editor too.
                    if ((StaticTagFinder.GameModeManager.ActualMode & GameMode.Scavenge) == 0
                    || StaticTagFinder.ScavengeManager.ScavengerCharacter == null)
                    {
                        return false;
                    }
                    int alert = (int)StaticTagFinder.AlertManager.GetAlertLevelInPosition(enemyData.Position.ToVector3());
                    // The alert level at the spawn position is used as an index into the entry's
                    // per-level flags.
                    bool canSpawn = enemyData.AlertLevels[alert];
                    // On Hard difficulty, a refused level below 4 gets one more chance at the next
                    // level if the array has it: alert 2 refused with AlertLevels[3] true still
                    // spawns.
                    if (!canSpawn
                    && StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(StartingGameSettingsSettingType.ScavangeDifficulty) == StartingGameSettingsScale.Hard
                    && alert < 4)
                    {
                        alert++;
                        if (alert < enemyData.AlertLevels.Length)
                        {
                            canSpawn = enemyData.AlertLevels[alert];
                        }
                    }
                    // In the editor the alert result is ignored.
                    if (!SiegeEditorMainController.IsEditor && !canSpawn)
                    {
                        return false;
                    }
                    return true;
                };
                var originalPrefab = EnemyPatrolFightPrefab.Find(a => a.PrefabId == enemyData.PrefabId).gameObject;
                enemySpawner.Setup(originalPrefab, predicate, out forcedInstance, forceInstantiate);
                break;
            default:
                Debug.LogError("Nie potrafie zespawnować takiego wroga! trzeba to zrobić inaczej " + enemyData.EnemyType);
                break;
        }
        return enemySpawner;
    }

    private void OnEnemySpawned(GameObject go, EnemyBaseData enemyData, Transform holder, bool isEditor)
    {
        var enemy = go.GetComponent<EnemyAi>();

        if (enemy != null)
        {
            enemy.EnemyType = enemyData.EnemyType;
            enemy.NavMeshAgent.Warp(enemyData.Position.ToVector3());
            enemy.transform.eulerAngles = enemyData.Rotation.ToVector3();

            if (isEditor)
            {
                // Editor instances lose their FightTarget, NoiseCircle and AiTorch components, so
                // those do not run in the editor.
                DestroyScripts(enemy);
            }
            else
            {
                // With PetsManager.IsPtaki set, an instance with no NavMesh within 10 units is
                // disabled, or destroyed if it has no EnemyPatrolFight, and gets no further setup.
                if (PetsManager.IsPtaki && !NavMesh.SamplePosition(go.transform.position, out NavMeshHit hit, 10, NavMesh.AllAreas))
                {
                    Debug.LogFormat("<color=red>Spawned object ({0}) can't be spawned.</color>", go.name);
                    var epf = go.GetComponent<EnemyPatrolFight>();
                    if (epf != null)
                    {
                        epf.Disable();
                    }
                    else
                    {
                        Destroy(go);
                    }
                    return;
                }

                var script = go.GetComponent<EnemyPatrolFight>();
                if (script != null)
                {
                    script.ThisEnemyHitPoints.SetMaxHitPoints(enemyData.Health);
                    script.SetPatrolData(enemyData);
                    StaticTagFinder.EnemyController.RegisterPatrollingEnemy(script);
                }

                enemy.gameObject.name = $"{enemy.gameObject.name} - Id: {enemyData.Id}";
            }
        }
    }

    private void DestroyScripts(EnemyAi enemy)
    {
        if (enemy.TryGetComponent(out FightTarget fightTarget))
        {
            Destroy(fightTarget);
        }
        if(enemy.TryGetComponent(out NoiseCircle noiseCircle))
        {
            Destroy(noiseCircle);
        }
        if(enemy.TryGetComponent(out AiTorch aiTorch))
        {
            Destroy(aiTorch);
        }
    }
}
