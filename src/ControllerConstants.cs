/*
 * Holds the tuning numbers for character control, including network send rates, movement speeds,
 * combat and blocking timings, armor tiers and health bands, plus a few helpers that derive
 * results from them. Most values are public static fields that any code can overwrite at runtime,
 * so the helpers always read whatever value is current. The armor, helmet and similar tiers, the
 * mentor values and OneNinety are const instead. The helper methods keep no state of their own:
 * each reads these fields and returns a value, so they can be called in any order.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Every member is static, so a value changed by one caller is seen by every other reader for the
/// rest of the run.
/// </summary>
public static class ControllerConstants {

    /// <summary>
    /// Read by IsFrameTooLongForProperHitting and TooLongFrameAttackDeltaTime. A value of 0 makes
    /// the first method's limit infinite, so it never reports a long frame.
    /// </summary>
    public static float TargetFps = 60f;

    /// <summary>
    /// Each of these three send thresholds is twice the one before it: 0.03125, 0.0625, 0.125.
    /// </summary>
    public static float ClientSendThreshold = 0.03125f;
    public static float SendThreshold = 0.0625f;
    public static float ProxySendThreshold = 0.125f;

    public static float ProxySmoothingRatio = 1f;

    public static float DefaultResynchroTime = 1f;
    public static float DefaultDesynchroTolerance = 0.2f;
    public static float ResynchroTimeLerpingTime = 1f;

    public static float CorrectionRatio = 0.05f;
    public static float DesynchroMaxMotionModifier = 1f;
    public static float MovementReductionDecayDuration = 0.75f;

    public static float DefaultPivotHeightServer = 2.6f;
    public static float DefaultPivotHeightClient = 0.023f;

    public static float MaxSprintRotation = 100f;
    public static float MaxRunRotation = 150f;
    public static float RotationFlipThreshold = 10f;

    public static float MaxCameraRotationDifference = 95f;

    public static float CombatDefaultMarchTime = 3f;
    public static float MinimalAttemptTime = 0.1f;

    public static float WalkBakingTime = 0.3f;
    public static float RunBakingTime = 0.3f;
    public static float JumpBakingTime = 0.1f;
    public static float MovingOnLadderSpeed = 0.4f;

    /// <summary>
    /// These are multipliers, and the matching InUnits values below are not a fixed multiple of
    /// them. For example, march gives 17.5 / 1.75 = 10, but run gives 19.8 / 2 = 9.9, so changing
    /// one field does not keep its pair in step.
    /// </summary>
    public static float WalkSpeed = 1f;
    public static float MarchSpeed = 1.75f;
    public static float RunSpeed = 2f;
    public static float SprintSpeed = 3f;
    public static float ChargeSpeed = 3.25f;
    public static float SwimSpeed = 1f;

    public static float WalkSpeedInUnits = 8.8f;
    public static float MarchSpeedInUnits = 17.5f;
    public static float RunSpeedInUnits = 19.8f;
    public static float SwimSpeedInUnits = 15f;
    public static float SprintSpeedInUnits = 27f;
    public static float ChargeSpeedInUnits = 30f;

    public static float TimeForSprintTapping = 0.25f;
    public static float TraitorMultiplication = 1.5f;

    public static float SlopeAngleLimit = 48f;
    public static float SlowDownAngleLimit = 30f;

    /// <summary>
    /// As a dot product of unit vectors, -0.669 corresponds to an angle of about 132 degrees
    /// between forward and the terrain normal.
    /// </summary>
    public static float DotForwardToTerrainNormalLimit = -0.669f;

    public static float ServerSpeedDampTime = 0.25f;
    public static float MobSpeedModifier = 1.2f;
    public static float MobSpeedModifierBackwards = 0.7f;

    public static float ProxyLerpModifier = 1f;

    public static float RotationBy90DegreeTime = 0.015f;
    public static float RotationBy90DegreeTimeWhenAttackAttempt = 0.3f;
    public static float RotationBy90DegreeTimeWhenAttackRelease = 0.3f;
    public static float RotationBy90DegreeTimeMobs = 0.025f;

    public static float ThresholdRotationForFullSlowDown = 105f;
    public static float FullSlowdown = 1f;

    public static float AttackRaycastsMinimalPrecision = 10f;

    public static float AttackRotationReduction = 0.5f;
    public static float BlockRotationHandicap = 90f;

    public static float SideblockCenterDistance = 3.55f;
    public static float SideblockWidthModifier = 2.3f;

    public static float ChargeDuration = 1.2f;
    public static float ChargePenaltyDuration = 3f;

    public static float DurationOfSlowReceivedAfterBeingHit = 2f;

    public static float StaggerAttackFromConnect = 0.25f;
    public static float StaggerAttackFromImperfectBlockHit = 1f;
    public static float StaggerAttackFromImperfectBlockHitWithShield = 1f;
    public static float StaggerAttackFromPerfectBlockHit = 1.7f;
    public static float AttackCooldownFromPerfectBlockHit = 1.5f;

    public static float StunFromKick = 2.5f;
    public static float StaggerAttackFromKickConnectToKickReceiver = 1f;
    public static float StaggerBlockFromBlockAttemptWhileNoStamina = 1.5f;
    public static float StaggerAttackAndBlockFromImperfectBlockHitWithGreenPBar = 1.5f;

    public static float KickAttemptTime = 0.25f;
    public static float KickProgressTime = 1.75f;
    public static float KickRaycastLength = 7f;

    public static float KickCooldown = 1.2f;

    /// <summary>
    /// The red, yellow and green zone lengths add up to exactly 1 (0.4 + 0.2 + 0.4).
    /// </summary>
    public static float BlockingRedZone = 0.4f;
    public static float BlockingYellowZone = 0.2f;
    public static float BlockingGreenZone = 0.4f;

    public static float BlockingWaitZone = 0.5f;

    public static float BlockingTimeShieldModifier = 1f;

    public static float DamageToStaminaMultipler = 100f;

    public static float ShieldBlockAngle = 40f;

    public static float Gravity = 80f;
    public static float IdleJumpForce = 26f;
    public static float WalkJumpForce = 26f;
    public static float RunJumpForce = 23f;
    public static float SprintJumpForce = 21f;
    public static float RatioOfGravityWhileSliding = 0.45f;
    public static float FallingDamageThreshold = 10f;

    public static float ArmLenght = 5f;

    public static float ArmingTime1H = 1.3f;
    public static float ArmingTime2HSword = 1.3f;
    public static float ArmingTime2HAxe = 2f;
    public static float ArmingTimeDagger = 1.3f;
    public static float ArmingTimeBow = 1.5f;
    public static float ArmingTimeFists = 1.3f;
    public static float ArmingTimeShield = 1.3f;
    public static float DisarmingTime1H = 1.3f;
    public static float DisarmingTime2HSword = 1.3f;
    public static float DisarmingTime2HAxe = 2f;
    public static float DisarmingTimeDagger = 1.3f;
    public static float DisarmingTimeBow = 1.5f;
    public static float DisarmingTimeFists = 1.3f;
    public static float DisarmingTimeShield = 1.3f;

    public static float MinimalStaminaPercentageRequiredToStartBlock = 0.05f;

    public static float AiDefaultHeight = 6f;

    public static float BowG = 0.6f;
    public static float BowY = 0.6f;
    public static float BowR = 0.4f;
    public static float BowW = 0.2f;
    public static float OnehG = 0.3f;
    public static float OnehY = 0.2f;
    public static float OnehR = 0.1f;
    public static float OnehW = 1f;
    public static float DaggerG = 0.3f;
    public static float DaggerY = 0.1f;
    public static float DaggerR = 0.1f;
    public static float DaggerW = 0.7f;
    public static float TwohG = 0.3f;
    public static float TwohY = 0.2f;
    public static float TwohR = 0.1f;
    public static float TwohW = 1.5f;
    public static float BerdG = 0.35f;
    public static float BerdY = 0.3f;
    public static float BerdR = 0.2f;
    public static float BerdW = 1.5f;
    public static float FistsG = 0.3f;
    public static float FistsY = 0.2f;
    public static float FistsR = 0.2f;
    public static float FistsW = 0.1f;

    public static float IdleWalkTransition = 0.01f;
    public static float IdleRunTransition = 0.01f;
    public static float IdleSprintTransition = 0.3f;
    public static float WalkIdleTransition = 0.2f;
    public static float WalkRunTransition = 0.2f;
    public static float WalkSprintTransition = 0.2f;
    public static float RunIdleTransition = 0.2f;
    public static float RunWalkTransition = 0.2f;
    public static float RunSprintTransition = 0.2f;
    public static float SprintIdleTransition = 0.2f;
    public static float SprintWalkTransition = 0.2f;
    public static float SprintRunTransition = 0.2f;

    public static float ShieldWidth = 2.5f;
    public static float ShieldHeightTop = 1.5f;
    public static float ShieldHeightBottom = 5f;
    public static bool IsTopRectangle = true;
    public static bool UseBlockHandicaps = false;
    public static bool IsBottomRectangle = false;

    public static float SitdownTime = 1.5f;
    public static float StandupTime = 1.5f;

    public static int RandomIddleCount = 9;
    public static int RandomIddleDrunardCountStart = 50;
    public static int RandomIddleDrunardCountEnd = 61;
    public static int RandomIddleMinimalCountEnd = 5;
    public static int RandomSittingAnimCount = 10;

    public static float IsGroundedRayLength = 16f;

    public static float FallingDistanceThreshold = 5f;
    public static float IsGroundedThreshold = 1f;

    public static float HitSphereCastRadius = 2f;

    public static int BorderLevelForBeingNewbie = 40;

    public static float RpcSendMod = 1f;

    /// <summary>
    /// These health bands are in descending order. ShouldRefreshHealthLevel tests them from top to
    /// bottom with strict greater-than, so if the order were broken, a band placed above a higher
    /// one could never be returned.
    /// </summary>
    public static float Healthy = 0.9f;
    public static float Grazed = 0.7f;
    public static float Wounded = 0.4f;
    public static float Bloodied = 0.2f;
    public static float NearDeath = 0.0001f;

    public static int MinLootDistanceServer = 25;
    public static int MinLootDistanceClient = 20;

    public static int MinLootContainersDistanceServer = 15;
    public static int MinLootContainersDistanceClient = 10;

    /// <summary>
    /// Equal to 1/90, so multiplying by it stands in for a division by 90.
    /// </summary>
    public const float OneNinety = 0.011111111f;
    public static byte One = 1;

    public static int FirstBlockAngle = 15;
    public static int SecondBlockAngle = 100;

    public static int FirstWiderBlockAngle = 130;
    public static int SecondWiderBlockAngle = 120;

    /// <summary>
    /// Unlike most fields here, these tiers are const, so their values are baked into code compiled
    /// against them, and changing one requires rebuilding those callers. In each group the heavy
    /// value is exactly twice the medium one, and light is 0 in every group except the shield.
    /// </summary>
    public const float LightArmor = 0f;
    public const float MediumArmor = 0.3f;
    public const float HeavyArmor = 0.6f;

    public const float LightHelmet = 0f;
    public const float MediumHelmet = 0.1125f;
    public const float HeavyHelmet = 0.225f;

    public const float LightLegs = 0f;
    public const float MediumLegs = 0.18f;
    public const float HeavyLegs = 0.36f;

    public const float LightBoots = 0f;
    public const float MediumBoots = 0.0525f;
    public const float HeavyBoots = 0.105f;

    public const float LightGloves = 0f;
    public const float MediumGloves = 0.0525f;
    public const float HeavyGloves = 0.105f;

    public const float LightShoulders = 0f;
    public const float MediumShoulders = 0.0525f;
    public const float HeavyShoulders = 0.105f;

    public const float LightShield = 0.02f;
    public const float MediumShield = 0.1125f;
    public const float HeavyShield = 0.225f;

    /// <summary>
    /// Used by MentorChanceBonus. MaxMentorBonus caps the extra chance, and the negative exponent
    /// makes the bonus climb toward that cap as points rise.
    /// </summary>
    public const float MaxMentorBonus = 0.5f;
    public const float MentorChanceBonusMod = -0.4f;

    /// <summary>
    /// The three shield combinations all share the shield timings, whatever is paired with the
    /// shield. Any enum value not listed falls through to 1. For example, TwoHandedAxe with
    /// isDisarming true returns DisarmingTime2HAxe, which is 2.
    /// </summary>
    public static float GetArmingTime(AnimatorWeaponType wType, bool isDisarming = false) {
        switch (wType) {
            case AnimatorWeaponType.OneHanded:
                return isDisarming ? DisarmingTime1H : ArmingTime1H;
            case AnimatorWeaponType.TwoHandedSword:
                return isDisarming ? DisarmingTime2HSword : ArmingTime2HSword;
            case AnimatorWeaponType.TwoHandedAxe:
                return isDisarming ? DisarmingTime2HAxe : ArmingTime2HAxe;
            case AnimatorWeaponType.Dagger:
                return isDisarming ? DisarmingTimeDagger : ArmingTimeDagger;
            case AnimatorWeaponType.Bow:
                return isDisarming ? DisarmingTimeBow : ArmingTimeBow;
            case AnimatorWeaponType.FistsArmed:
                return isDisarming ? DisarmingTimeFists : ArmingTimeFists;
            case AnimatorWeaponType.OneHandedShield:
            case AnimatorWeaponType.DaggerWithShield:
            case AnimatorWeaponType.FistWithShield:
                return isDisarming ? DisarmingTimeShield : ArmingTimeShield;
        }
        return 1f;
    }

    /// <summary>
    /// A frame counts as too long when it lasts more than twice the target frame time. With
    /// TargetFps at 60 the limit is 1/30, about 0.0333 s, so a 0.04 s frame returns true and a 0.02
    /// s frame returns false.
    /// </summary>
    public static bool IsFrameTooLongForProperHitting() {
        return Time.deltaTime > 1f / (TargetFps * 0.5f);
    }

    /// <summary>
    /// This ignores the real frame time and returns the length of one target frame, 1/60 or about
    /// 0.0167 s at the default TargetFps.
    /// </summary>
    public static float TooLongFrameAttackDeltaTime() {
        return 1f / TargetFps;
    }

    /// <summary>
    /// The bonus is 1 + (0.5 - points^-0.4), clamped to the range 1 to 1.5. The power term only
    /// drops below 0.5 above about 5.66 points, so 1 to 5 points give exactly 1. Ten points give
    /// about 1.10 and 100 points about 1.34, and the value approaches 1.5 without reaching it.
    /// </summary>
    public static float MentorChanceBonus(int playerMentorPoints) {
        // Pow(0, -0.4) is infinite, which makes the sum negative infinity, and the clamp would
        // then return 1, so this early return gives the same result directly.
        if (playerMentorPoints == 0) { return 1f; }
        float chanceBonus = 1f + (MaxMentorBonus - Mathf.Pow(playerMentorPoints, MentorChanceBonusMod));
        return Mathf.Clamp(chanceBonus, 1f, 1f + MaxMentorBonus);
    }

    /// <summary>
    /// The method keeps no earlier level and simply returns the band for the current ratio
    /// CurrentHealth / MaxHealth. Because every comparison is strict, a ratio exactly on a
    /// threshold falls into the lower band. For example, 45 / 100 = 0.45 is above 0.4 and gives
    /// Wounded, while 90 / 100 = 0.9 is not above Healthy and gives Grazed.
    /// </summary>
    public static HealthLevels ShouldRefreshHealthLevel(float CurrentHealth, float MaxHealth) {
        float levelValue = CurrentHealth / MaxHealth;

        // NearDeath is tiny but above zero, so any positive ratio at or below Bloodied returns
        // NearDeath, and a current health of 0 or less returns Dead.
        if (levelValue > ControllerConstants.Healthy)
            return HealthLevels.Healthy;
        else if (levelValue > ControllerConstants.Grazed)
            return HealthLevels.Grazed;
        else if (levelValue > ControllerConstants.Wounded)
            return HealthLevels.Wounded;
        else if (levelValue > ControllerConstants.Bloodied)
            return HealthLevels.Bloodied;
        else return levelValue > ControllerConstants.NearDeath ? HealthLevels.NearDeath : HealthLevels.Dead;
    }

}
