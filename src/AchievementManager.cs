/*
 * Tracks achievement progress as counters in player data, keyed by set and optional check string.
 * Init groups the achievement table by set and must run after game data loads.
 * TryUnlockAchievement adds to a counter, unlocks each matching achievement whose required count
 * is met, awards its rank points and re-checks the REACH_RANK set with the player's new rank
 * level.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AchievementManager
{
    static Dictionary<RefAchievement.Set, List<RefAchievement>> achievementSetList;

    public static void Init()
    {
        MakeAchievementSet();
    }

    public static void TryUnlockAchievement(RefAchievement.Set set, int count, string checkString = "")
    {
        // An unknown set is logged and ignored before any counter changes.
        if (!achievementSetList.ContainsKey(set))
        {
            Debug.Log("<color=red>Invalid Set Id</color>:" + set);
            return;
        }

        string searchKey = MakeSearchKey(set, checkString);
        Debug.LogFormat("Counter {0} Added {1}", searchKey, count);

        PlayerData.Instance.AddAchievementCounter(searchKey, count);

        var counter = PlayerData.Instance.GetAchievementCounterBySearchKey(searchKey);

        foreach (var ach in achievementSetList[set])
        {
            // An achievement already unlocked is skipped; every entry of the set still locked is
            // checked, whatever the order of the achievement table.
            if (PlayerData.Instance.IsAchievementUnlocked(ach.GetId())) continue;

            if (string.Equals(ach.checkString, checkString) && counter >= ach.reqCount)
            {
                Debug.Log("Achievement Unlock: " + ach.set + " with " + ach.checkString);
                PlayerData.Instance.AddUnlockedAchievement(ach.achievementRefId);
                PlayerData.Instance.AddPlayerRankPoint(ach.achievementPoint);
                UIManager.RefreshHud<AchievementUnlockHUD>(ach.achievementRefId);

                AudioManager.Instance.PlaySoundEffect(SFXType.Achievement_unlock_extended);

                // Rank points just changed, so one is added to the REACH_RANK counter for the
                // current rank level. This recursive call may unlock a rank achievement and award
                // more points.
                TryUnlockAchievement(RefAchievement.Set.REACH_RANK, 1, GameData.Instance.GetRefRankingByPoint(PlayerData.Instance.GetPlayerRankPoint()).rankingLevel.ToString());
            }
        }
    }

    public static float GetAchievementCompletePercentage(RefAchievement refAchievement)
    {
        var searchKey = MakeSearchKey(refAchievement.set, refAchievement.checkString);

        var counter = PlayerData.Instance.GetAchievementCounterBySearchKey(searchKey);
        // For example, counter 3 with reqCount 5 gives 0.6, and any counter above reqCount gives
        // 1.
        if (counter <= refAchievement.reqCount) return ((float)counter) / refAchievement.reqCount;
        else return 1f;
    }

    public static string ParseAchievementDesc(RefAchievement refAchievement)
    {
        var localeFormat = LocalizationManager.GetLocalizedText(refAchievement.achievementDesc);
        string achDesc = "";
        // With no check string, the localised format gets reqCount as {0}. Otherwise checkString
        // is {0} and reqCount is {1}.
        if (string.IsNullOrEmpty(refAchievement.checkString))
        {
            achDesc = string.Format(localeFormat, refAchievement.reqCount);
        }
        else
        {
            achDesc = string.Format(localeFormat, refAchievement.checkString, refAchievement.reqCount);
        }

        return achDesc;
    }

    static string MakeSearchKey(RefAchievement.Set set, string checkStr)
    {
        // REACH_RANK with check "3" gives "REACH_RANK#3". An empty or null check gives just the
        // set name.
        if (string.IsNullOrEmpty(checkStr))
        {
            return set.ToString();
        }
        else
        {
            return set.ToString() + "#" + checkStr;
        }
    }

    static void MakeAchievementSet()
    {
        achievementSetList = new Dictionary<RefAchievement.Set, List<RefAchievement>>();

        foreach (var ach in GameData.Instance.GetRefAchievementList())
        {
            if (achievementSetList.ContainsKey(ach.set))
            {
                achievementSetList[ach.set].Add(ach);
            }
            else
            {
                achievementSetList.Add(ach.set, new List<RefAchievement>());
                achievementSetList[ach.set].Add(ach);
            }
        }
    }
}
