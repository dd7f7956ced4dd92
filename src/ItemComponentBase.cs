using System;

[Serializable]
public class ItemComponentBase
{
	public ItemComponentType ComponentType;

	public ItemComponentBase()
	{
	}

	public ItemComponentBase(ItemComponentType type)
	{
		ComponentType = type;
	}

	//Use item button clicked
	public virtual bool Use(Item item, CharacterAction charAction)
	{
		return false;
	}

	//Returns true when can be used
	public virtual bool CanBeUsed(int itemId, Character character)
	{
		return false;
	}

	public virtual float GetUseTime()
	{
		return 0f;
	}
}
