/*
 * Keeps one character's fog-of-war sight range in line with the game mode and torch state. The
 * component listens to a static torch-equip event from Start until OnDestroy, and reacts only to
 * its own Character. ChangeSightRangeOnScavengeStarted resets the range to night sight. Every path
 * logs a message only when the range actually changes.
 */
using UnityEngine;

public class CharacterSightRange : MonoBehaviour
{
    public FowTarget FowTarget;
    public Character Character;

    private void Start()
    {
        // The event is static, so every instance hears every character's torch changes; the
        // comparison in TryChangeSightRange filters them.
        CharacterEquipmentOld.OnTorchEquipped += TryChangeSightRange;
    }

    private void OnDestroy()
    {
        CharacterEquipmentOld.OnTorchEquipped -= TryChangeSightRange;
    }

    private void TryChangeSightRange(Character character, bool haveTorch)
    {
        if (character == Character)
        {
            float lastRange = FowTarget.Range;
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
            {
                if (haveTorch)
                {
                    Item item = character.Equipment.CurrentEquippedItem;
                    ItemComponentLight component = item.GetComponentOfType(ItemComponentType.Light) as ItemComponentLight;
                    // The range is night sight plus the light intensity of the equipped item; for
                    // example, a night range of 5 and an intensity of 3 give 8.
                    FowTarget.Range = OtherConstants.CharacterNightSightRange + component.LightIntensity;
                    if (FowTarget.Range != lastRange)
                        Debug.LogFormat("Sight range changed from {0} to {1}. Character: {2}", lastRange, FowTarget.Range, character.NameTag);
                }
                else
                {
                    FowTarget.Range = OtherConstants.CharacterNightSightRange;
                    if (FowTarget.Range != lastRange)
                        Debug.LogFormat("Sight range changed from {0} to {1}. Character: {2}", lastRange, FowTarget.Range, character.NameTag);
                }
            }
            else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
            {
                // In castle mode the torch state is ignored and maximum range applies; in any
                // other mode the range is left unchanged.
                FowTarget.Range = OtherConstants.CharacterMaxSightRange;
                if (FowTarget.Range != lastRange)
                    Debug.LogFormat("Sight range changed from {0} to {1}. Character: {2}", lastRange, FowTarget.Range, character.NameTag);
            }
        }
    }

    /// <summary>
    /// Sets night range whether or not a torch is equipped; a later torch event adds the light
    /// bonus back.
    /// </summary>
    public void ChangeSightRangeOnScavengeStarted()
    {
        float lastRange = FowTarget.Range;
        FowTarget.Range = OtherConstants.CharacterNightSightRange;

        if (FowTarget.Range != lastRange)
            Debug.LogFormat("Sight range changed from {0} to {1}. Character: {2}", lastRange, FowTarget.Range, Character.NameTag);
    }
}
