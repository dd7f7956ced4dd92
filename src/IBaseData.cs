/// <summary>
/// Marks a class as base data of the mod files (data kept in the XML of a scenario). The code only
/// names it on the classes that implement it, so it declares no members.
/// </summary>
public interface IBaseData
{
}
