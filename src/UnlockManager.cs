/*
 * Game rules evaluated against PlayerData and the reference tables. They cover resetting the
 * current run, chapter, story and tool unlocks, and rank points from achievements. They also cover
 * the pattern of story items repaired over a story's levels and whether it matches an ending, the
 * end-of-level grade, and a customer's relationship from repair counts. Every method is static and
 * keeps no state of its own beyond what it reads from or writes to PlayerData.
 */
using System.Collections.Generic;
using UnityEngine;

public static class UnlockManager
{
    public static void ClearCurrentData()
    {
        PlayerData.Instance.ClearGameRecord();
        PlayerData.Instance.ClearItemRecord();

        // Tools are cleared through ToolManager so that equipped tools receive their unequip
        // callbacks before the inventory is emptied.
        ToolManager.ClearAll();

        PlayerData.Instance.SetCurrentChapterRefId(null);
        PlayerData.Instance.SetCurrentCoinAmount(0);
        PlayerData.Instance.SetCurrentLevel(0);
        PlayerData.Instance.SetCurrentStoryId(null);
        PlayerData.Instance.SetCurrentAdWatched(0);
        PlayerData.Instance.ClearGameRecord();
        PlayerData.Instance.ClearToolUseCount();

    }

    public static bool IsChapterUnlocked(string chapterRefId)
    {
        RefChapter refChapter = GameData.Instance.GetRefChapterById(chapterRefId);


        // Premium chapters always report as locked, and any unlisted condition falls through to
        // false.
        switch (refChapter.unlockCondition)
        {
            case ChapterUnlockCondition.PREMIUM:
                return false;
            case ChapterUnlockCondition.NONE:
                return true;
            case ChapterUnlockCondition.COMPLETE_CHAPTER:
                // checkStr names the chapter that must be completed first.
                return PlayerData.Instance.IsChapterCompleted(refChapter.checkStr);
            default:
                break;
        }



        return false;
    }

    public static bool IsStoryUnlocked(string storyRefId)
    {
        RefStory refStory = GameData.Instance.GetRefStoryById(storyRefId);

        // checkStr holds the story or ending id to test, depending on the condition; any condition
        // other than the three listed reports as locked.
        switch (refStory.unlockCondition)
        {
            case StoryUnlockCondition.COMPLETE_STORY:

                Debug.Log("Check Story Completed:" + refStory.checkStr);

                if (PlayerData.Instance.IsStoryCompleted(refStory.checkStr))
                {
                    Debug.Log("Is is Completed");

                    return true;
                }

                break;

            case StoryUnlockCondition.COMPLETE_ENDING:

                Debug.Log("Check Ending Completed:" + refStory.checkStr);

                if (PlayerData.Instance.IsEndingCompleted(refStory.checkStr))
                {
                    Debug.Log("Is is Completed");

                    return true;
                }

                break;

            case StoryUnlockCondition.NONE:



                return true;

            default:

                Debug.Log("TODO: Total Item Repair / None");

                break;
           
        }

        return false;
    }

    /// <summary>
    /// Sums achievementPoint over every unlocked achievement, so having none unlocked gives zero.
    /// </summary>
    public static int GetCurrentRankPointByAchievement()
    {
        int rankPoint = 0;

        foreach(string achievementId in PlayerData.Instance.GetUnlockedAchievementList())
        {
            RefAchievement refAchievement = GameData.Instance.GetRefAchievementById(achievementId);

            rankPoint += refAchievement.achievementPoint;
        }

        return rankPoint;
    }

    /// <summary>
    /// Compares ranking levels, not raw points: the player's points are converted to a ranking
    /// level first.
    /// </summary>
    public static bool IsToolUnlocked(string toolRefId)
    {
        int rankingRequired = GameData.Instance.GetRefToolById(toolRefId).rankRequired;

        int playerRankPoint = PlayerData.Instance.GetPlayerRankPoint();

        int playerRankingLevel = GameData.Instance.GetRefRankingByPoint(playerRankPoint).rankingLevel;

        return playerRankingLevel >= rankingRequired;
    }

