/*
 * Runs registered objects on shared schedules from one MonoBehaviour. The schedules are every
 * frame, every physics step, after every frame, every fourth frame, one of three frame groups
 * taken in turn, or fixed time intervals from 0.15 seconds to one hour. A caller registers with a
 * tick type and keeps the returned slot index, then passes it back to SafeUnregister, which clears
 * the slot and queues the index for reuse. The Unity callbacks walk each slot array, skip empty
 * slots and log exceptions per object. Update also drains a one-off load queue and fires
 * time-ordered custom waits once their end time has passed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;

public class LoadBalancer : MonoBehaviour
{
    /// <summary>
    /// For each tick type, the lowest slot index not yet handed out. RegisterToLoadBalancer reads
    /// it only when that type's free-index queue is empty, then adds one. So it also counts how
    /// many slots of that type have ever been used, and it never goes down.
    /// </summary>
    private Dictionary<LoadBalancerTickType, int> _nextFreeIndex = new Dictionary<LoadBalancerTickType, int>()
    {
        {LoadBalancerTickType.UpdateTick, 0},
        {LoadBalancerTickType.FixedUpdateTick, 0},
        {LoadBalancerTickType.LateUpdateTick, 0},
        {LoadBalancerTickType.TickEveryFourthFrame, 0},
        {LoadBalancerTickType.TickOncePerSecond, 0},
        {LoadBalancerTickType.TickOncePerTwoSeconds, 0},
        {LoadBalancerTickType.TickOncePerTenSeconds, 0},
        {LoadBalancerTickType.TickOncePerThirtySeconds, 0},
        {LoadBalancerTickType.TickOncePerZeroFifteen, 0},
        {LoadBalancerTickType.TickOncePerZeroTwentyFive, 0},
        {LoadBalancerTickType.TickOncePerMinute, 0},
        {LoadBalancerTickType.TickOncePerFifteenMinutes, 0},
        {LoadBalancerTickType.TickOncePerHour, 0},
        {LoadBalancerTickType.UpdateTickRandomZero, 0},
        {LoadBalancerTickType.UpdateTickRandomOne, 0},
        {LoadBalancerTickType.UpdateTickRandomTwo, 0},
    };

    /// <summary>
    /// For each tick type, slot indexes released by UnRegisterFromLoadBalancer, reused first in,
    /// first out before any fresh index is taken. A tick type used for registration must have an
    /// entry here, in _nextFreeIndex and in _arrayLength. Otherwise the dictionary lookup throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<LoadBalancerTickType, Queue<int>> _freeIndexes = new Dictionary<LoadBalancerTickType, Queue<int>>()
    {
        {LoadBalancerTickType.UpdateTick, new Queue<int>()},
        {LoadBalancerTickType.FixedUpdateTick, new Queue<int>()},
        {LoadBalancerTickType.LateUpdateTick, new Queue<int>()},
        {LoadBalancerTickType.TickEveryFourthFrame, new Queue<int>()},
        {LoadBalancerTickType.TickOncePerSecond, new Queue<int>()},
        {LoadBalancerTickType.TickOncePerTwoSeconds, new Queue<int>()},
        {LoadBalancerTickType.TickOncePerTenSeconds, new Queue<int>()},
        {LoadBalancerTickType.TickOncePerThirtySeconds, new Queue<int>()},
        {LoadBalancerTickType.TickOncePerZeroFifteen, new Queue<int>()},
        {LoadBalancerTickType.TickOncePerZeroTwentyFive, new Queue<int>()},
        {LoadBalancerTickType.TickOncePerMinute, new Queue<int>()},
        {LoadBalancerTickType.TickOncePerFifteenMinutes, new Queue<int>()},
        {LoadBalancerTickType.TickOncePerHour, new Queue<int>()},
        {LoadBalancerTickType.UpdateTickRandomZero, new Queue<int>()},
        {LoadBalancerTickType.UpdateTickRandomOne, new Queue<int>()},
        {LoadBalancerTickType.UpdateTickRandomTwo, new Queue<int>()},
    };

    /// <summary>
    /// Current capacity per tick type. It is static, so every LoadBalancer instance shares it. The
    /// slot arrays below read it when an instance is constructed. EnlargeArray doubles the entry
    /// for one type, e.g. 5000, then 10000, then 20000.
    /// </summary>
    private static Dictionary<LoadBalancerTickType, int> _arrayLength = new Dictionary<LoadBalancerTickType, int>()
    {
        {LoadBalancerTickType.UpdateTick, 5000},
        {LoadBalancerTickType.FixedUpdateTick, 5000},
        {LoadBalancerTickType.LateUpdateTick, 5000},
        {LoadBalancerTickType.TickEveryFourthFrame, 5000},
        {LoadBalancerTickType.TickOncePerSecond, 5000},
        {LoadBalancerTickType.TickOncePerTwoSeconds, 5000},
        {LoadBalancerTickType.TickOncePerTenSeconds, 5000},
        {LoadBalancerTickType.TickOncePerThirtySeconds, 5000},
        {LoadBalancerTickType.TickOncePerZeroFifteen, 5000},
        {LoadBalancerTickType.TickOncePerZeroTwentyFive, 5000},
        {LoadBalancerTickType.TickOncePerMinute, 5000},
        {LoadBalancerTickType.TickOncePerFifteenMinutes, 5000},
        {LoadBalancerTickType.TickOncePerHour, 5000},
        {LoadBalancerTickType.UpdateTickRandomZero, 5000},
        {LoadBalancerTickType.UpdateTickRandomOne, 5000},
        {LoadBalancerTickType.UpdateTickRandomTwo, 5000}
    };

    /// <summary>
    /// Slot arrays, one per tick type. A slot holds a registered object or null, and the callbacks
    /// loop over the full length, so empty slots cost one null check each. Registration stores the
    /// object with an "as" cast. An object that lacks the interface of the chosen type is therefore
    /// stored as null, yet still takes up the index it was given.
    /// </summary>
    public ILoadBalancerTick[] UpdateTick = new ILoadBalancerTick[_arrayLength[LoadBalancerTickType.UpdateTick]];
    public ILoadBalancerFixedUpdateTick[] FixedUpdateTick = new ILoadBalancerFixedUpdateTick[_arrayLength[LoadBalancerTickType.FixedUpdateTick]];
    public ILoadBalancerLateTick[] LateUpdateTick = new ILoadBalancerLateTick[_arrayLength[LoadBalancerTickType.LateUpdateTick]];
    public ILoadBalancerTickEveryFourthFrame[] UpdateTickEveryFourthFrame = new ILoadBalancerTickEveryFourthFrame[_arrayLength[LoadBalancerTickType.TickEveryFourthFrame]];
    /// <summary>
    /// The three random groups share one interface. Update runs only one group per frame, in the
    /// fixed order Zero, One, Two, so an object in any of them is ticked every third frame.
    /// </summary>
    public ILoadBalancerTickRandom[] UpdateTickRandomZero = new ILoadBalancerTickRandom[_arrayLength[LoadBalancerTickType.UpdateTickRandomZero]];
    public ILoadBalancerTickRandom[] UpdateTickRandomOne = new ILoadBalancerTickRandom[_arrayLength[LoadBalancerTickType.UpdateTickRandomOne]];
    public ILoadBalancerTickRandom[] UpdateTickRandomTwo = new ILoadBalancerTickRandom[_arrayLength[LoadBalancerTickType.UpdateTickRandomTwo]];

    /// <summary>
    /// Each timed group pairs an interval in seconds with an accumulator of Time.deltaTime. Update
    /// fires the group in the frame where the accumulator reaches the interval. Groups under a
    /// minute reset the accumulator to zero; the minute, fifteen-minute and hour groups subtract
    /// the interval instead.
    /// </summary>
    private float _oneSecondInterval = 1.0f;
    private float _lastCalledTimeForOneSecondInterval = 0f;
    public ILoadBalancerTickOncePerSecond[] UpdateTickOncePerSecond = new ILoadBalancerTickOncePerSecond[_arrayLength[LoadBalancerTickType.TickOncePerSecond]];

    private float _twoSecondInterval = 2f;
    private float _lastCalledTimeForTwoSecondsInterval = 0f;
    public ILoadBalancerTickOncePerTwoSeconds[] UpdateTickOncePerTwoSeconds = new ILoadBalancerTickOncePerTwoSeconds[_arrayLength[LoadBalancerTickType.TickOncePerTwoSeconds]];

    private float _tenSecondInterval = 10f;
    private float _lastCalledTimeForTenSecondsInterval = 0f;
    public ILoadBalancerTickOncePerTenSeconds[] UpdateTickOncePerTenSeconds = new ILoadBalancerTickOncePerTenSeconds[_arrayLength[LoadBalancerTickType.TickOncePerTenSeconds]];

    private float _thirtySecondInterval = 30f;
    private float _lastCalledTimeForThirtySecondsInterval = 0f;
    public ILoadBalancerTickOncePerThirtySeconds[] UpdateTickOncePerThirtySeconds = new ILoadBalancerTickOncePerThirtySeconds[_arrayLength[LoadBalancerTickType.TickOncePerThirtySeconds]];

    private float _zeroFifteenInterval = 0.15f;
    private float _lastCalledTimeForZeroFifteen = 0f;
    public ILoadBalancerTickOncePerZeroFifteen[] UpdateTickOncePerZeroFifteen = new ILoadBalancerTickOncePerZeroFifteen[_arrayLength[LoadBalancerTickType.TickOncePerZeroFifteen]];

    private float _zeroTwentyFiveInterval = 0.25f;
    private float _lastCalledTimeForZeroTwentyFive = 0f;
    public ILoadBalancerTickOncePerZeroTwentyFive[] UpdateTickOncePerZeroTwentyFive = new ILoadBalancerTickOncePerZeroTwentyFive[_arrayLength[LoadBalancerTickType.TickOncePerZeroTwentyFive]];

    private float _oneMinuteInterval = 60f;
    private float _lastCalledTimeForOneMinute = 0f;
    public ILoadBalancerTickOncePerMinute[] UpdateTickOncePerMinute = new ILoadBalancerTickOncePerMinute[_arrayLength[LoadBalancerTickType.TickOncePerMinute]];

    private float _fifteenMinutesInterval = 900f;
    private float _lastCalledTimeForFifteenMinutes = 0f;
    public ILoadBalancerTickOncePerFifteenMinutes[] UpdateTickOncePerFifteenMinutes = new ILoadBalancerTickOncePerFifteenMinutes[_arrayLength[LoadBalancerTickType.TickOncePerFifteenMinutes]];

    private float _oneHourInterval = 3600f;
    private float _lastCalledTimeForOneHour = 0f;
    public ILoadBalancerTickOncePerHour[] UpdateTickOncePerHour = new ILoadBalancerTickOncePerHour[_arrayLength[LoadBalancerTickType.TickOncePerHour]];


    /// <summary>
    /// Items waiting for a single UpdateLoadTick call. Update dequeues at most two per frame, and
    /// an item is gone once dequeued. ReworkQueue assigns a new Queue instance to this field, so a
    /// reference to the old queue held elsewhere stops seeing changes.
    /// </summary>
    public Queue<ILoadBalancerLoadTick> UpdateLoad = new Queue<ILoadBalancerLoadTick>();

    /// <summary>
    /// Pending waits as (end time in TimeHelper.UtcNow ticks, target, wait id). AddCustomWait keeps
    /// the list sorted by ascending end time, so Update only has to look at index 0 to find what is
    /// due.
    /// </summary>
    public List<Troika<long, ILoadBalancerCustomWait, int>> CustomWait = new List<Troika<long, ILoadBalancerCustomWait, int>>();

    /// <summary>
    /// Format arguments: {0} is the exception message, {1} a newline and {2} the stack trace.
    /// </summary>
    private const string ErrorMessage = "Catched exception: {0}.{1} Stack trace: {2}";
    
    /// <summary>
    /// Selects the random group for the current frame: 0, 1 or 2. Update advances it every frame
    /// and wraps it from 2 back to 0, so it never leaves that range.
    /// </summary>
    private int lastUpdatedType = 0;

    /// <summary>
    /// Profiler samplers, each created in Start under a name prefixed "LoadBalancer.".
    /// </summary>
    private CustomSampler samplerLateUpdate;
    private CustomSampler samplerUpdate;
    private CustomSampler samplerUpdateRandomTick;
    private CustomSampler samplerUpdateUpdateLoad;

    private CustomSampler samplerUpdate_lastCalledTimeForOneSecondInterval;
    private CustomSampler samplerUpdate_lastCalledTimeForTwoSecondsInterval;
    private CustomSampler samplerUpdate_lastCalledTimeForTenSecondsInterval;
    private CustomSampler samplerUpdate_lastCalledTimeForThirtySecondsInterval;
    private CustomSampler samplerUpdate_lastCalledTimeForZeroFifteen;
    private CustomSampler samplerUpdate_lastCalledTimeForZeroTwentyFive;
    private CustomSampler samplerUpdate_lastCalledTimeForOneMinute;
    private CustomSampler samplerUpdate_lastCalledTimeForFifteenMinutes;
    private CustomSampler samplerUpdate_lastCalledTimeForOneHour;
    private CustomSampler samplerUpdate_lastCalledTimeForCustomWait;
    private CustomSampler samplerUpdateEveryFourthFrame;

    private CustomSampler samplerFixedUpdate;

    /// <summary>
    /// Unity calls Start once before this component's first Update, so the samplers exist from the
    /// first frame on.
    /// </summary>
    void Start()
    {
        samplerLateUpdate = CustomSampler.Create("LoadBalancer.LateUpdate");
        samplerFixedUpdate = CustomSampler.Create("LoadBalancer.samplerFixedUpdate");
        samplerUpdate = CustomSampler.Create("LoadBalancer.update");
        samplerUpdateRandomTick = CustomSampler.Create("LoadBalancer.samplerUpdateRandomTick");
        samplerUpdateUpdateLoad = CustomSampler.Create("LoadBalancer.samplerUpdateUpdateLoad");

        samplerUpdate_lastCalledTimeForOneSecondInterval = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForOneSecondInterval");
        samplerUpdate_lastCalledTimeForTwoSecondsInterval = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForTwoSecondsInterval");
        samplerUpdate_lastCalledTimeForTenSecondsInterval = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForTenSecondsInterval");
        samplerUpdate_lastCalledTimeForThirtySecondsInterval = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForThirtySecondsInterval");
        samplerUpdate_lastCalledTimeForZeroFifteen = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForZeroFifteen");
        samplerUpdate_lastCalledTimeForZeroTwentyFive = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForZeroTwentyFive");
        samplerUpdate_lastCalledTimeForOneMinute = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForOneMinute");
        samplerUpdate_lastCalledTimeForOneMinute = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForOneMinute");
        samplerUpdate_lastCalledTimeForFifteenMinutes = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForFifteenMinutes");
        samplerUpdate_lastCalledTimeForOneHour = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForOneHour");
        samplerUpdate_lastCalledTimeForCustomWait = CustomSampler.Create("LoadBalancer.samplerUpdate_lastCalledTimeForCustomWait");
        samplerUpdateEveryFourthFrame = CustomSampler.Create("LoadBalancer.samplerUpdateEveryFourthFrame");
    }

    /// <summary>
    /// Unity calls LateUpdate once per frame, after every Update. The loop covers the whole array,
    /// trailing empty slots included, so its cost follows the array length rather than the number
    /// of registered objects.
    /// </summary>
    void LateUpdate()
    {
        if (LateUpdateTick.Length > 0)
        {
            for (int i = 0; i < LateUpdateTick.Length; i++)
            {
                try
                {
                    // An object destroyed without unregistering is still a non-null reference
                    // here, so it keeps being called until its slot is cleared.
                    if (!ReferenceEquals(LateUpdateTick[i], null))
                    {
                        LateUpdateTick[i].UpdateLateTick();
                    }
                }
                catch (Exception e)
                {
                    // The catch sits inside the loop, so one throwing object does not stop later
                    // slots this frame. The MonoBehaviour cast gives the log entry a context
                    // object, or null when the object is not a MonoBehaviour.
                    Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), LateUpdateTick[i] as MonoBehaviour);
                }
            }
        }
    }

    /// <summary>
    /// Unity calls FixedUpdate on each physics step, which can happen zero, one or several times
    /// per rendered frame. Objects here follow the physics rate, not the frame rate.
    /// </summary>
    void FixedUpdate()
    {
        if (FixedUpdateTick.Length > 0)
        {
            for (int i = 0; i < FixedUpdateTick.Length; i++)
            {
                try
                {
                    if (!ReferenceEquals(FixedUpdateTick[i], null))
                    {
                        FixedUpdateTick[i].UpdateFixedTick();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), FixedUpdateTick[i] as MonoBehaviour);
                }
            }
        }
    }

    /// <summary>
    /// The order within a frame is fixed. First come every-frame objects, then every fourth frame,
    /// then one random group and the load queue. The timed groups follow in the order 1 s, 2 s, 10
    /// s, 30 s, 0.15 s, 0.25 s, 1 min, 15 min, 1 h, and custom waits come last. Objects in several
    /// groups see that order within one frame.
    /// </summary>
    void Update()
    {
        if (UpdateTick.Length > 0)
        {
            for (int i = 0; i < UpdateTick.Length; i++)
            {
                try
                {
                    if (!ReferenceEquals(UpdateTick[i], null))
                    {
                        UpdateTick[i].UpdateTick();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTick[i] as MonoBehaviour);
                }
            }
        }

        // Time.frameCount % 4 == 0 is true on frames 0, 4, 8 and so on. Every object in this group
        // runs on the same frame, one frame in four.
        if (UpdateTickEveryFourthFrame.Length > 0 && Time.frameCount % 4 == 0)
        {
            for (int i = 0; i < UpdateTickEveryFourthFrame.Length; i++)
            {
                try
                {
                    if (!ReferenceEquals(UpdateTickEveryFourthFrame[i], null))
                    {
                        UpdateTickEveryFourthFrame[i].UpdateEveryFourthFrameTick();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickEveryFourthFrame[i] as MonoBehaviour);
                }
            }
        }

        // Round robin over the three groups. With lastUpdatedType at 0, 1 and 2 on consecutive
        // frames, the groups Zero, One and Two run in turn. GetRandomTickType spreads objects
        // among them so each frame carries about a third of the load.
        if (lastUpdatedType == 0)
        {
            if (UpdateTickRandomZero.Length > 0)
            {
                for (int i = 0; i < UpdateTickRandomZero.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickRandomZero[i], null))
                        {
                            UpdateTickRandomZero[i].UpdateTickRandom();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickRandomZero[i] as MonoBehaviour);
                    }
                }
            }

            lastUpdatedType++;
        }
        else if (lastUpdatedType == 1)
        {
            if (UpdateTickRandomOne.Length > 0)
            {
                for (int i = 0; i < UpdateTickRandomOne.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickRandomOne[i], null))
                        {
                            UpdateTickRandomOne[i].UpdateTickRandom();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickRandomOne[i] as MonoBehaviour);
                    }
                }
            }

            lastUpdatedType++;
        }
        else
        {
            if (UpdateTickRandomTwo.Length > 0)
            {
                for (int i = 0; i < UpdateTickRandomTwo.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickRandomTwo[i], null))
                        {
                            UpdateTickRandomTwo[i].UpdateTickRandom();
                        }
                    }
                    catch (Exception e)
                    {
                Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickRandomTwo[i] as MonoBehaviour);
                    }
                }
            }

            // Setting it to 0 instead of incrementing closes the three-frame cycle.
            lastUpdatedType = 0;
        }

        // At most two load items per frame. With five queued, frames take 2, 2 and 1. Both
        // dequeues share one try, so if the first item throws, the second is not dequeued that
        // frame and stays at the head.
        if (UpdateLoad.Count > 1)
        {
            ILoadBalancerLoadTick item = null;
            try
            {
                // The item is dequeued before it is called, so one that throws has already left
                // the queue and is not retried.
                item = UpdateLoad.Dequeue();
                item.UpdateLoadTick();
                
                item = UpdateLoad.Dequeue();
                item.UpdateLoadTick();
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), item as MonoBehaviour);
            }
        }
        else if (UpdateLoad.Count > 0)   
        {
            ILoadBalancerLoadTick item = null;
            try
            {
                item = UpdateLoad.Dequeue();
                item.UpdateLoadTick();
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), item as MonoBehaviour);
            }
        }

        // Time.deltaTime follows Time.timeScale, so a time scale of 0 stops all timed groups. When
        // the 1 s mark is reached the accumulator is reset to 0 and the overshoot is dropped. With
        // 0.3 s frames it fires at 1.2 s, 2.4 s and 3.6 s. A single frame can fire the group at
        // most once, however long that frame is.
        _lastCalledTimeForOneSecondInterval += Time.deltaTime;
        if (_lastCalledTimeForOneSecondInterval >= _oneSecondInterval)
        {
            _lastCalledTimeForOneSecondInterval = 0f;
            if (UpdateTickOncePerSecond.Length > 0)
            {
                for (int i = 0; i < UpdateTickOncePerSecond.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickOncePerSecond[i], null))
                        {
                            UpdateTickOncePerSecond[i].UpdateOneSecondTick();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickOncePerSecond[i] as MonoBehaviour);
                    }
                }
            }
        }

        // Same reset-to-zero rule with a 2 s interval. With 0.3 s frames it fires after seven
        // frames, at 2.1 s, then every 2.1 s.
        _lastCalledTimeForTwoSecondsInterval += Time.deltaTime;
        if (_lastCalledTimeForTwoSecondsInterval >= _twoSecondInterval)
        {
            _lastCalledTimeForTwoSecondsInterval = 0f;
            if (UpdateTickOncePerTwoSeconds.Length > 0)
            {
                for (int i = 0; i < UpdateTickOncePerTwoSeconds.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickOncePerTwoSeconds[i], null))
                        {
                            UpdateTickOncePerTwoSeconds[i].UpdateTickOncePerTwoSeconds();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickOncePerTwoSeconds[i] as MonoBehaviour);
                    }
                }
            }
        }


        // Same reset-to-zero rule with a 10 s interval.
        _lastCalledTimeForTenSecondsInterval += Time.deltaTime;
        if (_lastCalledTimeForTenSecondsInterval >= _tenSecondInterval)
        {
            _lastCalledTimeForTenSecondsInterval = 0f;

            if (UpdateTickOncePerTenSeconds.Length > 0)
            {
                for (int i = 0; i < UpdateTickOncePerTenSeconds.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickOncePerTenSeconds[i], null))
                        {
                            UpdateTickOncePerTenSeconds[i].UpdateTickOncePerTenSeconds();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickOncePerTenSeconds[i] as MonoBehaviour);
                    }
                }
            }
        }


        // Same reset-to-zero rule with a 30 s interval.
        _lastCalledTimeForThirtySecondsInterval += Time.deltaTime;
        if (_lastCalledTimeForThirtySecondsInterval >= _thirtySecondInterval)
        {
            _lastCalledTimeForThirtySecondsInterval = 0f;
            if (UpdateTickOncePerThirtySeconds.Length > 0)
            {
                for (int i = 0; i < UpdateTickOncePerThirtySeconds.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickOncePerThirtySeconds[i], null))
                        {
                            UpdateTickOncePerThirtySeconds[i].UpdateTickOncePerThirtySeconds();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickOncePerThirtySeconds[i] as MonoBehaviour);
                    }
                }
            }
        }

        // For short intervals the reset rounds the period up to whole frames. With 0.02 s frames,
        // 7 frames give 0.14 s and 8 give 0.16 s, so this group runs every 8 frames, or 0.16 s,
        // not 0.15 s.
        _lastCalledTimeForZeroFifteen += Time.deltaTime;
        if (_lastCalledTimeForZeroFifteen >= _zeroFifteenInterval)
        {
            _lastCalledTimeForZeroFifteen = 0f;

            if (UpdateTickOncePerZeroFifteen.Length > 0)
            {
                for (int i = 0; i < UpdateTickOncePerZeroFifteen.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickOncePerZeroFifteen[i], null))
                        {
                            UpdateTickOncePerZeroFifteen[i].UpdateTickOncePerZeroFifteen();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickOncePerZeroFifteen[i] as MonoBehaviour);
                    }
                }
            }
        }


        // Same reset-to-zero rule with 0.25 s. With 0.02 s frames it fires every 13 frames, which
        // is 0.26 s.
        _lastCalledTimeForZeroTwentyFive += Time.deltaTime;
        if (_lastCalledTimeForZeroTwentyFive >= _zeroTwentyFiveInterval)
        {
            _lastCalledTimeForZeroTwentyFive = 0f;
            if (UpdateTickOncePerZeroTwentyFive.Length > 0)
            {
                for (int i = 0; i < UpdateTickOncePerZeroTwentyFive.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickOncePerZeroTwentyFive[i], null))
                        {
                            UpdateTickOncePerZeroTwentyFive[i].UpdateTickOncePerZeroTwentyFive();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickOncePerZeroTwentyFive[i] as MonoBehaviour);
                    }
                }
            }
        }

        // Unlike the shorter groups, this one subtracts the interval, so overshoot carries into
        // the next minute. 61 s accumulated leaves 1 s. After one 150 s frame, 90 s remains, which
        // is still at least 60, so the group fires again on the very next frame.
        _lastCalledTimeForOneMinute += Time.deltaTime;
        if (_lastCalledTimeForOneMinute >= _oneMinuteInterval)
        {
            _lastCalledTimeForOneMinute -= _oneMinuteInterval;

            if (UpdateTickOncePerMinute.Length > 0)
            {
                for (int i = 0; i < UpdateTickOncePerMinute.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickOncePerMinute[i], null))
                        {
                            UpdateTickOncePerMinute[i].UpdateTickOncePerMinute();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickOncePerMinute[i] as MonoBehaviour);
                    }
                }
            }
        }


        // Subtracts 900 s and carries the remainder, the same rule as the minute group.
        _lastCalledTimeForFifteenMinutes += Time.deltaTime;
        if (_lastCalledTimeForFifteenMinutes >= _fifteenMinutesInterval)
        {
            _lastCalledTimeForFifteenMinutes -= _fifteenMinutesInterval;

            if (UpdateTickOncePerFifteenMinutes.Length > 0)
            {
                for (int i = 0; i < UpdateTickOncePerFifteenMinutes.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickOncePerFifteenMinutes[i], null))
                        {
                            UpdateTickOncePerFifteenMinutes[i].UpdateTickOncePerFifteenMinutes();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickOncePerFifteenMinutes[i] as MonoBehaviour);
                    }
                }
            }
        }


        // Subtracts 3600 s and carries the remainder, the same rule as the minute group.
        _lastCalledTimeForOneHour += Time.deltaTime;
        if (_lastCalledTimeForOneHour >= _oneHourInterval)
        {
            _lastCalledTimeForOneHour -= _oneHourInterval;

            if (UpdateTickOncePerHour.Length > 0)
            {
                for (int i = 0; i < UpdateTickOncePerHour.Length; i++)
                {
                    try
                    {
                        if (!ReferenceEquals(UpdateTickOncePerHour[i], null))
                        {
                            UpdateTickOncePerHour[i].UpdateTickOncePerHour();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), UpdateTickOncePerHour[i] as MonoBehaviour);
                    }
                }
            }
        }


        // Custom waits use TimeHelper.UtcNow rather than Time.deltaTime, unlike the timed groups
        // above. Since the list is sorted by end time, the loop stops at the first entry not yet
        // due. Every due entry fires this frame, in end-time order.
        if (CustomWait.Count > 0)
        {
            while (CustomWait.Count > 0)
            {
                Troika<long, ILoadBalancerCustomWait, int> item = CustomWait[0];
                // UtcNow is read again on each pass. A wait added from a callback with zero or
                // negative ticks is therefore already due and fires in this same loop.
                if (item.First <= TimeHelper.UtcNow.Ticks)
                {
                    try
                    {
                        // The entry is removed before its callback runs. A callback that throws is
                        // not retried, and one that adds or removes waits sees a list without its
                        // own entry.
                        CustomWait.RemoveAt(0);
                        item.Second.EndOfWaiting(item.Third);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format(ErrorMessage, e.Message, Environment.NewLine, e.StackTrace), item.Second as MonoBehaviour);
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the load queue in order, leaving out every entry that is the same reference as
    /// itemToRemove. Other items keep their relative order. The copy costs one pass over the queue,
    /// and the field gets a new Queue instance.
    /// </summary>
    public void ReworkQueue(ILoadBalancerLoadTick itemToRemove)
    {
        if (UpdateLoad.Count > 0)
        {
            Queue<ILoadBalancerLoadTick> queue = new Queue<ILoadBalancerLoadTick>();

            while(UpdateLoad.Count > 0)
            {
                var item = UpdateLoad.Dequeue();
                if (!ReferenceEquals(item, itemToRemove))
                {
                    queue.Enqueue(item);
                }
            }
            UpdateLoad = queue;
        }
    }

    /// <summary>
    /// Returns the slot index that the caller must keep and later pass to SafeUnregister. It
    /// returns -1 and stores nothing when SiegeEditorMainController.IsEditor is set. Registering
    /// the same object twice gives it two slots, so it is ticked twice. WriteLogsOfLoadBalancer
    /// reports such duplicates.
    /// </summary>
    public int RegisterToLoadBalancer(ILoadBalancer loadBalancer, LoadBalancerTickType loadBalancerTickType)
    {
        if (SiegeEditorMainController.IsEditor)
        {
            Debug.LogError("Returning from load balancer because it is editor");
            return -1;
        }
        int index = -1;
        // Freed indexes are reused before fresh ones, so the occupied slots stay packed toward the
        // front of the array.
        if (_freeIndexes[loadBalancerTickType].Count > 0)
        {
            index = _freeIndexes[loadBalancerTickType].Dequeue();
        }
        else
        {
            index = _nextFreeIndex[loadBalancerTickType];
            // The array grows before the write, when the fresh index equals the current capacity.
            // The 5001st fresh registration of a type gets index 5000, after the array has doubled
            // to 10000.
            if (index == _arrayLength[loadBalancerTickType])
            {
                EnlargeArray(loadBalancerTickType);
            }
            _nextFreeIndex[loadBalancerTickType] += 1;
        }

        // Writes into the array of the chosen type. A tick type missing from this switch still
        // uses up an index but stores nothing.
        switch (loadBalancerTickType)
        {
            case LoadBalancerTickType.UpdateTick:
                UpdateTick[index] = loadBalancer as ILoadBalancerTick;
                break;

            case LoadBalancerTickType.FixedUpdateTick:
                FixedUpdateTick[index] = loadBalancer as ILoadBalancerFixedUpdateTick;

                break;
            case LoadBalancerTickType.LateUpdateTick:
                LateUpdateTick[index] = loadBalancer as ILoadBalancerLateTick;
                break;

            case LoadBalancerTickType.TickEveryFourthFrame:
                UpdateTickEveryFourthFrame[index] = loadBalancer as ILoadBalancerTickEveryFourthFrame;
                break;

            case LoadBalancerTickType.TickOncePerSecond:
                UpdateTickOncePerSecond[index] = loadBalancer as ILoadBalancerTickOncePerSecond;
                break;

            case LoadBalancerTickType.TickOncePerTwoSeconds:
                UpdateTickOncePerTwoSeconds[index] = loadBalancer as ILoadBalancerTickOncePerTwoSeconds;
                break;

            case LoadBalancerTickType.TickOncePerTenSeconds:
                UpdateTickOncePerTenSeconds[index] = loadBalancer as ILoadBalancerTickOncePerTenSeconds;
                break;

            case LoadBalancerTickType.TickOncePerThirtySeconds:
                UpdateTickOncePerThirtySeconds[index] = loadBalancer as ILoadBalancerTickOncePerThirtySeconds;
                break;

            case LoadBalancerTickType.TickOncePerZeroFifteen:
                UpdateTickOncePerZeroFifteen[index] = loadBalancer as ILoadBalancerTickOncePerZeroFifteen;
                break;

            case LoadBalancerTickType.TickOncePerZeroTwentyFive:
                UpdateTickOncePerZeroTwentyFive[index] = loadBalancer as ILoadBalancerTickOncePerZeroTwentyFive;
                break;

            case LoadBalancerTickType.TickOncePerMinute:
                UpdateTickOncePerMinute[index] = loadBalancer as ILoadBalancerTickOncePerMinute;
                break;

            case LoadBalancerTickType.TickOncePerFifteenMinutes:
                UpdateTickOncePerFifteenMinutes[index] = loadBalancer as ILoadBalancerTickOncePerFifteenMinutes;
                break;

            case LoadBalancerTickType.TickOncePerHour:
                UpdateTickOncePerHour[index] = loadBalancer as ILoadBalancerTickOncePerHour;
                break;
            case LoadBalancerTickType.UpdateTickRandomZero:
                UpdateTickRandomZero[index] = loadBalancer as ILoadBalancerTickRandom;
                break;
            case LoadBalancerTickType.UpdateTickRandomOne:
                UpdateTickRandomOne[index] = loadBalancer as ILoadBalancerTickRandom;
                break;
            case LoadBalancerTickType.UpdateTickRandomTwo:
                UpdateTickRandomTwo[index] = loadBalancer as ILoadBalancerTickRandom;
                break;
            default:
                break;
        }

        return index;
    }

    /// <summary>
    /// Static entry point. When StaticTagFinder.LoadBalancer is not null, it forwards to that
    /// instance and returns true. Otherwise it returns false and leaves index untouched. The ref
    /// parameter lets the instance reset the caller's own field to -1.
    /// </summary>
    public static bool SafeUnregister(ref int index, LoadBalancerTickType loadBalancerTickType, ILoadBalancer loadBalancerTick)
    {
        if (StaticTagFinder.LoadBalancer != null)
        {
            StaticTagFinder.LoadBalancer.UnRegisterFromLoadBalancer(ref index, loadBalancerTickType, loadBalancerTick);
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// In editor mode it returns without touching the slot or the caller's index. A successful call
    /// clears the slot, frees the index and sets the caller's variable to -1. Calling again with
    /// that same variable then takes the range-check branch and only logs.
    /// </summary>
    private void UnRegisterFromLoadBalancer(ref int index, LoadBalancerTickType loadBalancerTickType, ILoadBalancer loadBalancerTick)
    {
        if (SiegeEditorMainController.IsEditor)
        {
            return;
        }
        // The check is against the current capacity, so -1 falls into this branch. That value is
        // returned by RegisterToLoadBalancer in editor mode and is also left in the caller's
        // variable by an earlier unregister. The branch logs and returns, so no exception is
        // thrown.
        if (index < 0 || index >= _arrayLength[loadBalancerTickType])
        {
            Debug.LogError(string.Format("LoadBalancer CRITICAL ERROR!!! Wrong index! Not initialized! Not registered! Or out of array! Index[{0}] Type:[{1}]", index, loadBalancerTickType.ToString()), loadBalancerTick as MonoBehaviour);

            return;
        }

        var loadBalancers = GetLoadBalancers(loadBalancerTickType);
        // On a mismatch the error is logged, but the code goes on: the slot is still cleared and
        // its index freed, even though it held another object.
        if (!ReferenceEquals(loadBalancers[index], loadBalancerTick))
        {
            Debug.LogError(string.Format("LoadBalancer CRITICAL ERROR!!! different object unregister not its index! Index[{0}] Type:[{1}]", index, loadBalancerTickType.ToString()), loadBalancerTick as MonoBehaviour);
        }

        loadBalancers[index] = null;
        // Queuing the index makes it the next index handed out for this type once the earlier
        // freed ones are used.
        _freeIndexes[loadBalancerTickType].Enqueue(index);
        index = -1;
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so chooseRandom is 0, 1 or 2 with equal
    /// chance. None of those values reaches the final return. Callers pass the result to
    /// RegisterToLoadBalancer to spread objects over the three frame groups.
    /// </summary>
    public LoadBalancerTickType GetRandomTickType()
    {
        int chooseRandom = UnityEngine.Random.Range(0, 3);
        if (chooseRandom == 0)
        {
            return LoadBalancerTickType.UpdateTickRandomZero;
        }
        else if (chooseRandom == 1)
        {
            return LoadBalancerTickType.UpdateTickRandomOne;
        }
        else if (chooseRandom == 2)
        {
            return LoadBalancerTickType.UpdateTickRandomTwo;
        }

        return LoadBalancerTickType.UpdateTickRandomZero;
    }

    /// <summary>
    /// Array covariance lets each typed array be returned as ILoadBalancer[]. Writes through this
    /// reference land in the typed array, which is how UnRegisterFromLoadBalancer nulls a slot.
    /// Returns null for a tick type not listed.
    /// </summary>
    private ILoadBalancer[] GetLoadBalancers(LoadBalancerTickType loadBalancerTickType)
    {
        switch (loadBalancerTickType)
        {
            case LoadBalancerTickType.UpdateTick:
                return UpdateTick;
            case LoadBalancerTickType.FixedUpdateTick:
                return FixedUpdateTick;

            case LoadBalancerTickType.LateUpdateTick:
                return LateUpdateTick;

            case LoadBalancerTickType.TickEveryFourthFrame:
                return UpdateTickEveryFourthFrame;

            case LoadBalancerTickType.TickOncePerSecond:
                return UpdateTickOncePerSecond;

            case LoadBalancerTickType.TickOncePerTwoSeconds:
                return UpdateTickOncePerTwoSeconds;


            case LoadBalancerTickType.TickOncePerTenSeconds:
                return UpdateTickOncePerTenSeconds;

            case LoadBalancerTickType.TickOncePerThirtySeconds:
                return UpdateTickOncePerThirtySeconds;

            case LoadBalancerTickType.TickOncePerZeroFifteen:
                return UpdateTickOncePerZeroFifteen;

            case LoadBalancerTickType.TickOncePerZeroTwentyFive:
                return UpdateTickOncePerZeroTwentyFive;

            case LoadBalancerTickType.TickOncePerMinute:
                return UpdateTickOncePerMinute;

            case LoadBalancerTickType.TickOncePerFifteenMinutes:
                return UpdateTickOncePerFifteenMinutes;

            case LoadBalancerTickType.TickOncePerHour:
                return UpdateTickOncePerHour;

            case LoadBalancerTickType.UpdateTickRandomZero:
                return UpdateTickRandomZero;

            case LoadBalancerTickType.UpdateTickRandomOne:
                return UpdateTickRandomOne;

            case LoadBalancerTickType.UpdateTickRandomTwo:
                return UpdateTickRandomTwo;
            default:
                return null;

        }
    }

    /// <summary>
    /// Doubles the capacity of one type and swaps in a larger array for its public field. Old slots
    /// are copied to the same indexes, so every index handed out earlier stays valid.
    /// RegisterToLoadBalancer calls it before writing at the new index.
    /// </summary>
    private void EnlargeArray(LoadBalancerTickType loadBalancerTickType)
    {
        // The static capacity is updated first, so length below is the doubled size.
        // listOld.Length still reports the old one.
        _arrayLength[loadBalancerTickType] = _arrayLength[loadBalancerTickType] * 2;

        int length = _arrayLength[loadBalancerTickType];

        ILoadBalancer[] listOld = null;
        // The typed arrays are handled as ILoadBalancer[] through covariance, so one copy loop
        // serves every type. A type missing from the switch leaves both null.
        ILoadBalancer[] listNew = null;
        switch (loadBalancerTickType)
        {
            case LoadBalancerTickType.UpdateTick:
                listOld = UpdateTick;
                UpdateTick = new ILoadBalancerTick[length];
                listNew = UpdateTick;
                break;

            case LoadBalancerTickType.FixedUpdateTick:
                listOld = FixedUpdateTick;
                FixedUpdateTick = new ILoadBalancerFixedUpdateTick[length];
                listNew = FixedUpdateTick;
                break;
            case LoadBalancerTickType.LateUpdateTick:
                listOld = LateUpdateTick;
                LateUpdateTick = new ILoadBalancerLateTick[length];
                listNew = LateUpdateTick;
                break;

            case LoadBalancerTickType.TickEveryFourthFrame:
                listOld = UpdateTickEveryFourthFrame;
                UpdateTickEveryFourthFrame = new ILoadBalancerTickEveryFourthFrame[length];
                listNew = UpdateTickEveryFourthFrame;
                break;

            case LoadBalancerTickType.TickOncePerSecond:
                listOld = UpdateTickOncePerSecond;
                UpdateTickOncePerSecond = new ILoadBalancerTickOncePerSecond[length];
                listNew = UpdateTickOncePerSecond;
                break;

            case LoadBalancerTickType.TickOncePerTwoSeconds:
                listOld = UpdateTickOncePerTwoSeconds;
                UpdateTickOncePerTwoSeconds = new ILoadBalancerTickOncePerTwoSeconds[length];
                listNew = UpdateTickOncePerTwoSeconds;
                break;

            case LoadBalancerTickType.TickOncePerTenSeconds:
                listOld = UpdateTickOncePerTenSeconds;
                UpdateTickOncePerTenSeconds = new ILoadBalancerTickOncePerTenSeconds[length];
                listNew = UpdateTickOncePerTenSeconds;
                break;

            case LoadBalancerTickType.TickOncePerThirtySeconds:
                listOld = UpdateTickOncePerThirtySeconds;
                UpdateTickOncePerThirtySeconds = new ILoadBalancerTickOncePerThirtySeconds[length];
                listNew = UpdateTickOncePerThirtySeconds;
                break;

            case LoadBalancerTickType.TickOncePerZeroFifteen:
                listOld = UpdateTickOncePerZeroFifteen;
                UpdateTickOncePerZeroFifteen = new ILoadBalancerTickOncePerZeroFifteen[length];
                listNew = UpdateTickOncePerZeroFifteen;
                break;

            case LoadBalancerTickType.TickOncePerZeroTwentyFive:
                listOld = UpdateTickOncePerZeroTwentyFive;
                UpdateTickOncePerZeroTwentyFive = new ILoadBalancerTickOncePerZeroTwentyFive[length];
                listNew = UpdateTickOncePerZeroTwentyFive;
                break;

            case LoadBalancerTickType.TickOncePerMinute:
                listOld = UpdateTickOncePerMinute;
                UpdateTickOncePerMinute = new ILoadBalancerTickOncePerMinute[length];
                listNew = UpdateTickOncePerMinute;
                break;

            case LoadBalancerTickType.TickOncePerFifteenMinutes:
                listOld = UpdateTickOncePerFifteenMinutes;
                UpdateTickOncePerFifteenMinutes = new ILoadBalancerTickOncePerFifteenMinutes[length];
                listNew = UpdateTickOncePerFifteenMinutes;
                break;

            case LoadBalancerTickType.TickOncePerHour:
                listOld = UpdateTickOncePerHour;
                UpdateTickOncePerHour = new ILoadBalancerTickOncePerHour[length];
                listNew = UpdateTickOncePerHour;
                break;

            case LoadBalancerTickType.UpdateTickRandomZero:
                listOld = UpdateTickRandomZero;
                UpdateTickRandomZero = new ILoadBalancerTickRandom[length];
                listNew = UpdateTickRandomZero;
                break;

            case LoadBalancerTickType.UpdateTickRandomOne:
                listOld = UpdateTickRandomOne;
                UpdateTickRandomOne = new ILoadBalancerTickRandom[length];
                listNew = UpdateTickRandomOne;
                break;

            case LoadBalancerTickType.UpdateTickRandomTwo:
                listOld = UpdateTickRandomTwo;
                UpdateTickRandomTwo = new ILoadBalancerTickRandom[length];
                listNew = UpdateTickRandomTwo;

                break;
        }

        // Copies slot by slot. Indexes from 0 to the old length minus 1 keep their objects, and
        // the added upper half starts empty.
        for (int i = 0; i < listOld.Length; i++)
        {
            listNew[i] = listOld[i];
        }
    }

    /// <summary>
    /// Turns a relative wait into an absolute end time on the TimeHelper.UtcNow clock. It inserts
    /// the entry before the first one that ends strictly later, so waits with equal end times fire
    /// in the order they were added. Ends [10, 20, 20, 30] with a new 20 insert it at index 3,
    /// before 30. A zero or negative wait is due at the next Update.
    /// </summary>
    public void AddCustomWait(long ticksToWait, ILoadBalancerCustomWait customWait, int waitId)
    {
        int waitingCount = CustomWait.Count;
        long endWaitingTicks = TimeHelper.UtcNow.Ticks + ticksToWait;
        Troika<long, ILoadBalancerCustomWait, int> newListItem = new Troika<long, ILoadBalancerCustomWait, int>(endWaitingTicks, customWait, waitId);
        // A linear scan from the front; when nothing ends later, the entry falls through to Add at
        // the end.
        for (int i = 0; i < waitingCount; i++)
        {
            if (endWaitingTicks < CustomWait[i].First)
            {
                CustomWait.Insert(i, newListItem);
                return;
            }
        }

        CustomWait.Add(newListItem);
    }

    /// <summary>
    /// Removes only the first matching entry, which is the one ending earliest, where the target
    /// matches by Equals and the wait id matches. A second wait with the same target and id stays
    /// queued. Nothing happens when no entry matches.
    /// </summary>
    public void RemoveCustomWait(ILoadBalancerCustomWait customWait, int waitId)
    {
        {
            int waitingCount = CustomWait.Count;
            for (int i = 0; i < waitingCount; i++)
            {
                Troika<long, ILoadBalancerCustomWait, int> listItem = CustomWait[i];
                if (listItem.Second.Equals(customWait) && listItem.Third == waitId)
                {
                    CustomWait.RemoveAt(i);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Builds one message with a block per slot array, giving the number of occupied slots and how
    /// many of them hold an object also found in a later slot. It then writes the message with
    /// Debug.Log. The duplicate scan compares each occupied slot with every later slot, so its cost
    /// grows with the square of the array length.
    /// </summary>
    public void WriteLogsOfLoadBalancer()
    {
        StringBuilder stringBuilder = new StringBuilder();

        stringBuilder.AppendLine("##################");
        stringBuilder.AppendLine(" - LoadBalancer -");
        stringBuilder.AppendLine("##################");
        stringBuilder.AppendLine();

        stringBuilder.Append(WriteLogsOfSingleList(UpdateTick, "UpdateTick"));
        stringBuilder.Append(WriteLogsOfSingleList(FixedUpdateTick, "FixedUpdateTick"));
        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickEveryFourthFrame, "UpdateTickEveryFourthFrame"));

        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickRandomZero, "UpdateTickRandomZero"));
        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickRandomOne, "UpdateTickRandomOne"));
        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickRandomTwo, "UpdateTickRandomTwo"));

        stringBuilder.Append(WriteLogsOfSingleList(LateUpdateTick, "LateUpdateTick"));

        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickOncePerSecond, "UpdateTickOncePerSecond"));
        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickOncePerTwoSeconds, "UpdateTickOncePerTwoSeconds"));
        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickOncePerTenSeconds, "UpdateTickOncePerTenSeconds"));
        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickOncePerThirtySeconds, "UpdateTickOncePerThirtySeconds"));

        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickOncePerZeroFifteen, "UpdateTickOncePerZeroFifteen"));
        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickOncePerZeroTwentyFive, "UpdateTickOncePerZeroTwentyFive"));

        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickOncePerMinute, "UpdateTickOncePerMinute"));
        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickOncePerFifteenMinutes, "UpdateTickOncePerFifteenMinutes"));
        stringBuilder.Append(WriteLogsOfSingleList(UpdateTickOncePerHour, "UpdateTickOncePerHour"));

        stringBuilder.AppendLine("##################");

        Debug.Log(stringBuilder.ToString());

    }

    /// <summary>
    /// Same report for a List. Here Count is list.Count, so every entry counts, null or not, unlike
    /// the array version.
    /// </summary>
    private string WriteLogsOfSingleList<T>(List<T> list, string name) where T : ILoadBalancer
    {
        StringBuilder stringBuilder = new StringBuilder();

        stringBuilder.AppendLine("");
        stringBuilder.AppendLine(string.Format("* {0}", name));
        stringBuilder.AppendLine(string.Format("Count: {0}", list.Count));

        HashSet<string> duplicates = new HashSet<string>();

        int counterOfDuplicates = 0;

        // count is the number of identical references from position i onward. An object present
        // three times adds 2 to counterOfDuplicates, from its first and second positions, while
        // the HashSet keeps each type name only once.
        for (int i = 0; i < list.Count; i++)
        {
            int count = 0;
            for (int j = i; j < list.Count; j++)
            {
                if (ReferenceEquals(list[j], list[i]))
                {
                    count++;
                }
            }

            if (count > 1)
            {
                duplicates.Add(list[i].GetType().Name);
                counterOfDuplicates++;
            }
        }


        stringBuilder.AppendLine(string.Format("DuplicatesCount: {0}", counterOfDuplicates));
        if (duplicates.Count > 0)
        {
            stringBuilder.AppendLine("DuplicatedTypes:");
        }

        foreach (var item in duplicates)
        {
            stringBuilder.AppendLine(item);
        }

        return stringBuilder.ToString();
    }

    private string WriteLogsOfSingleList<T>(T[] list, string name) where T : ILoadBalancer
    {
        StringBuilder stringBuilder = new StringBuilder();

        stringBuilder.AppendLine("");
        stringBuilder.AppendLine(string.Format("* {0}", name));

        // Counts occupied slots, not the array length, which includes empty slots.
        int count = 0;
        for (int i = 0; i < list.Length; i++)
        {
            if (!ReferenceEquals(list[i], null))
            {
                count++;
            }
        }

        stringBuilder.AppendLine(string.Format("Count: {0}", count));

        HashSet<string> duplicates = new HashSet<string>();

        int counterOfDuplicates = 0;

        // Same duplicate rule as the List version, but empty slots are skipped. Three
        // registrations of one object in this array add 2 to counterOfDuplicates and list its type
        // name once.
        for (int i = 0; i < list.Length; i++)
        {
            if (!ReferenceEquals(list[i], null))
            {
                int innerCount = 0;
                for (int j = i; j < list.Length; j++)
                {
                    if (ReferenceEquals(list[j], list[i]))
                    {
                        innerCount++;
                    }
                }

                if (innerCount > 1)
                {
                    duplicates.Add(list[i].GetType().Name);
                    counterOfDuplicates++;
                }
            }
        }

        stringBuilder.AppendLine(string.Format("DuplicatesCount: {0}", counterOfDuplicates));
        if (duplicates.Count > 0)
        {
            stringBuilder.AppendLine("DuplicatedTypes:");
        }

        foreach (var item in duplicates)
        {
            stringBuilder.AppendLine(item);
        }

        return stringBuilder.ToString();
    }
}
