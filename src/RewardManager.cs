/*
 * Picks end-of-chapter rewards and applies them to the player. GetRandomRewardListForChapter
 * counts the completed endings that belong to the chapter's main or side stories. For each of
 * three game-constant thresholds that count reaches, it draws one reward from a weighted pool of
 * all rewards without putting it back. ClaimReward then credits coins or tools and refreshes the
 * coin HUD.
 */
using System.Collections.Generic;
public static class RewardManager
{
    public static void Init()
    {
    }

    public static List<RefReward> GetRandomRewardListForChapter(string chapterId)
    {
        WeightedList<RefReward> weightedList = new WeightedList<RefReward>();

        List<RefReward> rewardList = new List<RefReward>();

        RefChapter currentChapter = GameData.Instance.GetRefChapterById(chapterId);

        List<RefEnding> endingList = GameData.Instance.GetRefEndingList();



        foreach (RefReward refReward in GameData.Instance.GetRefRewardList())
        {
            weightedList.Add(refReward, refReward.weight);
        }


        List<string> storyList = new List<string>(currentChapter.sideStory);
        storyList.Add(currentChapter.mainStory);

        // An ending counts only when its story is the chapter's main story or one of its side
        // stories.
        int completedEndingCount = 0;

        foreach(RefEnding ending in endingList)
        {
            if(storyList.Contains(ending.inStoryRefId))
            {
                if (PlayerData.Instance.IsEndingCompleted(ending.GetId()))
                {
                    completedEndingCount++;
                }
            }
        }


        // Thresholds are checked independently; for example, a count that meets the first two but
        // not the third yields two rewards. Removing each drawn reward keeps the list free of
        // repeats.
        if(completedEndingCount >= GameData.Instance.GetRefGameConstantById("REWARD_ENDING_COUNT_1"))
        {
            RefReward reward = weightedList.GetRandom();

            rewardList.Add(reward);

            weightedList.Remove(reward);
        }

        if (completedEndingCount >= GameData.Instance.GetRefGameConstantById("REWARD_ENDING_COUNT_2"))
        {
            RefReward reward = weightedList.GetRandom();

            rewardList.Add(reward);

            weightedList.Remove(reward);
        }

        if (completedEndingCount >= GameData.Instance.GetRefGameConstantById("REWARD_ENDING_COUNT_3"))
        {
            RefReward reward = weightedList.GetRandom();

            rewardList.Add(reward);

            weightedList.Remove(reward);
        }


        return rewardList;
    }

    /// <summary>
    /// Reward types other than COIN and TOOL are ignored.
    /// </summary>
    public static void ClaimReward(List<RefReward> rewardList)
    {
        foreach (RefReward reward in rewardList)
        {
            if (reward.rewardType == RewardType.COIN)
            {
                PlayerData.Instance.AddCurrentCoinAmount(reward.count);
            }
            else if (reward.rewardType == RewardType.TOOL)
            {
                PlayerData.Instance.AddToolQuantity(reward.checkStr, reward.count);
                // Tool rewards are also equipped here through PlayerData directly, not through
                // ToolManager.TryEquipTool.
                PlayerData.Instance.AddEquipeTool(reward.checkStr);
            }
        }
        // Once for all rewards: a count started per reward would end on a stale amount.
        UIManager.RefreshHud<CoinHud>(true);
    }
}
