/*
 * Holds the tuning numbers for enemies and rats: health and difficulty factors, alert thresholds,
 * sight and hearing ranges, attack timings, search and big-call limits, corpse handling and rat
 * spawning. Nearly all are compile-time constants, so every use gets a copy of the value at
 * compile time and must be rebuilt to see a change. The two highlight colours are static readonly
 * because a Color struct cannot be const. Several distances are already squared, so they compare
 * against squared lengths, e.g. 6400 = 80².
 */
using UnityEngine;

public static class EnemyConstants
{
    public const int MaxTimesItemCanBeInheritedFromMainGameobject = 5;
    public const float EnemyMass = 100f;
    public const float DeathFallDistance = 75;
    public const float OutOfRange = 300;
    public const float MaxHealth = 100;
    /// <summary>
    /// Easy and hard values come in pairs for health, sight-and-hearing and damage. HardModDamage
    /// is exactly 1, while the other hard values are 1.3.
    /// </summary>
    public const float EasyModMaxHealth = 0.5f;
    public const float HardModMaxHealth = 1.3f;
    public const float HardModSightAndHear = 1.3f;
    public const float EasyModSightAndHear = 0.7f;
    public const float EasyModDamage = 0.7f;
    public const float HardModDamage = 1f;
    public const float CommanderMaxHealth = 1500;
    /// <summary>
    /// Both run-away health values here are 0, while GateRunAwayHealth is 0.2.
    /// </summary>
    public const float RunAwayHealth = 0f;
    public const float InsideCastleRunAwayHealth = 0f;
    public const float PatrolRunAwaySpeedModitifier = 0.666f;
    public const float EnemySpeedModificator = 0.96f;
    public const float GateRunAwayHealth = 0.2f;
    public const int RaidingEnemysRunAwayCount = 2;
    public const float MaxTimeRunningAwayFromGate = 2.5f;
    public const float TimeAfterEnemySeeUs = 0.5f;
    /// <summary>
    /// Alert thresholds rise in this order: question sign at 0.05, HighEnoughtAlert at 0.80, torch
    /// limit at 0.9.
    /// </summary>
    public const float HighEnoughtAlert = 0.80f;
    public const float MinAlertLevelToDisplayQuestionSign = 0.05f;
    public const float MaxAlertLevelForTorch = 0.9f;
    public const float DropLadderTickTime = 0.1f;
    /// <summary>
    /// This is 100 times DropLadderTickTime (10 / 0.1).
    /// </summary>
    public const float MaxDropLadderTickTime = 10f;
    public const float MaxLadderRaycastRange = 20;

    public const float MinWaitTimeToChangeDirection = 0.25f;
    public const float MinWaitTimeToChangeDirectionWhenGoingToLastPosition = 1f;

    public const float MinTimeToWaitOnSearchpoint = 3f;

    public const int ExplorationAggroHour = 10;

    public const float NormalHearDistance = 75f;
    /// <summary>
    /// These are squares of round distances: 6400 = 80², 40000 = 200², 90000 = 300² (OutOfRange
    /// squared) and 22500 = 150² (MaxSightRange squared).
    /// </summary>
    public const int SqrDistanceForLowestUpdateRatio = 6400;
    public const int SqrDistanceForLowerUpdateRatio = 40000;
    public const int SqrDistanceForNoUpdateRatio = 90000;
    public const int SqrDistanceForPlayerBowShootingRange = 22500;
    public const float DayFriendSightRange = 100;
    public const float NightFriendSightRange = 50;
    public const float NonFighterMaxSightRangeSqueredExtended = 7040f;
    public const float NonFighterMaxSightRange = 50;
    public const float NonFighterCloseDayFrontSight = 50;
    public const float NonFighterCloseNightFrontSight = 25;
    public const float NonFighterCloseSidesSight = 25;
    public const float NonFighterCloseBackSight = 10;

    /// <summary>
    /// In each direction the close range is below the far one, and MaxSightRange (150) is at least
    /// FarDayFrontSight (140).
    /// </summary>
    public const float MaxSightRange = 150;
    public const float CloseDayFrontSight = 70;
    public const float CloseNightFrontSight = 37;
    public const float CloseSidesSight = 20;
    public const float CloseBackSight = 10;

    public const float FarDayFrontSight = 140;
    public const float FarNightFrontSight = 80;
    /// <summary>
    /// Evaluated at compile time as 80 * 80 = 6400. It equals SqrDistanceForLowestUpdateRatio but
    /// stays tied to FarNightFrontSight if that changes.
    /// </summary>
    public const float FarNightFrontSightSquered = FarNightFrontSight * FarNightFrontSight;

    public const float FarSidesSight = 45;
    public const float FarBackSight = 15;
    /// <summary>
    /// The narrowed front angle is 35 against 55 normally, the back angle is 90, and MaxAngle caps
    /// all of them at 180.
    /// </summary>
    public const float AngleOfFrontSight = 55;

    public const float AngleOfFrontSightNarrowed = 35;
    public const float AngleOfBackSight = 90;
    public const float MaxAngle = 180;

