/*
 * Extends the base character record with the live objects a scene needs: portrait sprites, a Unity
 * Position and one equipment prefab per slot, with Head standing for the Slot.Null entry. One
 * constructor copies another CharacterData. The other turns a base record into prefabs by looking
 * up each slot name and the portrait id in a CharactersDatabase. GetEqPrefabNameOnSlot does the
 * reverse conversion, which the base class uses when building a record from this type.
 * SetDataFromCharacterSaveGameRow overlays saved state, and ModifyStatisticOnTextEventConsequence
 * applies one clamped stat change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CharacterData : CharacterBaseData
{

    public CharacterPortraits Portraits;
    public Vector3 Position;
    public EquipmentPrefab Helmet;
    public EquipmentPrefab Shoulders;
    public EquipmentPrefab Armor;
    public EquipmentPrefab Gloves;
    public EquipmentPrefab Legs;
    public EquipmentPrefab Boots;
    public EquipmentPrefab Belt;
    public EquipmentPrefab Cape;
    public EquipmentPrefab Shield;
    public EquipmentPrefab Weapon;
    public EquipmentPrefab Beard;
    public EquipmentPrefab Extra2;
    public EquipmentPrefab Earrings;
    public EquipmentPrefab Necklace;
    public EquipmentPrefab Ammo;
    public EquipmentPrefab Hairs;
    public EquipmentPrefab Head;
    public bool BiographyEntered;

    /// <summary>
    /// Each of these sprites is read from Portraits, which must be non-null when it is accessed.
    /// </summary>
    public Sprite Avatar
    {
        get { return Portraits.Default; }
    }

    public Sprite AvatarGrey
    {
        get { return Portraits.Obscured; }
    }

    public Sprite AvatarSelected
    {
        get { return Portraits.Selected; }
    }

    /// <summary>
    /// The base call resolves to the CharacterBaseData(CharacterData) overload, so the base fields
    /// are rebuilt from this record's prefabs and PortraitsId comes from Id. Prefabs and portraits
    /// are then assigned directly, so both objects refer to the same prefab assets and portrait
    /// set.
    /// </summary>
    public CharacterData(CharacterData data) : base(data)
    {
        Portraits = data.Portraits;
        Position = data.Position;
        Biography = data.Biography;
        Helmet = data.Helmet;
        Shoulders = data.Shoulders;
        Armor = data.Armor;
        Gloves = data.Gloves;
        Legs = data.Legs;
        Boots = data.Boots;
        Belt = data.Belt;
        Cape = data.Cape;
        Shield = data.Shield;
        Weapon = data.Weapon;
        Beard = data.Beard;
        Extra2 = data.Extra2;
        Earrings = data.Earrings;
        Necklace = data.Necklace;
        Ammo = data.Ammo;
        Hairs = data.Hairs;
        Head = data.Head;
        BiographyEntered = data.BiographyEntered;
    }

    // contain all the data from database character eq names convert it after to right prefabs
    public CharacterData(CharacterBaseData data, CharactersDatabase db)
    {
        // No base constructor is named, so the parameterless one has already seeded the defaults.
        // EqNames is then assigned by reference, so this object and data share one dictionary.
        EqNames = data.EqNames;
        Id = data.Id;
        CharacterType = data.CharacterType;
        IsActorAtStart = data.IsActorAtStart;
        IsPlayableAtStart = data.IsPlayableAtStart;
        IsSittingAtStart = data.IsSittingAtStart;
        Name = data.Name;
        Hunger = data.Hunger;
        Thirst = data.Thirst;
        Fatigue = data.Fatigue;
        HitPoints = data.HitPoints;
        Morale = data.Morale;
        LongTermMorale = data.LongTermMorale;
        Health = data.Health;
        Warm = data.Warm;
        InventorySlotsNumber = data.InventorySlotsNumber;
        Speeches = data.Speeches;
        Biography = data.Biography;
        Profession = data.Profession;
        IsDead = data.IsDead;
        DeathReason = data.DeathReason;
        CustomPortrait = data.CustomPortrait;
        PortraitsId = data.PortraitsId;
        IsNPC = data.IsNPC;
        ShowModelAtStart = data.ShowModelAtStart;
        LayerMask = data.LayerMask;
        SiegePosition = data.SiegePosition;
        SiegeRotation = data.SiegeRotation;
        SiegeScale = data.SiegeScale;
        IsTriggered = data.IsTriggered;
        PerkModifiers = new CharacterPerksModifier(data.PerkModifiers);
        TriggerEffects = new List<TriggerElement>();

        for (int i = 0; i < data.TriggerEffects.Count; i++)
        {
            TriggerEffects.Add(new TriggerElement(data.TriggerEffects[i]));
        }

        // Position is rebuilt from the serialised SiegePosition. Each lookup below reads EqNames
        // by key, so every slot used must be present in data.EqNames.
        Position = data.SiegePosition.ToVector3();
        Portraits = db.GetPortraitsWithId(data.PortraitsId);
        Helmet = db.GetPrefabWithName(EqNames[Slot.Helmet]);
        Shoulders = db.GetPrefabWithName(EqNames[Slot.Shoulders]);
        Armor = db.GetPrefabWithName(EqNames[Slot.Armor]);
        Gloves = db.GetPrefabWithName(EqNames[Slot.Gloves]);
        Legs = db.GetPrefabWithName(EqNames[Slot.Legs]);
        Boots = db.GetPrefabWithName(EqNames[Slot.Boots]);
        Belt = db.GetPrefabWithName(EqNames[Slot.Belt]);
        Cape = db.GetPrefabWithName(EqNames[Slot.Cape]);
        Shield = db.GetPrefabWithName(EqNames[Slot.Shield]);
        Weapon = db.GetPrefabWithName(EqNames[Slot.Weapon]);
        Beard = db.GetPrefabWithName(EqNames[Slot.Beard]);
        Extra2 = db.GetPrefabWithName(EqNames[Slot.Extra2]);
        Earrings = db.GetPrefabWithName(EqNames[Slot.Earrings]);
        Necklace = db.GetPrefabWithName(EqNames[Slot.Necklace]);
        Ammo = db.GetPrefabWithName(EqNames[Slot.Ammo]);
        Hairs = db.GetPrefabWithName(EqNames[Slot.Hairs]);
        Head = db.GetPrefabWithName(EqNames[Slot.Null]);
        Gender = data.Gender;
        IsNgPlusCharacter = data.IsNgPlusCharacter;
        DisableSpawn = data.DisableSpawn;
        SetAsPlayableIndex = data.SetAsPlayableIndex;
    }

    /// <summary>
    /// Overlays saved runtime state onto a character: transform, death state, stats, start-up flags
    /// and trigger effects. Only Position is updated here, not SiegePosition. The trigger effect
    /// list is replaced with copies of the row's effects.
    /// </summary>
    public void SetDataFromCharacterSaveGameRow(CharacterSaveGameRow characterRow)
    {
        Position = characterRow.Position.ToVector3();
        SiegeRotation = characterRow.Rotation.ToSiegeQuaternion();
        IsDead = characterRow.IsDead;
        DeathReason = (DeathType) characterRow.DeathReason;
        Hunger = characterRow.Hunger;
        Thirst = characterRow.Thirst;
        Fatigue = characterRow.Fatigue;
        HitPoints = characterRow.HitPoints;
        Morale = characterRow.Morale;
        LongTermMorale = characterRow.LongTermMorale;
        Health = characterRow.Health;
        // A removed body takes the character out of play: not playable, not an actor, and spawning
        // disabled. Otherwise the flags come from the row and DisableSpawn keeps its current
        // value.
        if (characterRow.IsBodyRemoved)
        {
            IsPlayableAtStart = false;
            IsActorAtStart = false;
            DisableSpawn = true;
        }
        else
        {
            IsPlayableAtStart = characterRow.IsPlayableAtStart;
            IsActorAtStart = characterRow.IsActorAtStart;
        }

        SetAsPlayableIndex = characterRow.SetAsPlayableIndex;
        IsNPC = characterRow.IsNPC;
        LayerMask = characterRow.LayerMask;
        ShowModelAtStart = characterRow.ShowModelAtStart;

        BiographyEntered = characterRow.BiographyEntered;

        TriggerEffects = new List<TriggerElement>();

        for (int i = 0; i < characterRow.TriggerEffects.Count; i++)
        {
            TriggerEffects.Add(new TriggerElement(characterRow.TriggerEffects[i]));
        }
    }

    public void SetModAvatars(CharacterPortraits portraits)
    {
        Portraits = portraits;
    }

    /// <summary>
    /// Applies one statistic change from a text event. The float sum is clamped before truncation,
    /// and integer stats are kept at 1 or more rather than 0. For Hunger 50 and Quantity -2.5, the
    /// sum 47.5 becomes 47. ApplyStatisticChangeOnIntro would instead truncate the delta to -2
    /// first and give 48. Stats not listed here, BaseStats.None included, are ignored.
    /// </summary>
    public void ModifyStatisticOnTextEventConsequence(Statistic statistic)
    {
        switch (statistic.Name)
        {
            case BaseStats.Hunger:
                Hunger = (int) Mathf.Clamp(Hunger + statistic.Quantity, CharacterConstants.DownBorderStatValue,
                    CharacterConstants.MaxStatValue);
                break;
            case BaseStats.Thirst:
                Thirst = (int) Mathf.Clamp(Thirst + statistic.Quantity, CharacterConstants.DownBorderStatValue,
                    CharacterConstants.MaxStatValue);
                break;
            case BaseStats.Fatigue:
                Fatigue = (int) Mathf.Clamp(Fatigue + statistic.Quantity, CharacterConstants.DownBorderStatValue,
                    CharacterConstants.MaxStatValue);
                break;
            case BaseStats.HitPoints:
                HitPoints = (int) Mathf.Clamp(HitPoints + statistic.Quantity, CharacterConstants.DownBorderStatValue,
                    CharacterConstants.MaxStatValue);
                break;
            case BaseStats.Morale:
                Morale = Mathf.Clamp(Morale + statistic.Quantity, CharacterConstants.MinMoraleValue,
                    CharacterConstants.MaxMoraleValue);
                break;
            case BaseStats.LongTermMorale:
                LongTermMorale = Mathf.Clamp(LongTermMorale + statistic.Quantity, CharacterConstants.MinMoraleValue,
                    CharacterConstants.MaxMoraleValue);
                break;
            case BaseStats.Health:
                Health = (int) Mathf.Clamp(Health + statistic.Quantity, CharacterConstants.DownBorderStatValue,
                    CharacterConstants.MaxStatValue);
                break;
        }
    }

    /// <summary>
    /// Returns the prefab's object name for a slot, or an empty string when the slot is empty or
    /// not handled. Slot.Null never returns an empty string: without a Head prefab it falls back to
    /// a default head name chosen by Gender.
    /// </summary>
    public string GetEqPrefabNameOnSlot(Slot slot)
    {
        switch (slot)
        {
            case Slot.Helmet:
                return Helmet != null ? Helmet.name : string.Empty;
            case Slot.Shoulders:
                return Shoulders != null ? Shoulders.name : string.Empty;
            case Slot.Armor:
                return Armor != null ? Armor.name : string.Empty;
            case Slot.Gloves:
                return Gloves != null ? Gloves.name : string.Empty;
            case Slot.Legs:
                return Legs != null ? Legs.name : string.Empty;
            case Slot.Boots:
                return Boots != null ? Boots.name : string.Empty;
            case Slot.Belt:
                return Belt != null ? Belt.name : string.Empty;
            case Slot.Cape:
                return Cape != null ? Cape.name : string.Empty;
            case Slot.Shield:
                return Shield != null ? Shield.name : string.Empty;
            case Slot.Weapon:
                return Weapon != null ? Weapon.name : string.Empty;
            case Slot.Beard:
                return Beard != null ? Beard.name : string.Empty;
            case Slot.Extra2:
                return Extra2 != null ? Extra2.name : string.Empty;
            case Slot.Earrings:
                return Earrings != null ? Earrings.name : string.Empty;
            case Slot.Necklace:
                return Necklace != null ? Necklace.name : string.Empty;
            case Slot.Ammo:
                return Ammo != null ? Ammo.name : string.Empty;
            case Slot.Hairs:
                return Hairs != null ? Hairs.name : string.Empty;
            case Slot.Null:
                return Head != null ? Head.name : Gender == Gender.Female ? "prefab_gv_female_head_01" : "prefab_gv_male_head_01";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Formats name, Id and Position into one line, for example for logs or the debugger.
    /// </summary>
    public override string ToString()
    {
        return string.Format("name: {0} ID: {1}, position: {2}", Name, Id, Position);
    }
}
