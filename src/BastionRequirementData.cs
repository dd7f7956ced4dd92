/*
 * Describes one bastion requirement: which bastion measure it concerns, the defender state,
 * whether Value is relative, the comparison, how many days a status must persist, and a food flag.
 * Instances start empty, are copied from a model instance, or are restored from a save-game row.
 * The two SetType overloads translate task-side and node-side requirement enums into the shared
 * BastionRequirementType, so both kinds of caller end up with the same requirement representation.
 */
using System;

[Serializable]
public class BastionRequirementData
{
    public BastionRequirementType RequirementType;
    public BastionDefenderState BastionDefenderState;
    public bool IsRelativeValue;
    /// <summary>
    /// The editor attribute is given 1 and 999, but neither constructor clamps Value, so a copied
    /// or restored value outside that span is kept as is.
    /// </summary>
    [SiegeEditorRange(1f, 999f, false)]
    [SiegeEditorCustomWidth(170f)]
    public float Value;
    public RelationshipOfOrder RelationshipOfOrder;
    [SiegeEditorRange(1f, 100f, false)]
    public int DaysOfStatusPersisting;
    public bool IsFood;

    public BastionRequirementData()
    {
    }

    /// <summary>
    /// All fields are value types or enums, so the new instance shares nothing with modelData and
    /// can be edited on its own.
    /// </summary>
    public BastionRequirementData(BastionRequirementData modelData)
    {
        RequirementType = modelData.RequirementType;
        BastionDefenderState = modelData.BastionDefenderState;
        IsRelativeValue = modelData.IsRelativeValue;
        Value = modelData.Value;
        RelationshipOfOrder = modelData.RelationshipOfOrder;
        DaysOfStatusPersisting = modelData.DaysOfStatusPersisting;
        IsFood = modelData.IsFood;
    }

    /// <summary>
    /// Restores the same seven fields from a save-game row; no field is derived or checked.
    /// </summary>
    public BastionRequirementData(BastionRequirementSaveGameRow row)
    {
        RequirementType = row.RequirementType;
        BastionDefenderState = row.BastionDefenderState;
        IsRelativeValue = row.IsRelativeValue;
        Value = row.Value;
        RelationshipOfOrder = row.RelationshipOfOrder;
        DaysOfStatusPersisting = row.DaysOfStatusPersisting;
        IsFood = row.IsFood;
    }

    public void SetType(TodoRequirementType reqType)
    {
        switch (reqType)
        {
            case TodoRequirementType.BastionStrength: RequirementType = BastionRequirementType.Strength; break;
            case TodoRequirementType.BastionSoldiers: RequirementType = BastionRequirementType.Soldiers; break;
            case TodoRequirementType.BastionFortifications: RequirementType = BastionRequirementType.Defence; break;
            case TodoRequirementType.BastionArmament: RequirementType = BastionRequirementType.Armament; break;
            case TodoRequirementType.BastionApprovisation: RequirementType = BastionRequirementType.Approvisation; break;
            case TodoRequirementType.BastionMorale: RequirementType = BastionRequirementType.Morale; break;
        }
    }

    /// <summary>
    /// Mirrors the overload above for NodeRequirementType with the same six mappings, including
    /// Fortifications to Defence; unmatched values leave RequirementType unchanged.
    /// </summary>
    public void SetType(NodeRequirementType reqType)
    {
        switch (reqType)
        {
            case NodeRequirementType.BastionStrength: RequirementType = BastionRequirementType.Strength; break;
            case NodeRequirementType.BastionSoldiers: RequirementType = BastionRequirementType.Soldiers; break;
            case NodeRequirementType.BastionFortifications: RequirementType = BastionRequirementType.Defence; break;
            case NodeRequirementType.BastionArmament: RequirementType = BastionRequirementType.Armament; break;
            case NodeRequirementType.BastionApprovisation: RequirementType = BastionRequirementType.Approvisation; break;
            case NodeRequirementType.BastionMorale: RequirementType = BastionRequirementType.Morale; break;
        }
    }
}
