namespace GV
{
    /// <summary>
    /// Size class of a piece of equipment (EquipmentPrefab.Size). The code copies it but reads no
    /// value, so none is declared.
    /// </summary>
    public enum ItemSize
    {
    }
}
