/*
 * Holds an animal status type number, a RelationshipOfOrder and a float Value; instances start
 * empty, are copied field by field from another instance, or are restored from a save-game row.
 */
using System;

[Serializable]
public class AnimalStatusData
{
    public int AnimalStatusType;
    public RelationshipOfOrder RelationshipOfOrder;
    public float Value;

    public AnimalStatusData()
    {
    }

    public AnimalStatusData(AnimalStatusData modelData)
    {
        AnimalStatusType = modelData.AnimalStatusType;
        RelationshipOfOrder = modelData.RelationshipOfOrder;
        Value = modelData.Value;
    }

    public AnimalStatusData(AnimalStatusDataSaveGameRow saveGameRow)
    {
        AnimalStatusType = saveGameRow.AnimalStatusType;
        RelationshipOfOrder = saveGameRow.RelationshipOfOrder;
        Value = saveGameRow.Value;
    }
}
