/*
 * Drives an animal's idle wandering through its behaviour tree. Passive only picks a new point
 * once the agent has no path or has arrived, and at most once per 10 to 29 seconds. The point lies
 * within 15 units of where the animal stood at setup, and the agent uses it only if a complete
 * navmesh path reaches it. UpdateTick evaluates the tree, then passes the agent's desired speed to
 * the animator.
 */
using UnityEngine;
using UnityEngine.AI;

public class AnimalAiBehaviuor : AiBehaviour
{
    /// <summary>
    /// Starting at int.MinValue makes the first timing check in SetRandomDestination pass at once.
    /// </summary>
    private float _lastTimeCheck = int.MinValue;

    private Vector3 _spawnPosition;
    private Vector3 _target;

    private NavMeshPath _calculatedPath;

    public Animator Animator;
    private int _lastVelocityMagnitude;

    protected override void Setup()
    {
        base.Setup();
        _calculatedPath = new NavMeshPath();
        _spawnPosition = _manager.MyTransform.position;
    }

    public override bool Init()
    {
        return true;
    }

    public override bool Passive()
    {
        SetRandomDestination();
        return true;
    }

    /// <summary>
    /// Sets the random destination.
    /// </summary>
    private void SetRandomDestination()
    {
        if (_manager.NavmeshAgent.hasPath == false
            || _manager.NavmeshAgent.remainingDistance <= _manager.NavmeshAgent.stoppingDistance)
        {
            // The wait is rerolled on every check, so the gap between picks varies.
            if (Time.time - _lastTimeCheck > Random.Range(10, 30))
            {
                _target = Random.insideUnitSphere * 15;
                _target.y = 0;
                _target += _spawnPosition;

                NavMesh.CalculatePath(transform.position, _target, NavMesh.AllAreas, _calculatedPath);

                if (_calculatedPath.status == NavMeshPathStatus.PathComplete)
                {
                    SetTargetAsDestination();
                }

                // The time is stored even when the path was incomplete, so a failed pick also
                // waits before the next try.
                _lastTimeCheck = Time.time;
            }
        }
    }

    /// <summary>
    /// Sets the target as destination with navmesh.
    /// </summary>
    private void SetTargetAsDestination()
    {
        _manager.NavmeshAgent.SetPath(_calculatedPath);
    }

    public override void UpdateTick()
    {
        base.UpdateTick();
        // The speed is cut to a whole number, so the animator is only updated when it crosses a
        // whole unit, such as 2.9 to 3.1.
        int velocity = (int)_manager.NavmeshAgent.desiredVelocity.magnitude;
        if (Animator != null && velocity != _lastVelocityMagnitude)
        {
            Animator.SetInteger("Velocity", velocity);
            _lastVelocityMagnitude = velocity;
        }
    }
}
