/// <summary>
/// Declares the shared vocabulary of enumerations, constant holders and two small data structs that
/// the rest of the program switches on and stores. Most enums take implicit numbering from zero in
/// declaration order, so inserting a member in the middle shifts every later value. Situation,
/// Statistics, Slot, SafeActionPiorities, RenderResolutions and SkinBlendMode pin explicit numbers
/// instead, so their values stay fixed wherever members are placed. Node links into a graph through
/// NodeType and integer ids for its parent and children. PaletteObjectType and
/// StartingGameSettingsScale use power-of-two values that combine bitwise, and SoundStaticValues
/// holds the only mutable static state here.
/// </summary>
public enum NightJob
{
  None,
  Scavenge,
  Scout,
  SleepOnGround,
  SleepInBed,
}

/// <summary>
/// The Serializable attribute lets serializers that honour it store the public fields. Parent and
/// children are held as plain ints rather than references, so each Node value carries only ids for
/// its neighbours.
/// </summary>
[System.Serializable]
public struct Node
{
  /// <summary>
  /// Picks the node's role among Action, Sequence and Selector. A default Node is Action because
  /// that member is value 0.
  /// </summary>
  public NodeType Type;
  public int NodeId;
  public ActionNode ActionNode;
  /// <summary>
  /// An array field of a struct starts as null, so a default-constructed Node has no child array at
  /// all. Code walking children must handle null as well as an empty array.
  /// </summary>
  public int[] ChildNodes;
  /// <summary>
  /// A default-constructed Node has ParentNode 0, which this field alone cannot tell apart from a
  /// real reference to id 0.
  /// </summary>
  public int ParentNode;
  public string NodeName;
}

/// <summary>
/// Implicitly numbered from None = 0 to BlockCurrentPhaseEnding = 17. Appending new kinds at the
/// end keeps every stored or compared number unchanged.
/// </summary>
public enum NodeConsequenceType
{
  None,
  AddItems,
  ModifyStatistics,
  AddTimeDelay,
  RemoveItems,
  AddTraderStack,
  EndCurrentPhase,
  ChangeNightActionsStatus,
  ChangeBastionStatus,
  BastionSoldiersCount,
  MoveToDestination,
  MoveItemsToBastion,
  ChangeReconnaissanceLevel,
  ChangeAlertLevel,
  UnlockNGPlusCharacter,
  ChangeBastionMorale,
  AddGameSummaryNote,
  BlockCurrentPhaseEnding,
}

/// <summary>
/// Two members only: Input is 0 and Output is 1.
/// </summary>
public enum NodeInsetType
{
  Input,
  Output
}

public enum NodeRequirementType
{
  None,
  ItemOwned,
  BuildingBuilt,
  BuildingDamage,
  MeleeWeapon,
  BowAndArrows,
  CharacterType,
  SpecialCharacter,
  PileCollected,
  CharacterStatus,
  CharacterDeath,
  TextEvent,
  TaskCompleted,
  TaskActive,
  DayOfGameplay,
  PlayableCharactersMaxCapReached,
  CharacterInTheCurrentPlayerRooster,
  BattleFinished,
  Layer,
  BastionStrength,
  BastionSoldiers,
  BastionFortifications,
  BastionArmament,
  BastionApprovisation,
  BastionMorale
}

/// <summary>
/// AnyNode is the last member, 8. A default NodeState is None (0).
/// </summary>
public enum NodeState
{
  None,
  RootNode,
  Narration,
  NarrationSelectedConnected,
  Button,
  ButtonConnectedSelected,
  Trade,
  NotConnected,
  AnyNode
}

public enum NodeType
{
  Action,
  Sequence,
  Selector
}

public enum NoiseSphereStates
{
  None,
  Small,
  Big
}

public enum NotificationLocation
{
  None,
  Bastion,
  Character,
  Inventory,
  Building
}

