using System.Collections.Generic;
using FIMSpace.Basics;
using UnityEngine;

public class HierarchyShortcutSettings : MonoBehaviour
{
	public List<GameObject> GameObjects;
}
