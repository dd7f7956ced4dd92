using System;

/// <summary>
/// Save record for one item, holding only what Item.SaveItem writes plus container fields.
/// </summary>
[Serializable]
public class ItemData
{
    public int Id;
    public int Amount;

    public int Slot;
    public bool GainedOnExpedition;
    public float RotTime;

    public bool IsContainer; //bool to fill out with the new needed ItemData
    public int ContainedItemId;
}
