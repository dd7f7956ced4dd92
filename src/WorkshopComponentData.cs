/*
 * Holds a serializable list of workshop building entries; the type-taking constructor sets
 * BuildingType to Workshop whatever type was passed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;



[Serializable]
public class WorkshopComponentData : BuildingComponentDataBase
{
	public List<WorkshopBuildingData> Buildings = new List<WorkshopBuildingData>();

	public WorkshopComponentData() : base() { }
	public WorkshopComponentData(BuildingType type) : base (type)
	{
		BuildingType = BuildingType.Workshop;
	}

	
}
