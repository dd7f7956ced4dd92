/// <summary>
/// Projectile kinds split into client and server variants for bow and ballista.
/// </summary>
public enum ArrowType
{
	BowArrowClient,
	BowArrrowServer,
	BallistaBoltClient,
	BallistaBoltServer
}
