/*
 * Cross-fades between the main game UI and this building-mode controls panel, whose labels are
 * translated once in Awake. Enable fades the main UI out while fading this panel in. Disable runs
 * the opposite pair of fades and deactivates this panel at the end. Every tween ignores time
 * scale, so the fades also run while the game is paused.
 */
using UnityEngine;
using TMPro;

public class UiBuildingMode : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public TextMeshProUGUI BuildingHeaderText;
    public TextMeshProUGUI BuildingLeftMouseText;
    public TextMeshProUGUI BuildingScrollText;
    public TextMeshProUGUI BuildingRightMouseText;

    public float FadeInTime;

    public float MainUiFadeOutTime;
    public float MainUiFadeInTime;
    public float BuildingFadeOutTime;

    private void Awake() {
        InitBuildingModeUi();
    }

    private void InitBuildingModeUi() {
        BuildingHeaderText.text = LanguageManager.Translate("BuildingModeTooltipControlsPlace");
        BuildingLeftMouseText.text = LanguageManager.Translate("BuildingModeTooltipControlsPlace");
        BuildingScrollText.text = LanguageManager.Translate("BuildingModeTooltipControlsRotate");
        BuildingRightMouseText.text = LanguageManager.Translate("BuildingModeTooltipControlsExit");
    }

    public void Enable() {
        gameObject.SetActive(true);
        CanvasGroup.alpha = 0;

        // The main UI holder is deactivated at zero alpha only if the game mode is still
        // PlacingBuilding at that moment; if the mode changed during the fade, the holder stays
        // active.
        LeanTween.value(UiManager.Instance.GameUiCanvasGroup.gameObject, 1, 0, MainUiFadeInTime).setOnUpdate((float val) => {
            UiManager.Instance.GameUiCanvasGroup.alpha = val;
            if(val <= 0 && StaticTagFinder.GameModeManager.CheckIfGameModeIs(GameMode.PlacingBuilding)) {
                UiManager.Instance.MainGameUiHolder.SetActive(false);
            }
        }).setIgnoreTimeScale(true);

        LeanTween.value(CanvasGroup.gameObject, 0, 1, BuildingFadeOutTime).setOnUpdate((val) => {
            CanvasGroup.alpha = val;
        }).setIgnoreTimeScale(true);
    }

    public void Disable() {
        // Alpha is zeroed before the holder is reactivated, so the main UI reappears invisible and
        // fades in from 0 rather than showing at whatever alpha it had.
        UiManager.Instance.GameUiCanvasGroup.alpha = 0;
        UiManager.Instance.MainGameUiHolder.gameObject.SetActive(true);

        // The panel fades from 1 whatever its current alpha is, and deactivates its own GameObject
        // once the value reaches 0.
        LeanTween.value(gameObject, 1, 0, FadeInTime).setOnUpdate((val) => {
            CanvasGroup.alpha = val;
            if(val <= 0) {
                gameObject.SetActive(false);
            }
        }).setIgnoreTimeScale(true);

        LeanTween.value(UiManager.Instance.GameUiCanvasGroup.gameObject, 0, 1, MainUiFadeOutTime).setOnUpdate((float val) => {
            UiManager.Instance.GameUiCanvasGroup.alpha = val;
        }).setIgnoreTimeScale(true);
    }
}
