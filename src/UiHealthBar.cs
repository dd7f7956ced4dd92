/*
 * Draws a health fill plus a second progress fill that previews health rising from its current
 * value toward a target.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiHealthBar : MonoBehaviour
{
    public Image Bar;
    public Image ProgressBar;

    public void SetHealthBar(float fillAmount) {
        Bar.fillAmount = fillAmount;
    }

    /// <summary>
    /// Sets progress bar fill amount based on normal bar
    /// </summary>
    public void SetProgressBar(float currentHealth, float progress, float max) {
        // currentHealth is a 0–100 percentage; progress 0 yields an empty bar. Example: health 40,
        // progress 0.5, max 1 gives 0.4 + 0.5 × 0.6 = 0.7, clamped to [0, max].
        float curFill = currentHealth / 100f;
        float fillAmount = progress == 0 ? 0 : curFill + progress * (max - curFill);

        ProgressBar.fillAmount = Mathf.Clamp(fillAmount, 0, max);
    }
}
