/*
 * Holds a save-game snapshot of one character and converts it to and from a binary stream. A row
 * is filled from CharacterBaseData at construction, or later through SetData from a live Character
 * or, for NPC rows, from CharacterData. The static formatter table maps each save version to a
 * reader/writer pair. Each later pair first calls the previous version's pair and then appends its
 * own fields, so a v12_0 record is the v5_0 fields, then the biography flag, then the NPC fields
 * and trigger effects, then the rotation. A reader and writer of the same version must handle the
 * fields in exactly the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;

[Serializable]
public sealed class CharacterSaveGameRow : SaveGameRow
{
    /// <summary>
    /// Returns the one static table, so every instance shares the same reader/writer pairs.
    /// </summary>
    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get { return _binaryFormatters; } }

    /// <summary>
    /// In each pair the reader comes first and the writer second. Versions 9, 11 and 12 each build
    /// on the version before them, so changing an earlier method changes every later layout too.
    /// </summary>
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        {FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0)},
        {FormatterVersion.v9_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v9_0, Serialize_v9_0)},
        {FormatterVersion.v11_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v11_0, Serialize_v11_0)},
        {FormatterVersion.v12_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v12_0, Serialize_v12_0)},
    };

    public uint Id { get; private set; }

    public string Name { get; private set; }

    public string AvatarName { get; private set; }

    public string ProfessionTag { get; private set; }

    /// <summary>
    /// Position holds three floats, x, y and z, when read or written here; Rotation holds four, and
    /// only the v12_0 pair writes or reads it.
    /// </summary>
    public float[] Position { get; private set; }
    public float[] Rotation { get; private set; }

    public bool IsDead { get; private set; }

    public int DeathReason { get; private set; }

    public int Hunger { get; private set; }

    public int Thirst { get; private set; }

    public int Fatigue { get; private set; }

    public int HitPoints { get; private set; }

    public int Health { get; private set; }

    public float Morale { get; private set; }

    public float LongTermMorale { get; private set; }

    public bool IsPlayableAtStart { get; private set; }

    public bool IsActorAtStart { get; private set; }

    public bool IsVerySick { get; private set; }

    public bool IsVeryWounded { get; private set; }
    public bool IsVeryThirst { get; private set; }

    public int DaysDyingFromDisease { get; private set; }

    public int DaysDyingFromWounds { get; private set; }

    public StatisticLevels LastSickLevel { get; private set; }

    public StatisticLevels SickLevel { get; private set; }

    public StatisticLevels LastHitPointsLevel { get; private set; }

    public StatisticLevels HitPointsLevel { get; private set; }

    public bool WasVeryHungry { get; private set; }
    public bool WasVeryThirsty { get; private set; }
    public bool WasVeryFatigued { get; private set; }
    public bool WasVerySick { get; private set; }
    public bool WasVeryWounded { get; private set; }

    /// <summary>
    /// The properties from here down have public setters, unlike the snapshot fields above.
    /// IsBodyRemoved, SetAsPlayableIndex and DaysBeingDead are not refreshed by SetData, so they
    /// keep whatever was set or deserialized.
    /// </summary>
    public bool IsBodyRemoved { get; set; }

    public int SetAsPlayableIndex { get; set; }

    public int DaysBeingDead { get; set; }

    public bool BiographyEntered { get; set; }
    public bool IsNPC { get; set; }
    public bool ShowModelAtStart { get; set; }
    public int LayerMask { get; set; }

    public List<TriggerElementSaveGameRow> TriggerEffects { get; private set; }

    /// <summary>
    /// Leaves Position, Rotation and TriggerEffects null. A deserializer or SetData must fill them
    /// before a writer runs, because the writers index Position and Rotation and read
    /// TriggerEffects.Count.
    /// </summary>
    public CharacterSaveGameRow()
    {
        
    }

    /// <summary>
    /// Builds the starting row from static base data. The IsVery*, WasVery*, dying-day and level
    /// fields stay at their defaults here.
    /// </summary>
    public CharacterSaveGameRow(CharacterBaseData characterData)
    {
        Id = characterData.Id;
        Name = characterData.Name;
        // The stored avatar is the name of the Default entry in the portrait set found by the
        // character's portrait id.
        AvatarName = StaticTagFinder.CharactersDatabase.GetPortraitsWithId(characterData.PortraitsId)
            .Default.name;
        ProfessionTag = characterData.Profession;
        // SiegePosition is turned into a Vector3 first and then flattened into the three-float
        // array.
        Position = characterData.SiegePosition.ToVector3().ToFloatArray();
        Rotation = characterData.SiegeRotation.ToFloatArray();
        IsDead = characterData.IsDead;
        DeathReason = (int) characterData.DeathReason;
        Hunger = characterData.Hunger;
        Thirst = characterData.Thirst;
        Fatigue = characterData.Fatigue;
        HitPoints = characterData.HitPoints;
        Health = characterData.Health;
        Morale = characterData.Morale;
        LongTermMorale = characterData.LongTermMorale;
        IsPlayableAtStart = characterData.IsPlayableAtStart;
        IsActorAtStart = characterData.IsActorAtStart;
        // The value -1 marks "not set" for both of these until something assigns them through
        // their public setters.
        SetAsPlayableIndex = -1;
        DaysBeingDead = -1;
        IsNPC = characterData.IsNPC;
        ShowModelAtStart = characterData.ShowModelAtStart;
        LayerMask = characterData.LayerMask;

        // Each base effect is wrapped in its own TriggerElementSaveGameRow, so the list holds save
        // rows rather than the source effects.
        TriggerEffects = new List<TriggerElementSaveGameRow>();
        foreach (var effect in characterData.TriggerEffects)
        {
            TriggerEffects.Add(new TriggerElementSaveGameRow(effect));
        }
    }
    
    /// <summary>
    /// Branches on the IsNPC value the row already holds, so IsNPC must be set by the constructor
    /// or a deserializer before this is called. NPC rows expect a CharacterData in param[0], and
    /// all other rows expect a Character. If the object is of the wrong type, the `as` cast yields
    /// null and the first member access throws.
    /// </summary>
    public override void SetData(params Object[] param)
    {
        if (IsNPC)
        {
            // An NPC refresh only replaces the model flag, the trigger effects, the position and
            // the rotation; every other field keeps its earlier value.
            CharacterData data = param[0] as CharacterData;
            ShowModelAtStart = data.ShowModelAtStart;
            TriggerEffects = new List<TriggerElementSaveGameRow>();
            for (int i = 0; i < data.TriggerEffects.Count; i++)
            {
                TriggerEffects.Add(new TriggerElementSaveGameRow(data.TriggerEffects[i]));
            }

            // Position comes from data.Position, while rotation still comes from SiegeRotation.
            Position = data.Position.ToFloatArray();
            Rotation = data.SiegeRotation.ToFloatArray();
        }
        else
        {
            Character character = param[0] as Character;
            Id = character.Id;
            Name = character.NameTag;
            // A dead character stores the grey avatar's name instead of the normal one.
            AvatarName = character.IsAlive ? character.Avatar.name : character.AvatarGrey.name;
            ProfessionTag = character.ProfessionTag;
            Position = character.transform.position.ToFloatArray();
            Rotation = character.transform.rotation.ToFloatArray();
            IsDead = !character.IsAlive;
            DeathReason = (int) character.DeathReason;
            Hunger = character.Statistics.Hunger;
            Thirst = character.Statistics.Thirst;
            Fatigue = character.Statistics.Fatigue;
            HitPoints = character.Statistics.HitPoints;
            Health = character.Statistics.Health;
            Morale = character.Statistics.Morale;
            LongTermMorale = character.Statistics.LongTermMorale;
            IsPlayableAtStart = character.IsPlayable;
            IsActorAtStart = character.IsActor;
            IsVerySick = character.Statistics.IsVerySick;
            IsVeryWounded = character.Statistics.IsVeryWounded;
            IsVeryThirst = character.Statistics.IsVeryThirst;
            DaysDyingFromDisease = character.Statistics.DaysDyingFromDisease;
            DaysDyingFromWounds = character.Statistics.DaysDyingFromWounds;
            LastSickLevel = character.Statistics.LastSickLevel;
            SickLevel = character.Statistics.SickLevel;
            LastHitPointsLevel = character.Statistics.LastHitPointsLevel;
            HitPointsLevel = character.Statistics.HitPointsLevel;
            WasVeryHungry = character.Statistics.WasVeryHungry;
            WasVeryThirsty = character.Statistics.WasVeryThirsty;
            WasVeryFatigued = character.Statistics.WasVeryFatigued;
            WasVerySick = character.Statistics.WasVerySick;
            WasVeryWounded = character.Statistics.WasVeryWounded;
            // BiographyEntered is captured here but first reaches the stream in the v9_0 layout.
            BiographyEntered = character.BiographyEntered;
        }
    }

    /// <summary>
    /// The base v5_0 layout: strings are length-prefixed by BinaryWriter, ints and the enum levels
    /// take four bytes each, bools take one byte, and Position is three singles. Rotation,
    /// BiographyEntered, the NPC fields and the trigger effects are not part of this layout.
    /// </summary>
    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        CharacterSaveGameRow _row = row as CharacterSaveGameRow;

        writer.Write(_row.Id);
        writer.Write(_row.Name);
        writer.Write(_row.AvatarName);
        writer.Write(_row.ProfessionTag);
        writer.Write(_row.Position[0]);
        writer.Write(_row.Position[1]);
        writer.Write(_row.Position[2]);
        writer.Write(_row.IsDead);
        writer.Write(_row.DeathReason);
        writer.Write(_row.Hunger);
        writer.Write(_row.Thirst);
        writer.Write(_row.Fatigue);
        writer.Write(_row.HitPoints);
        writer.Write(_row.Health);
        writer.Write(_row.Morale);
        writer.Write(_row.LongTermMorale);
        writer.Write(_row.IsPlayableAtStart);
        writer.Write(_row.IsActorAtStart);
        writer.Write(_row.IsVerySick);
        writer.Write(_row.IsVeryWounded);
        writer.Write(_row.IsVeryThirst);
        writer.Write(_row.DaysDyingFromDisease);
        writer.Write(_row.DaysDyingFromWounds);
        // The enum levels are cast to int so each takes four bytes; the reader casts the Int32
        // back to StatisticLevels.
        writer.Write((int) _row.LastSickLevel);
        writer.Write((int) _row.SickLevel);
        writer.Write((int) _row.LastHitPointsLevel);
        writer.Write((int) _row.HitPointsLevel);
        writer.Write(_row.WasVeryHungry);
        writer.Write(_row.WasVeryThirsty);
        writer.Write(_row.WasVeryFatigued);
        writer.Write(_row.WasVerySick);
        writer.Write(_row.WasVeryWounded);
        writer.Write(_row.IsBodyRemoved);
        writer.Write(_row.SetAsPlayableIndex);
        writer.Write(_row.DaysBeingDead);
    }

    /// <summary>
    /// Reads the fields in the same order Serialize_v5_0 wrote them; reading any field out of order
    /// shifts every later value. Rotation is not touched, so it stays null until the v12_0 reader
    /// runs.
    /// </summary>
    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        CharacterSaveGameRow _row = row as CharacterSaveGameRow;

        _row.Id = reader.ReadUInt32();
        _row.Name = reader.ReadString();
        _row.AvatarName = reader.ReadString();
        _row.ProfessionTag = reader.ReadString();
        // Array initializer elements are evaluated left to right, so the three reads land as x, y
        // and z in write order.
        _row.Position = new[] {reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()};
        _row.IsDead = reader.ReadBoolean();
        _row.DeathReason = reader.ReadInt32();
        _row.Hunger = reader.ReadInt32();
        _row.Thirst = reader.ReadInt32();
        _row.Fatigue = reader.ReadInt32();
        _row.HitPoints = reader.ReadInt32();
        _row.Health = reader.ReadInt32();
        _row.Morale = reader.ReadSingle();
        _row.LongTermMorale = reader.ReadSingle();
        _row.IsPlayableAtStart = reader.ReadBoolean();
        _row.IsActorAtStart = reader.ReadBoolean();
        _row.IsVerySick = reader.ReadBoolean();
        _row.IsVeryWounded = reader.ReadBoolean();
        _row.IsVeryThirst = reader.ReadBoolean();
        _row.DaysDyingFromDisease = reader.ReadInt32();
        _row.DaysDyingFromWounds = reader.ReadInt32();
        _row.LastSickLevel = (StatisticLevels) reader.ReadInt32();
        _row.SickLevel = (StatisticLevels) reader.ReadInt32();
        _row.LastHitPointsLevel = (StatisticLevels) reader.ReadInt32();
        _row.HitPointsLevel = (StatisticLevels) reader.ReadInt32();
        _row.WasVeryHungry = reader.ReadBoolean();
        _row.WasVeryThirsty = reader.ReadBoolean();
        _row.WasVeryFatigued = reader.ReadBoolean();
        _row.WasVerySick = reader.ReadBoolean();
        _row.WasVeryWounded = reader.ReadBoolean();
        _row.IsBodyRemoved = reader.ReadBoolean();
        _row.SetAsPlayableIndex = reader.ReadInt32();
        _row.DaysBeingDead = reader.ReadInt32();
    }

    /// <summary>
    /// The v9_0 layout is the full v5_0 record followed by one bool.
    /// </summary>
    public static void Serialize_v9_0(BinaryWriter writer, SaveGameRow row)
    {
        CharacterSaveGameRow _row = row as CharacterSaveGameRow;
        Serialize_v5_0(writer, row);
        
        writer.Write(_row.BiographyEntered);
    }

    /// <summary>
    /// The row must be a CharacterSaveGameRow; otherwise `_row` is null and the final assignment
    /// throws.
    /// </summary>
    public static void Deserialize_v9_0(BinaryReader reader, SaveGameRow row)
    {
        CharacterSaveGameRow _row = row as CharacterSaveGameRow;
        
        Deserialize_v5_0(reader, row);
        _row.BiographyEntered = reader.ReadBoolean();
    }

    /// <summary>
    /// The v11_0 layout appends to v9_0 the NPC flag, the model flag, the layer mask as Int32, and
    /// then the trigger effects as a count followed by each effect.
    /// </summary>
    public static void Serialize_v11_0(BinaryWriter writer, SaveGameRow row)
    {
        CharacterSaveGameRow _row = row as CharacterSaveGameRow;
        Serialize_v9_0(writer, row);
        
        
        writer.Write(_row.IsNPC);
        writer.Write(_row.ShowModelAtStart);
        writer.Write(_row.LayerMask);

        // The count prefix tells the reader how many effects follow; a count of 0 writes nothing
        // after it.
        writer.Write(_row.TriggerEffects.Count);
        foreach (var effect in _row.TriggerEffects)
        {
            // Each nested effect is written in the v14_0 effect format, whatever version this row
            // is being saved in.
            effect.Serialize(writer, FormatterVersion.v14_0);
        }
    }

    public static void Deserialize_v11_0(BinaryReader reader, SaveGameRow row)
    {
        CharacterSaveGameRow _row = row as CharacterSaveGameRow;
        Deserialize_v9_0(reader, row);
        
        _row.IsNPC = reader.ReadBoolean();
        _row.ShowModelAtStart = reader.ReadBoolean();
        _row.LayerMask = reader.ReadInt32();

        // The count is read before the list is replaced; a count of 0 or less skips the loop and
        // leaves an empty list.
        int count = reader.ReadInt32();
        _row.TriggerEffects = new List<TriggerElementSaveGameRow>();
        for(int i = 0; i < count; i++)
        {
            // Each effect constructor reads its own record from the stream, so effects must be
            // read in sequence before the v12_0 rotation that follows them.
            _row.TriggerEffects.Add(new TriggerElementSaveGameRow(reader));
        }
    }

    /// <summary>
    /// The v12_0 layout appends the four rotation floats after the trigger effects, making rotation
    /// the last data in the record. For example, a row with two effects is v11_0 data, then two
    /// effect records, then 16 rotation bytes.
    /// </summary>
    public static void Serialize_v12_0(BinaryWriter writer, SaveGameRow row)
    {
        CharacterSaveGameRow _row = row as CharacterSaveGameRow;
        Serialize_v11_0(writer, row);
        
        writer.Write(_row.Rotation[0]);
        writer.Write(_row.Rotation[1]);
        writer.Write(_row.Rotation[2]);
        writer.Write(_row.Rotation[3]);
    }

    public static void Deserialize_v12_0(BinaryReader reader, SaveGameRow row)
    {
        CharacterSaveGameRow _row = row as CharacterSaveGameRow;
        Deserialize_v11_0(reader, row);

        // The four reads run left to right, matching the write order Rotation[0] through
        // Rotation[3].
        _row.Rotation = new float[] {reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()};
    }
}
