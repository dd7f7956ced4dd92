/*
 * Starts a playthrough and exposes saved game numbering. A load or new-game request first passes a
 * check that may show an integrated graphics warning in the start menu scene. It then reaches a
 * one-shot guard that raises OnGameWillBeStarted and runs the scene-loading action. The guard is
 * cleared on every scene change. Game number and branch come from the global save, and consistent
 * data is held here for other code to read.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Application = UnityEngine.Application;

/// <summary>
/// Class for managing game data/information.
/// </summary>
public class GameManager : DontDestroyOnLoadStaticTagFinderObject
{
    /// <summary>
    /// Global save key of the current game number; branch keys append that number, so game 3 reads
    /// its branch from "GameNumberBranch3".
    /// </summary>
    public const string GameNumberKey = "GameNumber";
    public const string GAME_NUMBER_BRANCH = "GameNumberBranch";
    public const string FirstGameKey = "FirstGame";
    public const string IsFirstGameEverStarted = "IsFirstGameEverStarted";

    public ConsistentDataSaveGameRow ConsistentData;

    public int SessionNumber;

    private bool _gameStarted = false;

    #region Properties

    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType
    {
        get { return DontDestroyOnLoadStaticTagFinderObjectType.GameInfoManager; }
    }
    
    public int GameNumber
    {
        get { return GlobalDataSave.GetInt(GameNumberKey);}
    }

    /// <summary>
    /// Returns the branch saved for the current playthrough, 1 if none is saved.
    /// </summary>
    public int GameBranch
    {
        // Uses the same key format as GameBranchNumber, applied to GameNumber.
        get { return GlobalDataSave.GetInt(GAME_NUMBER_BRANCH + GameNumber, 1); }
    }

    public string GameName
    {
        get { return "Base Game"; }
    }
    #endregion

    void Start()
    {
        // Clears the started flag on each scene change, so a request made in the new scene can
        // start a game again.
        StaticTagFinder.SceneLoader.OnSceneChanged += () => { _gameStarted = false; };
    }

    public void RequestLoadGame()
    {
        PreInitGame(() =>
        {
            StaticTagFinder.SceneLoader.SkipIntro = true;
            StaticTagFinder.LoadingScreen.ShowLoadingScreen(() => StaticTagFinder.SceneLoader.StartScene("SiegeMainScene"));
        }, false);
    }
    
    public void RequestNewGame()
    {
        PreInitGame(() =>
        {
            StaticTagFinder.SceneLoader.SkipIntro = false;
            StaticTagFinder.LoadingScreen.ShowLoadingScreen(() => StaticTagFinder.SceneLoader.StartScene("IntroScene"));
        }, true);
    }

    private void PreInitGame(Action initGameAction, bool newGame)
    {
        // In this case InitGame becomes the decision window's callback instead of running at once.
        if (SceneManager.GetActiveScene().name == "MenuStart" && HardwareManager.CheckIntegratedGraphicCard())
        {
            StaticTagFinder.UiWindowDecision.Init(() => InitGame(initGameAction, newGame), LanguageManager.Translate("IntegratedCardWarning"), null, null, true);
        }
        else
        {
            InitGame(initGameAction, newGame);
        }
    }

    private void InitGame(Action initGameAction, bool newGame)
    {
        // Repeated requests before the next scene change are ignored, so the loading action runs
        // only once.
        if (_gameStarted)
            return;
        _gameStarted = true;
        // Listeners learn whether this is a new game (true) or a load (false) before the scene
        // load begins.
        OnGameWillBeStarted?.Invoke(newGame);
        initGameAction();
    }

    public int GameBranchNumber(int gameNumber)
    {
        return GlobalDataSave.GetInt(string.Format("{0}{1}", GAME_NUMBER_BRANCH, gameNumber), 1);
    }

    public event Action<bool> OnGameWillBeStarted;

    public void LoadConsistentData(ISaveGameTable table)
    {
        // Takes only the first row, so the table needs at least one.
        ConsistentData = table.Rows[0] as ConsistentDataSaveGameRow;
        Debug.LogFormat("Loaded changeset{0}",ConsistentData.GetEndOfChangesetString());
    }

    public void LoadConsistentData(ConsistentDataSaveGameRow consistentData)
    {
        ConsistentData = consistentData;
        Debug.LogFormat("Loaded changeset{0}",ConsistentData.GetEndOfChangesetString());
    }
}
