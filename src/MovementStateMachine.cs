/*
 * Sets a character controller's target speeds and the animator's InputMagnitude parameter from its
 * movement state, with ladder movement overriding the state. OnEnter applies the state once.
 * OnUpdate reapplies the ladder targets on each call while on a ladder, and on the first call
 * after leaving one it calls OnEnter to restore the state's targets. IgnoreStates turns both off.
 */
using UnityEngine;

public class MovementStateMachine : MonoBehaviour
{
    public MecanimController controller;
    public bool IgnoreStates;
    /// <summary>
    /// Records whether the previous OnUpdate saw a ladder, so leaving it is acted on only once.
    /// </summary>
    private bool wasOnLadder;

    public void OnEnter()
    {
        if (IgnoreStates)
        {
            return;
        }


        // Checked before the state switch, so a ladder wins over any movement state;
        // TargetHorizontal keeps its value.
        if (controller.IsOnLadder)
        {
            controller.TargetMotion = ControllerConstants.MovingOnLadderSpeed;
            controller.TargetVertical = ControllerConstants.MovingOnLadderSpeed;
            controller.Animator.SetFloat("InputMagnitude", 1.0f);
            return;
        }
        switch (controller.CurrentMovementStateType)
        {
            // Only Idle resets TargetHorizontal; InputMagnitude rises 0, 1, 2, 3 from idle to
            // sprinting, and states not listed leave every target unchanged.
            case CharacterStateType.Idle:
                controller.TargetMotion = 0;
                controller.TargetHorizontal = 0;
                controller.TargetVertical = 0;
                controller.Animator.SetFloat("InputMagnitude", 0);
                break;
            case CharacterStateType.Walking:
                controller.TargetMotion = ControllerConstants.WalkSpeed;
                controller.TargetVertical = ControllerConstants.WalkSpeed;
                controller.Animator.SetFloat("InputMagnitude", 1.0f);
                break;
            case CharacterStateType.Running:
                controller.TargetMotion = ControllerConstants.RunSpeed;
                controller.TargetVertical = ControllerConstants.RunSpeed;
                controller.Animator.SetFloat("InputMagnitude", 2.0f);
                break;
            case CharacterStateType.Sprinting:
                controller.TargetMotion = ControllerConstants.SprintSpeed;
                controller.TargetVertical = ControllerConstants.SprintSpeed;
                controller.Animator.SetFloat("InputMagnitude", 3.0f);
                break;
        }
    }

    /// <summary>
    /// Each frame this reapplies only the ladder targets; the movement-state cases change nothing
    /// after OnEnter, except that leaving a ladder reapplies the current state's targets.
    /// </summary>
    public void OnUpdate()
    {
        if (IgnoreStates)
        {
            return;
        }

        if (controller.IsOnLadder)
        {
            controller.TargetMotion = ControllerConstants.MovingOnLadderSpeed;
            controller.TargetVertical = ControllerConstants.MovingOnLadderSpeed;
            controller.Animator.SetFloat("InputMagnitude", 1.0f);
            wasOnLadder = true;
        }
        else
        {
            if (wasOnLadder)
            {
                wasOnLadder = false;
                // The controller is off the ladder here, so OnEnter goes straight to the state
                // switch and reapplies that state's targets.
                OnEnter();
            }
            switch (controller.CurrentMovementStateType)
            {
                case CharacterStateType.Idle:
                    break;
                case CharacterStateType.Walking:
                    break;
                case CharacterStateType.Running:
                    break;
                case CharacterStateType.Sprinting:
                    break;
            }
        }
    }

    public void OnExit()
    {
    }
}
