using UnityEngine;

/// <summary>
/// Runs in edit mode too, so the slider and time updates work without entering play.
/// </summary>
[ExecuteInEditMode]
public class EditorTimeGui : MonoBehaviour {
  public bool EnableEditorUpdate = true;
  public bool ShowInPlayMode;
  public bool ShowInSceneView;

  private TimeController _timeController;
  private SunMovement _sunMovement;
  private FogLoop _fogLoop;

  /// <summary>
  /// Looked up lazily and searched again while null, so a controller added later is still found.
  /// </summary>
  public TimeController TimeController
  {
    get
    {
      if (_timeController == null)
      {
        _timeController = FindObjectOfType<TimeController>();
      }

      return _timeController;
    }
  }

  public SunMovement SunMovement
  {
    get
    {
      if (_sunMovement == null)
      {
        _sunMovement = FindObjectOfType<SunMovement>();
      }

      return _sunMovement;
    }
  }

  public FogLoop FogLoop
  {
    get
    {
      if (_fogLoop == null)
      {
        _fogLoop = FindObjectOfType<FogLoop>();
      }

      return _fogLoop;
    }
  }


  /// <summary>
  /// Relies on the editor's internal AnimationWindow members being found by reflection.
  /// </summary>
  bool IsAnyAnimationWindowPreviewing()
  {
    // Animation window uses <see cref="InspectorWindow.RepaintAllInspectors"/> for refreshing it's content.
    // Therefore we cannot distinguish whether the time gui update was invoked by the animation window or not.
    // We'll have to check all existing animation windows directly.
    var animWindowType = System.Type.GetType("UnityEditor.AnimationWindow,UnityEditor");
    var windows = Resources.FindObjectsOfTypeAll(animWindowType);
    for (var i = 0; i < windows.Length; i++)
    {
      var stateProperty = windows[i].GetType().GetProperty("state", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
      var state = stateProperty.GetValue(windows[i], null);
      var previewingProperty = state.GetType().GetProperty("previewing", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
      bool isPreviewing = (bool)previewingProperty.GetValue(state, null);
      if (isPreviewing)
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Updates the gui.
  /// </summary>
  void OnGUI() {
    // In the editor the slider always shows; during play only when ShowInPlayMode is set.
    if (!Application.isPlaying || ShowInPlayMode) {
      if (DrawDebugGui()) {
        // Time is refreshed only when the slider moved, so the animation is not re-evaluated every
        // GUI event.
        Castle.UpdateNormalizedTime();
        TimeController.UpdateTimeAnimation();
      }
    }
  }

  /// <summary>
  /// Draws the gui. Should only get a constant call while in playmode or it is required to redraw the gui to reflect the changes made on the <see cref="TimeController"/>.
  /// </summary>
  public bool DrawDebugGui() {
    var didChange = false;
    var normalizedTime = Castle.GetNormalizedTimeWithoutDays();
    var val = GUI.HorizontalSlider(new Rect(100, 20, Screen.width - 120, 30), normalizedTime, 0f, 1f);
    // The change is stored only when the slider value differs, which is what decides the return
    // value.
    if (val != normalizedTime) {
      Castle.SetNormalizedTime(val);
      didChange = true;
    }

    // Minutes below ten get a leading zero, so 7 shows as "07".
    GUI.Label(new Rect(20, 16, 90, 30), "Time: " + Castle.Hour + ":" + (Castle.Minute > 9 ? string.Empty : "0") + Castle.Minute);
    return didChange;
  }

  void Update() {
    // Keeps the time animation updated in the editor outside play mode, unless EnableEditorUpdate
    // is off.
    if (!Application.isPlaying && EnableEditorUpdate) {
      Castle.UpdateNormalizedTime();
      TimeController.UpdateAnimationValues();
    }
  }
}
