/*
 * Drives a character's Animator from the activity state held by the controller. OnEnter sets
 * parameters, triggers and layer weight targets for the state just entered. OnUpdate reapplies
 * layer targets each frame and, for timed states, requests Armed once InternalTimer passes a
 * limit. OnExit clears what the state named by LastActivityStateType had set. Each method then
 * forwards the same event to VisibleEquipment when it is present. InternalTimer is zeroed on entry
 * and advanced every update, so every timed wait counts seconds from the last entry.
 */
using UnityEngine;
using UnityEngine.AI;

public class ActivityStateMachine : MonoBehaviour
{

    /// <summary>
    /// All state reads and all animator, layer and sound calls go through this reference, and
    /// nothing checks it for null, so it must be assigned before any method runs with IgnoreStates
    /// false.
    /// </summary>
    public MecanimController controller;

    /// <summary>
    /// Chosen on entering AttackAttempt with Random.Range(1, 5); the integer overload excludes its
    /// maximum, so the value is 1, 2, 3 or 4, and it stays until the next attack attempt.
    /// </summary>
    public int AttackDirection;

    /// <summary>
    /// When true, OnEnter and OnExit do nothing, and OnUpdate only advances InternalTimer, so no
    /// timed state requests Armed.
    /// </summary>
    public bool IgnoreStates = false;

    /// <summary>
    /// Seconds since the last OnEnter run with IgnoreStates false; while IgnoreStates is true it is
    /// not reset but keeps growing.
    /// </summary>
    public float InternalTimer;
	/// <summary>
	/// Read only by the Staggered wait in OnUpdate, so its value at that time is the stagger length
	/// in seconds.
	/// </summary>
	public float TargetTimer;

