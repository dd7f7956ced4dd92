/*
 * Holds the saved state of one placed interactive object: its object ID, map mark settings,
 * start-up visibility and flash flags, and the lists of trigger effects and map marks. Four
 * constructors fill it: an empty one for deserialization, a deep copy of another instance, one
 * built from an editor object's transform, and one built from a save-game row. Saving runs the
 * other way: SaveRequested hands the instance to a save row, which reads the fields back out.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class InteractiveBaseData : ObjectBaseData
{
    /// <summary>
    /// Starts at -1 until an ID is assigned; the editor-object constructor takes the lowest free
    /// small-interactive ID from the mod data.
    /// </summary>
    [SiegeEditorTagNameField("Object ID")]
    public int ObjectID = -1;

    public bool IsTriggered;
    /// <summary>
    /// A negative index means no map mark is shown, as ShowMapMark reads it; the default -1
    /// therefore hides the mark.
    /// </summary>
    public int MapMarkIndex = -1;

    [SiegeEditorGroup("InteractiveBaseData")]
    public bool ShowModelAtStart = true;

    [SiegeEditorGroup("InteractiveBaseData")]
    public bool ShowButtonAtStart = true;

    [SiegeEditorGroup("InteractiveBaseData")]
    public bool FlashAtFirstApperance;

    [SiegeEditorGroup("InteractiveBaseData")]
    public bool FlashUntilFirstInteraction;

    [SiegeEditorGroup("InteractiveBaseData")]
    public bool EnableAcceleration;

    public List<TriggerElement> TriggerEffects = new List<TriggerElement>();
    public List<MapMarkData> MapMarks = new List<MapMarkData>();
    public int MapMarkLayer = 0;

    public InteractiveBaseData()
    {
    }

    /// <summary>
    /// Deep copy: each trigger effect and map mark goes through its own copy constructor, so
    /// editing the copy's list entries leaves the source untouched.
    /// </summary>
    public InteractiveBaseData(InteractiveBaseData modelData)
    {
        this.Id = modelData.Id;
        this.LayerMask = modelData.LayerMask;
        this.Position = modelData.Position;
        this.Rotation = modelData.Rotation;
        this.Scale = modelData.Scale;
        this.ObjectID = modelData.ObjectID;
        this.IsTriggered = modelData.IsTriggered;
        this.MapMarkIndex = modelData.MapMarkIndex;
        this.ShowModelAtStart = modelData.ShowModelAtStart;
        this.ShowButtonAtStart = modelData.ShowButtonAtStart;
        this.FlashAtFirstApperance = modelData.FlashAtFirstApperance;
        this.FlashUntilFirstInteraction = modelData.FlashUntilFirstInteraction;
        this.EnableAcceleration = modelData.EnableAcceleration;
        this.TriggerEffects = new List<TriggerElement>();
        for (int i = 0; i < modelData.TriggerEffects.Count; i++)
        {
            this.TriggerEffects.Add(new TriggerElement(modelData.TriggerEffects[i]));
        }

        this.MapMarks = new List<MapMarkData>();
        for (int i = 0; i < modelData.MapMarks.Count; i++)
        {
            this.MapMarks.Add(new MapMarkData(modelData.MapMarks[i]));
        }

        this.MapMarkLayer = modelData.MapMarkLayer;
    }

    public InteractiveBaseData(SmallInteractiveEditorObject modelObject)
    {
        this.Id = modelObject.Id;
        // 1 + 2 + 4 + 8 + 16 = 31 sets bits 0 to 4, so the new object is on all five layers that
        // ModData.IsObjectOnLayerMask checks.
        this.LayerMask = 1 + 2 + 4 + 8 + 16;
        this.Position = modelObject.InteractivePrefab.transform.position.ToSiegeVector3();
        this.Rotation = modelObject.InteractivePrefab.transform.rotation.ToSiegeQuatenion();
        this.Scale = modelObject.InteractivePrefab.transform.localScale.ToSiegeVector3();

        // Taken after sorting the placed small interactives by ObjectID; with IDs 0, 1 and 3
        // already placed, this object gets 2.
        this.ObjectID = EditorSTF.ModData.GetFreeSmallInteractiveId();
    }

    public InteractiveBaseData(InteractiveBaseDataSaveGameRow row)
    {
        // If restoring the base fields throws, the failure is only logged, and the fields below
        // are still read from the row.
        try
        {
            this.RestoreValues(row.ObjectBaseData);
        }
        catch
        {
            Debug.Log("???");
        }
        this.ObjectID = row.ObjectID;
        // Set after RestoreValues, so the row's own LayerMask wins over whatever the base data
        // restored.
        this.LayerMask = row.LayerMask;
        this.IsTriggered = row.IsTriggered;
        this.MapMarkIndex = row.MapMarkIndex;
        this.ShowModelAtStart = row.ShowModelAtStart;
        this.ShowButtonAtStart = row.ShowButtonAtStart;
        this.FlashAtFirstApperance = row.FlashAtFirstApperance;
        this.FlashUntilFirstInteraction = row.FlashUntilFirstInteraction;
        this.EnableAcceleration = row.EnableAcceleration;
        this.TriggerEffects = new List<TriggerElement>();
        foreach (var item in row.TriggerEffects)
        {
            this.TriggerEffects.Add(new TriggerElement(item));
        }

        this.MapMarks = new List<MapMarkData>();
        foreach (var item in row.MapMarks)
        {
            this.MapMarks.Add(new MapMarkData(item));
        }
    }
    public bool ShowMapMark
    {
        get
        {
            return (this.MapMarkIndex >= 0);
        }
    }

    /// <summary>
    /// Resets only the five start-up flags; the trigger effect and map mark lists are left as they
    /// are.
    /// </summary>
    public void SetDefaultTriggerSettings()
    {
        ShowModelAtStart = true;
        ShowButtonAtStart = true;
        FlashAtFirstApperance = false;
        FlashUntilFirstInteraction = false;
        EnableAcceleration = false;
    }

    /// <summary>
    /// Fills in the five default effects only when the list is null or empty; a list that already
    /// has entries is never changed.
    /// </summary>
    public virtual void TryInitTriggerEffects()
    {
        if (TriggerEffects == null || TriggerEffects.Count == 0)
        {
            TriggerEffects = new List<TriggerElement>
            {
                new TriggerElement {TriggerEfectType = TriggerEffectType.ShowButton},
                new TriggerElement {TriggerEfectType = TriggerEffectType.HideButton},
                new TriggerElement {TriggerEfectType = TriggerEffectType.Activate},
                new TriggerElement {TriggerEfectType = TriggerEffectType.Deactivate},
                new TriggerElement {TriggerEfectType = TriggerEffectType.FlashButton}
            };
        }
    }

    /// <summary>
    /// Virtual, so a subclass can add its own fields to the row; the row decides which values it
    /// copies out of this instance.
    /// </summary>
    public virtual void SaveRequested(ISaveGameRow saveGameRow)
    {
        saveGameRow.SetData(this);
    }
}
