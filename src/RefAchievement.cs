using System;

[System.Serializable]
public class RefAchievement : RawData, IComparable<RefAchievement>
{
    public enum Set
    {
        /// <summary>
        /// 完成任意一个章节内所有的剧情结局
        /// </summary>
        COLLECT_ALL_ENDING_OF_CHAPTER,
        /// <summary>
        /// 完美修理的物品总数
        /// </summary>
        TOTAL_ITEM_REPAIRED_PERFECT_COUNT,
        /// <summary>
        /// 修理的物品总数
        /// </summary>
        TOTAL_ITEM_REPAIRED_COUNT,
        /// <summary>
        /// 修理时使用的手势总数
        /// </summary>
        TOTAL_GESTURE_COUNT,
        /// <summary>
        /// 使用特定工具的总次数
        /// </summary>
        USE_SPECIFIC_TOOL_COUNT,
        /// <summary>
        /// 修理物品时从没用过锤子的物品总数
        /// </summary>
        TOTAL_ITEM_REPAIRED_WITH_HAMMER,
        /// <summary>
        /// 完成章节时一个工具都没有用过的总次数
        /// </summary>
        COMPLETE_CHAPTER_WITHOUT_TOOL,
        /// <summary>
        /// 阅读过头条的总次数
        /// </summary>
        READ_NEWS,
        /// <summary>
        /// 打开购买界面的总次数
        /// </summary>
        TOTAL_BUY_TOOL_COUNT,
        /// <summary>
        /// 完成一个房间所有物品都是完美修理
        /// </summary>
        COMPLETE_LEVEL_ALL_PERFECT,
        /// <summary>
        /// 完成游戏章节
        /// </summary>
        COMPLETE_CHAPTER,
        /// <summary>
        /// 完成剧情
        /// </summary>
        COMPLETE_STORY,
        /// <summary>
        /// 完成任意游戏章节失败
        /// </summary>
        FAIL_ANY_CHAPTER,
        /// <summary>
        /// 解锁章节
        /// </summary>
        UNLOCK_CHAPTER,
        /// <summary>
        /// 达到某个排名
        /// </summary>
        REACH_RANK
    }

    // Properties
    /// <summary>
    /// 类别ID (唯一ID)
    /// </summary>
    public readonly string achievementRefId;
    /// <summary>
    /// GP排序ID (可以重复)
    /// </summary>
    public readonly int displayIndex;
    /// <summary>
    /// 成就名称
    /// </summary>
    public readonly string achievementName;
    /// <summary>
    /// 成就描述
    /// </summary>
    public readonly string achievementDesc;
    /// <summary>
    /// 成就图标
    /// </summary>
    public readonly string achievementIcon;
    /// <summary>
    /// 成就种类
    /// </summary>
    public readonly Set set;
    /// <summary>
    /// 成就获得条件参数
    /// </summary>
    public readonly string checkString;
    /// <summary>
    /// 成就获得条件
    /// </summary>
    public readonly int reqCount;
    /// <summary>
    /// 成就点数
    /// </summary>
    public readonly int achievementPoint;

    /// <summary>
    /// 成就类别
    /// </summary>
    public RefAchievement(string achievementRefId, int displayIndex, string achievementName, string achievementDesc, string achievementIcon, string achievementSet, string checkString, int reqCount, int achievementPoint)
    {
        this.achievementRefId = achievementRefId;
        this.displayIndex = displayIndex;
        this.achievementName = achievementName;
        this.achievementDesc = achievementDesc;
        this.achievementIcon = achievementIcon;
        this.set = ClientUtil.ParseEnum<Set>(achievementSet);
        this.checkString = checkString;
        this.reqCount = reqCount;
        this.achievementPoint = achievementPoint;
    }
    
    /// <summary>
    /// 获得唯一ID
    /// </summary>
    public override string GetId()
    {
        return this.achievementRefId;
    }
    /// <summary>
    /// 通过排序ID比较
    /// </summary>
    public int CompareTo(RefAchievement other)
    {
        if(other.displayIndex == displayIndex)
        {
            return 0;
        }
        else if (other.displayIndex < displayIndex)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }
}
