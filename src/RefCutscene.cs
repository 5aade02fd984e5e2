/*
 * Holds one cutscene row: an id, which GetId returns as its key, and an event list cut from one
 * '@'-separated string by ClientUtil.StringToList at construction.
 */
using System.Collections.Generic;

/// <summary>
/// 剧情CG记录表格数据
/// </summary>
[System.Serializable]
public class RefCutscene : RawData
{
    /// <summary>
    /// 当前CG剧情ID
    /// </summary>
    public readonly string cutsceneRefId;
    /// <summary>
    /// 当前剧情所包含的动画事件 第0维代表同时进行的时间
    /// </summary>
    public readonly List<string> eventList;

    public RefCutscene(string cutsceneRefId, string eventList)
    {
        this.cutsceneRefId = cutsceneRefId;
        this.eventList = ClientUtil.StringToList(eventList, '@');
    }
    
    public override string GetId()
    {
        return this.cutsceneRefId;
    }
}
