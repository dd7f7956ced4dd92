/*
 * Patrol waypoint loaded from saved data. It holds its Id, yaw, stand time range, speech and
 * animation settings, and ChanceWaypoint links to next waypoints. The enemy controller resolves
 * those links: ClearNextWaypointsThatDontExist drops links to ids the controller cannot find, and
 * GetNextWaypoint lets the controller pick randomly among the remaining links.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyWaypoint : MonoBehaviour
{
    public int Id;

    public bool RotateAfterReach;
    public float Rotation;
    private Quaternion _quaternion;
    private const float _rotateLerpTime = 0.15f;
    private const float _rotateDoneAngle = 2f;

    public bool MakeSpeechAfterChoosingWaypoint;
    public int ChanceToMakeSpeechAfterChoosingInPercent;
    public Situation SpeechAfterChoosingWaypoint;
    public bool MakeSpeechAfterReachWaypoint;
    public int ChanceToMakeSpeechAfterReachInPercent;
    public Situation SpeechAfterReachWaypoint;

    [SerializeField]
    private List<ChanceWaypoint> _nextWaypoints;
    public MeshRenderer Placeholder;
    public float _standTimeMin = 3.0f;
    public float _standTimeMax = 3.0f;

    public List<WaypointAnimation> GoingToAnimations = new List<WaypointAnimation>();
    public List<WaypointAnimation> ReachedPointAnimations = new List<WaypointAnimation>();

    private void Start()
    {

    }

    public void InitData(WaypointBaseData waypointBaseData)
    {
        Id = waypointBaseData.Id;
        _standTimeMin = waypointBaseData.StandTimeMin;
        _standTimeMax = waypointBaseData.StandTimeMax;
        // The list from the data is taken as is, so ClearNextWaypointsThatDontExist later edits
        // that same list.
        _nextWaypoints = waypointBaseData.NextWaypoints;
        
        transform.position = waypointBaseData.Position.ToVector3();
        // Only the yaw from the saved rotation is applied; pitch and roll are set to zero.
        transform.eulerAngles = new Vector3(0, waypointBaseData.Rotation.y, 0);

        Rotation = waypointBaseData.Rotation.y;
        _quaternion = Quaternion.Euler(0, Rotation, 0);
        gameObject.name = $"Waypoint - {Id}";
    }

    public Vector3 GetWaypointPosition()
    {
        return transform.position;
    }

    public void ClearNextWaypointsThatDontExist()
    {
        List<int> waypointIds = new List<int>();
        for (int i = 0; i < _nextWaypoints.Count; i++)
        {
            waypointIds.Add(_nextWaypoints[i].Id);
        }
        List<EnemyWaypoint> checkedWaypoints = StaticTagFinder.EnemyController.GetEnemyWaypoints(waypointIds);

        // Iterates backwards so RemoveAt does not shift entries that are still to be checked.
        for (int i = _nextWaypoints.Count - 1; i >= 0; i--)
        {
            if (!checkedWaypoints.Exists(x => x.Id == _nextWaypoints[i].Id))
            {
                _nextWaypoints.RemoveAt(i);
            }
        }
    }

    public EnemyWaypoint GetNextWaypoint()
    {
        EnemyWaypoint waypoint = StaticTagFinder.EnemyController.GetEnemyRandomWaypoint(_nextWaypoints);
        return waypoint;
    }

    public float GetStayTime()
    {
        // Float Random.Range includes both ends; with the defaults of 3 and 3 the stay is always
        // 3.
        var waitTime = Random.Range(_standTimeMin, _standTimeMax);
        return waitTime;
    }

}
