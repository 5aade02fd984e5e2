/*
 * A list of items with int weights. GetRandom picks an item with a chance of its weight over the
 * total weight; items of weight 0 are never picked, and an empty list or a total of 0 gives the
 * default value.
 */
using System.Collections.Generic;

public class WeightedList<T>
{
    private List<T> items = new List<T>();
    private List<int> weights = new List<int>();

    public int Count => items.Count;

    public void Add(T item, int weight)
    {
        items.Add(item);
        weights.Add(weight);
    }

    /// <summary>
    /// Removes the first entry of the item.
    /// </summary>
    public void Remove(T item)
    {
        int index = items.IndexOf(item);
        if (index >= 0)
        {
            items.RemoveAt(index);
            weights.RemoveAt(index);
        }
    }

    public bool Contains(T item)
    {
        return items.Contains(item);
    }

    public void Clear()
    {
        items.Clear();
        weights.Clear();
    }

    public T GetRandom()
    {
        int total = 0;
        foreach (int weight in weights)
        {
            total += weight;
        }
        if (total <= 0)
        {
            return default(T);
        }
        int roll = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < items.Count; i++)
        {
            roll -= weights[i];
            if (roll < 0)
            {
                return items[i];
            }
        }
        return default(T);
    }
}
