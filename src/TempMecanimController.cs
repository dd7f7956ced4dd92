/*
 * Holds current and last movement and activity states. Each Update copies current into last, so a
 * change shows as a mismatch only until the next Update.
 */
using UnityEngine;

public class TempMecanimController : MonoBehaviour
{
    public CharacterStateType CurrentMovementStateType;
    public CharacterStateType LastMovementStateType;
    public CharacterStateType CurrentActivityStateType;
    public CharacterStateType LastActivityStateType;

    void Update()
    {
        if (CurrentMovementStateType != LastMovementStateType)
        {
            LastMovementStateType = CurrentMovementStateType;
        }
        if (CurrentActivityStateType != LastActivityStateType)
        {
            LastActivityStateType = CurrentActivityStateType;
        }
    }
}
