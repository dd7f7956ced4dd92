/*
 * Drives a character's Unity Animator from two state machines, eased movement inputs and the
 * equipped weapon. Other code requests a movement or activity state, and Update applies it: it
 * calls OnExit and then OnEnter on the matching machine, ticks both machines, pushes flags, layer
 * weights and blend parameters, and clears hit triggers that have gone stale. The Renderer's
 * visibility switches the Animator's event firing on or off and gates the weapon-tip tracking in
 * LateUpdate. Weapon changes arrive through the equipment's OnWeaponChanged event, which is
 * subscribed in OnEnable; the handler picks a runtime animator controller for the new weapon and
 * swaps it in.
 */
using System;
using UnityEngine;

public class MecanimController : MonoBehaviour, IEquipmentUser
{
    /// <summary>
    /// Backing field for CurrentMovementStateType. Update compares it with LastMovementStateType to
    /// tell when a requested movement state has not been entered yet.
    /// </summary>
    private CharacterStateType currentMovementStateType_;
    public bool DebugMode;
    public StoppingDistanceType StoppingDistanceType;
    public bool DebugSwitchToRunning;
    public bool DebugSwitchToWalking;
    public bool DebugSwitchToIdle;
    public bool DebugWoundCharacter;
    public Animator Animator;
    public Renderer Renderer;
    public bool IsVisibleDebug;
    public GameObject AttackBone;
    /// <summary>
    /// Per-frame displacement of the estimated weapon tip, written in LateUpdate. It is not divided
    /// by time, so its length depends on frame rate.
    /// </summary>
    public Vector3 WeaponPointSpeedVector;
    /// <summary>
    /// Tip position from the last frame in which the renderer was visible. While the character is
    /// hidden this is not updated, so the first visible frame's delta spans the whole gap.
    /// </summary>
    private Vector3 _previousWeaponPointPos;
    private Vector3 _weaponPointPos;
    public bool IgnoreLayerWeights;
    public bool IsOnLadder;
    public bool IsItEnemy;
    public bool IsItDog;
    public bool DogAggro;
    public CharacterEquipmentOld Equipment;
    public CharacterEquipment VisibleEquipment;
    public BloodSystem BloodSystem;
    public GameObject WalkAngle;
    public GameObject WalkAngleReference;
    private CharacterStateType _currentActivityStateType;
    public MovementStateMachine MovementStateMachine;
    public ActivityStateMachine ActivityStateMachine;
    public float CurrentRff;
    public float TargetRff;
    /// <summary>
    /// The 999 start value differs from the default target of 0. This makes the first human pass of
    /// CheckMovementInputs write RotationAngle once.
    /// </summary>
    public float CurrentAnimatorRotation = 999f;
    public float TargetAnimatorRotation;
    private float _inputHorizontal;
    private float _inputVertical;
    private float _hSpeed;
    private float _vSpeed;
    private float _mSpeed;
    private float _rffSpeed;
    private float _bendSpeed;
    private float _rffAngle;
    private float _setRotation;
    public float StaggerBlock { get; private set; }
    private float _walkStopAngle;
    /// <summary>
    /// Last RFF value sent to the Animator. The 999 start forces the first SmoothDamp result to be
    /// sent.
    /// </summary>
    private float _setRFF = 999f;
    /// <summary>
    /// Last bend value sent to the Animator. The 999 start forces the first send, in the same way
    /// as _setRFF.
    /// </summary>
    private float _setBendAngle = 999f;
    /// <summary>
    /// Overwritten on every initialised CheckMovementInputs call, with 1 s while Idle or 0.3 s
    /// otherwise, so this start value is only a placeholder.
    /// </summary>
    private float _lerpingTime = 0.15f;
    /// <summary>
    /// Target weights for Animator layers 1 to 4. SetLayerWeights eases the cached current weights
    /// below toward these.
    /// </summary>
    private float _targetLayersOneWeight = 1f;
    private float _targetLayersTwoWeight = 1f;
    private float _targetLayersThreeWeight = 1f;
    private float _targetLayersFourWeight = 1f;
    /// <summary>
    /// Cached current layer weights. The 999 value can never lie within 0.01 of a target in 0..1,
    /// so the next SetLayerWeights pass always runs for each layer. OnEnable resets them to 999 for
    /// the same reason.
    /// </summary>
    private float _currentLayersOneWeight = 999f;
    private float _currentLayersTwoWeight = 999f;
    private float _currentLayersThreeWeight = 999f;
    private float _currentLayersFourWeight = 999f;
    /// <summary>
    /// Per-layer easing rates. SetLayerWeights multiplies each rate by Time.deltaTime to get the
    /// Lerp fraction, so higher values converge faster.
    /// </summary>
    private float _targetDumpingLayerOneWeight = 1f;
    private float _targetDumpingLayerTwoWeight = 1f;
    private float _targetDumpingLayerThreeWeight = 1f;
    private float _targetDumpingLayerFourWeight = 1f;
    /// <summary>
    /// Requested pose side. SwitchPoses copies it into _currentPoseRight and the IsRightPose bool
    /// only once the Animator's CanSwitch curve exceeds 0.2.
    /// </summary>
    public bool TargetPoseRight;
    private bool _currentPoseRight;
    public CharacterStateType CurrentMovementStateType
    {
        get
        {
            return this.currentMovementStateType_;
        }

        set
        {
            this.currentMovementStateType_ = value;
        }
    }

    public CharacterStateType LastMovementStateType { get; private set; }

    /// <summary>
    /// Activity state requested for the next Update. Writing it directly bypasses the Dead guard in
    /// RequestActivityState.
    /// </summary>
    public CharacterStateType CurrentActivityStateType
    {
        get
        {
            return this._currentActivityStateType;
        }

        set
        {
            if (this._currentActivityStateType != value)
            {
                this._currentActivityStateType = value;
            }
        }
    }

    public CharacterStateType LastActivityStateType { get; private set; }

    public float AttackCooldown { get; private set; }

    public float AnimSpeedModifier { get; private set; }

    public float TargetAnimSpeed { get; set; }

    public float CurrentMotion { get; private set; }

