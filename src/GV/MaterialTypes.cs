namespace GV
{
    /// <summary>
    /// Material a piece of equipment is made of (EquipmentPrefab.MaterialType). The code copies it
    /// but reads no value, so none is declared.
    /// </summary>
    public enum MaterialTypes
    {
    }
}
