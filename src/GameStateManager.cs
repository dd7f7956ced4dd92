using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// If player won or lose game, this class ga the rest.
/// </summary>
[Obsolete]
public class GameStateManager : DontDestroyOnLoadStaticTagFinderObject
{
    #region Properties

    protected override DontDestroyOnLoadStaticTagFinderObjectType _myType
    {
        get { return DontDestroyOnLoadStaticTagFinderObjectType.GameStateManager; }
    }

    #endregion

    /// <summary>
    /// On player lost game.
    /// </summary>
    public void LostGame(EndGameReason endGameReason, bool isItLastBattle = false)
    {
        OnGameLost?.Invoke(endGameReason, isItLastBattle);

        AnalyticsManager.AddGameOverAnalytics(Castle.Day, endGameReason);
    }

    public event Action<EndGameReason, bool> OnGameLost;

    /// <summary>
    /// On player won game.
    /// </summary>
    public void WonGame(EndGameReason endGameReason)
    {
        OnGameWon?.Invoke(endGameReason);

        AnalyticsManager.AddGameOverAnalytics(Castle.Day, endGameReason);
    }

    public event Action<EndGameReason> OnGameWon;
}
