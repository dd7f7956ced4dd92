/// <summary>
/// Pantry component data that adds nothing to the base fields.
/// </summary>
public class PantryComponentData : BuildingComponentDataBase
{
    public PantryComponentData() { }

    public PantryComponentData(BuildingType type) : base(type) { }
}
