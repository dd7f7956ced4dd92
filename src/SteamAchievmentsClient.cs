/*
 * Tracks game achievements and reports them to Steam. OnEnable builds a table of every achievement
 * keyed by its enum value and, when Steam is initialized, registers stat callbacks and requests
 * the current stats. Once Steam answers, OnUserStatsReceived copies each achievement's unlocked
 * flags and progress stat into the table. Gameplay code calls AddAchievment, which goes through
 * Increase to bump the entry and store stats, and the remaining handlers only log results. Without
 * Steam, entries are still built, but every Steam-facing path returns early.
 */
using Steamworks;
using UnityEngine;

public class SteamAchievmentsClient : DontDestroyOnLoadStaticTagFinderObject {
    public bool ResetSteamAchievements;
    private System.Collections.Generic.Dictionary<SteamAchievmentType, SteamAchievment> _achievments;
    /// <summary>
    /// Kept in fields so the callback registrations stay referenced while this object lives.
    /// </summary>
    protected Callback<UserStatsReceived_t> _c_OnUserStatsReceived;
    protected Callback<UserStatsStored_t> _c_OnUserStatsStored;
    protected Callback<UserAchievementStored_t> _c_OnUserAchievementStored;
    #region gameIds
    /// <summary>
    /// Stats callbacks are accepted only for one of these two IDs; any other game ID is ignored.
    /// </summary>
    private const ulong GameID = 327070;
    private const ulong TestGameID = 534530;
    #endregion
    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType {
        get { return DontDestroyOnLoadStaticTagFinderObjectType.SteamAchievmentsClient; }
    }
    private void OnEnable() {
        // A new dictionary is built on each enable, so repeated enables never add duplicate keys.
        // Each entry here has a single level, and both name strings match the enum name.
        _achievments = new System.Collections.Generic.Dictionary<SteamAchievmentType, SteamAchievment>();

        _achievments.Add(SteamAchievmentType.ACH_CHARACTER_RENA, new SteamAchievment(SteamAchievmentType.ACH_CHARACTER_RENA, "ACH_CHARACTER_RENA", "ACH_CHARACTER_RENA", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_SEQUENCE_COMPLETED_ONBOARDING, new SteamAchievment(SteamAchievmentType.ACH_SEQUENCE_COMPLETED_ONBOARDING, "ACH_SEQUENCE_COMPLETED_ONBOARDING", "ACH_SEQUENCE_COMPLETED_ONBOARDING", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_TRADE, new SteamAchievment(SteamAchievmentType.ACH_TRADE, "ACH_TRADE", "ACH_TRADE", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_VICTORY_LARGE, new SteamAchievment(SteamAchievmentType.ACH_VICTORY_LARGE, "ACH_VICTORY_LARGE", "ACH_VICTORY_LARGE", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_PILES_COLLECTED_CASTLE, new SteamAchievment(SteamAchievmentType.ACH_PILES_COLLECTED_CASTLE, "ACH_PILES_COLLECTED_CASTLE", "ACH_PILES_COLLECTED_CASTLE", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_BUILD_BEDS, new SteamAchievment(SteamAchievmentType.ACH_BUILD_BEDS, "ACH_BUILD_BEDS", "ACH_BUILD_BEDS", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_SCAVENGE_COMBAT, new SteamAchievment(SteamAchievmentType.ACH_SCAVENGE_COMBAT, "ACH_SCAVENGE_COMBAT", "ACH_SCAVENGE_COMBAT", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_FEEDBACK, new SteamAchievment(SteamAchievmentType.ACH_FEEDBACK, "ACH_FEEDBACK", "ACH_FEEDBACK", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_FEED_CHICKENS, new SteamAchievment(SteamAchievmentType.ACH_FEED_CHICKENS, "ACH_FEED_CHICKENS", "ACH_FEED_CHICKENS", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_ITEMS_OWNED_VALUABLES, new SteamAchievment(SteamAchievmentType.ACH_ITEMS_OWNED_VALUABLES, "ACH_ITEMS_OWNED_VALUABLES", "ACH_ITEMS_OWNED_VALUABLES", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_ALERT_LEVEL_MAX, new SteamAchievment(SteamAchievmentType.ACH_ALERT_LEVEL_MAX, "ACH_ALERT_LEVEL_MAX", "ACH_ALERT_LEVEL_MAX", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_BUILD_ALL_BUILDINGS_PROLOGUE, new SteamAchievment(SteamAchievmentType.ACH_BUILD_ALL_BUILDINGS_PROLOGUE, "ACH_BUILD_ALL_BUILDINGS_PROLOGUE", "ACH_BUILD_ALL_BUILDINGS_PROLOGUE", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_BASTION_POWER_MAX, new SteamAchievment(SteamAchievmentType.ACH_BASTION_POWER_MAX, "ACH_BASTION_POWER_MAX", "ACH_BASTION_POWER_MAX", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_SCENARIO_COMPLETED_ONBOARDING, new SteamAchievment(SteamAchievmentType.ACH_SCENARIO_COMPLETED_ONBOARDING, "ACH_SCENARIO_COMPLETED_ONBOARDING", "ACH_SCENARIO_COMPLETED_ONBOARDING", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_FINAL_VICTORY, new SteamAchievment(SteamAchievmentType.ACH_FINAL_VICTORY, "ACH_FINAL_VICTORY", "ACH_FINAL_VICTORY", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_SCENARIO_COMPLETED_SCAVENGER, new SteamAchievment(SteamAchievmentType.ACH_SCENARIO_COMPLETED_SCAVENGER, "ACH_SCENARIO_COMPLETED_SCAVENGER", "ACH_SCENARIO_COMPLETED_SCAVENGER", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_SCENARIO_COMPLETED_DEFENDER, new SteamAchievment(SteamAchievmentType.ACH_SCENARIO_COMPLETED_DEFENDER, "ACH_SCENARIO_COMPLETED_DEFENDER", "ACH_SCENARIO_COMPLETED_DEFENDER", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_SCENARIO_COMPLETED_SURVIVALIST, new SteamAchievment(SteamAchievmentType.ACH_SCENARIO_COMPLETED_SURVIVALIST, "ACH_SCENARIO_COMPLETED_SURVIVALIST", "ACH_SCENARIO_COMPLETED_SURVIVALIST", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_WIN_ALL_BATTLES, new SteamAchievment(SteamAchievmentType.ACH_WIN_ALL_BATTLES, "ACH_WIN_ALL_BATTLES", "ACH_WIN_ALL_BATTLES", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_ENEMY_FLEE, new SteamAchievment(SteamAchievmentType.ACH_ENEMY_FLEE, "ACH_ENEMY_FLEE", "ACH_ENEMY_FLEE", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_NEW_CHARACTER, new SteamAchievment(SteamAchievmentType.ACH_NEW_CHARACTER, "ACH_NEW_CHARACTER", "ACH_NEW_CHARACTER", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_KILL_ENEMY_GUARD, new SteamAchievment(SteamAchievmentType.ACH_KILL_ENEMY_GUARD, "ACH_KILL_ENEMY_GUARD", "ACH_KILL_ENEMY_GUARD", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_KILL_3_ENEMY_GUARDS, new SteamAchievment(SteamAchievmentType.ACH_KILL_3_ENEMY_GUARDS, "ACH_KILL_3_ENEMY_GUARDS", "ACH_KILL_3_ENEMY_GUARDS", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_SCOUTING_GROUP, new SteamAchievment(SteamAchievmentType.ACH_SCOUTING_GROUP, "ACH_SCOUTING_GROUP", "ACH_SCOUTING_GROUP", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_CHARACTER_ALL, new SteamAchievment(SteamAchievmentType.ACH_CHARACTER_ALL, "ACH_CHARACTER_ALL", "ACH_CHARACTER_ALL", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_CHARACTER_GERARD, new SteamAchievment(SteamAchievmentType.ACH_CHARACTER_GERARD, "ACH_CHARACTER_GERARD", "ACH_CHARACTER_GERARD", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_CHARACTER_DEMETRIUS, new SteamAchievment(SteamAchievmentType.ACH_CHARACTER_DEMETRIUS, "ACH_CHARACTER_DEMETRIUS", "ACH_CHARACTER_DEMETRIUS", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_CHARACTER_MIKEL, new SteamAchievment(SteamAchievmentType.ACH_CHARACTER_MIKEL, "ACH_CHARACTER_MIKEL", "ACH_CHARACTER_MIKEL", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_CHARACTER_JACOB, new SteamAchievment(SteamAchievmentType.ACH_CHARACTER_JACOB, "ACH_CHARACTER_JACOB", "ACH_CHARACTER_JACOB", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_CHARACTER_KIMBRA, new SteamAchievment(SteamAchievmentType.ACH_CHARACTER_KIMBRA, "ACH_CHARACTER_KIMBRA", "ACH_CHARACTER_KIMBRA", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_CHARACTER_ROSE, new SteamAchievment(SteamAchievmentType.ACH_CHARACTER_ROSE, "ACH_CHARACTER_ROSE", "ACH_CHARACTER_ROSE", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_FULL_HOUSE, new SteamAchievment(SteamAchievmentType.ACH_FULL_HOUSE, "ACH_FULL_HOUSE", "ACH_FULL_HOUSE", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_GALVIK_RETURNS, new SteamAchievment(SteamAchievmentType.ACH_GALVIK_RETURNS, "ACH_GALVIK_RETURNS", "ACH_GALVIK_RETURNS", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_BASTION_FOOD_BONUS, new SteamAchievment(SteamAchievmentType.ACH_BASTION_FOOD_BONUS, "ACH_BASTION_FOOD_BONUS", "ACH_BASTION_FOOD_BONUS", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_BASTION_STRENGTH_50, new SteamAchievment(SteamAchievmentType.ACH_BASTION_STRENGTH_50, "ACH_BASTION_STRENGTH_50", "ACH_BASTION_STRENGTH_50", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_BASTION_STRENGTH_75, new SteamAchievment(SteamAchievmentType.ACH_BASTION_STRENGTH_75, "ACH_BASTION_STRENGTH_75", "ACH_BASTION_STRENGTH_75", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_COLLECT_ALL_TREASURES, new SteamAchievment(SteamAchievmentType.ACH_COLLECT_ALL_TREASURES, "ACH_COLLECT_ALL_TREASURES", "ACH_COLLECT_ALL_TREASURES", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_NO_ONE_DIES, new SteamAchievment(SteamAchievmentType.ACH_NO_ONE_DIES, "ACH_NO_ONE_DIES", "ACH_NO_ONE_DIES", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_SHORTCUTS, new SteamAchievment(SteamAchievmentType.ACH_SHORTCUTS, "ACH_SHORTCUTS", "ACH_SHORTCUTS", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_SHOOT_TREBUCHET, new SteamAchievment(SteamAchievmentType.ACH_SHOOT_TREBUCHET, "ACH_SHOOT_TREBUCHET", "ACH_SHOOT_TREBUCHET", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_SCOUTING_MAX, new SteamAchievment(SteamAchievmentType.ACH_SCOUTING_MAX, "ACH_SCOUTING_MAX", "ACH_SCOUTING_MAX", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_CRAFT_SWORD, new SteamAchievment(SteamAchievmentType.ACH_CRAFT_SWORD, "ACH_CRAFT_SWORD", "ACH_CRAFT_SWORD", new int[] {1}));
        _achievments.Add(SteamAchievmentType.ACH_CRAFT_HEAVY_ARMOUR, new SteamAchievment(SteamAchievmentType.ACH_CRAFT_HEAVY_ARMOUR, "ACH_CRAFT_HEAVY_ARMOUR", "ACH_CRAFT_HEAVY_ARMOUR", new int[] {1}));

        // The table is filled before this check, so the lookups in Increase stay valid even
        // without Steam.
        if(!SteamManager.Initialized)
            return;

        // Each handler is bound before stats are requested, so the received reply has a listener.
        _c_OnUserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        _c_OnUserAchievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
        _c_OnUserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);

        // The reply arrives later through OnUserStatsReceived; until then the table holds default
        // state.
        SteamUserStats.RequestCurrentStats();
    }

    public void TryAddBedsAchievement() {
        var dormitoryObjects = StaticTagFinder.InteractiveObjectManager.GetDormitoryObjects();
        int bedsCount = 0;
        // Sums sleeping spots across all dormitories: two dormitories with 3 and 2 spots give 5.
        for(int i = 0; i<dormitoryObjects.Count; i++) {
            bedsCount += dormitoryObjects[i].BedSleepingManager.SleepingSpots.Count;
        }

        // The counts must match exactly, so with 5 spots the achievement is granted only for 5
        // playable characters; more beds than characters grants nothing.
        if(StaticTagFinder.CharactersRefManager.GetPlayableCharacters().Count == bedsCount) {
            StaticTagFinder.SteamAchievmentsClient.AddAchievment(SteamAchievmentType.ACH_BUILD_BEDS);
        }
    }

    public void AddAchievment(SteamAchievmentType achievmentType) {
        // Mod sessions never record achievements.
        if(LoadingManager.IsMod)
            return;

        Debug.Log("AddAchievment: " + achievmentType);
        // Each call counts as one step of progress.
        Increase((int)achievmentType, 1);
    }

    /// <summary>
    /// Marked as a remote call, so the ID may come from another machine and is validated before
    /// use.
    /// </summary>
    [RPC]
    public void Increase(int achievmentId, int value) {
        if(!SteamManager.Initialized)
            return;

        SteamAchievmentType steamAchievmentType = (SteamAchievmentType)achievmentId;
        // Negative IDs and values missing from the table are logged and dropped instead of
        // throwing on the lookup.
        if(achievmentId < 0 || _achievments.ContainsKey(steamAchievmentType) == false) {
            Debug.LogError("Non-existent achievment passed from server - dumping message.");
            return;
        }

        _achievments[steamAchievmentType].Increase(value);
        // Stats are stored after every single increase.
        SteamUserStats.StoreStats();
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback) {
        if(!SteamManager.Initialized)
            return;

        // Replies for other game IDs are left unhandled.
        if(pCallback.m_nGameID == GameID || pCallback.m_nGameID == TestGameID) {
            foreach(var achievment in _achievments.Values) {
                for(int i = 0; i < achievment.Levels.Length; i++) {
                    // Multi-level achievements use Tag as a format string with a 1-based level, so
                    // index 0 reads level 1. Single-level ones, which is every entry here, use the
                    // tag as is. A failed read only logs a warning and leaves that flag unchanged.
                    if(!SteamUserStats.GetAchievement(achievment.Levels.Length > 1 ? string.Format(achievment.Tag, i+1) : achievment.Tag, out achievment.Achieved[i])) {
                        Debug.LogWarningFormat("Failed to get achievment {0} (i={1}): is tag setup properly?", achievment.Tag, i);
                    }
                }
                
                // The stat name is the enum name followed by SteamAchievment.STAT; a failed read
                // logs a warning and the loop continues.
                if(!SteamUserStats.GetStat(string.Format("{0}{1}", achievment.AchievmentType.ToString(), SteamAchievment.STAT), out achievment.Progress)) {
                    Debug.LogWarningFormat("Failed to get stat {0}{1}: is tag setup properly?", achievment.AchievmentType.ToString(), SteamAchievment.STAT);
                }
            }

            // Runs once after every achievement has been read.
            SteamUserStats.StoreStats();
        }
    }

    private void OnUserAchievementStored(UserAchievementStored_t pCallback) {
        if(!SteamManager.Initialized)
            return;

        // Only logs the name of the unlocked achievement.
        Debug.LogFormat("Achievment unlocked: {0}", pCallback.m_rgchAchievementName);
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback) {
        if(!SteamManager.Initialized)
            return;

        // Only logs that the store has completed.
        Debug.Log("Steam UserStats have been stored!");
    }
}
