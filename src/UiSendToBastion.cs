/*
 * Widget pinned to a world point for sending to the bastion: a translated main button, a cancel
 * button and a progress bar with a translated label. Callers wire the button actions and drive
 * visibility and progress.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiSendToBastion : MonoBehaviour
{
    [SerializeField]
    UiStickToObject StickToObject;
    [SerializeField]
    Button _cancelButton;
    [SerializeField]
    Button _mainButton;
    [SerializeField]
    TextMeshProUGUI _text;
    [SerializeField]
    Image _progressImage;
    [SerializeField]
    GameObject _progressBarHolder;
    [SerializeField]
    TextMeshProUGUI _mainButtonText;

    private void Awake() {
        // The main button label is set once on Awake from the "GuiSend" translation tag.
        _mainButtonText.text = LanguageManager.Translate("GuiSend");
    }

    public void SetProgressBarActive(bool state) {
        _progressBarHolder.SetActive(state);
    }

    public void SetMainButtonActiveState(bool state) {
        _mainButton.gameObject.SetActive(state);
    }

    public void SetCancelButtonAction(UnityEngine.Events.UnityAction action) {
        // Each call adds another listener; earlier ones are kept.
        _cancelButton.onClick.AddListener(action);
    }

    public void SetMainButtonAction(UnityEngine.Events.UnityAction action) {
        _mainButton.onClick.AddListener(action);
    }

    public void SetProgress(float progressPercent) {
        // The fill is a 0–1 fraction, so half progress is 0.5.
        _progressImage.fillAmount = progressPercent;
    }

    public void SetProgressBarText(string textTag) {
        _text.text = LanguageManager.Translate(textTag);
    }

    public void AttachToInteractiveObject(Transform point) {
        StickToObject.ObjectToFollow = point;
    }
}
