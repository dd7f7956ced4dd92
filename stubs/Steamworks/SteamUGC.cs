// Stand-in for Steamworks.NET's SteamUGC (the workshop): no user and no subscribed items. Calls that
// would reach the service return their failure values (false, zero counts, invalid handles) and no
// call result or callback is ever raised.
namespace Steamworks
{
    public static class SteamUGC
    {
        /// <summary>
        /// Always Invalid, so no CreateItemResult_t follows; Steamworks.NET returns a handle for
        /// the call result.
        /// </summary>
        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType) { return SteamAPICall_t.Invalid; }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID) { return UGCUpdateHandle_t.Invalid; }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle) { return false; }

        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription) { return false; }

        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile) { return false; }

        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder) { return false; }

        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote) { return SteamAPICall_t.Invalid; }

        public static uint GetNumSubscribedItems() { return 0; }

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries) { return 0; }

        public static uint GetItemState(PublishedFileId_t nPublishedFileID) { return 0; }

        public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority) { return false; }

        /// <summary>
        /// Always false with a null folder; Steamworks.NET fills these outputs for an installed
        /// item.
        /// </summary>
        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            punSizeOnDisk = 0;
            pchFolder = null;
            punTimeStamp = 0;
            return false;
        }

        public static SteamAPICall_t UnsubscribeItem(PublishedFileId_t nPublishedFileID) { return SteamAPICall_t.Invalid; }
    }
}
