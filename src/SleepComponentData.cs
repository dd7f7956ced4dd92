/*
 * Holds sleep settings; only InteractiveDistance is public, and the private Recipes list starts
 * empty.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class SleepComponentData : BuildingComponentDataBase
{
	public float InteractiveDistance;

	List<RecipeData> Recipes = new List<RecipeData>();

	public SleepComponentData() { }
	public SleepComponentData(BuildingType type) : base(type) { }
}
