
/// <summary>
/// Item component with no data or overrides; only its ComponentType distinguishes it.
/// </summary>
public class ItemComponentResistant : ItemComponentBase
{
	public ItemComponentResistant(ItemComponentType type)
		: base(type)
	{
	}

	public ItemComponentResistant()
	{
	}
}
