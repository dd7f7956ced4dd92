/*
 * Serializable pair that links a tooltip model to the prefab that displays it.
 */
using System;

[Serializable]
public class TooltipDictionary
{
	public TooltipModel TooltipModel;

	public TooltipBehaviourBase TooltipPrefab;
}
