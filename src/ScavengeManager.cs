/*
 * Runs the night scavenge, in which one character leaves the castle. StartScavenge sets up the map
 * button, weather, fog-of-war mask, the character's behaviour, tasks and time scale, and raises
 * the start events. While the scavenge runs, a scavenge-minute action latches time-of-day flags
 * once per night and raises their events. StopScavenge, on a normal return or after a death
 * animation, fades the screen and then calls SetClockAndStartNewDay. That sets the clock to the
 * day start, returns the character, switches to castle mode and runs the new-day actions.
 * ScavengerCharacter and _scavengeStartedThisDay are the shared state that ties the start and end
 * paths together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScavengeManager : MonoBehaviour
{
    public event System.Action<bool> OnScavengeStartedOrEnded;
    public event System.Action<Character, bool> OnScavengeStartedOrEndedWithCharacter;
    public event System.Action OnScavengeStarted;
    public event System.Action OnScavengeEnded;
    public event System.Action OnScavengeAlertLevelSafeHourPassed;
    public event System.Action OnScavengeHourPassed;
    public event System.Action OnScavengeMorningHourPassed;

    public List<Character> GainedCharacters = new List<Character>();
    /// <summary>
    /// Set at scavenge start and cleared, with the two wound flags below, when night choices begin.
    /// It therefore describes the latest scavenge until the next night's choices.
    /// </summary>
    public Character LastScavengerCharacter { get; private set; }
    public bool GotWoundsLastScavenge { get; private set; } = false;
    public bool GotHealthLossLastScavenge { get; private set; } = false;
    public bool ScavengeAlertLevelSafeHourPassed { get; private set; } = false;
    public bool ScavengeHourPassed { get; private set; } = false;
    public bool ScavengeMorningHourPassed { get; private set; } = false;
    public bool ScavengeStopSunTimePassed { get; private set; } = false;
    public bool ScavengeExceededTimePassed { get; private set; } = false;
    public bool ScavengeFightStarted { get; private set; } = false;
    public Character LastDeadCharacter { get; private set; }
    public Button ScavengeBackButton;
    public GameObject ScavengeButtonGlow;
    public Sprite CharacterSentPressed;
    public Sprite CharacterSentDefault;
    public Texture2D NormalMask;
    public Texture2D BlackMask;
    public Character ScavengerCharacter;
    public static readonly Vector3 ScavengeLimboPos = new Vector3(2278f, 400.5f, 2030f);
    private const int _minutesToGetToCastle = 15;

    private bool characterSentToCastle_;
    private bool _isScavengeModeOn;
    private List<ScavengeSpawner> _scavengeSpawners = new List<ScavengeSpawner>();
    /// <summary>
    /// Set by StartScavenge and consumed by TryGetBackCharacterFromScavenge, so the return is
    /// attempted once per scavenge. EndScavenge also reads it to gate the combat achievement.
    /// </summary>
    private bool _scavengeStartedThisDay = false;

    private float _scavengeShouldEndNormalizedTime;
    private int _guardsKilledThisNight = 0;

    private UiNotificationButton _uiMorningEventButton;
    private UnityEngine.UI.SpriteState _scavengeBackButtonBaseSpriteState;
    /// <summary>
    /// Set only by the death path of StopScavenge. SetScavengeEnd hides this character and clears
    /// the field, and EndScavenge reads it to withhold the combat achievement.
    /// </summary>
    private Character _characterDiedOnScavenge;

    public bool CharacterSentToCastle
    {
        get { return characterSentToCastle_; }
        // Every assignment updates the back button's sprites first, including the reset to false
        // in StopScavenge.
        set
        {
            SetScavengeButton(value);
            characterSentToCastle_ = value;
        }
    }

    public bool IsScavengeModeOn
    {
        get
        {
            return _isScavengeModeOn;
        }

        // The back button's visibility follows this flag on every assignment.
        private set
        {
            _isScavengeModeOn = value;
            ScavengeBackButton.gameObject.SetActive(_isScavengeModeOn);
        }
    }

    private void Start()
    {
        // The button's original sprite state is cached here so SetScavengeButton can restore it
        // after the "sent" look.
        _scavengeBackButtonBaseSpriteState = ScavengeBackButton.spriteState;
        ScavengeBackButton.onClick.AddListener(() =>
        {
            SendCharacterBack();
        });

        StaticTagFinder.CoreLoop.RegisterMinuteAction(TryGetBackCharacterFromScavenge);
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, SetNextUnitIfScavengerDied);
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge, false, SetScavengeEnd);
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.Scavenge, false, DeleteMorningEventButton);
        StaticTagFinder.GameModeManager.RegisterGameModeChangedAction(GameMode.NightChoices, true, OnNightChoicesStarted);
        StaticTagFinder.CoreLoop.RegisterNightAction(SafeActionPiorities.VeryHigh, ResetScavengeHourPassedFlags);
        StaticTagFinder.CoreLoop.RegisterScavengeMinuteAction(CheckForPassedTimesAndTriggerEffects);
    }

    private void DeleteMorningEventButton()
    {
        // While a scavenge text event is showing, the morning notification is kept.
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.ScavengeTextEvent))
        {
            return;
        }

        if (_uiMorningEventButton != null)
        {
            StaticTagFinder.UiNotificationsManager.DeleteUiNotificationButton(_uiMorningEventButton);
            _uiMorningEventButton = null;
        }
    }

    /// <summary>
    /// Registered as a very-high-priority night action, so every night starts with all flags
    /// cleared and each time-of-day event can fire once again.
    /// </summary>
    private void ResetScavengeHourPassedFlags()
    {
        ScavengeAlertLevelSafeHourPassed = false;
        ScavengeMorningHourPassed = false;
        ScavengeHourPassed = false;
        ScavengeStopSunTimePassed = false;
        ScavengeExceededTimePassed = false;
        ScavengeFightStarted = false;
    }

    /// <summary>
    /// Only runs before NightStartHour; each flag latches the first minute its threshold is met, so
    /// each event fires at most once per night. The morning flag needs both the hour and the minute
    /// to reach their thresholds in the same check.
    /// </summary>
    public void CheckForPassedTimesAndTriggerEffects()
    {
        if (Castle.Hour < OtherConstants.NightStartHour)
        {
            if (!ScavengeHourPassed && Castle.Hour >= OtherConstants.DayStartHour)
            {
                ScavengeHourPassed = true;
                TriggerOnScavengeHourPassed();
            }

            if (!ScavengeMorningHourPassed && Castle.Hour >= OtherConstants.ScavengeMorningStartHour && Castle.Minute >= OtherConstants.ScavengeMorningStartMinutes)
            {
                ScavengeMorningHourPassed = true;
                StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.ScavengeBackToCastle);
                OnScavengeMorningStarted();
            }

            if (!ScavengeStopSunTimePassed && Castle.Hour >= OtherConstants.ScavengeStopSunHour)
            {
                // This flag is only set; no event is raised for it.
                ScavengeStopSunTimePassed = true;
            }

            if (!ScavengeExceededTimePassed && Castle.Hour >= OtherConstants.ScavengeExceededHour)
            {
                ScavengeExceededTimePassed = true;
                TriggerOnScavengeExceededTimePassed();
            }

            if (!ScavengeAlertLevelSafeHourPassed && Castle.Hour >= OtherConstants.ScavengeAlertLevelSafeHour)
            {
                ScavengeAlertLevelSafeHourPassed = true;
                TriggerOnScavengeAlertLevelSafePassed();
            }
        }
    }

    public void OnScavengeFightStarted()
    {
        ScavengeFightStarted = true;
    }

    public void TryTriggerKilledEnemyAchievement()
    {
        // The counter is reset to 0 at both start and stop, so the third kill within one scavenge
        // grants the three-guard achievement. Every later kill requests it again.
        _guardsKilledThisNight++;

        StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_KILL_ENEMY_GUARD);

        if (_guardsKilledThisNight >= 3)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_KILL_3_ENEMY_GUARDS);
        }
    }

    private void OnNightChoicesStarted()
    {
        LastScavengerCharacter = null;
        GotWoundsLastScavenge = false;
        GotHealthLossLastScavenge = false;
    }

    private void TriggerOnScavengeExceededTimePassed()
    {
        // Runs at most once per night through the ScavengeExceededTimePassed latch; with no
        // scavenger it does nothing.
        Character character = StaticTagFinder.ScavengeManager.ScavengerCharacter;

        if (character != null)
        {
            Statistic bsc = BaseStatisticChange.ScavengeExceededTimeStatChange;
            character.Statistics.ChangeCharacterBaseStat(bsc);
        }
    }

    private void OnScavengeMorningStarted()
    {
        Character character = StaticTagFinder.ScavengeManager.ScavengerCharacter;
        if (character != null)
        {
            // The button is kept so DeleteMorningEventButton can remove it when scavenge mode
            // ends.
            _uiMorningEventButton = StaticTagFinder.UiNotificationsManager.TryAddNewNotification(NotificationType.ScavengeStartMorning, character.transform, character);
        }
        GameSettingsManager.SetShadowsSettings(true);
        if (OnScavengeMorningHourPassed != null)
        {
            OnScavengeMorningHourPassed();
        }
    }

    private void TriggerOnScavengeAlertLevelSafePassed()
    {
        if (OnScavengeAlertLevelSafeHourPassed != null)
        {
            OnScavengeAlertLevelSafeHourPassed();
        }
    }

    private void TriggerOnScavengeHourPassed()
    {
        if (OnScavengeHourPassed != null)
        {
            OnScavengeHourPassed();
        }
    }

    /// <summary>
    /// The mode flag, start-of-day marker, kill counter and ScavengerCharacter are set even for a
    /// null character; the rest of the setup runs only with a character. ScavengerCharacter must be
    /// assigned before SetFogOfWarAndCharacterHighlight, which uses it to decide whose fog and
    /// highlight stay on.
    /// </summary>
    public void StartScavenge(Character character, bool teleportCharacter = true)
    {
        Debug.Log("[WEATHER] Changing to clear sky weather on scavenge started");

        UiManager.Instance.UiMap.UiMapButton.gameObject.SetActive(true);
        StaticTagFinder.WindowsManager.UiWindowBastion.TrySetBastionButtonActive(false);
        StaticTagFinder.WeatherManager.ChangeWeather(WeatherState.ClearSky);

        _guardsKilledThisNight = 0;
        // Holds the normalized time of DayStartHour on the current day.
        _scavengeShouldEndNormalizedTime = Castle.TimeToNormalizedTime(Castle.Day, OtherConstants.DayStartHour, 0);
        _scavengeStartedThisDay = true;
        IsScavengeModeOn = true;
        ScavengerCharacter = character;
        LastScavengerCharacter = character;

        if (character != null)
        {
            ScavengeBackButton.gameObject.SetActive(true);

            character.IsScavenging = true;

            // 0. teleport character
            if (teleportCharacter)
            {
                TeleportCharacter(character);
            }

            // 1. make the NPC behave like a player controlled character
            character.Action.TryChangeActivityType();
            // 2. set smaller sight range
            character.CharacterSightRange.ChangeSightRangeOnScavengeStarted();

            TriggerScavengeEvents(true);
            character.Equipment.Backpack.CallOnInventoryStateChanged();
            ScavengerCharacter.CharacterGoesInOutCastle(false);
            ScavengerCharacter.Action.Select();
            SetFogOfWarAndCharacterHighlight(start: true);
            // Refreshes every playable character's state, and because ScavengerCharacter is now
            // set, it also asks UnitsManager to select the next unit.
            SetNextUnitIfScavengerDied();
            // task part
            StaticTagFinder.AlertManager.OnScavengeStarted();
            StaticTagFinder.TodoManager.RegisterScavengerBackpackChangedAction(character.Equipment.Backpack);
            StaticTagFinder.TodoManager.TryActivateOrDeactivateTaskContainingItemOwned(character.Equipment.Backpack);
            character.Equipment.EquipTheBestItem();
            // Computed once at start: a character with any statistic at a critical level cannot
            // run for the whole scavenge.
            character.Action.CanRunAtScavenge = !character.Statistics.IsAnyStatisticOnCriticalLevel();
            StartCoroutine(DelayedTutorial());
            // Change time scale
            TimeController.SetTimeScaleOnScavengeStarted();
        }
    }

    public void OnHealthLossThisScavenge()
    {
        GotHealthLossLastScavenge = true;
    }

    public void OnHitPointsLossThisScavenge()
    {
        GotWoundsLastScavenge = true;
    }

    private IEnumerator DelayedTutorial()
    {
        // WaitForSeconds counts scaled time, so this delay stretches or shrinks with the scavenge
        // time scale.
        yield return new WaitForSeconds(3f);
        StaticTagFinder.TutorialsManager.ShowTutorial(TutorialContext.Scavenge);
    }

    public void SetScavengeEnd()
    {
        // During a text event the end-of-scavenge cleanup is skipped.
        if (StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.ScavengeTextEvent))
        {
            return;
        }

        TrySetDeadCharacterOnScavengeEnd();
        SetFogOfWarAndCharacterHighlight(start: false);
        SetNextUnitIfScavengerDied();
    }

    private void StartScavengeOnCharactersLoaded()
    {
        // Unsubscribes itself first, so the handler starts the scavenge only once, even if the HUD
        // initializes again.
        UiManager.Instance.UiCharacterPanel.OnCharacterHudInitialized -= StartScavengeOnCharactersLoaded;
        StaticTagFinder.GameModeManager.ChangeGameMode(GameMode.Scavenge);
        StartScavenge(ScavengerCharacter);
    }

    private void ReturnCharacter(Character character)
    {
        // Dead or null characters are not moved back; TryGetBackCharacterFromScavenge still clears
        // the start marker for them.
        if (character != null && character.IsAlive)
        {
            Debug.LogFormat("Return character: {0}, time: {1}:{2}", character.NameTag, Castle.Hour, Castle.Minute);
            // The agent is enabled before Warp, because Warp needs an active NavMeshAgent to place
            // the character on the navmesh.
            character.Action.NavMeshAgent.enabled = true;
            character.Action.NavMeshAgent.Warp(LoadingManager.Constants.BackFromScavenge.ToVector3());
            character.Action.BreakWork();
            character.Action.Select();
            character.CharacterGoesInOutCastle(true);
            // Backpack items go to the common inventory on return; EndScavenge logs the backpack
            // before this runs.
            character.Equipment.MoveItemsToCommonInventory();
            character.IsScavenging = false;
            character.CallOnCharacterStateChanged();

            // Only the current scavenger has its followers cleared and the ScavengerCharacter
            // reference dropped.
            if (character == ScavengerCharacter)
            {
                ScavengerCharacter.CharacterDie.Followers.Clear();
                ScavengerCharacter = null;
            }
        }
    }

    private void TrySetDeadCharacterOnScavengeEnd()
    {
        if (_characterDiedOnScavenge != null)
        {
            _characterDiedOnScavenge.Action.SetCharacterInvisible();
            _characterDiedOnScavenge = null;
        }
    }

    public void StopScavenge(Character character, bool startCharacterDieSequence = false)
    {
        // Both paths reset the kill counter and return the back button to its default look.
        _guardsKilledThisNight = 0;
        CharacterSentToCastle = false;

        Debug.Log("[Scavege] Scavenge ended.");

        character.Action.BreakWork();
        // The death path records the dead character and notifies the aggro controller.
        // OnScavengeEnds is deferred until the die animation delay has passed, while a normal stop
        // freezes time at once.
        if (startCharacterDieSequence)
        {
            _characterDiedOnScavenge = character;
            LastDeadCharacter = _characterDiedOnScavenge;
            StaticTagFinder.ScavengeAggroController.CharacterDied();
            StartCoroutine(OnCharacterDieAnimationEnds(character));
        }
        else
        {
            TimeController.StopTime();
            OnScavengeEnds(character, false);
        }
    }

    private IEnumerator OnCharacterDieAnimationEnds(Character character)
    {
        yield return WaitConstants.CharacterDieAnimationDelay;
        OnScavengeEnds(character, true);
    }

    private void OnScavengeEnds(Character character, bool isAfterDeath)
    {
        StaticTagFinder.TodoManager.UnregisterScavengerBackpackChangedAction(character.Equipment.Backpack);

        // The third argument runs after the fade completes: the death pile is created first, and
        // only then does the clock jump to the new day.
        StaticTagFinder.FadeController.InitFade(StaticTagFinder.FadeController.ScavengeEnd, null, () => 
        {
            if(isAfterDeath)
            {
                TryGeneratePileAfterFadeIn(character);
            }
            SetClockAndStartNewDay();
        });
    }

    private void TryGeneratePileAfterFadeIn(Character character)
    {
        Inventory inventory = character.Equipment.Backpack;
        // An empty backpack produces no pile. Otherwise the pile is created unregistered, filled
        // with the items and only then registered with the save system.
        if (inventory.HasAnyItem())
        {
            PileBaseData pileData = character.GetCharacterPileBaseData;
            PileObject pileObject = StaticTagFinder.IODatabase.InstantiatePile(pileData, needToRegister: false, pileType: PileType.PlayerBody);
            pileObject.SetTagOwnerText(character.NameTag);
            StaticTagFinder.InventoryManager.MoveAllItemsFromInventoryToInventory(inventory, pileObject.Inventory);
            StaticTagFinder.IODatabase.RegisterPileToSaveSystem(pileObject);
        }
    }

    private void SetClockAndStartNewDay()
    {
        // Passes true, so ending a scavenge never triggers the extra next-unit selection.
        SetClockAndStartNewDay(true);
    }

    /// <summary>
    /// If a character has not been sent to a scavenge - next hero should be selected
    /// </summary>
    public void SetClockAndStartNewDay(bool sentCharacterToScavenge)
    {
        // The clock is set to DayStartHour:00 before EndScavenge. The scavenge cleanup and the
        // new-day actions that follow therefore see the new morning time.
        Castle.Hour = OtherConstants.DayStartHour;
        Castle.Minute = 0;
        EndScavenge();

        // When no one was sent out, this call selects the next hero; the scavenge end path skips
        // it.
        if(!sentCharacterToScavenge)
        {
            StaticTagFinder.UnitsManager.SelectNextUnit();
        }

        StaticTagFinder.TodoManager.RemoveEndPhaseTasks();
        StaticTagFinder.GameModeManager.ChangeGameMode(GameMode.Castle);
        StaticTagFinder.CoreLoop.StartNewDayAndCallNewDayActions();
    }

    /// <summary>
    /// Freezes time and clears notifications, then awards the combat achievement only for a
    /// scavenge started this day that had a fight and no death. The backpack is logged before
    /// TryGetBackCharacterFromScavenge moves its items to the common inventory. The mode is
    /// switched off and the end events are raised last.
    /// </summary>
    private void EndScavenge()
    {
        TimeController.StopTime();
        StaticTagFinder.UiNotificationsManager.ClearAllNotifications();

        if (_scavengeStartedThisDay && _characterDiedOnScavenge == null && ScavengeFightStarted)
        {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_SCAVENGE_COMBAT);
        }

        if (ScavengerCharacter != null)
        {
            StaticTagFinder.BuildingController.AddBackpackLogOnEndScavenge(Castle.Day, ScavengerCharacter.Equipment.Backpack);
        }
        else
        {
            StaticTagFinder.BuildingController.AddBackpackLogOnEndScavenge(Castle.Day, null);
        }

        TryGetBackCharacterFromScavenge();

        ScavengeBackButton.gameObject.SetActive(false);
        IsScavengeModeOn = false;

        TriggerScavengeEvents(false);
    }

    /// <summary>
    /// On start, highlight and fog-of-war targets are turned off for every playable character
    /// except the scavenger, and the black mask is used. On end, all of them are re-enabled and the
    /// normal mask is restored.
    /// </summary>
    private void SetFogOfWarAndCharacterHighlight(bool start)
    {
        Texture2D mask = null;
        if (start)
        {
            List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
            for (int i = 0; i < characters.Count; i++)
            {
                Character c = characters[i];
                if (c != ScavengerCharacter)
                {
                    c.HighlighterReference.enabled = !start; //- dont highlight because highlight breaks carrying moved items
                    c.FowTarget.enabled = !start;
                }
            }
            mask = BlackMask;
        }
        else
        {
            List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
            for (int i = 0; i < characters.Count; i++)
            {
                Character c = characters[i];
                c.HighlighterReference.enabled = !start;
                c.FowTarget.enabled = !start;
            }
            mask = NormalMask;
        }

        StaticTagFinder.FowManager.SwapMasks(mask);
    }

    /// <summary>
    /// Heads the scavenger for the nearest spawner and sprints. The spawner's return value becomes
    /// CharacterSentToCastle, which also switches the button sprite.
    /// </summary>
    private void SendCharacterBack()
    {
        ScavengerCharacter.Action.BreakWork();
        ScavengeSpawner closestSpawner = GetClosestScavengeSpawner(ScavengerCharacter);
        CharacterSentToCastle = closestSpawner.SendSelectedCharacterToWork();
        ScavengerCharacter.Action.ForceSprint();
    }

    private void SetScavengeButton(bool characterSentToCastle)
    {
        // Every button state uses the pressed sprite, so the button stays looking pressed while
        // the character walks back.
        if (characterSentToCastle)
        {
            UnityEngine.UI.SpriteState sprite = new UnityEngine.UI.SpriteState
            {
                pressedSprite = CharacterSentPressed,
                disabledSprite = CharacterSentPressed,
                highlightedSprite = CharacterSentPressed
            };

            ScavengeBackButton.image.sprite = CharacterSentPressed;
            ScavengeBackButton.spriteState = sprite;
        }
        else
        {
            ScavengeBackButton.image.sprite = CharacterSentDefault;
            ScavengeBackButton.spriteState = _scavengeBackButtonBaseSpriteState;
        }

        ScavengeButtonGlow.SetActive(characterSentToCastle);
    }

    /// <summary>
    /// Refreshes the state of every playable character; it also selects the next unit whenever a
    /// scavenger is still assigned.
    /// </summary>
    private void SetNextUnitIfScavengerDied()
    {
        List<Character> characters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < characters.Count; i++)
        {
            characters[i].CallOnCharacterStateChanged();
        }

        if (ScavengerCharacter != null)
        {
            ScavengerCharacter.CallOnCharacterStateChanged();
            StaticTagFinder.UnitsManager.SelectNextUnit();
        }
    }

    private void TriggerScavengeEvents(bool scavengeStarted)
    {
        // The audio listener is moved on the selected unit before any subscriber runs. The
        // combined events fire next, followed by the start-only or end-only event.
        StaticTagFinder.UnitsManager.AddOrRemoveAudioListenerToSelectedUnit(scavengeStarted);
        if (OnScavengeStartedOrEnded != null)
        {
            OnScavengeStartedOrEnded(scavengeStarted);
        }
        if (OnScavengeStartedOrEndedWithCharacter != null)
        {
            OnScavengeStartedOrEndedWithCharacter(ScavengerCharacter, scavengeStarted);
        }

        if(scavengeStarted && OnScavengeStarted != null)
        {
            OnScavengeStarted();
        }
        else if (!scavengeStarted && OnScavengeEnded != null)
        {
            OnScavengeEnded();
        }
    }
    
    /// <summary>
    /// Drops the current path, warps to the spawn point selected in the night choices window, then
    /// sets the destination to the new position so the agent stays in place.
    /// </summary>
    public void TeleportCharacter(Character character)
    {
        character.Action.NavMeshAgent.ResetPath();
        character.Action.NavMeshAgent.Warp(StaticTagFinder.WindowsManager.UiWindowNightChoices.GetSelectedScavengeSpawnPoint());
        NavmeshController.SetDestinationIfDifferent(character.transform.position, character.Action.NavMeshAgent);
        character.Action.BreakWork();
    }

    private void TeleportCharacterUnderGround(Character character)  // Obsolete, not used now
    {
        character.Action.NavMeshAgent.enabled = false;
        character.Transform.position = new Vector3(character.Transform.position.x, 0f, character.Transform.position.z);
        character.Action.BreakWork();
    }

    private void TryGetBackCharacterFromScavenge()
    {
        // The start marker is cleared whether or not the character could be returned, so a dead or
        // missing scavenger is not retried.
        if (_scavengeStartedThisDay)
        {
            Debug.Log("TryGetBackCharacterFromScavenge " + _scavengeStartedThisDay + " ExploringCharacter " + (ScavengerCharacter != null ? (object)ScavengerCharacter.NameTag : "null") + " GainedCharacters.Count " + GainedCharacters.Count);

            TryReturnCharacter(ScavengerCharacter);
            _scavengeStartedThisDay = false;
        }
    }

    private bool TryReturnCharacter(Character character)
    {
        if (character != null && character.IsAlive)
        {
            ReturnCharacter(character);
            return true;
        }

        return false;
    }

    public void RegisterScavengeSpawner(ScavengeSpawner spawner)
    {
        if(!_scavengeSpawners.Contains(spawner))
        {
            _scavengeSpawners.Add(spawner);
        }
    }
    
    public List<ScavengeSpawner> GetScavengeSpawners()
    {
        // Returns the internal list itself, not a copy.
        return _scavengeSpawners;
    }
    
    /// <summary>
    /// Returns the nearest spawner by squared distance, skipping blocked spawners after the first
    /// entry. A blocked first entry is replaced by the first unblocked later spawner, whatever its
    /// distance. With a single spawner, or when all are blocked, the first entry is returned as is.
    /// For example, with distances 9 (blocked), 25 and 16, 25 replaces the blocked entry and then
    /// 16 wins.
    /// </summary>
    public ScavengeSpawner GetClosestScavengeSpawner(Character character)
    {
        if(_scavengeSpawners.Count == 0)
        {
            Debug.LogError("Can't find scavenge spawner");
            return null;
        }

        ScavengeSpawner closestSpawner = _scavengeSpawners[0];

        if (_scavengeSpawners.Count == 1)
        {
            return closestSpawner;
        }

        float sqrdDistance = (closestSpawner.SimpleTransform.position - character.transform.position).sqrMagnitude;
        for (int i = 1; i < _scavengeSpawners.Count; i++)
        {
            ScavengeSpawner spawner = _scavengeSpawners[i];

            if (spawner.IsBlockedOrIsPtakiAndPtakiBlocked)
            {
                continue;
            }

            float cur = (spawner.SimpleTransform.position - character.transform.position).sqrMagnitude;
            if (cur < sqrdDistance || closestSpawner.IsBlockedOrIsPtakiAndPtakiBlocked)
            {
                closestSpawner = spawner;
                sqrdDistance = cur;
            }
        }

        return closestSpawner;
    }
}
