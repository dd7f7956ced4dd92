using UnityEngine;

/// <summary>
/// Asset (Resources "SkinsIdsContainter") that hands out skin ids. Ids rise and are never given
/// twice.
/// </summary>
public class SkinsIdsContainter : ScriptableObject
{
    /// <summary>
    /// The id the next reservation gets.
    /// </summary>
    [SerializeField] private int _nextId;

    /// <summary>
    /// Reserves an id: each read returns a new one.
    /// </summary>
    public int FreeId
    {
        get { return _nextId++; }
    }

    /// <summary>
    /// The id the next reservation will get, without reserving it.
    /// </summary>
    public int GetNextIdWithoutChangingIt
    {
        get { return _nextId; }
    }
}
