/*
 * Converts a WorkType into the key used to look up its translated label.
 */
using UnityEngine;

public static class WorkTypeManager
{
    /// <summary>
    /// Declared as an extension method, so callers can write workType.ToTranslateableString().
    /// </summary>
    public static string ToTranslateableString(this WorkType workType)
    {
        // Each case returns a fixed key, and most follow the pattern WorkType plus the enum name;
        // for example, Cooking gives WorkTypeCooking.
        switch (workType)
        {
            // None maps to the idle key rather than to a key built from its own name.
            case WorkType.None:                 return "WorkTypeIdle";
            case WorkType.Sleeping:             return "WorkTypeSleeping";
            case WorkType.Guarding:             return "WorkTypeGuarding";
            case WorkType.Cooking:              return "WorkTypeCooking";
            case WorkType.ChoppingTrees:        return "WorkTypeChoppingTrees";
            case WorkType.Eating:               return "WorkTypeEating";
            case WorkType.Healing:              return "WorkTypeHealing";
            case WorkType.Sheltering:           return "WorkTypeSheltering";
            case WorkType.Building:             return "WorkTypeBuilding";
            case WorkType.CatapultHandling:     return "WorkTypeCatapultHandling";
            case WorkType.Walking:              return "WorkTypeWalking";
            case WorkType.Gathering:            return "WorkTypeGathering";
            case WorkType.Feeding:              return "WorkTypeFeeding";
            case WorkType.Killing:              return "WorkTypeKilling";
            case WorkType.Drinking:             return "WorkTypeDrinking";
            case WorkType.Collecting:           return "WorkTypeCollecting";
            case WorkType.Fighting:             return "WorkTypeFighting";
            case WorkType.Crafting:             return "WorkTypeCrafting";
            case WorkType.Loading:              return "WorkTypeLoading";
            case WorkType.Demolishing:          return "WorkTypeDemolishing";
            case WorkType.Repairing:            return "WorkTypeRepairing";
            case WorkType.TakingMedicines:      return "WorkTypeTakingMedicines";
            case WorkType.Running:              return "WorkTypeRunning";
            case WorkType.Burying:              return "WorkTypeBurying";
            case WorkType.Reading:              return "WorkTypeReading";
            case WorkType.Speaking:             return "WorkTypeSpeaking";
            case WorkType.Storaging:            return "WorkTypeStoraging";
            case WorkType.Hiding:               return "WorkTypeHiding";
            case WorkType.Burning:              return "WorkTypeBurning";
            case WorkType.WellUsage:            return "WorkTypeWellUsage";
            case WorkType.Unlocking:            return "WorkTypeUnlocking";
            case WorkType.DrainingWater:        return "DrainingWater";
            case WorkType.Pouring:              return "WorkTypePouring";
            // Rummaging and Preparing reuse the Gathering and Crafting keys, so they display the
            // same labels as those work types.
            case WorkType.Rummaging:            return "WorkTypeGathering";
            case WorkType.Preparing:            return "WorkTypeCrafting";
            case WorkType.PickingVegetables:    return "WorkTypePickingVegetables";
        }
        // Any value without a case logs a warning and gets an empty string, so callers receive no
        // label instead of an exception.
        Debug.LogWarning("missing translation for worktype: " + workType);
        return string.Empty;
    }
}
