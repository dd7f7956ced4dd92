/*
 * Serializable animal data edited in assets: a ScriptableObject pairs an Id with an AnimalData,
 * which holds name and icon tags, the starting feed level, per-hour feed drops, production
 * settings and feed-level drop tables. The copy constructors build a new instance from an existing
 * one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "AnimalData", menuName = "ScriptableObjects/AnimalData", order = 2)]
public class AnimalDataHolder : ScriptableObject
{
    public int Id;
    public AnimalData AnimalData;
}

[System.Serializable]
public class HourlyFeedValueDropData
{
    public byte Hour;
    public byte ValueDrop;
}

[System.Serializable]
public class AnimalProductsData
{
	public List<RandomValue> Products;
	public AnimalFeedLevel FeedLevelRequiredForProductionGoing;
	public int DropMinTime;
	public int DropMaxTime;
	public float ChanceToDropBeforeMaxTime;

	public AnimalProductsData()
	{
		
	}

	/// <summary>
	/// Builds a new Products list with one new RandomValue per entry; data.Products must not be
	/// null.
	/// </summary>
	public AnimalProductsData(AnimalProductsData data)
	{
		Products = new List<RandomValue>();
		for (int i = 0; i < data.Products.Count; i++)
		{
			Products.Add(new RandomValue(data.Products[i]));
		}

		FeedLevelRequiredForProductionGoing = data.FeedLevelRequiredForProductionGoing;
		DropMinTime = data.DropMinTime;
		DropMaxTime = data.DropMaxTime;
		ChanceToDropBeforeMaxTime = data.ChanceToDropBeforeMaxTime;
	}
}

[System.Serializable]
public class SingleAnimalProductData
{
	public int Id;
	public int QuantityMin;
	public int QuantityMax;
}

[System.Serializable]
public class AnimalDropData
{
	public SingleAnimalProductData[] DropsAboveGivenFeedLevel;
	public SingleAnimalProductData[] DropsEqualOrLessGivenFeedLevel;
	public AnimalFeedLevel BorderlineFeedLevel;
	public Sprite Icon;
}

[System.Serializable]
public class AnimalData
{
	public string NameTag;
	public string DescriptionTag;
    public string Icon;

    public AnimalTypeDataHolder AnimalTypeData; 
    /// <summary>
    /// The field default of 100 applies until a serialized value replaces it.
    /// </summary>
    public int StartingFeedLevel = 100;
    public HourlyFeedValueDropData[] HourlyFeedValueDrops;
    public AnimalProductsData AnimalProducts;
    public AnimalDropData AnimalDropData;
    public AnimalAgentManager Agent;

    public AnimalData()
    {
    }

    /// <summary>
    /// Copies field by field; arrays and nested objects are reference types, so the copy shares
    /// them with data instead of duplicating them.
    /// </summary>
    public AnimalData(AnimalData data)
    {
	    this.NameTag = data.NameTag;
	    this.DescriptionTag = data.DescriptionTag;
	    this.Icon = data.Icon;
        this.Agent = data.Agent;
	    this.AnimalTypeData = data.AnimalTypeData;
	    this.StartingFeedLevel = data.StartingFeedLevel;
	    this.HourlyFeedValueDrops = data.HourlyFeedValueDrops;
	    this.AnimalProducts = data.AnimalProducts;
	    this.AnimalDropData = data.AnimalDropData;
    }
}
