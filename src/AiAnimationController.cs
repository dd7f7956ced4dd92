using UnityEngine;

/// <summary>
/// Only the Idle state writes a parameter; every other state leaves the animator values unchanged.
/// </summary>
public class AiAnimationController : MonoBehaviour
{
    public Animator animator;

    /// <summary>
    /// Fill values depending on the state type
    /// </summary>
    /// <param name="stateOfController"></param>
    private void FillAnimatorValues(AiState stateOfController)
    {
        switch (stateOfController)
        {
            case AiState.Idle:
                animator.SetFloat(-229464866, 0f);
                break;
        }
    }
}
