// Stand-in for the Steamworks.NET sample component SteamManager: the platform's sign-in service is
// not present here, so Initialized is always false and every Steam feature of the game stays off
// behind its own check.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    /// <summary>False: there is no Steam client to sign in to.</summary>
    public static bool Initialized { get { return false; } }
}
