/*
 * Holds scene-wide event helpers: one-time rain setup, a short-lived vision spawned at a point,
 * and a day-count check that ends the game in a win.
 */
using UnityEngine;

public class GlobalEventController : MonoBehaviour
{
    public RainController RainController;
    public UiWeather UiWeather;
    public FowTarget TemporaryVision;
    bool _initialized;


    /// <summary>
    /// _initialized makes repeated calls set up rain only once.
    /// </summary>
    public void Init()
    {
        if (_initialized)
        {
            return;
        }
        _initialized = true;
        RainController.Init();
    }

    /// <summary>
    /// The spawned copy destroys itself after the given seconds.
    /// </summary>
    public void CreateTemporaryVision(float seconds, Vector3 visionPlace)
    {
        var vision = Instantiate(TemporaryVision);
        vision.transform.position = visionPlace;
        Destroy(vision.gameObject, seconds);
    }

    private void NextDay()
    {
        CheckForGameEnd();
    }

    /// <summary>
    /// From DaysBeforeGameEnd on, a check wins when a 0–100 roll reaches ChanceForRescue; from five
    /// days past that, it wins whatever the roll.
    /// </summary>
    private void CheckForGameEnd()
    {
        if (Castle.Day >= EventConstants.DaysBeforeGameEnd)
        {
            int rand = Random.Range(0, 101);

            if (rand >= EventConstants.ChanceForRescue || Castle.Day >= EventConstants.DaysBeforeGameEnd + 5)
            {
                StaticTagFinder.GameStateManager.WonGame(EndGameReason.Win);
            }
        }
    }
}
