// Stand-in for the bird flock asset's LandingSpot: a point where one bird of a flock can land. No
// bird is animated here; the spot is only counted by its LandingSpotController.
using UnityEngine;

public class LandingSpot : MonoBehaviour
{
}
