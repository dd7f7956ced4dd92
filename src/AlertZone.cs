/*
 * Holds one district's alert level as a current value and a next-day value, both clamped to 0–4
 * when written through the private int properties. Events during the night raise the next-day
 * value, and OnNightEnded promotes it, decaying one step when nothing raised it that night.
 * RaisedAlertLevelOnEnemyDiedOrAggroed limits aggro and neighbour raises to one per night and also
 * blocks that decay. AlertZoneSaveGameRow persists only the district and the current level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class AlertZone
{
    public District District;
    public List<District> AdjacentDistricts;
    public AlertLevel CurrentAlertLevel;
    public AlertLevel NextDayAlertLevel;
    /// <summary>
    /// Per-night flag, cleared at night end and on scavenger death.
    /// </summary>
    public bool RaisedAlertLevelOnEnemyDiedOrAggroed;
    /// <summary>
    /// Floor restored on scavenger death; only Init sets it, LoadData does not.
    /// </summary>
    private int _minAlertLevel;
    private int _enemyAggroedAggro = 2;
    private int _enemyDiedInAdjacentDistrict = 2;

    /// <summary>
    /// Writes through here are clamped, e.g. 2 + 3 stores 4 and 0 - 1 stores 0; assigning
    /// CurrentAlertLevel directly skips the clamp.
    /// </summary>
    int _currentLevel
    {
        get { return (int) CurrentAlertLevel; }
        set
        {
            int clampedInt = Mathf.Clamp(value, 0, 4);
            CurrentAlertLevel = (AlertLevel) clampedInt;
        }
    }

    int _nextDayLevel
    {
        get { return (int) NextDayAlertLevel; }
        set
        {
            int clampedInt = Mathf.Clamp(value, 0, 4);
            NextDayAlertLevel = (AlertLevel) clampedInt;
        }
    }

    public void Init(District district, List<District> adjacentDistricts, int startAlertLevel)
    {
        District = district;
        AdjacentDistricts = adjacentDistricts;
        _currentLevel = startAlertLevel;
        _nextDayLevel = startAlertLevel;
        _minAlertLevel = startAlertLevel;
    }

    /// <summary>
    /// Only the current level is saved, so the next-day value restarts equal to it (clamped through
    /// the setter).
    /// </summary>
    public void LoadData(AlertZoneSaveGameRow saveGameRow)
    {
        CurrentAlertLevel = saveGameRow.AlertLevel;
        _nextDayLevel = _currentLevel;
    }

    /// <summary>
    /// Adds 2 at most once per night, so several aggroed enemies in one district still add only 2.
    /// </summary>
    public void OnEnemyAggroed()
    {
        if (!RaisedAlertLevelOnEnemyDiedOrAggroed)
        {
            _nextDayLevel += _enemyAggroedAggro;
            Debug.LogFormat("[AlertLevel] Alert level raised in {0}. level: {1}", District, NextDayAlertLevel);
            RaisedAlertLevelOnEnemyDiedOrAggroed = true;
        }
    }

    /// <summary>
    /// Sets level four directly, ignoring the flag, then gives each neighbour zone its
    /// once-per-night +2; this zone is not in its own neighbour list.
    /// </summary>
    public void OnEnemyDiedInThisDistrict()
    {
        RaisedAlertLevelOnEnemyDiedOrAggroed = true;
        NextDayAlertLevel = AlertLevel.FourthLevel;
        Debug.LogFormat("[AlertLevel] Alert level raised in {0}. level: {1}", District, NextDayAlertLevel);
        var adjacentZones =
            StaticTagFinder.AlertManager.AlertZones.FindAll(x => AdjacentDistricts.Contains(x.District));
        for (var i = 0; i < adjacentZones.Count; i++)
        {
            adjacentZones[i].OnEnemyDiedInAdjacentDistrict();
        }
    }

    public void OnEnemyDiedInAdjacentDistrict()
    {
        if (!RaisedAlertLevelOnEnemyDiedOrAggroed)
        {
            _nextDayLevel += _enemyDiedInAdjacentDistrict;
            Debug.LogFormat("[AlertLevel] Alert level raised in {0}. level: {1}", District, NextDayAlertLevel);
            RaisedAlertLevelOnEnemyDiedOrAggroed = true;
        }
    }

    /// <summary>
    /// Example: next-day 3 with the flag set gives current 3 tomorrow. Next-day 3 without the flag
    /// gives current 2 and next-day 2. At 0 the decay clamps to 0.
    /// </summary>
    public void OnNightEnded()
    {
        _currentLevel = _nextDayLevel;
        if (!RaisedAlertLevelOnEnemyDiedOrAggroed)
        {
            _currentLevel--;
            _nextDayLevel = _currentLevel;
        }

        RaisedAlertLevelOnEnemyDiedOrAggroed = false;
    }

    /// <summary>
    /// Drops the next-day level to the start floor and clears the flag, so night end also applies
    /// the one-step decay, clamped at 0.
    /// </summary>
    public void OnScavengerDied()
    {
        _nextDayLevel = _minAlertLevel;
        RaisedAlertLevelOnEnemyDiedOrAggroed = false;
    }

    /// <summary>
    /// Example: with current 2, a change of +1 gives next-day 3 and sets the flag, so the level
    /// holds at 3. A change of -1 gives 1 and leaves the flag alone; if the flag is unset, night
    /// end lands on 0.
    /// </summary>
    public void ChangeAlertLevelOnTextEventConsequence(int change)
    {
        _nextDayLevel += change;
        if (_nextDayLevel > _currentLevel)
        {
            RaisedAlertLevelOnEnemyDiedOrAggroed = true;
        }
    }

    /// <summary>
    /// The first check uses the unclamped value and the second the clamped one: with current 4,
    /// value 7 sets the flag, stores 4, then clears the flag. Any value at or below the current
    /// level clears a flag set earlier by aggro.
    /// </summary>
    public void SetAlertLevelOnTextEventConsequence(int value)
    {
        if (value > _currentLevel)
        {
            RaisedAlertLevelOnEnemyDiedOrAggroed = true;
        }

        _nextDayLevel = value;
        if (_nextDayLevel <= _currentLevel)
        {
            RaisedAlertLevelOnEnemyDiedOrAggroed = false;
        }
    }
}

/// <summary>
/// Each zone is saved on its own row. The v9_0 layout is two Int32s, district then current level,
/// and reading must follow the same order.
/// </summary>
public class AlertZoneSaveGameRow : SaveGameRow
{
    public AlertZoneSaveGameRow(AlertZone alertZone)
    {
        SetInitData(alertZone);
    }

    public AlertZoneSaveGameRow(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get { return _binaryFormatters; }
    }

    public District District { get; private set; }
    public AlertLevel AlertLevel { get; private set; }

    /// <summary>
    /// Expects an AlertZone as the first argument.
    /// </summary>
    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as AlertZone);
    }

    public void SetInitData(AlertZone alertZone)
    {
        District = alertZone.District;
        AlertLevel = alertZone.CurrentAlertLevel;
    }

    private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> _binaryFormatters = new Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>()
    {
        {FormatterVersion.v9_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v9_0, Serialize_v9_0) },
    };

    public static void Serialize_v9_0(BinaryWriter writer, SaveGameRow row)
    {
        var alertZone = row as AlertZoneSaveGameRow;
        writer.Write((int)alertZone.District);
        writer.Write((int)alertZone.AlertLevel);
    }

    public static void Deserialize_v9_0(BinaryReader reader, SaveGameRow row)
    {
        var alertZone = row as AlertZoneSaveGameRow;
        alertZone.District = (District)reader.ReadInt32();
        alertZone.AlertLevel = (AlertLevel)reader.ReadInt32();
    }
}
