/*
 * Stores the outcome of handling one item in a level: its id, whether it succeeded, whether it was
 * perfect, and its price, all fixed at construction.
 */
using System;

/// <summary>
/// 简单存储一个物品的记录信息
/// </summary>
[Serializable]
public class ItemRecord
{
    public readonly string itemRefId;
    public readonly bool success;
    public readonly bool perfect;
    public readonly int price;

    public ItemRecord(string itemRefId, bool success, bool perfect, int price)
    {
        this.itemRefId = itemRefId;
        this.success = success;
        this.perfect = perfect;
        this.price = price;
    }
}
