/*
 * Keeps the registry of live Character objects, grouped by CharacterType. Each type has its own
 * list. Combination lists, keyed by arrays of types, hold every character whose type is in the
 * array. SetCharacterAs moves a character out of all lists and into its type's list plus every
 * combination containing that type, then applies per-type effects such as tutorials, achievements
 * and game-summary entries. Init must run before any lookup, since it creates the lists and the
 * All and AllNotDead combinations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// IT HAS TO BE LEFT SHARPONLY!!! DAS IST ANWESEND

public class CharactersRefManager : MonoBehaviour
{
    /*
     * Manager that stores all of the Character scripts.
     * No need to cache them everytime when you need them.
     */

    public event Action<Character> OnCharacterSetAsPlayable;
    /// <summary>
    /// One list per CharacterType, created in Init; after SetCharacterAs a character sits in at
    /// most one of them.
    /// </summary>
    Dictionary<CharacterType, List<Character>> _charactersDic;
    /// <summary>
    /// Keys are arrays compared by reference, so a lookup only hits with the same array instance
    /// that was stored, such as _all or a value of _customCharacterTypes.
    /// </summary>
    Dictionary<CharacterType[], List<Character>> _charactersCombinationsDic;
    bool _dicInitialized;
    /// <summary>
    /// Ids that earn the generic new-character achievement when set as Playable.
    /// </summary>
    List<uint> _hardcodedUnlockableCharacters;
    CharacterType[] _allNotDead;
    CharacterType[] _all;
    /// <summary>
    /// Maps each combined ref type to the array used as its key in _charactersCombinationsDic.
    /// PlayableAndActor is added here, and AllNotDead and All are added in Init.
    /// </summary>
    Dictionary<CharacterRefType, CharacterType[]> _customCharacterTypes;


    public CharactersRefManager()
    {
        _charactersDic = new Dictionary<CharacterType, List<Character>>();
        _charactersCombinationsDic = new Dictionary<CharacterType[], List<Character>>();
        _hardcodedUnlockableCharacters = new List<uint>() { AchievmentConstants.UnlockCharacterRenaId, AchievmentConstants.UnlockCharacterGerardId, AchievmentConstants.UnlockCharacterDemetriusId, AchievmentConstants.UnlockCharacterJacobId, AchievmentConstants.UnlockCharacterKimbraId, AchievmentConstants.UnlockCharacterMikelId, AchievmentConstants.UnlockCharacterRoseId };
        _customCharacterTypes = new Dictionary<CharacterRefType, CharacterType[]>() {
            { CharacterRefType.PlayableAndActor, new CharacterType[] { CharacterType.Playable, CharacterType.Actor } },
        };
    }
    
    public List<Character> GetPlayableCharacters()
    {
        return _charactersDic[CharacterType.Playable];
    }

    /// <summary>
    /// A custom ref type with one type returns that type's base list, and one with several types
    /// returns its stored combination list. A zero-length array logs an error and returns a fresh
    /// empty list that nothing updates. Other ref types go through CharacterRefTypeToType.
    /// </summary>
    public List<Character> GetCharactersRef(CharacterRefType refType)
    {
        if (_customCharacterTypes.ContainsKey(refType))
        {
            CharacterType[] combination = _customCharacterTypes[refType];
            if (combination.Length == 1)
                return _charactersDic[combination[0]];
            
            else if (combination.Length > 1)
                return _charactersCombinationsDic[combination];

            Debug.LogError("Error: returing empty list of characters.");
            return new List<Character>();
        }
        
        return _charactersDic[CharacterRefTypeToType(refType)];
    }

    /// <summary>
    /// Returns the cached combination for this exact array instance, building and storing it on
    /// first use.
    /// </summary>
    public List<Character> GetCharactersRef(params CharacterType[] types)
    {
        if (_charactersCombinationsDic.ContainsKey(types))
        {
            return _charactersCombinationsDic[types];
        }

        AddnewCharacterTypeCombination(types);
        return _charactersCombinationsDic[types];
    }

    /// <summary>
    /// Seeds the combination with everyone currently in any listed type, skipping duplicates; after
    /// that, SetCharacterAs and RemoveFromAllLists keep it current. For example, {Playable, Dead}
    /// with playables A and B and dead C yields A, B, C.
    /// </summary>
    void AddnewCharacterTypeCombination(CharacterType[] types)
    {
        List<Character> characters = new List<Character>();
        foreach (var pair in _charactersDic)
        {
            if (Array.IndexOf(types, pair.Key) < 0)
                continue;

            for (int j = 0; j < pair.Value.Count; j++)
            {
                if (!characters.Contains(pair.Value[j]))
                {
                    characters.Add(pair.Value[j]);
                }
            }
        }

        _charactersCombinationsDic.Add(types, characters);
    }

    /// <summary>
    /// Every registered character, through the _all combination built in Init.
    /// </summary>
    public List<Character> GetCharactersRef()
    {
        return _charactersCombinationsDic[_all];
    }

    /// <summary>
    /// Removing before adding keeps each character in a single type list. The tutorial and
    /// achievement checks run after the add, so counts include this character.
    /// </summary>
    public void SetCharacterAs(Character character, CharacterType type)
    {
        RemoveFromAllLists(character);
        AddToListWithType(character, type);

        if (character != null)
        {
            if (type == CharacterType.Playable)
            {
                if (StaticTagFinder.GameSummaryManager != null)
                {
                    StaticTagFinder.GameSummaryManager.AddCharacterSetAsPlayable((int)character.Id);
                }

                character.IsPlayable = true;
                character.Action.TryStartInteractionCoroutine();

                CallOnCharacterSetAsPlayable(character);
                // The tutorial is requested whenever a character becomes playable while two or
                // more are playable, outside the editor and scavenge mode.
                if (GetPlayableCharacters().Count >= 2 && !SiegeEditorMainController.IsEditor && !StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.SCAVENGE))
                {
                    StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.SecondCharacter);
                }

                if (!SiegeEditorMainController.IsEditor && !SiegeEditorMainController.IsTest)
                {
                    TryInitSteamAchievements(character.Id);
                }
            }
            else
            {
                // Any non-playable type clears the flag and stops the interaction coroutine.
                character.IsPlayable = false;
                character.Action.TryStopInteractionCoroutine();
            }

            if (type == CharacterType.Dead)
            {
                // Null-checked here, as in the playable branch above.
                if (StaticTagFinder.GameSummaryManager != null)
                    StaticTagFinder.GameSummaryManager.AddDeadCharacter((int)character.Id);
                StaticTagFinder.SteamAchievmentsClient.TryAddBedsAchievement();
                StaticTagFinder.UiSpeechBubbleManager.CharacterCanNoLongerSpeak(character.Speech);
            }
        }

        if (StaticTagFinder.TodoManager != null)
        {
            StaticTagFinder.TodoManager.TryActivateCharacterMaxCapReachedTasks();
            StaticTagFinder.TodoManager.TryActivateCharacterInPlayerRoosterTasks();
        }
    }

    /// <summary>
    /// Awards the generic new-character achievement for unlockable Ids and the character's own
    /// achievement if it matches one. It awards full house at four or more playable characters. It
    /// awards the all-characters achievement when this session's unlocked NgPlus count equals the
    /// NgPlus list size, for example 7 of 7.
    /// </summary>
    private void TryInitSteamAchievements(uint characterId)
    {
        if (_hardcodedUnlockableCharacters.Contains(characterId))
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_NEW_CHARACTER);
        }

        if (characterId == AchievmentConstants.UnlockCharacterRenaId)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_CHARACTER_RENA);
        }
        else if (characterId == AchievmentConstants.UnlockCharacterGerardId)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_CHARACTER_GERARD);
        }
        else if (characterId == AchievmentConstants.UnlockCharacterDemetriusId)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_CHARACTER_DEMETRIUS);
        }
        else if (characterId == AchievmentConstants.UnlockCharacterMikelId)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_CHARACTER_MIKEL);
        }
        else if (characterId == AchievmentConstants.UnlockCharacterJacobId)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_CHARACTER_JACOB);
        }
        else if (characterId == AchievmentConstants.UnlockCharacterKimbraId)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_CHARACTER_KIMBRA);
        }
        else if (characterId == AchievmentConstants.UnlockCharacterRoseId)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_CHARACTER_ROSE);
        }

        if (GetPlayableCharacters().Count >= 4)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_FULL_HOUSE);
        }

        if (StaticTagFinder.GameSummaryManager != null)
        {
            int numberOfUnlockedCharactersThisSession = StaticTagFinder.GameSummaryManager.GetUnlockedNgPlusCharactersThisSession();
            int numberOfCharactersOnNgPlusList = StaticTagFinder.GameSummaryManager.GetAllNgPlusCharactersCount();
            if (numberOfUnlockedCharactersThisSession == numberOfCharactersOnNgPlusList)
            {
                StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_CHARACTER_ALL);
            }
        }
    }

    void CallOnCharacterSetAsPlayable(Character character)
    {
        if (OnCharacterSetAsPlayable != null)
        {
            OnCharacterSetAsPlayable(character);
        }
    }

    /// <summary>
    /// Writes the character's current state into its save row before dropping it from every list,
    /// so the row keeps its last state; the Character object itself stays alive.
    /// </summary>
    public void ForceUnregisterCharacter(Character character)
    {
        if (character != null)
        {
            character.CharacterSaveGameRow.SetData(character);
            RemoveFromAllLists(character);
        }
    }

    #region Initialization

    /// <summary>
    /// The flag turns repeated calls into no-ops; without it, Dictionary.Add would throw on
    /// duplicate keys the second time.
    /// </summary>
    public void Init()
    {
        if (_dicInitialized == false)
        {
            InitCustomCharTypesCombination();
            InitCharactersDicLists();
            _dicInitialized = true;
        }
    }

    void InitCustomCharTypesCombination()
    {
        CharacterType[] allCharacterTypes = (CharacterType[])Enum.GetValues(typeof(CharacterType));

        // _allNotDead gets one slot per CharacterType except Dead, and _all holds every value.
        _allNotDead = new CharacterType[allCharacterTypes.Length - 1];
        for (int i = 0; i < _allNotDead.Length; i++)
        {
            if (allCharacterTypes[i] != CharacterType.Dead)
                _allNotDead[i] = allCharacterTypes[i];
            else
                i--;
        }

        _all = new CharacterType[allCharacterTypes.Length];
        for (int i = 0; i < _all.Length; i++)
        {
            _all[i] = allCharacterTypes[i];
        }

        _customCharacterTypes.Add(CharacterRefType.AllNotDead, _allNotDead);
        _customCharacterTypes.Add(CharacterRefType.All, _all);
    }

    void InitCharactersDicLists()
    {
        CharacterType[] allCharacterTypes = (CharacterType[])Enum.GetValues(typeof(CharacterType));

        for (int i = 0; i < allCharacterTypes.Length; i++)
        {
            _charactersDic.Add(allCharacterTypes[i], new List<Character>());
        }

        // Combination lists are keyed by the same array instances stored in _customCharacterTypes,
        // which is what lets GetCharactersRef(refType) and GetCharactersRef() find them.
        foreach (var combination in _customCharacterTypes)
        {
            _charactersCombinationsDic.Add(combination.Value, new List<Character>());
        }
    }
    #endregion


    /// <summary>
    /// Clears the character from every base and combination list. List.Remove drops one occurrence,
    /// which is enough because adds skip duplicates.
    /// </summary>
    void RemoveFromAllLists(Character character)
    {
        foreach (var pair in _charactersDic)
        {
            if (pair.Value.Contains(character))
            {
                pair.Value.Remove(character);
            }
        }

        foreach (var pair in _charactersCombinationsDic)
        {
            if (pair.Value.Contains(character))
            {
                pair.Value.Remove(character);
            }
        }
    }

    /// <summary>
    /// Adds the character to the base list of each given type and to every combination list whose
    /// key shares any of them. For example, Playable lands in the Playable list, PlayableAndActor,
    /// AllNotDead and All.
    /// </summary>
    void AddToListWithType(Character character, params CharacterType[] types)
    {
        // collects lists that you want to add character to
        List<List<Character>> listsToChange = new List<List<Character>>();
        // Matching lists are collected first and deduplicated, so a combination that matches
        // several types gets the character only once.
        foreach (var combination in _charactersCombinationsDic)
        {
            for (int i = 0; i < combination.Key.Length; i++)
            {
                for (int j = 0; j < types.Length; j++)
                {
                    if (combination.Key[i] == types[j])
                    {
                        if (!listsToChange.Contains(combination.Value))
                            listsToChange.Add(combination.Value);
                        break;
                    }
                }
            }
        }

        //adds character
        foreach (var pair in _charactersDic)
        {
            for (int i = 0; i < types.Length; i++)
            {
                if (types[i] == pair.Key)
                {
                    if (!pair.Value.Contains(character))
                        pair.Value.Add(character);
                }
            }
        }

        for (int i = 0; i < listsToChange.Count; i++)
        {
            List<Character> list = listsToChange[i];
            if (!list.Contains(character))
                list.Add(character);
        }
    }

    /// <summary>
    /// Ref types without a case fall back to Playable.
    /// </summary>
    private CharacterType CharacterRefTypeToType(CharacterRefType refType)
    {
        switch (refType)
        {
            case CharacterRefType.Playable:
                return CharacterType.Playable;
            case CharacterRefType.Actor:
                return CharacterType.Actor;
            case CharacterRefType.Dead:
                return CharacterType.Dead;
            default:
                return CharacterType.Playable;
        }
    }
    // nie usuwaj mnie 
    //    _   
    //  _( )_ 
    //   |||   /\_/\
    // __|||__(= ^.^=)
    //(---------)>(")
    // """""""""   """
}
