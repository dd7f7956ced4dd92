// Stand-in for Steamworks.NET's answer structures (the *_t results that callbacks and call results
// carry), with the fields the game reads. The service never sends them here.
namespace Steamworks
{
    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct DownloadItemResult_t
    {
        public AppId_t m_unAppID;
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
    }

    public struct RemoteStorageUnsubscribePublishedFileResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
    }

    public struct UserStatsStored_t
    {
    }

    public struct UserAchievementStored_t
    {
        public string m_rgchAchievementName;
    }
}
