/*
 * Maps each Statistics value to what the interface shows for it: a small icon, a large icon, a
 * color, a tooltip description and a short label. The description and the label are both built
 * from LanguageManager.Translate keys. Values come in six groups (hunger, thirst, fatigue, wounds,
 * sickness and sadness), each with levels 0 to 4. Colors take two steps: GetStateFromSituationEnum
 * folds the five levels into bands 0 to 3, then GetColorFromState picks one of the four serialized
 * colors. The band and text helpers are static, so they need no instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsManager : MonoBehaviour
{
    /// <summary>
    /// Small icons returned by GetIcon, one per group; sickness uses HealthIcon and wounds use
    /// BleedIcon.
    /// </summary>
    public Sprite BleedIcon;
    public Sprite DrinkIcon;
    public Sprite FoodIcon;
    public Sprite HealthIcon;
    public Sprite SadIcon;
    public Sprite TiredIcon;

    /// <summary>
    /// Large icons returned by GetLargeIcon, which, unlike GetIcon, also covers level 0.
    /// </summary>
    public Sprite FatigueLargeIcon;
    public Sprite HungerLargeIcon;
    public Sprite ThirstLargeIcon;
    public Sprite WoundsLargeIcon;
    public Sprite HealthLargeIcon;
    public Sprite MoraleLargeIcon;

    /// <summary>
    /// Colors for bands 0 to 3 in that order; VeryGoodColor also serves as the fallback for any
    /// other band.
    /// </summary>
    public Color VeryGoodColor;
    public Color GoodColor;
    public Color NormalColor;
    public Color BadColor;

    /// <summary>
    /// Level 0 values have no case and fall to default, so they return null just like unknown
    /// values; for example Hunger0 gives null and Hunger1 gives FoodIcon.
    /// </summary>
    public Sprite GetIcon(Statistics situation)
    {
        switch (situation)
        {
            case Statistics.Hunger1:
            case Statistics.Hunger2:
            case Statistics.Hunger3:
            case Statistics.Hunger4:
                return FoodIcon;
            case Statistics.Thirst1:
            case Statistics.Thirst2:
            case Statistics.Thirst3:
            case Statistics.Thirst4:
                return DrinkIcon;
            case Statistics.Fatigue1:
            case Statistics.Fatigue2:
            case Statistics.Fatigue3:
            case Statistics.Fatigue4:
                return TiredIcon;
            case Statistics.Wounds1:
            case Statistics.Wounds2:
            case Statistics.Wounds3:
            case Statistics.Wounds4:
                return BleedIcon;
            case Statistics.Sickness1:
            case Statistics.Sickness2:
            case Statistics.Sickness3:
            case Statistics.Sickness4:
                return HealthIcon;
            case Statistics.Sadness1:
            case Statistics.Sadness2:
            case Statistics.Sadness3:
            case Statistics.Sadness4:
                return SadIcon;
            default:
                return null;
        }
    }

    /// <summary>
    /// Every level from 0 to 4 of a group returns the same large icon; only values outside the six
    /// groups return null.
    /// </summary>
    public Sprite GetLargeIcon(Statistics situation)
    {
        switch (situation)
        {
            case Statistics.Hunger0:
            case Statistics.Hunger1:
            case Statistics.Hunger2:
            case Statistics.Hunger3:
            case Statistics.Hunger4:
                return HungerLargeIcon;
            case Statistics.Thirst0:
            case Statistics.Thirst1:
            case Statistics.Thirst2:
            case Statistics.Thirst3:
            case Statistics.Thirst4:
                return ThirstLargeIcon;
            case Statistics.Fatigue0:
            case Statistics.Fatigue1:
            case Statistics.Fatigue2:
            case Statistics.Fatigue3:
            case Statistics.Fatigue4:
                return FatigueLargeIcon;
            case Statistics.Wounds0:
            case Statistics.Wounds1:
            case Statistics.Wounds2:
            case Statistics.Wounds3:
            case Statistics.Wounds4:
                return WoundsLargeIcon;
            case Statistics.Sickness0:
            case Statistics.Sickness1:
            case Statistics.Sickness2:
            case Statistics.Sickness3:
            case Statistics.Sickness4:
                return HealthLargeIcon;
            case Statistics.Sadness0:
            case Statistics.Sadness1:
            case Statistics.Sadness2:
            case Statistics.Sadness3:
            case Statistics.Sadness4:
                return MoraleLargeIcon;
            default:
                return null;
        }
    }

    /// <summary>
    /// Example: Wounds1 maps to band 1 and returns GoodColor, while Hunger1 maps to band 0 and
    /// returns VeryGoodColor.
    /// </summary>
    public Color GetColorForSituationEnum(Statistics situation)
    {
        var state = GetStateFromSituationEnum(situation);
        return GetColorFromState(state);
    }

    /// <summary>
    /// Hunger, thirst, fatigue and sadness fold levels 0 and 1 into band 0. Wounds and sickness
    /// instead fold levels 1 and 2 into band 1, so their first level already shows worse. Level 3
    /// always gives band 2 and level 4 gives band 3. An unknown value logs an error and returns 0.
    /// </summary>
    public static int GetStateFromSituationEnum(Statistics situation)
    {
        switch (situation)
        {
            case Statistics.Hunger0: return 0;
            case Statistics.Hunger1: return 0;
            case Statistics.Hunger2: return 1;
            case Statistics.Hunger3: return 2;
            case Statistics.Hunger4: return 3;
            case Statistics.Thirst0: return 0;
            case Statistics.Thirst1: return 0;
            case Statistics.Thirst2: return 1;
            case Statistics.Thirst3: return 2;
            case Statistics.Thirst4: return 3;
            case Statistics.Fatigue0: return 0;
            case Statistics.Fatigue1: return 0;
            case Statistics.Fatigue2: return 1;
            case Statistics.Fatigue3: return 2;
            case Statistics.Fatigue4: return 3;
            case Statistics.Wounds0: return 0;
            case Statistics.Wounds1: return 1;
            case Statistics.Wounds2: return 1;
            case Statistics.Wounds3: return 2;
            case Statistics.Wounds4: return 3;
            case Statistics.Sickness0: return 0;
            case Statistics.Sickness1: return 1;
            case Statistics.Sickness2: return 1;
            case Statistics.Sickness3: return 2;
            case Statistics.Sickness4: return 3;
            case Statistics.Sadness0: return 0;
            case Statistics.Sadness1: return 0;
            case Statistics.Sadness2: return 1;
            case Statistics.Sadness3: return 2;
            case Statistics.Sadness4: return 3;
            default:
                Debug.LogError("Cant find stats icon color for " + situation);
                return 0;
        }
    }

    /// <summary>
    /// GetStateFromSituationEnum only returns 0 to 3, so the default branch is reached only by
    /// other callers of this private method.
    /// </summary>
    private Color GetColorFromState(int state)
    {
        switch (state)
        {
            case 0:
                return VeryGoodColor;
            case 1:
                return GoodColor;
            case 2:
                return NormalColor;
            case 3:
                return BadColor;
            default:
                return VeryGoodColor;
        }
    }

    /// <summary>
    /// The levels that return an empty string match band 0 of GetStateFromSituationEnum, except
    /// Sadness2, which is in band 1 yet still returns empty. Levels 3 and 4 append a blank line and
    /// a generic explanation after the speech line. Example: Hunger4 returns
    /// Translate("SpeechImHungry3_1"), then "\n\n", then
    /// Translate("TooltipStatisticExplainationEnum4").
    /// </summary>
    public static string GetStatisticTranslatedDescription(Statistics situation)
    {
        switch (situation)
        {
            case Statistics.Fatigue0:
            case Statistics.Fatigue1:
                return String.Empty;
            // Fatigue2 and Fatigue3 share the same speech key, and only the level 3 and 4 text
            // differs by its appended explanation.
            case Statistics.Fatigue2:
                return LanguageManager.Translate("SpeechImFatigued2_1");
            case Statistics.Fatigue3:
                return $"{LanguageManager.Translate("SpeechImFatigued2_1")}\n\n{LanguageManager.Translate("TooltipStatisticExplainationEnum3")}";
            case Statistics.Fatigue4:
                return $"{LanguageManager.Translate("SpeechImFatigued3_1")}\n\n{LanguageManager.Translate("TooltipStatisticExplainationEnum4")}";

            case Statistics.Hunger0:
            case Statistics.Hunger1:
                return String.Empty;
            case Statistics.Hunger2:
                return LanguageManager.Translate("SpeechImHungry2_1");
            // Hunger3 and Hunger4 share one speech key and differ only in the explanation appended
            // after it; thirst follows the same pattern.
            case Statistics.Hunger3:
                return $"{LanguageManager.Translate("SpeechImHungry3_1")}\n\n{LanguageManager.Translate("TooltipStatisticExplainationEnum3")}";
            case Statistics.Hunger4:
                return $"{LanguageManager.Translate("SpeechImHungry3_1")}\n\n{LanguageManager.Translate("TooltipStatisticExplainationEnum4")}";

            case Statistics.Thirst0:
            case Statistics.Thirst1:
                return String.Empty;
            case Statistics.Thirst2:
                return LanguageManager.Translate("SpeechImThirsty2_1");
            case Statistics.Thirst3:
                return $"{LanguageManager.Translate("SpeechImThirsty3_1")}\n\n{LanguageManager.Translate("TooltipStatisticExplainationEnum3")}";
            case Statistics.Thirst4:
                return $"{LanguageManager.Translate("SpeechImThirsty3_1")}\n\n{LanguageManager.Translate("TooltipStatisticExplainationEnum4")}";

            // Wounds and sickness return text from level 1, matching their earlier move to band 1
            // in the color mapping; levels 1 and 2 share one key.
            case Statistics.Wounds0:
                return String.Empty;
            case Statistics.Wounds1:
            case Statistics.Wounds2:
                return LanguageManager.Translate("SpeechImWounded2_1");
            case Statistics.Wounds3:
                return $"{LanguageManager.Translate("SpeechImWounded2_1")}\n\n{LanguageManager.Translate("TooltipStatisticExplainationEnum3")}";
            case Statistics.Wounds4:
                return $"{LanguageManager.Translate("SpeechImWounded3_1")}\n\n{LanguageManager.Translate("TooltipStatisticExplainationEnum4")}";


            case Statistics.Sickness0:
                return String.Empty;
            case Statistics.Sickness1:
            case Statistics.Sickness2:
                return LanguageManager.Translate("SpeechImSick2_1");
            case Statistics.Sickness3:
                return $"{LanguageManager.Translate("SpeechImSick2_1")}\n\n{LanguageManager.Translate("TooltipStatisticExplainationEnum3")}";
            case Statistics.Sickness4:
                return $"{LanguageManager.Translate("SpeechImSick3_1")}\n\n{LanguageManager.Translate("TooltipStatisticExplainationEnum4")}";


            case Statistics.Sadness0:
            case Statistics.Sadness1:
            case Statistics.Sadness2:
                return String.Empty;
            // Sadness has no speech line, so levels 3 and 4 show only the generic explanation
            // text.
            case Statistics.Sadness3:
                return LanguageManager.Translate("TooltipStatisticExplainationEnum3");
            case Statistics.Sadness4:
                return LanguageManager.Translate("TooltipStatisticExplainationEnum4");
            // Unknown values return an empty string without logging, unlike
            // GetStateFromSituationEnum.
            default:
                return String.Empty;
        }
    }

    /// <summary>
    /// Returns a distinct translated label for each of the thirty levels, so unlike the tooltip it
    /// never gives an empty string for a known value, only for an unknown one. The keys are passed
    /// to Translate exactly as written.
    /// </summary>
    public static string EnumToStringChanger(Statistics situation)
    {
        switch (situation)
        {
            case Statistics.Fatigue0:
                return LanguageManager.Translate("StatisticRested");
            case Statistics.Fatigue1:
                return LanguageManager.Translate("StatisticLessThanFresh");
            case Statistics.Fatigue2:
                return LanguageManager.Translate("StatisticMederatelyTired");
            case Statistics.Fatigue3:
                return LanguageManager.Translate("StatisticExtremelyTired");
            case Statistics.Fatigue4:
                return LanguageManager.Translate("StatisticExhausted");

            // The label for Hunger1 is the "StatisticHungry" key even though that level still
            // falls in color band 0.
            case Statistics.Hunger0:
                return LanguageManager.Translate("StatisticFed");
            case Statistics.Hunger1:
                return LanguageManager.Translate("StatisticHungry");
            case Statistics.Hunger2:
                return LanguageManager.Translate("StatisticEmptyStomach");
            case Statistics.Hunger3:
                return LanguageManager.Translate("StatisticHalfStarved");
            case Statistics.Hunger4:
                return LanguageManager.Translate("StatisticStarving");

            case Statistics.Thirst0:
                return LanguageManager.Translate("StatisticHydrated");
            case Statistics.Thirst1:
                return LanguageManager.Translate("StatisticDryThroat");
            case Statistics.Thirst2:
                return LanguageManager.Translate("StatisticThirsty");
            case Statistics.Thirst3:
                return LanguageManager.Translate("StatisticVeryThirsty");
            case Statistics.Thirst4:
                return LanguageManager.Translate("StatisticDehydrated");

            // Each group runs from a positive label at level 0 to its most severe label at level
            // 4; the order of cases follows the level numbers.
            case Statistics.Wounds0:
                return LanguageManager.Translate("StatisticFit");
            case Statistics.Wounds1:
                return LanguageManager.Translate("StatisticSlightlyWounded");
            case Statistics.Wounds2:
                return LanguageManager.Translate("StatisticWounded");
            case Statistics.Wounds3:
                return LanguageManager.Translate("StatisticBadlyWounded");
            case Statistics.Wounds4:
                return LanguageManager.Translate("StatisticMortallyWounded");

            case Statistics.Sickness0:
                return LanguageManager.Translate("StatisticHealthy");
            case Statistics.Sickness1:
                return LanguageManager.Translate("StatisticSlightlySick");
            case Statistics.Sickness2:
                return LanguageManager.Translate("StatisticSick");
            case Statistics.Sickness3:
                return LanguageManager.Translate("StatisticVerySick");
            case Statistics.Sickness4:
                return LanguageManager.Translate("StatisticTerminallyIll");

            case Statistics.Sadness0:
                return LanguageManager.Translate("StatisticMotivated");
            case Statistics.Sadness1:
                return LanguageManager.Translate("StatisticWorried");
            case Statistics.Sadness2:
                return LanguageManager.Translate("StatisticSad");
            case Statistics.Sadness3:
                return LanguageManager.Translate("StatisticDejected");
            case Statistics.Sadness4:
                return LanguageManager.Translate("StatisticDepressed");
            default:
                return String.Empty;
        }
    }

}
