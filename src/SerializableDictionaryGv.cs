using System;

/// <summary>
/// Base of named serializable dictionary types such as AdditionalObjectsList. It keeps its entries
/// the same way as SerializableDictionary.
/// </summary>
[Serializable]
public class SerializableDictionaryGv<TKey, TValue> : SerializableDictionary<TKey, TValue>
{
}
