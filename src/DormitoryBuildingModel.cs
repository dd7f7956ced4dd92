/*
 * Scene references of a dormitory model: bed and ground sleeping managers, bed slots, hit
 * collider.
 */
using System.Collections.Generic;
using UnityEngine;

public class DormitoryBuildingModel : BuildingModel
{
    public SleepingManager GroundManager;
    public SleepingManager BedManager;
    public List<Transform> BedSlots = new List<Transform>();
    public BoxCollider HitCollider;
}
