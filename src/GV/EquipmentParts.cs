namespace GV
{
    /// <summary>
    /// Parts of other equipment that a piece hides when worn (EquipmentPrefab.CulledEquipmentParts).
    /// The code keeps lists of them but reads no value, so none is declared.
    /// </summary>
    public enum EquipmentParts
    {
    }
}
