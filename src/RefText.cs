/// <summary>
/// 国际化文本表
/// </summary>
[System.Serializable]
public class RefText : RawData
{
    /// <summary>
    /// 文本ID
    /// </summary>
    public readonly string textRefId;
    /// <summary>
    /// 文本简体中文
    /// </summary>
    public readonly string CHINESE;
    /// <summary>
    /// 文本英文
    /// </summary>
    public readonly string ENGLISH;

    public RefText(string textRefId, string CHINESE, string ENGLISH)
    {
        this.textRefId = textRefId;
        this.CHINESE = CHINESE;
        this.ENGLISH = ENGLISH;
    }
    
    public override string GetId()
    {
        return this.textRefId;
    }
}
