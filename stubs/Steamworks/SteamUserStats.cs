// Stand-in for Steamworks.NET's SteamUserStats: no user is signed in, so stats and achievements are
// neither read nor stored; every call answers with its failure value and raises no callback.
namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() { return false; }

        public static bool StoreStats() { return false; }

        public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }

        public static bool SetStat(string pchName, int nData) { return false; }

        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }

        public static bool SetAchievement(string pchName) { return false; }

        public static bool ClearAchievement(string pchName) { return false; }
    }
}
