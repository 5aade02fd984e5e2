using System;

/// <summary>
/// 游戏物品的Typing信息
/// </summary>
[System.Serializable]
public class RefItem : RawData
{
    /// <summary>
    /// 物品ID(物品表全局Unique ID)
    /// </summary>
    public readonly string itemRefId;
    /// <summary>
    /// 当前物品属于哪一个章节
    /// </summary>
    public readonly string inChapterId;
    /// <summary>
    /// 物品观赏图名称 (不超过10个字UI会变小)
    /// </summary>
    public readonly string itemName;
    /// <summary>
    /// 物品观赏图路径 (物品的图应该提供一个物品栏貌似的图)
    /// </summary>
    public readonly string itemImg;
    /// <summary>
    /// 物品预制体路径
    /// </summary>
    public readonly string itemConfig;
    /// <summary>
    /// 物品的价格
    /// </summary>
    public readonly int itemPrice;
    /// <summary>
    /// 物品耐久度
    /// </summary>
    public readonly int itemDurability;
    /// <summary>
    /// 物品难度
    /// </summary>
    public readonly int itemDifficulty;
    /// <summary>
    /// 物品临时权重字段 (代码不使用，表格可复用)
    /// </summary>
    public readonly int itemWeight;
    /// <summary>
    /// 物品对应的客户ID
    /// </summary>
    public readonly string customerId;
    /// <summary>
    /// 在关卡内成功完成物品修理后进入头条的新闻记录(多条)
    /// </summary>
    public readonly string itemNews;

    public readonly bool isStoryItem;

    public RefItem(string itemRefId, string inChapterId, string itemName, string itemImg, string customerId, int itemPrice, int itemDurability, int itemDifficulty,
        int itemWeight, string itemConfig, string itemNews, bool isStoryItem) : base()
    {
        this.itemRefId = itemRefId;
        this.inChapterId = inChapterId;
        this.itemName = itemName;
        this.itemImg = itemImg;
        this.itemPrice = itemPrice;
        this.itemDurability = itemDurability;
        this.itemDifficulty = itemDifficulty;
        this.itemWeight = itemWeight;
        this.isStoryItem = isStoryItem;
        this.itemNews = itemNews;
        this.customerId = customerId;
        this.itemConfig = itemConfig;
    }
    
    public override string GetId()
    {
        return this.itemRefId;
    }
}
