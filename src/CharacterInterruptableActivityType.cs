/// <summary>
/// Interruptable activities whose numbers match the emotion enum, such as LieDown 31 and Eating 55.
/// </summary>
public enum CharacterInterruptableActivityType
{
	NONE,
	TreeCutting,
	Digging,
	Pickaxe,
	CuttingGrass,
	DefaultInteraction,
	Sitting,
	AfkShoveling,
	StandUp,
	Gathering,
	Complaining,
	Kneeling = 32,
	Drinking = 54,
	Eating,
	LieDown = 31
} 
