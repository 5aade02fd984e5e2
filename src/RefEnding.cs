/*
 * Holds one ending row from a table: its display text and icon, the story it belongs to, the
 * cutscene to play and its unlock rule. The constructor turns the condition text into an enum and
 * the condition set string into a list, and GetId exposes endingRefId as the key.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 剧情结局类型表格
/// </summary>
[System.Serializable]
public class RefEnding : RawData
{
    /// <summary>
    /// Ending ID
    /// </summary>
    public readonly string endingRefId;
    /// <summary>
    /// 当前Ending属于哪个Story
    /// </summary>
    public readonly string inStoryRefId;
    /// <summary>
    /// 当前Ending对应的Ending图标 CG图路径
    /// </summary>
    public readonly string endingIcon;
    /// <summary>
    /// 当前Ending的名字
    /// </summary>
    public readonly string endingName;
    /// <summary>
    /// 当前Ending的描述
    /// </summary>
    public readonly string endingDesc;
    /// <summary>
    /// 该Ending的解锁条件
    /// </summary>
    public readonly StoryEndingCondition endingCondition;
    /// <summary>
    /// 当前命中结局之后对应的动画剧情CG
    /// </summary>
    public readonly string cutsceneRefId;
    /// <summary>
    /// 剧情结局解锁所需要的条件列表
    /// </summary>
    public readonly List<string> conditionSet;

    public RefEnding(string endingRefId, string inStoryRefId, string endingIcon, string endingName, string endingDesc, string endingCondition, string cutsceneRefId, string conditionSet)
    {
        this.endingRefId = endingRefId;
        this.inStoryRefId = inStoryRefId;
        this.endingIcon = endingIcon;
        this.endingName = endingName;
        this.endingDesc = endingDesc;
        // Converted once at construction through ClientUtil.ParseEnum, so readers get the
        // StoryEndingCondition value directly.
        this.endingCondition = ClientUtil.ParseEnum<StoryEndingCondition>(endingCondition);
        this.cutsceneRefId = cutsceneRefId;
        // Ending conditions are split on '#', whereas story items and news in RefStory use '@'.
        this.conditionSet = ClientUtil.StringToList(conditionSet, '#');
    }

    public override string GetId()
    {
        return this.endingRefId;
    }
}
