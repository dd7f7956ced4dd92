/*
 * Records one spawned enemy's id and whether it is dead. The id comes from EnemyBaseData in the
 * constructor, the dead flag comes from a Spawner through SetData or SetSpawnerData, and the v5_0
 * delegates write and read them as an int followed by a boolean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;

public sealed class EnemySaveGameRow : SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
    {
        { FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0) }
    };

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter { get { return _binaryFormatters; } }
    public int Id { get; private set; }
    public bool IsDead { get; private set; }

    /// <summary>
    /// Leaves Id at 0 and IsDead false until a read or the setters fill them.
    /// </summary>
    public EnemySaveGameRow() { }

    public EnemySaveGameRow(EnemyBaseData enemyBaseData)
    {
        Id = enemyBaseData.Id;
    }

    public override void SetData(params object[] param)
    {
        // Only IsDead changes here; Id stays as the constructor set it.
        SetSpawnerData(param[0] as Spawner);
    }

    public void SetSpawnerData(Spawner spawner)
    {
        IsDead = spawner.IsSpawnedEnemyDead;
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        EnemySaveGameRow v = row as EnemySaveGameRow;

        writer.Write(v.Id);
        writer.Write(v.IsDead);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        EnemySaveGameRow v = row as EnemySaveGameRow;

        // Same order as Serialize_v5_0: the four-byte id first, then one boolean.
        v.Id = reader.ReadInt32();
        v.IsDead = reader.ReadBoolean();
    }
}
