/*
 * Bit flags for what happened in a hit, so one value can carry several outcomes at once.
 */
using System;

[Flags]
public enum CharacterHitType
{
	None			= 0,
	Connect				= 1 << 0,
	KickConnect			= 1 << 1,
	PerfectBlockHit		= 1 << 2,	
	ImperfectBlockHit	= 1 << 3,	
	Death				= 1 << 4,
	Respawn				= 1 << 5,
	BodyHit				= 1 << 6,
    ProjectileHitInflicted = 1 << 7,
    DamageDeniedWithImpact = 1 << 8,
    #region COMPOSITIONS
    /// <summary>
    /// True for a hit when (hit &amp; RECEIVED_HIT) != 0, meaning any one of the three contact bits
    /// is set.
    /// </summary>
    RECEIVED_HIT        = Connect | KickConnect | BodyHit,
	PERFORMED_BLOCK		= PerfectBlockHit | ImperfectBlockHit,
	#endregion
}
