using System;
using System.Collections.Generic;

/// <summary>
/// 章节的Typing Reference
/// 章节 - 图片
/// 章节 - 解锁条件
/// 章节 - 关卡数
/// 章节 - Intro Dialog
/// </summary>
[System.Serializable]
public class RefChapter : RawData, IComparable<RefChapter>
{
    /// <summary>
    /// 章节ID
    /// </summary>
    public readonly string chapterRefId;
    /// <summary>
    /// 章节Index，按照1递增，和用户可见的关卡Index无关，该Index取决于关卡ID的排序
    /// </summary>
    public readonly int chapterIndex;
    /// <summary>
    /// 本章节的名称
    /// </summary>
    public readonly string chapterName;
    /// <summary>
    /// 本章节关卡图标路径路径
    /// </summary>
    public readonly string chapterImg;
    /// <summary>
    /// 章节解锁条件
    /// </summary>
    public readonly ChapterUnlockCondition unlockCondition;
    /// <summary>
    /// 章节解锁条件参数
    /// </summary>
    public readonly string checkStr;
    /// <summary>
    /// 是否是教程章节
    /// </summary>
    public readonly bool isTutorial;
    /// <summary>
    /// 章节的关卡组ID
    /// </summary>
    public readonly int levelSet;
    /// <summary>
    /// 该章节包含的总关卡数
    /// </summary>
    public readonly int totalLevel;
    /// <summary>
    /// 初始赠送的金钱
    /// </summary>
    public readonly int initCoin;
    /// <summary>
    /// 本章节进入游戏的剧情CG ID
    /// </summary>
    public readonly string introCutscene;
    /// <summary>
    /// 本章节进入游戏的Dialog ID
    /// </summary>
    public readonly string introDialogue;
    /// <summary>
    /// 本章节失败的时候播放的剧情事件
    /// </summary>
    public readonly string failedDialogue;
    /// <summary>
    /// 本章节成功的时候播放的剧情事件
    /// </summary>
    public readonly string successDialogue;
    /// <summary>
    /// 本章节开始时候的随机关卡对话事件
    /// </summary>
    public readonly string levelStartDialogue;
    /// <summary>
    /// 当前章节失败之后跳转的剧情结局ID
    /// </summary>
    public readonly string failEnding;
    // 剧情系统信息
    /// <summary>
    /// 当前章节对应的开始剧情节点则是第几关 (小于零则代表不用主剧情开始)
    /// </summary>
    public readonly int storyBeginLevel;
    /// <summary>
    /// 当前章节的主剧情线
    /// </summary>
    public readonly string mainStory;
    /// <summary>
    /// 当前章节对应的支线剧情列表
    /// </summary>
    public readonly List<string> sideStory;

    public RefChapter(string chapterRefId, int chapterIndex, string chapterName, string chapterImg, string unlockCondition, string checkStr, bool isTutorial, int levelSet,
        int totalLevel, int initCoin, string introCutscene, string introDialogue, string levelStartDialogue, string successDialogue, string failedDialogue, string failEnding, int storyBeginLevel, string mainStory, string sideStory) : base()
    {
        this.chapterRefId = chapterRefId;
        this.chapterIndex = chapterIndex;
        this.chapterName = chapterName;
        this.chapterImg = chapterImg;
        this.unlockCondition = ClientUtil.ParseEnum<ChapterUnlockCondition>(unlockCondition);
        this.checkStr = checkStr;
        this.isTutorial = isTutorial;
        this.totalLevel = totalLevel;
        this.initCoin = initCoin;
        this.introCutscene = introCutscene;
        this.introDialogue = introDialogue;
        this.failedDialogue = failedDialogue;
        this.successDialogue = successDialogue;
        this.failEnding = failEnding;
        this.storyBeginLevel = storyBeginLevel;
        this.levelStartDialogue = levelStartDialogue;
        this.mainStory = mainStory;
        this.sideStory = ClientUtil.StringToList(sideStory, ',');
        this.levelSet = levelSet;
    }

    public override string GetId()
    {
        return this.chapterRefId;
    }

    public int CompareTo(RefChapter other)
    {
        if(other.chapterIndex == this.chapterIndex)
        {
            return 0;
        }
        if(other.chapterIndex > this.chapterIndex)
        {
            return -1;
        }
        return 1;
    }
}
