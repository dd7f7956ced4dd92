/*
 * Editor speaker for a character, backed by the character data. Transform changes are written into
 * the data's Siege position, rotation and scale, and the getters read them back. The list label
 * comes from the starting state, and editor-layer membership is kept in a bit mask. Init must run
 * first, since nearly every member reads Data.
 */
using UnityEngine;

public class CharacterSpeaker : ObjectSpeaker
{
    public CharacterBaseData Data;
    /// <summary>
    /// Clears ObjectBaseData, then passes the stored transform through the update methods, which
    /// write the same values back into Data.
    /// </summary>
    public void Init(CharacterBaseData baseData)
    {
        Data = baseData;
        ObjectBaseData = null;
        SetChildrenNonStatic();
        UpdateData(baseData.SiegePosition.ToVector3());
        UpdateData(baseData.SiegeRotation.ToQuaternion());
        UpdateScale(baseData.SiegeScale.ToVector3());
    }
    public override string GetNameToDisplay()
    {
        string startingState = string.Empty;
        if (Data.IsPlayableAtStart)
        {
            startingState = "Playable";
        }
        else if (Data.IsActorAtStart)
        {
            startingState = "Actor";
        }
        else
        {
            startingState = "NOT ACTIVE";
        }
        // A playable, triggered character shows as "<translated name> [Playable] <trigger>".
        return string.Format("{0} [{1}] {2}", LanguageManager.Translate(Data.Name), startingState, Data.IsTriggered? "<trigger>":string.Empty);
    }
    protected override void UpdateData(Vector3 position)
    {
        Data.SiegePosition = position.ToSiegeVector3();
    }
    protected override void UpdateData(Quaternion quaternion)
    {
        Data.SiegeRotation = quaternion.ToSiegeQuatenion();
    }
    protected override void UpdateScale(Vector3 scale)
    {
        Data.SiegeScale = scale.ToSiegeVector3();
    }
    /// <summary>
    /// Duplicates by copying the data and handing the copy to the palette's NPC placement.
    /// </summary>
    public override void CopyAndSpawnObject()
    {
        var newData = new CharacterBaseData(Data);
        EditorSTF.UiEditorManager.UiEditorObjectsPalette.TryToPlaceNPC(newData, false);
    }
    /// <summary>
    /// Only NPCs are deleted; for other characters the call does nothing.
    /// </summary>
    public override void Delete()
    {
        if (Data.IsNPC)
        {
            base.Delete();
            EditorSTF.MainController.ObjectsEditorController.RemoveNPCSpeaker(this);
        }
    }
    public override SiegeVector3 GetPosition()
    {
        return Data.SiegePosition;
    }
    public override SiegeVector3 GetScale()
    {
        return Data.SiegeScale;
    }
    public override SiegeQuaternion GetRotation()
    {
        return Data.SiegeRotation;
    }
    public override void OnDataChangedForButtonStartActiveState()
    {
        base.OnDataChangedForButtonStartActiveState();
    }
    /// <summary>
    /// Sets or clears the bit for layerIndex. A change that would leave no layer set is undone with
    /// an error sound, so the mask keeps at least one layer. With mask 0b0100, clearing layer 2
    /// gives 0 and the mask returns to 0b0100.
    /// </summary>
    public override int SetLayer(int layerIndex, bool state)
    {
        var prevValue = Data.LayerMask;
        if (state)
        {
            Data.LayerMask |= 1 << layerIndex;
        } else
        {
            Data.LayerMask &= ~(1 << layerIndex);
        }
        if (Data.LayerMask == 0)
        {
            StaticTagFinder.AudioController.PlayErrorSound();
            Data.LayerMask = prevValue;
        }
        RefreshDisabledByLayerMaskState();
        if (Data != null)
        {
            return Data.LayerMask;
        }
        else return 31;
    }
    /// <summary>
    /// Non-NPC characters count as being on every layer.
    /// </summary>
    public override bool IsOnLayer(int layerIndex)
    {
        if (!Data.IsNPC)
        {
            return true;
        }

        else return (Data.LayerMask & (1 << layerIndex)) != 0;
    }
}