    public float CurrentVertical { get; private set; }

    public float CurrentHorizontal { get; private set; }

    public CharacterEmotionActivityType ReceivedEmotion { get; set; }

    /// <summary>
    /// The state request is dropped while the activity state is Dead, but ActionType is stored
    /// either way.
    /// </summary>
    public void SetActivityStateWithActionType(CharacterInterruptableActivityType receivedActionType, CharacterStateType newStateType = CharacterStateType.Interruptable)
    {
        this.RequestActivityState(newStateType);
        this.ActionType = receivedActionType;
    }

    /// <summary>
    /// Writes the Animator's ActionType integer directly. It does not touch the ActionType field
    /// that MyType returns.
    /// </summary>
    public void SetActionType(int targetType)
    {
        this.Animator.SetInteger("ActionType", targetType);
    }

    public CharacterInterruptableActivityType MyType
    {
        get
        {
            return this.ActionType;
        }
    }

    /// <summary>
    /// Same pattern as SetActivityStateWithActionType: the emotion is stored even when the Dead
    /// guard rejects the state change.
    /// </summary>
    public void SetEmoticonWithEmoctionActivityType(CharacterEmotionActivityType receivedActionType, CharacterStateType newStateType = CharacterStateType.Emotion)
    {
        this.RequestActivityState(newStateType);
        this.ReceivedEmotion = receivedActionType;
    }

    /// <summary>
    /// Start value, target and elapsed time of the current Horizontal ease, which
    /// CheckMovementInputs advances.
    /// </summary>
    private float _sHorizontal;

    private float _tHorizontal;

    private float _timeHorizontal;

    public float TargetHorizontal
    {
        get
        {
            return this._tHorizontal;
        }

        set
        {
            // A new target restarts the ease from the value currently shown, so the motion stays
            // continuous. For example, with CurrentHorizontal at 0.4, setting 1 eases from 0.4 to
            // 1 over 0.3 s outside Idle. Changes of 0.0001 or less are ignored and do not restart
            // the timer.
            if (Mathf.Abs(this._tHorizontal - value) > 0.0001f)
            {
                this._tHorizontal = value;
                this._sHorizontal = this.CurrentHorizontal;
                this._timeHorizontal = 0f;
            }
        }
    }

    private float _sVertical;

    private float _tVertical;

    private float _timeVertical;

    public float TargetVertical
    {
        get
        {
            return this._tVertical;
        }

        set
        {
            // Same restart rule as TargetHorizontal, applied to the Vertical ease.
            if (Mathf.Abs(this._tVertical - value) > 0.0001f)
            {
                this._tVertical = value;
                this._sVertical = this.CurrentVertical;
                this._timeVertical = 0f;
            }
        }
    }

    private float _sMotion;

    private float _tMotion;

    private float _timeMotion;

    public float TargetMotion
    {
        get
        {
            return this._tMotion;
        }

        set
        {
            // Same restart rule again, for the Motion ease. Motion is eased for every character,
            // not only humans.
            if (Mathf.Abs(this._tMotion - value) > 0.0001f)
            {
                this._tMotion = value;
                this._sMotion = this.CurrentMotion;
                this._timeMotion = 0f;
            }
        }
    }

    /// <summary>
    /// Resetting the cached weights to 999 makes SetLayerWeights push all four layers again after
    /// re-enabling. Both state machines are entered for their current states before the
    /// weapon-change handler is attached.
    /// </summary>
    private void OnEnable()
    {
        this._currentLayersOneWeight = 999f;
        this._currentLayersTwoWeight = 999f;
        this._currentLayersThreeWeight = 999f;
        this._currentLayersFourWeight = 999f;
        this.MovementStateMachine.OnEnter();
        this.ActivityStateMachine.OnEnter();
        // Falls back to the visible equipment held by the CharacterEquipmentOld component when
        // none was assigned directly.
        if (this.VisibleEquipment == null && this.Equipment != null)
        {
            this.VisibleEquipment = this.Equipment.VisibleEquipment;
        }

        if (this.VisibleEquipment != null)
        {
            this.VisibleEquipment.OnWeaponChanged += this.ChangeWeapon;
        }
    }

    /// <summary>
    /// Detaches exactly the handler that OnEnable attached. Without this, a disabled controller
    /// would still react to weapon changes.
    /// </summary>
    private void OnDisable()
    {
        if (this.VisibleEquipment != null)
        {
            this.VisibleEquipment.OnWeaponChanged -= this.ChangeWeapon;
        }
    }

    /// <summary>
    /// Fixed at true, so the Unarmed early return in AnimatorWeaponTypeFromWeaponType is never
    /// taken.
    /// </summary>
    public bool ShouldBeArmed
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Only records the request. Update performs the OnExit and OnEnter switch on the next frame,
    /// so several requests within one frame collapse to the last one.
    /// </summary>
    public void RequestMovementState(CharacterStateType requestedState)
    {
        if (this.CurrentMovementStateType != requestedState)
        {
            this.CurrentMovementStateType = requestedState;
        }
    }

    public void RequestActivityState(CharacterStateType requestedState)
    {
        // Dead cannot be left through this method, so requests made after death are ignored.
        if (this.CurrentActivityStateType != requestedState && this.CurrentActivityStateType != CharacterStateType.Dead)
        {
            this.CurrentActivityStateType = requestedState;
        }
    }

    public void ReceiveHitAnimation()
    {
        // Fades layer 4 toward 0.65. Once it comes within 0.1 of that target, SetLayerWeights
        // resets the target to 0, which gives a brief fade in and out. Random.Range with integers
        // excludes the maximum, so HeadHitType is 1, 2 or 3.
        this.SetTargetLayerWeight(4, 0.65f, 1f, false);
        this.TriggerOnIsStruckOnlyHead(this.Animator);
        this.Animator.SetInteger("HeadHitType", UnityEngine.Random.Range(1, 4));
    }

