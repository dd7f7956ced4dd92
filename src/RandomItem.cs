/*
 * Item with an amount range and a chance, built by ItemDatabase.CreateNewRandomItem.
 */
using UnityEngine;
using System;

[Serializable]
public class RandomItem : Item
{
    public int MinAmount;
    public int MaxAmount;
    public float Chance;

    public RandomItem(Item item) : base(item)
    {

    }

    public RandomItem() { }
}
