/*
 * Runs one branching text event from its first node to its ending. Init stores the event data and
 * node lists that RootNodeManager built, then an entry point switches game mode, stops time, picks
 * the first node whose requirements the first character meets, and shows it. Each chosen option
 * goes through OnOptionChoosen: ActiveNode moves forward, OnNodeActivated applies its
 * consequences, a Button node may jump straight to a Narration or Trade child, and AnyNode's
 * narration children get one chance to take over. When a node offers no active decision,
 * FinishNodeTree restores mode and time, turns gained items into a pile, and may end the current
 * phase before picking the ending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RootNode
{
    public int Id;
    /// <summary>
    /// Filled by SetCharacters; its first entry is the interacting character that requirements and
    /// consequences are checked against.
    /// </summary>
    public List<Character> Characters = new List<Character>();
    public RootNodeTriggerValues RootNodeTriggerValues;

    /// <summary>
    /// Nodes listed in FirstNodeIds, in that order; only FindActiveNode reads it.
    /// </summary>
    public List<TextEventNode> Nodes;
    /// <summary>
    /// Holder whose Narration children can interrupt the normal flow; see CheckForAnyNodeTrigger.
    /// </summary>
    public TextEventNode AnyNode;
    /// <summary>
    /// Null before a start and after FinishNodeTree; while it is null, OnOptionChoosen picks the
    /// node from Nodes instead of from NextNodes.
    /// </summary>
    public TextEventNode ActiveNode;
    public static int BaseIntroId;
    public static int NgPlusIntroId = 100;

    /// <summary>
    /// RootNodeManager.TryActivateTextEventDayAfterBattle compares AutoactivateDayAfterBattle with
    /// the last attack id to start this event.
    /// </summary>
    public int AutoactivateDay { get; private set; }
    public int AutoactivateAfterBattle { get; private set; }
    public int AutoactivateDayAfterBattle { get; private set; }

    public bool IsRootBlocked;
    /// <summary>
    /// Minutes passed to CoreLoop.ForceAddMinutes when the tree finishes; each Init entry point
    /// with characters resets it to zero.
    /// </summary>
    public int TotalTimeToAddOnTextEventEnd;

    private Inventory _textEventRewardsInventory => StaticTagFinder.UiExpeditionEventManager.TextEventRewardsInventory;

    /// <summary>
    /// First entry of Characters, or null when the list is empty; FinishNodeTree and
    /// CheckForAnyNodeTrigger check for that null.
    /// </summary>
    private Character _interactingCharacter
    {
        get
        {
            if (Characters.Count > 0)
            {
                return Characters[0];
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Set once an AnyNode narration fires and never cleared here, so AnyNode can take over at most
    /// once per RootNode instance.
    /// </summary>
    private bool _anyNodeTriggered;

    private UiTextEventsManager _uiWindow;
    private TextEventBaseData _textEventData;

    /// <summary>
    /// End flags copied from the event data; FinishNodeTree checks _endGame first, then _endDemo,
    /// then _endPreview.
    /// </summary>
    private bool _endPreview;
    private bool _endDemo;
    private bool _endGame;

    #region TextEventRewardsInventory stuff

    /// <summary>
    /// Editor preview: test mode makes ApplyConsequencesForActiveNode skip ResolveConsequences and
    /// makes FinishNodeTree return to the editor. Time, game mode and Characters are left as they
    /// are.
    /// </summary>
    public void InitTestEvent()
    {
        UiEditorTextEvents.IsTestModeOn = true;
        _uiWindow.ShowEditorButtons();
        _uiWindow.Init();
        ActivateFirstNarration();
        var sprite = StaticTagFinder.IODatabase.GetIconForPath(ActiveNode.SpritePath);
        _uiWindow.SketchTransitions.LoadNewSprite(sprite);
        UpdateDisplayedContentOnNarrationNode();
    }

    /// <summary>
    /// Intro start: like the editor preview but without test mode; time, game mode and Characters
    /// are untouched.
    /// </summary>
    public void InitIntroEvent()
    {
        _uiWindow.Init();
        ActivateFirstNarration();
        var sprite = StaticTagFinder.IODatabase.GetIconForPath(ActiveNode.SpritePath);
        _uiWindow.SketchTransitions.LoadNewSprite(sprite);
        UpdateDisplayedContentOnNarrationNode();
    }

    /// <summary>
    /// Normal start from gameplay. SetCharacters must run before ActivateFirstNarration, because
    /// first-node requirements are checked against Characters[0].
    /// </summary>
    public void InitTextEventWithCharacter(List<Character> characters)
    {
        TotalTimeToAddOnTextEventEnd = 0;
        TimeController.StopTime();
        StaticTagFinder.GameModeManager.ChangeGameMode(GameMode.TEXT_EVENT);
        StaticTagFinder.InventoryManager.IsOnExpedition = true;
        AnalyticsManager.AddTextEventAnalytics(Id);

        SetCharacters(characters);
        StaticTagFinder.RootNodeManager.ClearGainedItems();
        _uiWindow.Init();
        if (StaticTagFinder.TodoManager != null)
        {
            StaticTagFinder.TodoManager.ActivateRootNode(Id);
        }
        ActivateFirstNarration();
        // ActivateFirstNarration can finish the whole tree at once, which sets ActiveNode to null;
        // the return then skips loading a sprite.
        if (ActiveNode == null)
        {
            return;
        }
        var sprite = StaticTagFinder.IODatabase.GetIconForPath(ActiveNode.SpritePath);
        _uiWindow.SketchTransitions.LoadNewSprite(sprite);
        UpdateDisplayedContentOnNarrationNode();
    }

    /// <summary>
    /// Stores configuration only, with no UI, time or mode changes. RootNodeManager.InitData calls
    /// it, and it must run before any entry point, because _uiWindow and _textEventData come from
    /// here.
    /// </summary>
    public void Init(TextEventBaseData textEventBaseData, List<TextEventNode> nodes, TextEventNode anyNode)
    {
        _textEventData = textEventBaseData;
        _uiWindow = StaticTagFinder.UiExpeditionEventManager;

        Id = textEventBaseData.Id;
        Nodes = nodes;
        AnyNode = anyNode;
        AutoactivateDay = textEventBaseData.AutoactivateDay;
        AutoactivateAfterBattle = textEventBaseData.AutoactivateAfterBattle;
        AutoactivateDayAfterBattle = textEventBaseData.AutoactivateDayAfterBattle;
        _endGame = textEventBaseData.EndGame;
        _endDemo = textEventBaseData.EndDemo;
        _endPreview = textEventBaseData.EndPreview;
    }

    /// <summary>
    /// Same start sequence as InitTextEventWithCharacter, but without the analytics call, and the
    /// UI is initialised before gained items are cleared.
    /// </summary>
    public void Init(List<Character> characters)
    {
        TotalTimeToAddOnTextEventEnd = 0;
        TimeController.StopTime();
        StaticTagFinder.GameModeManager.ChangeGameMode(GameMode.TEXT_EVENT);
        StaticTagFinder.InventoryManager.IsOnExpedition = true;

        SetCharacters(characters);
        _uiWindow.Init();
        StaticTagFinder.RootNodeManager.ClearGainedItems();

        if (StaticTagFinder.TodoManager != null)
        {
            StaticTagFinder.TodoManager.ActivateRootNode(Id);
        }

        ActivateFirstNarration();
        if (ActiveNode == null)
        {
            return;
        }
        var sprite = StaticTagFinder.IODatabase.GetIconForPath(ActiveNode.SpritePath);
        _uiWindow.SketchTransitions.LoadNewSprite(sprite);
        UpdateDisplayedContentOnNarrationNode();
    }

    /// <summary>
    /// Copies the entries into the existing list, so later edits to the caller's list don't change
    /// who is on the event.
    /// </summary>
    private void SetCharacters(List<Character> characters)
    {
        Characters.Clear();
        for (int i = 0; i < characters.Count; i++)
        {
            Characters.Add(characters[i]);
        }
    }

    /// <summary>
    /// The empty loop counts up to the smaller of option and Nodes.Count, and Clamp then keeps the
    /// index valid. With 3 nodes, option 1 gives Nodes[1], option 7 counts to 3 and clamps to
    /// Nodes[2], and option 0 gives Nodes[0].
    /// </summary>
    private void FindActiveNode(int option)
    {
        int requirementsCheckedNodes = 0;
        for (int allNodes = 0; allNodes < Nodes.Count && requirementsCheckedNodes < option; requirementsCheckedNodes++, allNodes++)
        {
        }

        ActiveNode = Nodes[Mathf.Clamp(requirementsCheckedNodes, 0, Nodes.Count - 1)];
    }

    /// <summary>
    /// Joins every name but the last with ", ", then appends a translated connector and the last
    /// name; for A, B, C the result is "A, B" + connector + "C". Only called when Characters.Count
    /// &gt; 1.
    /// </summary>
    private string ConnectCharacterNames()
    {
        string s = _interactingCharacter.NameTag;
        for (int i = 1; i < Characters.Count - 1; i++)
        {
            s = string.Format("{0}, {1}", s, Characters[i].NameTag);
        }

        s = string.Format("{0}{1}{2}", s, LanguageManager.Translate("GuiTwoMansOnExpedition"),
            Characters[Characters.Count - 1].NameTag);
        return s;
    }

    /// <summary>
    /// Writes the active node's note for participants, tagged with the interacting character.
    /// </summary>
    private void NoteForCharacterBeingOnExpedition(Character character)
    {
        StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(ActiveNode.NoteForCharactersOnExpedition, character,
            _interactingCharacter);
    }

    /// <summary>
    /// Several participants are named by the joined name string; a single participant is passed as
    /// a character. An empty Characters list writes no note.
    /// </summary>
    private void NoteForCharacterNotOnExpedition(Character character)
    {
        if (Characters.Count > 1)
        {
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(ActiveNode.NoteForMultipleCharactersThatWerentOnExpedition,
                character, ConnectCharacterNames());
        }
        else if (Characters.Count == 1 && !Characters.Contains(character))
        {
            StaticTagFinder.CharacterBiographyManager.AddNoteWithTag(ActiveNode.NoteForCharactersThatWerentOnExpedition,
                character, Characters[0]);
        }
    }

    /// <summary>
    /// Every playable character gets one biography note, chosen by whether it took part in this
    /// event.
    /// </summary>
    private void SearchCharactersAndAddProperNote()
    {
        var playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < playableCharacters.Count; i++)
        {
            if (Characters.Contains(playableCharacters[i]))
            {
                NoteForCharacterBeingOnExpedition(playableCharacters[i]);
            }
            else
            {
                NoteForCharacterNotOnExpedition(playableCharacters[i]);
            }
        }
    }

    #endregion

    #region Trading

    /// <summary>
    /// Acts only on Trade nodes. It returns true only when the trade window opened, so the caller
    /// skips building buttons. A missing trader is logged and gives false, so buttons are built
    /// instead.
    /// </summary>
    private bool TryBeginTrade()
    {
        if (ActiveNode.NodeType == EventButtonType.Trade)
        {
            var trader = StaticTagFinder.TradeManager.Traders.Find(x => x.TraderData.Id == ActiveNode.TraderId);
            if (trader != null)
            {
                StaticTagFinder.WindowsManager.UiWindowTrade.Init(this, trader, _interactingCharacter);
                StaticTagFinder.GameSummaryManager.AddTrader(trader.TraderData.Id);
                return true;
            }
            else
            {
                Debug.LogError("Can't find trader with ID: " + ActiveNode.TraderId);
            }
        }
        return false;
    }

    #endregion

    private void AnalyticsOnNodeClicked(int rootNodeId, int nodeId)
    {
        AnalyticsManager.AddTextEventAnalytics(rootNodeId, nodeId);
    }

    /// <summary>
    /// Intro and editor test mode end here before any game state is restored. Otherwise the
    /// characters are notified and their work is broken off, the previous game mode comes back, and
    /// the accumulated minutes are added.
    /// </summary>
    public void FinishNodeTree()
    {
        StaticTagFinder.AudioController.MuteTextEventsBackgroundMusic();
        if (IntroController.IsIntro)
        {
            StaticTagFinder.IntroController.FinishIntro();
            return;
        }

        if (UiEditorTextEvents.IsTestModeOn)
        {
            _uiWindow.BackToEditorButtonClick();
            return;
        }
        for (int i = 0; i < Characters.Count; i++)
        {
            Characters[i].CallOnCharacterStateChanged();
            Characters[i].Action.BreakWork();            
        }
       
        

        ActiveNode = null;
        StaticTagFinder.GameModeManager.ChangeGameMode(StaticTagFinder.GameModeManager.PreviousMode);
        StaticTagFinder.InventoryManager.IsOnExpedition = false;

        StaticTagFinder.CoreLoop.ForceAddMinutes(TotalTimeToAddOnTextEventEnd);

        // Time resumes only when neither the tutorial nor the day summary window is showing, since
        // those keep the game paused.
        if (!StaticTagFinder.WindowsManager.UiTutorial.IsTutorialActive() &&
            !StaticTagFinder.WindowsManager.UiWindowDaySummary.IsWindowOpen())
        {
            TimeController.StartTime();
        }

        // The interacting character died while being the scavenger: with survivors left,
        // scavenging stops; with none, the game is lost when Castle's end conditions hold.
        if (_interactingCharacter != null && !_interactingCharacter.IsAlive && StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) &&
            StaticTagFinder.ScavengeManager.ScavengerCharacter.Id == _interactingCharacter.Id)
        {
            if (StaticTagFinder.CharactersRefManager.GetPlayableCharacters().Count > 0)
            {
                StaticTagFinder.ScavengeManager.StopScavenge(StaticTagFinder.ScavengeManager.ScavengerCharacter);
            }
            else if (Castle.EndGameConditionsMet())
            {
                StaticTagFinder.GameStateManager.LostGame(EndGameReason.LoseCharactersDied);
            }
        }

        // The pile is spawned first because TryEndCurrentPhase needs to know about it: during
        // scavenging a spawned pile keeps this method from stopping the scavenge, and the pile
        // receives the skip-phase flag instead.
        var pileSpawned = TrySpawnPileWithRewardItems(StaticTagFinder.RootNodeManager.EndCurrentPhaseAtEndOfTextEvent);
        var phaseChanged = TryEndCurrentPhase(pileSpawned);

        // If the phase ended, the time-skip transition hides the window; otherwise it hides
        // normally.
        if (!phaseChanged)
        {
            _uiWindow.StartHidingEventWindow();
        }
        else
        {
            _uiWindow.SketchTransitions.InitHideOnTimeSkipped();
        }

        if (StaticTagFinder.CastleExpeditionManager != null)
        {
            StaticTagFinder.CastleExpeditionManager.IsAnyTextEventOn = false;
        }

        // Ending choice: a game end wins the game; demo and preview ends show the finish panel
        // only under their PetsManager flag; every other case hands over to RootNodeManager for
        // night choices or the next queued end-of-day event.
        if (_endGame)
        {
            StaticTagFinder.GameStateManager.WonGame(EndGameReason.Win);
        }
        else if (_endDemo)
        {
            if (PetsManager.IsPtaki)
            {
                StaticTagFinder.WindowsManager.UiWindowDaySummary.Init(DaySummaryType.Calm);
                StaticTagFinder.WindowsManager.UiWindowDaySummary.FinishDemoPanel.gameObject.SetActive(true);
            }
            else
            {
                StaticTagFinder.RootNodeManager.TrySetNightChoicesModeAtEndOfTextEvent();
            }
        }
        else if (_endPreview)
        {
            if (PetsManager.IsSsaki)
            {
                StaticTagFinder.WindowsManager.UiWindowDaySummary.Init(DaySummaryType.Calm);
                StaticTagFinder.WindowsManager.UiWindowDaySummary.FinishDemoPanel.gameObject.SetActive(true);
            }
            else
            {
                StaticTagFinder.RootNodeManager.TrySetNightChoicesModeAtEndOfTextEvent();
            }
        }
        else
        {
            StaticTagFinder.RootNodeManager.TrySetNightChoicesModeAtEndOfTextEvent();
        }
    }

    /// <summary>
    /// Returns true when a castle time skip starts or scavenging stops. The flag is cleared only on
    /// the false path; ActivateFirstNarration clears it at the next event start.
    /// </summary>
    private bool TryEndCurrentPhase(bool pileSpawned)
    {
        if (StaticTagFinder.RootNodeManager.EndCurrentPhaseAtEndOfTextEvent)
        {
            if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE))
            {
                TimeController.StopTime();
                StaticTagFinder.TimeSkipController.InitTimeSkip();
                return true;
            }
            else if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE) && !pileSpawned)
            {
                StaticTagFinder.ScavengeManager.StopScavenge(StaticTagFinder.ScavengeManager.ScavengerCharacter);
                return true;
            }
        }
        StaticTagFinder.RootNodeManager.EndCurrentPhaseAtEndOfTextEvent = false;
        return false;
    }

    /// <summary>
    /// An id of -1 means no music or sound; any other id indexes GlobalSoundList.
    /// </summary>
    private void TryActivateSoundAndMusic(bool isItFirstNarration)
    {
        if (ActiveNode.BackgroundMusicId != -1)
        {
            StaticTagFinder.AudioController.UnmuteTextEventsBackgroundMusic();
            var backgroundMusic = StaticTagFinder.GlobalSoundList.TextEventsBackgroundMusic[ActiveNode.BackgroundMusicId];
            StaticTagFinder.AudioController.PlayTextEventBackgroundMusic(backgroundMusic);
        }

        if (ActiveNode.SoundId != -1)
        {            
            StaticTagFinder.AudioController.PlayTextEventSound(StaticTagFinder.GlobalSoundList.TextEventsSounds[ActiveNode.SoundId]);
        }
    }

    /// <summary>
    /// Returns false when nothing was gained. Otherwise it builds an already-looted pile at the
    /// selected character's position, registers it for saving, moves every gained item into it,
    /// clears the source, and sends the character to it.
    /// </summary>
    private bool TrySpawnPileWithRewardItems(bool setToSkipCurrentPhase = false)
    {
        Inventory inventory = StaticTagFinder.RootNodeManager.GainedItemsInventory;
        if (inventory != null && inventory.Items.Count > 0)
        {
            PileBaseData pileBaseData = new PileBaseData();
            pileBaseData.ShowModelAtStart = false;
            pileBaseData.ShowButtonAtStart = true;
            pileBaseData.ModelId = 9;
            pileBaseData.Items = new List<RandomValue>();
            pileBaseData.Position = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position.ToSiegeVector3();
            pileBaseData.AlreadyLooted = true;
            pileBaseData.LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask;
            PileObject pileObject = StaticTagFinder.IODatabase.InstantiatePile(pileBaseData, null, false, PileType.TextEventRewards);
            StaticTagFinder.IODatabase.RegisterPileToSaveSystem(pileObject);

            pileObject.SeTextEventInventory(setToSkipCurrentPhase);
            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(inventory, pileObject.Inventory);
            pileObject.SendSelectedCharacterToWork();
            inventory.Items.Clear();
            return pileObject != null;
        }

        return false;
    }

    /// <summary>
    /// Builds the option buttons from ActiveNode.NextNodes for the interacting character.
    /// </summary>
    private void EndNode(bool isItFirstNarration)
    {
        _uiWindow.InitUiButtons(this, ActiveNode.NextNodes, _interactingCharacter, isItFirstNarration);

        if (StaticTagFinder.InventoryManager != null && _textEventRewardsInventory.Items.Count > 0)
        {
            List<Character> inventoryHolder = new List<Character>();
            for (int i = 0; i < Characters.Count; i++)
            {
                inventoryHolder.Add(Characters[i]);
            }
        }
    }

    /// <summary>
    /// Buttons for NextNodes are built in either branch; afterwards an AnyNode narration may
    /// replace the active node.
    /// </summary>
    private void TryFinishExpedition(EventButtonType buttonType, bool isItFirstNarration)
    {
        if (!_uiWindow.IsAnyButtonInteractable())
        {
            EndNode(isItFirstNarration);
        }
        else
        {
            _uiWindow.InitUiButtons(this, ActiveNode.NextNodes, _interactingCharacter, isItFirstNarration);
        }
        CheckForAnyNodeTrigger();
    }

    /// <summary>
    /// Order: mark the node selected, start audio, resolve consequences (outside test mode), then
    /// open a trade or build buttons. The achievements fire only for their specific root and node
    /// id pairs.
    /// </summary>
    private void ApplyConsequencesForActiveNode(bool isItFirstNarration)
    {
        Debug.LogFormat("Applying node consequences. {0} ID: {1} Description: {2}", ActiveNode.NodeType,  ActiveNode.Id, ActiveNode.Description);
        ActiveNode.NodeIsSelected(_interactingCharacter);
        TryActivateSoundAndMusic(isItFirstNarration);
        
        if (!UiEditorTextEvents.IsTestModeOn)
        {
            ActiveNode.ResolveConsequences(this, _interactingCharacter);
        }

        if (!TryBeginTrade())
        {
            TryFinishExpedition(ActiveNode.NodeType, isItFirstNarration);
        }

        if (Id == AchievmentConstants.GalvikReturnsRootNodeId && ActiveNode.Id == AchievmentConstants.GalvikReturnsButtonNodeId)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_GALVIK_RETURNS);
        }
        else if (Id == AchievmentConstants.BigVictoryRootNodeId && ActiveNode.Id == AchievmentConstants.BigVictoryNarrationNodeId)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_FINAL_VICTORY);
        }
    }

    /// <summary>
    /// Only Narration nodes change the shown text and image; the description is a translation key,
    /// and a random texture path is passed along with the sprite.
    /// </summary>
    private void UpdateDisplayedContentOnNarrationNode()
    {
        if (ActiveNode.NodeType != EventButtonType.Narration)
        {
            return;
        }
        string randomTexPath = StaticTagFinder.IODatabase.GetRandomTexturePath();
        _uiWindow.ChangeDescriptionAndImage(LanguageManager.Translate(ActiveNode.Description), ActiveNode.SpritePath,
            randomTexPath);
    }

    /// <summary>
    /// A Narration node is advanced by clicking its first button, as a player would; any other node
    /// ends the tree.
    /// </summary>
    public void ForceChooseOption()
    {
        if (ActiveNode.NodeType == EventButtonType.Narration)
        {
            _uiWindow.TryClickFirstButton();
        }
        else
        {
            FinishNodeTree();   
        }
    }

    /// <summary>
    /// option indexes ActiveNode.NextNodes, or Nodes when no node is active. The new node's
    /// consequences run before anything else.
    /// </summary>
    public void OnOptionChoosen(int option)
    {
        if (ActiveNode == null)
        {
            FindActiveNode(option);
        }
        else
        {
            TextEventNode node = ActiveNode.NextNodes[option];
            AnalyticsOnNodeClicked(Id, node.Id);
            ActiveNode = node;
        }

        OnNodeActivated();

        //if newly assigned node triggered a Character's, treat is as a priority (that, or for some reason there will be logical bugs)
        if (CheckForAnyNodeTrigger())
        {
            // An AnyNode takeover has already shown and applied its own node, so the rest of this
            // method is skipped.
            return;
        }
        // A node with no active decision is the last one: its text is shown and the tree closes.
        if (!ActiveNode.HaveAnyActiveDecision(_interactingCharacter))
        {
            UpdateDisplayedContentOnNarrationNode();
            FinishNodeTree();
            return;
        }


        //save ID of previously used node if active node is a button
        int prevNodeId = -1;
        // The id is taken before the jump below, so the comparison afterwards can tell whether
        // ActiveNode changed.
        if (ActiveNode != null)
            prevNodeId = ActiveNode.Id;


        //search for Trade/Narration Nodes after consequences were triggered (and rid of Button node)
        bool tradeActivated = false;
        ActivateTradeOrNarrationNodeAfterButtonClick(out tradeActivated);

        if (!tradeActivated)
        {
            // A trade node opens its own window, so the narration view is refreshed only when no
            // trade was chosen.
            UpdateDisplayedContentOnNarrationNode();
        }


        // Checking Ids to see if anything changed since we updated ActiveNode
        int newNodeId = ActiveNode.Id;
        // Consequences run again only if the jump moved to another node. Button 12 jumping to
        // narration 15 applies node 15; with no matching child both ids stay 12 and nothing more
        // runs.
        if (prevNodeId == -1 || prevNodeId != newNodeId)
        {
            OnNodeActivated();
            CheckForAnyNodeTrigger();
        }
    }

    /// <summary>
    /// For Button nodes only: picks the first Narration or Trade child whose requirements are met.
    /// If none qualifies, it falls back to the first child when that child is Narration or Trade,
    /// even with unmet requirements. Other node types stay unchanged.
    /// </summary>
    private void ActivateTradeOrNarrationNodeAfterButtonClick(out bool tradeActivated)
    {
        tradeActivated = false;
        if (ActiveNode == null)
        {
            return;
        }

        if (ActiveNode.NodeType == EventButtonType.Button)
        {
            bool narrationOrTradeFound = false;


            //search node list for available Trade or Narration node
            for (int i = 0; i < ActiveNode.NextNodes.Count; i++)
            {
                var node = ActiveNode.NextNodes[i];

                if (node.NodeType != EventButtonType.Narration && node.NodeType != EventButtonType.Trade)
                {
                    continue;
                }

                if (node.AreAllRequirementsMet(_interactingCharacter))
                {
                    ActiveNode = node;
                    narrationOrTradeFound = true;
                    tradeActivated = node.NodeType == EventButtonType.Trade;
                    break;
                }
            }

            if (!narrationOrTradeFound && ActiveNode.NextNodes.Count > 0)
            {
                TextEventNode lastNode = ActiveNode.NextNodes[0];

                if (lastNode.NodeType == EventButtonType.Narration || lastNode.NodeType == EventButtonType.Trade)
                {
                    ActiveNode = lastNode;
                    tradeActivated = lastNode.NodeType == EventButtonType.Trade;
                }
            }
        }
    }

    /// <summary>
    /// Clears the end-phase request first so it can't carry over from an earlier event.
    /// FirstNodeIds is checked in priority order and the first node meeting requirements wins. If
    /// none does, the first id is used anyway, and the tree ends at once when that node has no
    /// active decision.
    /// </summary>
    private void ActivateFirstNarration()
    {
        StaticTagFinder.RootNodeManager.EndCurrentPhaseAtEndOfTextEvent = false;
        for (int prioritizedNodes = 0; prioritizedNodes < _textEventData.FirstNodeIds.Count; prioritizedNodes++)
        {
            var firstNode =
                StaticTagFinder.RootNodeManager.GetNodeWithId(_textEventData.FirstNodeIds[prioritizedNodes], _textEventData.Id);
            if (firstNode != null && firstNode.AreAllRequirementsMet(_interactingCharacter))
            {
                ActiveNode = firstNode;
                OnNodeActivated(true);
                return;
            }
        }

        ActiveNode = StaticTagFinder.RootNodeManager.GetNodeWithId(_textEventData.FirstNodeIds[0], _textEventData.Id);
        OnNodeActivated(true);
        if (!ActiveNode.HaveAnyActiveDecision(_interactingCharacter))
        {
            UpdateDisplayedContentOnNarrationNode();
            FinishNodeTree();
            return;
        }
    }

    private void OnNodeActivated(bool isItFirstNarration = false)
    {
        ApplyConsequencesForActiveNode(isItFirstNarration);
        if (StaticTagFinder.TodoManager != null)
        {
            Debug.LogFormat("Activate node: {0} ID: {1} Description: {2}", ActiveNode.NodeType,  ActiveNode.Id, ActiveNode.Description);
            StaticTagFinder.TodoManager.ActivateNode(_textEventData.Id, ActiveNode.Id);
        }

        if (IntroController.IsIntro && StaticTagFinder.IntroController != null)
        {
            StaticTagFinder.IntroController.ActivateNodeInIntro(_textEventData.Id, ActiveNode.Id);
        }
    }

    /// <summary>
    /// Needs an interacting character. The first Narration child of AnyNode that meets its
    /// requirements becomes active, is shown and applied. The flag is set before OnNodeActivated
    /// because that call reaches this method again through TryFinishExpedition; without it the loop
    /// would not stop.
    /// </summary>
    private bool CheckForAnyNodeTrigger()
    {
        if (!_anyNodeTriggered && _interactingCharacter != null)
        {
            for (int i = 0; i < AnyNode.NextNodes.Count; i++)
            {
                var node = AnyNode.NextNodes[i];
                if (node.NodeType == EventButtonType.Narration && node.AreAllRequirementsMet(_interactingCharacter))
                {
                    Debug.Log("Triggering Any Node");
                    _anyNodeTriggered = true;
                    ActiveNode = node;
                    UpdateDisplayedContentOnNarrationNode();
                    OnNodeActivated();
                    return true;
                }
            }
        }
        return false;
    }
}
