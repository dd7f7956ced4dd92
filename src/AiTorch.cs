/*
 * Shows, hides and fades an AI-carried torch. Start hooks into the scavenge-hour event and finds
 * the child AiTorchForwarder, which reports camera visibility back through TorchVisible. The fade
 * coroutine runs on the forwarder; once it finishes it hides the torch, destroys the forwarder and
 * disables this component, so visibility reports stop after a fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AiTorch : MonoBehaviour {
    public EquipmentPrefab Torch;
    public CharacterEquipment Eq;
    public Light Light;
    private AiTorchForwarder _forwarder;
    /// <summary>
    /// Set at day start and never cleared here, so afterwards the torch stays hidden even when it
    /// becomes visible.
    /// </summary>
    private bool _torchDisabled;
    private Coroutine _fadeCoroutine;
    private float _elapsedTime;
    private float _cachedRange;
    public float LightFadingDurationSec = 5;

    private void Start() {
        // In the editor no subscription or forwarder setup happens, and OnDestroy skips the
        // unsubscribe to match.
        if(SiegeEditorMainController.IsEditor)
            return;

        StaticTagFinder.ScavengeManager.OnScavengeHourPassed += DisableTorchAtDayStart;
        _forwarder = gameObject.GetComponentInChildren<AiTorchForwarder>();
        // The forwarder must be set up before it can call back into TorchVisible.
        _forwarder.Setup(this);
        // Torches start hidden until the forwarder first reports visibility.
        TorchSetInactive();
    }

    private void OnDestroy() {
        if(SiegeEditorMainController.IsEditor)
            return;

        // Must mirror the subscription in Start, or the manager would keep calling into a
        // destroyed object.
        StaticTagFinder.ScavengeManager.OnScavengeHourPassed -= DisableTorchAtDayStart;
    }

    private void DisableTorchAtDayStart() {
        _torchDisabled = true;
        TorchSetInactive();
    }

    public void TorchVisible() {
        // More than two visible torches hide this one unless the performance level is High;
        // day-start disabling wins over showing.
        if(AiTorchForwarder.NumberOfVisible > 2 && StaticTagFinder.FPSCounter.DeepnesOfPerformanceSettingsOverride != PerformanceSpecialSettingsLevel.High)
            TorchSetInactive();
        else if(!_torchDisabled)
            TorchSetActive();
    }

    public void TorchSetActive() {
        if(Torch != null)
            Torch.gameObject.SetActive(true);
    }

    public void TorchSetInactive() {
        if(Torch != null)
            Torch.gameObject.SetActive(false);
    }

    public void TryToFadeLightOut() {
        if(Light != null && Light.isActiveAndEnabled) {
            // Restarting the fade stops any running one first, so two coroutines never lerp the
            // range at once.
            if(_fadeCoroutine != null) {
                _forwarder.StopCoroutine(_fadeCoroutine);
                _fadeCoroutine = null;
            }

            // Runs on the forwarder's component.
            _fadeCoroutine = _forwarder.StartCoroutine(FadeLightOut());
        }
    }

    private IEnumerator FadeLightOut() {
        _elapsedTime = 0;
        _cachedRange = Light.range;

        // Range falls linearly from its starting value: with a 5-second duration and a starting
        // range of 10, the range is 5 at 2.5 seconds and 0 at the end.
        while(_elapsedTime <= LightFadingDurationSec) {
            Light.range = Mathf.Lerp(_cachedRange, 0, _elapsedTime / LightFadingDurationSec);
            _elapsedTime += Time.deltaTime;
            yield return null;
        }

        TorchSetInactive();
        // The range is restored only after the torch is hidden, so the light keeps its full range
        // if it is shown again.
        Light.range = _cachedRange;
        _fadeCoroutine = null;

        // Removing the forwarder ends visibility reporting for this torch.
        Destroy(_forwarder);
        enabled = false;
    }
}
