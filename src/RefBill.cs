using UnityEngine;

// 账单信息
[System.Serializable]
public class RefBill : RawData
{
    /// <summary>
    /// 账单ID (唯一ID)
    /// </summary>
    public readonly string billRefId;
    /// <summary>
    /// 账单难度
    /// </summary>
    public readonly int difficulty;
    /// <summary>
    /// 账单名(账单标题)
    /// </summary>
    public readonly string billName;
    /// <summary>
    /// 账单收益花费
    /// </summary>
    public readonly int cost;
    
    public RefBill(string billRefId, int difficulty, string billName, int cost)
    {
        this.billRefId = billRefId;
        this.difficulty = difficulty;
        this.billName = billName;
        this.cost = cost;
    }

    public override string GetId()
    {
        return this.billRefId;
    }
}
