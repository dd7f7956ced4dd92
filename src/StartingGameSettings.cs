/*
 * Holds the choices a new game starts with: a scale value per setting type, iron mode, starting
 * character ids, scenario type, game layer and a flag marking the run as new game plus. The
 * constructor seeds eight setting types with default scales, and the setters for settings, iron
 * mode and characters also raise the new-game-plus flag. The save data is written in two separate
 * blocks: the v1_0 pair carries the flag, iron mode, settings and characters, and the v9_0 pair
 * carries layer and scenario type. Each Deserialize method reads fields in the order its Serialize
 * counterpart wrote them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class StartingGameSettings : IEquatable<StartingGameSettings>
{
    private Dictionary<StartingGameSettingsSettingType, StartingGameSettingsScale> _settings;

    public List<uint> StartingCharacters;
    public bool Ironmode;

    public bool RunIntroScene { get; set; }

    public bool IsItNewGamePlus { get; private set; }

    public ScenarioType ScenarioType;
    public int SelectedGameLayer { get; private set; }

    public int SelectedGameLayerInLayerMask
    {
        // Turns the layer index into a single-bit mask, e.g. layer 3 gives 1 << 3 = 8.
        get { return 1 << SelectedGameLayer; }
    }

    public StartingGameSettings()
    {
        _settings = new Dictionary<StartingGameSettingsSettingType, StartingGameSettingsScale>()
        {
            { StartingGameSettingsSettingType.BattlesDifficulty, StartingGameSettingsScale.Medium },
            { StartingGameSettingsSettingType.ScavangeDifficulty, StartingGameSettingsScale.Medium },
            { StartingGameSettingsSettingType.NumberOfBattles, StartingGameSettingsScale.BattleNumberAverage },
            { StartingGameSettingsSettingType.BattlesFrequency, StartingGameSettingsScale.BattleNumberAverage },
            { StartingGameSettingsSettingType.StartingResources, StartingGameSettingsScale.ResourcesAverage },
            { StartingGameSettingsSettingType.MapResources, StartingGameSettingsScale.ResourcesAverage },
            { StartingGameSettingsSettingType.Weather, StartingGameSettingsScale.ResourcesAverage },
            { StartingGameSettingsSettingType.Animals, StartingGameSettingsScale.ResourcesAverage }
        };
        StartingCharacters = new List<uint>();
    }

    public void SetSetting(StartingGameSettingsSettingType type, StartingGameSettingsScale value)
    {
        _settings[type] = value;
        // Any change made through here marks the settings as new game plus; of the setters, only
        // SetNGPlusMode can clear the flag.
        IsItNewGamePlus = true;
    }

    public void SetScenarioType(ScenarioType scenarioType)
    {
        ScenarioType = scenarioType;
    }

    public void SetIronmode(bool ironmode)
    {
        Ironmode = ironmode;
        IsItNewGamePlus = true;
    }

    public void SetLayer(int layer)
    {
        SelectedGameLayer = layer;
    }

    public void SetNGPlusMode(bool value)
    {
        IsItNewGamePlus = value;
    }

    public void SetCharacters(List<uint> characters)
    {
        // Copies the caller's list, so later changes to that list do not reach these settings.
        StartingCharacters = new List<uint>(characters);
        IsItNewGamePlus = true;
    }

    public Dictionary<StartingGameSettingsSettingType, StartingGameSettingsScale> GetSettingsDict()
    {
        // Returns the live dictionary, not a copy, so changes made by callers alter these
        // settings.
        return _settings;
    }

    public StartingGameSettingsScale GetSettingValue(StartingGameSettingsSettingType settingType)
    {
        // Throws KeyNotFoundException for a type absent from the dictionary; the constructor's
        // defaults cover the eight types listed there.
        return _settings[settingType];
    }

    public object GetValueBySetting(StartingGameSettingsSettingType settingType, object valueOnEasy,
        object valueOnAvg, object valueOnHard)
    {
        // Reads the scale from the settings held by StartingGameSettingsManager, not from this
        // instance, so the answer follows the game's active settings.
        StartingGameSettingsScale sliderValue =
            StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.GetSettingValue(settingType);

        // The flag tests run in order: a value with the LOW bit set picks the easy value even if
        // AVG is also set, and a value with neither bit falls through to the hard value.
        if ((sliderValue & StartingGameSettingsScale.LOW) != 0)
        {
            return valueOnEasy;
        }
        if ((sliderValue & StartingGameSettingsScale.AVG) != 0)
        {
            return valueOnAvg;
        }

        return valueOnHard;
    }

    public void Serialize_v1_0(BinaryWriter writer, SaveGameRow row)
    {
        writer.Write(IsItNewGamePlus);

        writer.Write(Ironmode);

        // Writes a count and then key/value pairs as ints, in dictionary enumeration order; the
        // reader stores them by key, so that order does not matter.
        writer.Write(_settings.Count);
        foreach (KeyValuePair<StartingGameSettingsSettingType, StartingGameSettingsScale> settings in _settings)
        {
            writer.Write((int)settings.Key);
            writer.Write((int)settings.Value);
        }
        writer.Write(StartingCharacters.Count);
        for (int i = 0; i < StartingCharacters.Count; i++)
        {
            writer.Write(StartingCharacters[i]);
        }
    }

    public void Deserialize_v1_0(BinaryReader reader, SaveGameRow row)
    {
        IsItNewGamePlus = reader.ReadBoolean();

        Ironmode = reader.ReadBoolean();

        int settingsCount = reader.ReadInt32();
        for (int i = 0; i < settingsCount; i++)
        {
            // Overwrites entries by key in the existing dictionary, so types missing from the save
            // keep their constructor defaults.
            _settings[(StartingGameSettingsSettingType)reader.ReadInt32()] = (StartingGameSettingsScale)reader.ReadInt32();
        }
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            // Appends to the current list without clearing it, so it expects a freshly constructed
            // instance whose list is empty.
            StartingCharacters.Add(reader.ReadUInt32());
        }
    }

    public void Serialize_v9_0(BinaryWriter writer, SaveGameRow row)
    {
        writer.Write(SelectedGameLayer);
        // The v1_0 block does not carry layer and scenario type; they are saved only here.
        writer.Write((int)ScenarioType);
    }

    public void Deserialize_v9_0(BinaryReader reader, SaveGameRow row)
    {
        SelectedGameLayer = reader.ReadInt32();
        ScenarioType = (ScenarioType)reader.ReadInt32();
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<StartingGameSettingsSettingType, StartingGameSettingsScale> pair in _settings)
        {
            sb.AppendLine(string.Format("{0}: {1}", pair.Key, pair.Value));
        }
        for (int i = 0; i < StartingCharacters.Count; i++)
        {
            sb.AppendLine(string.Format("character {0}: {1}", i, StartingCharacters[i]));
        }
        sb.AppendLine("Ironmode: " + Ironmode.ToString());

        return sb.ToString();
    }

    public bool Equals(StartingGameSettings obj)
    {
        // Compares only the settings dictionary, iron mode and starting characters; scenario type,
        // layer and the new-game-plus flag do not affect equality.
        if (obj == null)
            return false;
        // Every key of this instance must exist in the other with the same value; keys that only
        // the other instance has are not checked in this loop.
        foreach (KeyValuePair<StartingGameSettingsSettingType, StartingGameSettingsScale> pair in _settings)
        {
            StartingGameSettingsScale val;

            if (!obj._settings.TryGetValue(pair.Key, out val))
                return false;

            if (val != pair.Value)
                return false;
        }

        if (Ironmode != obj.Ironmode)
            return false;

        // Character order is ignored: equal counts plus containment in both directions, so [1, 2]
        // equals [2, 1].
        if (StartingCharacters.Count != obj.StartingCharacters.Count)
            return false;
        for (int i = 0; i < StartingCharacters.Count; i++)
        {
            if (!obj.StartingCharacters.Contains(StartingCharacters[i]))
                return false;
        }
        for (int i = 0; i < obj.StartingCharacters.Count; i++)
        {
            if (!StartingCharacters.Contains(obj.StartingCharacters[i]))
                return false;
        }

        return true;
    }
}
