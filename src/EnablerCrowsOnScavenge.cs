/*
 * Keeps its GameObject visible only during scavenge with a scavenger character, following the
 * scavenge start and end events.
 */
using UnityEngine;

public class EnablerCrowsOnScavenge : MonoBehaviour
{
    private void Start()
    {
        StaticTagFinder.ScavengeManager.OnScavengeStarted += TryActivateCrowsVisibility;
        StaticTagFinder.ScavengeManager.OnScavengeEnded += DisableCrows;

        gameObject.SetActive(StaticTagFinder.GameModeManager.ActualMode == GameMode.Scavenge &&
                             StaticTagFinder.ScavengeManager.ScavengerCharacter != null);
    }

    /// <summary>
    /// The same handlers are unsubscribed here, so the manager keeps no reference to this destroyed
    /// object.
    /// </summary>
    private void OnDestroy()
    {
        StaticTagFinder.ScavengeManager.OnScavengeStarted -= TryActivateCrowsVisibility;
        StaticTagFinder.ScavengeManager.OnScavengeEnded -= DisableCrows;
    }

    private void TryActivateCrowsVisibility() =>
        gameObject.SetActive(StaticTagFinder.ScavengeManager.ScavengerCharacter != null);

    private void DisableCrows() => gameObject.SetActive(false);
}