    /// <summary>
    /// All four archer front sights are 90, both day and night and close and far, so day and night
    /// make no difference for archers.
    /// </summary>
    public const float ArcherSightRangeWhenAttacking = 140;
    public const float ArcherCloseDayFrontSight = 90;
    public const float ArcherCloseNightFrontSight = 90;
    public const float ArcherFarDayFrontSight = 90;
    public const float ArcherFarNightFrontSight = 90;

    public const float NonFightingStoppingDistance = 2f;
    public const float MaxTimeNotSeeingEnemy = 1;
    public const float MaxDistanceWhenForceRunning = 30;
    public const float SearchpointsFindRadius = 100;
    /// <summary>
    /// The big-call variants double the normal values: radius 200 against 100, time 240 against
    /// 120.
    /// </summary>
    public const int SearchpointsFindRadiusFromBigCall = 200;
    public const int MaxSearchingTime = 120;
    public const int MaxSearchingTimeFromBigCall = 240;
    public const float SearchingOffsetDistance = 50;
    public const float MaxRotationDiffWhenFacingOtherEnemies = 10;

    public const float EnemySpeechTime = 0.5f;
    public const float MinDayToMakeBigCall = 4;
    public const float MaxBigCallWaitTime = 5;
    /// <summary>
    /// The chances for a second or later call exceed those for the first. The last of the four is
    /// an int while the others are floats.
    /// </summary>
    public const float BigCallChanceAlertOneFirstTime = 10;
    public const float BigCallChanceAlertOneNextTime = 60;
    public const float BigCallChanceAlertTwoFirstTime = 50;
    public const int BigCallChanceAlertTwoNextTime = 100;

    public const float ArrowDamage = 20f;
    public const float ArcherMaxDistanceToAttackFromSpot = 5;
    public const float WallsHeightY = 542;
    public const float WallsSelfDamageModifitier = 0.5f;
    public const float NormalArrowMissChance = 10; //Procenty

    public const float WeaponSheatheTime = 0.5f;
    public const float AttackAttemptTime = 0.5f;
    /// <summary>
    /// The bow timings are longer than the plain ones: attempt 0.6 against 0.5, release 1 against
    /// 0.5.
    /// </summary>
    public const float AttackAttemptTimeBow = 0.6f;
    public const float AttackReleaseTime = 0.5f;
    public const float AttackReleaseTimeBow = 1f;
    public const float AssassinationStunTime = 3f;
    public const float AssassinationStunDecreaseCone = 0.3f;
    public const float StunTime = 1;
    public const float ArmingTime = 2;
    public const float StaggerTime = 1;
    public const float DeadMovingTime = 5;
	public const float ArcherAttackCooldown = 4;
	public const int AttackPower = 10;
    public const int MaxAglesBeforeRotateToAttack = 60;
    public const float MaxDistanceToAttack = 15;
    public const float ArcherDistanceToAttack = 200;
    public const float VeryCloseDistance = 5;

    /// <summary>
    /// The reach is asymmetric: enemies pull in friends within 100, we pull in ours within 150, or
    /// 40 outside the castle.
    /// </summary>
    public const float HowFarWillEnemyAggroFriends = 100;
    public const float HowFarWeWillAggroFriends = 150;
    public const float HowFarWeWillAggroFriendsOutsideCastle = 40;

    public const float TrueSightRange = 4;
    /// <summary>
    /// Compile-time square, 4 * 4 = 16.
    /// </summary>
    public const float TrueSightRangeSquered = TrueSightRange * TrueSightRange;

    public const float MinDistanceToSleepObject = 15;
    public const float MinDistanceToContinueInteraction = 15;

    public const int AttackCountToSayBreakingThrought = 2;

    public const int HoursTillEnemyGoForCorpse = 24;
    public const int StandardCorpseCarriersCount = 2;

    public const float DistanceToStartCarryCorpse = 15;

    public const float ActorIsOnDestination = 15;
    public const float NavmeshAgentNextStepDistance = 15;
    public const float NavmeshAgentTooFar = 50;

    public const float MaxRatHealth = 10f;

    public const float SpawnerKillingDistance = 10f;

    /// <summary>
    /// Dividing by 255 turns 0–255 channel values into Color's 0–1 floats: about 0.992, 0.204,
    /// 0.204 and alpha 0.886.
    /// </summary>
    public readonly static Color BackHighlightColor = new Color(253f / 255f, 52f / 255f, 52f / 255f, 226f / 255f);
    /// <summary>
    /// Every channel, alpha included, is 0, so the colour is fully transparent.
    /// </summary>
    public readonly static Color BackHighlightColorUnvisible = new Color(0f, 0f, 0f, 0f);

    /// <summary>
    /// The run-away trigger distance (30) is below the stop distance (50).
    /// </summary>
    public const float DistanceToRunAway = 30f;
    public const float DistanceToStopAfterRunning = 50f;
    public const float IntervalBetweenRunAways = 0.3f;
    public const float MaxScavengingRatRunningAwayTime = 20f;
    public const float MinDistanceForScavengeRat = 30f;
    public const float RatEatingTime = 10f;
    /// <summary>
    /// Rats appear from day 3, between hours 7 and 15.
    /// </summary>
    public const int MinDayToSpawnRat = 3;
    public const int MinRatSpawnHour = 7;
    public const int MaxRatSpawnHour = 15;
}