    /// <summary>
    /// Estimates the weapon tip as 80% of the blade length along the attack bone's forward axis,
    /// using 5 when no weapon prefab is equipped. For example, a blade length of 2 puts the tip 1.6
    /// units ahead of the bone. The work is skipped while the renderer is not visible.
    /// </summary>
    private void LateUpdate()
    {
        if (this.Equipment != null && this.AttackBone != null && this.RendererCheck())
        {
            EquipmentPrefab equipmentPrefab = this.Equipment.VisibleEquipment.Weapon;
            float bladeLength = (!(equipmentPrefab != null)) ? 5f : equipmentPrefab.BladeLength;
            this._weaponPointPos = this.AttackBone.transform.position + this.AttackBone.transform.forward * bladeLength * 0.8f;
            this.WeaponPointSpeedVector = this._weaponPointPos - this._previousWeaponPointPos;
            this._previousWeaponPointPos = this._weaponPointPos;
        }
    }

    private void Update()
    {
        // OnExit runs while LastMovementStateType still holds the old state and OnEnter runs after
        // it holds the new one. Both happen before OnUpdate, so the new state is ticked in the
        // same frame.
        if (this.CurrentMovementStateType != this.LastMovementStateType)
        {
            this.MovementStateMachine.OnExit();
            this.LastMovementStateType = this.CurrentMovementStateType;
            this.MovementStateMachine.OnEnter();
        }

        if (this.CurrentActivityStateType != this.LastActivityStateType)
        {
            this.ActivityStateMachine.OnExit();
            this.LastActivityStateType = this.CurrentActivityStateType;
            this.ActivityStateMachine.OnEnter();
        }

        this.MovementStateMachine.OnUpdate();
        this.ActivityStateMachine.OnUpdate();
        // Flags, poses and layer weights are only written while the Animator component is active
        // and enabled.
        if (this.Animator.isActiveAndEnabled)
        {
            this.SetAnimatorFlags();
        }

        // Animation events fire only while the renderer is visible, or when no renderer is
        // assigned. The event handlers below are therefore not called for off-screen characters.
        if (this.RendererCheck() != this.Animator.fireEvents)
        {
            this.Animator.fireEvents = this.RendererCheck();
        }

        // Easing, trigger expiry and the speed sample run after the state machines, so they see
        // the targets set during OnUpdate in the same frame.
        this.CheckMovementInputs();
        this.CheckTriggerTimers(this.Animator);
        this.CalculateSpeed();
    }

    public void SetInitStates()
    {
        this.RequestActivityState(CharacterStateType.Disarmed);
    }

    /// <summary>
    /// Setting both the current and last fields to Dead means Update sees no change and will not
    /// call OnExit or OnEnter. ActivityStateMachine.OnEnter is called here once instead. Death is
    /// started at 95% of its normalized time on layers 0 and 2, so the pose lands almost at the
    /// clip's end.
    /// </summary>
    public void SetInstantDeadAndDisableAnimator()
    {
        this.CurrentActivityStateType = CharacterStateType.Dead;
        this.CurrentMovementStateType = CharacterStateType.Dead;
        this.LastActivityStateType = CharacterStateType.Dead;
        this.LastMovementStateType = CharacterStateType.Dead;
        this.ActivityStateMachine.OnEnter();
        this.Animator.Play("Death", 0, 0.95f);
        this.Animator.Play("Death", 2, 0.95f);
        this.ActivityStateMachine.InternalTimer = 4.8f;
    }

    /// <summary>
    /// A missing renderer counts as visible. The result is also stored in IsVisibleDebug as a side
    /// effect.
    /// </summary>
    private bool RendererCheck()
    {
        this.IsVisibleDebug = (this.Renderer == null || (this.Renderer != null && this.Renderer.isVisible));
        return this.IsVisibleDebug;
    }

    /// <summary>
    /// Adds the velocity and angularVelocity vectors before taking the length. For example, a
    /// velocity of (3,0,4) with no rotation gives 5, and an enemy's value is scaled by 0.96 to 4.8.
    /// </summary>
    private void CalculateSpeed()
    {
        if (this.IsItEnemy)
        {
            this.SpeedFromAnimator = ((this.Animator.velocity + this.Animator.angularVelocity) * 0.96f).magnitude;
        }
        else
        {
            this.SpeedFromAnimator = (this.Animator.velocity + this.Animator.angularVelocity).magnitude;
        }
    }

    public float SpeedFromAnimator;

