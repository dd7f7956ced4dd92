/*
 * Holds the editor's selected layers as a bit mask. SelectedLayer starts at 1, meaning only layer
 * 0. Init builds, once, per-layer lists of environment objects for layers 0–4 and per-nation
 * object lists from the IO database, then applies the mask. A layer change updates the mask,
 * refreshes the layer buttons, object speakers and environment objects, clears the selection and
 * refreshes the properties panel. On the enemies palette it also redraws the waypoint lines.
 */
using System.Collections.Generic;
using UnityEngine;

public class LayerEditorController : MonoBehaviour
{
    public UiEditorLayerSelect UiEditorLayerSelect;
    public int SelectedLayer = 1;

    /// <summary>
    /// Speakers of these types are skipped when refreshing layer-based visibility.
    /// </summary>
    private List<SpeakerType> _excludedSpeakers = new List<SpeakerType>() { SpeakerType.Envi, SpeakerType.NavCube, SpeakerType.Character };
    private Dictionary<int, List<GameObject>> _enviroLayerObjects = new Dictionary<int, List<GameObject>>();

    private bool _dictInitialized;

    private Dictionary<NationType, List<GameObject>> _attackingNationObjects = new Dictionary<NationType, List<GameObject>>();

    private bool _nationsObjectsDictInitialized;

    public void Init()
    {
        UiEditorLayerSelect.Init();

        InitEnviroObjectsDict();
        RefreshEnviroObjectsActivity();


    }

    private void InitEnviroObjectsDict()
    {
        // The flags make a repeated Init reuse the dictionaries; without them, Dictionary.Add
        // would throw on the duplicate keys.
        if (!_dictInitialized)
        {
            // Covers layers 0 through 4, the same five keys that RefreshEnviroObjectsActivity
            // reads.
            for (int i = 0; i < 5; i++)
            {
                _enviroLayerObjects.Add(i, StaticTagFinder.IODatabase.InitEnviroObjectsForLayerIndex(i));
            }
            _dictInitialized = true;
        }

        if (!_nationsObjectsDictInitialized)
        {
            // Builds one object list for each NationType value.
            NationType[] nations = (NationType[])System.Enum.GetValues(typeof(NationType));
            for (int i = 0; i < nations.Length; i++)
            {
                _attackingNationObjects.Add(nations[i], StaticTagFinder.IODatabase.InitEnviroObjectsForNation(nations[i]));
            }
            _nationsObjectsDictInitialized = true;
        }

    }

    public void SetLayer(int layerIndex, bool state)
    {
        // Bit layerIndex is set or cleared, and the mask may not become empty. Example: with
        // SelectedLayer 1, clearing layer 0 gives 0, so the mask reverts to 1 and an error sound
        // plays.
        int lastLayerMask = SelectedLayer;
        if (state)
        {
            SelectedLayer |= 1 << layerIndex;
        }
        else
        {
            SelectedLayer &= ~(1 << layerIndex);
        }

        if(SelectedLayer == 0)
        {
            SelectedLayer = lastLayerMask;
            StaticTagFinder.AudioController.PlayErrorSound();
        }

        UiEditorLayerSelect.RefreshButtons();
        RefreshObjectsActivity();

        // The selection is cleared after every layer change, and then the properties panel is
        // refreshed.
        EditorSTF.ObjectSelector.UnselectAllSelectedSpeakers();

        EditorSTF.UiEditorManager.UiPropertiesPanel.Refresh(true);
        if (EditorSTF.UiEditorManager.UiEditorObjectsPalette.CurrentPalette == PaletteObjectType.Enemies)
        {
            EditorSTF.WaypointsEditorController.RefreshConnectionLines();
            EditorSTF.WaypointsEditorController.RefreshEnemyLines();
        }

    }

    public void OnDefendingNationChanged()
    {
        foreach (KeyValuePair<NationType, List<GameObject>> kvp in _attackingNationObjects)
        {
            for (int i = 0; i < kvp.Value.Count; i++)
            {
                // Only the objects whose key equals the mod's AttackingNation are active; every
                // other nation's objects are deactivated.
                kvp.Value[i].SetActive(EditorSTF.ModData.ModGeneralSettings.AttackingNation == kvp.Key);
            }
        }
    }

    public void RefreshObjectsActivity()
    {
        Dictionary<SpeakerType, List<ObjectSpeaker>> dict = EditorSTF.MainController.ObjectsEditorController.ObjectspeakersDict;
        foreach (KeyValuePair<SpeakerType, List<ObjectSpeaker>> kvp in dict)
        {
            if (_excludedSpeakers.Contains(kvp.Key))
                continue;
            List<ObjectSpeaker> speakers = kvp.Value;
            for (int i = 0; i < speakers.Count; i++)
            {
                speakers[i].RefreshDisabledByLayerMaskState();
            }
        }
        RefreshEnviroObjectsActivity();
    }

    private void RefreshEnviroObjectsActivity()
    {
        for (int i = 0; i < 5; i++)
        {
            List<GameObject> gameobjects = _enviroLayerObjects[i];
            for (int g = 0; g < gameobjects.Count; g++)
            {
                // Each layer's environment objects are active exactly when that layer's bit is set
                // in SelectedLayer.
                gameobjects[g].SetActive((SelectedLayer & 1 << i) != 0);
            }
        }
    }

    public void SwitchOnLayer(int layerIndex)
    {
        // Toggles the layer by calling SetLayer with the opposite of its current state.
        SetLayer(layerIndex, !IsLayerActive(layerIndex));
    }

    public bool IsLayerActive(int layerIndex)
    {
        return (SelectedLayer & 1 << layerIndex) != 0;
    }
}