/// <summary>
/// Numbered implicitly in declaration order from None = 0. A new notification kind goes at the end
/// so the earlier numbers stay put.
/// </summary>
public enum NotificationType
{
  None,
  SickDefault,
  SickWeather,
  SickCorpse,
  SickFood,
  Wound,
  DeathKilled,
  DeathHunger,
  DeathThirst,
  DeathWounds,
  DeathIllness,
  ItemBroken,
  TarCollected,
  NewCharacter,
  AnimalsDead,
  AnimalsHungry,
  TrebuchetStone,
  TrebuchetCorpse,
  TrebuchetArrows,
  GateBlocked,
  CharacterHealed,
  ItemsAlmostRottenInCommonInventory,
  ItemsRottedInCrafting,
  ItemsRottedInCommonInventory,
  WaterCollector,
  RatTrap,
  TrebuchetUnloaded,
  BuildingOnFire,
  Fight,
  FullEq,
  ScavengeStartMorning,
  BastionSoldiersWounded,
  BastionItemLimitReached,
  BastionScoutingSuccess,
  BastionSoldiersWoundsRecovered,
  BastionSoldiersWoundedCannotUseIetems,
  BastionNoFood,
  BastionNoWater,
  BastionStarvation,
  BastionSoldiersFed,
  BastionItemsReturned,
  TrebuchetShotVeryEffective,
  TrebuchetShotEffective,
  TrebuchetShotNotEffective,
  TrebuchetBroken,
  BastionNewSoldiers,
  BastionSoldiersWoundedTextEvent,
  BastionSoldiersSick,
  BastionSoldiersSickTextEvent,
  BastionSoldiersSicknessRecovered,
  EnemyKilled,
}

/// <summary>
/// Teleport is 0, so an unset field of this type means Teleport rather than a neutral choice.
/// </summary>
public enum OffMeshLinkMoveMethod
{
  Teleport,
  NormalSpeed,
  Parabola,
  Curve
}

public enum OptionsPreset
{
  Low,
  Medium,
  High,
  Custom
}

public enum OptionsTab
{
  None,
  Sound,
  Graphics,
  Controls
}

/// <summary>
/// Each member after None occupies its own bit, so values can be OR-ed: Enemies | Piles is 2 + 16 =
/// 18, and a test such as (value &amp; Piles) != 0 checks one bit. The type has no Flags attribute,
/// so ToString on a combination like 18 prints the number rather than member names.
/// </summary>
public enum PaletteObjectType
{
  None,
  NavmeshValidation = 1,
  Enemies = 2,
  Characters = 4,
  TextEvents = 8,
  Piles = 16,
  CastleObjects = 32,
  ScavengeObjects = 64,
}

public enum PerformanceSpecialSettingsLevel
{
  None,
  Medium,
  High,
}

/// <summary>
/// No None member: the default value 0 is Backpack.
/// </summary>
public enum PerkType
{
  Backpack,
  Building,
  Collecting,
  Crafting,
  Drinking,
  Eating,
  Fighting,
  Healing,
  Sleeping,
  Trade,
}

public enum PileModelType
{
  Stone,
  Bag,
  Other
}

public enum PileType
{
  None,
  Default,
  EditorPile,
  DeadAnimal,
  TrebuchetStone,
  DroppedItems,
  TextEventRewards,
  PlayerBody,
  EnemyBody,
  DestroyedBuilding
}

/// <summary>
/// None is 0 here, unlike ProjectileType below where the first member, Stone, is the default.
/// </summary>
public enum ProjectileOrigin
{
  None,
  Arrow,
  Ballista,
  Catapult,
  BatteringRam
}

public enum ProjectileType
{
  Stone,
  Corpse,
  Projectile,
  ImportantCorpse,
  Arrows,
}

  public enum PropertyLabelType
  {
    AssignedNPC,
    Stand,
    NPCSPeech,
    MoveTo,
    MoveFrom,
    Bin,
    PileContent,
    ItemPalette,
    EnemyProperties,
    EnemySpawnIf,
    EnemyMoveTo,
    Navcube,
    Selections,
    Hierarchy,
    TextEvent,
    Water,
    CorpsePile,
    Demolish,
    Hangman,
    Destination,
    ChangeItem,
    ScavengeSpawner
  }

  public enum RatTrapStates
{
  None,
  Armed,
  Baited,
  Unarmed
}

/// <summary>
/// Backed by byte instead of int, so values range over 0–255. Here they run from None = 0 to
/// UltraFast = 7, and a later cast to or from byte loses nothing.
/// </summary>
public enum ReadingSpeed : byte
{
  None,
  VerySlow,
  Slow,
  Medium,
  UpperMedium,
  Fast,
  VeryFast,
  UltraFast
}

public enum RecoveringState
{
  None,
  Regenerating,
  ItemApplied,
  FullRecovering
}

/// <summary>
/// HigherThanOrExactly is value 0, so an uninitialised field of this type compares with "higher
/// than or exactly" semantics by default.
/// </summary>
public enum RelationshipOfOrder
{
  HigherThanOrExactly,
  LowerThan,
  Exactly,
  Any
}

/// <summary>
/// Each value equals the pixel size in its name, so a cast gives the size directly:
/// (int)RenderResolutions.Resolution1024 is 1024. No member is 0, so default(RenderResolutions)
/// matches none of them.
/// </summary>
public enum RenderResolutions
{
  Resolution256 = 256,
  Resolution512 = 512,
  Resolution1024 = 1024,
  Resolution2048 = 2048,
  Resolution4096 = 4096,
  Resolution8192 = 8192
}

