using UnityEngine;

/// <summary>
/// 该类用来描述每一个物品抽中的概率
/// </summary>
public class RefReward : RawData
{
    public readonly string rewardRefId;
    /// <summary>
    /// 权重 (用于抽签 - 具体的抽签方法请看RewardManager)
    /// </summary>
    public readonly int weight;
    /// <summary>
    /// 奖品类别(金钱/卖道具)
    /// </summary>
    public readonly RewardType rewardType;
    /// <summary>
    /// 针对奖品的额外参数
    /// </summary>
    public readonly string checkStr;
    /// <summary>
    /// 奖品数量
    /// </summary>
    public readonly int count;
    
    public RefReward(string rewardRefId, int weight, RewardType rewardType, string checkStr, int count)
    {
        this.rewardRefId = rewardRefId;
        this.weight = weight;
        this.rewardType = rewardType;
        this.checkStr = checkStr;
        this.count = count;
    }
    
    public override string GetId()
    {
        return this.rewardRefId;
    }
}