    /// <summary>
    /// Builds one entry per story level, from storyBeginLevel + 1 through totalLevel inclusive.
    /// Each entry is true only if that level's record for the slot's story item succeeded. For
    /// example, storyBeginLevel 5 and totalLevel 8 check levels 6, 7 and 8 against storyItems 0, 1
    /// and 2.
    /// </summary>
    public static List<bool> GetItemActualPatternList(RefChapter chapter)
    {
        RefStory refStory = GameData.Instance.GetRefStoryById(PlayerData.Instance.GetCurrentStoryRefId());

        List<bool> patternList = new List<bool>();


        for (int i = chapter.storyBeginLevel + 1; i <= chapter.totalLevel; i++)
        {
            List<ItemRecord> itemRecordList = PlayerData.Instance.GetItemRecordByLevel(i);

            Debug.Log("checking level index:" + i);

            string itemToCheck = refStory.storyItems[i - chapter.storyBeginLevel - 1];

            Debug.Log("item to check :" + itemToCheck);

            bool resultForPattern = false;
            bool foundRecord = false;

            foreach(ItemRecord itemRecord in itemRecordList)
            {
                // The first record for the item decides the result for that level.
                if(itemRecord.itemRefId == itemToCheck)
                {
                    resultForPattern = itemRecord.success;

                    foundRecord = true;

                    Debug.Log(" Found item record :" + itemRecord.success);

                    break;
                }
            }

            if(!foundRecord)
            {
                Debug.Log("Story Item :" + itemToCheck +" Not Found In Record");

                resultForPattern = false;

             
            }

            patternList.Add(resultForPattern);
        }
        return patternList;
    }

    /// <summary>
    /// toCheck is read one digit per pattern entry and cast to RepairState. A DAMAGED digit fails
    /// on true, a REPAIRED digit fails on false, and other states accept either value. The
    /// condition then decides whether a full match or any mismatch returns true. toCheck needs at
    /// least as many characters as the pattern has entries.
    /// </summary>
    public static bool CheckIfEndingMatched(List<bool> actualPattern,string toCheck,StoryEndingCondition condition)
    {
        bool isEqual = true;

        for(int i=0;i< actualPattern.Count;i++)
        {
            RepairState state = (RepairState)int.Parse( toCheck[i].ToString());

            if(state == RepairState.DAMAGED && actualPattern[i])
            {
                isEqual = false;

                break;
            }
            else if(state==RepairState.REPAIRED && !actualPattern[i])
            {
                isEqual = false;
         
                break;
            }
        }

        if(isEqual && condition == StoryEndingCondition.EQUAL)
        {
            return true;
        }
        else if(!isEqual && condition == StoryEndingCondition.NOT_EQUAL)
        {
            return true;
        }

        return false;

    }

    public static RateType CalculateRateType(float progression, float repairRate)
    {
        Debug.Log("progression:" + progression + " rate:" + repairRate);

        // This equals (progression + repairRate) * 4; for example, 0.75 and 0.8 give 6.2, which is
        // grade A.
        float rateScore = (progression + repairRate) * 100.0f / 25;

        Debug.Log(rateScore);

        if(rateScore >= 8)
        {
            return RateType.S;
        }
        else if(rateScore >= 6)
        {
            return RateType.A;
        }
        else if (rateScore >= 4)
        {
            return RateType.B;
        }
        else if (rateScore >= 2)
        {
            return RateType.C;
        }

        return RateType.D;
    }

    public static RelationShip GetRelationshipStateByItem(string itemId)
    {
        RefItem refItem = GameData.Instance.GetRefItemById(itemId);

        RefCustomer refCustomer = GameData.Instance.GetRefCustomerById(refItem.customerId);

        int repaired = PlayerData.Instance.GetItemRepairedCountRecord(itemId);

        int damaged = PlayerData.Instance.GetItemDamagedCountRecord(itemId);

        // For example, 5 repairs and 2 damages give 3. GOOD is tested before BAD, and DEFAULT is
        // returned when the value lies strictly between badCount and goodCount.
        int netRepaired = repaired - damaged;

        if(netRepaired >= refCustomer.goodCount)
        {
            return RelationShip.GOOD;
        }
        else if(netRepaired<= refCustomer.badCount)
        {
            return RelationShip.BAD;
        }

        return RelationShip.DEFAULT;
    }
}
