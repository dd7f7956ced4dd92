/*
 * Holds the building being dragged and shows its model icon. StartDragging sets both, and
 * StopDragging clears the data and moves the icon to y -1000.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDraggedBuilding : MonoBehaviour
{
	public BuildingBaseData DraggedBuilding;
	public Image BuildingIcon;

	private Vector2 _outOfScreenPos = new Vector2(0, -1000);
	
	public void StartDragging(BuildingBaseData buildingData)
	{
		DraggedBuilding = buildingData;
		BuildingIcon.sprite = StaticTagFinder.IODatabase.GetModelIconForPath(buildingData.ModelPath);
	}

	public void StopDragging()
	{
		DraggedBuilding = null;
		transform.position = _outOfScreenPos;
	}
}
