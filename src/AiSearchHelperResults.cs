/*
 * Search-result bit flags; NOT_FOUND masks bits 1|32, and SEE_PLAYER masks 2|4|8.
 */
using System;

[Flags]
public enum AiSearchHelperResults
{
	NotFoundEnemy = 1,
	FarFoundEnemy = 2,
	CloseFoundEnemy = 4,
	CriticalFoundEnemy = 8,
	MorningFoundEnemy = 16,
	BehindFound = 32,
	NOT_FOUND = 33,
	SEE_PLAYER = 14
}
