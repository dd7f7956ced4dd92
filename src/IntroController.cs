/*
 * Runs the intro. When the intro scene loads, it reloads GameData. For a loaded save it goes
 * straight to the main scene; otherwise it plays the trailer and starts the root text event chosen
 * by the selected game layer. While the intro runs, callers record activated nodes per root
 * through ActivateNodeInIntro, and CheckTriggerElementForIntro answers the text-event requirements
 * of trigger effects from those records. FinishIntro uses those answers to rewrite trigger and
 * character start flags in GameData before starting the main scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IntroController : DontDestroyOnLoadStaticTagFinderObject
{
    public ModData GameData;

    /// <summary>
    /// Returns the live dictionary rather than a copy, so callers see, and can change, the same
    /// records the requirement checks read.
    /// </summary>
    public Dictionary<int, List<int>> GetAllActivatedNodes()
    {
        return _activatedNodes;
    }

    /// <summary>
    /// Maps a root node id to the ids of its nodes activated during this intro; each list holds an
    /// id at most once and is created on first use.
    /// </summary>
    private Dictionary<int, List<int>> _activatedNodes = new Dictionary<int, List<int>>();
    private List<ItemInfo> itemsToRemoveOnStart_ = new List<ItemInfo>();

    /// <summary>
    /// Exposes the backing list itself, so items added later through AddItemsToRemoveOnStart show
    /// up to anyone already holding it.
    /// </summary>
    public List<ItemInfo> ItemsToRemoveOnStart => itemsToRemoveOnStart_;

    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType =>
        DontDestroyOnLoadStaticTagFinderObjectType.IntroController;

    public static bool IsIntro;
    public static bool FirstDayEndPhaseBlocked;

    protected override void Awake()
    {
        // Time scale is reset to 1 so a scale left over from earlier play does not slow or freeze
        // the intro.
        Time.timeScale = 1;

        base.Awake();

        // Subscribed after base.Awake; OnIntroLoaded then runs each time the scene loader reports
        // the intro scene.
        StaticTagFinder.SceneLoader.OnIntroSceneLoaded += OnIntroLoaded;
    }

    /// <summary>
    /// Finds the LayerSettings entry whose Layer equals the selected game layer and returns its
    /// InitialTextEventId, so such an entry is expected to exist.
    /// </summary>
    private int GetIntroIdBySelectedLayer()
    {
        var layer = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayer;
        var id = GameData.ModGeneralSettings.LayerSettings.Find(x => x.Layer == layer).InitialTextEventId;

        return id;
    }

    private void OnIntroLoaded()
    {
        // Node records from a previous intro are dropped so requirement checks start from nothing.
        _activatedNodes.Clear();
        
        // GameData is reloaded before the root id lookup because GetIntroIdBySelectedLayer reads
        // GameData.ModGeneralSettings.
        LoadFreshGameData();

        var rootNodeId = GetIntroIdBySelectedLayer();

        // For context menu, in editor purposes
        if (StaticTagFinder.SceneLoader.SkipIntro)
        {
            return;    
        }
        
        StaticTagFinder.NullAllReferences();

        // A loaded save skips the trailer and text events and goes straight to FinishIntro, whose
        // start-flag checks then see the node records just cleared above, so every text-event
        // requirement answers false.
        if (StaticTagFinder.SaveGameSystem.IsItLoadedGame)
        {
            StaticTagFinder.Telemetry.Submit("intro_started", "loaded_game");
            FinishIntro();
        }
        else
        {
            IsIntro = true;
            // RootNodeManager gets the text events before the trailer callback searches RootNodes
            // for the intro id.
            StaticTagFinder.RootNodeManager.InitData(GameData.TextEventsData);
            StaticTagFinder.IODatabase.Init();
            // The intro event starts only in the trailer's completion callback; if no root node
            // has the layer's id, an error is logged and no intro event starts.
            StaticTagFinder.TrailerVideoPlayer.StartTrailer(() =>
            {
                var rootNode = StaticTagFinder.RootNodeManager.RootNodes.Find(x => x.Id == rootNodeId);

                if (rootNode != null)
                {
                    rootNode.InitIntroEvent();
                }
                else
                {
                    Debug.LogError("WRONG ROOT NODE ID! Set Intro ID in IntroController");
                }
            });
            // Telemetry labels this start as new game plus or new game, taken from the starting
            // settings.
            StaticTagFinder.Telemetry.Submit("intro_started",
                StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.IsItNewGamePlus
                    ? "new_game_plus"
                    : "new_game");
        }
    }

    public void LoadFreshGameData()
    {
        // In mod mode the editor's mod data is used; otherwise base game data is loaded through
        // SiegeModSaver.
        GameData = LoadingManager.IsMod ? LoadingManager.EditorModData : SiegeModSaver.LoadBaseGameData(true);
    }

    /// <summary>
    /// Records that nodeId of root rootNodeId was reached; calling twice with (5, 2) still leaves
    /// {5: [2]}.
    /// </summary>
    public void ActivateNodeInIntro(int rootNodeId, int nodeId)
    {
        if (!_activatedNodes.ContainsKey(rootNodeId))
        {
            _activatedNodes.Add(rootNodeId, new List<int>());
        }

        var usedIndicies = _activatedNodes[rootNodeId];

        if (!usedIndicies.Contains(nodeId))
        {
            usedIndicies.Add(nodeId);
        }
    }

    /// <summary>
    /// Walks a copy holding only triggers that are triggered by something, last first, so removing
    /// a trigger from GameData.TextEventTriggers does not disturb this loop.
    /// </summary>
    private void ActivateStartTextEvents()
    {
        var allTriggers = new List<TextEventTriggerData>(GameData.TextEventTriggers);
        allTriggers.RemoveAll(x => !x.IsTriggeredBySomething);

        var idx = allTriggers.Count;

        while (idx-- > 0)
        {
            var textEventTrigger = allTriggers[idx];

            // Effects are visited last to first, so when several matching effects set
            // ActivateAtStart, the one listed first is applied last and wins.
            for (var i = textEventTrigger.TriggerEffects.Count - 1; i >= 0; i--)
            {
                var triggerElement = textEventTrigger.TriggerEffects[i];

                // Effects whose SpecialExpression is "-1", or that have no text-event requirement,
                // are skipped.
                if (triggerElement.SpecialExpression != "-1" &&
                    triggerElement.HasRequirementOfType(TodoRequirementType.TextEvents,
                        out var conditionRequirements))
                {
                    var condition = RpnEvaluate.CheckExpression(
                        CheckTriggerElementForIntro(triggerElement, conditionRequirements),
                        triggerElement.SpecialExpression);

                    if (condition)
                    {
                        if (triggerElement.TriggerEfectType == TriggerEffectType.Destroy)
                        {
                            // A matching Destroy removes the whole trigger from GameData and stops
                            // checking its remaining effects.
                            GameData.TextEventTriggers.Remove(textEventTrigger);

                            break;
                        }

                        if (triggerElement.TriggerEfectType == TriggerEffectType.Activate)
                        {
                            textEventTrigger.ActivateAtStart = true;
                        }
                        else if (triggerElement.TriggerEfectType == TriggerEffectType.Deactivate)
                        {
                            textEventTrigger.ActivateAtStart = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies each character's trigger effects whose text-event conditions hold to that
    /// character's start flags in GameData.
    /// </summary>
    private void ActivateCharacters()
    {
        var allCharacters = GameData.CharactersData;

        for (var i = 0; i < allCharacters.Count; i++)
        {
            var characterData = allCharacters[i];

            // Backward order again means the first listed matching effect is applied last and
            // decides the flags.
            for (var j = characterData.TriggerEffects.Count - 1; j >= 0; j--)
            {
                var triggerElement = characterData.TriggerEffects[j];

                if (triggerElement.SpecialExpression != "-1" &&
                    triggerElement.HasRequirementOfType(TodoRequirementType.TextEvents,
                        out var conditionRequirements))
                {
                    var condition = RpnEvaluate.CheckExpression(
                        CheckTriggerElementForIntro(triggerElement, conditionRequirements),
                        triggerElement.SpecialExpression);

                    if (condition)
                    {
                        // Each effect type sets all three flags together, so the flags never mix
                        // states; for example, Kill leaves IsDead true and the other two false.
                        if (triggerElement.TriggerEfectType == TriggerEffectType.Despawn)
                        {
                            characterData.IsPlayableAtStart = false;
                            characterData.IsActorAtStart = false;
                            characterData.IsDead = false;
                        }
                        else if (triggerElement.TriggerEfectType == TriggerEffectType.Kill)
                        {
                            characterData.IsActorAtStart = false;
                            characterData.IsDead = true;
                            characterData.IsPlayableAtStart = false;
                        }
                        else if (triggerElement.TriggerEfectType == TriggerEffectType.SetAsActor)
                        {
                            characterData.IsActorAtStart = true;
                            characterData.IsDead = false;
                            characterData.IsPlayableAtStart = false;
                        }
                        else if (triggerElement.TriggerEfectType == TriggerEffectType.SetAsPlayable)
                        {
                            characterData.IsActorAtStart = false;
                            characterData.IsDead = false;
                            characterData.IsPlayableAtStart = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends without checking for duplicates; a null list makes AddRange throw.
    /// </summary>
    public void AddItemsToRemoveOnStart(List<ItemInfo> removeItems)
    {
        itemsToRemoveOnStart_.AddRange(removeItems);
    }

    /// <summary>
    /// Applies character effects while the intro runs, using the node records as they stand when a
    /// node activates. Unlike ActivateCharacters, effects with SpecialExpression "-1" are evaluated
    /// too. Effects are walked first to last, so the last matching effect wins. rootNodeId is
    /// expected to match an entry in GameData.TextEventsData.
    /// </summary>
    public void SetCharacterOnIntroNodeActivated(TextEventNode node, int rootNodeId)
    {
        var parentNode = GameData.TextEventsData.Find(x => x.Id == rootNodeId);
        var introName = parentNode.Name;
        var nodeId = node.Id;

        for (var i = GameData.CharactersData.Count - 1; i >= 0; i--)
        {
            var character = GameData.CharactersData[i];

            for (int j = 0; j < GameData.CharactersData[i].TriggerEffects.Count; j++)
            {
                var triggerElement = GameData.CharactersData[i].TriggerEffects[j];

                if (triggerElement.HasRequirementOfType(TodoRequirementType.TextEvents,
                    out var conditionRequirements))
                {
                    var condition = RpnEvaluate.CheckExpression(
                        CheckTriggerElementForIntro(triggerElement, conditionRequirements),
                        triggerElement.SpecialExpression);

                    if (condition)
                    {
                        if (triggerElement.TriggerEfectType == TriggerEffectType.Despawn)
                        {
                            character.IsActorAtStart = false;
                            character.IsDead = false;
                            character.IsPlayableAtStart = false;
                        }
                        else if (triggerElement.TriggerEfectType == TriggerEffectType.Kill)
                        {
                            character.IsActorAtStart = false;
                            character.IsDead = true;
                            character.IsPlayableAtStart = false;
                        }
                        else if (triggerElement.TriggerEfectType == TriggerEffectType.SetAsActor)
                        {
                            character.IsActorAtStart = true;
                            character.IsDead = false;
                            character.IsPlayableAtStart = false;
                        }
                        else if (triggerElement.TriggerEfectType == TriggerEffectType.SetAsPlayable)
                        {
                            character.IsActorAtStart = false;
                            character.IsDead = false;
                            character.IsPlayableAtStart = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one boolean per requirement, in requirement order, for RpnEvaluate.CheckExpression to
    /// evaluate against SpecialExpression.
    /// </summary>
    private List<bool> CheckTriggerElementForIntro(TriggerElement triggerElement,
        List<TodoRequirement> requirements)
    {
        var expressionParts = new List<bool>();

        var i = requirements.Count;
        while (i-- > 0)
        {
            var requirement = requirements[i];

            // Requirements of any other type always count as false here.
            if (requirement.TodoRequirementType != TodoRequirementType.TextEvents)
            {
                expressionParts.Add(false);

                continue;
            }

            // Each text-event requirement is answered from the nodes recorded so far in this
            // intro.
            expressionParts.Add(requirement.CanActivateNode(_activatedNodes));
        }

        // The loop filled the list back to front, so reversing restores requirement order: for
        // [text event A, other type B] the loop yields [false, A] and the reverse gives [A,
        // false].
        expressionParts.Reverse();

        return expressionParts;
    }

    public void FinishIntro()
    {
        // Start flags are rewritten inside the loading screen callback before StartScene is
        // called, so the main scene starts only after GameData holds the final flags.
        StaticTagFinder.LoadingScreen.ShowLoadingScreen(() =>
        {
            ActivateStartTextEvents();
            ActivateCharacters();
            StaticTagFinder.SceneLoader.StartScene("SiegeMainScene");
        });
    }

    /// <summary>
    /// Null or empty lists are ignored, and changes naming a character id absent from
    /// CharactersData are skipped.
    /// </summary>
    public void TryApplyCharacterChanges(List<CharacterStatisticChange> charactersStatsticChange)
    {
        if (charactersStatsticChange != null && charactersStatsticChange.Count > 0)
        {
            var allCharacters = GameData.CharactersData;

            for (int i = 0; i < charactersStatsticChange.Count; i++)
            {
                var characterData = allCharacters.Find(x => x.Id == charactersStatsticChange[i].CharacterId);

                if (characterData != null)
                {
                    characterData.ApplyStatisticChangeOnIntro(charactersStatsticChange[i].StatisticsToChange);
                }
            }
        }
    }
}
