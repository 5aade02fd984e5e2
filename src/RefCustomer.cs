using System;

/// <summary>
/// 客户的Type Reference
/// 客户 BGM
/// 客户 定制化SFX 
/// 客户 图片
/// 客户 印章文字
/// 客户 描述
/// </summary>
[System.Serializable]
public class RefCustomer : RawData
{
    /// <summary>
    /// 客户ID (唯一ID)
    /// </summary>
    public readonly string customerRefId;
    /// <summary>
    /// 客户名称 (客户印章文字)
    /// </summary>
    public readonly string customerName;
    /// <summary>
    /// 客户图像
    /// </summary>
    public readonly string customerImg;
    /// <summary>
    /// 客户BGM类别
    /// </summary>
    public readonly BGMType customerBgm;
    /// <summary>
    /// 客户SFX组
    /// </summary>
    public readonly SFXType typeSfx;
    /// <summary>
    /// 客户评级差评次数
    /// </summary>
    public readonly int badCount;
    /// <summary>
    /// 客户评级好评次数
    /// </summary>
    public readonly int goodCount;
    /// <summary>
    /// 客户评级差评抽水倍率
    /// </summary>
    public readonly float badMult;
    /// <summary>
    /// 客户评级好评抽水倍率
    /// </summary>
    public readonly float goodMult;
    /// <summary>
    /// 客户默认印章评论 (物品修理中)
    /// </summary>
    public readonly string defaultDialogue;
    /// <summary>
    /// 物品修理完成度 > 0.8
    /// </summary>
    public readonly string goodDialogue;
    /// <summary>
    /// 物品修理完成度 &lt; 0.3
    /// </summary>
    public readonly string badDialogue;

    public RefCustomer(string customerRefId, string customerName, string customerImg, string customerBgm, string typeSfx, 
        int badCount, int goodCount, float badMult, float goodMult, 
        string defaultDialogue, string goodDialogue, string badDialogue) : base()
    {
        this.customerRefId = customerRefId;
        this.customerName = customerName;
        this.customerImg = customerImg;
        this.customerBgm = ClientUtil.ParseEnum<BGMType>(customerBgm);
        this.typeSfx = ClientUtil.ParseEnum<SFXType>(typeSfx);
        this.defaultDialogue = defaultDialogue;
        this.goodDialogue = goodDialogue;
        this.badDialogue = badDialogue;
        this.badCount = badCount;
        this.goodCount = goodCount;
        this.badMult = badMult;
        this.goodMult = goodMult;
    }

    public override string GetId()
    {
        return this.customerRefId;
    }
}
