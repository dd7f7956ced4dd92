/*
 * Defines tuning for player-side interactions: distances and durations for workpoints, feeding,
 * crafting and rummaging, combat timings and modifiers, projectile and ladder physics, fire,
 * trebuchet stages and inventory sizes. Values fixed at compile time are consts. The hand-attack,
 * assassination, fatigue-recovery and trebuchet-building-damage numbers are properties that read
 * StaticTagFinder.ModGeneralSettings on each access, so they follow the loaded settings. Some
 * names also exist in EnemyConstants with other values, such as ArrowDamage (30 here, 20 there)
 * and AttackReleaseTime (0.6 against 0.5), so the class prefix decides which one applies.
 */
using UnityEngine;

public static class InteractiveConstants
{
    public const float MaximumAngle = 360f;

    /// <summary>
    /// A critical interruption uses the lower multiplier, 0.5 against 0.8.
    /// </summary>
    public const float InteractionInterruptionMultiplier = .8f;
    public const float CriticalInteractionInterruptionMultiplier = .5f;

    /// <summary>
    /// This speech chance is a float (50), while the two below are ints (75 and 25).
    /// </summary>
    public const float ChancesToSpeakOnInteractionInterruption = 50f;
    public const int CriticalStatSpeechChance = 75;
    public const int InterruptionStatSpeechChance = 25;

    public const float InteractiveDistanceToWorkpoint = 5f;
    public const float InteractiveDistanceToChangeItemObject = 12f;
    public const float InteractiveDistanceOneIteration = 4f;
    public const float MinInteractiveDistance = 5f;
    public const int InteractiveDistanceIterations = 6;

    public const int WaterCollectorLevelTwoId = 40;
    public const int StumpLevelTwoId = 16;
    public const int ButchersTableLevelTwoId = 35;

    public const float FeedTime = 5f;
    public const float KillTime = 15f;
    public const float FeedLevelDecreasePerDay = 30f;
    public const float FeedValueAnimalsMultiplier = 2;

    public const float CraftCollectGetRadius = 15;
    public const float CraftCollectInteractiveDistance = 15;
    /// <summary>
    /// Compile-time square, 15 * 15 = 225.
    /// </summary>
    public const float CraftCollectInteractiveDistanceSquered = CraftCollectInteractiveDistance * CraftCollectInteractiveDistance;
    public const float CraftCollectTime = 0.3f;

    public const float AnimalProductCollectTime = 5f;

    /// <summary>
    /// Equal to MaxCharacterInventorySlots (12).
    /// </summary>
    public const int RummageObjectSlots = 12;

    public const float PileInCastleInteractionTime = 5f;
    public const float PileOutsideCastleInteractionTime = 5f;
    public const float BastionItemSendingTime = 5f;
    public const float VegetableInteractionTime = 4;
    public const float TimeCorpseBurns = 10;
    public const float CorpseBurnsArea = 10;
    public const float BurnCorpseInteractiveDistance = 10;
    public const int ChanceToGetSickOnEnter = 10;
    public const int ChanceToGetSickAfterMinute = 5;
    /// <summary>
    /// One above 100.
    /// </summary>
    public const int ChanceToGetSickAfterMinuteMaxBoundary = 101;

    public const float DefaultDemolishTime = 40f;
    public const float EatingTime = 2f;

    public const string DefaultWeaponPrefab = "prefab_WarriorsClub";
    public const string DefaultShovelPrefab = "prefab_shovel";

    /// <summary>
    /// The bow cooldown (4) is longer than the melee one (1.5). CooldownAgressiveModifier is 2.
    /// </summary>
    public const float MeleeCooldown = 1.5f;
    public const float BowColldown = 4f;
    public const float CooldownAgressiveModifier = 2;
    public const float WeaponDrawingTime = 0.5f;
    public const float AttackAttemptTime = 0.5f;
    public const float AttackReleaseTime = 0.6f;
    public const float BlockHoldTime = 2;
    public const float FightingSphereRadius = 25f;
    public const float CharacterMeleeMissChance = 10;
    /// <summary>
    /// The aggressive and defensive values pair up: damage 1.5 against 0.5, stamina 2 against 0.5.
    /// Running out of stamina also gives 0.5.
    /// </summary>
    public const float AgressiveDamageModifier = 1.5f;
    public const float DefensiveDamageModifier = .5f;
    public const float NoStaminaDamageModifier = .5f;
    public const float AgressiveStaminaModifier = 2;
    public const float DefensiveStaminaModifier = .5f;
    public const float BaseChanceForChoosingBlockRatherThanAttack = 20;
    public const float BaseChanceForShieldBashing = 75;
    public const int ButtonSeeDistance = 50;

    /// <summary>
    /// Allowed as a const because enum members are compile-time constants.
    /// </summary>
    public const CharacterInterruptableActivityType InterruptionAnimation = CharacterInterruptableActivityType.DefaultInteraction;

