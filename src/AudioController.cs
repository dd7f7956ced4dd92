/*
 * Keeps one persistent set of audio sources for music, interface clicks and text-event audio, and
 * picks scene music from the active scene name, the current game mode and the battle state. Music
 * alternates between two sources. PlayMusic normally flips which one is the main target and starts
 * a crossfade that raises the new main source while lowering the other. It then schedules either a
 * replay or a follow-up action once the clip's length has passed in real time. Update and
 * scene-change events restart scene music when the current source is silent, volume setters
 * convert linear slider values into decibels on exposed mixer parameters, and MuteAll/UnmuteAll
 * fade the main music source out and back in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

[StaticTag(StaticTagType.AudioController)]
public class AudioController : DontDestroyOnLoadStaticTagFinderObject
{
    /// <summary>
    /// Public mixer name constants; nothing in this class reads them.
    /// </summary>
    public static readonly string EffectsMixerName = "Effects";
    public static readonly string EnvironmentMixerName = "Enviroment";

    public bool IsTextEventOneShotSoundPlaying
    {
        get { return TextEventOneShotSoundSource.isPlaying; }
    }

    public bool IsInterfaceSoundPlaying
    {
        get { return InterfaceSoundSource.isPlaying; }
    }

    public bool IsMusicPlaying
    {
        // Only the source the flag points at counts, so a source still fading out during a
        // crossfade does not make this true.
        get { return _iSFirstMusicSourceCurrentTarget ? MusicSoundSource.isPlaying : MusicSoundSource2.isPlaying; }
    }

    public bool IsTextEventMusicPlaying
    {
        get { return TextEventMusicSoundSource.isPlaying; }
    }

    public bool IsAnySoundInterfaceBusy
    {
        get { return InterfaceSoundSource.isPlaying || InterfaceSoundSource2.isPlaying; }
    }
    public bool IsAnySoundInterfaceFree
    {
        // True when at least one of the two interface sources is idle, while the busy check above
        // is true when either plays.
        get { return !InterfaceSoundSource.isPlaying || !InterfaceSoundSource2.isPlaying; }
    }

    public AudioMixer MainMixer;
    public AudioSource InterfaceSoundSource;
    public AudioSource InterfaceSoundSource2;

    public AudioSource MusicSoundSource;
    public AudioSource MusicSoundSource2;

    public AudioSource TextEventMusicSoundSource;
    public AudioSource TextEventOneShotSoundSource;

    /// <summary>
    /// Agrees with _currentMainMusicAudioSource because Awake starts both on MusicSoundSource with
    /// the flag true, and every switch updates both together.
    /// </summary>
    public AudioSource CurrentMusicSoundSource
    {
        get
        {
            return _iSFirstMusicSourceCurrentTarget ? MusicSoundSource : MusicSoundSource2;
        }
    }

    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType
    {
        get { return DontDestroyOnLoadStaticTagFinderObjectType.AudioController; }
    }

    /// <summary>
    /// Last linear values passed to the volume setters; only those setters write them.
    /// </summary>
    private float _musicVolume;
    private float _effectsVolume;
    private float _masterVolume;

    /// <summary>
    /// Main is the source that new clips go to and that fades in; secondary is the one faded out
    /// and stopped. Secondary stays unassigned until the first source switch.
    /// </summary>
    AudioSource _currentMainMusicAudioSource;
    AudioSource _currentSecondaryMusicAudioSource;
    bool _iSFirstMusicSourceCurrentTarget = true;
    readonly string _musicGroup = "musicVol";
    readonly string _masterGrup = "masterVol";
    readonly string _effectsGroup = "effectsVol";
    readonly string _interfaceGroup = "interfaceVol";
    /// <summary>
    /// Frame in which the first interface source last got a clip, so a second request in that same
    /// frame replaces it instead of going to the second source.
    /// </summary>
    int _lastSettedInterfaceFrameCount = 0;
    /// <summary>
    /// Static, so it is shared by all instances; it is set only after a surviving instance has
    /// finished Awake.
    /// </summary>
    static bool _initialized;
    Coroutine _playingMusicCoroutine;
    Coroutine _fadingInOutCoroutine;
    Coroutine _fadeInMainMusicSourceCoroutine;
    Coroutine _fadeOutMainMusicSourceCoroutine;

    /// <summary>
    /// Last array given to the array overload of PlayMusic. The single-clip overload leaves it
    /// unchanged, so it can name an array other than the one whose clip is actually sounding.
    /// </summary>
    AudioClip[] _actualMusicArray;

    protected override void Awake()
    {
        base.Awake();
        // An instance the base class marks as being destroyed neither sets a source, starts music
        // nor subscribes to scene changes.
        if (_isBeeingDestroyed)
        {
            return;
        }
        // Set before the first music request so a direct, no-fade PlayMusic call already has a
        // source to play on.
        _currentMainMusicAudioSource = MusicSoundSource;
        PlayMusicBasedOnScene();
        StaticTagFinder.SceneLoader.OnSceneChanged += OnSceneChanged;

        _initialized = true;
    }

    void OnSceneChanged()
    {
        if (_initialized)
        {
            PlayMusicBasedOnScene();
        }
    }

    private void Update()
    {
        // Restarts scene music whenever the current source stops, except while a MuteAll fade-out
        // holds it paused.
        if (!IsMusicPlaying && _fadeOutMainMusicSourceCoroutine == null)
        {
            // MuteAll's coroutine handle is cleared only in UnmuteAll, so restarts stay suppressed
            // after the fade-out has paused the source, until UnmuteAll runs.
            PlayMusicBasedOnScene();
        }
    }

    void OnDestroy()
    {
        StaticTagFinder.SceneLoader.OnSceneChanged -= OnSceneChanged;
    }
    /// <summary>
    /// Any scene other than these two leaves the current music untouched.
    /// </summary>
    void PlayMusicBasedOnScene()
    {
        switch (SceneManager.GetActiveScene().name)
        {
            case "MenuStart":
                PlayMusic(StaticTagFinder.GlobalSoundList.MainMenuMusic, loopFromSameArray: true);
                break;
            case "SiegeMainScene":
                PlayMusicBasedOnGameMode(StaticTagFinder.GameModeManager.ActualMode, true);
                break;
        }
    }

    /// <summary>
    /// Cases are tried in order: pre-battle background music first, then preparing defence, then
    /// scavenging, then ongoing battle. A mode matching none of these changes nothing.
    /// </summary>
    public void PlayMusicBasedOnGameMode(GameMode gameMode, bool forceChange = false)
    {
        if (MusicSoundSource == null)
        {
            Debug.LogError("object to play music is NULL!");
            return;
        }
        var battleState = StaticTagFinder.BastionManager.UiBastionBattle.GetCurrentBattleState();
        // The no-combat mode is read from GameModeManager, not from the gameMode argument, and
        // counts only while no battle has started.
        bool sequenceHaveNotStarted = StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.CASTLE_NO_COMBAT) && battleState != BattleState.FirstBattleStarted && battleState != BattleState.OngoingBattle;
        if (sequenceHaveNotStarted)
        {
            // If music already plays and no change is forced, execution falls through to the mode
            // checks below instead of returning.
            if (!IsMusicPlaying || forceChange)
            {
                PlayMusic(StaticTagFinder.GlobalSoundList.BackgroundMusic, loopFromSameArray: true);
                return;
            }
        }

        if (gameMode == GameMode.PreparingDefence)
        {
            // The intro plays once; after its length the action starts the preparing music with
            // loop set, which repeats that same clip because loopFromSameArray is false.
            System.Action actionAfterIntroIsFinished = () =>
            {
                PlayMusic(StaticTagFinder.GlobalSoundList.PreparringToAttackMusic, true);
            };
            PlayMusic(StaticTagFinder.GlobalSoundList.ActionIntroMusic, loop: false, actionInteadOfLoop: actionAfterIntroIsFinished);
        }
        else if (gameMode == GameMode.Scavenge && StaticTagFinder.ScavengeManager.ScavengerCharacter != null)
        {
            // Aggro counts as true when the scavenger's follower list is not empty.
            ChangeMusicOnScavengeAggro(StaticTagFinder.ScavengeManager.ScavengerCharacter.CharacterDie.Followers.Count > 0);
        }
        else if (battleState == BattleState.OngoingBattle || battleState == BattleState.FirstBattleStarted)
        {
            // No next attack means the current wave is the last one.
            bool lastWawe = StaticTagFinder.BastionManager.InitData.GetNextAttack() == null;
            if (lastWawe)
            {
                // The reference check stops repeated calls, such as those from Update or scene
                // changes, from restarting the track already selected.
                if (!IsPlayingSameMusic(StaticTagFinder.GlobalSoundList.LastAttackMusic))
                {
                    PlayMusic(StaticTagFinder.GlobalSoundList.LastAttackMusic, loopFromSameArray: true);
                }
            }
            else
            {
                if (!IsPlayingSameMusic(StaticTagFinder.GlobalSoundList.AttackMusic))
                {
                    PlayMusic(StaticTagFinder.GlobalSoundList.AttackMusic, loopFromSameArray: true);
                }
            }
        }
    }
    public void ChangeMusicOnScavengeAggro(bool hasAggro)
    {
        Debug.Log("[Scavenge aggro] ChangeMusicOnScavengeAlert: " + hasAggro);
        // Also skipped while the intro array is current, so repeated aggro signals during the
        // intro do not restart it. The intro is played directly on the current source without a
        // crossfade.
        if (hasAggro && !IsPlayingSameMusic(StaticTagFinder.GlobalSoundList.ScavengeAlertMusic) && !IsPlayingSameMusic(StaticTagFinder.GlobalSoundList.ActionIntroMusic))
        {
            System.Action actionAfterIntroIsFinished = () =>
            {
                PlayMusic(StaticTagFinder.GlobalSoundList.ScavengeAlertMusic, true);
            };
            PlayMusic(StaticTagFinder.GlobalSoundList.ActionIntroMusic, loop: false,
            actionInteadOfLoop: actionAfterIntroIsFinished, dontFadeInAndChangeAsap: true);
        }
        else if (!hasAggro && !IsPlayingSameMusic(StaticTagFinder.GlobalSoundList.ScavengeMusic))
        {
            PlayMusic(StaticTagFinder.GlobalSoundList.ScavengeMusic, true);
        }
    }


    /// <summary>
    /// The first source is used if idle or if it was already set this frame; otherwise the second
    /// source is overwritten even if it is playing. Example: a click at frame 100 with the first
    /// source idle goes there, a click at frame 101 while it still plays goes to the second, and
    /// one at frame 102 with both busy restarts the second with the new clip.
    /// </summary>
    public void PlayInterfaceSound(AudioClip audioClip)
    {
        if (audioClip == null)
        {
            return;
        }

        if (!InterfaceSoundSource.isPlaying || Time.frameCount == _lastSettedInterfaceFrameCount)
        {
            InterfaceSoundSource.clip = audioClip;
            InterfaceSoundSource.Play();
            _lastSettedInterfaceFrameCount = Time.frameCount;
            return;
        }
        InterfaceSoundSource2.clip = audioClip;
        InterfaceSoundSource2.Play();
    }

    /// <summary>
    /// These helpers pass fixed entries of the global sound list, so reordering AdditionalSounds
    /// changes which sound each one plays.
    /// </summary>
    public void PlayCommonButtonClickSoundEffect()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[8]);
    }

    public void PlayCloseButtonClickSoundEffect()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[9]);
    }

    public void PlayTextEventButtonClickSoundEffect()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[4]);
    }

    public void PlayBuildingBuildClickSoundEffect()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.TemporaryObjectsBuildingSound);
    }

    public void PlayOpenInventorySoundEffect()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[6]);
    }

    public void PlayCloseInventorySoundEffect()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[7]);
    }

    public void PlaySpeedUpClickSoundEffect()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[2]);
    }

    public void PlaySendToAttackSoundEffect()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[10]);
    }

    public void PlayToggleClickSoundEffect()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[0]);
    }

    public void PlayDropdownClickSoundEffect()
    {
        PlayCommonButtonClickSoundEffect();
    }

    public void PlayBuildingStandSoundEffect()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.AdditionalSounds[11]);
    }

    public void PlayErrorSound()
    {
        // This and the next two methods all play the same error clip.
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.ErrorClip);
    }

    public void PlayCantWorkSound()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.ErrorClip);
    }

    public void PlayItemErrorSound()
    {
        PlayInterfaceSound(StaticTagFinder.GlobalSoundList.ErrorClip);
    }

    /// <summary>
    /// Replaces and restarts the text-event clip on its own source, apart from the music crossfade
    /// pair.
    /// </summary>
    public void PlayTextEventBackgroundMusic(AudioClip clip)
    {
        TextEventMusicSoundSource.clip = clip;
        TextEventMusicSoundSource.Play();
    }

    public void PlayTextEventSound(AudioClip clip)
    {
        TextEventOneShotSoundSource.clip = clip;
        TextEventOneShotSoundSource.Play();
    }

    /// <summary>
    /// Plays on the current source at once without a crossfade; loop keeps its default, so the
    /// chosen clip repeats.
    /// </summary>
    public void PlayWinGameMusic()
    {
        if (PetsManager.IsPtakiOrSsaki)
        {
            PlayMusic(StaticTagFinder.GlobalSoundList.WinGamePreviewBuildClip, dontFadeInAndChangeAsap: true);
        }
        else
        {
            PlayMusic(StaticTagFinder.GlobalSoundList.WinGameClip, dontFadeInAndChangeAsap: true);
        }
    }

    public void PlayLoseGameMusic()
    {

    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Length -
    /// 1; an empty array throws at the index.
    /// </summary>
    public void PlayMusic(AudioClip[] audioClips, bool loop = true, bool loopFromSameArray = false, System.Action actionInteadOfLoop = null, bool dontFadeInAndChangeAsap = false)
    {
        _actualMusicArray = audioClips;
        PlayMusic(audioClips[Random.Range(0, audioClips.Length)], loop, loopFromSameArray, actionInteadOfLoop, dontFadeInAndChangeAsap);
    }

    /// <summary>
    /// Steps: cancel any pending loop or follow-up timer, optionally switch sources and restart the
    /// crossfade, assign and play the clip, then schedule the next step.
    /// </summary>
    public void PlayMusic(AudioClip audioClip, bool loop = true, bool loopFromSameArray = false, System.Action actionInteadOfLoop = null, bool dontFadeInAndChangeAsap = false)
    {
        // Stopping the old timer keeps the previous clip's loop or follow-up action from firing
        // later over the new music.
        if (_playingMusicCoroutine != null)
        {
            StopCoroutine(_playingMusicCoroutine);
            _playingMusicCoroutine = null;
        }
        // In direct mode the clip replaces the one on the current main source, and any crossfade
        // already running keeps working on the same pair.
        if (!dontFadeInAndChangeAsap)
        {
            SwitchCurrentMainMusicAudioSource();

            if (_fadingInOutCoroutine != null)
            {
                StopCoroutine(_fadingInOutCoroutine);
            }
            _fadingInOutCoroutine = StartCoroutine(FadeInFadeOutMusic());
        }

        _currentMainMusicAudioSource.clip = audioClip;
        _currentMainMusicAudioSource.Play();

        // With loop false and no action, nothing is scheduled; when the clip ends, Update's
        // restart of scene music takes over.
        if (loop)
        {
            _playingMusicCoroutine = StartCoroutine(LoopMusic(loopFromSameArray));
        }
        else if (actionInteadOfLoop != null)
        {
            _playingMusicCoroutine = StartCoroutine(ActionAfterMusicEnd(actionInteadOfLoop));
        }
    }
    /// <summary>
    /// The two roles always point at different sources. Example: with the flag true (main is the
    /// first source), one call makes the second source main and the first secondary.
    /// </summary>
    void SwitchCurrentMainMusicAudioSource()
    {
        _iSFirstMusicSourceCurrentTarget = !_iSFirstMusicSourceCurrentTarget;
        _currentMainMusicAudioSource = _iSFirstMusicSourceCurrentTarget ? MusicSoundSource : MusicSoundSource2;
        _currentSecondaryMusicAudioSource = !_iSFirstMusicSourceCurrentTarget ? MusicSoundSource : MusicSoundSource2;
    }

    /// <summary>
    /// Volume drops at 0.3 per second of waited time. At 60 fps a step is about 0.005, so a fade
    /// from 1 takes about 3.3 seconds.
    /// </summary>
    IEnumerator FadeOutCurrentMainMusicSource()
    {
        while (_currentMainMusicAudioSource.volume > 0.0001f)
        {
            float Delta = Time.deltaTime;
            // deltaTime is zero while the time scale is 0, so a 0.1 s step is used instead to keep
            // the fade moving during a pause; the wait is in real time for the same reason.
            if (Delta < 0.0001f)
            {
                Delta = 0.1f;
            }
            _currentMainMusicAudioSource.volume -= Mathf.Clamp(Delta * 0.3f, 0, 0.3f);
            yield return new WaitForSecondsRealtime(Delta);
        }
        // Pausing rather than stopping lets the fade-in resume the clip from the same position.
        _currentMainMusicAudioSource.Pause();
    }

    /// <summary>
    /// Unpauses the main source and raises its volume at 0.1 per second, so a fade from 0 to 1
    /// takes about 10 seconds.
    /// </summary>
    IEnumerator FadeInCurrentMainMusicSource()
    {
        _currentMainMusicAudioSource.UnPause();
        // The loop runs until volume is within 0.0001 of 1; AudioSource clamps volume at 1.
        while (1 - _currentMainMusicAudioSource.volume > 0.0001f)
        {
            float Delta = Time.deltaTime;
            if (Delta < 0.0001f)
            {
                Delta = 0.1f;
            }
            _currentMainMusicAudioSource.volume += Mathf.Clamp(Delta * 0.1f, 0, 0.1f);
            yield return new WaitForSecondsRealtime(Delta);
        }
    }

    /// <summary>
    /// Both sources change at 0.2 per second, so a full crossfade takes about 5 seconds, after
    /// which the outgoing source is stopped.
    /// </summary>
    IEnumerator FadeInFadeOutMusic()
    {
        // Volume never exceeds 1, so the first test always holds and the loop ends when the
        // outgoing source drops to 0.0001.
        while (_currentMainMusicAudioSource.volume - 1 < 0.0001f && _currentSecondaryMusicAudioSource.volume > 0.0001f)
        {

            float Delta = Time.deltaTime;
            if (Delta < 0.0001f)
            {
                Delta = 0.1f;
            }
            _currentMainMusicAudioSource.volume += Mathf.Clamp(Delta * 0.2f, 0, 0.2f);
            _currentSecondaryMusicAudioSource.volume -= Mathf.Clamp(Delta * 0.2f, 0, 0.2f);
            yield return new WaitForSecondsRealtime(Delta);
        }
        _currentSecondaryMusicAudioSource.Stop();
    }

    /// <summary>
    /// The wait uses real time, so neither the time scale nor a MuteAll pause delays the next
    /// track.
    /// </summary>
    IEnumerator LoopMusic(bool loopFromSameArray)
    {
        BuildDebug.LogError(" LOOP We are gonna wait to play another music for " + _currentMainMusicAudioSource.clip.length + " Time. time " + Time.time);
        yield return new WaitForSecondsRealtime(_currentMainMusicAudioSource.clip.length);
        BuildDebug.LogError("LOOP We have waited for  " + _currentMainMusicAudioSource.clip.length + " Time. time " + Time.time);

        if (loopFromSameArray)
        {
            // Calls PlayMusic again, which switches sources and crossfades, so each repeat starts
            // on the other source; the random pick may choose the same clip again.
            PlayMusic(_actualMusicArray[Random.Range(0, _actualMusicArray.Length)], loopFromSameArray: true);
        }
        else
        {
            // Default arguments keep looping the same clip.
            PlayMusic(_currentMainMusicAudioSource.clip);
        }
    }

    /// <summary>
    /// Runs the action once after the clip's length, unless a newer PlayMusic call stops this
    /// coroutine first.
    /// </summary>
    IEnumerator ActionAfterMusicEnd(System.Action action)
    {
        BuildDebug.LogError("LOOP We are gonna wait to play another music for " + _currentMainMusicAudioSource.clip.length + " Time. time " + Time.time);
        yield return new WaitForSecondsRealtime(_currentMainMusicAudioSource.clip.length);
        BuildDebug.LogError("LOOP We have waited for  " + _currentMainMusicAudioSource.clip.length + " Time. time " + Time.time);
        action();
    }

    public void SetMusicVolume(float volume)
    {
        _musicVolume = volume;
        // Zero maps to -80 dB; other values map to 20·log10(v) − 14. Example: 1 gives −14 dB and
        // 0.5 about −20.02 dB.
        var val = _musicVolume == 0 ? -80 : Mathf.Log10(_musicVolume) * 20 - 14;

        Debug.Log(string.Format("setting volume: {0}", _musicVolume));
        MainMixer.SetFloat(_musicGroup, val);
    }

    public void SetEffectsVolume(float volume)
    {
        _effectsVolume = volume;
        // Same mapping without the offset (0.5 gives about −6.02 dB), written to both the effects
        // and interface parameters.
        var val = _effectsVolume == 0 ? -80 : Mathf.Log10(_effectsVolume) * 20;
        MainMixer.SetFloat(_effectsGroup, val);
        MainMixer.SetFloat(_interfaceGroup, val);

        Debug.Log(string.Format("setting effects volume: {0}", _effectsVolume));
    }

    public void SetMasterVolume(float volume)
    {
        _masterVolume = volume;
        var val = _masterVolume == 0 ? -80 : Mathf.Log10(_masterVolume) * 20;

        MainMixer.SetFloat(_masterGrup, val);
        Debug.Log(string.Format("setting master volume: {0}", _masterVolume));
    }

    /// <summary>
    /// Compares array references, so a different array holding the same clips counts as different
    /// music.
    /// </summary>
    bool IsPlayingSameMusic(AudioClip[] audioClips)
    {
        return _actualMusicArray == audioClips;
    }

    /// <summary>
    /// Mutes the first interface source and both text-event sources, leaves the second interface
    /// source as it is, and fades the music out before pausing it instead of muting it.
    /// </summary>
    public void MuteAll()
    {
        InterfaceSoundSource.mute = true;

        if (_fadeOutMainMusicSourceCoroutine != null)
        {
            StopCoroutine(_fadeOutMainMusicSourceCoroutine);
        }
        _fadeOutMainMusicSourceCoroutine = StartCoroutine(FadeOutCurrentMainMusicSource());

        TextEventMusicSoundSource.mute = true;
        TextEventOneShotSoundSource.mute = true;
    }

    /// <summary>
    /// Clearing the fade-out handle lets Update restart music again; the fade-in then unpauses the
    /// main source and raises its volume.
    /// </summary>
    public void UnmuteAll()
    {
        InterfaceSoundSource.mute = false;

        if (_fadeOutMainMusicSourceCoroutine != null)
        {
            StopCoroutine(_fadeOutMainMusicSourceCoroutine);
            _fadeOutMainMusicSourceCoroutine = null;
        }
        if (_fadeInMainMusicSourceCoroutine != null)
        {
            StopCoroutine(_fadeInMainMusicSourceCoroutine);
        }
        _fadeInMainMusicSourceCoroutine = StartCoroutine(FadeInCurrentMainMusicSource());

        TextEventMusicSoundSource.mute = false;
        TextEventOneShotSoundSource.mute = false;
        // Restarts the one-shot source's current clip from its beginning.
        TextEventOneShotSoundSource.Play();
    }

    public void MuteTextEventsBackgroundMusic()
    {
        TextEventMusicSoundSource.mute = true;
    }

    public void UnmuteTextEventsBackgroundMusic()
    {
        TextEventMusicSoundSource.mute = false;
    }
    /// <summary>
    /// Mute leaves playback and volume changes running, so a crossfade continues silently.
    /// </summary>
    public void MuteBackgroundMusic()
    {
        _currentMainMusicAudioSource.mute = true;
        _currentSecondaryMusicAudioSource.mute = true;
    }

    public void UnmuteBackgroundMusic()
    {
        _currentMainMusicAudioSource.mute = false;
        _currentSecondaryMusicAudioSource.mute = false;
    }

}
