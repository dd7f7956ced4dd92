/*
 * Inspector-configured description of one preset scenario: its type, text tags, layer, iron mode,
 * character lists, button art and a scale for each difficulty setting.
 * UiNewGamePlus.ApplyScenarioSettings copies these fields into a new StartingGameSettings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ScenarioData
{
    public ScenarioType Type;
    public string HeaderTag;
    public string DescriptionTag;
    public int Layer;
    public bool IronMode;

    /// <summary>
    /// Only StartCharacters is copied into the game settings when the scenario is applied.
    /// </summary>
    public List<uint> StartCharacters = new List<uint>();
    public List<uint> Characters = new List<uint>();

    public Sprite DefaultButtonImage;
    public SpriteState ButtonSprites;

    public StartingGameSettingsScale BattlesDifficulty;
    public StartingGameSettingsScale ScavengeDifficulty;
    public StartingGameSettingsScale BattlesNumber;
    public StartingGameSettingsScale BattlesFrequency;
    public StartingGameSettingsScale StartingResources;
    public StartingGameSettingsScale ScavengeResources;
    public StartingGameSettingsScale Weather;
    public StartingGameSettingsScale Animals;
}
