/*
 * Editor-scene object for a text-event trigger, writing every move, rotation, scale, layer,
 * map-mark and icon change into its TextEventTriggerData. SetIcon and ShowMapMark entries in
 * TriggerEffects carry an Index into InteractiveButtonIconPaths or MapMarks. Adding appends an
 * entry pointing at the new last item, with requirements copied from the first effect. Removing
 * deletes the matching entry and renumbers the rest of that type in list order. The game-view
 * button is built in InitButton, hidden for triggers and coloured by ActivateAtStart.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextEventSpeaker : ObjectSpeaker
{
    public TextEventTriggerData TextEventTriggerData;

    public override Axis AvailableRotateAxis
    {
        get
        {
            // Trigger-type events may only be rotated around Y; the rest around X.
            return this.TextEventTriggerData.IsTrigger
                ? Axis.Y
                : Axis.X;
        }
    }

    public override string GetNameToDisplay()
    {
        TextEventBaseData textEvent = EditorSTF.ModData.TextEventsData.Find(x => x.Id == this.TextEventTriggerData.Id);
        // Example: event 7 named "Gate" with three triggers in the mod shows "(3x) Gate"; if no
        // event has id 7, it shows "!!EMPTY!! 7".
        return textEvent != null ? string.Format("({0}x) {1}", GetCountOfTriggers(textEvent.Id), textEvent.Name) : string.Format("!!EMPTY!! {0}", this.TextEventTriggerData.Id);
    }

    /// <summary>
    /// Linear count over every trigger in the mod whose Id matches, this one included.
    /// </summary>
    private int GetCountOfTriggers(int id)
    {
        int result = 0;

        for (int i = 0; i < EditorSTF.ModData.TextEventTriggers.Count; i++)
        {
            TextEventTriggerData textEventTrigger = EditorSTF.ModData.TextEventTriggers[i];
            if (textEventTrigger.Id == id)
            {
                result += 1;
            }
        }

        return result;
    }

    /// <summary>
    /// A new TextEventTriggerData built from this one is passed to the palette, which decides
    /// whether it is added.
    /// </summary>
    public override void CopyAndSpawnObject()
    {
        ExpeditionTrigger originalObject = EditorSTF.IODatabase.TextEventTriggerPrefab;
        TextEventTriggerData textEventTrigger = new TextEventTriggerData(this.TextEventTriggerData);

        EditorSTF.UiEditorManager.UiEditorObjectsPalette.TryToAddTextEventTrigger(textEventTrigger);
    }

    protected override void UpdateData(Quaternion quaternion)
    {
        // Rotation and scale are skipped while no data is assigned; the position overload below
        // has no such check.
        if (this.TextEventTriggerData != null)
        {
            this.TextEventTriggerData.Rotation = quaternion.ToSiegeQuatenion();
        }
    }

    protected override void UpdateScale(Vector3 scale)
    {
        if (this.TextEventTriggerData != null)
        {
            this.TextEventTriggerData.Scale = scale.ToSiegeVector3();
        }
    }

    protected override void UpdateData(Vector3 position)
    {
        this.TextEventTriggerData.Position = position.ToSiegeVector3();
        // Every move refreshes the properties panel's pile label, since a new position can put the
        // trigger in another district.
        EditorSTF.UiEditorManager.UiPropertiesPanel.TryRefreshPileLabelOnDistrictChanged();
    }

    public override UiObjectEditorButton InitButton(UiObjectEditorButton uiButtonPrefab)
    {
        this.Button = Object.Instantiate(uiButtonPrefab, EditorSTF.UiEditorManager.GameViewButtonsHolder);
        this.Button.Init(this);

        // RefreshButtonSprites reads entry 0, so a default icon set is added first when the list
        // is empty.
        if (this.TextEventTriggerData.InteractiveButtonIconPaths.Count == 0)
        {
            this.TextEventTriggerData.InteractiveButtonIconPaths.Add(this.GetNewPaths());
        }

        this.RefreshButtonSprites();
        this.SetButtonColor();

        // Trigger-type events keep their button but start with it inactive.
        if (this.TextEventTriggerData.IsTrigger)
        {
            this.Button.gameObject.SetActive(false);
        }

        return this.Button;
    }

    /// <summary>
    /// Always shows the first icon set, so InteractiveButtonIconPaths must not be empty here.
    /// </summary>
    public void RefreshButtonSprites()
    {
        this.Button.SetButtonSprites(this.TextEventTriggerData.InteractiveButtonIconPaths[0]);
    }

    public override void OnDataChangedForButtonStartActiveState()
    {
        base.OnDataChangedForButtonStartActiveState();
        if (this.Button != null)
        {
            SetButtonColor();
        }
    }

    /// <summary>
    /// Default colour for events active at start, the not-active colour otherwise.
    /// </summary>
    private void SetButtonColor()
    {
        if (this.TextEventTriggerData.ActivateAtStart)
        {
            this.Button.SetButtonDefaultColor();
        }
        else
        {
            this.Button.SetButtonNotActiveOnStartColor();
        }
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
        EditorSTF.MainController.ObjectsEditorController.RemoveTextEvent(this);
    }

    public override SiegeVector3 GetPosition()
    {
        return this.TextEventTriggerData.Position;
    }

    public override SiegeQuaternion GetRotation()
    {
        return this.TextEventTriggerData.Rotation;
    }

    /// <summary>
    /// Also clears ObjectBaseData, so this speaker is driven only by TextEventTriggerData.
    /// </summary>
    public void Init(TextEventTriggerData textEventData)
    {
        this.TextEventTriggerData = textEventData;

        if (this.TextEventTriggerData.InteractiveButtonIconPaths.Count == 0)
        {
            this.GetNewPaths();
        }

        this.SetHighlight(true, EditorSTF.ObjectSelector.DefaultHighlightColor);
        this.ObjectBaseData = null;

        SetChildrenNonStatic();
    }

    /// <summary>
    /// Builds a fresh default icon set on each call and does not add it to any list.
    /// </summary>
    public InteractiveButtonIconPaths GetNewPaths()
    {
        InteractiveButtonIconPaths interactiveButtonIconPaths = new InteractiveButtonIconPaths
        {
            BackgroundPath = "GUI_IconButton_Green",
            IconDefaultPath = "GUI_Icon_Event",
            IconHighlightedPath = "GUI_Icon_Event_Highlighted",
            IconPressedPath = "GUI_Icon_Event_Highlighted"
        };

        return interactiveButtonIconPaths;
    }

    /// <summary>
    /// paths must be in InteractiveButtonIconPaths, since its index drives both removals. Example:
    /// paths [A,B,C] with SetIcon entries 0,1,2; deleting B removes the entry with Index 1,
    /// renumbers the rest to 0,1 in list order, then removes B. Renumbering assumes SetIcon entries
    /// stay in the same order as their paths.
    /// </summary>
    public void DeletePathsAndTriggerElement(InteractiveButtonIconPaths paths)
    {
        int index = this.TextEventTriggerData.InteractiveButtonIconPaths.IndexOf(paths);
        TriggerElement iconTriggerElement = this.TextEventTriggerData.TriggerEffects.Find(x => x.TriggerEfectType == TriggerEffectType.SetIcon && x.Index == index);

        this.TextEventTriggerData.TriggerEffects.Remove(iconTriggerElement);

        int setIconIndex = 0;

        for (int i = 0; i < this.TextEventTriggerData.TriggerEffects.Count; i++)
        {
            TriggerElement triggerElement = this.TextEventTriggerData.TriggerEffects[i];

            if (triggerElement.TriggerEfectType == TriggerEffectType.SetIcon)
            {
                triggerElement.Index = setIconIndex;
                setIconIndex++;
            }
        }

        this.TextEventTriggerData.InteractiveButtonIconPaths.RemoveAt(index);
    }

    /// <summary>
    /// The new entry's Index is the new last position, for example 2 when a third icon set is
    /// added. TriggerEffects must hold at least one element, as its first one's requirements are
    /// copied one by one.
    /// </summary>
    public void AddButtonIconPathsAndSetIconTriggerElement()
    {
        InteractiveButtonIconPaths paths = GetNewPaths();
        this.TextEventTriggerData.InteractiveButtonIconPaths.Add(paths);

       
        TriggerElement triggerElement = new TriggerElement
        {
            Index = this.TextEventTriggerData.InteractiveButtonIconPaths.Count - 1,
            TriggerEfectType = TriggerEffectType.SetIcon
        };

        List<TodoRequirement> firstTodoRequirements = this.TextEventTriggerData.TriggerEffects[0].ActivationRequirements;
        triggerElement.ActivationRequirements = new List<TodoRequirement>();
        for (int i = 0; i < firstTodoRequirements.Count; i++)
        {
            triggerElement.ActivationRequirements.Add(new TodoRequirement(firstTodoRequirements[i]));
        }
        this.TextEventTriggerData.TriggerEffects.Add(triggerElement);
    }

    public override void RemoveMapMarkData(MapMarkData mapMarkData)
    {
        base.RemoveMapMarkData(mapMarkData);

        int mapMarkToRemoveIndex = this.TextEventTriggerData.MapMarks.IndexOf(mapMarkData);

        // Keeps MapMarkIndex on the same mark: removing the selected mark clears it to -1, and
        // removing an earlier one shifts it down, for example 3 to 2 when mark 1 is removed.
        if (mapMarkToRemoveIndex == this.TextEventTriggerData.MapMarkIndex)
        {
            this.TextEventTriggerData.MapMarkIndex = -1;
        }
        else if (mapMarkToRemoveIndex >= 0 && mapMarkToRemoveIndex < this.TextEventTriggerData.MapMarkIndex)
        {
            this.TextEventTriggerData.MapMarkIndex--;
        }

        this.TextEventTriggerData.MapMarks.Remove(mapMarkData);

        // The ShowMapMark entry for the removed mark is dropped, then the rest are renumbered
        // 0,1,2… in list order to match the shortened MapMarks.
        TriggerElement mapMarkTriggerElement = this.TextEventTriggerData.TriggerEffects.Find(x => x.TriggerEfectType == TriggerEffectType.ShowMapMark && x.Index == mapMarkToRemoveIndex);

        this.TextEventTriggerData.TriggerEffects.Remove(mapMarkTriggerElement);

        int mapMarkAmountIndex = 0;

        for (int i = 0; i < this.TextEventTriggerData.TriggerEffects.Count; i++)
        {
            TriggerElement triggerElement = this.TextEventTriggerData.TriggerEffects[i];

            if (triggerElement.TriggerEfectType == TriggerEffectType.ShowMapMark)
            {
                triggerElement.Index = mapMarkAmountIndex;
                mapMarkAmountIndex++;
            }
        }
    }

    public override void AddMapMark(MapMarkData mapMarkData)
    {
        base.AddMapMark(mapMarkData);
        this.TextEventTriggerData.MapMarks.Add(mapMarkData);


        // Same scheme as icons: Index is the new last mark position, and requirements are copied
        // from TriggerEffects[0], which must exist.
        TriggerElement triggerElement = new TriggerElement
        {
            Index = this.TextEventTriggerData.MapMarks.Count - 1,
            TriggerEfectType = TriggerEffectType.ShowMapMark
        };

        List<TodoRequirement> firstTodoRequirements = this.TextEventTriggerData.TriggerEffects[0].ActivationRequirements;
        triggerElement.ActivationRequirements = new List<TodoRequirement>();
        for (int i = 0; i < firstTodoRequirements.Count; i++)
        {
            triggerElement.ActivationRequirements.Add(new TodoRequirement(firstTodoRequirements[i]));
        }
        this.TextEventTriggerData.TriggerEffects.Add(triggerElement);
    }

    public override List<MapMarkData> GetMapMarks()
    {
        return this.TextEventTriggerData.MapMarks;
    }

    /// <summary>
    /// Sets or clears the layer bit, but a mask that would become empty is restored with an error
    /// sound, so at least one layer stays on. Example: mask 4 (layer 2 only) with layer 2 cleared
    /// gives 0, which reverts to 4. Returns the resulting mask.
    /// </summary>
    public override int SetLayer(int layerIndex, bool state)
    {
        int previousValue = this.TextEventTriggerData.LayerMask;

        if (state)
        {
            this.TextEventTriggerData.LayerMask |= 1 << layerIndex;
        }
        else
        {
            this.TextEventTriggerData.LayerMask &= ~(1 << layerIndex);
        }

        if (this.TextEventTriggerData.LayerMask == 0)
        {
            StaticTagFinder.AudioController.PlayErrorSound();
            this.TextEventTriggerData.LayerMask = previousValue;
        }

        RefreshDisabledByLayerMaskState();

        return this.TextEventTriggerData != null ? this.TextEventTriggerData.LayerMask : 31;
    }

    public override bool IsOnLayer(int layerIndex)
    {
        return (this.TextEventTriggerData.LayerMask & (1 << layerIndex)) != 0;
    }
}
