/*
 * Each public method builds a fresh dictionary of string keys and boxed values and hands it, with
 * a fixed event name, to Send, which forwards it to Unity Analytics' CustomEvent. Some methods
 * take the day from their caller, while others read Castle.Day at the moment they are called. The
 * only thing the methods share is the DayKey constant, and no call has to come before another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Turns game events into analytics custom events: one event name per kind of event, with its
/// values in the event's dictionary. Editor sessions are kept out of analytics, as with the FPS
/// event of TooltipManager.
/// </summary>
public static class AnalyticsManager
{
    /// <summary>
    /// Every event that records a day uses this one key, so day values can be compared across event
    /// names.
    /// </summary>
    private const string DayKey = "Day";

    public static void AddSystemInfoAnalytics()
    {
        Send("SystemInfo", new Dictionary<string, object>
        {
            { "GraphicsDevice", SystemInfo.graphicsDeviceName },
            { "OperatingSystem", Environment.OSVersion.ToString() },
            { "ProcessorCount", Environment.ProcessorCount },
        });
    }

    /// <summary>
    /// Sends the scenario, the iron mode flag, the starting characters and every difficulty
    /// setting of a new game.
    /// </summary>
    public static void AddScenarioChoosenSettings(StartingGameSettings settings)
    {
        // StartingCharacters is flattened into a single string with ';' between the entries.
        var data = new Dictionary<string, object>
        {
            { "Scenario", settings.ScenarioType.ToString() },
            { "NewGamePlus", settings.IsItNewGamePlus },
            { "Ironmode", settings.Ironmode },
            { "StartingCharacters", string.Join(";", settings.StartingCharacters) },
        };
        // The difficulty settings go in after the fixed keys, one key per setting type, both named
        // by their enum ToString.
        foreach (KeyValuePair<StartingGameSettingsSettingType, StartingGameSettingsScale> setting in settings.GetSettingsDict())
        {
            // The indexer is used instead of Add, so a key that is already present is overwritten
            // rather than throwing.
            data[setting.Key.ToString()] = setting.Value.ToString();
        }
        Send("ScenarioChoosen", data);
    }

    public static void AddDayStartedAnalytics(int day)
    {
        Send("DayStarted", new Dictionary<string, object> { { DayKey, day } });
    }

    public static void AddNightStartedAnalytics(int day)
    {
        Send("NightStarted", new Dictionary<string, object> { { DayKey, day } });
    }

    /// <summary>
    /// Sent when the day summary is closed: the day, the playable characters and the text events
    /// completed so far.
    /// </summary>
    public static void AddDaySummaryAnalytics()
    {
        Send("DaySummary", new Dictionary<string, object>
        {
            { DayKey, Castle.Day },
            { "PlayableCharacters", StaticTagFinder.CharactersRefManager.GetPlayableCharacters().Count },
            { "TextEvents", StaticTagFinder.TodoManager.GetCompletedTextEventsAnalyticsData() },
        });
    }

    public static void AddBastionAnalytics(int defenseValue, int day)
    {
        Send("Bastion", new Dictionary<string, object>
        {
            { "Defense", defenseValue },
            { DayKey, day },
        });
    }

    /// <summary>
    /// One entry per night job with the number of characters sent to it.
    /// </summary>
    public static void AddNightChoicesAnalytics(int day, Dictionary<NightJob, int> nightJobCounts)
    {
        // The day goes in first, so an empty nightJobCounts still sends an event carrying just the
        // day.
        var data = new Dictionary<string, object> { { DayKey, day } };
        foreach (KeyValuePair<NightJob, int> job in nightJobCounts)
        {
            // Keys are NightJob names and values are counts, so two characters on one job send
            // that job's name with the value 2.
            data[job.Key.ToString()] = job.Value;
        }
        Send("NightChoices", data);
    }

    public static void AddTaskCompletedAnalytics(int taskId)
    {
        Send("TaskCompleted", new Dictionary<string, object>
        {
            { "TaskId", taskId },
            { DayKey, Castle.Day },
        });
    }

    /// <summary>
    /// With one argument this sends TextEventStarted; the overload below with a node id sends
    /// TextEventNodeClicked instead.
    /// </summary>
    public static void AddTextEventAnalytics(int rootNodeId)
    {
        Send("TextEventStarted", new Dictionary<string, object>
        {
            { "RootNodeId", rootNodeId },
            { DayKey, Castle.Day },
        });
    }

    public static void AddTextEventAnalytics(int rootNodeId, int nodeId)
    {
        Send("TextEventNodeClicked", new Dictionary<string, object>
        {
            { "RootNodeId", rootNodeId },
            { "NodeId", nodeId },
            { DayKey, Castle.Day },
        });
    }

    public static void AddDemolishObjectAnalytics(int objectId)
    {
        Send("DemolishObject", new Dictionary<string, object>
        {
            { "ObjectId", objectId },
            { DayKey, Castle.Day },
        });
    }

    public static void AddVisitedZonesAnalytics(District district)
    {
        Send("ZoneVisited", new Dictionary<string, object>
        {
            { "Zone", district.ToString() },
            { DayKey, Castle.Day },
        });
    }

    public static void AddCharacterUnlockedAnalytics(uint characterId)
    {
        // This is the only event besides SystemInfo that carries no day.
        Send("CharacterUnlocked", new Dictionary<string, object> { { "CharacterId", characterId } });
    }

    public static void AddCharacterDeathAnalytics(string characterName, int day, DeathType deathType)
    {
        // Enums such as DeathType are sent by name, not by number, so renaming an enum member
        // changes the reported value.
        Send("CharacterDeath", new Dictionary<string, object>
        {
            { "Character", characterName },
            { DayKey, day },
            { "DeathType", deathType.ToString() },
        });
    }

    public static void AddGameOverAnalytics(int day, EndGameReason endGameReason)
    {
        Send("GameOver", new Dictionary<string, object>
        {
            { DayKey, day },
            { "Reason", endGameReason.ToString() },
        });
    }

    public static void AddGameQuitAnalytics(GameMode gameMode, int day)
    {
        Send("GameQuit", new Dictionary<string, object>
        {
            { "GameMode", gameMode.ToString() },
            { DayKey, day },
        });
    }

    private static void Send(string eventName, Dictionary<string, object> eventData)
    {
        // The editor check happens here, so every event is dropped while running in the editor.
        if (!Application.isEditor)
        {
            // The result of CustomEvent is discarded, so callers never learn whether the event was
            // accepted.
            Analytics.CustomEvent(eventName, eventData);
        }
    }
}
