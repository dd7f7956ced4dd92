/*
 * World-anchored repair bar for one RepairObject: a health fill, a progress fill, an optional
 * cutter marking the minimum repair step, and a close button. Init must run before any other
 * method, since they all read the repair object or its component. Visibility comes from the repair
 * object through the ChangeActivity override.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiRepair : UiBaseObject
{
    public UiHealthBar UiHealthBar;
    public UiStickToObject StickToObject;
    public Button CloseButton;
    public Image BarCutter;

    /// <summary>
    /// Equals the cutter's travel range, _barCutterMaxX minus _barCutterMinX.
    /// </summary>
    float _barLength => 157.8f;
    const float _barCutterMinX = 5.8f;
    const float _barCutterMaxX = 163.6f;
    RepairObject _repairObject;
    RepairComponentData _repairComponent;

    private void Start() {
        // Subscribes here and unsubscribes in OnDestroy, so the subscription lasts as long as the
        // object.
        Type = UiSelectableType;
        SubscribeToDisabler();
    }

    private void OnDestroy() {
        UnubsribeFromDisabler();
    }

    public void Init(RepairObject repairObject) {
        _repairObject = repairObject;
        _repairComponent = repairObject.RepairComponent;
        // The component must be stored before this call, since the cutter's visibility reads
        // PartialRepair.
        SetBarCutterActive(false);
        StickToObject.ObjectToFollow = repairObject.GetButtonPlaceAndSetIfNeeded;
        RefreshHealthBar();
    }

    public void RefreshHealthBar() {
        // Visibility is updated before the fill, using the repair object's own rule.
        ChangeActivity();
        UiHealthBar.SetHealthBar(_repairObject.HealthPercent / 100f);
    }

    public void SetBarCutter(float progress) {
        // Position is health plus minimum repair size along the bar. Example: 50 health, 20
        // minimum gives 0.7 × 157.8 + 5.8 = 116.26, then clamped to [5.8, 163.6].
        float currentX = ((_repairObject.HealthPercent + _repairComponent.MinimumRepairSize) / 100f) * _barLength + _barCutterMinX;
        Vector3 newPos = new Vector3() {
             x = Mathf.Clamp(currentX, _barCutterMinX, _barCutterMaxX),
             y = BarCutter.transform.localPosition.y,
             z = BarCutter.transform.localPosition.z
        };
        BarCutter.rectTransform.anchoredPosition = newPos;
    }

    public void SetProgressBar(float currentHealth, float progress, float max) {
        UiHealthBar.SetProgressBar(currentHealth, progress, max);
    }

    public void BreakActionClick() {
        _repairObject.OnBreakActionClick();
    }

    public void BreakActionButtonSetActive(bool state) {
        CloseButton.gameObject.SetActive(state);
    }

    public void SetBarCutterActive(bool state) {
        // The cutter only appears for components that allow partial repair.
        bool activeState = state && _repairComponent.PartialRepair;

        // SetActive is called only when the state actually changes.
        if (BarCutter.gameObject.activeSelf != activeState) {
            BarCutter.gameObject.SetActive(activeState);
        }
    }

    //Repair specific
    protected override void ChangeActivity() {
        // Set before the base call so base.ChangeActivity acts on the current visibility wish.
        WantToBeActive = _repairObject.CanHealthBarBeVisible();
        base.ChangeActivity();
    }
}
