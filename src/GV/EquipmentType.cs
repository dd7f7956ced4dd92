using System;

namespace GV
{
    /// <summary>
    /// How a piece of equipment is held or worn. Flags: WEAPON combines every weapon kind, so
    /// (type &amp; WEAPON) != 0 tells a weapon from other equipment.
    /// </summary>
    [Flags]
    public enum EquipmentType
    {
        None = 0,
        OneHanded = 1 << 0,
        TwoHanded = 1 << 1,
        /// <summary>
        /// Reflex, Short and Long are bows.
        /// </summary>
        Reflex = 1 << 2,
        Short = 1 << 3,
        Long = 1 << 4,
        Head = 1 << 5,
        WEAPON = OneHanded | TwoHanded | Reflex | Short | Long,
    }
}
