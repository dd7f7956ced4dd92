/*
 * Holds shared UI colours, timings, morale changes, scavenging and attack hours, castle area
 * bounds, weather lighting, map borders and trade values. Most are consts. The night sight range,
 * hour lengths, time scales and day and night start hours are properties that read
 * StaticTagFinder.ModGeneralSettings on each access. GameHourInSeconds and both MapWorldBorders
 * vectors are mutable static fields with fixed starting values, so any code can change them for
 * all readers.
 */
using UnityEngine;

public static class OtherConstants
{
    public const string SakkalMajallaFontName = "SakkalMajalla";

    /// <summary>
    /// Hex strings with no leading #. Six-digit entries are RRGGBB, and eight-digit ones add a
    /// trailing alpha pair, where FF is opaque.
    /// </summary>
    public const string GreenColor = "1ece75";
    public const string YellowColor = "dfd23d";
    public const string RedColor = "d54022";
    public const string BlueColor = "3FB3C7FF";
    public const string OrangeColor = "ffa500ff";
    public const string BeigeColor = "BEAD90FF";
    public const string GreyColor = "5d5d5d";

    public readonly static Color WaterBlue = new Color(0.380f, 0.733f, 255f);
    /// <summary>
    /// The three-argument Color constructor leaves alpha at 1.
    /// </summary>
    public readonly static Color PoisonGreen = new Color(0f, 0.686f, 0f);
    /// <summary>
    /// White at 0.12 alpha.
    /// </summary>
    public readonly static Color ContextTransparentWhite = new Color(1f, 1f, 1f, 0.12f);
    public readonly static Color White = new Color(1f, 1f, 1f, 1f);

    public const string PlentyTooltipColor = "48d921";
    public const string AverageTooltipColor = "dee51f";
    public const string FewTooltipColor = "ec3838";

    public const float TooltipShowDelay = 0.25f;
    public const float EnemySpeechBubbleLifeSpan = 5f;
    public const float CharacterSpeechBubbleLifeSpan = 10f;
    public const float ExpeditionMaxTime = 40f;
    public const float CharacterMaxSightRange = 150f;

    /// <summary>
    /// All morale changes are negative. The one for an old character's death is a float (-0.5), the
    /// others ints.
    /// </summary>
    public const int MoraleChangeAfterDeathOfFriend = -2;
    public const int MoraleChangeAfterDeathOfDog = -1;
    public const int MoraleChangeAfterKillingDog = -2;
    public const float MoraleChangeAfterOldDeath = -0.5f;
    public const float HighLongTermMorale = 0.5f;

    public const int MaxDaysBeingDeadWhenWeDisplayCharacterCard = 1;

    /// <summary>
    /// These are layer indices, not masks. They match the navcube, IndestructableModels and
    /// NavcubeVisibleEditor bits in MaskConstans.UnityLayer. A mask needs 1 &lt;&lt; index, e.g. 1
    /// &lt;&lt; 8 = 256.
    /// </summary>
    public const int NavcubeLayer = 8;
    public const int ModelsLayer = 15;

    public const int NavcubeVisibleLayer = 21;

    public const float MaxDistanceToReturnToCastle = 5;

    //UI
    public const int UiCharacterStatusesCount = 6;
    public const float MouseOnItemScaleMultiplier = 1.25f;

    /// <summary>
    /// The first threshold (1) carries a 10 chance and the second (-1) a 50 chance. Both apply -10.
    /// </summary>
    public const int DowngradeHealingStatusFirstTreshold = 1;
    public const int DowngradeHealingStatusSecondTreshold = -1;
    public const int DowngradeHealingStatusFirstTresholdChance = 10;
    public const int DowngradeHealingStatusSecondTresholdChance = 50;
    public const int DowngradeHealingStatusFirstTresholdValue = -10;
    public const int DowngradeHealingStatusSecondTresholdValue = -10;
    public const float ScaleUpAndDownItemImageAnimationDelay = 0.2f;
    public const float ScaleUpAndDownItemAmountAnimationTime = 0.3f;
    public const float ScaleUpAndDownItemImageAnimationTime = 0.15f;
    public const float MinContainerAmountSize = 100f;
    public const float MaxContainerAmountSize = 150f;
    /// <summary>
    /// A fixed value, independent of the NightStartHour setting below.
    /// </summary>
    public const int EveningStartHour = 21;