public enum RepairObjectState
{
  None,
  Repair,
  OnFire
}

/// <summary>
/// CurrentInventory is 0 and the default. ItemsSentToBastionSinceTaskActivated is last at 6.
/// </summary>
public enum RequirementInventoryType
{
  CurrentInventory,
  CommonInventory,
  Backpack,
  CommonInventoryAndBackpack,
  BastionPanelInventory,
  ItemsSentToBastionToday,
  ItemsSentToBastionSinceTaskActivated
}

public enum ResourcesCount
{
  Plenty,
  Average,
  Few
}

public enum ResourcesSounds
{
  None,
  Trees,
  Mining,
  Shearing,
  Digging,
  Pulling
}

/// <summary>
/// The numbers rise as the named priority falls: VeryHigh is 1 and VeryLow is 9. Sorting ascending
/// by value therefore puts the highest priority first, with None = 0 ahead of all.
/// </summary>
public enum SafeActionPiorities
{
  None = 0,
  VeryHigh = 1,
  BetweenVeryHighAndHigh = 2,
  High = 3,
  BetweenHighAndNormal = 4,
  Normal = 5,
  BetweenNormalAndLow = 6,
  Low = 7,
  BetweenLowAndVeryLow = 8,
  VeryLow = 9
}

/// <summary>
/// A plain value struct. A new instance has Id, Amount and Slot at 0 and RotTime at 0.0f.
/// </summary>
public struct SaveGameItem
{
  public int Id;
  public int Amount;
  public int Slot;
  public float RotTime;
}

/// <summary>
/// Implicit numbering from None = 0 to GameSummaryNotes = 17. If these numbers are written to save
/// data, inserting a member mid-list would change how older data reads back.
/// </summary>
public enum SaveObjectType
{
  None,
  ConsistentData,
  Character,
  AlertLevel,
  InventoryItem,
  PileObject,
  BuildingObject,
  SmallInteractiveObject,
  TextEventTrigger,
  TodoManager,
  Trader,
  Enemy,
  Weather,
  Bastion,
  GateRepairObject,
  NightChoicesVars,
  StartingGameSettings,
  GameSummaryNotes,
}

/// <summary>
/// FromPoint is 0 and the default.
/// </summary>
public enum ScaleType
{
  FromPoint,
  FromPointOffset,
}

/// <summary>
/// No None member: default(ScenarioType) is Story.
/// </summary>
public enum ScenarioType
{
  Story,
  Quickstart,
  Explorer,
  Scavenger,
  Defender,
  Survivalist,
  NewGamePlus,
  CommunityScenarios,
}

