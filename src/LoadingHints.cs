using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scriptable Object storing raw data about hints which will populate loading screen
/// </summary>
public class LoadingHints : ScriptableObject
{
    /// <summary>
    /// List order is the first-run display order. Entries with the same Content count as one hint
    /// once shown.
    /// </summary>
    public List<SingleHint> Hints;
}
