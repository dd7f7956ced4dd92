/*
 * On Awake, when the flag is on and an animal data block is assigned, gives the sibling Building
 * the base data with that block appended to its components and switches the Building to use this
 * fake data.
 */
using PrineRel;
using UnityEngine;

public class BuildingFakeFill : MonoBehaviour
{
	private Building _building;
	public bool AddAnimalBuildingData;
	public AnimalBuildingData AnimalBuildingData;
	public BuildingBaseData BuildingBaseData;

	private void Awake()
	{
		_building = GetComponent<Building>();
		if (_building == null)
		{
			Debug.LogErrorFormat("{0} has BuildingFakeFill but no Building script.", gameObject.name);
			return;
		}

		if (AddAnimalBuildingData && AnimalBuildingData != null)
		{
			_building.FakeBuildingData = BuildingBaseData;
			_building.FakeBuildingData.Components.Add(AnimalBuildingData);
			_building.UseFakeBuildData = true;
		}
	}
}