/// <summary>
/// Every field is const, so the C# compiler copies each string into the code that uses it. Changing
/// one requires recompiling that code too.
/// </summary>
public static class SceneNames
{
  public const string MenuStart = "MenuStart";
  public const string StandardScene = "SiegeMainScene";
  public const string EditorScene = "SiegeEditor";
  public const string IntroScene = "IntroScene";
  public const string EnviroScene = "Enviro";
}

  /// <summary>
  /// Default is 0 = None.
  /// </summary>
  public enum SelectionState
  {
    None,
    Default,
    Preselected,
    Selected,
    Connected,
    Blocked,
    Predeleted,
    Preadded,
    Preremoved
  }

  /// <summary>
  /// Undefined is 0, so a setting field that was never assigned reads as Undefined.
  /// </summary>
  public enum SettingType
  {
    Undefined,
    SelectedPreset,
    MasterVolume,
    MusicVolume,
    SfxVolume,
    Resolution,
    Fullscreen,
    Language,
    VSync
  }

  /// <summary>
  /// None is pinned to -1, which makes the first real key, SpeedUp, value 0, and each later key
  /// counts up from there. Inserting a key between others shifts the numbers of all keys after it.
  /// </summary>
  public enum SiegeKeyCode
  {
    // No Key
    None = -1,

    // Simulation
    SpeedUp,
    SpeedDown,

    // Camera
    CameraUp,
    CameraDown,
    CameraLeft,
    CameraRight,
    CameraRotateRight,
    CameraRotateLeft,
    CameraNextZoom,
    CameraZoomIn,
    CameraZoomOut,
    CameraHoldToMove,

    // Characters
    Pause,
    NextCharacter,
    CentreCamera,
    Select1stCharacter,
    Select2ndCharacter,
    Select3rdCharacter,
    Select4thCharacter,
    CancelAction,

    // Inventory
    Map,
    Inventory,
    Sleep,
    Storehouse,
    Pigstry,
    Henhouse,
    Fireplace,
    Stump,
    Workbench,
    RepairWorkshop,
    ButcherTable,
    HerbalWorkshop,
    Dryer,
    Composter,
    Furnace,
    WaterCollector,
    Forge,
    Garden,
    RatTrap,
    Rummage,
    Eating,
    Drinking,
    Bastion,
    EconomySummary
  }

  /// <summary>
  /// No None member: default(SiegeMouse) is LeftMouseUp.
  /// </summary>
  public enum SiegeMouse
  {
    LeftMouseUp,
    LeftMouseDown,
    LeftMouseHeld,
    RightMouseUp,
    RightMouseDown,
    RightMouseHeld,
  }

  /// <summary>
  /// Members up to StartGuarding are implicit, giving values 1 through 16. From FullFatigue on,
  /// every member carries an explicit number, so those values do not move when entries are
  /// reordered. Values 24 and 123 are not assigned to any member.
  /// </summary>
  public enum Situation
  {
    None = 0,
    GoingToFeedAnimal,
    GoingToKillAnimal,
    StartBuilding,
    StartDemolish,
    StartEat,
    StartDrink,
    StartTakeMedicine,
    StartTakeBandage,
    StartFighting,
    StartCrafting,
    StartCollectPile,
    StartRepair,
    StartShelter,
    StartSleep,
    StartUnlocking,
    StartGuarding,
    /// <summary>
    /// Explicit 18 follows StartGuarding's implicit 16 and leaves 17 for CorpseShooten further
    /// down.
    /// </summary>
    FullFatigue = 18,
    NotFullFatigue = 19,
    FullHunger = 20,
    NotFullHunger = 21,
    WontFillHunger = 22,
    NotEdible = 23,
    NotFullThirst = 25,
    HealthyDrink = 26,
    NotHealthyDrink = 27,
    EndPlayWithDog = 28,
    HopeInMedicines = 29,
    HealFriend = 30,
    FeedFriend = 31,
    WaterFriend = 32,
    NightIsComing = 33,
    CannotGoThere = 34,
    CannotGoCauseOfClosedGate = 35,
    GateBlocked = 36,
    TooSickOrTiredToMove = 37,
    TooTired = 38,
    HaventTool = 39,
    FullInventory = 40,
    FullFatigueError = 41,
    FullHungerError = 42,
    FullThirstErrorWellNotPoisoned = 43,
    FullThirstError = 44,
    MedicineAlreadyTakenError = 45,
    FullHealthError = 46,
    BandageAlreadyTakenError = 47,
    CannotMoveCauseOfSleep = 48,
    CannotMoveCauseOfWork = 49,
    NoBalistaBoltsError = 50,
    FullDamageError = 51,
    Sick_NotSpeechable = 52,
    ImSick = 53,
    FriendIsSick = 54,
    WoundNotSpeechable = 55,
    ImWounded = 56,
    FriendIsWounded = 57,
    FeelingWorse_NotSpeechable = 58,
    ImFeelingWorse = 59,
    FriendIsFeelingWorse = 60,
    Hungry2_NonSpeechable = 61,
    ImHungry2 = 62,
    FriendHunger2 = 63,
    Hungry3_NonSpeechable = 64,
    ImHungry3 = 65,
    FriendHunger3 = 66,
    Hungry4_NonSpeechable = 67,
    ImHungry4 = 68,
    FriendHunger4 = 69,
    Thirst2_NonSpeechable = 70,
    ImThirst2 = 71,
    FriendThirst2 = 72,
    Thirst3_NonSpeechable = 73,
    ImThirst3 = 74,
    FriendThirst3 = 75,
    Thirst4_NonSpeechable = 76,
    ImThirst4 = 77,
    FriendThirst4 = 78,
    Fatigued2_NonSpeechable = 79,
    ImFatigued2 = 80,
    FriendFatigue2 = 81,
    Fatigued3_NonSpeechable = 82,
    ImFatigued3 = 83,
    FriendFatigue3 = 84,
    Fatigued4_NonSpeechable = 85,
    ImFatigued4 = 86,
    FriendFatigue4 = 87,
    Wounded2_NonSpeechable = 88,
    ImWounded2 = 89,
    FriendWounds2 = 90,
    Wounded3_NonSpeechable = 91,
    ImWounded3 = 92,
    FriendWounds3 = 93,
    Wounded4_NonSpeechable = 94,
    ImWounded4 = 95,
    FriendWounds4 = 96,
    Sick2_NonSpeechable = 97,
    ImSick2 = 98,
    FriendSick2 = 99,
    Sick3_NonSpeechable = 100,
    ImSick3 = 101,
    FriendSick3 = 102,
    Sick4_NonSpeechable = 103,
    ImSick4 = 104,
    FriendSick4 = 105,
    Sad2_NonSpeechable = 106,
    ImSad2 = 107,
    FriendSad2 = 108,
    Sad3_NonSpeechable = 109,
    ImSad3 = 110,
    FriendSad3 = 111,
    Sad4_NonSpeechable = 112,
    ImSad4 = 113,
    FriendSad4 = 114,
    Sad5_NonSpeechable = 115,
    ImSad5 = 116,
    FriendSad5 = 117,
    GateNeedRepair = 118,
    DestroyedGateNeedRepair = 119,
    NeedToBuryCorpse = 120,
    NeedWaterSource = 121,
    NeedCookingSpot = 122,
    NoGuards = 124,
    AnimalStarving = 125,
    NoWood = 126,
    NoFood = 127,
    NoProjectiles = 128,
    NoMedicines = 129,
    NoBandages = 130,
    DidntSeeTrebuchet = 131,
    DidntSeeAttack = 132,
    CharacterDead = 133,
    CharacterFlees = 134,
    CharacterNotComingBack = 135,
    StormDays = 136,
    BiggerEnemyActivity = 137,
    TimeOfSiege = 138,
    RemembranceOfExpedition = 139,
    GoToStorageHouse = 140,
    GoOutsideCastle = 141,
    UpgradeBuildingPanel = 142,
    NextSiegeInfo = 143,
    UpgradeWorkshop = 144,
    EnemyRaidStart = 145,
    UnsightEnemyRaidStart = 146,
    EnemyAttackingAndWeSleeped = 147,
    EnemyAttackingWeSleepedAndNowNeedToAttack = 148,
    EnemyAttackingFuck = 149,
    SightEnemyUnderGate = 150,
    EnemyShootFromTrebuchet = 151,
    /// <summary>
    /// Declared out of numeric order with value 17, the slot between StartGuarding (16) and
    /// FullFatigue (18). Sorting the members by value therefore differs from their order in the
    /// source.
    /// </summary>
    CorpseShooten = 17,
    UnsightTrebuchetHit = 152,
    EnemyAggroOnCharacter = 153,
    C0_A1_GatherWood = 154,
    RandomBanditEncounter = 155,
    E0_C0_A0_0_Refuse_Success = 156,
    E0_C0_A0_1_Refuse_Fail = 157,
    E1_C0_A1_Share_supplies = 158,
    E1_C0_A0_Take_medicines = 159,
    E1_C0_A1_Pass_girl = 160,
    E2_C0_A0_Rob_old_man = 161,
    E2_C0_A1_Pass_old_man = 162,
    E3_C0_A0_0_Fight_Success = 163,
    E3_C0_A0_1_Fight_Fail = 164,
    E3_C0_A1_Go_away = 165,
    NewAggro = 166,
    HearedSomething = 167,
    MissHeared = 168,
    BattleQuestCharacterHitByArrow = 169,
    BattleQuestProjectiles = 170,
    CallHelpForSearching = 171,
    SeeingSomeoneSearching = 172,
    SomeoneTookTorch = 173,
    ISeeYou = 174,
    DontSeeYouAnymore = 175,
    BeingAttackedHelp = 176,
    TheHellWithThem = 177,
    WeGotIntruderSomewhereAround = 178,
    GuysComeOverHere = 179,
    IHopeHesDead = 180,
    WhereYouHide = 181,
    ChangingTheGuards = 182,
    GuardOnWalls = 183,
    NoGuardOnWalls = 184,
    WeWillBreakGateSoon = 185,
    RunAwayNotEnougthFriends = 186,
    BreakedThrough = 187,
    WoundedFriendHealed = 188,
    WoundedFriendDead = 189,
    IgetHealedFromWounded = 190,
    WoundedFriendNonBandaged = 191,
    WoundedFriendThirsty = 192,
    WoundedFriendHungry = 193,
    SickInterruption = 194,
    WoundInterruption = 195,
    HungerInterruption = 196,
    ThirstInterruption = 197,
    FatigueInterruption = 198,
    SadnessInterruption = 199,
    ComfortingSomeone = 200,
    RepairNoResources = 201,
    GateRepairFinished = 202,
    PartialRepairFinished = 203,
    BedNoResources = 204,
    BattleQuestFireInCastle = 205,
    TooFarToAttack = 206
  }

  /// <summary>
  /// Numbering starts at 1, so default(SkinBlendMode), which is 0, matches no named member and
  /// falls outside Neutral through Off.
  /// </summary>
  public enum SkinBlendMode
  {
    Neutral = 1,
    Midland = 2,
    Ismir = 3,
    Sangmar = 4,
    BaseNeutral = 5,
    BaseMidland = 6,
    BaseIsmir = 7,
    BaseAzeb = 8,
    OverrideBase = 9,
    Off = 10
  }

  /// <summary>
  /// Main is 0 and the default. The Base… names here line up with SkinBlendMode by name, not by
  /// number.
  /// </summary>
  public enum SkinType
  {
    Main,
    BaseNeutral,
    BaseMidland,
    BaseIsmir,
    BaseSangmar
  }

  public enum SleepType
  {
    None,
    Rest,
    FullRest
  }

  public enum SleepingPlaceType
  {
    None,
    Ground,
    Bed,
  }

  
  /// <summary>
  /// Explicit values 0 through 16 in declaration order, with Null last at 16. The sixteen real
  /// slots sit at 0–15 below Null.
  /// </summary>
  public enum Slot
  {
	Helmet = 0, 
	Shoulders = 1, 
	Armor = 2,
	Gloves = 3,
	Legs = 4,
	Boots = 5,
	Belt = 6,
	Cape = 7,
	Shield = 8,
	Weapon = 9,
	Beard = 10,
	Extra2 = 11,
	Earrings = 12,
	Necklace = 13,
	Ammo = 14,
	Hairs = 15,
	Null = 16
  }

  public enum SmallInteractivePaletteType
  {
    None,
    Piles,
    Hideouts,
    Lightsource,
    Buildings,
    CastleInteractives,
    TextEvents,
    Obstacles,
    Bastion,
    Vegetables,
    Map,
    CastleHide,
    ItemChange,
    CrowSpawner,
    Corpse,
    TextEventTriggers
  }

