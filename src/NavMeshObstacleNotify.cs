/*
 * Sets a shared static flag whenever any instance is enabled or disabled, so other code can detect
 * changes to navmesh obstacles.
 */
using UnityEngine;
using UnityEngine.Internal;

[DisallowMultipleComponent]
public class NavMeshObstacleNotify : MonoBehaviour
{
    public static bool NavMeshChanged { get; set; }

    void OnEnable()
    {
        NavMeshChanged = true;
    }

    void OnDisable()
    {
        NavMeshChanged = true;
    }

}
