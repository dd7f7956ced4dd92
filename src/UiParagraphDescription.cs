/*
 * Shows a paragraph of event text, optionally faded in, and estimates how long reading it takes
 * from its length and a reading speed.
 */
using TMPro;
using UnityEngine;

public class UiParagraphDescription : MonoBehaviour {
    public TextMeshProUGUI ParagraphText;
    public bool IsFadeInEnabled = true;
    public TextMeshProFader TextMeshProFader;

    private const float _baseDelaySec = 0.25f;

    public void Init(string text, bool fadeInEnabled, float duration, LeanTweenType easingType) {
        ParagraphText.text = text;
        IsFadeInEnabled = fadeInEnabled;
        // With fading off the fader is not initialized, so Start and Skip do nothing unless it was
        // initialized earlier.
        if (IsFadeInEnabled ) {
            TextMeshProFader.Init(ParagraphText, duration, easingType);
        }
    }

    public void StartAnimation() {
        if (TextMeshProFader.IsInited) {
            TextMeshProFader.StartAnimation();
        }
    }

    public void SkipAnimation() {
        if (TextMeshProFader.IsInited) {
            TextMeshProFader.SkipAnimation();
        }
    }

    public float GetDelayBasedOnReadingSpeed(ReadingSpeed speed, bool includeBaseDelay) {
        float baseDelay = includeBaseDelay ? _baseDelaySec : 0;
        // Example: 100 characters at Medium (25 letters per second) take 4 seconds, and 4.25 with
        // the 0.25 base delay.
        return baseDelay + ParagraphText.text.Length/SpeedReadingHolder.GetReadingData[speed].AveragePerSecond;
    }
}
