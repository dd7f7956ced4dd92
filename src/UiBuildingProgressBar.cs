/*
 * Thin view over a progress-bar widget that follows a world point: callers toggle the bar and a
 * counter, set the fill, the translated label and the count text, and attach a cancel action.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiBuildingProgressBar : MonoBehaviour
{
    [SerializeField]
    UiStickToObject StickToObject;
    [SerializeField]
    Button _cancelButton;
    [SerializeField]
    TextMeshProUGUI _text;
    [SerializeField]
    TextMeshProUGUI _countText;
    [SerializeField]
    Image _progressImage;
    [SerializeField]
    GameObject _progressBarHolder;
    [SerializeField]
    GameObject _counterHolder;

    public void SetProgressBarActive(bool state) {
        _progressBarHolder.SetActive(state);
    }

    public void SetCounterActive(bool state) {
        _counterHolder.SetActive(state);
    }

    public void SetButtonAction(UnityEngine.Events.UnityAction action) {
        // Listeners accumulate: each call adds another one without removing earlier ones.
        _cancelButton.onClick.AddListener(action);
    }

    public void SetCounterActiveAndSetAmount(int amount) {
        _countText.text = amount.ToString();
        SetCounterActive(true);
    }

    public void SetCounterAmount(int amount) {
        _countText.text = amount.ToString();
    }

    public void SetProgress(float progressPercent) {
        // Image.fillAmount is a 0–1 fraction, so half progress is 0.5, not 50.
        _progressImage.fillAmount = progressPercent;
    }

    public void SetProgressBarText(string textTag) {
        // The argument is a translation tag, not display text; it is passed through
        // LanguageManager.Translate.
        _text.text = LanguageManager.Translate(textTag);
    }

    public void AttachToInteractiveObject(Transform point) {
        StickToObject.ObjectToFollow = point;
    }
}
