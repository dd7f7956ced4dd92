using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpeechManager : MonoBehaviour, ILoadBalancerTick
{
    public SpeechCanBeSpoken SpeechCanBeSpoken;

    private List<SpeechInfo> _speechesToSayPioritized = new List<SpeechInfo>(); 
    private List<SpeechInfo> _speechesToSay = new List<SpeechInfo>();           
    private List<SpeechInfo> _speechesToSayTommorow = new List<SpeechInfo>();   

    private int _randomSpeech;
    private float _timer;

    private Camera _camera;

    [HideInInspector]
    public bool TimeSinceLastSpeech = false;
    [HideInInspector]
    public bool WasBreakGateSoonSpeechSpoken = false;

    private bool _pioritizedSpeechesGoing = false;
    private bool _dialogueGoing = false;

    private const int _howManyTimesTryToActivateSpeech = 5;

    #region loadBalancer
    int _loadBalancerId;
    #endregion

    /// <summary>
    /// The queues are only processed outside Defence mode and while no dialogue or group speech is
    /// running. Prioritised speeches go first, at most one every 30 seconds of accumulated time.
    /// </summary>
    public void UpdateTick()
    {
        if (_pioritizedSpeechesGoing == false && _dialogueGoing == false && StaticTagFinder.GameModeManager.ActualMode != GameMode.Defence)//if dialogues is not going right now
        {
            _timer += Time.deltaTime;//update timer

            if (_speechesToSayPioritized.Count > 0 && _timer > WaitConstants.SpeechInterval)//check if we have any pioritized speeches and how much time passed since the last speech
            {
                _pioritizedSpeechesGoing = true;
                // Only the situation and type are passed on. LetEveryoneSpeak has each character
                // speak under their own name and position.
                StartCoroutine(LetEveryoneSpeak(new SpeechInfo(_speechesToSayPioritized[0].Situation, _speechesToSayPioritized[0].SpeechType)));//make speeches
                _speechesToSayPioritized.RemoveAt(0);//remove it from list
                _timer = 0;
            }
            else if (_timer > WaitConstants.SpeechInterval)
            {
                _timer = 0;
                if (_speechesToSay.Count == 0)//if there is no speeches to say, break
                    return;
                TryToActivateSpeech();
            }
        }       
    }


    private void TryToActivateSpeech()
    {
        // Up to five random picks per tick. Picks that no longer apply are removed; picks that
        // apply but find no speaker stay queued for a later tick.
        for (int i = 0; i < _howManyTimesTryToActivateSpeech && _speechesToSay.Count > 0; i++)//try a few times
        {
            _randomSpeech = Random.Range(0, _speechesToSay.Count);//estimate which speech to say

            //check for additional informations
            Situation situation = _speechesToSay[_randomSpeech].Situation;
            Transform transform = _speechesToSay[_randomSpeech].Transform;

            if (SpeechCanBeSpoken.CheckSpeech(ref situation, _speechesToSay[_randomSpeech].CharacterNameTag, ref transform) == true)//check if we can speak about this speech
            {
                if (TryGenerateSpeech(new SpeechInfo(situation, _speechesToSay[_randomSpeech].SpeechType, _speechesToSay[_randomSpeech].CharacterNameTag, transform)) == true)//if generating this speech was succesful
                {
                    _speechesToSay.RemoveAt(_randomSpeech);
                    break;
                }
                //speech generation was no succesful, we are trying again unless loop will break for trying only few times(5)
            }
            else//check speech and return false for speech that has not been fulfilled 
            {
                _speechesToSay.RemoveAt(_randomSpeech);
            }
        }
    }
    /// <summary>
    /// Unlike the queued version, nothing is removed here. The loop does not run at all while the
    /// regular queue is empty.
    /// </summary>
    private void TryToActivateSpeech(SpeechInfo speechInfo)
    {
        for (int i = 0; i < _howManyTimesTryToActivateSpeech && _speechesToSay.Count > 0; i++)//try a few times
        {
            Situation situation = speechInfo.Situation;
            Transform transform = speechInfo.Transform;

            if (SpeechCanBeSpoken.CheckSpeech(ref situation, speechInfo.CharacterNameTag, ref transform) == true)//check if we can speak about this speech
            {
                if (TryGenerateSpeech(new SpeechInfo(situation, speechInfo.SpeechType, speechInfo.CharacterNameTag, transform)) == true)//if generating this speech was succesful
                {
                    break;
                }
                //speech generation was no succesful, we are trying again unless loop will break for trying only few times(5)
            }
        }
    }

    public void IsDialogueGoing(bool value)
    {
        _dialogueGoing = value;
    }

    /// <summary>
    /// Returns the live lists, not copies, so callers modify the queue directly.
    /// </summary>
    public List<SpeechInfo> GetRefToSpeechesToSay()
    {
        return _speechesToSay;
    }
    public List<SpeechInfo> GetRefToSpeechesToSayTommorow()
    {
        return _speechesToSayTommorow;
    }

    public void AddSpeech(SpeechInfo speechInfo, bool pioritize = false)
    {
        if (pioritize == true)//if we want to say this speech as soon as possible (we will be saying this speech right after currently going dialogue)
        {
            _speechesToSayPioritized.Add(speechInfo);
        }
        else
        {
            _speechesToSay.Add(speechInfo);//add speech to list
        }

        // LastEvent speeches go into both the chosen queue and the tomorrow list.
        if(speechInfo.SpeechType == SpeechType.LastEvent)
        {
            _speechesToSayTommorow.Add(speechInfo);//some of the speeches, like death speech can be say at the end of the day, because if we would say them as soon as they happen, some bugs can appear
        }
    }
    public void RemoveSpeech(Situation situation)
    {
        _speechesToSay.RemoveAll(x => x.Situation == situation);
    }
    public int RemoveSpeech(System.Predicate<SpeechInfo> predicate)
    {
        return _speechesToSay.RemoveAll(predicate);
    }
    public bool SpeechExist(Situation situation)
    {
        return _speechesToSay.Exists(x => x.Situation == situation);
    }

    public bool TryGenerateSpeech(SpeechInfo speechInfo)//i know names are cruel
    {
        Character character = SearchCharacterWhoCanSpeak(speechInfo.SpeechType);//search for a character who is allowed to speak

        if (character == null)//if no suitable character has been found, return false
        {
            Debug.LogWarning("Nikt nie mógł powiedzieć speecha :( " + speechInfo.Situation.ToString() + " " + speechInfo.SpeechType.ToString());
            return false;
        }

        Transform whereToSpeak = (speechInfo.Transform != null) ? speechInfo.Transform : character.transform;

        return character.Speech.GenerateSpeech(speechInfo.Situation, speechInfo.SpeechType, whereToSpeak, speechInfo.CharacterNameTag);//return if speech if succesfull
    }

    public void SpeechBySomeoneInside(SpeechInfo speechInfo)
    {
        List<Character> charactersAbleToSpeak = new List<Character>(StaticTagFinder.CharactersRefManager.GetCharactersRef(CharacterRefType.Playable));

        for(int i = charactersAbleToSpeak.Count - 1; i >= 0; i--)
        {
            if(charactersAbleToSpeak[i].CanSpeak == false ||
                charactersAbleToSpeak[i].IsInsideCastle == false)
            {
                charactersAbleToSpeak.RemoveAt(i);
            }
        }

        if (charactersAbleToSpeak.Count > 0)
        {
            int random = Random.Range(0, charactersAbleToSpeak.Count);
            Transform whereToSpeak = (speechInfo.Transform != null) ? speechInfo.Transform : charactersAbleToSpeak[random].transform;

            charactersAbleToSpeak[random].Speech.GenerateSpeech(speechInfo.Situation, speechInfo.SpeechType, whereToSpeak, charactersAbleToSpeak[random].NameTag);
        }
    }

    public bool SpeakIfCan(SpeechInfo speechInfo, Character character, Transform whereToCenter = null)
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        if (characters.Contains(character) == false)
            return false;
        return character.Speech.GenerateSpeech(speechInfo.Situation, speechInfo.SpeechType, whereToCenter, speechInfo.CharacterNameTag);
    }

    private void Start()
    {
        _camera = StaticTagFinder.CameraMain;
        AddLoadBalancerTick();
        Castle.OnCharactedDied += CharacterDied;
        StaticTagFinder.CoreLoop.RegisterEveningAction(EveningStarted);
    }

    void OnDestroy()
    {
        RemoveLoadBalancerTick();
        Castle.OnCharactedDied -= CharacterDied;
    }

    private void CharacterDied(Character character)
    {
        // The death speech is queued after the purge, so it is the only speech left tagged with
        // this character.
        _speechesToSay.RemoveAll(x => x.CharacterNameTag == character.NameTag);//remove all speeches concerning the character so technical problems like character can't speak because he is dead can't occur
        AddSpeech(new SpeechInfo(Situation.CharacterDead, SpeechType.LastEvent, character.NameTag, character.transform));//INFO: this speech will be removed at the end of the day if character has not spoken it yet
    }

    private void RemoveOutOfScreenCharacters(List<Character> characters)//removes characters who are outside of main camera view
    {
        for (int i = characters.Count - 1; i >= 0; i--)
        {
            Vector3 pos = _camera.WorldToViewportPoint(characters[i].transform.position);
            // Viewport coordinates outside 0..1, or a negative z (behind the camera), count as off
            // screen.
            if (pos.x < 0f || pos.x > 1f || pos.y < 0f || pos.y > 1f || pos.z < 0f)
            {
                characters.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Prefers the selected character, then a random on-screen one, then a random candidate. Here
    /// both lists hold the same eligible characters, so off screen means the selected or a random
    /// character from characters.
    /// </summary>
    private Character GetBestCharacter(List<Character> characters, List<Character> charactersOnScreen)//returns a character marked in game or random one 
    {
        if (characters.Count == 0)
        {
            Debug.LogWarning("nie znaleziono nikogo do speecha");
            return null;
        }

        Character character = StaticTagFinder.UnitsManager.SelectedCharacter;

        if (charactersOnScreen.Count > 0)
        {
            if (charactersOnScreen.Contains(character))
                return character;
            else
            {
                int randomIndex = Random.Range(0, charactersOnScreen.Count);
                return charactersOnScreen[randomIndex];
            }
        }
        else
        {
            if (characters.Contains(character))
                return character;
            else
            {
                int randomIndex = Random.Range(0, characters.Count);
                return characters[randomIndex];
            }
        }
    }

    private Character SearchCharacterWhoCanSpeak(SpeechType speechType)//returns a reference to character who´s currently has SpeechType==Hint or if not, just a random one
    {
        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        List<Character> pioritizedCharacters = new List<Character>();
        List<Character> charactersOnScreen = new List<Character>();

        bool isHint = (speechType == SpeechType.Hint); //is this a what to do? speech?

        //check if there is any pioritized characters, if so - save the mto pioritized list
        bool isIdle;
        for (int i = 0; i < playableCharacters.Count; i++)
        {
            // WorkType value 0 counts as idle, the same as Walking.
            isIdle = (playableCharacters[i].Action.WorkType == 0 || playableCharacters[i].Action.WorkType == WorkType.Walking)? true : false;
            if (playableCharacters[i].CanSpeak == true && playableCharacters[i].IsInsideCastle == true)
            {
                if (isHint || (isIdle))//can speak only if hint or idle
                {
                    pioritizedCharacters.Add(playableCharacters[i]);
                    charactersOnScreen.Add(playableCharacters[i]);
                }
            }
        }

        // Only WhatToDo speeches may fall back to speakers off screen.
        if (speechType != SpeechType.WhatToDo)
        {
            RemoveOutOfScreenCharacters(pioritizedCharacters);
        }
        RemoveOutOfScreenCharacters(charactersOnScreen);

        return GetBestCharacter(pioritizedCharacters, charactersOnScreen);
    }

    private IEnumerator LetEveryoneSpeak(SpeechInfo speechInfo)
    {
        List<Character> characters = new List<Character>(StaticTagFinder.CharactersRefManager.GetPlayableCharacters());

        for (int i = characters.Count - 1; i >= 0; i--)
        {
            if (characters[i].CanSpeak == false ||
                characters[i].IsInsideCastle == false)
            {
                characters.RemoveAt(i);
            }
        }

        // Each character waits a fixed interval only after actually speaking, so characters who
        // fail add no delay.
        for (int i = 0; i < characters.Count; i++)
        {
            if (characters[i].Speech.GenerateSpeech(speechInfo.Situation, speechInfo.SpeechType, characters[i].transform, characters[i].NameTag) == true)
                yield return WaitConstants.DialogueSpeechInterval;
        }

        // Cleared only when the coroutine finishes. Until then, UpdateTick pauses all queues.
        _pioritizedSpeechesGoing = false;

        yield break;
    }

    private void EveningStarted()
    {
        if(Castle.TimeOfDay == TimeOfDay.Evening)
        {
            TryToActivateSpeech(new SpeechInfo(Situation.NightIsComing, SpeechType.Information));
        }       
    }

    #region loadBalancer
    public void RemoveLoadBalancerTick()
    {
        LoadBalancer.SafeUnregister(ref _loadBalancerId, LoadBalancerTickType.UpdateTick, this);
    }

    public void AddLoadBalancerTick()
    {
        _loadBalancerId = StaticTagFinder.LoadBalancer.RegisterToLoadBalancer(this, LoadBalancerTickType.UpdateTick);
    }

    public int GetId()
    {
        return _loadBalancerId;
    }
    #endregion
}
