/*
 * Inspector-set animation settings for a waypoint: a duration plus the movement, action and
 * interruptible-activity states to use.
 */
using UnityEngine;

public class WaypointAnimation : MonoBehaviour
{
    public float AnimationTime;
    public CharacterStateType MovementAnimation = CharacterStateType.Walking;
    public CharacterStateType ActionAnimation = CharacterStateType.Disarmed;
    public CharacterInterruptableActivityType InterruptableAnimationType = CharacterInterruptableActivityType.DefaultInteraction;
}
