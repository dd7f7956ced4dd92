using UnityEngine;

/// <summary>
/// Sounds of a character or enemy: attacks, swings, pain, death, blocks, hits taken and work.
/// Each kind has its own clips; a random one of them is played through AudioSource, and kinds
/// without clips stay silent.
/// </summary>
public class MobFXManager : MonoBehaviour
{
    /// <summary>
    /// Equipment of the same body; UI uses its rig bones to place markers over the head.
    /// </summary>
    public CharacterEquipment _equipment;
    public AudioSource AudioSource;

    public AudioClip[] AttackSounds;
    public AudioClip[] SwingSounds;
    public AudioClip[] DeadSounds;
    public AudioClip[] DamageShoutSounds;
    public AudioClip[] BlockHitSounds;
    public AudioClip[] ShieldHitSounds;
    /// <summary>
    /// Hits taken from edged weapons and from blunt ones (bludgeons and hammers).
    /// </summary>
    public AudioClip[] BladeHitSounds;
    public AudioClip[] BluntHitSounds;
    /// <summary>
    /// Indexed by CharacterInterruptableActivityType.
    /// </summary>
    public AudioClip[] WorkSounds;

    private void Awake()
    {
        if (AudioSource == null)
        {
            AudioSource = GetComponent<AudioSource>();
        }
    }

    public void MobAttackSound()
    {
        PlayRandom(AttackSounds);
    }

    /// <summary>
    /// Called from the attack animation; eventId tells which swing of the animation it is.
    /// </summary>
    public void attackSwingSoundEvent(int eventId)
    {
        PlayRandom(SwingSounds);
    }

    public void mobDeadSoundEvent()
    {
        PlayRandom(DeadSounds);
    }

    public void mobReceiveDamageShoutEvent()
    {
        PlayRandom(DamageShoutSounds);
    }

    /// <summary>
    /// A blow caught by the weapon, or by the shield when shieldHit is set.
    /// </summary>
    public void BlockHit(bool shieldHit)
    {
        PlayRandom(shieldHit ? ShieldHitSounds : BlockHitSounds);
    }

    /// <summary>
    /// The sound of a hit taken from the given weapon. soundIndex picks the clip of that weapon's
    /// set; an index outside the set plays a random clip.
    /// </summary>
    public void MobDamageReceivedByWeaponTypeSound(GV.EquipmentType equipmentType, GV.EquipmentSpecyficType equipmentSpecyficType, int soundIndex)
    {
        bool blunt = equipmentSpecyficType == GV.EquipmentSpecyficType.Bludgeon ||
                     equipmentSpecyficType == GV.EquipmentSpecyficType.Hammer;
        AudioClip[] clips = blunt ? BluntHitSounds : BladeHitSounds;
        if (clips != null && soundIndex >= 0 && soundIndex < clips.Length)
        {
            Play(clips[soundIndex]);
        }
        else
        {
            PlayRandom(clips);
        }
    }

    public void PlayWorkSound(CharacterInterruptableActivityType activityType)
    {
        int index = (int)activityType;
        if (WorkSounds != null && index >= 0 && index < WorkSounds.Length)
        {
            Play(WorkSounds[index]);
        }
    }

    private void PlayRandom(AudioClip[] clips)
    {
        if (clips != null && clips.Length > 0)
        {
            Play(clips[Random.Range(0, clips.Length)]);
        }
    }

    private void Play(AudioClip clip)
    {
        if (clip != null && AudioSource != null)
        {
            AudioSource.PlayOneShot(clip);
        }
    }
}