    private void CheckMovementInputs()
    {
        if (this.Animator.enabled && this.Animator.isInitialized)
        {
            // Idle eases over 1 s and every other movement state over 0.3 s. If this switches in
            // the middle of an ease, the fraction elapsed/_lerpingTime changes at once.
            if (this.CurrentMovementStateType == CharacterStateType.Idle)
            {
                this._lerpingTime = 1f;
            }
            else
            {
                this._lerpingTime = 0.3f;
            }

            // Each frame adds deltaTime and lerps from the start value. With a 0.3 s ease and 0.1
            // s frames, going from 0 to 1 gives 0.333, 0.667 and then 1. Mathf.Lerp clamps the
            // fraction to 1, so the last step lands exactly on the target and stops the loop.
            if (Math.Abs(this.CurrentMotion - this.TargetMotion) > 0.0001f)
            {
                this.Animator.SetFloat("Motion", this.CurrentMotion);
                if (this._timeMotion < this._lerpingTime)
                {
                    this._timeMotion += Time.deltaTime;
                    this.CurrentMotion = Mathf.Lerp(this._sMotion, this._tMotion, this._timeMotion / this._lerpingTime);
                    this.Animator.SetFloat("Motion", this.CurrentMotion);
                }
            }

            // Horizontal, Vertical, RFF, BendAngle and RotationAngle are only driven for human
            // characters.
            if (this.IsItHuman)
            {
                if (Math.Abs(this.CurrentHorizontal - this.TargetHorizontal) > 0.0001f && this._timeHorizontal < this._lerpingTime)
                {
                    this._timeHorizontal += Time.deltaTime;
                    this.CurrentHorizontal = Mathf.Lerp(this._sHorizontal, this._tHorizontal, this._timeHorizontal / this._lerpingTime);
                    this.Animator.SetFloat("Horizontal", this.CurrentHorizontal);
                }

                if (Math.Abs(this.CurrentVertical - this.TargetVertical) > 0.0001f && this._timeVertical < this._lerpingTime)
                {
                    this._timeVertical += Time.deltaTime;
                    this.CurrentVertical = Mathf.Lerp(this._sVertical, this._tVertical, this._timeVertical / this._lerpingTime);
                    this.Animator.SetFloat("Vertical", this.CurrentVertical);
                }

                // RFF follows TargetRff with SmoothDamp over 0.3 s. It is sent only when it
                // differs by more than 0.0001 from the last value sent, which avoids redundant
                // Animator writes.
                this.CurrentRff = Mathf.SmoothDamp(this.CurrentRff, this.TargetRff, ref this._rffSpeed, 0.3f);
                if (Math.Abs(this.CurrentRff - this._setRFF) > 0.0001f)
                {
                    this.Animator.SetFloat("RFF", this.CurrentRff);
                    this._setRFF = this.CurrentRff;
                }

                this.CurrentBend = Mathf.SmoothDamp(this.CurrentBend, this.TargetBend, ref this._bendSpeed, 0.3f);
                if (Math.Abs(this.CurrentBend - this._setBendAngle) > 0.0001f)
                {
                    // Only the value sent is clamped to the range -30 to 90. CurrentBend itself
                    // stays unclamped, so it may keep moving outside that range.
                    this.Animator.SetFloat("BendAngle", Mathf.Clamp(this.CurrentBend, -30f, 90f));
                    this._setBendAngle = this.CurrentBend;
                }

                if (Math.Abs(this.CurrentAnimatorRotation - this.TargetAnimatorRotation) > 0.0001f)
                {
                    // Sends the target and then copies CurrentAnimatorRotation into
                    // TargetAnimatorRotation. A target set from outside is therefore sent once,
                    // and again only when it is set to a value different from
                    // CurrentAnimatorRotation.
                    this.Animator.SetFloat("RotationAngle", this.TargetAnimatorRotation);
                    this.TargetAnimatorRotation = this.CurrentAnimatorRotation;
                }
            }
        }
    }

    private void SetAnimatorFlags()
    {
        // Walk-stop angle and speeding-up flags come from the targets, then poses and layer
        // weights are updated, then the foot order is checked.
        this.SetWalkStopAngle();
        this.SetAdditionalAnimatorFlags();
        this.SwitchPoses();
        this.SetLayerWeights();
        this.CheckFootPlacement();
    }

    public void CheckFootPlacement()
    {
        Vector3 leftFootPosition = this.LeftFoot.position;
        Vector3 rightFootPosition = this.RightFoot.position;
        // IsRU is true when the left foot is not above the right one, and equal heights count as
        // true. The Animator bool is written only when this flips.
        bool isRu = !(leftFootPosition.y > rightFootPosition.y);
        if (this._currentIsRu != isRu)
        {
            // The cached value updates even when IgnoreLayerWeights suppresses the write, so
            // clearing that flag later sends nothing until the feet swap again.
            this._currentIsRu = isRu;
            if (!this.IgnoreLayerWeights)
            {
                this.Animator.SetBool("IsRU", isRu);
            }
        }
    }

    /// <summary>
    /// Maps the target input to one of eight directions, with a dead zone of ±0.1 on each axis. For
    /// example, a vertical of 0.5 with a horizontal of -0.5 gives -30, and a vertical of -0.5 with
    /// a horizontal of 0 gives 180. When both axes lie inside the dead zone the previous angle is
    /// kept, and the damped SetFloat then eases the parameter toward it over 0.2 s.
    /// </summary>
    private void SetWalkStopAngle()
    {
        if (!this.IgnoreLayerWeights)
        {
            if (this.TargetVertical > 0.1f)
            {
                if (this.TargetHorizontal > 0.1f)
                {
                    this._walkStopAngle = 30f;
                }
                else if (this.TargetHorizontal < -0.1f)
                {
                    this._walkStopAngle = -30f;
                }
                else
                {
                    this._walkStopAngle = 0f;
                }
            }
            else if (this.TargetVertical < -0.1f)
            {
                if (this.TargetHorizontal > 0.1f)
                {
                    this._walkStopAngle = 150f;
                }
                else if (this.TargetHorizontal < -0.1f)
                {
                    this._walkStopAngle = -150f;
                }
                else
                {
                    this._walkStopAngle = 180f;
                }
            }
            else if (this.TargetHorizontal > 0.1f)
            {
                this._walkStopAngle = 90f;
            }
            else if (this.TargetHorizontal < -0.1f)
            {
                this._walkStopAngle = -90f;
            }

            this.Animator.SetFloat("WalkStopAngle", this._walkStopAngle, 0.2f, Time.deltaTime);
        }
    }

    /// <summary>
    /// The integer Random.Range excludes its maximum, so each +1 makes the upper count inclusive:
    /// for example, a count of 3 yields 0 to 3. ActionType 34 is checked first and takes priority
    /// over the idle type.
    /// </summary>
    public void CastRandomAnim()
    {
        if (this.Animator.GetInteger("ActionType") == 34)
        {
            this.TargetRandomAnim = UnityEngine.Random.Range(0, ControllerConstants.RandomSittingAnimCount + 1);
        }
        else if (this.IdleAnimationType == IdleAnimationType.Normal)
        {
            this.TargetRandomAnim = UnityEngine.Random.Range(0, ControllerConstants.RandomIddleCount + 1);
        }
        else if (this.IdleAnimationType == global::IdleAnimationType.Drunk)
        {
            this.TargetRandomAnim = UnityEngine.Random.Range(ControllerConstants.RandomIddleDrunardCountStart, ControllerConstants.RandomIddleDrunardCountEnd + 1);
        }
        else if (this.IdleAnimationType == global::IdleAnimationType.Minimal)
        {
            this.TargetRandomAnim = UnityEngine.Random.Range(0, ControllerConstants.RandomIddleMinimalCountEnd + 1);
        }
    }

    public IdleAnimationType IdleAnimationType;

    public void setWalkAngleReferenceRotation(bool isRightPose)
    {
    }

    public float CurrentBend;

    public float TargetBend;

    public Transform LeftFoot;

    public Transform RightFoot;

