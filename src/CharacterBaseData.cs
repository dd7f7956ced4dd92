/*
 * Holds a character's serialisable setup: equipment prefab names per slot, identity and biography
 * text, start-up flags, survival stats, transform values and trigger effects. There are three
 * constructors. One builds a default record, one copies another record, and one reads back a
 * CharacterData, turning its equipment prefabs into names through GetEqPrefabNameOnSlot. Each
 * constructor first seeds EqNames with an empty name for every listed slot. The attributes set
 * grouping, field heights and slider ranges in the editor. XmlIgnore keeps DisableSpawn and
 * SetAsPlayableIndex out of XML serialisation.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class CharacterBaseData : IBaseData
{
    /// <summary>
    /// Maps each equipment slot to a prefab name, with an empty string meaning no item in that
    /// slot. GetEqPrefabName, SetEqPrefabName and ClearEqDict all work on this dictionary by key.
    /// </summary>
    public SerializableDictionary<Slot, string> EqNames;
    [SiegeEditorGroup("CharacterInfo", "NPC")] [SiegeEditorCustomHeight(40)]
    public string Name;

    [SiegeEditorGroup("CharacterInfo")] [SiegeEditorCustomHeight(40)]
    public string Profession;

    [SiegeEditorGroup("CharacterInfo")] [SiegeEditorCustomHeight(220)]
    public string Biography;

    public uint Id;
    public CharacterBehaviourType CharacterType;
    public int PortraitsId;
    public bool IsNPC;
    [SiegeEditorGroup("NPCTriggerDataGroup")]
    public bool ShowModelAtStart;

    public int LayerMask;
    [SiegeEditorGroup("CharacterBaseData")]
    public bool IsSittingAtStart;
    [SiegeEditorGroup("CharacterBaseData")]
    public bool IsActorAtStart;
    [SiegeEditorGroup("CharacterBaseData")]
    public bool IsPlayableAtStart;

    [SiegeEditorGroup("Perks")]
    [SiegeEditorSlider(1, 100, 1)] public int Hunger;

    [SiegeEditorGroup("Perks")]
    [SiegeEditorSlider(1, 100, 1)] public int Thirst;

    [SiegeEditorGroup("Perks")]
    [SiegeEditorSlider(1, 100, 1)] public int Fatigue;

    [SiegeEditorGroup("Perks")] [SiegeEditorSlider(1, 100, 1)]
    public int HitPoints;

    /// <summary>
    /// Morale uses the float range -8 to 3, the same bounds as CharacterConstants.MinMoraleValue
    /// and MaxMoraleValue, which are used whenever it is clamped.
    /// </summary>
    [SiegeEditorSlider(-8, 3, 1)] public float Morale;
    [SiegeEditorSlider(-8, 3, 1)] public float LongTermMorale;

    [SiegeEditorGroup("Perks")]
    [SiegeEditorSlider(1, 100, 1)] public int Health;

    [SiegeEditorSlider(1, 100, 1)] public int Warm;
    
    [SiegeEditorGroup("Perks")]
    [SiegeEditorSlider(1, 18, 1)] public int InventorySlotsNumber;
    
    /// <summary>
    /// The copy constructors assign this list rather than copying it, so a copy and its source
    /// share one Speeches instance. TriggerEffects, by contrast, is rebuilt element by element.
    /// </summary>
    public List<int> Speeches;
    public CharacterPerksModifier PerkModifiers;
    public bool IsTriggered;
    /// <summary>
    /// TryInitTriggerEffects fills in a default set only when this list is null or empty.
    /// </summary>
    public List<TriggerElement> TriggerEffects;
    [HideInInspector] public bool IsDead;
    [HideInInspector] public DeathType DeathReason;
    [HideInInspector] public bool CustomPortrait;
    [HideInInspector] public SiegeVector3 SiegePosition;
    public SiegeVector3 SiegeScale;
    public SiegeQuaternion SiegeRotation;
    public Gender Gender;
	
    [SiegeEditorCustomTextTooltip("Set if character should be available while creating New Game Plus", false)]
    public bool IsNgPlusCharacter;
    /// <summary>
    /// Because these are not written to XML, they keep their default values after deserialisation,
    /// even though the constructors copy them from their source.
    /// </summary>
    [XmlIgnore] public bool DisableSpawn;
    [XmlIgnore] public int SetAsPlayableIndex;

    public CharacterBaseData()
    {
        EqNames = new SerializableDictionary<Slot, string>()
        {
            {Slot.Helmet, string.Empty},
            {Slot.Shoulders, string.Empty},
            {Slot.Armor, string.Empty},
            {Slot.Gloves, string.Empty},
            {Slot.Legs, string.Empty},
            {Slot.Boots, string.Empty},
            {Slot.Belt, string.Empty},
            {Slot.Cape, string.Empty},
            {Slot.Shield, string.Empty},
            {Slot.Weapon, string.Empty},
            {Slot.Beard, string.Empty},
            {Slot.Extra2, string.Empty},
            {Slot.Earrings, string.Empty},
            {Slot.Necklace, string.Empty},
            {Slot.Ammo, string.Empty},
            {Slot.Hairs, string.Empty},
            {Slot.Null, string.Empty}
        };
        // Defaults for a fresh record: the model is shown and the character is playable from the
        // start, the trigger effect list is empty and the gender is male.
        ShowModelAtStart = true;
        IsPlayableAtStart = true;
        TriggerEffects = new List<TriggerElement>();
        Gender = Gender.Male;
    }

    /// <summary>
    /// Builds a separate copy of another record. EqNames, PerkModifiers and each trigger effect are
    /// rebuilt as new objects, while Speeches is shared by reference. modelData, its EqNames and
    /// its TriggerEffects must be non-null.
    /// </summary>
    public CharacterBaseData(CharacterBaseData modelData)
    {
        EqNames = new SerializableDictionary<Slot, string>()
        {
            {Slot.Helmet, string.Empty},
            {Slot.Shoulders, string.Empty},
            {Slot.Armor, string.Empty},
            {Slot.Gloves, string.Empty},
            {Slot.Legs, string.Empty},
            {Slot.Boots, string.Empty},
            {Slot.Belt, string.Empty},
            {Slot.Cape, string.Empty},
            {Slot.Shield, string.Empty},
            {Slot.Weapon, string.Empty},
            {Slot.Beard, string.Empty},
            {Slot.Extra2, string.Empty},
            {Slot.Earrings, string.Empty},
            {Slot.Necklace, string.Empty},
            {Slot.Ammo, string.Empty},
            {Slot.Hairs, string.Empty},
            {Slot.Null, string.Empty}
        };
        // Each of these defaults is overwritten by a copied value further down.
        ShowModelAtStart = true;
        IsPlayableAtStart = true;
        TriggerEffects = new List<TriggerElement>();
        Gender = Gender.Male;
        // Replaces the seeded dictionary with one built from the source, so the copy's keys and
        // names follow the source rather than the fixed slot list above.
        EqNames = new SerializableDictionary<Slot, string>(modelData.EqNames);
        Name = modelData.Name;
        Id = modelData.Id;
        CharacterType = modelData.CharacterType;
        PortraitsId = modelData.PortraitsId;
        IsNPC = modelData.IsNPC;
        ShowModelAtStart = modelData.ShowModelAtStart;
        LayerMask = modelData.LayerMask;
        IsActorAtStart = modelData.IsActorAtStart;
        IsPlayableAtStart = modelData.IsPlayableAtStart;
        IsSittingAtStart = modelData.IsSittingAtStart;
        Biography = modelData.Biography;
        Profession = modelData.Profession;
        Hunger = modelData.Hunger;
        Thirst = modelData.Thirst;
        Fatigue = modelData.Fatigue;
        HitPoints = modelData.HitPoints;
        Morale = modelData.Morale;
        LongTermMorale = modelData.LongTermMorale;
        Health = modelData.Health;
        Warm = modelData.Warm;
        IsDead = modelData.IsDead;
        DeathReason = modelData.DeathReason;
        Speeches = modelData.Speeches;
        InventorySlotsNumber = modelData.InventorySlotsNumber;
        CustomPortrait = modelData.CustomPortrait;
        SiegePosition = modelData.SiegePosition;
        SiegeScale = modelData.SiegeScale;
        SiegeRotation = modelData.SiegeRotation;
        IsTriggered = modelData.IsTriggered;
        Gender = modelData.Gender;
        IsNgPlusCharacter = modelData.IsNgPlusCharacter;
        PerkModifiers = new CharacterPerksModifier(modelData.PerkModifiers);
        TriggerEffects = new List<TriggerElement>();

        // The copy gets new TriggerElement instances built from the source's elements, not the
        // source's own objects.
        for (int i = 0; i < modelData.TriggerEffects.Count; i++)
        {
            TriggerEffects.Add(new TriggerElement(modelData.TriggerEffects[i]));
        }

        DisableSpawn = modelData.DisableSpawn;
        SetAsPlayableIndex = modelData.SetAsPlayableIndex;
    }

    /// <summary>
    /// Converts a live CharacterData back into a base record. Each equipment prefab becomes its
    /// name through GetEqPrefabNameOnSlot, and the Unity Position becomes SiegePosition. A missing
    /// prefab gives an empty name, except on the head slot, which falls back to a gender-based
    /// default name.
    /// </summary>
    public CharacterBaseData(CharacterData modelData)
    {
        EqNames = new SerializableDictionary<Slot, string>()
        {
            {Slot.Helmet, string.Empty},
            {Slot.Shoulders, string.Empty},
            {Slot.Armor, string.Empty},
            {Slot.Gloves, string.Empty},
            {Slot.Legs, string.Empty},
            {Slot.Boots, string.Empty},
            {Slot.Belt, string.Empty},
            {Slot.Cape, string.Empty},
            {Slot.Shield, string.Empty},
            {Slot.Weapon, string.Empty},
            {Slot.Beard, string.Empty},
            {Slot.Extra2, string.Empty},
            {Slot.Earrings, string.Empty},
            {Slot.Necklace, string.Empty},
            {Slot.Ammo, string.Empty},
            {Slot.Hairs, string.Empty},
            {Slot.Null, string.Empty}
        };
        ShowModelAtStart = true;
        IsPlayableAtStart = true;
        TriggerEffects = new List<TriggerElement>();
        Gender = Gender.Male;
        EqNames[Slot.Helmet] = modelData.GetEqPrefabNameOnSlot(Slot.Helmet);
        EqNames[Slot.Shoulders] = modelData.GetEqPrefabNameOnSlot(Slot.Shoulders);
        EqNames[Slot.Armor] = modelData.GetEqPrefabNameOnSlot(Slot.Armor);
        EqNames[Slot.Gloves] = modelData.GetEqPrefabNameOnSlot(Slot.Gloves);
        EqNames[Slot.Legs] = modelData.GetEqPrefabNameOnSlot(Slot.Legs);
        EqNames[Slot.Boots] = modelData.GetEqPrefabNameOnSlot(Slot.Boots);
        EqNames[Slot.Belt] = modelData.GetEqPrefabNameOnSlot(Slot.Belt);
        EqNames[Slot.Cape] = modelData.GetEqPrefabNameOnSlot(Slot.Cape);
        EqNames[Slot.Shield] = modelData.GetEqPrefabNameOnSlot(Slot.Shield);
        EqNames[Slot.Weapon] = modelData.GetEqPrefabNameOnSlot(Slot.Weapon);
        EqNames[Slot.Beard] = modelData.GetEqPrefabNameOnSlot(Slot.Beard);
        EqNames[Slot.Extra2] = modelData.GetEqPrefabNameOnSlot(Slot.Extra2);
        EqNames[Slot.Earrings] = modelData.GetEqPrefabNameOnSlot(Slot.Earrings);
        EqNames[Slot.Necklace] = modelData.GetEqPrefabNameOnSlot(Slot.Necklace);
        EqNames[Slot.Ammo] = modelData.GetEqPrefabNameOnSlot(Slot.Ammo);
        // Slot.Null holds the head.
        EqNames[Slot.Null] = modelData.GetEqPrefabNameOnSlot(Slot.Null);
        EqNames[Slot.Hairs] = modelData.GetEqPrefabNameOnSlot(Slot.Hairs);
        Name = modelData.Name;
        Id = modelData.Id;
        CharacterType = modelData.CharacterType;
        IsActorAtStart = modelData.IsActorAtStart;
        IsPlayableAtStart = modelData.IsPlayableAtStart;
        IsSittingAtStart = modelData.IsSittingAtStart;
        Biography = modelData.Biography;
        // The portrait id is taken from the character Id, not from modelData.PortraitsId, so Id 7
        // gives PortraitsId 7.
        PortraitsId = (int) modelData.Id;
        IsNPC = modelData.IsNPC;
        ShowModelAtStart = modelData.ShowModelAtStart;
        LayerMask = modelData.LayerMask;
        Hunger = modelData.Hunger;
        Thirst = modelData.Thirst;
        Fatigue = modelData.Fatigue;
        HitPoints = modelData.HitPoints;
        Morale = modelData.Morale;
        LongTermMorale = modelData.LongTermMorale;
        Health = modelData.Health;
        Warm = modelData.Warm;
        IsDead = modelData.IsDead;
        DeathReason = modelData.DeathReason;
        Speeches = modelData.Speeches;
        InventorySlotsNumber = modelData.InventorySlotsNumber;
        // The Unity Vector3 position is stored here in the serialisable SiegeVector3 form.
        SiegePosition = modelData.Position.ToSiegeVector3();
        SiegeScale = modelData.SiegeScale;
        SiegeRotation = modelData.SiegeRotation;
        Gender = modelData.Gender;
        IsNgPlusCharacter = modelData.IsNgPlusCharacter;
        IsTriggered = modelData.IsTriggered;
        PerkModifiers = new CharacterPerksModifier(modelData.PerkModifiers);
        TriggerEffects = new List<TriggerElement>();

        for (int i = 0; i < modelData.TriggerEffects.Count; i++)
        {
            TriggerEffects.Add(new TriggerElement(modelData.TriggerEffects[i]));
        }

        DisableSpawn = modelData.DisableSpawn;
        SetAsPlayableIndex = modelData.SetAsPlayableIndex;
    }

    /// <summary>
    /// Resets the start-up flags to a plain playable character that is not triggered, not sitting
    /// and not an actor. TriggerEffects and all other fields are left unchanged.
    /// </summary>
    public void SetDefaultTriggerSettings()
    {
        IsTriggered = false;
        IsSittingAtStart = false;
        IsActorAtStart = false;
        IsPlayableAtStart = true;
    }

    /// <summary>
    /// Gives a character a default effect list only when none is set. An NPC gets Activate and
    /// Deactivate; any other character gets SetAsActor, SetAsPlayable, Kill and Despawn. A
    /// non-empty list is left untouched, so repeated calls change nothing.
    /// </summary>
    public void TryInitTriggerEffects()
    {
        if (TriggerEffects == null || TriggerEffects.Count == 0)
        {
            if (IsNPC)
            {
                TriggerEffects = new List<TriggerElement>()
                {
                    new TriggerElement {TriggerEfectType = TriggerEffectType.Activate},
                    new TriggerElement {TriggerEfectType = TriggerEffectType.Deactivate}
                };
            }
            else
            {
                TriggerEffects = new List<TriggerElement>()
                {
                    new TriggerElement {TriggerEfectType = TriggerEffectType.SetAsActor},
                    new TriggerElement {TriggerEfectType = TriggerEffectType.SetAsPlayable},
                    new TriggerElement {TriggerEfectType = TriggerEffectType.Kill},
                    new TriggerElement {TriggerEfectType = TriggerEffectType.Despawn}
                };
            }
        }
    }

    public void SetEqPrefabName(Slot slot, string name)
    {
        EqNames[slot] = name;
    }

    /// <summary>
    /// Returns the stored name, which is an empty string when no item is set for the slot. The slot
    /// must be a key in EqNames.
    /// </summary>
    public string GetEqPrefabName(Slot slot)
    {
        return EqNames[slot];
    }

    /// <summary>
    /// Sets every slot's name to empty while keeping all slot keys in the dictionary.
    /// </summary>
    public void ClearEqDict()
    {
        // Takes a snapshot of the keys first, so the loop writes to the dictionary without
        // enumerating its live key collection at the same time.
        var keys = new List<Slot>(EqNames.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            EqNames[keys[i]] = string.Empty;
        }
    }
    
    /// <summary>
    /// Applies each statistic delta from an intro, in list order. Integer stats truncate the delta
    /// toward zero before adding it and are clamped to 0..100. The two morale values keep the
    /// fractional delta and are clamped to -8..3. For example, Hunger 95 with a delta of 10.6
    /// becomes 95 + 10 = 105, which is clamped to 100.
    /// </summary>
    public void ApplyStatisticChangeOnIntro(List<Statistic> statisticsToChange)
    {
        for (int i = 0; i < statisticsToChange.Count; i++)
        {
            float delta = statisticsToChange[i].Quantity;

            switch (statisticsToChange[i].Name)
            {
                case BaseStats.Hunger:
                    Hunger += (int) delta;
                    Hunger = Mathf.Clamp(Hunger, CharacterConstants.MinStatValue,
                        CharacterConstants.MaxStatValue);
                    break;
                case BaseStats.Thirst:
                    Thirst += (int) delta;
                    Thirst = Mathf.Clamp(Thirst, CharacterConstants.MinStatValue,
                        CharacterConstants.MaxStatValue);
                    break;
                case BaseStats.Fatigue:
                    Fatigue += (int) delta;
                    Fatigue = Mathf.Clamp(Fatigue, CharacterConstants.MinStatValue,
                        CharacterConstants.MaxStatValue);
                    break;
                case BaseStats.HitPoints:
                    HitPoints += (int) delta;
                    HitPoints = Mathf.Clamp(HitPoints, CharacterConstants.MinStatValue,
                        CharacterConstants.MaxStatValue);
                    break;
                case BaseStats.Morale:
                    Morale += delta;
                    Morale = Mathf.Clamp(Morale, CharacterConstants.MinMoraleValue, CharacterConstants.MaxMoraleValue);
                    break;
                case BaseStats.LongTermMorale:
                    LongTermMorale += delta;
                    LongTermMorale = Mathf.Clamp(LongTermMorale, CharacterConstants.MinMoraleValue,
                        CharacterConstants.MaxMoraleValue);
                    break;
                case BaseStats.Health:
                    Health += (int) delta;
                    Health = Mathf.Clamp(Health, CharacterConstants.MinStatValue,
                        CharacterConstants.MaxStatValue);
                    break;
                // BaseStats.None only logs a warning and is skipped, so later entries are still
                // applied. Any stat not handled here throws, which stops the loop after the
                // earlier entries have already been applied.
                case BaseStats.None:
                    Debug.LogWarning("Chciałeś zedytować nieedytowalną statystykę");
                    break;
                default:
                    throw new ArgumentOutOfRangeException("stat");
            }
        }
    }
}
