/*
 * Progress bar for passive crafting that follows a world object. Init resets the fill, sets the
 * object to follow, and subscribes to the object's visibility event, which turns this whole object
 * on or off. UpdateBar sets the fill, and SetActive separately shows or hides the bar's own parts.
 * OnDestroy unsubscribes, so Init must have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPassiveCraftingProgressBar : MonoBehaviour
{
    public Image ProgressBar;

    public GameObject ProgressBarGO;

    public UiStickToObject StickToObject;

    private IInteractiveObject _currentObject;

    private int _loadBalancerId;

    /// <summary>
    /// Starts true, so a first SetActive(true) does nothing and a first SetActive(false) hides the
    /// parts.
    /// </summary>
    private bool _isVisible = true;

    private void OnDestroy()
    {
        _currentObject.OnInteractionVisibilityStateChange -= OnActivityStateChange;

    }

    public void UpdateBar(float progress)
    {
        // fillAmount is clamped to 0..1; 0.25 draws a quarter-filled bar.
        ProgressBar.fillAmount = progress;
    }

    public void SetActive(bool state)
    {
        // Skips redundant calls, so the two child objects are toggled only on a real change.
        if (state != _isVisible)
        {
            ProgressBar.gameObject.SetActive(state);
            ProgressBarGO.SetActive(state);

            _isVisible = state;
        }
    }

    public void Init(IInteractiveObject interactiveObject, Transform objectToFollow)
    {
        ProgressBar.fillAmount = 0;

        StickToObject.ObjectToFollow = objectToFollow;

        _currentObject = interactiveObject;

        _currentObject.OnInteractionVisibilityStateChange += OnActivityStateChange;
    }

    /// <summary>
    /// Toggles this whole object, which is separate from the parts toggled by SetActive.
    /// </summary>
    private void OnActivityStateChange(bool state)
    {
        gameObject.SetActive(state);
    }
}
