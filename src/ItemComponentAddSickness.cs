
/// <summary>
/// Item component holding only a sickness chance value, with no behaviour.
/// </summary>
public class ItemComponentAddSickness : ItemComponentBase
{
	public float SickChance;

	public ItemComponentAddSickness(ItemComponentType type)
		: base(type)
	{
	}

	public ItemComponentAddSickness()
	{
	}
}
