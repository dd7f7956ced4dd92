/*
 * Links a pile's scene object to its PileBaseData inside the editor and overrides the generic
 * speaker hooks to keep that data in sync with edits. Moving, rotating and scaling write back into
 * the data, and a position change also refreshes the properties panel labels. Map marks are kept
 * paired with ShowMapMark trigger effects whose Index matches the mark's position in MapMarks.
 * Init must run before most members, because most of them dereference PileBaseData.
 */
using UnityEngine;

public class PileObjectSpeaker : ObjectSpeaker
{
    public PileBaseData PileBaseData;

    public PileObject PileObject;

    public PileObjectSpeaker()
    {
    }
    
    public override string GetNameToDisplay()
    {
        // For example, Id 12 is shown as "[12]".
        return string.Format("[{0}]", PileBaseData.Id);
    }

    protected override void UpdateData(Quaternion quaternion)
    {
        // Unlike the position override below, this tolerates a missing data object.
        if (PileBaseData != null)
            PileBaseData.Rotation = quaternion.ToSiegeQuatenion();
    }

    public override void CopyAndSpawnObject()
    {
        PileObject newObject = EditorSTF.IODatabase.GetAllPilePrefabs().Find(x => x.Data.ModelId == PileBaseData.ModelId);

        // The copy gets a fresh id so it does not share the source pile's id.
        PileBaseData newTemplate = new PileBaseData(PileBaseData);
        newTemplate.Id = EditorSTF.ModData.GetFreePileId();

        EditorSTF.UiEditorManager.UiEditorObjectsPalette.TryToBuildPile(newTemplate, false);
    }

    protected override void UpdateData(Vector3 position)
    {
        // The two refresh calls run after the data is updated, so the labels show the new
        // position.
        PileBaseData.Position = position.ToSiegeVector3();

        EditorSTF.PropertiesPanelController.OnSpeakerDataChangedForRefreshingLabel(this);
        EditorSTF.UiEditorManager.UiPropertiesPanel.TryRefreshPileLabelOnDistrictChanged();
    }

    public override void OnObjectSelected()
    {
        base.OnObjectSelected();
    }

    public override void OnObjectUnselected()
    {
        base.OnObjectUnselected();
    }

    public override void Delete()
    {
        base.Delete();

        // The base speaker is deleted first; then the controller drops this speaker and its pile
        // data.
        EditorSTF.DeleteObjectsController.RemovePileSpeakerAndData(this);
    }

    public override UiObjectEditorButton InitButton(UiObjectEditorButton uiButtonPrefab)
    {
        // Button must be assigned before SetButtonColor, because that method dereferences it.
        Button = UnityEngine.Object.Instantiate(uiButtonPrefab, EditorSTF.UiEditorManager.GameViewButtonsHolder);
        SetButtonColor();
        Button.Init(this);
        Button.InitComponentDataForButton(StaticTagFinder.IODatabase.PileComponentDataBase);
        return Button;
    }

    public override void OnDataChangedForButtonStartActiveState()
    {
        base.OnDataChangedForButtonStartActiveState();

        // Guarded because this can run before InitButton has created the button.
        if (Button != null)
            SetButtonColor();
    }

    private void SetButtonColor()
    {
        // Piles hidden at start get the distinct not-active-on-start color so this state is
        // visible in the editor view.
        if (PileBaseData.ShowButtonAtStart)
            Button.SetButtonDefaultColor();
        else
            Button.SetButtonNotActiveOnStartColor();
    }

    public override SiegeVector3 GetPosition()
    {
        return PileBaseData.Position;
    }

    public override SiegeQuaternion GetRotation()
    {
        return PileBaseData.Rotation;
    }

    public override SiegeVector3 GetScale()
    {
        return PileBaseData.Scale;
    }

    protected override void UpdateScale(Vector3 scale)
    {
        PileBaseData.Scale = scale.ToSiegeVector3();
    }

