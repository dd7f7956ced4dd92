/*
 * Plays the save indicator. The background fades in, the icon blinks three times, and after a wait
 * the background fades out and the holder is hidden. Timing uses unscaled time, so it still runs
 * when Time.timeScale is zero.
 */
using System.Collections;
using PrineRel;
using UnityEngine;
using UnityEngine.UI;

public class UiSaveGameMarker : MonoBehaviour
{
    public CanvasGroup Bg;
    public Image Icon;
    public GameObject Holder;
    public float TimeScale = 2;
    public float TimeScale2 = 0.5f;

    public void Show()
    {
        StartCoroutine(Fade());
    }

    private IEnumerator Fade()
    {
        Holder.SetActive(true);
        // t grows by frame time divided by TimeScale, so TimeScale 2 gives roughly a two-second
        // fade; alpha is then set to exactly 1.
        for (float t = 0; t < 1f; t += Time.unscaledDeltaTime / TimeScale)
        {
            Bg.alpha = t;
            yield return null;
        }
        Bg.alpha = 1f;
        for (int i = 0; i < 3; i++)
        {
            for (float t = 1f; t > 0; t -= Time.unscaledDeltaTime / TimeScale2)
            {
                Icon.color = Tools.UpdateAlpha(Icon.color, t);
                yield return WaitConstants.TimeSkipFadeIn;
            }
            for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / TimeScale2)
            {
                Icon.color = Tools.UpdateAlpha(Icon.color, t);
                yield return WaitConstants.TimeSkipFadeIn;
            }
        }
        yield return WaitConstants.WaitAfterSaveBlink;
        for (float t = 1f; t > 0; t -= Time.unscaledDeltaTime / TimeScale)
        {
            Bg.alpha = t;
            yield return null;
        }
        Bg.alpha = 0;
        Holder.SetActive(false);
    }
}
