/*
 * Serializable data for animal types: an asset pairs an id with a type and the foods it eats, each
 * food carrying an id and a nutritional value.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "AnimalTypeDataH", menuName = "ScriptableObjects/AnimalTypeData", order = 3)]
public class AnimalTypeDataHolder : ScriptableObject
{
    public int Id;
    public AnimalTypeData AnimalTypeData;
}

[Serializable]
public class AnimalTypeData
{
    public AnimalType Type;
    public FoodData[] Foods;
}

[Serializable]
public class FoodData
{
    public int Id;
    /// <summary>
    /// A byte, so values range from 0 to 255.
    /// </summary>
    public byte NutritionalValue;

    public FoodData() {  }

    public FoodData(FoodData data)
    {
        Id = data.Id;
        NutritionalValue = data.NutritionalValue;
    }
}
