/*
 * Bit flags for a character's current states, so several can hold at once, for example Running |
 * Armed | AttackHold. Code tests a value against the grouped masks below with bitwise AND. Each
 * basic member takes one bit from 0 to 30, so every combination stays a non-negative int.
 */
using System;

[Serializable, Flags]
public enum CharacterStateType
{
	NONE				= 0,
	Idle				= 1,
	MovementEmotion		= 1 << 1,
	Walking				= 1 << 2,
	Running				= 1 << 3,
	Sprinting			= 1 << 4,
	Swimming			= 1 << 5,
	Diving				= 1 << 6,
	Falling				= 1 << 7,
	Disarmed			= 1 << 8,
	Armed				= 1 << 9,
	AttackAttempt		= 1 << 10,
	AttackHold			= 1 << 11,
	AttackRelease		= 1 << 12,
	AttackProgress		= 1 << 13,
	Interruptable		= 1 << 14,
	Charge				= 1 << 15,
	Dead				= 1 << 16,
	ReleasingProjectile = 1 << 17,
	Emotion				= 1 << 18,
	IncreaseDistance	= 1 << 19,
	DecreaseDistance	= 1 << 20,
	ZigZag				= 1 << 21,
	GetOnBack			= 1 << 22,
	MaintainDistance	= 1 << 23,
	Strafe				= 1 << 24,
	Arming				= 1 << 25,
	Disarming			= 1 << 26,
	Staggered			= 1 << 27,
	Immobilized			= 1 << 28,
	Stunned				= 1 << 29,
	BlockHold			= 1 << 30,
	#region COMPOSITIONS
	NOT_MOVING					= Idle | MovementEmotion | Dead | Immobilized | Stunned,
	/// <summary>
	/// XOR clears Idle because NOT_MOVING already contains it, leaving MovementEmotion | Dead |
	/// Immobilized | Stunned.
	/// </summary>
	NOT_MOVING_WITHOUT_IDLE		= NOT_MOVING ^ Idle,
	MOVEMENT_ON_FOOT			= Walking | Running | Sprinting | Charge | IncreaseDistance | DecreaseDistance | ZigZag | GetOnBack | MaintainDistance,
	MOVEMENT_STATE				= NOT_MOVING | MOVEMENT_ON_FOOT | SWIMMING,
	/// <summary>
	/// Enum members may refer to ones declared later, so ATTACK can be used here before its own
	/// line.
	/// </summary>
	COMBAT_STATE				= Armed | ATTACK,
	COMBAT_INACTIVE				= Disarmed | Armed | Interruptable | Emotion | Arming | Disarming | Staggered,
	INACTIVE					= Disarmed | Armed | Arming | Disarming | Staggered | Stunned,
	ATTACK						= AttackAttempt | AttackHold | AttackRelease | AttackProgress | ReleasingProjectile,
	COMBAT_ACTIVE				= ATTACK,
	COMBAT_ACTIVE_WITHOUT_BLOCK	= COMBAT_ACTIVE,
	SWIMMING					= Swimming | Diving,
	ARMED_STATE					= Armed | COMBAT_ACTIVE,
	ATTACK_RELEASED				= AttackRelease | AttackProgress,
	CAN_JUMP					= Idle | MovementEmotion | Walking | Running,
	DISALLOWS_ROTATION			= NOT_MOVING_WITHOUT_IDLE,
	CAN_BE_FALLING				= MOVEMENT_ON_FOOT | Falling,
	IS_FALLING					= Falling,
	CAN_USE_WEARABLE			= Armed | Disarmed,
	JUMPING_FALLING_SLIDING_SWIMMING = Diving | Swimming | Falling,
	#endregion
    /// <summary>
    /// int.MaxValue sets bits 0 through 30, which covers every basic state including BlockHold.
    /// </summary>
    ALL							= int.MaxValue
}
