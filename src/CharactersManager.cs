/*
 * Spawns and registers the game's characters from save data and the characters database.
 * LoadCharacters walks the save table's character rows. NPC rows go to CreateNPC. Other rows
 * refresh the matching CharacterData and get SaveCharacter hooked to their save request. Each
 * database entry that has a row is then built by CreateCharacter, which picks a role (preview,
 * actor, playable or dead) and registers it with CharactersRefManager. IsInitialized and
 * OnCharactersInitialized mark the end of loading, OnDestroy resets both, and a new-day action
 * ages dead characters in the save table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// IT HAS TO BE LEFT SHARPONLY!!! DAS IST ANWESEND

public class CharactersManager : MonoBehaviour
{
    /// <summary>
    /// True from the end of LoadCharacters until OnDestroy.
    /// </summary>
    public bool IsInitialized { get; private set; }
    public Character CharacterPrefab;
    public UiCharacterCard UiCharacterCard;
    public UiCharacterAboveHead UiCharacterProgressBar;
    public Transform SlotsHolder;
    public Transform CharactersHolder;
    public RottingCorpse RottingCorpsePrefab;
    /// <summary>
    /// When true, CreateCharacter skips all spawn gating and builds every character as an editor
    /// preview.
    /// </summary>
    public bool IsEditorMode;
    /// <summary>
    /// Raised at the end of each LoadCharacters, after the characters exist; OnDestroy removes
    /// every handler.
    /// </summary>
    public event Action OnCharactersInitialized;
    public event Action<Character> OnCharacterCreated;

    UiSpeechBubbleManager _uiSpeechBubbleManager { get { return StaticTagFinder.UiSpeechBubbleManager; } }
    /// <summary>
    /// Counter behind FindLastSetAsPlayableIndex, used only when the game was not loaded from a
    /// save.
    /// </summary>
    int _lastSetAsPlayableIndexNoSaveGameMode;


    #region Scene detection

    /// <summary>
    /// In the editor no day action is registered, so dead characters are only aged during play.
    /// </summary>
    void Start()
    {
        if (SiegeEditorMainController.IsEditor)
            return;

        CoreLoop.Instance.RegisterNewDayAction(SafeActionPiorities.Normal, UpdateDeadCharactersCounter);
    }

    void OnDestroy()
    {
        if (SiegeEditorMainController.IsEditor)
            return;

        IsInitialized = false;

        // Removes every subscriber one by one, leaving the event with no handlers.
        if (OnCharactersInitialized != null)
        {
            // The invocation list is copied into an array first, because each -= replaces the
            // event's delegate and the loop must run over a fixed set.
            Delegate[] delegates = OnCharactersInitialized.GetInvocationList();
            Action[] actions = new Action[delegates.Length];
            for (int i = 0; i < delegates.Length; i++)
            {
                actions[i] = delegates[i] as Action;
            }

            for (int i = 0; i < actions.Length; i++)
            {
                OnCharactersInitialized -= actions[i];
            }
        }
    }
    #endregion


    #region Day actions
    /// <summary>
    /// Runs once per new day. Each dead row's DaysBeingDead grows by one (2 becomes 3), and then
    /// the character panel is asked to try clearing dead character cards.
    /// </summary>
    void UpdateDeadCharactersCounter()
    {
        ISaveGameTable charactersTable = StaticTagFinder.SaveGameSystem.GetSaveGameTableOfType(SaveObjectType.Character);
        for (int i = 0; i < charactersTable.Rows.Count; i++)
        {
            CharacterSaveGameRow row = charactersTable.Rows[i] as CharacterSaveGameRow;
            if (row.IsDead)
                row.DaysBeingDead++;
        }

        UiManager.Instance.UiCharacterPanel.TryClearDeadCharacterCards();
    }
    #endregion


    #region Character creation

    /// <summary>
    /// Init runs first so the ref manager's lists exist before CreateCharacter registers anyone
    /// through SetCharacterAs.
    /// </summary>
    public void LoadCharacters(ISaveGameTable charactersTable)
    {
        StaticTagFinder.CharactersRefManager.Init();

        List<CharacterData> characterDataList = StaticTagFinder.CharactersDatabase.Characters;
        Dictionary<uint, CharacterSaveGameRow> rowsIdsDic = new Dictionary<uint, CharacterSaveGameRow>();
        for (int i = 0; i < charactersTable.Rows.Count; i++)
        {
            CharacterSaveGameRow characterRow = charactersTable.Rows[i] as CharacterSaveGameRow;
            // NPC rows are spawned only when their layer is selected, and they never reach the
            // database matching below.
            if (characterRow.IsNPC)
            {
                if (LoadingManager.IsOnSelectedLayer(characterRow.LayerMask))
                {
                    CreateNPC(characterRow);
                }
                continue;
            }

            // A row whose Id is not in the database is still hooked and recorded, but it gets no
            // Character, because the second loop walks only the database.
            CharacterData currentCharacter = characterDataList.Find(c => { return c.Id == characterRow.Id; });
            
            if (currentCharacter != null) {
                currentCharacter.SetDataFromCharacterSaveGameRow(characterRow);
            }

            // Only the first row per Id is hooked and kept, and later duplicate rows are skipped,
            // so each character is fed by a single save row.
            if (!rowsIdsDic.ContainsKey(characterRow.Id))
            {
                characterRow.OnSaveRequested += SaveCharacter;
                rowsIdsDic.Add(characterRow.Id, characterRow);
            }
        }

        // Characters are created in database order rather than save-table order, and only for Ids
        // that have a row.
        for (int i = 0; i < characterDataList.Count; i++)
        {
            if (rowsIdsDic.ContainsKey(characterDataList[i].Id))
            {
                Character c = CreateCharacter(characterDataList[i], true);

                // CreateCharacter returns null when spawning is disabled or when the character
                // starts as neither playable, actor nor dead.
                if (c != null) {
                    CharacterSaveGameRow saveGameRow = rowsIdsDic[characterDataList[i].Id];
                    c.Statistics.RestoreFromSaveGameRow(saveGameRow);
                    c.CharacterSaveGameRow = saveGameRow;
                    c.TrySetNewSetAsPlayableIndex();
                }
            }
        }

        IsInitialized = true;

        if (OnCharactersInitialized != null)
            OnCharactersInitialized();
    }

    /// <summary>
    /// In a loaded game this returns the highest SetAsPlayableIndex across all character rows, or
    /// -1 if no row exceeds -1; rows with 0, 3 and 1 give 3. Otherwise it returns the counter and
    /// then advances it, so successive calls yield 0, 1, 2.
    /// </summary>
    public int FindLastSetAsPlayableIndex()
    {
        if (StaticTagFinder.SaveGameSystem.IsItLoadedGame)
        {
            ISaveGameTable charactersTable = StaticTagFinder.SaveGameSystem.GetSaveGameTableOfType(SaveObjectType.Character);
            int maxSaveGameIndex = -1;
            for (int i = 0; i < charactersTable.Rows.Count; i++)
            {
                CharacterSaveGameRow row = charactersTable.Rows[i] as CharacterSaveGameRow;
                int value = row.SetAsPlayableIndex;

                if (value > maxSaveGameIndex)
                    maxSaveGameIndex = value;
            }

            return maxSaveGameIndex;
        }

        _lastSetAsPlayableIndexNoSaveGameMode++;
        return _lastSetAsPlayableIndexNoSaveGameMode - 1;
    }

    
    /// <summary>
    /// Save hook for non-NPC rows. It finds the registered Character with the row's Id among all
    /// types and copies its state into the row. If no such character is registered, the row keeps
    /// its previous data.
    /// </summary>
    void SaveCharacter(ISaveGameRow row)
    {
        CharacterSaveGameRow character = row as CharacterSaveGameRow;
        int index = StaticTagFinder.CharactersRefManager.GetCharactersRef().FindIndex((Character a) => { return a.Id == character.Id; });
        if (index >= 0)
            row.SetData(StaticTagFinder.CharactersRefManager.GetCharactersRef()[index]);
    }


    #region Character spawners

    /// <summary>
    /// Turns a character already in the scene into a playable one. It enables its FowTarget and
    /// highlighter, gives it a card, assigns it to the castle and registers it as Playable. It then
    /// resets its activity to the default interaction with no action type and refreshes the
    /// indicator above its head.
    /// </summary>
    public void GiveCharacterFromScene(Character character)
    {
        character.FowTarget.enabled = true;
        character.HighlighterReference.enabled = true;

        CharacterData data = StaticTagFinder.CharactersSelectionManager.GetCharacterData(character.Id);
        UiCharacterCard uiCharacter = Instantiate(UiCharacterCard, UiManager.Instance.UiCharacterPanel.RightCardsHolder);
        uiCharacter.Initialize(character, data);
        
        StaticTagFinder.CastleCollider.AssignToCastle(character);
        StaticTagFinder.CharactersRefManager.SetCharacterAs(character, CharacterType.Playable);
        character.Action.MecanimController.SetActivityStateWithActionType(CharacterInterruptableActivityType.DefaultInteraction, CharacterStateType.Interruptable);
        character.MecanimController.ActionType = CharacterInterruptableActivityType.NONE;
        character.Action.ProgressBar.UiCharacterAboveHead.RefreshIndicator();
    }

    public Character EditorCreateCharacter(CharacterData data)
    {
        return CreateCharacter(data, true);
    }

    /// <summary>
    /// Builds an NPC from the current mod's NPC entry with the row's Id and overlays the saved
    /// values. It then spawns the NPC under CharactersHolder with its saved scale and rotation. The
    /// attached NPCSpawner handles visibility and triggers, and its SaveCharacter is hooked to the
    /// row so saving writes the NPC's data back.
    /// </summary>
    public NPCSpawner CreateNPC(CharacterSaveGameRow rowData) {

        CharacterData data = new CharacterData(StaticTagFinder.LoadingManager.CurrentModData.NpcsData.Find(x => x.Id == rowData.Id), StaticTagFinder.CharactersDatabase);
        data.SetDataFromCharacterSaveGameRow(rowData);

        Character character = Instantiate(CharacterPrefab, data.Position, data.SiegeRotation.ToQuaternion(), CharactersHolder);
        character.transform.localScale = data.SiegeScale.ToVector3();
        character.transform.rotation = data.SiegeRotation.ToQuaternion();
        character.VisibileEquipment.Initialize(data.Gender);
        character.VisibileEquipment.InitVisibleEquipment(data);

        NPCSpawner npcSpawner = character.gameObject.AddComponent<NPCSpawner>();
        npcSpawner.Init(data);

        rowData.OnSaveRequested += npcSpawner.SaveCharacter;

        return npcSpawner;
    }

    /// <summary>
    /// Outside editor mode the data gates spawning. DisableSpawn returns null at once. A triggered
    /// character gets a CharacterSpawner when createSpawnerIfIsTrigger is set. After that, anything
    /// not playable, actor or dead at start returns null. A triggered character that is also
    /// playable at start therefore gets both a spawner and a live instance.
    /// </summary>
    public Character CreateCharacter(CharacterData characterData, bool createSpawnerIfIsTrigger = true)
    {
        Character character = null;

        if (!IsEditorMode) {
            if (characterData.DisableSpawn){
                return character;
            }
            else if (characterData.IsTriggered && createSpawnerIfIsTrigger)
            {
                CreateSpawner(characterData);
            }

            if (!characterData.IsPlayableAtStart && !characterData.IsActorAtStart && !characterData.IsDead)
            {
                return character;
            }
        }

        Vector3 pos = characterData.Position;
        // The stored position is replaced by GetClosestPoint's out value before the character is
        // instantiated there.
        NavmeshController.GetClosestPoint(pos, Vector3.zero, out pos, 5);

        character = Instantiate(CharacterPrefab, pos, characterData.SiegeRotation.ToQuaternion(),
            CharactersHolder);

        character.transform.localScale = characterData.SiegeScale.ToVector3();
        character.Initialize(characterData);

        // The role is picked in priority order: editor preview, actor, living playable, dead. Data
        // flagged both actor and playable becomes an actor, and data flagged playable and dead
        // becomes dead.
        if (IsEditorMode)
        {
            SetPreviewCharacter(characterData, character);
        }
        else if (characterData.IsActorAtStart)
        {
            SetActorCharacter(characterData, character);
        }
        else if (characterData.IsPlayableAtStart && !characterData.IsDead)
        {
            SetPlayableCharacter(characterData, character);
        }
        else if (characterData.IsDead)
        {
            SetDeadCharacter(characterData, character);
        }

        // Sitting is set before SetInitStates runs.
        if (characterData.IsSittingAtStart)
        {
            character.MecanimController.SetActivityStateWithActionType(CharacterInterruptableActivityType.Sitting, CharacterStateType.Interruptable);
        }
        
        character.MecanimController.SetInitStates();

        if(!IsEditorMode)
        {
            // Biographies are made only outside the editor.
            StaticTagFinder.CharacterBiographyManager.MakeCharacterBiography(character);
        }
        
        if (character != null && OnCharacterCreated != null)
        {
            OnCharacterCreated(character);
        }

        return character;
    }

    /// <summary>
    /// Creates a bare GameObject named after the translated character name and registers its
    /// CharacterSpawner in InteractiveObjectManager.CharacterSpawners.
    /// </summary>
    void CreateSpawner(CharacterData characterData)
    {
        GameObject spawner = new GameObject();
        spawner.name = string.Format("{0} - text event spawner", LanguageManager.Translate(characterData.Name));
        CharacterSpawner spawnerComp = spawner.AddComponent<CharacterSpawner>();
        spawnerComp.Init(characterData);
        StaticTagFinder.InteractiveObjectManager.CharacterSpawners.Add(spawnerComp);
    }

    /// <summary>
    /// Registers the preview as Playable and switches off highlighting, the FOV collider, backpack,
    /// sleeping, equipment and the navmesh agent. It then appends the data to the database's
    /// Characters list.
    /// </summary>
    void SetPreviewCharacter(CharacterData characterData, Character character)
    {
        character.name = character.name + "_" + characterData.Name + " - preview";
        StaticTagFinder.CharactersRefManager.SetCharacterAs(character, CharacterType.Playable);
        character.HighlighterReference.enabled = false;
        character.FovCollider.enabled = false;
        character.Equipment.Backpack.enabled = false;
        character.Action.SleepOnGround.enabled = false;
        character.Equipment.enabled = false;
        character.Action.NavMeshAgent.enabled = false;
        StaticTagFinder.CharactersDatabase.Characters.Add(characterData);
    }

    /// <summary>
    /// Dead characters get a card and an above-head bar, but this method does not register them
    /// with CharactersRefManager.
    /// </summary>
    void SetDeadCharacter(CharacterData characterData, Character character)
    {
        character.name = character.name + "_" + characterData.Name + " - dead";

        UiCharacterCard uiCharacter = Instantiate(UiCharacterCard, UiManager.Instance.UiCharacterPanel.RightCardsHolder);
        uiCharacter.Initialize(character, characterData);

        UiCharacterAboveHead uiProgressBar = Instantiate(UiCharacterProgressBar, UiManager.Instance.UiCharactersProgressBarsHolder.transform);
        uiProgressBar.Initialize(character);
        character.Action.ProgressBar.UiCharacterAboveHead = uiProgressBar;
    }

    void SetPlayableCharacter(CharacterData characterData, Character character)
    {
        character.name = character.name + "_" + characterData.Name;

        UiCharacterCard uiCharacter = Instantiate(UiCharacterCard, UiManager.Instance.UiCharacterPanel.RightCardsHolder);
        uiCharacter.Initialize(character, characterData);

        StaticTagFinder.CharactersRefManager.SetCharacterAs(character, CharacterType.Playable);

        UiCharacterAboveHead uiProgressBar = Instantiate(UiCharacterProgressBar, UiManager.Instance.UiCharactersProgressBarsHolder.transform);
        uiProgressBar.Initialize(character);
        character.Action.ProgressBar.UiCharacterAboveHead = uiProgressBar;

        // In scavenge mode the character is also added to GainedCharacters, at most once.
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE)
            && !StaticTagFinder.ScavengeManager.GainedCharacters.Contains(character))
        {
            StaticTagFinder.ScavengeManager.GainedCharacters.Add(character);
        }
    }

    /// <summary>
    /// Actors get an above-head bar but no card, have FowTarget and highlighter turned off, and are
    /// registered as Actor.
    /// </summary>
    void SetActorCharacter(CharacterData characterData, Character character)
    {
        character.FowTarget.enabled = false;
        character.HighlighterReference.enabled = false;
        character.name = character.name + "_" + characterData.Name + " - actor";

        UiCharacterAboveHead uiProgressBar = Instantiate(UiCharacterProgressBar, UiManager.Instance.UiCharactersProgressBarsHolder.transform);
        uiProgressBar.Initialize(character);
        character.Action.ProgressBar.UiCharacterAboveHead = uiProgressBar;

        StaticTagFinder.CharactersRefManager.SetCharacterAs(character, CharacterType.Actor);
    }

    /// <summary>
    /// For each playable character, the morale change is whatever its CharacterPerksModifier
    /// returns for the reason, passed in as a base Morale statistic.
    /// </summary>
    public void ChangeAllCharactersMorale(CharacterMoraleChangeReason reason, float value)
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < characters.Count; i++)
        {
            float modifiedValue = characters[i].CharacterPerksModifier.GetMoraleChangeValue(reason);
            characters[i].Statistics.ChangeCharacterBaseStat((new Statistic(BaseStats.Morale, modifiedValue)), false);
        }
    }
    #endregion

    #endregion
    // nie usuwaj mnie 
//    _   
//  _( )_ 
//   |||   /\_/\
// __|||__(= ^.^=)
//(---------)>(")
// """""""""   """
}
