/// <summary>
/// Shared store of combat sound clip arrays, every one a property with both get and set, so a whole
/// list can be replaced at once. Attack shouts, death sounds and received-damage shouts each come
/// as a mob array and a humanoid array. Weapon impact clips are split into six armour kinds: none,
/// light, medium, chainmail, heavy and skeleton. Further arrays hold humanoid attack swings,
/// resource looting, shield blocks and idle mob sounds.
/// </summary>
public interface IMobFxGlobalSoundList
{
    MobAttackClips[] MobAttackShoutClipsList { get; set; }
    HumanoidAttackClips[] HumanoidAttackShoutClipsList { get; set; }

    MobDeadClips[] MobDeadClips { get; set; }
    HumanoidsDeadClips[] HumanoidsDeadClips { get; set; }

    MobReceivedDamageClips[] MobReceivedDamageShoutClipsList { get; set; }
    HumanoidReceivedDamageClips[] HumanoidReceivedDamageShoutClipsList { get; set; }

    PlayerWeaponIntoMobNoArmorTypeSoundsClips[] WeaponIntoNoArmorTypeSoundsClipsList { get; set; }
    PlayerWeaponIntoMobLightArmorTypeSoundsClips[] WeaponIntoLightArmorTypeSoundsClipsList { get; set; }
    PlayerWeaponIntoMobMediumArmorTypeSoundsClips[] WeaponIntoMediumArmorTypeSoundsClipsList { get; set; }
    PlayerWeaponIntoMobChainmallArmorTypeSoundsClips[] WeaponIntoChainmallArmorTypeSoundsClipsList { get; set; }
    PlayerWeaponIntoMobHeavyArmorTypeSoundsClips[] WeaponIntoHeavyArmorTypeSoundsClipsList { get; set; }
    PlayerWeaponIntoMobSkeletonArmorTypeSoundsClips[] WeaponIntoSkeletonArmorTypeSoundsClipsList { get; set; }

    HumanoidsAttackSwingSounds[] HumanoidsAttackSwingSoundsClipsList { get; set; }
    ResourcesLootSounds[] ResourcesLootSoundsClipsLips { get; set; }

    BlockedWithShieldSounds[] BlockedWithShieldSoundsClipsList { get; set; }
    MobIddleSoundsClips[] MobIddleClipsList { get; set; }
}
