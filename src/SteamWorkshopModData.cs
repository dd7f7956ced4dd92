/*
 * Wraps one installed Workshop subscription. The constructor reads only Main.xml from the install
 * folder into a MainModule and records that folder, while the full ModData is loaded later by
 * TryInitModData from the same folder and marked as a Workshop mod.
 */
using Steamworks;
using System.IO;

public class SteamWorkshopModData
{
    public PublishedFileId_t PublishedFileId_T { get; private set; }

    public ModData ModData { get { return modData_; } }
    public MainModule MainModule { get; private set; }

    private ModData modData_;
    private bool _wasModDataInited;

    public SteamWorkshopModData(string folder, PublishedFileId_t publishedFileId_T)
    {
        this.PublishedFileId_T = publishedFileId_T;
        this.MainModule = new MainModule();
        // The MainModule passed in is replaced by whatever LoadDataFromXml returns, so
        // PathToLocalStorage is set on the returned object.
        this.MainModule = SiegeModSaver.LoadDataFromXml(Path.Combine(folder, "Main.xml"), this.MainModule);
        this.MainModule.PathToLocalStorage = folder;
    }

    /// <summary>
    /// The load is retried on every call until LoadFromFolder reports success, which is returned.
    /// </summary>
    public bool TryInitModData()
    {
        if (!_wasModDataInited)
        {
            _wasModDataInited = SiegeModSaver.LoadFromFolder(this.MainModule.PathToLocalStorage, out modData_, true, true);
            modData_.IsSteamWorkshopMod = true;
        }
        return _wasModDataInited;
    }
}
