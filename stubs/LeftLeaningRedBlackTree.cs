// Stand-in for the outside LeftLeaningRedBlackTree that T2FuncPara keeps its function numbers in.
// It hands on to the framework's SortedDictionary, itself a red-black tree.
using System;
using System.Collections.Generic;

internal class LeftLeaningRedBlackTree<TKey, TValue>
{
    private readonly SortedDictionary<TKey, TValue> items;

    public LeftLeaningRedBlackTree(Comparison<TKey> keyComparison)
    {
        items = new SortedDictionary<TKey, TValue>(Comparer<TKey>.Create(keyComparison));
    }

    /// <summary>
    /// A key added again takes the later value.
    /// </summary>
    public void Add(TKey key, TValue value)
    {
        items[key] = value;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a key that was never added.
    /// </summary>
    public TValue GetValueForKey(TKey key)
    {
        return items[key];
    }
}
