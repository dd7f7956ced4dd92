/*
 * Item subtype for an unopened lootpack. It stores the lootpack id and always shows the shared
 * lootpack sprite.
 */
using UnityEngine;

public class LootpackItem : Item
{
    public int LootpackId;

    public LootpackItem(Item item) : base(item)
    {
    }

    public LootpackItem () { }

    public LootpackItem(Item item, int lootpackId) : base(item)
    {
        LootpackId = lootpackId;
    }

    public override Sprite Icon
    {
        get
        {
            return StaticTagFinder.ItemDatabase.GetLootpackIcon();
        }
    }
}
