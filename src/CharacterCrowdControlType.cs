/*
 * Crowd-control bit flags; BLOCKS_ATTACKING is Stagger|Stun|AttackCooldown, and BLOCKS_BLOCKING
 * swaps StaggerBlock in for AttackCooldown.
 */
using System;

[Flags]
public enum CharacterCrowdControlType
{
	None = 0,
	AttackCooldown = 1,
	StaggerBlock = 2,
	Slow = 4,
	Immobilize = 8,
	Stun = 16,
	Stagger = 32,
	BLOCKS_ATTACKING = 49,
	BLOCKS_BLOCKING = 50,
	BLOCKS_MOVEMENT = 16,
	SLOWS_MOVEMENT = 4
}
