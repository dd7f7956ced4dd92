/*
 * Fades a full-screen image between transparent and opaque using coroutines on unscaled time, with
 * an optional caption or day/hour text. SetSettings must be called first, because both fades read
 * the stored FadeParams copy. Fading in starts from the current alpha, or from zero after a
 * completed fade-out. Each fade can toggle the pause blackout, clears the coroutine handle so
 * IsFadeRunning returns false, and then runs the supplied callbacks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PrineRel;

public class UiFade : UiBaseObject
{
    public TextMeshProUGUI Text;
    public Image BackgroundImage;

    private Coroutine _coroutine;
    private FadeParams _settings;
    /// <summary>
    /// Starts true so the first fade-in begins from a transparent image.
    /// </summary>
    private bool _fadedOut = true;

    private void Start()
    {
        Type = UiSelectableType;
        SubscribeToDisabler();
    }

    private void OnDestroy()
    {
        UnubsribeFromDisabler();
    }

    public bool IsFadeRunning()
    {
        return _coroutine != null;
    }

    public void SetSettings(FadeParams settings)
    {
        // Stores a copy made by the FadeParams constructor, not the caller's instance.
        _settings = new FadeParams(settings);
    }

    public void InitFadeOut(bool fadeOut, params System.Action[] fadeOutCallbacks)
    {
        // Does nothing unless fadeOut is true; otherwise it forces the image opaque and counts
        // down from there.
        if (fadeOut)
        {
            BackgroundImage.color = BackgroundImage.color.UpdateAlpha(1f);
            Text.gameObject.SetActive(false);
            WantToBeActive = true;
            ChangeActivity();
            _coroutine = StartCoroutine(FadeOut(_settings.BeforeFadeOutTime, _settings.FadeOutTransitionTime, fadeOutCallbacks));
        }
    }

    public void InitFadeIn(float fadeInTime, params System.Action[] callbacks)
    {
        // With a zero transition time the image is set opaque first, so the FadeIn loop condition
        // fails at once and never divides by the zero duration.
        if (_settings.FadeInTransitionTime == 0f)
        {
            BackgroundImage.color = BackgroundImage.color.UpdateAlpha(1f);
        }
        else if (_fadedOut)
        {
            BackgroundImage.color = BackgroundImage.color.UpdateAlpha(0f);
        }

        _fadedOut = false;
        Text.gameObject.SetActive(false);
        WantToBeActive = true;
        ChangeActivity();
        // Any running fade is stopped so two coroutines never drive the alpha at once.
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }
        _coroutine = StartCoroutine(FadeIn(_settings.FadeInTransitionTime, callbacks));
    }

    public void UpdateTimeText()
    {
        if (_settings.ShowDayHourText)
        {
            Text.text = string.Format("Day: {0} \n Hour: {1}:{2}", Castle.Day, Castle.Hour, Castle.Minute);
        }
    }

    public void SetText(string text)
    {
        Text.text = text;
    }

    private IEnumerator FadeOut(float initWaitTime, float time, System.Action[] callbacks)
    {
        if (_settings.DisableBlackOut)
        {
            UiManager.Instance.PauseBlackout.SetActive(false);
        }
        yield return new WaitForSecondsRealtime(initWaitTime);
        Text.gameObject.SetActive(false);

        // Each frame lowers alpha by the frame's share of the duration; with time = 0.5 s at 60
        // fps that is about 0.033 per frame, roughly 30 frames.
        for (float t = 1f; t > 0f; t -= Time.unscaledDeltaTime / time)
        {
            BackgroundImage.color = BackgroundImage.color.UpdateAlpha(t);
            yield return WaitConstants.TimeSkipFadeIn;
        }

        // Alpha is snapped to exactly 0 because the loop can stop anywhere in (0, step].
        BackgroundImage.color = BackgroundImage.color.UpdateAlpha(0f);
        _fadedOut = true;
        WantToBeActive = false;
        ChangeActivity();

        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        callbacks.Invoke();
    }

    private IEnumerator FadeIn(float time, System.Action[] callbacks)
    {
        if (!_settings.ShowDayHourText)
        {
            Text.text = LanguageManager.Translate(_settings.Text);
            Text.gameObject.SetActive(_settings.ShowText);
        }

        // Resumes from the current alpha, so an interrupted fade continues rather than restarting.
        for (float t = BackgroundImage.color.a; t < 1f; t += Time.unscaledDeltaTime / time)
        {
            BackgroundImage.color = BackgroundImage.color.UpdateAlpha(t);
            yield return WaitConstants.TimeSkipFadeIn;
        }

        BackgroundImage.color = BackgroundImage.color.UpdateAlpha(1f);

        // Day/hour text is revealed only after the screen is fully opaque.
        if (_settings.ShowDayHourText)
        {
            Text.gameObject.SetActive(_settings.ShowDayHourText);
        }

        if (_settings.EnableBlackOut)
        {
            UiManager.Instance.PauseBlackout.SetActive(true);
        }

        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        callbacks.Invoke();
    }
}
