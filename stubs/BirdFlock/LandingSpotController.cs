// Stand-in for the bird flock asset's LandingSpotController: sends the birds of its flock to the
// landing spots under it, or scares them off. Nothing is animated; the count of landed birds
// follows the calls: LandAll lands one bird on each spot below this object as far as the flock has
// birds, ScareAll leaves none landed.
using UnityEngine;

public class LandingSpotController : MonoBehaviour
{
    /// <summary>The flock whose birds land here; when none is set, one on this object is used or added.</summary>
    public FlockController _flock;

    /// <summary>Number of spots that have a bird on them.</summary>
    public int _activeLandingSpots;

    void Awake()
    {
        if (_flock == null) _flock = GetComponent<FlockController>();
        if (_flock == null) _flock = gameObject.AddComponent<FlockController>();
    }

    public void LandAll()
    {
        int spots = GetComponentsInChildren<LandingSpot>().Length;
        int birds = _flock != null ? _flock._childAmount : spots;
        _activeLandingSpots = Mathf.Min(spots, birds);
    }

    public void ScareAll()
    {
        _activeLandingSpots = 0;
    }
}
