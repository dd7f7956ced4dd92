using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A Dictionary that both serializers of the game can keep. The engine sees only the two parallel
/// lists of keys and values: they are filled from the dictionary before it is serialized and read
/// back into it afterwards. XmlSerializer (the mod data) writes each entry as an item element with
/// a key and a value element.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver, IXmlSerializable
{
    private const string ItemElement = "item";
    private const string KeyElement = "key";
    private const string ValueElement = "value";

    [SerializeField] private List<TKey> _keys = new List<TKey>();
    [SerializeField] private List<TValue> _values = new List<TValue>();

    private static XmlSerializer _keySerializer;
    private static XmlSerializer _valueSerializer;

    public SerializableDictionary()
    {
    }

    /// <summary>
    /// Copies the entries; the values themselves are shared with the source.
    /// </summary>
    public SerializableDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary)
    {
    }

    #region Engine serialization

    public void OnBeforeSerialize()
    {
        _keys.Clear();
        _values.Clear();
        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            _keys.Add(pair.Key);
            _values.Add(pair.Value);
        }
    }

    /// <summary>
    /// Rebuilds the dictionary from the lists. A key listed twice keeps its last value; keys
    /// without a value are dropped.
    /// </summary>
    public void OnAfterDeserialize()
    {
        Clear();
        int count = Math.Min(_keys.Count, _values.Count);
        for (int i = 0; i < count; i++)
        {
            if (_keys[i] != null)
            {
                this[_keys[i]] = _values[i];
            }
        }
    }

    #endregion

    #region Xml serialization

    private static XmlSerializer KeySerializer
    {
        get { return _keySerializer ?? (_keySerializer = new XmlSerializer(typeof(TKey))); }
    }

    private static XmlSerializer ValueSerializer
    {
        get { return _valueSerializer ?? (_valueSerializer = new XmlSerializer(typeof(TValue))); }
    }

    public XmlSchema GetSchema()
    {
        return null;
    }

    /// <summary>
    /// Replaces the whole content with the entries read, so defaults set by a constructor do not
    /// survive unless the data lists them.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        Clear();
        bool isEmpty = reader.IsEmptyElement;
        reader.ReadStartElement();
        if (isEmpty)
        {
            return;
        }

        reader.MoveToContent();
        while (reader.NodeType != XmlNodeType.EndElement && reader.NodeType != XmlNodeType.None)
        {
            reader.ReadStartElement(ItemElement);
            reader.ReadStartElement(KeyElement);
            TKey key = (TKey)KeySerializer.Deserialize(reader);
            reader.ReadEndElement();
            reader.ReadStartElement(ValueElement);
            TValue value = (TValue)ValueSerializer.Deserialize(reader);
            reader.ReadEndElement();
            reader.ReadEndElement();
            this[key] = value;
            reader.MoveToContent();
        }

        reader.ReadEndElement();
    }

    public void WriteXml(XmlWriter writer)
    {
        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            writer.WriteStartElement(ItemElement);
            writer.WriteStartElement(KeyElement);
            KeySerializer.Serialize(writer, pair.Key);
            writer.WriteEndElement();
            writer.WriteStartElement(ValueElement);
            ValueSerializer.Serialize(writer, pair.Value);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }

    #endregion
}