    public void OnEnter()
    {
        if (!IgnoreStates)
        {

            // Resetting here makes the Arming, AttackRelease, Stunned, Staggered and Dead waits in
            // OnUpdate measure from this entry rather than from an earlier state.
            InternalTimer = 0;
            switch (controller.CurrentActivityStateType)
            {
                case CharacterStateType.Interruptable:

                    // Kneeling, Sitting and LieDown are each sent as a different number and refire
                    // the sitting trigger; for example Sitting sends 30 rather than its own enum
                    // value.
                    if (controller.ActionType == CharacterInterruptableActivityType.Kneeling)
                    {

                        controller.SetActionType(32);
                        controller.Animator.SetTrigger("PlaySittingState");
                    }
                    else if (controller.ActionType == CharacterInterruptableActivityType.Sitting)
                    {

                        controller.SetActionType(30);
                        controller.Animator.SetTrigger("PlaySittingState");
                    }
                    else if (controller.ActionType == CharacterInterruptableActivityType.LieDown)
                    {

                        controller.SetActionType(31);
                        controller.Animator.SetTrigger("PlaySittingState");
                    }
                    else
                    {
                        // Any other action type is passed on unchanged as its integer value, so
                        // the enum's order decides the number the controller receives.
                        controller.SetActionType((int)controller.ActionType);
                    }
                    break;
                case CharacterStateType.Stunned:
                    // IsStunned stays true until OnExit clears it; layers 1 and 2 get target
                    // weight 0 here.
                    controller.Animator.SetBool("IsStunned", true);
                    controller.SetTargetLayerWeight(1, 0, 5, false);
                    controller.SetTargetLayerWeight(2, 0, 5, false);
                    break;
                case CharacterStateType.Staggered:
                    controller.Animator.SetBool("IsStaggered", true);
                    controller.SetTargetLayerWeight(1, 1, 5, false);
                    // Random.Range(1, 4) on integers yields 1, 2 or 3.
                    controller.Animator.SetInteger("StaggerVersion", Random.Range(1, 4));
                    break;
                case CharacterStateType.Emotion:

                    // A received emotion takes priority over the current ActionType.
                    if (controller.ReceivedEmotion != CharacterEmotionActivityType.NONE)
                    {
                        controller.SetActionType((int)controller.ReceivedEmotion);
                        // Only emotions strictly between Unhappy and BellyDanceA in enum order use the
                        // sitting trigger, so reordering the enum changes which emotions play
                        // seated.
                        if (controller.ReceivedEmotion > CharacterEmotionActivityType.Unhappy && controller.ReceivedEmotion < CharacterEmotionActivityType.BellyDanceA)
                        {
                            controller.Animator.SetTrigger("PlaySittingState");
                        }
                    }
                    else if (controller.ActionType == CharacterInterruptableActivityType.Complaining)
                    {
                        controller.SetActionType(37);
                    }
                    else
                    {
                        controller.SetActionType(32);
                        controller.Animator.SetTrigger("PlaySittingState");
                    }

                    break;
                case CharacterStateType.Disarmed:
                    // For non-humans nothing is set here, but the VisibleEquipment hook below
                    // still runs.
                    if (controller.IsItHuman)
                    {
                        // Complaining keeps a distinct action number (34); every other action type
                        // resets to 0.
                        if (controller.ActionType == CharacterInterruptableActivityType.Complaining)
                        {
                            controller.SetActionType(34);
                        }
                        else
                        {
                            controller.SetActionType(0);
                        }

                        controller.SetTargetLayerWeight(2, 0, 5, false);
                        controller.SetTargetLayerWeight(1, 0, 5, false);
                        controller.Animator.SetBool("IsArmed", false);
                    }
                    break;
                case CharacterStateType.Armed:
                    controller.Animator.SetBool("IsArmed", true);
                    // The Armed integer moves through 0 here, 1 on AttackAttempt and 4 on
                    // AttackRelease.
                    controller.Animator.SetInteger("Armed", 0);
                    controller.SetTargetLayerWeight(1, 1f, 5f, true);
                    controller.SetTargetLayerWeight(2, 1f, 5f, true);
                    // A bitwise test: any SHIELDUSER bit set in AnimatorWeaponType makes
                    // IsHoldingShield true.
                    controller.Animator.SetBool("IsHoldingShield", (controller.AnimatorWeaponType & AnimatorWeaponType.SHIELDUSER) != 0);
                    break;
                case CharacterStateType.AttackAttempt:

                    controller.SetTargetLayerWeight(2, 0f, 5f, false);
                    controller.SetTargetLayerWeight(1, 1f, 25f, false);
                    AttackDirection = Random.Range(1, 5);
                    controller.TargetAnimSpeed = 1;

                    controller.Animator.SetInteger("Armed", 1);
                    controller.Animator.SetTrigger("Attack");

                    // CombatParticipant is dereferenced without a check, so it must exist whenever
                    // an attack attempt is entered.
                    controller.Animator.SetBool("isAltAttack", controller.CombatParticipant.usingAltAttack);
                    controller.Animator.SetInteger("AttackDirection", AttackDirection);

                    break;
                case CharacterStateType.AttackRelease:
                    controller.SetTargetLayerWeight(1, 1f, 5f, false);
                    controller.SetTargetLayerWeight(2, 0f, 15f, false);
                    controller.TargetAnimSpeed = 1;
                    controller.Animator.SetInteger("Armed", 4);
                    // Both sounds fire once on entry; OnUpdate plays nothing for AttackRelease.
                    controller.MobFxManager.MobAttackSound();
                    controller.MobFxManager.attackSwingSoundEvent(1);

                    break;
                case CharacterStateType.Arming:
                    controller.Animator.SetBool("IsArmed", true);
                    controller.Animator.SetBool("IsHoldingShield", (controller.AnimatorWeaponType & AnimatorWeaponType.SHIELDUSER) != 0);
                    controller.SetTargetLayerWeight(1, 0f, 5f, true);
                    // Arming is left by the timer in OnUpdate, which requests Armed once more than
                    // 2 seconds have passed.
                    controller.SetTargetLayerWeight(2, 0f, 100f, true);

                    controller.ToPoseRight();
                    break;
                case CharacterStateType.BlockHold:
                    controller.Animator.SetBool("IsBlocking", true);
                    controller.TargetAnimSpeed = 1;
                    // Blocking targets a partial weight of 0.5 on layer 2; IsBlocking is cleared
                    // when BlockHold is exited.
                    controller.SetTargetLayerWeight(2, .5f, 2f, false);
                    controller.SetTargetLayerWeight(1, 1f, 3f, false);

                    break;
                case CharacterStateType.Dead:
                    int i = 0;
                    // The current Number parameter picks the DeathStatus range; with the integer
                    // max excluded, 0 gives 1 to 6, 1 gives 7 or 8, 2 gives 9 to 11, 3 gives 12 to
                    // 14, and any other value gives 1 to 12.
                    int currentAnimationType = controller.Animator.GetInteger("Number");
                    if (currentAnimationType == 0)
                    {
                        i = Random.Range(1, 7);
                    }
                    else if (currentAnimationType == 1)
                    {
                        i = Random.Range(7, 9);
                    }
                    else if (currentAnimationType == 2)
                    {
                        i = Random.Range(9, 12);
                    }
                    else if (currentAnimationType == 3)
                    {
                        i = Random.Range(12, 15);
                    }
                    else
                    {
                        i = Random.Range(1, 13);
                    }
                    controller.Animator.SetFloat("DeathStatus", i);
                    // Animator.Play switches at once without a transition: layers 0 and 2 jump to
                    // Death and layer 1 to Idle.
                    controller.Animator.Play("Death", 0);
                    controller.Animator.Play("Death", 2);
                    controller.Animator.Play("Idle", 1);
                    controller.Animator.SetBool("IsFullBodyStaggered", false);
                    break;
                default:
                    break;
            }
            // Equipment is told after the animator setup and receives the state just entered.
            if (controller.VisibleEquipment != null)
            {
                controller.VisibleEquipment.OnStateEnter(controller.CurrentActivityStateType, controller);
            }
        }
    }

