/*
 * Debug helper. On Awake it moves every interactive object's work point to the Default layer and
 * remembers the original layers, which OnDestroy restores. Update adds NavmeshDebuggerAgentLabel
 * components to AgentToDebug whenever it changes. Setting SetSelectedCharacterAsTarget labels
 * every agent and places spheres along each patrolling enemy's waypoint chain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NavmeshDebugger : MonoBehaviour
{
    public NavMeshAgent AgentToDebug;
    public bool SetSelectedCharacterAsTarget;
    public bool SetAllAgentsToDebug;
    private NavMeshAgent _lastAgent;
    private NavmeshDebuggerAgentLabel _toCache;
    private List<NavmeshDebuggerAgentLabel> _cachedNavmeshLabels;
    private Dictionary<Transform, int> _cachedWorkpoints;
    private NavMeshAgent[] _agents;
    private EnemyPatrolFight[] _enemies;
    private List<EnemyWaypoint> _waypoints;
    private EnemyWaypoint _currentWaypoint;
    private GameObject _way;

    private void Awake()
    {
        _cachedNavmeshLabels = new List<NavmeshDebuggerAgentLabel>();
        _cachedWorkpoints = new Dictionary<Transform, int>();
        var io = FindObjectsOfType<InteractiveObjectBase>();
        var layerForWorkplaces = LayerMask.NameToLayer("Default");
        foreach (var interactiveObjectBase in io)
        {
            if (interactiveObjectBase.WorkPoints != null)
            {
                foreach (var workPoint in interactiveObjectBase.WorkPoints)
                {
                    if (workPoint != null)
                    {
                        // Only the first layer seen is stored. A work point shared by several
                        // objects therefore keeps its true original layer instead of Default.
                        if (!_cachedWorkpoints.ContainsKey(workPoint))
                        {
                            _cachedWorkpoints.Add(workPoint, workPoint.gameObject.layer);
                        }
                        workPoint.gameObject.layer = layerForWorkplaces;
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        foreach (KeyValuePair<Transform, int> cache in _cachedWorkpoints)
        {
            // Equals(null) is true for Unity objects that have already been destroyed, so those
            // work points are skipped.
            if (!cache.Key.Equals(null))
            {
                cache.Key.gameObject.layer = cache.Value;
            }
        }
        foreach (var navmeshDebuggerAgentLabel in _cachedNavmeshLabels)
        {
            // Removes the label components this debugger added, including those on every agent.
            Destroy(navmeshDebuggerAgentLabel);
        }
        _cachedWorkpoints.Clear();
        _cachedNavmeshLabels.Clear();
    }

    private void Update()
    {
        // A label is added each time AgentToDebug differs from the value recorded at the end of
        // the previous Update.
        if (AgentToDebug != null && (_lastAgent != AgentToDebug))
        {
            _toCache = AgentToDebug.gameObject.AddComponent<NavmeshDebuggerAgentLabel>();
            _cachedNavmeshLabels.Add(_toCache);
        }

        if (SetSelectedCharacterAsTarget)
        {
            // The flag acts as a one-shot button and is reset before the work runs.
            SetSelectedCharacterAsTarget = false;
            
            _agents = FindObjectsOfType<NavMeshAgent>();
            foreach (var agent in _agents)
            {
                if (agent.GetComponent<NavmeshDebuggerAgentLabel>() == null)
                {
                    _toCache = agent.gameObject.AddComponent<NavmeshDebuggerAgentLabel>();
                    _cachedNavmeshLabels.Add(_toCache);
                }
            }
            _enemies = FindObjectsOfType<EnemyPatrolFight>();
            foreach (var enemy in _enemies)
            {
                _waypoints = new List<EnemyWaypoint>();
                _currentWaypoint = enemy.CurrentWaypoint;
                // The walk stops at null or at a waypoint already collected (compared by
                // GameObject hash code). A looping route A→B→C→A yields A, B, C.
                while (_currentWaypoint != null && _waypoints.FindIndex(a => a.gameObject.GetHashCode() == _currentWaypoint.gameObject.GetHashCode())<0)
                {
                    _waypoints.Add(_currentWaypoint);
                    _currentWaypoint = _currentWaypoint.GetNextWaypoint();
                }
                foreach (var enemyWaypoint in _waypoints)
                {
                    _way = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    _way.transform.position = enemyWaypoint.transform.position;
                    _way.transform.localScale = Vector3.one * 3;
                    // The spheres are parented under the debugger, so they are destroyed together
                    // with it.
                    _way.transform.SetParent(transform);
                }
            }
        }

        _lastAgent = AgentToDebug;
    }
}
