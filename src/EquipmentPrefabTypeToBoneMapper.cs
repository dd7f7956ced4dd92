/*
 * Maps equipment prefab types to bone names through a dictionary filled once in the static
 * constructor; a type without an entry throws KeyNotFoundException on lookup.
 */
using System.Collections.Generic;

public static class EquipmentPrefabTypeToBoneMapper
{
    private static Dictionary<EquipmentPrefabType, string> _mapper;

    public static string MapEquipmentPrefabTypeToBone(EquipmentPrefabType type)
    {
        return _mapper[type];
    }

    static EquipmentPrefabTypeToBoneMapper()
    {
        _mapper = new Dictionary<EquipmentPrefabType, string>
        {
            { EquipmentPrefabType.OneHandedSword,  EquipmentReferences.BronHandR },
            { EquipmentPrefabType.TwoHandedAxe, "bb" }
        };
    }
}
