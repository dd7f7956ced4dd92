// Stand-in for Steamworks.NET's SteamFriends: there is no overlay, so a page asked for is not shown.
namespace Steamworks
{
    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string pchURL) { }
    }
}
