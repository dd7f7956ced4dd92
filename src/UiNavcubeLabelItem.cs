/*
 * A row for one nav cube of an environment speaker. Its checkmark mirrors the cube speaker's
 * IsSelectedInWindow: ToggleClick flips that flag and RefreshToggle reads it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiNavcubeLabelItem : UiLabelItem
{
    public GameObject CheckmarkImage;
    public GameObject ToggleGo;

    private EnviSpeaker _enviSpeaker;
    private NavcubeSpeaker _navcubeSpeaker;

    private NavCubeData _navCubeData => _navcubeSpeaker.Data;

    public void Init(EnviSpeaker enviSpeaker, NavcubeSpeaker navCubeSpeaker, int index)
    {
        _navcubeSpeaker = navCubeSpeaker;
        _enviSpeaker = enviSpeaker;
        // The row's label speaker is the environment speaker, not the cube.
        _labelSpeaker = enviSpeaker;

        // The index is zero-based, so index 0 shows "Cube 1".
        Name.text = $"Cube {index + 1}";

        ToggleGo.SetActive(true);
        SetCheckmark(_navcubeSpeaker.IsSelectedInWindow);
    }

    public void ToggleClick()
    {
        _navcubeSpeaker.IsSelectedInWindow = !_navcubeSpeaker.IsSelectedInWindow;
        SetCheckmark(_navcubeSpeaker.IsSelectedInWindow);
    }

    private void SetCheckmark(bool state)
    {
        CheckmarkImage.SetActive(state);
    }

    public void RefreshToggle()
    {
        ToggleGo.SetActive(true);
        SetCheckmark(_navcubeSpeaker.IsSelectedInWindow);
    }

}
