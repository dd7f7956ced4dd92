/*
 * Holds serializable per-animal configuration: identity and display strings, accepted foods, feed
 * levels with a daily nutrition drop, products, and drop tables for being killed or starving. The
 * copy constructor rebuilds the food and both drop lists entry by entry through each element's own
 * copy constructor. As a result, adding to or removing from the copy's lists leaves the source's
 * lists unchanged.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AnimalBaseData
{
    public int Id;
    public string ModelName;
    public string NameTag;
    public string DescriptionTag;
    public string Icon;
    public List<FoodData> Food;
    public int StartingFeedLevel = 100;
    public int MaxFeedLevel = 100;
    public int DayNutritionDrop = 10;
    public AnimalProductsData AnimalProducts;
    public List<RandomValue> AnimalDropDataWhenKilled;
    public List<RandomValue> AnimalDropDataWhenDiedFromHunger;

    public AnimalBaseData() { }
    public AnimalBaseData(AnimalBaseData data)
    {
        Id = data.Id;
        ModelName = data.ModelName;
        NameTag = data.NameTag;
        DescriptionTag = data.DescriptionTag;
        Icon = data.Icon;

        Food = new List<FoodData>();
        // Reads Count on the source's Food list here and on both drop lists below, so each of the
        // three lists must be non-null in the source.
        for (int i = 0; i < data.Food.Count; i++)
        {
            Food.Add(new FoodData(data.Food[i]));
        }
        StartingFeedLevel = data.StartingFeedLevel;
        MaxFeedLevel = data.MaxFeedLevel;
        DayNutritionDrop = data.DayNutritionDrop;
        // AnimalProducts is assigned directly rather than rebuilt through a copy constructor like
        // the list entries.
        AnimalProducts = data.AnimalProducts;
        AnimalDropDataWhenKilled = new List<RandomValue>();
        for (int i = 0; i < data.AnimalDropDataWhenKilled.Count; i++)
        {
            AnimalDropDataWhenKilled.Add(new RandomValue(data.AnimalDropDataWhenKilled[i]));
        }
        AnimalDropDataWhenDiedFromHunger = new List<RandomValue>();
        for (int i = 0; i < data.AnimalDropDataWhenDiedFromHunger.Count; i++)
        {
            AnimalDropDataWhenDiedFromHunger.Add(new RandomValue(data.AnimalDropDataWhenDiedFromHunger[i]));
        }
    }
}