    private bool _currentIsRu;

    /// <summary>
    /// Reads TargetMotion rather than the eased CurrentMotion. These flags therefore switch on the
    /// same frame the target changes, while the Motion parameter is still easing.
    /// </summary>
    private void SetAdditionalAnimatorFlags()
    {
        if (!this.IgnoreLayerWeights)
        {
            if (this.TargetMotion > 0.01f)
            {
                this.Animator.SetBool("CharacterIsSpeedingUp", true);
                this.Animator.SetFloat("InputMagnitude", 1f);
            }
            else
            {
                this.Animator.SetBool("CharacterIsSpeedingUp", false);
                this.Animator.SetFloat("InputMagnitude", 0f);
            }
        }
    }

    /// <summary>
    /// Pose changes wait until the CanSwitch curve exceeds 0.2. When both the current and the
    /// target pose are left, the target adopts the Animator's IsRightPose bool, so a pose switched
    /// inside the Animator is picked up and synced into _currentPoseRight on a later frame.
    /// </summary>
    public void SwitchPoses()
    {
        if (!this.IgnoreLayerWeights)
        {
            if (this._currentPoseRight && !this.TargetPoseRight)
            {
                if (this.Animator.GetFloat("CanSwitch") > 0.2f)
                {
                    this.Animator.SetBool("IsRightPose", false);
                    this.setWalkAngleReferenceRotation(false);
                    this._currentPoseRight = false;
                }
            }
            else if (!this._currentPoseRight && this.TargetPoseRight)
            {
                if (this.Animator.GetFloat("CanSwitch") > 0.2f)
                {
                    this.Animator.SetBool("IsRightPose", true);
                    this.setWalkAngleReferenceRotation(true);
                    this._currentPoseRight = true;
                }
            }
            else if (!this._currentPoseRight && !this.TargetPoseRight)
            {
                if (this.Animator.GetFloat("CanSwitch") > 0.2f)
                {
                    this.TargetPoseRight = this.Animator.GetBool("IsRightPose");
                }
            }
        }
    }

    public void ToPoseRight()
    {
        this.TargetPoseRight = true;
    }

    public void ToPoseLeft()
    {
        this.TargetPoseRight = false;
    }

    public void SetKickingFalse()
    {
        this.Animator.SetBool("IsKicking", false);
    }

    /// <summary>
    /// Only the two pose strings are handled. Any other text is logged and has no other effect.
    /// </summary>
    public void SendEvent(string text)
    {
        if (text == "toRightPose")
        {
            this.TargetPoseRight = true;
        }
        else if (text == "toLeftPose")
        {
            this.TargetPoseRight = false;
        }
        else
        {
            UnityEngine.Debug.Log("SendEvent with string received but cannot be processed " + text);
        }
    }

    /// <summary>
    /// Each layer eases from the Animator's actual weight, not the cached one, using the fraction
    /// deltaTime × rate. For example, going from 0 toward 0.65 at rate 1 with 0.02 s frames gives
    /// 0.013 after the first frame. A target of 0 snaps to exactly 0 once the weight is at or below
    /// 0.01. Layers whose cached weight is within 0.01 of the target are not touched.
    /// </summary>
    private void SetLayerWeights()
    {
        if (!this.IgnoreLayerWeights)
        {
            if (Math.Abs(this._currentLayersOneWeight - this._targetLayersOneWeight) > 0.01f)
            {
                this._currentLayersOneWeight = Mathf.Lerp(this.Animator.GetLayerWeight(1), this._targetLayersOneWeight, Time.deltaTime * this._targetDumpingLayerOneWeight);
                if (this._targetLayersOneWeight == 0f && this._currentLayersOneWeight <= 0.01f)
                {
                    this._currentLayersOneWeight = 0f;
                }

                this.Animator.SetLayerWeight(1, this._currentLayersOneWeight);
            }

            if (Math.Abs(this._currentLayersTwoWeight - this._targetLayersTwoWeight) > 0.01f)
            {
                this._currentLayersTwoWeight = Mathf.Lerp(this.Animator.GetLayerWeight(2), this._targetLayersTwoWeight, Time.deltaTime * this._targetDumpingLayerTwoWeight);
                if (this._targetLayersTwoWeight == 0f && this._currentLayersTwoWeight <= 0.01f)
                {
                    this._currentLayersTwoWeight = 0f;
                }

                this.Animator.SetLayerWeight(2, this._currentLayersTwoWeight);
            }

            if (Math.Abs(this._currentLayersThreeWeight - this._targetLayersThreeWeight) > 0.01f)
            {
                this._currentLayersThreeWeight = Mathf.Lerp(this.Animator.GetLayerWeight(3), this._targetLayersThreeWeight, Time.deltaTime * this._targetDumpingLayerThreeWeight);
                if (this._targetLayersThreeWeight == 0f && this._currentLayersThreeWeight <= 0.01f)
                {
                    this._currentLayersThreeWeight = 0f;
                }

                this.Animator.SetLayerWeight(3, this._currentLayersThreeWeight);
            }

            if (Math.Abs(this._currentLayersFourWeight - this._targetLayersFourWeight) > 0.01f)
            {
                this._currentLayersFourWeight = Mathf.Lerp(this.Animator.GetLayerWeight(4), this._targetLayersFourWeight, Time.deltaTime * this._targetDumpingLayerFourWeight);
                if (this._targetLayersFourWeight == 0f && this._currentLayersFourWeight <= 0.01f)
                {
                    this._currentLayersFourWeight = 0f;
                }

                this.Animator.SetLayerWeight(4, this._currentLayersFourWeight);
                // Once layer 4 comes within 0.1 of its target weight, its target is set back to 0,
                // so that layer fades in and then out again.
                if (Math.Abs(this._currentLayersFourWeight - this._targetLayersFourWeight) < 0.1f)
                {
                    this.SetTargetLayerWeight(4, 0f, 1f, false);
                }
            }
        }
    }

