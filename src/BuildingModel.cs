/*
 * Holds a building model's scene references and picks where characters should work on it.
 * GetWorkpoint measures the navmesh path from the selected character to each work point and
 * returns the one with the shortest path. Without work points it falls back to GetSimpleWorkpoint,
 * which is the serialized WorkPoint or, if that is unset, the model's own transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingModel : MonoBehaviour {
    public List<Transform> WorkPoints = new List<Transform>();
    public BuildingCollider BuildingCollider;
    public List<GrassCutter> GrassCutters;
    [SerializeField]
    Transform WorkPoint;
    public Transform SpawnPoint;
    public Transform ButtonPlace;
    public Sprite WorkshopIcon;
    public string Path;
    public string IconPath;

    public Transform GetWorkpoint
    {
        get
        {
            if(WorkPoints.Count > 0)
            {
                float distance = float.MaxValue;
                int selectedWorkpoint = 0;
                Vector3 selectedChar = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position;
                UnityEngine.AI.NavMeshPath path = new UnityEngine.AI.NavMeshPath();

                // Only a strictly shorter path replaces the current pick, so ties keep the earlier
                // point; when all lengths are equal, index 0 wins.
                for (int i = 0; i < WorkPoints.Count; i++)
                {
                    NavmeshController.GetPath(path, selectedChar, WorkPoints[i].transform.position, -1);

                    var pathLength = NavmeshController.GetPathLength(path);
                    if (pathLength < distance)
                    {
                        distance = pathLength;
                        selectedWorkpoint = i;
                    }
                }
                return WorkPoints[selectedWorkpoint];
            }
            return GetSimpleWorkpoint;
        }
    }

    public Transform GetSimpleWorkpoint => WorkPoint != null ? WorkPoint : transform;

    public virtual void OnModelActivated() { }
}
