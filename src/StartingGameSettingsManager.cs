/// <summary>
/// Holds the starting game settings for the current game. They are created empty on first read and
/// dropped whenever the menu starts loading. They come from the first row of a save table, which
/// then answers save requests by writing the current settings back, or from
/// SetStartingGameSettings, which also pushes them to the characters database. LoadModData appends
/// the ids of characters playable at start, without checking for duplicates.
/// </summary>
public class StartingGameSettingsManager : DontDestroyOnLoadStaticTagFinderObject
{
    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType { get { return DontDestroyOnLoadStaticTagFinderObjectType.StartingGameSettingsManager; } }

    private StartingGameSettings startingGameSettings_;
    public StartingGameSettings StartingGameSettings
    {
        get
        {
            return startingGameSettings_ ?? (startingGameSettings_ = new StartingGameSettings());
        }
        private set
        {
            startingGameSettings_ = value;
        }
    }

    private void Start()
    {
        StaticTagFinder.SceneLoader.OnMenuStartLoaded += () => { startingGameSettings_ = null; };
    }

    public void LoadStartingGameSetting(ISaveGameTable table)
    {
        var row = table.Rows[0] as StartingGameSettingsSaveGameRow;
        StartingGameSettings = row.StartingGameSettings;
        row.OnSaveRequested += this.OnSave;
    }

    public void SetStartingGameSettings(StartingGameSettings gameSettings)
    {
        StartingGameSettings = gameSettings;
        StaticTagFinder.CharactersDatabase.SetDataFromStartingGameSettings(gameSettings);
    }

    private void OnSave(ISaveGameRow row)
    {
        row.SetData(StartingGameSettings);
    }

    public void LoadModData(ModData modData)
    {
        for (int i = 0; i < modData.CharactersData.Count; i++)
        {
            if (modData.CharactersData[i].IsPlayableAtStart)
            {
                StartingGameSettings.StartingCharacters.Add(modData.CharactersData[i].Id);
            }
        }
    }
}
