/*
 * Publishes, updates, downloads and unsubscribes game scenarios through the Steamworks UGC API.
 * Each asynchronous request's outcome reaches a private handler, and on success that handler
 * raises a public event carrying the published file id. Uploading takes two stages: CreateItem
 * reports a new item id to OnCreateNewWorkshopItemCallResult, which starts an item update, fills
 * it through UpdateScenarioInfo, saves the mod locally and submits it. _modDataScenario carries
 * the scenario from the public method to that handler, so a second call made before the first
 * create result arrives overwrites it. CheckAndDownloadSubscribedScenarios sorts subscribed items
 * into ones to download and installed ones handed to the main menu.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public class SteamWorkshopManager
{
    /// <summary>
    /// Guards the lazy caching in CurrentAppId, so SteamUtils.GetAppID is called at most once.
    /// </summary>
    private bool wasAppIdInited_;
    private AppId_t appId_;
    /// <summary>
    /// Each CallResult follows one pending SteamAPICall_t at a time; calling Set again on the same
    /// object makes it follow the newer call instead.
    /// </summary>
    private CallResult<CreateItemResult_t> _createCallResult;
    private CallResult<SubmitItemUpdateResult_t> _uploadCallResult;
    private CallResult<SubmitItemUpdateResult_t> _updateCallResult;
    /// <summary>
    /// A Callback rather than a CallResult, so it receives every DownloadItemResult_t Steam
    /// broadcasts, including downloads this class did not request; OnDownloadItemCallback filters
    /// them by app id.
    /// </summary>
    private Callback<DownloadItemResult_t> _downloadCallback;
    private CallResult<RemoteStorageUnsubscribePublishedFileResult_t> _unsubscribeCallResult;
    /// <summary>
    /// Update handle for the create-then-upload path only; UpdateWorkshopScenario keeps its own
    /// local handle.
    /// </summary>
    private UGCUpdateHandle_t _startItemUpdateHandle;
    private PublishedFileId_t _cachedScenarioFileId;
    private ModData _modDataScenario;
    /// <summary>
    /// Rebuilt on each CheckAndDownloadSubscribedScenarios call that finds at least one
    /// subscription.
    /// </summary>
    private PublishedFileId_t[] _subscribedMods;

    public event System.Action<PublishedFileId_t> OnScenarioUploaded;
    public event System.Action<PublishedFileId_t> OnScenarioUpdated;
    public event System.Action<PublishedFileId_t> OnScenarioDownloaded;
    public event System.Action<PublishedFileId_t> OnScenarioUnsubscribed;

    public SteamWorkshopManager()
    {
        _createCallResult = CallResult<CreateItemResult_t>.Create(OnCreateNewWorkshopItemCallResult);
        _uploadCallResult = CallResult<SubmitItemUpdateResult_t>.Create(OnUploadWorkshopItemCallResult);
        _updateCallResult = CallResult<SubmitItemUpdateResult_t>.Create(OnUpdateWorkshopItemCallResult);
        _downloadCallback = Callback<DownloadItemResult_t>.Create(OnDownloadItemCallback);
        _unsubscribeCallResult = CallResult<RemoteStorageUnsubscribePublishedFileResult_t>.Create(OnUnsubscribeFromScenarioCallResult);
    }

    /// <summary>
    /// Read lazily rather than in the constructor, so Steam only has to be initialised by the time
    /// the id is first needed.
    /// </summary>
    public AppId_t CurrentAppId
    {
        get
        {
            if (!wasAppIdInited_)
            {
                appId_ = SteamUtils.GetAppID();
                wasAppIdInited_ = true;
            }

            return appId_;
        }
    }

    /// <summary>
    /// Only asks Steam for a new empty item; title, content and preview are attached later in
    /// OnCreateNewWorkshopItemCallResult, after the id is known.
    /// </summary>
    public void UploadScenarioToWorkshop(ModData scenario)
    {
        _modDataScenario = scenario;
        SteamAPICall_t apiCall = SteamUGC.CreateItem(CurrentAppId, EWorkshopFileType.k_EWorkshopFileTypeFirst);
        _createCallResult.Set(apiCall);
    }

    /// <summary>
    /// Replaces only the content folder of an existing item; title, description and preview are
    /// left as they are on the Workshop. Completion is reported through
    /// OnUpdateWorkshopItemCallResult and OnScenarioUpdated.
    /// </summary>
    public void UpdateWorkshopScenario(ulong publishedWorkshopId, ModData scenario)
    {
        _modDataScenario = scenario;
        PublishedFileId_t pubFileId = new PublishedFileId_t(publishedWorkshopId);
        UGCUpdateHandle_t hNewContent = SteamUGC.StartItemUpdate(CurrentAppId, pubFileId);
        // The content folder is the scenario's app-data folder, derived from its mod name, so the
        // scenario is expected to be saved there already.
        string fullPath = SiegeModSaver.GeneratePathToAppDataMod(scenario.MainModule.ModName);
        if (!SteamUGC.SetItemContent(hNewContent, fullPath))
        {
            // The failure is only logged; the update is still submitted below.
            Debug.LogErrorFormat("[SteamWorkshopManager] Cant set item content folder: \"{0}\"", fullPath);
        }

        SteamAPICall_t apiCall = SteamUGC.SubmitItemUpdate(hNewContent, "Update scenario commit");
        _updateCallResult.Set(apiCall);
    }

    /// <summary>
    /// Items needing an update get a download request and are left out of the list passed to the
    /// menu; installed, current items whose install info can be read are listed. With no
    /// subscriptions at all, InitSteamEditorButtons is not called, while subscriptions that yield
    /// no installed item pass an empty list.
    /// </summary>
    public void CheckAndDownloadSubscribedScenarios()
    {
        uint numSubscribedItems = SteamUGC.GetNumSubscribedItems();
        if (numSubscribedItems > 0)
        {
            _subscribedMods = new PublishedFileId_t[numSubscribedItems];
            SteamUGC.GetSubscribedItems(_subscribedMods, numSubscribedItems);

            List<SteamWorkshopModData> steamWorkshopModData = new List<SteamWorkshopModData>();
            for (int i = 0; i < numSubscribedItems; i++)
            {
                PublishedFileId_t publishedFileId_T = _subscribedMods[i];

                uint itemState = SteamUGC.GetItemState(publishedFileId_T);

                // itemState is a bit field, and the update bit is tested first, so an installed
                // item that is also stale is downloaded, not listed. Example: state 13 (Subscribed
                // 1 + Installed 4 + NeedsUpdate 8) takes this branch, while state 5 (Subscribed +
                // Installed) falls to the next one.
                if ((EItemState.k_EItemStateNeedsUpdate & (EItemState) itemState) != 0) // Item update required
                {
                    Debug.LogFormat("[SteamWorkshopManager] Updating mod {0} . . .", publishedFileId_T.m_PublishedFileId);
                    // The second argument asks for high priority. The returned bool is ignored,
                    // and the outcome arrives later through _downloadCallback.
                    SteamUGC.DownloadItem(publishedFileId_T, true);
                }
                else if ((EItemState.k_EItemStateInstalled & (EItemState) itemState) != 0) // Item is there locally
                {
                    Debug.LogFormat("[SteamWorkshopManager] Item with ID={0} has been installed and ready to import in editor", publishedFileId_T.m_PublishedFileId);

                    ulong sizeOnDisk;
                    string folder;
                    uint lastModified;

                    // 10000000 is the buffer length allowed for the folder path; when Steam
                    // reports no install info, the item is skipped without a log line.
                    if (SteamUGC.GetItemInstallInfo(publishedFileId_T, out sizeOnDisk, out folder, 10000000, out lastModified))
                    {
                        Debug.LogFormat("Adding to list steam workshop scenario with next info: size: {0}; folder: \"{1}\"; last modified: {2}", sizeOnDisk, folder, lastModified);

                        steamWorkshopModData.Add(new SteamWorkshopModData(folder, publishedFileId_T));
                    }
                }
                else
                {
                    Debug.LogFormat("[SteamWorkshopManager] There is no need to update mod {0}", publishedFileId_T.m_PublishedFileId);
                }
            }

            StaticTagFinder.MainMenu.UiModSelector.InitSteamEditorButtons(steamWorkshopModData);
        }
        else
        {
            Debug.Log("[SteamWorkshopManager] There is no subscribed items. Nothing to update/upgrade/read");
        }
    }

    /// <summary>
    /// The unsubscribe request is wrapped in the lambda given to the decision window, so nothing
    /// reaches Steam unless that window runs it.
    /// </summary>
    public void UnsubscribeWithConfirmation(PublishedFileId_t publishedFileId_T)
    {
        StaticTagFinder.UiWindowDecision.Init(() =>
        {
            SteamAPICall_t apiCall = SteamUGC.UnsubscribeItem(publishedFileId_T);
            _unsubscribeCallResult.Set(apiCall);
        }, "Do you really want to delete this scenario (you could subscribe in any moment on steam workshop)?");
    }

    /// <summary>
    /// Requires _startItemUpdateHandle from StartItemUpdate and a set _modDataScenario, both of
    /// which OnCreateNewWorkshopItemCallResult supplies before calling it. Each setter failure is
    /// logged, and the remaining setters still run, so a partly filled update can still be
    /// submitted.
    /// </summary>
    private void UpdateScenarioInfo()
    {
        MainModule mainModule = _modDataScenario.MainModule;
        string title = mainModule.ScenarioTitle;
        string description = mainModule.ModDescription;
        // ThumbnailURL is handed to SetItemPreview, which takes a local image file path.
        string previewPath = mainModule.ThumbnailURL;
        string previewFolder = SiegeModSaver.GeneratePathToAppDataMod(mainModule.ModName);

        if (!SteamUGC.SetItemTitle(_startItemUpdateHandle, title))
        {
            Debug.LogErrorFormat("[SteamWorkshopManager] Can't set mod title to \"{0}\"", title);
        }

        if (!SteamUGC.SetItemDescription(_startItemUpdateHandle, description))
        {
            Debug.LogErrorFormat("[SteamWorkshopManager] Can't set description to \"{0}\"", description);
        }

        if (!SteamUGC.SetItemPreview(_startItemUpdateHandle, previewPath))
        {
            Debug.LogErrorFormat("[SteamWorkshopManager] Can't set item preview to \"{0}\"", previewPath);
        }

        if (!SteamUGC.SetItemContent(_startItemUpdateHandle, previewFolder))
        {
            Debug.LogErrorFormat("[SteamWorkshopManager] Cant set item content folder: \"{0}\"", previewFolder);
        }
    }

    #region Steam CallBacks

    /// <summary>
    /// On failure it returns before StartItemUpdate, so no content is sent and no event is raised.
    /// On success the new id is written into MainModule before SaveModToAppData, and the save
    /// happens before SubmitItemUpdate, so the submitted folder already holds its own
    /// SteamWorkshopUID.
    /// </summary>
    private void OnCreateNewWorkshopItemCallResult(CreateItemResult_t callResult, bool ioFailure)
    {
        Debug.LogFormat("[SteamWorkshopManager] OnCreateNewWorkshopItemResult HAS BEEN CALLED!");
        if (ioFailure || callResult.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogErrorFormat("[SteamWorkshopManager] There is some error during processing save request! Info: \"{0}\"; ioFailure: {1}", callResult.m_eResult, ioFailure);
            return;
        }

        this._cachedScenarioFileId = callResult.m_nPublishedFileId;
        _modDataScenario.MainModule.SteamWorkshopUID = _cachedScenarioFileId.m_PublishedFileId;
        this._startItemUpdateHandle = SteamUGC.StartItemUpdate(CurrentAppId, _cachedScenarioFileId);
        UpdateScenarioInfo();
        SiegeModSaver.SaveModToAppData(_modDataScenario);
        SteamAPICall_t apiCall = SteamUGC.SubmitItemUpdate(_startItemUpdateHandle, "Initial commit");
        _uploadCallResult.Set(apiCall);
    }

    /// <summary>
    /// Final stage of the create-then-upload path; OnScenarioUploaded gets the id reported by this
    /// submit result.
    /// </summary>
    private void OnUploadWorkshopItemCallResult(SubmitItemUpdateResult_t callResult, bool ioFailure)
    {
        Debug.LogFormat("[SteamWorkshopManager] OnUploadWorkshopItemCallResult HAS BEEN REACHED!");
        if (ioFailure || callResult.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogErrorFormat("[SteamWorkshopManager] There is some error during processing request! Info: \"{0}\"; ioFailure: {1}", callResult.m_eResult, ioFailure);
            return;
        }

        if (callResult.m_eResult == EResult.k_EResultOK)
        {
            Debug.Log("[SteamWorkshopManager] Successfully uploaded scenario to steam workshop");
            OnScenarioUploaded?.Invoke(callResult.m_nPublishedFileId);
        }
    }

    private void OnUpdateWorkshopItemCallResult(SubmitItemUpdateResult_t callResult, bool ioFailure)
    {
        Debug.LogFormat("[SteamWorkshopManager] OnUpdateWorkshopItemCallResult HAS BEEN REACHED!");
        if (ioFailure || callResult.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogErrorFormat("[SteamWorkshopManager] There is some error during processing request! Info: \"{0}\"; ioFailure: {1}", callResult.m_eResult, ioFailure);
            return;
        }

        if (callResult.m_eResult == EResult.k_EResultOK)
        {
            Debug.Log("[SteamWorkshopManager] Successfully updated scenario on steam workshop");
            OnScenarioUpdated?.Invoke(callResult.m_nPublishedFileId);
        }
    }

    /// <summary>
    /// Because this callback sees every download result, only successful ones for this app raise
    /// OnScenarioDownloaded; failures are logged and dropped.
    /// </summary>
    private void OnDownloadItemCallback(DownloadItemResult_t result)
    {
        Debug.LogFormat("[SteamWorkshopManager] Download Item has callback been reached with result {0}", result.m_eResult);
        if (result.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogErrorFormat("[SteamWorkshopManager] There is some error during processing request! Info: \"{0}\"", result.m_eResult);
            return;
        }

        if (result.m_unAppID == CurrentAppId)
        {
            Debug.LogFormat("[SteamWorkshopManager] Successfully downloaded mod {0} from steam workshop", result.m_nPublishedFileId.m_PublishedFileId);
            OnScenarioDownloaded?.Invoke(result.m_nPublishedFileId);
        }
    }

    /// <summary>
    /// Only m_eResult decides success here; ioFailure is just included in the error log.
    /// </summary>
    private void OnUnsubscribeFromScenarioCallResult(RemoteStorageUnsubscribePublishedFileResult_t callResult, bool ioFailure)
    {
        Debug.LogFormat("[SteamWorkshopManager] OnUnsubscribeFromScenarioCallResult HAS BEEN REACHED!");
        if (callResult.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogErrorFormat("[SteamWorkshopManager] There is some error during processing request! Info: \"{0}\"; ioFailure: {1}", callResult.m_eResult, ioFailure);
            return;
        }

        if (callResult.m_eResult == EResult.k_EResultOK)
        {
            Debug.Log("[SteamWorkshopManager] Successfully unsubscribed from mod on steam workshop. It will be removed locally after closing game");
            // The file stays installed until the game closes, as the log line notes, so listeners
            // get the id while the local copy still exists.
            OnScenarioUnsubscribed?.Invoke(callResult.m_nPublishedFileId);
        }
    }

    #endregion
}