    /// <summary>
    /// Layer numbers outside 1 to 4 change no target. With immidietely set, only one
    /// SetLayerWeights step runs, so the weight moves by one Lerp fraction rather than jumping to
    /// the target.
    /// </summary>
    public void SetTargetLayerWeight(int LayerNumber, float LayerWeight, float LayerDumpingWeight, bool immidietely)
    {
        if (this.DebugMode)
        {
            Debug.Log("Setting layerweight " + LayerWeight + " for layernumber " + LayerNumber + " type " + this.CurrentActivityStateType);
        }

        if (LayerNumber == 1)
        {
            this._targetLayersOneWeight = LayerWeight;
            this._targetDumpingLayerOneWeight = LayerDumpingWeight;
        }
        else if (LayerNumber == 2)
        {
            this._targetLayersTwoWeight = LayerWeight;
            this._targetDumpingLayerTwoWeight = LayerDumpingWeight;
        }
        else if (LayerNumber == 3)
        {
            this._targetLayersThreeWeight = LayerWeight;
            this._targetDumpingLayerThreeWeight = LayerDumpingWeight;
        }
        else if (LayerNumber == 4)
        {
            this._targetLayersFourWeight = LayerWeight;
            this._targetDumpingLayerFourWeight = LayerDumpingWeight;
        }

        if (immidietely)
        {
            this.SetLayerWeights();
        }
    }

    /// <summary>
    /// An Animator trigger stays set until a transition consumes it. Each hit trigger is cleared
    /// here 0.5 s after being set, so an unconsumed one cannot fire a transition much later.
    /// </summary>
    public void CheckTriggerTimers(Animator animator)
    {
        if (this.TriggerImpact && (Time.time - this.TriggerImpactTime > 0.5f))
        {
            animator.ResetTrigger("Impact");
            this.TriggerImpact = false;
        }

        if (this.TriggerIsStruckOnlyHead && (Time.time - this.TriggerIsStruckOnlyHeadTime > 0.5f))
        {
            animator.ResetTrigger("IsStruckOnlyHead");
            this.TriggerIsStruckOnlyHead = false;
        }

        if (this.TriggerIsStruckWhileBlocking && (Time.time - this.TriggerIsStruckWhileBlockingTime > 0.5f))
        {
            animator.ResetTrigger("IsStruckWhileBlocking");
            this.TriggerIsStruckWhileBlocking = false;
        }

        if (this.TriggerIsStruck && (Time.time - this.TriggerIsStruckTime > 0.5f))
        {
            animator.ResetTrigger("IsStruck");
            this.TriggerIsStruck = false;
        }
    }

    /// <summary>
    /// Each TriggerOn method sets its Animator trigger and records Time.time. CheckTriggerTimers
    /// uses that time to expire the trigger.
    /// </summary>
    public void TriggerOnImpact(Animator animator)
    {
        animator.SetTrigger("Impact");
        this.TriggerImpactTime = Time.time;
        this.TriggerImpact = true;
    }

    public void TriggerOnIsStruck(Animator animator)
    {
        animator.SetTrigger("IsStruck");
        this.TriggerIsStruckTime = Time.time;
        this.TriggerIsStruck = true;
    }

    public void TriggerOnIsStruckOnlyHead(Animator animator)
    {
        animator.SetTrigger("IsStruckOnlyHead");
        this.TriggerIsStruckOnlyHeadTime = Time.time;
        this.TriggerIsStruckOnlyHead = true;
    }

    public void TriggerOnIsStruckWhileBlocking(Animator animator)
    {
        animator.SetTrigger("IsStruckWhileBlocking");
        this.TriggerIsStruckWhileBlockingTime = Time.time;
        this.TriggerIsStruckWhileBlocking = true;
    }

    public virtual bool CanUseShieldToBlock { get; set; }

    /// <summary>
    /// Armed flags and set times for the four hit triggers. They are set by the TriggerOn methods
    /// and cleared by CheckTriggerTimers.
    /// </summary>
    public bool TriggerImpact;

    public bool TriggerIsStruck;

    public bool TriggerIsStruckOnlyHead;

    public bool TriggerIsStruckWhileBlocking;

    public float TriggerImpactTime;

    public float TriggerIsStruckOnlyHeadTime;

    public float TriggerIsStruckWhileBlockingTime;

    public float TriggerIsStruckTime;

    public void OnMobAttackEnd(int eventId)
    {
    }

    public void EndHit(int eventId)
    {
    }

    public void EmoticonEnd(int eventId)
    {
    }

    public void KickingProcessingByController()
    {
    }

    public void bootsSound(int eventId)
    {
    }

    public void BlockStarted(int eventId)
    {
    }

    public void resourcesLootSound(int eventId)
    {
    }

    public void playerArmorSound(int eventId)
    {
    }

    public void playerWalkSound(int eventId)
    {
    }

    public void AttackProcessingByController(int eventId)
    {
    }

    public void OnDead(int eventId)
    {
    }

    public void OnDeadZero(int eventId)
    {
    }

    public void OnDeadOne(int eventId)
    {
    }

    public void OnDeadTwo(int eventId)
    {
    }

    public void mobAttackSound(int eventId)
    {
    }

    public void mobSkillSound1(int eventId)
    {
    }

    public void mobSkillSound2(int eventId)
    {
    }

    public void mobIdleSound(int eventId)
    {
    }

    public void AttackBuforWindowFalse(int eventId)
    {
    }

    public void AttackBuforWindowTrue(int eventId)
    {
    }

    public void AttackAimed(int eventId)
    {
    }

    public void attackSwingSound(int eventId)
    {
    }

    public void DebugAttackPositionStart(int eventId)
    {
    }

    public void DisableProjectile(int eventId)
    {
    }

    public void attackShoutSound(int eventId)
    {
    }

    public void EnableProjectile(int eventId)
    {
    }

    public void EmitTrailOff(int eventId)
    {
    }

    public void AttackReleasedEvent(int eventId)
    {
    }

    public void WeaponSheatheOffEvent(int eventId)
    {
    }

    public void sheatheSound(int eventId)
    {
    }

    /// <summary>
    /// Sound handlers skip silently when no MobFXManager is assigned. mobGotDamageSound and
    /// damageShoutSound both call the same damage-shout method.
    /// </summary>
    public void mobDeadSound(int eventId)
    {
        if (this.MobFxManager != null)
        {
            this.MobFxManager.mobDeadSoundEvent();
        }
    }

