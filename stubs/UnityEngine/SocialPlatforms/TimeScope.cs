// Stand-in for the engine's UnityEngine.SocialPlatforms namespace: the time span of a leaderboard query.
namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }
}
