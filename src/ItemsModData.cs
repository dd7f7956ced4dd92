/*
 * Serializable item contents of a container: its tag, an Id and a list of RandomValue amount
 * ranges. The copy constructor duplicates each entry, and UpdateRandomItems rebuilds the list from
 * Items.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[XmlInclude(typeof(List<RandomValueChance>))]
[XmlInclude(typeof(RandomValueChance))]
public class ItemsModData
{

    public ItemContainerTag ContainerTag;
    public int Id;
    public List<RandomValue> Items = new List<RandomValue>();

    public ItemsModData() { }

    public ItemsModData(ItemsModData modelData)
    {
        ContainerTag = modelData.ContainerTag;
        Id = modelData.Id;
        Items = new List<RandomValue>();
        // Each entry is copied through RandomValue's own constructor, so the new list holds new
        // objects rather than the source's entries.
        for(int i = 0; i < modelData.Items.Count; i++)
        {
            Items.Add(new RandomValue(modelData.Items[i]));
        }

    }


    public void UpdateRandomItems(List<Item> items)
    {
        Items.Clear();
        for(int i = 0; i < items.Count; i++)
        {
            RandomValue randomItem = new RandomValue();
            randomItem.Id = items[i].Id;
            // A RandomItem keeps its min and max amounts. Any other Item becomes a fixed range
            // with Min and Max both set to Amount; for example, Amount 5 gives 5..5.
            if(items[i] is RandomItem)
            {
                randomItem.Min = (items[i] as RandomItem).MinAmount;
                randomItem.Max = (items[i] as RandomItem).MaxAmount;
            }
            else
            {
                randomItem.Min = items[i].Amount;
                randomItem.Max = items[i].Amount;
            }
            Items.Add(randomItem);
        }
    }
}
