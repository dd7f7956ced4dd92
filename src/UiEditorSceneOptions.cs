/*
 * Scene view options menu. Start creates one toggle per ToggleParams entry and sets the first
 * three from the editor options. The array therefore needs at least three entries, in the order
 * pile view, waypoint lines, waypoint paths. The Show methods write those options directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiEditorSceneOptions : MonoBehaviour
{
    public UiEditorOptionsToggle UiEditorOptionsTogglePrefab;
    public Transform OptionsHolder;
    public ToggleParams[] ToggleParams;

    private bool _isOn;
    private List<UiEditorOptionsToggle> _toggles = new List<UiEditorOptionsToggle>();

    private void Start()
    {
        InitToggles();
    }

    private void InitToggles()
    {
        for (int i = 0; i < ToggleParams.Length; i++)
        {
            UiEditorOptionsToggle newToggle = Instantiate(UiEditorOptionsTogglePrefab, OptionsHolder);
            newToggle.Init(ToggleParams[i]);
            _toggles.Add(newToggle);
        }
        // SetToggle changes only the check mark, so the options are not written back here.
        _toggles[0].SetToggle(EditorSTF.SiegeEditorOptions.IsPileViewOn);
        _toggles[1].SetToggle(EditorSTF.SiegeEditorOptions.IsWaypointsLinesOn);
        _toggles[2].SetToggle(EditorSTF.SiegeEditorOptions.IsWaypointsPathsOn);
    }

    public void SetActive(bool state)
    {
        _isOn = state;
        this.gameObject.SetActive(state);
    }

    public void ViewButtonClick()
    {
        // Flips the visibility of the toggle list.
        bool state = OptionsHolder.gameObject.activeSelf;
        OptionsHolder.gameObject.SetActive(!state);
    }

    public void ShowPiles(bool state)
    {
        EditorSTF.SiegeEditorOptions.IsPileViewOn = state;
    }

    public void ShowWaypointsPaths(bool state)
    {
        EditorSTF.SiegeEditorOptions.IsWaypointsPathsOn = state;
    }

    public void ShowWaypointsLines(bool state)
    {
        EditorSTF.SiegeEditorOptions.IsWaypointsLinesOn = state;
    }
}