    //Scavenging
    public const int ScavengeAlertLevelSafeHour = 2;
    /// <summary>
    /// Together with ScavengeMorningStartMinutes this gives a 4:30 start.
    /// </summary>
    public const float ScavengeMorningStartHour = 4f;
    public const float ScavengeMorningStartMinutes = 30f;
    public const int ScavengeStopSunHour = 8;
    public const int ScavengeExceededHour = 10;
    public const int DayStartMinute = 1;
    //Attack
    public const int MidnightHour = 24;
    public const int LastHourToTriggerNightAttack = 5;
    public const int PtakiSpawnDay = 7;

    /// <summary>
    /// LeftWing ends at Z 1844, where Center begins. Keep's Z range (2085–2248) overlaps Center's
    /// up to 2192. RightWing's X range (2068–2128) stays below Center's (from 2137).
    /// </summary>
    public const int MaxXLeftWing = 2389;
    public const int MinXLeftWing = 2069;
    public const int MaxZLeftWing = 1844;
    public const int MinZLeftWing = 1726;
    public const int MaxXCenter = 2399;
    public const int MinXCenter = 2137;
    public const int MaxZCenter = 2192;
    public const int MinZCenter = 1844;
    public const int MaxXKeep = 2433;
    public const int MinXKeep = 2210;
    public const int MaxZKeep = 2248;
    public const int MinZKeep = 2085;
    public const int MaxXRightWing = 2128;
    public const int MinXRightWing = 2068;
    public const int MaxZRightWing = 2183;
    public const int MinZRightWing = 2011;


	public const float MaxLightIntensivityTick = 0.9f;
	public const float MaxLightIntensivity = 4f;
	/// <summary>
	/// Thunder flashes come between 3 and 15 apart.
	/// </summary>
	public const float MinTimeToThunderflash = 3f;
	public const float MaxTimeToThunderflash = 15f;

    public const int ChanceToTakeFirstValueMorningProduction = 75;

    public const float MaxTimeDisplayedSpeech = 3.5f;

    public static float CharacterNightSightRange {
        get {
            return StaticTagFinder.ModGeneralSettings.CharacterNightSightRange;
        }
    }

    public static int DayGameHourInSeconds {
        get {
            return StaticTagFinder.ModGeneralSettings.DayGameHourInSeconds;
        }
    }
    public static int NightGameHourInSeconds {
        get {
            return StaticTagFinder.ModGeneralSettings.NightGameHourInSeconds;
        }
    }
    /// <summary>
    /// A fixed starting value of 15, not linked to the day or night settings above.
    /// </summary>
    public static float GameHourInSeconds = 15;

    public static float DefaultTimeScale {
        get {
            return StaticTagFinder.ModGeneralSettings.DefaultTimeScale;
        }
    }
    public static float SpeedUpTimeScale {
        get {
            return StaticTagFinder.ModGeneralSettings.SpeedUpTimeScale;
        }
    }
    public static float SlowDownTimeScale {
        get {
            return StaticTagFinder.ModGeneralSettings.SlowDownTimeScale;
        }
    }
    public static int DayStartHour {
        get {
            return StaticTagFinder.ModGeneralSettings.DayStartHour;
        }
    }
    public static int NightStartHour {
        get {
            return StaticTagFinder.ModGeneralSettings.NightStartHour;
        }
    }
    /// <summary>
    /// The smaller bound is in x and the larger in y: spans of 3479 along X and 3519.4 along Y.
    /// </summary>
    public static Vector2 MapWorldBordersX = new Vector2(-135, 3344);
    public static Vector2 MapWorldBordersY = new Vector2(132.9f, 3652.3f);
    public const int ZoomedMapSize = 3072;
    public const int DefaultMapSize = 1408;

    /// <summary>
    /// A byte, so values are limited to 0–255.
    /// </summary>
    public const byte MaxTimesSellerCanGetAngry = 3;

    /// <summary>
    /// Trade value 0 marks an item as not for sale. 3 and 15 are the low and high marks.
    /// </summary>
    public const float TradeValueNotForSale = 0;
    public const float TradeLittleValue = 3;
    public const float TradeHighValue = 15;

    public const int MaxBastionIssuesDisplayed = 5;

    public const int PigId = 2;
    public const int ChickenId = 3;
    public const int DestroyedTrebuchetId = 55;
}
