/*
 * Collects tuning for events, weather, bombardment, AI shortages, traders and the daily changes to
 * thirst, hunger and fatigue. Fixed values are consts. The game-length count and the stat-change
 * hours and amounts come through StaticTagFinder from settings loaded at run time.
 * DaysBeforeGameEnd fetches its value on first read and keeps it in a private static field. The
 * stat properties read the settings again on every access, so they reflect whatever those settings
 * hold when read.
 */
using UnityEngine;

public static class EventConstants
{
	/// <summary>
	/// A 0 in the backing field means "not fetched yet", so the setting is queried on first read
	/// and then kept. If the query itself yields 0, it runs again on every read. The (int) cast
	/// drops any fractional part, e.g. 34.9 becomes 34.
	/// </summary>
	public static int DaysBeforeGameEnd {
		get {
			if (daysBeforeGameEnd_ == 0) {
				daysBeforeGameEnd_ = (int)
					StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetValueBySetting (StartingGameSettingsSettingType.NumberOfBattles,25,NoProjectile,35);
			}
			return daysBeforeGameEnd_;
		}
	}
	/// <summary>
	/// Static, so the cached count is shared by all callers for the whole run. Nothing in this
	/// class resets it.
	/// </summary>
	private static int daysBeforeGameEnd_;
	public const int ChanceForRescue = 50;
    public const int ChangeWeatherPeriodInMinutes = 320;
    public const int SickChance = 3;

    public const int TimeSkipButtonActiveHour = 12;
    public const int MinDesireTrebuchetHour = 10;
    public const int MaxDesireTrebuchetHour = 14;
    public const int MinHourToShot = 6;
    public const int MaxHourToShot = 10;
    public const float StoneRadiusOfHit = 20;
    public const float MaxCorpseRotation = 360f;

    public const float TerrainHeight = 500;

    /// <summary>
    /// The boxes are X/Z ranges. Box1 ends at X 2231, where Box2 and Box3 begin. Box2 and Box3 meet
    /// at Z 2057. Box4 and Box5 overlap where X is 2233–2244 and Z is 1813–1818.
    /// </summary>
    public const float Box1MinX = 2172;
    public const float Box1MaxX = 2231;
    public const float Box1MinZ = 2029;
    public const float Box1MaxZ = 2130;
    /// <summary>
    /// Box1 has no chance value of its own. The chances rise from 18 for Box2 to 88 for Box5.
    /// </summary>
    public const int ChanceToHitBox2 = 18;
    public const float Box2MinX = 2231;
    public const float Box2MaxX = 2302;
    public const float Box2MinZ = 2029;
    public const float Box2MaxZ = 2057;
    public const int ChanceToHitBox3 = 24;
    public const float Box3MinX = 2231;
    public const float Box3MaxX = 2259;
    public const float Box3MinZ = 2057;
    public const float Box3MaxZ = 2082;
    public const int ChanceToHitBox4 = 27;
    public const float Box4MinX = 2233;
    public const float Box4MaxX = 2300;
    public const float Box4MinZ = 1813;
    public const float Box4MaxZ = 2018;
    public const int ChanceToHitBox5 = 88;
    public const float Box5MinX = 2164;
    public const float Box5MaxX = 2244;
    public const float Box5MinZ = 1768;
    public const float Box5MaxZ = 1818;
    public const float TimeToRelease = 5f;
    public const int ScavengeExceededTimeChange = -99;
    public const float MinutesToCheckForRotting = 10;

    public const int DaysToGoOutside = 3;
    //AI
    public const int NoWood = 10;
    public const int NoFood = 5;
    /// <summary>
    /// Also passed as an argument in DaysBeforeGameEnd, so changing it changes that settings query
    /// too.
    /// </summary>
    public const int NoProjectile = 30;

    public const int WoodId = 1;
	/// <summary>
	/// A static field rather than a const, so it can be reassigned at run time and every later
	/// reader sees the new value.
	/// </summary>
	public static int DaysToUpgradeWorkshop = 6;

    // Visiting traders
    public const int HighEnoughMorale = -6;
    public const float BaseChance = 1f;
    public const float ChanceMultiplier = 2.5f;

    #region StatsChangesHours
    /// <summary>
    /// Each getter in this region forwards to the matching member of
    /// StaticTagFinder.ModGeneralSettings with no caching, unlike DaysBeforeGameEnd.
    /// </summary>
    public static int MorningStatChangeHour {
        get {
            return StaticTagFinder.ModGeneralSettings.MorningStatChangeHour;
        }
    }
    public static int NoonStatChangeHour {
        get {
            return StaticTagFinder.ModGeneralSettings.NoonStatChangeHour;
        }
    }
    public static int AfternoonStatChangeHour {
        get {
            return StaticTagFinder.ModGeneralSettings.AfternoonStatChangeHour;
        }
    }
    public static int EveningStatChangeHour {
        get {
            return StaticTagFinder.ModGeneralSettings.EveningStatChangeHour;
        }
    }
    #endregion
    #region StatsChangesValues
    /// <summary>
    /// The same pass-through pattern supplies the thirst, hunger and fatigue amounts for the four
    /// hours above, plus NewDisease.
    /// </summary>
    public static int MorningThirstChange {
        get {
            return StaticTagFinder.ModGeneralSettings.MorningThirstChange;
        }
    }
    public static int NoonThirstChange {
        get {
            return StaticTagFinder.ModGeneralSettings.NoonThirstChange;
        }
    }
    public static int AfternoonThirstChange {
        get {
            return StaticTagFinder.ModGeneralSettings.AfternoonThirstChange;
        }
    }
    public static int EveningThirstChange {
        get {
            return StaticTagFinder.ModGeneralSettings.EveningThirstChange;
        }
    }

    public static int MorningHungerChange {
        get {
            return StaticTagFinder.ModGeneralSettings.MorningHungerChange;
        }
    }
    public static int NoonHungerChange {
        get {
            return StaticTagFinder.ModGeneralSettings.NoonHungerChange;
        }
    }
    public static int AfternoonHungerChange {
        get {
            return StaticTagFinder.ModGeneralSettings.AfternoonHungerChange;
        }
    }
    public static int EveningHungerChange {
        get {
            return StaticTagFinder.ModGeneralSettings.EveningHungerChange;
        }
    }

    public static int MorningFatigueChange {
        get {
            return StaticTagFinder.ModGeneralSettings.MorningFatigueChange;
        }
    }
    public static int NoonFatigueChange {
        get {
            return StaticTagFinder.ModGeneralSettings.NoonFatigueChange;
        }
    }
    public static int AfternoonFatigueChange {
        get {
            return StaticTagFinder.ModGeneralSettings.AfternoonFatigueChange;
        }
    }
    public static int EveningFatigueChange {
        get {
            return StaticTagFinder.ModGeneralSettings.EveningFatigueChange;
        }
    }
    public static int NewDisease {
        get {
            return StaticTagFinder.ModGeneralSettings.NewDisease;
        }
    }
    #endregion
}
