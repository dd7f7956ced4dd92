/*
 * Holds a scene-persistent catalogue of audio clips, grouped by purpose, set up through Unity
 * serialization. The typed clip arrays are private serialized fields, each exposed by a property
 * that reads or replaces it. The general clips are plain public fields. The class names its kind
 * to the DontDestroyOnLoadStaticTagFinderObject base through the overridden _myType. The
 * per-resource loot table is sized from the ResourcesSounds enum when the object is constructed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements IMobFxGlobalSoundList alongside the base class. The public array properties below are
/// the only members this class adds for reading the typed lists.
/// </summary>
public class GlobalSoundList : DontDestroyOnLoadStaticTagFinderObject, IMobFxGlobalSoundList
{
	/// <summary>
	/// Typed lists start null unless Unity serialization assigns them. They are read and replaced
	/// only through their matching properties further down.
	/// </summary>
	[SerializeField]
	private MobAttackClips[] _mobAttackShoutClipsList;

	[SerializeField]
	private HumanoidAttackClips[] _humanoidAttackShoutClipsList;

	[SerializeField]
	private HumanoidAttackClips[] _humanoidFemaleAttackShoutClipsList;

	[SerializeField]
	private MobDeadClips[] _mobDeadClips;

	[SerializeField]
	private HumanoidsDeadClips[] _humanoidsDeadClips;

	[SerializeField]
	private HumanoidsDeadClips[] _humanoidsFemaleDeadClips;

	[SerializeField]
	private MobReceivedDamageClips[] _mobReceivedDamageShoutClipsList;

	[SerializeField]
	private HumanoidReceivedDamageClips[] _humanoidReceivedDamageShoutClipsList;

	[SerializeField]
	private HumanoidReceivedDamageClips[] _humanoidFemaleReceivedDamageShoutClipsList;

	[SerializeField]
	private PlayerWeaponIntoMobNoArmorTypeSoundsClips[] _weaponIntoNoArmorTypeSoundsClipsList;

	[SerializeField]
	private PlayerWeaponIntoMobLightArmorTypeSoundsClips[] _weaponIntoLightArmorTypeSoundsClipsList;

	[SerializeField]
	private PlayerWeaponIntoMobMediumArmorTypeSoundsClips[] _weaponIntoMediumArmorTypeSoundsClipsList;

	[SerializeField]
	private PlayerWeaponIntoMobChainmallArmorTypeSoundsClips[] _weaponIntoChainmallArmorTypeSoundsClipsList;

	[SerializeField]
	private PlayerWeaponIntoMobHeavyArmorTypeSoundsClips[] _weaponIntoHeavyArmorTypeSoundsClipsList;

	[SerializeField]
	private PlayerWeaponIntoMobSkeletonArmorTypeSoundsClips[] _weaponIntoSkeletonArmorTypeSoundsClipsList;

	[SerializeField]
	private HumanoidsAttackSwingSounds[] _humanoidsAttackSwingSoundsClipsList;

	[SerializeField]
	private ResourcesLootSounds[] _resourcesLootSoundsClipsLips;

	[SerializeField]
	private BlockedWithShieldSounds[] _blockedWithShieldSoundsClipsList;

    [SerializeField]
    private MobIddleSoundsClips[] _mobAIddleClipsList;

	/// <summary>
	/// Public fields are serialized by Unity without an attribute and need no accessor. Single-clip
	/// fields may be null, and array fields may be null or empty, if left unassigned.
	/// </summary>
	public AudioClip ErrorClip;

	public AudioClip[] BodyDropClips;

	public AudioClip[] DeathGoreClips;

	public AudioClip[] HitGoreClips;

	[SerializeField]
	public AudioClip[] HumanoidLightBootsSound;

	[SerializeField]
	public AudioClip[] HumanoidMediumBootsSound;

	[SerializeField]
	public AudioClip[] HumanoidHeavyBootsSounds;

	[SerializeField]
	public AudioClip[] sandBootsSounds;

	[SerializeField]
	public AudioClip[] rockBootsSounds;

	[SerializeField]
	public AudioClip[] grassBootsSounds;

	[SerializeField]
	public AudioClip[] mudBootsSounds;

	[SerializeField]
	public AudioClip[] forestBootsSounds;

	[SerializeField]
	public AudioClip[] soilBootsSounds;

	public AudioClip[] defaultBootsSounds;

	[SerializeField]
	public AudioClip[] BarkSounds;

	public AudioClip[] NotificationClips;

	public AudioClip InvitationWindowSound;

	public AudioClip WaterBucketSound;

	[SerializeField]
	public AudioClip[] BackgroundMusic;

	[SerializeField]
	public AudioClip[] ScavengeMusic;

	[SerializeField]
	public AudioClip[] MainMenuMusic;

	[SerializeField]
	public AudioClip[] ActionIntroMusic;

	[SerializeField]
	public AudioClip[] AttackMusic;

	[SerializeField]
	public AudioClip[] LastAttackMusic;

	[SerializeField]
	public AudioClip[] PreparringToAttackMusic;

	[SerializeField]
	public AudioClip[] ScavengeAlertMusic;

	/// <summary>
	/// Gets one slot per name returned by Enum.GetNames for ResourcesSounds. An enum with five
	/// names gives five slots, and aliased names each count. The slots hold ResourcesLootClips
	/// references, which start null in a fresh array.
	/// </summary>
	[SerializeField]
	private GlobalSoundList.ResourcesLootClips[] _resourcesLootSounds = new GlobalSoundList.ResourcesLootClips[Enum.GetNames(typeof(ResourcesSounds)).Length];

	public AudioClip TemporaryObjectsBuildingSound;

	public AudioClip BuildingIdleSound;

	public AudioClip FireLoopSound;

	public AudioClip BallistaReload;

	public AudioClip MorningClip;

	public AudioClip EveningClip;

	public AudioClip LoseGameClip;

	public AudioClip WinGameClip;

	public AudioClip WinGamePreviewBuildClip;

	public AudioClip CatapultReload;

	public AudioClip[] BallistaShooting;

	public AudioClip[] CatapultShooting;

	public AudioClip[] AdditionalSounds;

	public AudioClip[] FlyingStoneProjectileSounds;

	public AudioClip[] FlyingStoneProjectileClashingSounds;

	public AudioClip[] FlyingCorpseProjectileClashingSounds;

	public AudioClip[] FlyingArrowProjectileFlyingSounds;

	public AudioClip[] FlyingArrowProjectileClashingSounds;

	public AudioClip[] TextEventsBackgroundMusic;

	public AudioClip[] TextEventsSounds;

	public AudioClip[] WeatherStateAmbiance;

	public AudioClip[] DrinkingSoundList;

	public AudioClip[] EatingSoundList;

	public AudioClip[] CookingSoundList;

	public AudioClip[] ChopingWoodSoundList;

	public AudioClip[] SearchingBagSoundList;

	public AudioClip[] SearchingStonesSoundList;

	public AudioClip[] SearchingDefaultSoundList;

	/// <summary>
	/// Returns a fixed enum member, so every instance reports the GlobalSoundList kind to the base
	/// class.
	/// </summary>
	protected override DontDestroyOnLoadStaticTagFinderObject.DontDestroyOnLoadStaticTagFinderObjectType _myType
	{
		get
		{
			return DontDestroyOnLoadStaticTagFinderObject.DontDestroyOnLoadStaticTagFinderObjectType.GlobalSoundList;
		}
	}

	/// <summary>
	/// Getters return the stored array itself, so changing its elements changes this list. Setters
	/// swap in the caller's array reference rather than copying its contents.
	/// </summary>
	public MobAttackClips[] MobAttackShoutClipsList
	{
		get
		{
			return this._mobAttackShoutClipsList;
		}
		set
		{
			this._mobAttackShoutClipsList = value;
		}
	}

	public HumanoidAttackClips[] HumanoidAttackShoutClipsList
	{
		get
		{
			return this._humanoidAttackShoutClipsList;
		}
		set
		{
			this._humanoidAttackShoutClipsList = value;
		}
	}

	public HumanoidAttackClips[] HumanoidFemaleAttackShoutClipsList
	{
		get
		{
			return this._humanoidFemaleAttackShoutClipsList;
		}
		set
		{
			this._humanoidFemaleAttackShoutClipsList = value;
		}
	}

	public MobDeadClips[] MobDeadClips
	{
		get
		{
			return this._mobDeadClips;
		}
		set
		{
			this._mobDeadClips = value;
		}
	}

	public HumanoidsDeadClips[] HumanoidsDeadClips
	{
		get
		{
			return this._humanoidsDeadClips;
		}
		set
		{
			this._humanoidsDeadClips = value;
		}
	}

	public HumanoidsDeadClips[] HumanoidsFemaleDeadClips
	{
		get
		{
			return this._humanoidsFemaleDeadClips;
		}
		set
		{
			this._humanoidsFemaleDeadClips = value;
		}
	}

	public MobReceivedDamageClips[] MobReceivedDamageShoutClipsList
	{
		get
		{
			return this._mobReceivedDamageShoutClipsList;
		}
		set
		{
			this._mobReceivedDamageShoutClipsList = value;
		}
	}

	public HumanoidReceivedDamageClips[] HumanoidReceivedDamageShoutClipsList
	{
		get
		{
			return this._humanoidReceivedDamageShoutClipsList;
		}
		set
		{
			this._humanoidReceivedDamageShoutClipsList = value;
		}
	}

	public HumanoidReceivedDamageClips[] HumanoidFemaleReceivedDamageShoutClipsList
	{
		get
		{
			return this._humanoidFemaleReceivedDamageShoutClipsList;
		}
		set
		{
			this._humanoidFemaleReceivedDamageShoutClipsList = value;
		}
	}

	public PlayerWeaponIntoMobNoArmorTypeSoundsClips[] WeaponIntoNoArmorTypeSoundsClipsList
	{
		get
		{
			return this._weaponIntoNoArmorTypeSoundsClipsList;
		}
		set
		{
			this._weaponIntoNoArmorTypeSoundsClipsList = value;
		}
	}

	public PlayerWeaponIntoMobLightArmorTypeSoundsClips[] WeaponIntoLightArmorTypeSoundsClipsList
	{
		get
		{
			return this._weaponIntoLightArmorTypeSoundsClipsList;
		}
		set
		{
			this._weaponIntoLightArmorTypeSoundsClipsList = value;
		}
	}

	public PlayerWeaponIntoMobMediumArmorTypeSoundsClips[] WeaponIntoMediumArmorTypeSoundsClipsList
	{
		get
		{
			return this._weaponIntoMediumArmorTypeSoundsClipsList;
		}
		set
		{
			this._weaponIntoMediumArmorTypeSoundsClipsList = value;
		}
	}

	public PlayerWeaponIntoMobChainmallArmorTypeSoundsClips[] WeaponIntoChainmallArmorTypeSoundsClipsList
	{
		get
		{
			return this._weaponIntoChainmallArmorTypeSoundsClipsList;
		}
		set
		{
			this._weaponIntoChainmallArmorTypeSoundsClipsList = value;
		}
	}

	public PlayerWeaponIntoMobHeavyArmorTypeSoundsClips[] WeaponIntoHeavyArmorTypeSoundsClipsList
	{
		get
		{
			return this._weaponIntoHeavyArmorTypeSoundsClipsList;
		}
		set
		{
			this._weaponIntoHeavyArmorTypeSoundsClipsList = value;
		}
	}

	public PlayerWeaponIntoMobSkeletonArmorTypeSoundsClips[] WeaponIntoSkeletonArmorTypeSoundsClipsList
	{
		get
		{
			return this._weaponIntoSkeletonArmorTypeSoundsClipsList;
		}
		set
		{
			this._weaponIntoSkeletonArmorTypeSoundsClipsList = value;
		}
	}

    public BlockedWithShieldSounds[] BlockedWithShieldSoundsClipsList
    {
        get
        {
            return _blockedWithShieldSoundsClipsList;
        }
        set
        {
            _blockedWithShieldSoundsClipsList = value;
        }
    }

    public HumanoidsAttackSwingSounds[] HumanoidsAttackSwingSoundsClipsList
	{
		get
		{
			return this._humanoidsAttackSwingSoundsClipsList;
		}
		set
		{
			this._humanoidsAttackSwingSoundsClipsList = value;
		}
	}

	public ResourcesLootSounds[] ResourcesLootSoundsClipsLips
	{
		get
		{
			return this._resourcesLootSoundsClipsLips;
		}
		set
		{
			this._resourcesLootSoundsClipsLips = value;
		}
	}

    /// <summary>
    /// The property name differs from its backing field _mobAIddleClipsList, so search by the field
    /// name when tracing serialized data.
    /// </summary>
    public MobIddleSoundsClips[] MobIddleClipsList
    {
        get
        {
            return _mobAIddleClipsList;
        }
        set
        {
            _mobAIddleClipsList = value;
        }
    }

	/// <summary>
	/// Assigning here replaces the enum-sized array, so a caller can install an array of any
	/// length, including one that no longer matches the ResourcesSounds count.
	/// </summary>
	public GlobalSoundList.ResourcesLootClips[] ResourcesLootSounds
	{
		get
		{
			return this._resourcesLootSounds;
		}
		set
		{
			this._resourcesLootSounds = value;
		}
	}

	/// <summary>
	/// Serializable so that Unity can store a clip list inside each slot of the loot array.
	/// </summary>
	[Serializable]
	public class ResourcesLootClips
	{
		/// <summary>
		/// Initialized empty, so a constructed instance never starts with a null list.
		/// </summary>
		public List<AudioClip> Clips = new List<AudioClip>();
	}
}
