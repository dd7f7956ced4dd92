/*
 * Item component for an item held in hand, with a priority, an ammo requirement and a prefab name.
 */
using UnityEngine;

public class ItemComponentInHand : ItemComponentBase
{
	public int Priority;	
	public bool NeedsAmmo;
	public string PrefabName = "prefab_WarriorsClub";
	public ItemComponentInHand(ItemComponentType type) : base(type)
	{
	}

	public ItemComponentInHand()
	{
	}
}