    public override void RemoveMapMarkData(MapMarkData mapMarkData)
    {
        base.RemoveMapMarkData(mapMarkData);

        // The index is taken before removal, because the MapMarkIndex adjustment and the
        // trigger-effect lookup both need the mark's old position.
        int mapMarkIndex = PileBaseData.MapMarks.IndexOf(mapMarkData);
        if (mapMarkIndex == PileBaseData.MapMarkIndex)
        {
            PileBaseData.MapMarkIndex = -1;
        }
        else if (mapMarkIndex >= 0 && mapMarkIndex < PileBaseData.MapMarkIndex)
        {
            // A removed mark before the selected one moves the selection down by one, e.g. marks
            // [A,B,C] with index 2: removing A gives 1, still pointing at C.
            PileBaseData.MapMarkIndex--;
        }

        PileBaseData.MapMarks.Remove(mapMarkData);

        // Find returns null when no effect matches, and removing null then leaves the list
        // unchanged.
        TriggerElement triggerEffect = PileBaseData.TriggerEffects.Find(x => x.TriggerEfectType == TriggerEffectType.ShowMapMark && x.Index == mapMarkIndex);

        PileBaseData.TriggerEffects.Remove(triggerEffect);

        // Renumbers the remaining ShowMapMark effects 0, 1, 2… in list order so they match the
        // shifted mark positions, e.g. Index 0,1,2 after removing mark 1 become 0,1.
        int counter = 0;
        for (int i = 0; i < PileBaseData.TriggerEffects.Count; i++)
        {
            TriggerElement te = PileBaseData.TriggerEffects[i];
            if (te.TriggerEfectType == TriggerEffectType.ShowMapMark)
            {
                te.Index = counter;
                counter++;
            }
        }
    }

    public override void AddMapMark(MapMarkData mapMarkData)
    {
        base.AddMapMark(mapMarkData);

        PileBaseData.MapMarks.Add(mapMarkData);

        // The new effect points at the mark just appended, i.e. the last position in MapMarks.
        TriggerElement newTriggerElement = new TriggerElement()
        {
            Index = PileBaseData.MapMarks.Count - 1,
            TriggerEfectType = TriggerEffectType.ShowMapMark
        };

        // Requires at least one trigger effect; with an empty list this indexing throws, and
        // TryInitTriggerEffects places ShowButton at element 0.
        var sourceRequirements = PileBaseData.TriggerEffects[0].ActivationRequirements;
        newTriggerElement.ActivationRequirements = new System.Collections.Generic.List<TodoRequirement>();

        // Requirements are copied one by one so the new effect does not share requirement objects
        // with element 0.
        for (int i = 0; i < sourceRequirements.Count; i++)
        {
            newTriggerElement.ActivationRequirements.Add(new TodoRequirement(sourceRequirements[i]));
        }

        PileBaseData.TriggerEffects.Add(newTriggerElement);
    }

    public void Init(PileBaseData pileData, PileObject pileObject)
    {
        SetHighlight(true, EditorSTF.ObjectSelector.DefaultHighlightColor);
        PileObject = pileObject;
        PileBaseData = pileData;
        // Pile state lives in PileBaseData, so the generic data reference is cleared.
        ObjectBaseData = null;

        SetChildrenNonStatic();
    }

    public override System.Collections.Generic.List<MapMarkData> GetMapMarks()
    {
        return PileBaseData.MapMarks;
    }

    public override int SetLayer(int layerIndex, bool state)
    {
        int cachedLayerMask = PileBaseData.LayerMask;

        // Sets or clears bit layerIndex, e.g. mask 0b101 with layer 0 cleared becomes 0b100.
        if (state)
            PileBaseData.LayerMask |= 1 << layerIndex;
        else
            PileBaseData.LayerMask &= ~(1 << layerIndex);

        // A pile must stay on at least one layer: a change that empties the mask plays the error
        // sound and is undone, e.g. 0b001 with layer 0 cleared goes back to 0b001.
        if (PileBaseData.LayerMask == 0)
        {
            StaticTagFinder.AudioController.PlayErrorSound();
            PileBaseData.LayerMask = cachedLayerMask;
        }

        RefreshDisabledByLayerMaskState();

        if (PileBaseData != null)
            return PileBaseData.LayerMask;

        return (int)Mathf.Pow(2, 5) - 1;
    }

    public override bool IsOnLayer(int layerIndex)
    {
        // For example, mask 0b110 gives true for layers 1 and 2 and false for layer 0.
        return (PileBaseData.LayerMask & (1 << layerIndex)) != 0;
    }
}
