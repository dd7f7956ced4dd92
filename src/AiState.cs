/*
 * Single-bit AI states that can be combined; the uppercase members are precomputed masks over
 * them.
 */
using System;

[Flags]
public enum AiState
{
	Idle = 1,
	Dead = 2,
	Attacking = 4,
	Chasing = 8,
	PatrollingSearchpoints = 16,
	WaitingBeforeNoAggroMove = 32,
	MovingToLastOpponentLocation_NO_Aggro = 64,
	MovingToLastOpponentLocation_WITH_Aggro = 128,
	GoingToCaller = 256,
	CallingHelp = 512,
	HearedSomething = 1024,
	NightFollow = 2048,
	BowFight = 4096,
	AssassinationStun = 8192,
	STATE_WITH_SIGHT_LOCKED_ON_PLAYER = 5868,
	STATE_WITH_AGGRO = 4620,
	STATE_NEED_QUICK_CALCULATION = 6140,
	SHOW_AGGRO = 4108,
	/// <summary>
	/// 16380 sets every bit from Attacking through AssassinationStun, so only Idle and Dead fall
	/// outside it.
	/// </summary>
	SHOW_QUESTIONMARK = 16380,
	SHOW_TUTORIAL = 3308
}