    public void OnUpdate()
    {
        // The timer advances before the IgnoreStates check, so it runs even while states are
        // ignored.
        InternalTimer += Time.deltaTime;
        if (!IgnoreStates)
        {

            switch (controller.CurrentActivityStateType)
            {

                case CharacterStateType.Interruptable:

                    // Interruptable has no timed exit; it only holds layers 1 to 3 at target
                    // weight 0 each frame.
                    controller.SetTargetLayerWeight(1, 0f, 5f, false);
                    controller.SetTargetLayerWeight(2, 0f, 5f, false);
                    controller.SetTargetLayerWeight(3, 0f, 5f, false);
                    break;
                case CharacterStateType.Arming:

                    // Example: with roughly 0.02 seconds per frame, Armed is first requested on
                    // about the 101st frame after entry; the request repeats each frame until the
                    // state changes.
                    if (InternalTimer > 2)
                    {

                        controller.RequestActivityState(CharacterStateType.Armed);
                    }
                    break;
                case CharacterStateType.Armed:
                    // This return also skips the VisibleEquipment update hook for that frame, not
                    // just the layer targets.
                    if ((controller.CurrentMovementStateType & CharacterStateType.MovementEmotion) != 0)
                        return;

                    controller.SetTargetLayerWeight(1, 1f, 5f, false);
                    controller.SetTargetLayerWeight(2, 1f, 5f, false);
                    // Layer 3 is raised only while Armed and lowered only in Disarmed and
                    // Interruptable.
                    controller.SetTargetLayerWeight(3, 1f, 2f, true);
                    break;
                case CharacterStateType.Disarmed:

                    controller.SetTargetLayerWeight(3, 0f, 2f, false);
                    break;

                case CharacterStateType.AttackRelease:

                    controller.SetTargetLayerWeight(1, 1f, 15f, false);
                    controller.SetTargetLayerWeight(2, 0f, 15f, false);
                    // An attack release lasts just over half a second before Armed is requested.
                    if (InternalTimer > .5f)
                    {

                        controller.RequestActivityState(CharacterStateType.Armed);
                    }
                    break;
                case CharacterStateType.Stunned:

                    if (InternalTimer > 1f)
                    {

                        controller.RequestActivityState(CharacterStateType.Armed);
                    }
                    break;
                case CharacterStateType.Staggered:

                    // If TargetTimer is 0, the first frame with a positive deltaTime already
                    // requests Armed.
                    if (InternalTimer > TargetTimer)
                    {

                        controller.RequestActivityState(CharacterStateType.Armed);
                    }
                    break;
                case CharacterStateType.Dead:

                    // After more than 5 seconds dead, both the Animator and the controller
                    // component are disabled.
                    if (InternalTimer > 5)
                    {
                        controller.Animator.enabled = false;
                        controller.enabled = false;
                    }
                    break;
                default: break;

            }

            if (controller.VisibleEquipment != null)
            {
                controller.VisibleEquipment.OnStateUpdate(controller.CurrentActivityStateType, controller);
            }
        }


    }
    public void OnExit()
    {

        if (!IgnoreStates)
        {

            // Cleanup follows LastActivityStateType, so it acts on whatever state that field names
            // when OnExit is called, not on the current one.
            switch (controller.LastActivityStateType)
            {
                case CharacterStateType.Interruptable:

                    // Every Interruptable exit resets the action type to 0; only humans also get
                    // layers 1 and 2 targeted to 0.
                    controller.SetActionType(0);
                    if (controller.IsItHuman)
                    {
                        controller.SetTargetLayerWeight(2, 0, 5, false);
                        controller.SetTargetLayerWeight(1, 0, 5, false);
                    }
                    break;
                case CharacterStateType.Stunned:
                    // Clears the flag set on entering Stunned; Staggered and BlockHold below clear
                    // their own entry flags the same way.
                    controller.Animator.SetBool("IsStunned", false);
                    break;
                case CharacterStateType.AttackRelease:

                    break;
                case CharacterStateType.Staggered:
                    controller.Animator.SetBool("IsStaggered", false);
                    break;
                case CharacterStateType.Emotion:

                    break;
                case CharacterStateType.Disarmed:

                    break;
                case CharacterStateType.Armed:


                    break;
                case CharacterStateType.AttackAttempt:

                    break;
                case CharacterStateType.Arming:
                    break;
                case CharacterStateType.Dead:

                    // Resetting to 0 means the next death always writes a fresh value, since the
                    // Dead entry never picks 0.
                    controller.Animator.SetFloat("DeathStatus", 0f);
                    break;
                case CharacterStateType.BlockHold:
                    controller.Animator.SetBool("IsBlocking", false);
                    break;
                default:
                    break;

            }
            // The exit hook receives the same state used for the cleanup above.
            if (controller.VisibleEquipment != null)
            {
                controller.VisibleEquipment.OnStateExit(controller.LastActivityStateType, controller);
            }
        }
    }

}
