/*
 * Drives a floating UI for a building template. Initialize binds it to a template object and a
 * transform to follow, sets the button's label and click action, and subscribes to the template's
 * visibility event. That event shows or hides the button and progress bar and repositions the UI.
 * UpdateProgressBar sets the fill and, on the first fill above zero, shows a translated label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TemplateBuildingUI : MonoBehaviour
{
    public Image ProgressBar;
    public GameObject ProgressBarGO;
    public Button GoToWorkButton;
    public TextMeshProUGUI ButtonText;
    public TextMeshProUGUI ProgressBarText;
    public UiStickToObject StickToObject;

    private TemplateObject _templateObject;
    private bool _progressBarTextSet;

    private void OnDestroy()
    {
        // Assumes Initialize has run; with no template bound, this line throws.
        _templateObject.OnInteractionVisibilityStateChange -= OnActivityStateChange;
    }

    public void Initialize(string buttonText, Transform objToFollow, TemplateObject templateObject, UnityEngine.Events.UnityAction actionOnClick)
    {
        // Removes the handler from a previous template so a reused UI stops reacting to it.
        if (_templateObject != null)
            _templateObject.OnInteractionVisibilityStateChange -= OnActivityStateChange;
        _templateObject = templateObject;
        // Clearing first stops re-initialization from stacking click actions.
        GoToWorkButton.onClick.RemoveAllListeners();
        GoToWorkButton.onClick.AddListener(actionOnClick);
        StickToObject.ObjectToFollow = objToFollow;
        ButtonText.text = buttonText;
        ProgressBarText.text = string.Empty;
        _templateObject.OnInteractionVisibilityStateChange += OnActivityStateChange;
        // A zero fill empties the bar without setting the label.
        UpdateProgressBar(0);
    }

    private void OnActivityStateChange(bool state)
    {
        GoToWorkButton.gameObject.SetActive(state);
        ProgressBarGO.SetActive(state);
        StickToObject.MoveGUI();
    }

    public void BreakActionClick()
    {
        _templateObject.CancelBuilding();
    }

    public void SetActive(bool state)
    {
        gameObject.SetActive(state);
    }

    public void UpdateProgressBar(float fillAmount)
    {
        ProgressBar.fillAmount = fillAmount;
        // The flag sets the label at most once per component; Initialize clears the text but not
        // the flag.
        if (!_progressBarTextSet && fillAmount > 0)
        {
            ProgressBarText.text = LanguageManager.Translate("GuiInterruptedWork");
            _progressBarTextSet = true;
        }
    }
}
