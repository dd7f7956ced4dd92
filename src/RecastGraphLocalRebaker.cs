using UnityEngine;
using Pathfinding;

public class RecastGraphLocalRebaker : MonoBehaviour
{
}
