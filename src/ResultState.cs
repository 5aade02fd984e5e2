/*
 * Settles the end of a level: on entry it subtracts the level goal from the player's coins and
 * opens the bill panel. When the bill closes, a non-negative balance passes the level and a
 * negative one fails the chapter. Passing the last level runs the finish chain: success dialogue,
 * an ending matched from the item pattern, its cutscene, the score panel, achievements and a
 * return to MenuState. Passing any other level may choose the story line, checks for all-perfect
 * repairs and advances to LoadoutState. Failing plays the fail dialogue, the fixed fail ending and
 * the score panel. Every later step reads currentLevel and currentChapter as fixed in Enter, and
 * Exit refreshes the coin HUD and saves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResultState : AState
{
    /// <summary>
    /// Resolved in Enter from PlayerData's current chapter and level index; every callback and
    /// coroutine below relies on these.
    /// </summary>
    private RefLevel currentLevel;
    private RefChapter currentChapter;
    /// <summary>
    /// Filled only for tutorial chapters, and PlayTutorialsCo, its only reader, is started only in
    /// that case.
    /// </summary>
    private List<RefTutorial> currentTutorials;

    public override void Enter(AState from, params object[] param)
    {
        currentChapter = MonoSingleton<GameData>.Instance.GetRefChapterById(MonoSingleton<PlayerData>.Instance.GetCurrentChapterRefId());
        currentLevel = MonoSingleton<GameData>.Instance.GetRefLevelByIndexAndSet(MonoSingleton<PlayerData>.Instance.GetCurrentLevelIndex(), currentChapter.levelSet);
        if (currentChapter.isTutorial)
        {
            currentTutorials = TutorialManager.GetTutorialListByLevel(MonoSingleton<PlayerData>.Instance.GetCurrentLevelIndex());
        }

        // 提取出原本的目標價錢
        int moneyToPay = currentLevel.levelGoal;

        // 設定剩餘的 per level balance
        int balance = MonoSingleton<PlayerData>.Instance.GetCurrentCoinAmount() - moneyToPay;
        // Example: 120 coins with a levelGoal of 100 leaves 20, a pass; 80 coins leaves -20,
        // stored as negative and read by OnBillPanelClosed as a fail.
        MonoSingleton<PlayerData>.Instance.SetCurrentCoinAmount(balance);

        // 顯示結果
        if (currentChapter.isTutorial)
        {
            UIManager.OpenPanel<BillPanel>(OnBillPanelClosed);
            // For tutorials, either the player closing the bill panel or a CLOSE_PANEL tutorial
            // step leads to OnBillPanelClosed.
            CoroutineHandler.StartStaticCoroutine(PlayTutorialsCo());

        }
        else 
        { 
            UIManager.OpenPanel<BillPanel>(OnBillPanelClosed); 
        }
    }

    IEnumerator PlayTutorialsCo()
    {
        // Waits half a second after the bill panel opens before any tutorial plays.
        yield return new WaitForSeconds(0.5f);
        foreach (var aRefData in currentTutorials)
        {
            // Only BILL_READY tutorials play, one after another in list order, each awaited to
            // completion.
            if (aRefData.triggerCondition == RefTutorial.TriggerCondition.BILL_READY)
            {
                yield return TutorialManager.PlayTutorialCo(aRefData);
                if (aRefData.onComplete == RefTutorial.OnComplete.CLOSE_PANEL)
                {
                    // Closes the bill panel and continues the result flow by calling
                    // OnBillPanelClosed directly.
                    UIManager.ClosePanel<BillPanel>();
                    OnBillPanelClosed();
                }
            }
        }
    }

    public override void Exit(AState to)
    {
        UIManager.RefreshHud<CoinHud>(false);

        // save data after each level
        MonoSingleton<PlayerData>.Instance.SaveData();

    }

    #region EVENT_LISTENERS
    /// <summary>
    /// A balance of exactly zero counts as a pass.
    /// </summary>
    private void OnBillPanelClosed()
    {
        // 追收
        if (MonoSingleton<PlayerData>.Instance.GetCurrentCoinAmount() >= 0)
        {
            Debug.Log("passed");

            // The chapter ends when levelIndex equals totalLevel, e.g. level 5 of 5 finishes it
            // while level 3 of 5 advances.
            if (currentChapter.totalLevel == currentLevel.levelIndex)
            {
                CoroutineHandler.StartStaticCoroutine(DoFinishChapterCo());
            }
            else
            {
                CoroutineHandler.StartStaticCoroutine(DoEnterNextLevelCo());
            }
        }
        else
        {
            // 不追收
            Debug.Log("failed");
            CoroutineHandler.StartStaticCoroutine(DoLevelFailCo());
        }

    }

    private void ShowGameOverPanel(bool success, System.Action onClosed)
    {
        int levelIndex = currentLevel.levelIndex;
        if (!success)
        {
            // A failed level is not counted as progress: failing level 3 of 5 gives progressRate
            // 2/5 = 0.4, while success on level 5 of 5 gives 1.0.
            levelIndex--;

            if (!currentChapter.isTutorial)
            {
                AchievementManager.TryUnlockAchievement(RefAchievement.Set.FAIL_ANY_CHAPTER, 1, "");
            }
        }
        RateType rateType = RateType.D;

        // Calculate ClearRate
        float progressRate = levelIndex/ (float)currentChapter.totalLevel;

        int toolUsages = 0;
        float repairSuccessRate = 0f;
        // The PERFECT_REPAIR_REWARD constant is cast to int and added once for each perfect
        // success.
        int perfectBonus = (int)MonoSingleton<GameData>.Instance.GetRefGameConstantById("PERFECT_REPAIR_REWARD");
        int successCount = 0;
        int failCount = 0;
        int totalAdditionalCash = 0;
        int totalAdditionalCost = 0;
        
        // Walks the item records of every level. Example: a perfect success priced 30 and a
        // failure priced 20, with a bonus of 10, give cash 40, cost 20, one success and one
        // failure.
        foreach (var itemRecordList in MonoSingleton<PlayerData>.Instance.GetAllItemRecord().Values)
        {
            foreach (var itemRecord in itemRecordList)
            {
                RefItem refItem = MonoSingleton<GameData>.Instance.GetRefItemById(itemRecord.itemRefId);
                if (itemRecord.success)
                {
                    successCount++;
                    // calculate additional cash
                    totalAdditionalCash += itemRecord.price; 

                    if (itemRecord.perfect)
                    {
                        totalAdditionalCash += perfectBonus;
                    }
                }
                else
                {
                    failCount++;
                    totalAdditionalCost += itemRecord.price;
                }
            }
        }

        // Sums the use counts across all tools.
        foreach (var toolUse in MonoSingleton<PlayerData>.Instance.GetToolUseCount())
        {
            toolUsages += toolUse.Value;
        }


        // The share of successful repairs, e.g. 3 successes and 1 failure give 0.75; no repair gives 0.
        repairSuccessRate = successCount + failCount > 0 ? successCount / (float)(successCount + failCount) : 0f;
        rateType = UnlockManager.CalculateRateType(progressRate, repairSuccessRate);
        UIManager.OpenPanel<GameOverPanel>(onClosed, success, rateType, repairSuccessRate, progressRate, toolUsages, successCount + failCount, totalAdditionalCash, totalAdditionalCost); // GAME OVER PANEL
    }

    private IEnumerator DoFinishChapterCo()
    {
        // clear current chapter
        MonoSingleton<PlayerData>.Instance.AddCompleteChapter(currentChapter.GetId());

        // Every chapter whose unlock condition is completing this chapter gets an UNLOCK_CHAPTER
        // attempt under its own id.
        foreach (var chapter in MonoSingleton<GameData>.Instance.GetRefChapterList())
        {
            if (chapter.unlockCondition == ChapterUnlockCondition.COMPLETE_CHAPTER && chapter.checkStr == currentChapter.GetId())
            {
                AchievementManager.TryUnlockAchievement(RefAchievement.Set.UNLOCK_CHAPTER, 1, chapter.GetId());
            }
        }



        // show dialogue
        bool closed = false;
        // Each panel step uses the same pattern, a flag set by the close callback plus a per-frame
        // wait, so the steps run strictly in order.
        UIManager.OpenPanel<DialoguePanel>((System.Action)(() => closed = true), currentChapter.successDialogue, null, RelationShip.DEFAULT);

        while (!closed) yield return null;

        // CUTSCENE and ending
        RefStory currentStory = MonoSingleton<GameData>.Instance.GetRefStoryById(MonoSingleton<PlayerData>.Instance.GetCurrentStoryRefId());
        // Only endings of the story currently stored in PlayerData are candidates; that story was
        // set by DoEnterNextLevelCo or, for tutorials, by MenuState.
        List<RefEnding> filteredEndingList = new List<RefEnding>();
        foreach (var ending in MonoSingleton<GameData>.Instance.GetRefEndingList())
        {
            if (string.Equals(currentStory.GetId(), ending.inStoryRefId))
            {
                filteredEndingList.Add(ending);
            }
        }

        List<bool> patternList = UnlockManager.GetItemActualPatternList(currentChapter);
        RefEnding matchedEnding = null;
        // An ending matches if any one of its conditions matches the item pattern; break only
        // skips that ending's remaining conditions, so later endings are still checked and the
        // last match wins.
        foreach (var ending in filteredEndingList)
        {
            foreach (var condition in ending.conditionSet)
            {
                if (UnlockManager.CheckIfEndingMatched(patternList, condition, ending.endingCondition))
                {
                    if (matchedEnding != null)
                    {
                        Debug.LogError("more than 1 matched ending");
                    }
                    matchedEnding = ending;
                    break;
                }
            }

        }

        if (matchedEnding == null)
        {
            Debug.LogError("No Matched Ending");
        }

        // With no matched ending there is no cutscene to play and no ending to record; the
        // chapter still goes on to its score panel and the menu.
        closed = matchedEnding == null;
        if (!closed) UIManager.OpenPanel<CutscenePanel>((System.Action)(() => { closed = true; }), 1f, matchedEnding.cutsceneRefId);
        while (!closed) yield return null;

        // Cut-scene END

        // GameOverPanel
        closed = false;
        ShowGameOverPanel(true, () => closed = true);
        while (!closed) yield return null;

        // An empty tool-use collection means no tool was used this chapter.
        if (MonoSingleton<PlayerData>.Instance.GetToolUseCount().Count <= 0 && !currentChapter.isTutorial)
        {
            AchievementManager.TryUnlockAchievement(RefAchievement.Set.COMPLETE_CHAPTER_WITHOUT_TOOL, 1, currentChapter.GetId());
        }
        AchievementManager.TryUnlockAchievement(RefAchievement.Set.COMPLETE_CHAPTER, 1, currentChapter.GetId());
        AchievementManager.TryUnlockAchievement(RefAchievement.Set.COMPLETE_STORY, 1, currentStory.GetId());

        // Only an ending completed for the first time is passed to MenuState, which then shows its
        // unlock panel; COLLECT_ALL_ENDING_OF_CHAPTER is also tried only in that case, and only
        // outside tutorials.
        if (matchedEnding != null && !MonoSingleton<PlayerData>.Instance.IsEndingCompleted(matchedEnding.GetId()))
        {
            MonoSingleton<PlayerData>.Instance.AddCompleteEnding(matchedEnding.GetId());
            if (!currentChapter.isTutorial)
            {
                AchievementManager.TryUnlockAchievement(RefAchievement.Set.COLLECT_ALL_ENDING_OF_CHAPTER, 1, currentChapter.GetId());
            }
            MonoSingleton<GameManager>.Instance.SwitchState<MenuState>(matchedEnding);
        }
        else
        {
            MonoSingleton<GameManager>.Instance.SwitchState<MenuState>();
        }


    }

    private IEnumerator DoEnterNextLevelCo()
    {
        // Only the records of the level just finished are examined.
        List<ItemRecord> itemRecords = MonoSingleton<PlayerData>.Instance.GetItemRecordByLevel(currentLevel.levelIndex);
        // Get Story Unlocked
        if (currentLevel.levelIndex == currentChapter.storyBeginLevel)
        {
            // 這裡只處理了 main story + 1 of the side story 的狀況

            // Filter out completed story (i.e. side story)
            List<string> filteredStory = new List<string>();
            // A side story becomes playable when this level has a successful record whose
            // itemRefId equals that story's entry item. For example, side stories A and B with a
            // successful record for B's entry item select B, while no match keeps the main story.
            foreach (string storyRef in currentChapter.sideStory)
            {
                string entryItemId = MonoSingleton<GameData>.Instance.GetRefStoryById(storyRef).entryItem;
                foreach (ItemRecord record in itemRecords)
                {
                    if (record.itemRefId == entryItemId && record.success)
                    {
                        filteredStory.Add(storyRef);
                        break;
                    }
                }
            }
            // Two or more matching side stories throw, which ends the coroutine before the level
            // advances.
            if (filteredStory.Count > 1) { throw new System.Exception("More Than 1 Playable Story"); }
            if (filteredStory.Count == 0)
            {
                Debug.Log("Enter Main Story Line");
                MonoSingleton<PlayerData>.Instance.SetCurrentStoryId(currentChapter.mainStory);
            }
            else if (filteredStory.Count == 1)
            {
                Debug.Log("Enter Side Story:" + filteredStory[0]);
                MonoSingleton<PlayerData>.Instance.SetCurrentStoryId(filteredStory[0]);
            }



        }


        // 檢查是否有完美修復且沒有tutorial
        bool allPerfect = true;
        // Any non-perfect record clears the flag, and an empty record list leaves it true.
        foreach (var record in itemRecords)
        {
            if (!record.perfect)
            {
                allPerfect = false;
            }
        }
        if (allPerfect && !currentChapter.isTutorial)
        {
            AchievementManager.TryUnlockAchievement(RefAchievement.Set.COMPLETE_LEVEL_ALL_PERFECT, 1, "");
        }








        // The level index is advanced before LoadoutState starts, so the next level reads the new
        // index.
        MonoSingleton<PlayerData>.Instance.IncreaseCurrentLevel(1);

        MonoSingleton<GameManager>.Instance.SwitchState<LoadoutState>();

        yield return null;
    }

    /// <summary>
    /// Follows the finish chain, but uses the chapter's fixed failEnding with no matching and
    /// attempts none of the completion achievements.
    /// </summary>
    private IEnumerator DoLevelFailCo()
    {
        // show dialogue
        bool closed = false;
        UIManager.OpenPanel<DialoguePanel>((System.Action)(() => closed = true), currentChapter.failedDialogue, null, RelationShip.DEFAULT);

        while (!closed) yield return null;

        // CUTSCENE

        RefEnding failEnding = MonoSingleton<GameData>.Instance.GetRefEndingById(currentChapter.failEnding);

        closed = false;
        UIManager.OpenPanel<CutscenePanel>((System.Action)(() => { closed = true; }), 1f, failEnding.cutsceneRefId);
        while (!closed) yield return null;

        // Cut-scene END

        // GameOverPanel
        closed = false;
        ShowGameOverPanel(false, () => closed = true);
        while (!closed) yield return null;



        // Same first-time rule as on success: a new ending is recorded and handed to MenuState for
        // its unlock panel.
        if(!MonoSingleton<PlayerData>.Instance.IsEndingCompleted(failEnding.GetId()))
        {
            MonoSingleton<PlayerData>.Instance.AddCompleteEnding(failEnding.GetId());
            // 加成決定為，正常解鎖完任何關卡後就計算，不論是否完成該章的所有關卡
            if (!currentChapter.isTutorial)
            {
                AchievementManager.TryUnlockAchievement(RefAchievement.Set.COLLECT_ALL_ENDING_OF_CHAPTER, 1, currentChapter.GetId());
            }
            MonoSingleton<GameManager>.Instance.SwitchState<MenuState>(failEnding);
        }
        else
        {
            MonoSingleton<GameManager>.Instance.SwitchState<MenuState>();
        }
    }

    #endregion


}