	/// <summary>
	/// Like the getters after it, this re-reads the loaded mod settings on every access instead of
	/// holding a value.
	/// </summary>
	public static float HandAttackDamage {
		get {
			return StaticTagFinder.ModGeneralSettings.HandAttackDamage;
		}
	}
	public static float BaseAssasinateHealthTake {
		get {
			return StaticTagFinder.ModGeneralSettings.BaseAssasinateHealthTake;
		}
	}
	public static int FatigueRestoredAtScavenge {
		get {
			return StaticTagFinder.ModGeneralSettings.FatigueRestoredAtScavenge;
		}
	}
	public static int FatigueRestoredAtScouting {
		get {
			return StaticTagFinder.ModGeneralSettings.FatigueRestoredAtScouting;
		}
	}
    public static int MaxFatigueRestoredInBed {
        get {
            return StaticTagFinder.ModGeneralSettings.MaxFatigueRestoredInBed;
        }
    }
    public static int MaxFatigueRestoredOnGround {
        get {
            return StaticTagFinder.ModGeneralSettings.MaxFatigueRestoredOnGround;
        }
    }
    public static int FatigueOnTickRestoredInBed {
        get {
            return StaticTagFinder.ModGeneralSettings.FatigueOnTickRestoredInBed;
        }
    }
    public static int FatigueOnTickRestoredOnGround {
        get {
            return StaticTagFinder.ModGeneralSettings.FatigueOnTickRestoredOnGround;
        }
    }
    public static int MaxFatigueRestoredWhenSleepingAtNightOnGround {
        get {
            return StaticTagFinder.ModGeneralSettings.MaxFatigueRestoredWhenSleepingAtNightOnGround;
        }
    }
    public static float TrebuchetStoneDamageOnBuilding {
        get {
            return StaticTagFinder.ModGeneralSettings.TrebuchetStoneDamageOnBuilding;
        }
    }


    /// <summary>
    /// Separate from EnemyConstants.ArrowDamage (20). The value used depends on the class the call
    /// names.
    /// </summary>
    public const float ArrowDamage = 30f;
    public const float StoneDamage = 2f;
	public const float BalistaProjectileDamage = 90f;
    public const float ShootCooldown = 2;
    public const int BaseChanceToMissWithArrow = 10;
    public const int BaseChanceToMissWithStone = 30;
    public const float MaxMissDistance = 18;
    public const float ProjectileSpeed = 150;
    public const float ProjectileGravity = 18;

    public const int ChanceToGetSickFromSleepingOnGroundAtNight = 10;
    public const float SleepTickTimeInRealSeconds = 15;

    public const int MinTimeTriggerSpeechAboutNextAttack = 4;


    /// <summary>
    /// The interaction ids run 0, 1, 2, so each one must stay unique within this set.
    /// </summary>
    public const int SpeakingInteraction = 0;
    public const int FeedingInteraction = 1;
    public const int DrinkingInteraction = 2;
    public const float BaitInteractionRange = 45f;

    public const float SettingBaitTime = 5f;

    //szturm

    public const float MaxMagnitureWhenLadderIsSet = 5f;

    public const float MoveLadderForce = 80f;
    /// <summary>
    /// The set-up velocity (40) and the drop velocity (-80) differ in sign and in size, so the drop
    /// runs at twice the magnitude.
    /// </summary>
    public const float SetUpMotorTargetVelocity = 40f;
    public const float DropDownMotorTargetVelocity = -80f;
    public const float LookForGroundOffset = 13f;
    public const float MaxLadderRotationDiff = 5;
    public const float DestroyLadderTime = 1;
    public const float LadderTickValue = 20f;
    /// <summary>
    /// Degrees on the 0–360 scale: a 45° band, equal to -52° through -7°.
    /// </summary>
    public const float LadderMinXRotation = 308f;
    public const float LadderMaxXRotation = 353f;

    public const float ExplodingVaseHpDamage = 400f;
    public const float ExplodingVaseTime = 400f;

    public const float PouringWaterTime = 6f;
    public const int BurningTimeInGameHours = 4;
    public const int AfterBurningTimeInGameHours = 2;
    public const float FireExtinguishingInteractionTime = 5f;

    public const int TrebuchetDamageAfterFiringDelay = 5;

    /// <summary>
    /// The loading times fall from long (20) through medium (18) to short (16). Firing takes 3
    /// more.
    /// </summary>
    public const int TrebuchetLoadingTimeLong = 20;
    public const int TrebuchetLoadingTimeMedium = 18;
    public const int TrebuchetLoadingTimeShort = 16;
    public const int TrebuchetFiringTime = 3;

    public const int TrebuchetShortAttackInteraction = 1;
    public const int TrebuchetMediumAttackInteraction = 2;
    public const int TrebuchetLongAttackInteraction = 3;
    /// <summary>
    /// Has the same value, 1, as TrebuchetShortAttackInteraction, so only where each is used tells
    /// them apart.
    /// </summary>
    public const int TrebuchetUnloadInteraction = 1;

    public const float GateDefenseDisappearingTime = 45;

    /// <summary>
    /// A bastion box holds 14 slots and a seller 30, against 12 for a character.
    /// </summary>
    public const int MaxCharacterInventorySlots = 12;
    public const int BastionBoxInventorySlots = 14;
    public const int MaxSellerInventorySlots = 30;

    public const float PreparingExpeditionObjectTime = 30f;

    /// <summary>
    /// 1440 minutes is 24 × 60, one in-game day.
    /// </summary>
    public const float FreshItemRotTimeInGameMinutesMinimum = 1440f;
}
