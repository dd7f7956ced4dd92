using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using PrineRel;

/// <summary>
/// Farm animal driven by the core loop. Each night it walks to its sleep point and stays there;
/// each morning it walks back out, advances the hunger day counter and may slow down or die.
/// Feeding resets the counter and allows one resource drop.
/// </summary>
public class AnimalAI : MonoBehaviour,
    IComparable<AnimalAI>
{
    #region Public variables

    public int AnimalId;
    public AnimalType Type;
    public Sprite Icon;

    /// <summary>
    /// How many food animal can eat
    /// </summary>
    public float HowManyFoodCanEat;

    /// <summary>
    /// How far animal can go
    /// </summary>
    public float HowFarAnimalCanGo = 100;

    /// <summary>
    /// How far animal await for reaching food item
    /// </summary>
    public float EatFoodDistance = 20;

    /// <summary>
    /// Can animal move or not
    /// </summary>
    [HideInInspector]
    public bool CanMove = true;

    /// <summary>
    /// Global animal blocking 
    /// </summary>
    public bool MovementBlocked;

    /// <summary>
    /// Feed level
    /// </summary>
    public float FeedLevel;

    /// <summary>
    /// Animal max feed level
    /// </summary>
    public const float MaxFeedLevel = 100;

    /// <summary>
    /// Food that animal can eat
    /// </summary>
    public int[] AvailableFoodIds;

    /// <summary>
    /// 3d model of animal
    /// </summary>
    public GameObject Model;

    /// <summary>
    /// For setting animation
    /// </summary>
    public MecanimController MecanimController;

    /// <summary>
    /// Starting position
    /// </summary>
    public Transform SpawnPoint;

    /// <summary>
    /// Sleep position
    /// </summary>
    public Transform SleepPoint;

    /// <summary>
    /// Navigation agent using for moving
    /// </summary>
    public NavMeshAgent NavmeshAgent;

    /// <summary>
    /// Maximum time before animal can give resource
    /// </summary>
    public float MaxTimeToGiveResource = 600;

    /// <summary>
    /// Minimum time before animal can give resource
    /// </summary>
    public float MinTimeToGiveResource = 10;

    /// <summary>
    /// Is animal alive
    /// </summary>
    public bool IsAlive { get; internal set; }

    /// <summary>
    /// Is animal feeded today or not
    /// </summary>
    public bool IsFeededToday { get; internal set; }

    /// <summary>
    /// Text status of feeding level
    /// </summary>
    public string FeedStatus
    {
        get
        {
            // The bands are checked from highest to lowest, so the first match wins. For example,
            // 60 gives Hungry and 35 gives HalfStarved. Full returns an empty string, so no status
            // is shown.
            if (FeedLevel >= _feedHungryLevel)
            {
                return string.Empty;
            }
            else if (FeedLevel >= _feedVeryHungryLevel)
            {
                return LanguageManager.Translate("StatisticHungry");
            }
            else if (FeedLevel >= FeedStarvingLevel)
            {
                return LanguageManager.Translate("StatisticHalfStarved");
            }

            return LanguageManager.Translate("StatisticStarving");
        }
    }

    /// <summary>
    /// Enum status of feeding level
    /// </summary>
    public AnimalFeedLevel AnimalFeedLevel
    {
        get
        {
            // Uses the same bands as FeedStatus, plus a Dead band for negative values. For
            // example, 40 gives VeryHungry, 10 gives Starving and -1 gives Dead.
            if (FeedLevel >= _feedHungryLevel)
            {
                //full
                return global::AnimalFeedLevel.Full;
            }
            else if (FeedLevel >= _feedVeryHungryLevel)
            {
                //hungry
                return global::AnimalFeedLevel.Hungry;
            }
            else if (FeedLevel >= FeedStarvingLevel)
            {
                //starving
                return global::AnimalFeedLevel.VeryHungry;
            }
            else if (FeedLevel >= 0)
            {
                return global::AnimalFeedLevel.Starving;
            }

            return global::AnimalFeedLevel.Dead;
        }
    }
    #endregion

    #region Private variables
    /// <summary>
    /// Raycast hit to find navmesh
    /// </summary>
    private const float _navmeshSampleToSearch = 100;

    /// <summary>
    /// How many days animal has not been eated
    /// </summary>
    private int _daysWithoutFeed;

    /// <summary>
    /// Animal can eat  and have that day
    /// </summary>
    private const int _feededToday = 0;

    /// <summary>
    /// After that many day, animal will start moving slower
    /// </summary>
    private const int _daysWhenWalkingSlows = 4;

    /// <summary>
    /// After that many days animal will die
    /// </summary>
    private const int _maxUnfeededDays = 6;

    /// <summary>
    /// Has animal already produced resource
    /// </summary>
    protected bool _giveResource;

    /// <summary>
    /// For how much animal can have not given resource
    /// </summary>
    protected float _notGivenResource;

    /// <summary>
    /// Time to give new resource
    /// </summary>
    protected float _timeToGiveResource;

    /// <summary>
    /// For how much time animal does not move
    /// </summary>
    private float _timeNotMoved;

    /// <summary>
    /// Time before animal start moving
    /// </summary>
    private float _haveToMove;

    /// <summary>
    /// Min time before moving
    /// </summary>
    private const int _minTimeToMove = 4;

    /// <summary>
    /// Max time before moving
    /// </summary>
    private const int _maxTimeToMove = 10;
    
    /// <summary>
    /// Actual speed
    /// </summary>
    private float _actualSpeed;

    /// <summary>
    /// Walking speed
    /// </summary>
    private const float _maxSpeed = 6f;

    /// <summary>
    /// Stop speed
    /// </summary>
    private const float _stopSpeed = 0f;

    /// <summary>
    /// Turning speed
    /// </summary>
    private const float _maxAngularSpeed = 100f;
    private const float _minAngularSpeed = 2f;
    private const float _speedDenominator = 1.5f;
    private const float _almostNotMoving = 0.1f;

    /// <summary>
    /// Is animal hungry or not
    /// </summary>
    private bool _hungry;

    /// <summary>
    /// FullFeed level
    /// </summary>
    private const float _feedFullLevel = 130;

    /// <summary>
    /// Hungry feed level
    /// </summary>
    private const float _feedHungryLevel = 80;

    /// <summary>
    /// VeryHungry feed level
    /// </summary>
    private const float _feedVeryHungryLevel = 50;

    /// <summary>
    /// Animal was starving
    /// </summary>
    public const float FeedStarvingLevel = 30;

    /// <summary>
    /// Have animal finded food
    /// </summary>
    private Vector3 _movingToPoint;

    /// <summary>
    /// Is animal moving to food
    /// </summary>
    private bool _moving;

    /// <summary>
    /// How much feed level decrease every minute
    /// </summary>
    private const float _feedChangePerMinute = 0.015f;

    /// <summary>
    /// When animal has low feed level
    /// </summary>
    private UiAnimalHungerIndicator _hungerIndicator;

    public AnimalObject AnimalObject;

    /// <summary>
    /// Counter which count days passed since animal was born
    /// </summary>
    public float AnimalProductDayCounter;

    /// <summary>
    /// Below that value animal need to eat food
    /// </summary>
    private float _animalNeedsFoodLevel = 70;
    #endregion

    private void Start()
    {
        OnStart();
    }

    protected void OnStart()
    {
        // Stores the agent speed before any hold or slowdown, so ReleaseAnimal has a value to
        // restore.
        _actualSpeed = NavmeshAgent.speed;

        // The same handler is registered for both new day and night. EveningHide decides what to
        // do from Castle.TimeOfDay.
        StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, EveningHide);
        StaticTagFinder.CoreLoop.RegisterNightAction(SafeActionPiorities.Normal, EveningHide);

        IsAlive = true;

        // A blocked animal skips its first wander, and its move and resource timers stay at zero.
        if (MovementBlocked == false)
        {
            GoToRandomPosition();
            ResetResourceTimers();
            ResetMoveTimers();
        }

        // Runs every game minute. OnDestroy must unregister it, or the core loop keeps calling
        // into a destroyed object.
        StaticTagFinder.CoreLoop.RegisterMinuteAction(DecreaseFeedLevel);

        // The indicator is parented to the shared UI holder, not to the animal, so OnDestroy has
        // to remove it explicitly.
        _hungerIndicator = Instantiate(
            UiManager.Instance.UiAnimalHungerIndicator, 
            GameObject.FindGameObjectWithTag(TagNames.UiCharactersProgressBarsHolder).transform);
        _hungerIndicator.Init(transform);
        UpdateHungerIndicator();
    }

    private void Update()
    {
        // While pathPending is true, remainingDistance is not yet valid. Checking it first avoids
        // a false Idle on the frame a path is requested.
        if (NavmeshAgent.pathPending == false && NavmeshAgent.remainingDistance <= NavmeshAgent.stoppingDistance)
        {
            MecanimController.RequestMovementState(CharacterStateType.Idle);
            MecanimController.RequestActivityState(CharacterStateType.Disarmed);
        }
        else
        {
            MecanimController.RequestMovementState(CharacterStateType.Walking);
            MecanimController.RequestActivityState(CharacterStateType.Disarmed);
        }

        AiLoop();
    }

    private void OnDestroy()
    {
        // These unregister calls must match the three registrations in OnStart.
        StaticTagFinder.CoreLoop.UnregisterNewDayAction(EveningHide);
        StaticTagFinder.CoreLoop.UnregisterNightAction(EveningHide);
        StaticTagFinder.CoreLoop.UnregisterMinuteAction(DecreaseFeedLevel);

        IsAlive = false;

        if (_hungerIndicator != null)
        {
            Destroy(_hungerIndicator.gameObject);
        }
    }

    /// <summary>
    /// Can selected food feed animal
    /// </summary>
    /// <param name="id">Food id</param>
    /// <returns>Is selected food good enough to feed animal</returns>
    public bool CanFeedWithFood(int id)
    {
        // Linear search over the allowed ids. An empty array means no food is accepted.
        for (int i = 0; i < AvailableFoodIds.Length; i++)
        {
            if (AvailableFoodIds[i] == id)
            {
                return true;
            }
        }
        return false;
    }

    public void KillAnimal()
    {
        Debug.Log("KillAnimal");
        // UnfeedAnimal counts animals currently flagged hungry. Decrement it only if this animal
        // was counted, so the total never drifts.
        if (_hungry == true)
        {
            StaticTagFinder.NewDaySpeechesGenerator.UnfeedAnimal -= 1;
            _hungry = false;
        }
        // Only the model is destroyed. This component and the agent stay alive, so movement is
        // stopped through CanMove.
        Destroy(Model);
        CanMove = false;
        MecanimController.RequestMovementState(CharacterStateType.Idle);
        MecanimController.RequestActivityState(CharacterStateType.Dead);
    }

    #region AiMovement and others
    protected virtual void AiLoop()
    {
        if (CanMove == true && MovementBlocked == false)
        {
            // Idle time builds up from frame time. Once it reaches the random delay, a new wander
            // target is picked and the timers restart.
            _timeNotMoved += Time.deltaTime;
            if (_timeNotMoved >= _haveToMove)
            {
                GoToRandomPosition();
                ResetMoveTimers();
            }
        }

        // _giveResource is set only by FeedEnd, so at most one SpawnItems call follows each
        // feeding.
        if (_giveResource)
        {
            _notGivenResource += Time.deltaTime;
            if (_notGivenResource >= _timeToGiveResource)
            {
                _giveResource = false;
                AnimalObject.SpawnItems();
                ResetResourceTimers();
            }
        }
    }

    private void GoToRandomPosition()
    {
        // Picks a point within HowFarAnimalCanGo of the spawn point (for example, up to 100 units
        // away), then snaps it to the nearest navmesh position within 100 units.
        var point = UnityEngine.Random.insideUnitSphere * HowFarAnimalCanGo;
        point = point + SpawnPoint.position;
        NavMesh.SamplePosition(point, out var hit, _navmeshSampleToSearch, NavMesh.AllAreas);
        if (NavmeshAgent != null)
        {
            NavmeshController.SetDestinationIfDifferent(hit.position, NavmeshAgent);
        }
    }

    private void ResetMoveTimers()
    {
        // The int overload of Random.Range excludes its maximum, so the delay is a whole number
        // from 4 to 9 seconds.
        _haveToMove = UnityEngine.Random.Range(_minTimeToMove, _maxTimeToMove);
        _timeNotMoved = 0;
    }

    protected void ResetResourceTimers()
    {
        // The float overload includes both ends, so the default delay falls anywhere from 10 to
        // 600 seconds.
        _timeToGiveResource = UnityEngine.Random.Range(MinTimeToGiveResource, MaxTimeToGiveResource);
        _notGivenResource = 0;
    }

    public void HoldAnimal()
    {
        CanMove = false;
        // Saves the current speed before zeroing it, so ReleaseAnimal restores the same pace.
        _actualSpeed = NavmeshAgent.speed;
        NavmeshAgent.speed = _stopSpeed;
    }

    public void ReleaseAnimal()
    {
        CanMove = true;
        NavmeshAgent.speed = _actualSpeed;
    }

    /// <summary>
    /// Animal hiding time - when night animal should hide inside castle and when day he should go in 3d
    /// while his food cannot eat
    /// </summary>
    private void EveningHide()
    {
        if (Castle.TimeOfDay == TimeOfDay.Day)
        {
            if (MovementBlocked == false)
            {
                NavMesh.SamplePosition(SpawnPoint.position, out var hit, _navmeshSampleToSearch, NavMesh.AllAreas);
                NavmeshController.SetDestinationIfDifferent(hit.position, NavmeshAgent);
            }
            NewFeedDay();
        }
        else if (Castle.TimeOfDay == TimeOfDay.Night)
        {
            if (MovementBlocked == false)
            {
                NavMesh.SamplePosition(SleepPoint.position, out var hit, _navmeshSampleToSearch, NavMesh.AllAreas);
                NavmeshController.SetDestinationIfDifferent(hit.position, NavmeshAgent);
            }
            CanMove = false;
        }
    }
    #endregion

    #region Feeding funcions
    public void FeedStart()
    {
        Debug.Log("FeedStart");
    }

    public void FeedBreak()
    {
        IsFeededToday = false;
    }

    public void FeedEnd()
    {
        ReleaseAnimal();
        // Feeding always restores full walking and turning speed, whatever slowdown came before,
        // and the next morning's slowdown starts again from full speed.
        NavmeshAgent.speed = _maxSpeed;
        _actualSpeed = _maxSpeed;
        NavmeshAgent.angularSpeed = _maxAngularSpeed;
        // Resets the hunger day counter to 0.
        _daysWithoutFeed = _feededToday;
        IsFeededToday = true;
        _giveResource = true;
    }

    private void NewFeedDay()
    {
        // Increases once per morning for every day without food.
        _daysWithoutFeed += 1;
        IsFeededToday = false;
        ReleaseAnimal();
        // Days 1 to 3: speed is divided by 1.5 each morning and the slowdowns compound. For
        // example, 6 becomes 4, then 2.67, then 1.78.
        if (_daysWithoutFeed > _feededToday && _daysWithoutFeed < _daysWhenWalkingSlows)
        {
            _actualSpeed = _actualSpeed / _speedDenominator;
            if (_hungry == true)
            {
                StaticTagFinder.NewDaySpeechesGenerator.UnfeedAnimal -= 1;
                _hungry = false;
            }
        }
        else if (_daysWithoutFeed > _daysWhenWalkingSlows && _daysWithoutFeed < _maxUnfeededDays)
        {
            if (_hungry == false)
            {
                StaticTagFinder.NewDaySpeechesGenerator.UnfeedAnimal += 1;
                _hungry = true;
            }
            _actualSpeed = _almostNotMoving;
            NavmeshAgent.angularSpeed = _minAngularSpeed;
        }
        else if (_daysWithoutFeed > _maxUnfeededDays)
        {
            if (_hungry == true)
            {
                StaticTagFinder.NewDaySpeechesGenerator.UnfeedAnimal -= 1;
                _hungry = false;
            }
            AnimalObject.KillAnimal(false);
            KillAnimal();
        }
        // Applied last, so the speed set by ReleaseAnimal above is replaced by the new hunger
        // speed.
        NavmeshAgent.speed = _actualSpeed;
    }

    private void DecreaseFeedLevel()
    {
    }

    public void UpdateHungerIndicator()
    {
        // The indicator is shown only when FeedLevel is below 30.
        _hungerIndicator.Show(FeedLevel < FeedStarvingLevel);
    }

    /// <summary>
    /// Move animal to find food
    /// </summary>
    /// <param name="foodPosition">Food position</param>
    /// <returns></returns>
    private IEnumerator CheckDistance(Vector3 foodPosition)
    {
        // Polls at NearFoodCheckDelay until the animal is within EatFoodDistance of the food, or
        // until _moving is cleared elsewhere.
        while (_moving == true)
        {
            yield return WaitConstants.NearFoodCheckDelay;

            //Check distance between animal and food position
            if (Tools.CalculateDistance(transform.position, foodPosition) < EatFoodDistance)
            {
                //Arrived
                _moving = false;
                break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Sorts by FeedLevel in ascending order, so the hungriest animal comes first.
    /// </summary>
    public int CompareTo(AnimalAI animal)
    {
        if (this == null || animal == null)
        {
            return 0;
        }

        return FeedLevel.CompareTo(animal.FeedLevel);
    }
}