    public void mobGotDamageSound(int eventId)
    {
        if (this.MobFxManager != null)
        {
            this.MobFxManager.mobReceiveDamageShoutEvent();
        }
    }

    public void damageShoutSound(int eventId)
    {
        if (this.MobFxManager != null)
        {
            this.MobFxManager.mobReceiveDamageShoutEvent();
        }
    }

    public void playDrawProjectiles(int eventId)
    {
    }

    public void ArmPlayer(int eventId)
    {
    }

    public void DisarmPlayer(int eventId)
    {
    }

    public void WeaponSheatheOn(int eventId)
    {
    }

    public void WeaponSheatheOff(int eventId)
    {
    }

    public void Walk(int eventId)
    {
    }

    public void AttackAimingFinishedTwo()
    {
    }

    public void AttackProcessed()
    {
    }

    public void WeaponSheatheOnEvent()
    {
    }

    public void AttackFinished()
    {
    }

    public void AttackAimingIsInHalfway()
    {
    }

    public void DebugAttackPositionStop()
    {
    }

    /// <summary>
    /// Melee damage is skipped for bows. It is applied only during AttackRelease, or on the frame
    /// or frames after AttackRelease has given way to Armed, while LastActivityStateType still
    /// holds AttackRelease.
    /// </summary>
    public void Shake()
    {
        if (this.VisibleEquipment.Weapon == null || this.VisibleEquipment.Weapon.EquipmentSpecyficType != GV.EquipmentSpecyficType.Bow)
        {
            if (this.CurrentActivityStateType == CharacterStateType.AttackRelease || (this.LastActivityStateType == CharacterStateType.AttackRelease && this.CurrentActivityStateType == CharacterStateType.Armed))
            {
                this.CombatParticipant.TryApplyingMeleeDamage();
            }
        }
    }

    /// <summary>
    /// Handler for OnWeaponChanged. Because hasShield is always passed as false, the shield
    /// variants are never chosen through this path.
    /// </summary>
    public void ChangeWeapon(GV.EquipmentType equipmentType, GV.EquipmentSpecyficType equipmentSpecyficType)
    {
        this.ForceWeaponChange(this.AnimatorWeaponTypeFromWeaponType(equipmentType, equipmentSpecyficType, false));
    }

    /// <summary>
    /// For example, OneHanded with Dagger gives Dagger, and any bow class gives Bow. A specific
    /// type not listed under OneHanded or TwoHanded breaks out of the switch, logs an error and
    /// falls back to FistsArmed.
    /// </summary>
    private AnimatorWeaponType AnimatorWeaponTypeFromWeaponType(GV.EquipmentType equipmentType, GV.EquipmentSpecyficType equipmentSpecyficType, bool hasShield)
    {
        if (!this.ShouldBeArmed)
        {
            return AnimatorWeaponType.Unarmed;
        }

        switch (equipmentType)
        {
            case GV.EquipmentType.None:
                return (!hasShield) ? AnimatorWeaponType.FistsArmed : AnimatorWeaponType.FistWithShield;
            case GV.EquipmentType.OneHanded:
                switch (equipmentSpecyficType)
                {
                    case GV.EquipmentSpecyficType.Dagger:
                        return (!hasShield) ? AnimatorWeaponType.Dagger : AnimatorWeaponType.DaggerWithShield;
                    case GV.EquipmentSpecyficType.Sword:
                    case GV.EquipmentSpecyficType.Axe:
                    case GV.EquipmentSpecyficType.Bludgeon:
                    case GV.EquipmentSpecyficType.Hammer:
                    case GV.EquipmentSpecyficType.Spear:
                    case GV.EquipmentSpecyficType.Berdish:
                    case GV.EquipmentSpecyficType.Torch:
                        return (!hasShield) ? AnimatorWeaponType.OneHanded : AnimatorWeaponType.OneHandedShield;
                }

                break;
            case GV.EquipmentType.TwoHanded:
                switch (equipmentSpecyficType)
                {
                    case GV.EquipmentSpecyficType.Sword:
                        return AnimatorWeaponType.TwoHandedSword;
                    case GV.EquipmentSpecyficType.Axe:
                    case GV.EquipmentSpecyficType.Bludgeon:
                    case GV.EquipmentSpecyficType.Hammer:
                    case GV.EquipmentSpecyficType.Spear:
                    case GV.EquipmentSpecyficType.Berdish:
                    case GV.EquipmentSpecyficType.Torch:
                        return AnimatorWeaponType.TwoHandedAxe;
                }

                break;
            case GV.EquipmentType.Reflex:
            case GV.EquipmentType.Short:
            case GV.EquipmentType.Long:
                return AnimatorWeaponType.Bow;
        }

        Debug.LogErrorFormat("It shouldn't reach there, equipmentType were {0}, equipmentSpecyficType {1}, hasShield {2} //Alex", new object[]
        {
            equipmentType,
            equipmentSpecyficType,
            hasShield
        });
        return AnimatorWeaponType.FistsArmed;
    }

    /// <summary>
    /// Weapon animation set currently applied. ForceWeaponChange compares against it to skip
    /// repeated requests.
    /// </summary>
    public AnimatorWeaponType AnimatorWeaponType;

