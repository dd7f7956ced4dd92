/*
 * Acts as a building's pantry: interacting opens the shared common inventory instead of starting
 * work, and setup copies workpoints and button placement from the building model.
 */
using UnityEngine;

public class PantryObject : InteractiveObjectBase
{
	public override BuildingComponentDataBase ComponentData
	{
		get
		{
			return PantryComponent;
		}
	}

	public PantryComponentData PantryComponent { get; private set; }

	public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
	{
		StaticTagFinder.CommonInventory.OpenCommonInventory(breakWork: true, hideCloseButton: false);
		characterAction.IsInteractingWithObject = false;
		characterAction.TargetInteractive = null;
		// Clearing the interaction flags and returning false releases the character at once, so no
		// work is queued.
		return false;
	}

	public void InitData(PantryComponentData pantryComponentData, Building building)
	{
		_buildingData = StaticTagFinder.IODatabase.GetBuildingData(building.BuildingId);
		_workType = WorkType.Storaging;
		Building = building;
		PantryComponent = pantryComponentData;
		_transform = building.BuildingModel.GetSimpleWorkpoint;
		WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
		WorkPoints = building.BuildingModel.WorkPoints;
		ButtonPlace = building.BuildingModel.ButtonPlace;
		// Registration waits for the characters manager when it is not yet initialized.
		if (StaticTagFinder.CharactersManager.IsInitialized)
		{
			RegisterToVisibilityManager();
		}
		else
		{
			StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
		}
	}
}
