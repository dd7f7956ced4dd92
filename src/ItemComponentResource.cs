/*
 * Resource item component; only the typed constructor presets Category to WoodResources.
 */
using System;

[Serializable]
public class ItemComponentResource : ItemComponentBase
{
	public ItemCategory Category;
	public ItemComponentResource(ItemComponentType type)
		: base(type)
	{
		Category = ItemCategory.WoodResources;
	}

	public ItemComponentResource()
	{
	}
}
