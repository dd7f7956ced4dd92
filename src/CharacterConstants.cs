/// <summary>
/// Groups the fixed numbers shared by the character code: party size, stat level thresholds, stat
/// and morale ranges, fatigue stamina values, and movement and combat distances and timings.
/// ApplyStatisticChangeOnIntro clamps stats to MinStatValue..MaxStatValue and morale to
/// MinMoraleValue..MaxMoraleValue. Text event consequences instead use DownBorderStatValue as the
/// lower stat bound.
/// </summary>
public class CharacterConstants
{
    public const int MaxCharactersCount = 4;

    public const int HighestLevel = 81;
    public const int MediumLevel = 61;
    public const int LowLevel = 41;
    public const int BadLevel = 21;
    public const int CriticalLevel = 0;

    public const int MinStatValue = 0;
    public const int DownBorderStatValue = 1;
    public const int MaxStatValue = 100;

    public const float MaxMoraleValue = 3f;
    public const float HappyMoraleLevel = 1f;
    public const float MiddleMoraleLevel = -0.5f;
    public const float SadMoraleLevel = -2f;
    public const float DejectedMoraleLevel = -4f;
    public const float DepressedMoraleLevel = -6f;
    public const float MinMoraleValue = -8f;

    public const float Fatigue1StaminaChange = 90f;
    public const float Fatigue2StaminaChange = 80f;
    public const float Fatigue3StaminaChange = 60f;
    public const float Fatigue4and5StaminaChange = 30f;

    public const float DestinationTooFarAwayAtScavenge = 330f;
    /// <summary>
    /// Equals 330 squared, the square of DestinationTooFarAwayAtScavenge, for comparing against
    /// squared distances without a square root.
    /// </summary>
    public const float DestinationTooFarAwayAtScavengeSquered = 108900f;
    public const float TimeToChangeBoosterToNormalAttackType = 25f;

    public const float AssasinateMaxDistance = 30f;
    public const float HiddenAssasinateMaxDistance = 50f;
    public const float DefaultBladeLenght = 5f;
    public const float TargetLerpingTimeOfAnimations = 0.3f;
    public const float NonFigtingStoppingDistance = 1f;
    public const float FigtingStoppingDistanceMultiplier = 0.9f;
    public const float FigtingStoppingDistanceWithoutWeapon = 10f;
    public const float FigtingSkillActiveTime = 45f;
    public const float FigtingSkillCooldownTime = 15f;
    public const float FigtingSkillBlinkingTime = 5.85f;
    public const float FigtingSkillOneBlinkTickTime = 0.1f;
    public const float FigtingSkillOneBlinkTickValue = 0.1f;
    /// <summary>
    /// Equals FigtingSkillActiveTime minus FigtingSkillBlinkingTime: 45 - 5.85 = 39.15.
    /// </summary>
    public static readonly float TimeNeedToWaitToStartBlinkFightingSkill = 39.15f;
    public const float SetDestinationToleranceDistanceSquared = 0.1f;
}
