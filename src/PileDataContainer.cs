/*
 * Keeps a pile's editor randomization settings in step with the item database: from Start on,
 * removing an item drops every RandomizeBoundaries entry with that id.
 */
using System.Collections.Generic;
using UnityEngine;

public class PileDataContainer : MonoBehaviour
{
	public int Id;

	public int ModelId;

	public string PrefabName;

	public Sprite EditorIcon;

	public List<RandomValue> RandomizeBoundaries = new List<RandomValue>();

	public void Start()
	{
		StaticTagFinder.ItemDatabase.OnItemRemoved += RemoveEditorItems;
	}

	private void OnDestroy()
	{
		StaticTagFinder.ItemDatabase.OnItemRemoved -= RemoveEditorItems;
	}

	private void RemoveEditorItems(int id)
	{
		// Iterating backwards keeps indices valid after removals.
		for (int i = RandomizeBoundaries.Count - 1; i >= 0; i--)
		{
			if (RandomizeBoundaries[i].Id == id)
			{
				RandomizeBoundaries.Remove(RandomizeBoundaries[i]);
			}
		}
	}
}
