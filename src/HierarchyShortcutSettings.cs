/*
 * Holds a list of GameObjects that Unity serializes with the component; there is no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class HierarchyShortcutSettings : MonoBehaviour
{
	public List<GameObject> GameObjects;
}
