/// <summary>
/// 关卡内容表格
/// </summary>
[System.Serializable]
public class RefLevel : RawData
{
    /// <summary>
    /// 关卡ID
    /// </summary>
    public readonly string levelRefId;
    /// <summary>
    /// 关卡index
    /// </summary>
    public readonly int levelIndex;
    /// <summary>
    /// 对应的关卡组ID
    /// </summary>
    public readonly int levelSet;
    /// <summary>
    /// 关卡时间
    /// </summary>
    public readonly int levelDuration;
    /// <summary>
    /// 关卡合格的门槛
    /// </summary>
    public readonly int levelGoal;
    /// <summary>
    /// 生成的物品的配置文件
    /// </summary>
    public readonly string levelItemConfig;
    /// <summary>
    /// 特殊物品生成情况配置文件
    /// </summary>
    public readonly string specialGestureConfig;

    public RefLevel(string levelRefId, int levelIndex, int levelSet, int levelDuration, int levelGoal, string levelItemConfig, string specialGestureConfig)
    {
        this.levelRefId = levelRefId;
        this.levelIndex = levelIndex;
        this.levelSet = levelSet;
        this.levelDuration = levelDuration;
        this.levelGoal = levelGoal;
        this.levelItemConfig = levelItemConfig;
        this.specialGestureConfig = specialGestureConfig;
    }

    public override string GetId()
    {
        return this.levelRefId;
    }
}
