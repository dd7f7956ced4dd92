using UnityEngine;

/// <summary>
/// Gives the object it sits on an id that no other IdAssigner of this run has had. Characters
/// require it; their own Id comes from their data when they are initialized.
/// </summary>
public class IdAssigner : MonoBehaviour
{
    /// <summary>
    /// Last id handed out; ids start at 1, so 0 means "not assigned yet".
    /// </summary>
    private static uint _lastAssignedId;

    public uint Id { get; private set; }

    private void Awake()
    {
        Id = ++_lastAssignedId;
    }
}
