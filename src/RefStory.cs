/*
 * Holds one story row: its type, the item that starts it, the items it always spawns, the news it
 * unlocks, and its unlock rule with a parameter. The constructor turns the type and condition
 * columns into enums and the item and news columns into lists, and GetId returns storyRefId.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 剧情配置表格
/// </summary>
[System.Serializable]
public class RefStory : RawData
{
    /// <summary>
    /// 剧情ID
    /// </summary>
    public readonly string storyRefId;
    /// <summary>
    /// 剧情类别
    /// </summary>
    public readonly StoryType storyType;
    /// <summary>
    /// 剧情入口的物品
    /// </summary>
    public readonly string entryItem;
    /// <summary>
    /// 剧情内部进入游戏时默认一定会生成的物品列表(用于强行出现好几次的剧情)
    /// </summary>
    public readonly List<string> storyItems;
    /// <summary>
    /// 剧情内部物品成功之后解锁的新闻剧情
    /// </summary>
    public readonly List<string> storyNews;
    /// <summary>
    /// 当前剧情的解锁条件(不是Ending条件，Ending在Ending表中定义)
    /// </summary>
    public readonly StoryUnlockCondition unlockCondition;
    /// <summary>
    /// 剧情解锁条件参数
    /// </summary>
    public readonly string checkStr;

    public RefStory(string storyRefId, string storyType, string unlockCondition, string checkStr, string entryItem, string storyItems, string storyNews)
    {
        this.storyRefId = storyRefId;
        this.storyType = ClientUtil.ParseEnum<StoryType>(storyType);
        this.entryItem = entryItem;
        // Both list columns use '@' between entries.
        this.storyItems = ClientUtil.StringToList(storyItems, '@');
        this.storyNews = ClientUtil.StringToList(storyNews, '@');
        // This is the unlock rule only; ending conditions live in RefEnding rows, which name their
        // story in inStoryRefId.
        this.unlockCondition = ClientUtil.ParseEnum<StoryUnlockCondition>(unlockCondition);
        this.checkStr = checkStr;
    }
    public override string GetId()
    {
        return this.storyRefId;
    }
}
