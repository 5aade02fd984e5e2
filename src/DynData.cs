/*
 * Serializable player save record. It holds lasting progress (name, rank points, completed
 * endings, chapters, stories and achievements, and item repair and damage records) alongside the
 * state of the run in progress, with most collections kept as string lists.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class DynData
{

    #region Value Role

    public string playerName;

    public int playerRankPoint;

    public List<string> completedEndingList;

    public List<string> completedChapterList;
    public List<string> completedAchievementList;
    public List<string> completedStoryList;
    public List<string> achievementCounterList;
    public List<string> itemDamagedRecord;
    public List<string> itemRepairedRecord;

    #endregion

    #region Current Runtime Data

    public string currentChapterRefId;

    public int currentCoin;

    public int currentLevel;

    public int currentAdWatched;

    public string currentStoryRefId;

    public List<string> currentEquippedTools;

    public List<string> currentToolInventory;

    public List<string> currenGameRecord;

    public List<string> currentItemRecord;

    public List<string> currentToolUseCount;
    #endregion
}
