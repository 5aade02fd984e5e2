/// <summary>
/// Not 唯一 RefId 判定：
/// 1. 如果存在同一个RefId，会覆盖掉上一个
/// 2. 确保所有的数据都存在唯一RefId
/// </summary>
public abstract class RawData
{
    public abstract string GetId();
}
