/*
 * Tracks tiered progress for one achievement type and mirrors it to a Steam stat named after the
 * type plus "_STAT". When progress reaches a tier, it unlocks that tier's Steam achievement. Every
 * public method does nothing while SteamManager is not initialized. Clear resets progress and
 * calls StoreStats, but Increase never does.
 */
using UnityEngine;

public class SteamAchievment
{
    public static readonly string STAT = "_STAT";
    public int Progress;
    public bool[] Achieved;
    public int[] Levels;

    public SteamAchievment(SteamAchievmentType type, string tag, string desc, int[] levels)
    {
        AchievmentType = type;
        Tag = tag;
        Description = desc;
        Progress = 0;
        Levels = levels;
        Achieved = new bool[Levels.Length];
    }

    public SteamAchievmentType AchievmentType { get; private set; }

    public string Tag { get; private set; }

    public string Description { get; private set; }

    public void Increase(int incrValue)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        // Once progress reaches the last entry of Levels, further increases are ignored.
        if (Progress >= Levels[Levels.Length - 1])
        {
            return;
        }

        Progress += incrValue;
        Steamworks.SteamUserStats.SetStat(string.Format("{0}{1}", AchievmentType.ToString(), STAT), Progress);

        // The search runs from the end and unlocks only the first tier reached. For example, with
        // Levels {5,10,25} and Progress 12, 25 fails and 10 passes, so index 1 is unlocked and
        // lower tiers are left alone.
        for (int i = Levels.Length - 1; i >= 0; i--)
        {
            if (Progress >= Levels[i])
            {
                UnlockLevel(i);
                break;
            }
        }
    }

    void UnlockLevel(int level)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        // With one level, Tag is used as is. Otherwise Tag is a format string that gets the
        // 1-based tier, so index 1 fills in 2.
        var tag = Levels.Length <= 1 ? Tag : string.Format(Tag, level + 1);
        bool hasAchievement;
        Steamworks.SteamUserStats.GetAchievement(tag, out hasAchievement);
        if (!hasAchievement)
        {
            Steamworks.SteamUserStats.SetAchievement(tag);
        }
    }

    public void Clear()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        Progress = 0;
        Steamworks.SteamUserStats.SetStat(string.Format("{0}{1}", AchievmentType.ToString(), STAT), Progress);

        for (int i = Levels.Length - 1; i >= 0; i--)
        {
            Steamworks.SteamUserStats.ClearAchievement(Levels.Length <= 1 ? Tag : string.Format(Tag, i + 1));
        }

        Steamworks.SteamUserStats.StoreStats();
    }
}
