public enum ItemContainer
{
	Default,				//only container that item can return to
	/// <summary>
	/// Values follow declaration order, ending with MaxOnePieceOfItem at 19.
	/// </summary>
	Granary,
	Magazine,
	Expedition,
	Animal,
	PassiveCrafting,
	Pile,
	CommonInventory,
	Hand,
	Ammo,
	Backpack,
	WaterSkin,
	TradePlayerOffer,
	TraderOffer,
	TraderStack,
	LightSource,
	Barrel,
	AnimalRoom,
	OnlyTake,
    MaxOnePieceOfItem,
}
