// Stand-in for the bird flock asset's flock controller: the settings of a flock of birds (how many,
// and the size of the sphere they roam in). Nothing flies here; the values set on it are kept.
using UnityEngine;

public class FlockController : MonoBehaviour
{
    /// <summary>Number of birds in the flock.</summary>
    public int _childAmount;

    /// <summary>Radius of the roaming sphere.</summary>
    public float _positionSphere;

    /// <summary>Height of the roaming sphere.</summary>
    public float _positionSphereDepth;
}
