namespace GV
{
    /// <summary>
    /// The particular kind of weapon or held item, read together with EquipmentType to pick the
    /// animator set.
    /// </summary>
    public enum EquipmentSpecyficType
    {
        None,
        Sword,
        Axe,
        Bludgeon,
        Hammer,
        Spear,
        Berdish,
        Dagger,
        Bow,
        Torch,
        Shield,
    }
}
