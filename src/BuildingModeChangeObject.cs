using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks an object that is hidden while the player places a building and shown again afterwards
/// (BuildingController). Every such object is listed in ChangeStateObjects from its Awake until
/// it is destroyed, so being hidden does not take it off the list.
/// </summary>
public class BuildingModeChangeObject : MonoBehaviour
{
    public static readonly List<BuildingModeChangeObject> ChangeStateObjects = new List<BuildingModeChangeObject>();

    private void Awake()
    {
        if (!ChangeStateObjects.Contains(this))
        {
            ChangeStateObjects.Add(this);
        }
    }

    private void OnDestroy()
    {
        ChangeStateObjects.Remove(this);
    }
}
