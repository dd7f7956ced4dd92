/*
 * A serializable pair of item ids, ItemID and ChangedItemID, with no behavior.
 */
using System;

[Serializable]
public class ItemChangeAfterBattle
{
    public int ItemID;
    public int ChangedItemID;
}
