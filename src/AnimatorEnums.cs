/// <summary>
/// Animator identifiers held as fixed int values instead of sequential ones, so each member's
/// number must stay exactly as written. Renumbering a member, or letting the compiler assign
/// values, would change the identifier it carries. Members can be negative because the values span
/// the full signed range of int, which is the enum's underlying type. Adding a member needs its own
/// explicit value.
/// </summary>
public enum AnimatorEnums
{
	Motion = -229464866,
	Vertical = 1358960330,
	Horizontal = 475924382,
	ActionType = 320896125,
	AttackID = -1849100831,
	AttackPhase = 1558104046,
	AttackInProgress = -1538704683,
	AnimSpeedModifier = -1249635657,
	AnimatorWeaponType = -1576728424,
	BendAngle = -1041730028,
	AltAttack = 1093520264,
	Block = 1121630246,
	CenterPose = 936527764,
	CanSwitch = 525947772,
	IsArmed = 2008476549,
	IsRU = 40076303,
	IsStruck = 260354647,
	IsStruckOnlyHead = 203396856,
	IsStruckWhileBlocking = -93491365,
	IsFullBodyStaggered = -2139450454,
	IsTopBodyStaggered = -428626171,
	IsNotGrounded = 963145889,
	Impact = -1012546255,
	IsSwimming = 1389764929,
	IsRightPose = 1599405939,
	IsProxy = -1244102372,
	IsCrafting = -892889948,
	IsKicking = -2113177742,
	Jump = 125937960,
	Number = -1858332062,
	RFF = -1444597782,
	RotationAngle = 1714659201,
	ShieldEquipped = 154774064,
	WalkStopAngle = -1446452560,
	InputMagnitude = -811395533,
	CharacterIsSpeedingUp = -1725256515,
	TriggerArming = 748566479,
	PlaySittingState = -1733863081,
	RandomAnimFloat = -1327472049,
	DeathStatus = 753786163,
	CameraStatus = -1857703543,
	BlockSide = 782427880,
	SwitchedToDisarmedState = -1326373976,
	AttackStarted = 919964588
}
