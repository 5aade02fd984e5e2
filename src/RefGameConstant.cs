/// <summary>
/// 游戏常数表
/// </summary>
[System.Serializable]
public class RefGameConstant : RawData
{
    /// <summary>
    /// 游戏常量表Key
    /// </summary>
    public readonly string lookUpKey;
    /// <summary>
    /// 游戏常量表数值
    /// </summary>
    public readonly float value;
    
    /// <summary>
    /// Pairs a text key with a float value. GetId returns the key, so two rows with the same key
    /// share one id.
    /// </summary>
    public RefGameConstant(string lookUpKey, float value)
    {
        this.lookUpKey = lookUpKey;
        this.value = value;
    }
    
    public override string GetId()
    {
        return this.lookUpKey;
    }
}
