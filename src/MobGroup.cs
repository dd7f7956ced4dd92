/// <summary>
/// Mob groups by creature kind, from animals to undead and humans.
/// </summary>
public enum MobGroup
{
	Atrocity,
	Bear,
	Chicken,
	BoarBig,
	BoarSmall,
	Fox,
	Wolf,
	Goose,
	Moa,
	Skieleton,
	DrownMaiden,
	Ox,
	Ghost,
	Human,
	Giant,
	Spider
}
