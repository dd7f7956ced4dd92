/*
 * Holds one job for a character action, as passed to CharacterAction.StartWork. The constructor
 * copies each argument into a field of the same meaning, and its defaults describe a visible,
 * interruptible, single-speed job.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public struct Work
{
    public WorkType WorkType;
    public float WorkTime;
    /// <summary>
    /// Starting point within WorkTime; VegetableObject passes progress times work time, so saved
    /// work resumes where it stopped.
    /// </summary>
    public float ProgressTime;
    public int Ticks;
    public CharacterInterruptableActivityType ActivityType;
    public bool InfinityWork;
    public bool ShowBar;
    public bool ShowCounter;
    public bool Interruptable;
    public bool ShowProgress;
    public bool ForceBlockMovement;
    public CharacterEmotionActivityType CharacterEmotionActivityType;
    /// <summary>
    /// Scales how fast the work advances; 1 is normal speed.
    /// </summary>
    public float SpeedMultiplier;  
    public bool EnableSpeedUp;

    public Work(WorkType workType, float progressTime, float workTime, int ticks,
        CharacterInterruptableActivityType activityType, bool infinityWork = false, bool showBar = true,
        bool showCounter = false, bool interruptable = true, bool showProgress = true,
        bool forceBlockMovement = false, CharacterEmotionActivityType characterEmotionActivityType = CharacterEmotionActivityType.NONE,
        float speedMultiplier = 1f, bool enableSpeedUp = false)
    {
        ProgressTime = progressTime;
        WorkType = workType;
        WorkTime = workTime;
        Ticks = ticks;
        ActivityType = activityType;
        InfinityWork = infinityWork;
        ShowBar = showBar;
        ShowCounter = showCounter;
        Interruptable = interruptable;
        ShowProgress = showProgress;
        ForceBlockMovement = forceBlockMovement;
        CharacterEmotionActivityType = characterEmotionActivityType;
        SpeedMultiplier = speedMultiplier;
        EnableSpeedUp = enableSpeedUp;
    }
}