/// <summary>
/// Plain static fields, not const, so any code can change them, and the new value is seen by every
/// reader in the process. Both start at 0 until something assigns them.
/// </summary>
public static class SoundStaticValues
{
  public static float MusicVolume = 0;
  public static float EffectsVolume = 0;
}

  public enum SpeakerType
  {
    None,
    Building,
    Pile,
    Vegetable,
    Waypoint,
    Enemy,
    Envi,
    NavCube,
    InteractiveBuilding,
    SmallInteractive,
    SearchPoint,
    Character,
    TextEvent,
    NPC
  }

  public enum SpecialBuilding
  {
    None,
    Fireplace,
    WaterSource,
    Composter,
    ButchersTable,
    Stump,
    Workbench,
    Repair,
    HerbalWorkshop,
    Dryer,
    Furnace,
    Forge,
    Garden,
    Rummage,
    RatTrap,
    Pigstry,
    Henhouse,
    Pantry,
    Storehouse,
    Dormitory
  }

  /// <summary>
  /// Integer item ids as compile-time constants. The two negative entries, -2 and -3, sit outside
  /// the positive range used by the other ids listed here.
  /// </summary>
  public static class SpecialItemsIds
  {
    public const int Rock = 4;
    public const int Arrow = 401;
    public const int Water = 505;
    public const int DirtWater = 508;
    public const int CaracassPiece = 10;
    public const int Meal = 309;
    public const int TarPot = 111;
    public const int AnyFoodBastion = -2;
    public const int AnyDrinkBastion = -3;
  }

  public enum SpeechType
  {
    Alarm,
    Error,
    Information,
    WhatToDo,
    LastEvent,
    Hint,
    Expedition,
    Enemy,
    Scene,
    BetweenCharacters
  }

  /// <summary>
  /// With the Flags attribute, combinations print as member names joined by commas. LOW, AVG and
  /// HIGH are preset masks built from the single-bit members below.
  /// </summary>
  [System.Flags]
  public enum StartingGameSettingsScale
  {
    Easy = 1,
    Medium = 2,
    Hard = 4,
    Short = 8,
    ResourcesAverage = 16,
    Long = 32,
    Rarely = 64,
    Frequent = 128,
    Few = 256,
    Plenty = 512,
    Harsh = 1024,
    Mild = 2048,
    Many = 4096,
    Often = 8192,
    BattleNumberAverage = 16384,
    /// <summary>
    /// 1353 = 1024 + 256 + 64 + 8 + 1, the bits of Harsh, Few, Rarely, Short and Easy.
    /// </summary>
    LOW = 1353,
    /// <summary>
    /// 16402 = 16384 + 16 + 2, the bits of BattleNumberAverage, ResourcesAverage and Medium.
    /// </summary>
    AVG = 16402,
    /// <summary>
    /// 15012 = 8192 + 4096 + 2048 + 512 + 128 + 32 + 4, the bits of Often, Many, Mild, Plenty,
    /// Frequent, Long and Hard.
    /// </summary>
    HIGH = 15012
  }

  /// <summary>
  /// BattlesDifficulty is 0 and the default.
  /// </summary>
  public enum StartingGameSettingsSettingType
  {
    BattlesDifficulty,
    ScavangeDifficulty,
    NumberOfBattles,
    BattlesFrequency,
    StartingResources,
    MapResources,
    Weather,
    StartingCharacters,
    Ironmode,
    Animals
  }

  /// <summary>
  /// Ordered from Good = 0 to VeryCritical = 5, so a larger number means a worse level under a
  /// numeric comparison.
  /// </summary>
  public enum StatisticLevels
  {
    Good,
    Medium,
    Low,
    Bad,
    Critical,
    VeryCritical
  }

  /// <summary>
  /// Each statistic has five levels, 0–4, with explicit numbers and gaps between groups: 6, 11, 13,
  /// 19, 25 and 31 are unused. Thirst4 is 12, not 11, so arithmetic such as Thirst0 + 4 does not
  /// produce Thirst4. Look members up by name.
  /// </summary>
  public enum Statistics
  {
    None = 0,
    Hunger0 = 1,
    Hunger1 = 2,
    Hunger2 = 3,
    Hunger3 = 4,
    Hunger4 = 5,
    Thirst0 = 7,
    Thirst1 = 8,
    Thirst2 = 9,
    Thirst3 = 10,
    Thirst4 = 12,
    Fatigue0 = 14,
    Fatigue1 = 15,
    Fatigue2 = 16,
    Fatigue3 = 17,
    Fatigue4 = 18,
    Wounds0 = 20,
    Wounds1 = 21,
    Wounds2 = 22,
    Wounds3 = 23,
    Wounds4 = 24,
    Sickness0 = 26,
    Sickness1 = 27,
    Sickness2 = 28,
    Sickness3 = 29,
    Sickness4 = 30,
    Sadness0 = 32,
    Sadness1 = 33,
    Sadness2 = 34,
    Sadness3 = 35,
    Sadness4 = 36,
  }

  /// <summary>
  /// Nothing is 0 and the default.
  /// </summary>
  public enum StatusState
  {
    Nothing,
    Lock,
    Unlock
  }

  /// <summary>
  /// Implicitly numbered from ACH_CHARACTER_RENA = 0. If members are turned into strings with
  /// ToString, renaming one changes the text produced.
  /// </summary>
  public enum SteamAchievmentType
  {
    ACH_CHARACTER_RENA,
    ACH_SEQUENCE_COMPLETED_ONBOARDING,
    ACH_TRADE,
    ACH_VICTORY_LARGE,
    ACH_PILES_COLLECTED_CASTLE,
    ACH_BUILD_BEDS,
    ACH_SCAVENGE_COMBAT,
    ACH_FEEDBACK,
    ACH_FEED_CHICKENS,
    ACH_ITEMS_OWNED_VALUABLES,
    ACH_ALERT_LEVEL_MAX,
    ACH_BUILD_ALL_BUILDINGS_PROLOGUE,
    ACH_BASTION_POWER_MAX,
    ACH_SCENARIO_COMPLETED_ONBOARDING,
    ACH_FINAL_VICTORY,
    ACH_SCENARIO_COMPLETED_SCAVENGER,
    ACH_SCENARIO_COMPLETED_DEFENDER,
    ACH_SCENARIO_COMPLETED_SURVIVALIST,
    ACH_WIN_ALL_BATTLES,
    ACH_ENEMY_FLEE,
    ACH_NEW_CHARACTER,
    ACH_KILL_ENEMY_GUARD,
    ACH_KILL_3_ENEMY_GUARDS,
    ACH_SCOUTING_GROUP,
    ACH_CHARACTER_ALL,
    ACH_CHARACTER_GERARD,
    ACH_CHARACTER_DEMETRIUS,
    ACH_CHARACTER_MIKEL,
    ACH_CHARACTER_JACOB,
    ACH_CHARACTER_KIMBRA,
    ACH_CHARACTER_ROSE,
    ACH_FULL_HOUSE,
    ACH_GALVIK_RETURNS,
    ACH_BASTION_FOOD_BONUS,
    ACH_BASTION_STRENGTH_50,
    ACH_BASTION_STRENGTH_75,
    ACH_COLLECT_ALL_TREASURES, // Collect all treasures in the game
    ACH_NO_ONE_DIES,
    ACH_SHORTCUTS,
    ACH_SHOOT_TREBUCHET,
    ACH_SCOUTING_MAX,
    ACH_CRAFT_SWORD,
    ACH_CRAFT_HEAVY_ARMOUR
  }

  /// <summary>
  /// NONE is 0. Its spelling differs from the None used by other enums here.
  /// </summary>
  public enum StoppingDistanceType
  {
    NONE,
    NotFighting,
    Fighting
  }

  /// <summary>
  /// Compile-time constant strings, copied into every use at build time like SceneNames. The
  /// UiEquipmentSlot and UiCommonInventory values differ from their field names, EquipmentSlot and
  /// CommonInventory.
  /// </summary>
  public static class TagConstants
  {
    public const string MainCamera = "MainCamera";
    public const string UiExpedition = "UiExpedition";
    public const string ExpeditionDB = "ExpeditionDB";
    public const string CharacterInventory = "CharacterInventory";
    public const string Character = "Character";
    public const string Enemy = "Enemy";
    public const string Building = "Building";
    public const string UiInventorySlot = "UiInventorySlot";
    public const string EquipmentSlot = "UiEquipmentSlot";
    public const string CommonInventory = "UiCommonInventory";
    public const string Cache = "Cache";
    public const string ProjectDataHolder = "ProjectDataHolder";
    public const string TreesObstacles = "TreesObstacles";
    public const string CharacterPortrait = "CharacterPortrait";
    public const string InventoryWindow = "InventoryWindow";
    public const string Animal = "Animal";
    public const string MainTerrain = "MainTerrain";
    public const string MainCanvas = "MainCanvas";
    public const string UiEconomySummaryButton = "UiEconomySummaryButton";
    public const string FowManager = "FowManager";
    public const string LoadBalancer = "LoadBalancer";
    public const string ToDoManager = "ToDoManager";
    public const string InteractiveObjectManager = "InteractiveObjectManager";
  }

  /// <summary>
  /// Default is 0 = Default.
  /// </summary>
  public enum TextEventButtonType
  {
    Default,
    AddCharacter,
    ForceBonus,
    ForcePenalty,
    Trade,
    TradeBonus, 
    TradePenalty
  }

  public enum TextEventContextMenuType
  {
    EmptySpace,
    Node,
    RootNode,
    MultipleNodes
  }

  /// <summary>
  /// Empty is 0 and the default. These names partly match NodeState, but the numbers differ, for
  /// example Narration is 2 here and 2 there while Button is 1 here and 4 there.
  /// </summary>
  public enum TextEventNodeType
  {
    Empty,
    Button,
    Narration,
    AnyNode,
    Trade
  }

  /// <summary>
  /// Night is 0, so default(TimeOfDay) is Night. The declaration order is Night, Day, Evening, not
  /// clock order.
  /// </summary>
  public enum TimeOfDay
  {
    Night,
    Day,
    Evening
  }

  /// <summary>
  /// SlowedDown is 0 and the default, not Normal.
  /// </summary>
  public enum TimeScale
  {
    SlowedDown,
    Normal,
    SpeedUp
  }

  /// <summary>
  /// Shares names with NodeRequirementType but numbers differ, for instance DayOfGameplay is 12
  /// here and 14 there. Map between them by name.
  /// </summary>
  public enum TodoRequirementType
  {
    None,
    TextEvents,
    ItemOwned,
    ItemEquipped,
    PileCollected,
    TasksCompleted,
    TasksActive,
    BuildingBuilt,
    BuildingUnderConstruction,
    BuildingDamage,
    CharacterStatus,
    AnimalStatus,
    DayOfGameplay,
    BedOwned,
    BastionBattleTick,
    TrebuchetPileCreated,
    TrebuchetPilesCollected,
    FireStarted,
    FireStopped,
    BattleFinished,
    PlayableCharactersMaxCapReached,
    CharacterInTheCurrentPlayerRooster,
    Layer,
    BastionStrength,
    BastionSoldiers,
    BastionFortifications,
    BastionArmament,
    BastionApprovisation,
    BastionMorale
  }

  public enum TooltipModel
  {
    Label,
    Item,
    ObjectiveEvent,
    WorkstationRecipeMaterial,
    StatusIcon,
    Notification,
    LabelWithHeader,
    District,
    CharacterNameProfessionPerks,
    CharacterPerkInfo
  }

  /// <summary>
  /// Hint is 0, Information is 1.
  /// </summary>
  public enum TooltipType
  {
    Hint,
    Information,
  }

  /// <summary>
  /// Pivot is 0 and the default.
  /// </summary>
  public enum TransformPivot
  {
    Pivot,
    Center
  }

  public enum TransformSpace
  {
    Global,
    Local
  }

  /// <summary>
  /// All is a separate member with value 3, not a bit union of Move, Rotate and Scale, because 0, 1
  /// and 2 do not combine to 3 as bits.
  /// </summary>
  public enum TransformType
  {
    Move,
    Rotate,
    Scale,
    All
  }
