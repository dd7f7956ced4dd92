/*
 * Serializable pair of a component type and an amount, with a constructor that copies both fields
 * from another instance.
 */
using System;

[Serializable]
public class ItemComponentInfo
{
    public ItemComponentType Type;
    public int Amount;

    public ItemComponentInfo()
    {
        
    }

    public ItemComponentInfo(ItemComponentInfo modelData)
    {
        Type = modelData.Type;
        Amount = modelData.Amount;
    }
}
