// Stand-in for Steamworks.NET's SteamUtils: without the client there is no app id (0).
namespace Steamworks
{
    public static class SteamUtils
    {
        public static AppId_t GetAppID() { return new AppId_t(0); }
    }
}
