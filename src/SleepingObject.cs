/*
 * A bed or ground sleeping spot where one character at a time runs an endless Work, gaining
 * fatigue restoration and counted sleep time each tick until they can no longer sleep or are
 * interrupted. InitData must run before IsItBed is set, because the setter rewrites the icon paths
 * on the component data. BreakWork also clears every playable character's target that still points
 * here and refreshes the dormitory panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

#region Elvivia.Windows

using Elvivia.Windows;

#endregion

public class SleepingObject : InteractiveObjectBase
{
    private bool _isItBed;
    public bool SleepInPlace;
    public Transform Workplace;
    private Statistic _statistic;
    /// <summary>
    /// Hours of sleep after which the hourly roll in FinishOneTick always sets SleptEnoughHours.
    /// </summary>
    private const int HoursForHundredPercentHeal = 20;
    /// <summary>
    /// Read by SleepingManager.GetFreeSleepSpot to skip spots claimed for the night.
    /// </summary>
    public bool TakenInNightAction;
    private SleepComponentData _sleepComponentData;
    private DormitoryObject _dormitoryObject;
    private List<CharacterAction> _sentCharacters = new List<CharacterAction>();

    public bool IsItBed
    {
        get
        {
            return _isItBed;
        }
        set
        {
            _isItBed = value;
            SetButtonIcons();
        }
    }

    public override BuildingComponentDataBase ComponentData
    {
        get
        {
            return _sleepComponentData;
        }
    }

    public override Transform Transform
    {
        get
        {
            return transform;
        }
    }

    public bool Interacting
    {
        get
        {
            return _interacting;
        }
    }

    /// <summary>
    /// Picks the per-tick fatigue restoration for a bed or the ground; ground spots use their own
    /// transform as the work point. Spots with SleepInPlace are not registered with the visibility
    /// manager.
    /// </summary>
    void Start()
    {
        _workType = WorkType.Sleeping;

        if (SiegeEditorMainController.IsEditor) return;
        if(IsItBed)
        {
            _statistic = new Statistic(BaseStats.Fatigue, InteractiveConstants.FatigueOnTickRestoredInBed);
        }
        else
        {
            _statistic = new Statistic(BaseStats.Fatigue, InteractiveConstants.FatigueOnTickRestoredOnGround);
            WorkPoint = transform;
        }

        if (SleepInPlace == false)
        {
            if (StaticTagFinder.CharactersManager.IsInitialized)
            {
                RegisterToVisibilityManager();
            }
            else
            {
                StaticTagFinder.CharactersManager.OnCharactersInitialized += RegisterToVisibilityManager;
            }
        }
    }

    void OnDestroy()
    {
        if (SiegeEditorMainController.IsEditor) return;
    }

    void SetButtonIcons()
    {
        if(IsItBed)
        {
            _sleepComponentData.IconDefaultPath = "GUI_Icon_Bed";
            _sleepComponentData.IconHighlightedPath = "GUI_Icon_Bed_Highlighted";
            _sleepComponentData.IconPressedPath = "GUI_Icon_Bed_Pressed";
        }
        else
        {
            _sleepComponentData.IconDefaultPath = "GUI_Icon_Shelter";
            _sleepComponentData.IconHighlightedPath = "GUI_Icon_Shelter_Highlighted";
            _sleepComponentData.IconPressedPath = "GUI_Icon_Shelter_Pressed";
        }
    }

    /// <summary>
    /// Besides updating icons through IsItBed, switches the per-tick restoration to the bed rate,
    /// which Start otherwise sets only once.
    /// </summary>
    public void OnUpgradedToBed()
    {
        IsItBed = true;
        _statistic = new Statistic(BaseStats.Fatigue, InteractiveConstants.FatigueOnTickRestoredInBed);
    }

    public void SetDormitoryRef(DormitoryObject dormitoryObject)
    {
        _dormitoryObject = dormitoryObject;
    }

    #region IWork implementation

    /// <summary>
    /// Only the current sleeper is released; the target-clearing loop and the dormitory refresh
    /// below run for any caller.
    /// </summary>
    public override void BreakWork(CharacterAction characterAction)
    {
        if (_characterAction == characterAction)
        {
            characterAction.ActionNumberChoosen = 0;
            SetInteractionVisibilityState(true);
            _characterAction.Character.CallOnCharacterStateChanged();
            _interacting = false;

            if (characterAction.Character.Statistics.Fatigue < CharacterConstants.MediumLevel)
            {
                StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.NotFullFatigue, SpeechType.Information), characterAction.Character);
            }

            if (_dormitoryObject != null)
            {
                _characterAction.TargetInteractive = null;
            }
            _characterAction = null;
        }

        //For cases when player spams selected soldier instead of using dormitory button this loop must be called
        var playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < playableCharacters.Count; i++)
        {
            //cleared again in case if character changed sleeping spot and this one is still registered for him
            if (playableCharacters[i].Action.TargetInteractive == this)
            {
                playableCharacters[i].Action.TargetInteractive = null;
            }
        }

        if (_dormitoryObject != null)
        {
            //Dormitory button must be updated after breaking sleep
            _dormitoryObject.GetUiInteractionPanel().RefreshDormitoryButtons(_dormitoryObject);
        }
    }

    /// <summary>
    /// The normal end of the Work frees the spot without the speech, target clearing or dormitory
    /// refresh that BreakWork does.
    /// </summary>
    public override void FinishWork(CharacterAction characterAction)
    {
        if(characterAction != null)
        {
            characterAction.ActionNumberChoosen = 0;
        }
        _interacting = false;
    }

    /// <summary>
    /// A character that CantSleep here only speaks and gets false; otherwise the spot is claimed
    /// only if it is free, and the character's target is set to it.
    /// </summary>
    public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
    {
        if (characterAction.Character.CantSleep(IsItBed))
        {
            StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.FullFatigue, SpeechType.Information), characterAction.Character);
        }
        else if (!_interacting)
        {
            TryStopButtonGlow();
            _characterAction = characterAction;
            _interacting = true;
            _characterAction.TargetInteractive = this;
            Work work;
			// 15 matches the minutes added per tick in FinishOneTick; int.MaxValue ticks
			// mean sleep lasts until it is broken.
			work = new Work(WorkType, Progress, 15f, int.MaxValue, CharacterInterruptableActivityType.LieDown,
                infinityWork: false,
                showBar: true,
                showCounter: false,
                interruptable: false,
                showProgress: false,
                forceBlockMovement: false,
                characterEmotionActivityType: CharacterEmotionActivityType.NONE,
                speedMultiplier: 1f,
                enableSpeedUp: InteractiveData != null ? InteractiveData.EnableAcceleration : false
                );
            _characterAction.StartWork(work, CharacterStateType.Interruptable);
            SetInteractionVisibilityState(false);

            return true;
        }
        return false;
    }
    #endregion
    /// <summary>
    /// Takes work points from the building but keeps this spot's own transform, and applies icons
    /// for the current IsItBed value.
    /// </summary>
    public void InitData(SleepComponentData sleepCompData, Building building)
    {
        _sleepComponentData = sleepCompData;
        Building = building;
        _transform = transform;
        _workType = WorkType.Sleeping;
        WorkPoint = building.BuildingModel.GetSimpleWorkpoint;
        WorkPoints = building.BuildingModel.WorkPoints;
        SetButtonIcons();
    }

    /// <summary>
    /// Sends the given character without the CantSleep check that SendSelectedCharacterToWork
    /// makes, and ignores GoToWork's result.
    /// </summary>
    public void SendToSleep(Character character)
    {
        character.Action.GoToWork(transform, this);
    }

    public override bool SendSelectedCharacterToWork()
    {
        var character = StaticTagFinder.UnitsManager.SelectedCharacter;

        //Player should be able to cancel new action if there is no fatigue left
        character.Action.ActionNumberChoosen = 0;

        // Returns false without moving the character when it cannot sleep in this kind of spot.
        if (character.Action.Character.CantSleep(IsItBed))
        {
            StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.FullFatigue, SpeechType.Information), character);
            return false;
        }
        return StaticTagFinder.UnitsManager.SelectedCharacterAction.GoToWork(Transform, this);
    }

    /// <summary>
    /// Beds require the character within 10 units of the bed by CalculateDistance; ground spots
    /// accept any position.
    /// </summary>
    public override bool IsInDistanceToInteractive(Vector3 characterPosition, Vector3 desiredPosition)
    {
        if (_isItBed)
        {
            return PrineRel.Tools.CalculateDistance(transform.position, characterPosition) <= 10;
        }
        return true;
    }

    /// <summary>
    /// Each tick restores fatigue by _statistic and adds 15 minutes; reaching Castle.MinutesInHour
    /// counts one hour and resets the minutes to 0.
    /// </summary>
    public override void FinishOneTick(CharacterAction characterAction)
    {
        characterAction.Character.Statistics.ChangeCharacterBaseStat(_statistic, false, 1, false);

        characterAction.MinutesSleeptToday += 15;
        if (characterAction.MinutesSleeptToday >= Castle.MinutesInHour)
        {
            characterAction.HoursSleptToday++;
            characterAction.MinutesSleeptToday = 0;

            // Integer math: after 5 hours this is 25, which beats Random.Range(0, 100), a value
            // from 0 to 99, only on 0 to 24, a 25% chance; at 20 hours it is 100 and always
            // passes.
            var percentOfFinishedTask = (100 * characterAction.HoursSleptToday) / HoursForHundredPercentHeal;
            if (percentOfFinishedTask > UnityEngine.Random.Range(0, 100))
            {
                characterAction.Character.SleptEnoughHours = true;
            }
        }
        characterAction.Character.CallOnCharacterStateChanged();

        // Ends the sleep through the parameterless BreakWork once the character can no longer
        // sleep.
        if (characterAction.Character.CantSleep(IsItBed))
        {
            BreakWork();
            StaticTagFinder.SpeechManager.SpeakIfCan(new SpeechInfo(Situation.FullFatigue, SpeechType.Information), characterAction.Character);
        }
    }
}
