/*
 * Holds equipment parts in a list pre-filled with null entries, so it has a fixed length before
 * any part is assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentSet : ScriptableObject
{
	public List<EquipmentPrefab> PartsOfTheSet = new List<EquipmentPrefab> {null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null};
}
