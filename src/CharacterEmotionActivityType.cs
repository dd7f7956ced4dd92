/// <summary>
/// Emotion and activity animations a character can play. Unnumbered members continue from the
/// previous value, so Happy is 20, Clap 22, Beg 33 and Eating 55. Several values match
/// CharacterInterruptableActivityType members, such as Kneeling 32 and Drinking 54.
/// </summary>
public enum CharacterEmotionActivityType
{
	NONE,
	Treecutting,
	Digging,
	Pickaxe,
	CuttingGrass,
	Crafting,
	Shoveling = 7,
	GatheringPlants = 9,
	Pointing = 19,
	Happy,
	Unhappy = 23,
	No = 21,
	Clap,
	Sit = 30,
	LieDown,
	Kneeling,
	Beg,
	SittingOnBench,
	BellyDanceA,
	BellyDanceB,
	Talking,
	AddingResources,
	StartingFire,
	SittingByBonfire,
	SittingByBonfireAddingWood,
	SittingByBonfireBandageArm,
	SittingByBonfireCookingStart,
	SittingByBonfireEat,
	SittingByBonfireDrink,
	SittingByBonfireHealStomach,
	SittingByBonfirSharpenStick,
	SittingByBonfireExtinguishing,
	CraftingGround = 50,
	Fishing,
	FishingSucceed,
	Climbing,
	Drinking,
	Eating,
	Taunt1 = 100,
	ConnectWithObject = 999,
}