    public void ForceWeaponChange(AnimatorWeaponType weaponType)
    {
        // A request for the current type does nothing, including no ArmWeapon trigger.
        if (this.AnimatorWeaponType == weaponType)
        {
            return;
        }

        if (weaponType == AnimatorWeaponType.OneHanded)
        {
            // The controller is reassigned only when a different asset is needed. Afterwards the
            // WeaponType integer mirrors the enum value.
            if (this.Animator.runtimeAnimatorController != StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.OneHandedAnimator)
            {
                this.Animator.runtimeAnimatorController = StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.OneHandedAnimator;
            }

            this.AnimatorWeaponType = AnimatorWeaponType.OneHanded;
            this.Animator.SetInteger("WeaponType", (int)this.AnimatorWeaponType);
        }
        else if (weaponType == AnimatorWeaponType.OneHandedShield)
        {
            if (this.Animator.runtimeAnimatorController != StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.OneHandedWithShieldAnimator)
            {
                this.Animator.runtimeAnimatorController = StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.OneHandedWithShieldAnimator;
            }

            this.AnimatorWeaponType = AnimatorWeaponType.OneHandedShield;
            this.Animator.SetInteger("WeaponType", (int)this.AnimatorWeaponType);
        }
        else if (weaponType == AnimatorWeaponType.TwoHandedSword)
        {
            if (this.Animator.runtimeAnimatorController != StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.TwoHandedAnimator)
            {
                this.Animator.runtimeAnimatorController = StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.TwoHandedAnimator;
            }

            this.AnimatorWeaponType = AnimatorWeaponType.TwoHandedSword;
            this.Animator.SetInteger("WeaponType", (int)this.AnimatorWeaponType);
        }
        else if (weaponType == AnimatorWeaponType.FistsArmed)
        {
            if (this.Animator.runtimeAnimatorController != StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.FistsAnimator)
            {
                this.Animator.runtimeAnimatorController = StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.FistsAnimator;
            }

            this.AnimatorWeaponType = AnimatorWeaponType.FistsArmed;
            this.Animator.SetInteger("WeaponType", (int)this.AnimatorWeaponType);
        }
        else if (weaponType == AnimatorWeaponType.FistWithShield)
        {
            if (this.Animator.runtimeAnimatorController != StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.FistsWithShieldAnimator)
            {
                this.Animator.runtimeAnimatorController = StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.FistsWithShieldAnimator;
            }

            this.AnimatorWeaponType = AnimatorWeaponType.FistWithShield;
            this.Animator.SetInteger("WeaponType", (int)this.AnimatorWeaponType);
        }
        else if (weaponType == AnimatorWeaponType.TwoHandedAxe)
        {
            if (this.Animator.runtimeAnimatorController != StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.TwoHandedAxeAnimator)
            {
                this.Animator.runtimeAnimatorController = StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.TwoHandedAxeAnimator;
            }

            this.AnimatorWeaponType = AnimatorWeaponType.TwoHandedAxe;
            this.Animator.SetInteger("WeaponType", (int)this.AnimatorWeaponType);
        }
        else if (weaponType == AnimatorWeaponType.Dagger)
        {
            if (this.Animator.runtimeAnimatorController != StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.DaggerAnimator)
            {
                this.Animator.runtimeAnimatorController = StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.DaggerAnimator;
            }

            this.AnimatorWeaponType = AnimatorWeaponType.Dagger;
            this.Animator.SetInteger("WeaponType", (int)this.AnimatorWeaponType);
        }
        else if (weaponType == AnimatorWeaponType.DaggerWithShield)
        {
            if (this.Animator.runtimeAnimatorController != StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.DaggerWithShieldAnimator)
            {
                this.Animator.runtimeAnimatorController = StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.DaggerWithShieldAnimator;
            }

            this.AnimatorWeaponType = AnimatorWeaponType.DaggerWithShield;
            this.Animator.SetInteger("WeaponType", (int)this.AnimatorWeaponType);
        }
        else if (weaponType == AnimatorWeaponType.Bow)
        {
            if (this.Animator.runtimeAnimatorController != StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.BowAnimator)
            {
                this.Animator.runtimeAnimatorController = StaticTagFinder.ProjectDataHolder.RuntimeAnimatorControllers.BowAnimator;
            }

            this.AnimatorWeaponType = AnimatorWeaponType.Bow;
            this.Animator.SetInteger("WeaponType", (int)this.AnimatorWeaponType);
        }

        // Values with no branch above, such as Unarmed, leave the controller and
        // AnimatorWeaponType unchanged. This check still runs for them. CharacterStateType is
        // tested as a bit mask, so any state sharing a COMBAT_STATE bit fires ArmWeapon.
        if ((this.CurrentActivityStateType & CharacterStateType.COMBAT_STATE) != 0)
        {
            this.Animator.SetTrigger("ArmWeapon");
        }
    }

    /// <summary>
    /// Unlike the sound handlers, this method does not check MobFxManager for null before using it.
    /// </summary>
    public void ReceivedHitInBlock()
    {
        this.MobFxManager.BlockHit(false);
        this.Character.Action.FightingObject.PickNewCombatMovementImeediately();
    }

    public void SetStoppingDistance(StoppingDistanceType stoppingDistanceTypes, float nonFightingStopping)
    {
        // The switch runs only when the requested type differs from the StoppingDistanceType
        // field, and this method does not assign that field itself.
        if (this.StoppingDistanceType != stoppingDistanceTypes)
        {
            switch (stoppingDistanceTypes)
            {
                case StoppingDistanceType.NotFighting:
                    this.FightTarget.NavMeshAgent.stoppingDistance = nonFightingStopping;
                    break;
                case StoppingDistanceType.Fighting:
                    // With a weapon, the agent stops at 90% of the blade length, for example 1.8
                    // for a blade length of 2. With no weapon it stops at 10, provided a
                    // FightTarget is assigned.
                    if (this.Equipment != null && this.Equipment.VisibleEquipment.Weapon != null)
                    {
                        this.FightTarget.NavMeshAgent.stoppingDistance = this.Equipment.VisibleEquipment.Weapon.BladeLength * 0.9f;
                    }
                    else if (this.FightTarget != null)
                    {
                        this.FightTarget.NavMeshAgent.stoppingDistance = 10f;
                    }

                    break;
            }
        }
    }

    public MobFXManager MobFxManager;

    /// <summary>
    /// Gates the human-only parameters in CheckMovementInputs: Horizontal, Vertical, RFF, BendAngle
    /// and RotationAngle.
    /// </summary>
    public bool IsItHuman = true;

    public Character Character;

    public CombatParticipant CombatParticipant;

    public FightTarget FightTarget;

    /// <summary>
    /// Set by CastRandomAnim to a random index within the range chosen for the current idle or
    /// sitting case.
    /// </summary>
    private float TargetRandomAnim;

    private void Start()
    {
    }

    public CharacterInterruptableActivityType ActionType;
}
