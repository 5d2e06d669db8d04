/*
 * Wrappers that let Unity's serializer, such as JsonUtility, store a bare list or a dictionary by
 * holding it in a serializable field. The dictionary is flattened into parallel key and value
 * lists before serializing and rebuilt from them afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class Serialization<T>
{
    [SerializeField]
    private List<T> target;
    public List<T> ToList() { return target; }

    public Serialization(List<T> target)
    {
        this.target = target;
    }
}

[Serializable]
public class Serialization<TKey, TValue> : ISerializationCallbackReceiver
{
    [SerializeField]
    private List<TKey> keys;
    [SerializeField]
    private List<TValue> values;

    private Dictionary<TKey, TValue> target;
    public Dictionary<TKey, TValue> ToDictionary() { return target; }

    /// <summary>
    /// Construct flatDictionary from target (Dictionary)
    /// </summary>
    public Serialization(Dictionary<TKey, TValue> target)
    {
        this.target = target;
    }

    public void OnBeforeSerialize()
    {
        keys = new List<TKey>(target.Keys);
        values = new List<TValue>(target.Values);
    }

    public void OnAfterDeserialize()
    {
        // Lists of unequal length are cut to the shorter, so 3 keys and 2 values give 2 entries; a
        // repeated key makes Add throw.
        var count = Math.Min(keys.Count, values.Count);
        target = new Dictionary<TKey, TValue>(count);
        for (var i = 0; i < count; ++i)
        {
            target.Add(keys[i], values[i]);
        }
    }
}
