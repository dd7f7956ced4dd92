/*
 * Restores the saved day from the first save row and resets the clock to the day start hour.
 */
using UnityEngine;

public class CastleLoader : MonoBehaviour
{
	public void LoadDay(ISaveGameTable table)
	{
		var row = table.Rows[0] as ConsistentDataSaveGameRow;
		Castle.ChangeDay(row.Day);
		Castle.ChangeHour(OtherConstants.DayStartHour);
		row.OnSaveRequested += OnSave;
	}

	private void OnSave(ISaveGameRow row) 
	{
		// On save, the row is given an empty data array.
		row.SetData(new object[0]);
	}
}
