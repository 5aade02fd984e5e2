/*
 * Builds two weighted item pools for the current level and draws items from them. MakeItemPool
 * takes the chapter's items and drops story items depending on whether the level comes before, at,
 * or after the chapter's story start. It weights the remaining items by item weight times a
 * per-difficulty multiplier from the level config. TryGetNewItem draws from these shared static
 * pools, so MakeItemPool must run first for each level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

public static class ItemManager
{
    /// <summary>
    /// Clearing both pools first means each call rebuilds them from scratch for a single level.
    /// </summary>
    public static void MakeItemPool(RefChapter currentChapter,int currentLevel)
    { 
        levelItemPool.Clear(); 
        storyItemPool.Clear();

        List<RefItem> itemList = new List<RefItem>();




        // The level row supplies levelItemConfig, which is parsed further down into difficulty
        // multipliers.
        RefLevel refLevel = GameData.Instance.GetRefLevelByIndexAndSet(currentLevel, currentChapter.levelSet);

        

        foreach(KeyValuePair<string,RefItem> data in GameData.Instance.GetRefItemList())
        {
            if(data.Value.inChapterId == currentChapter.chapterRefId)
            {
                itemList.Add(data.Value);
            }
        }


        List<RefItem> removedList = new List<RefItem>();

        //Separate story object based on level type
        if(currentLevel < currentChapter.storyBeginLevel)
        {
            //If chapter level

            //remove all story item

            foreach (RefItem item in itemList)
            {
                // Before the story begins, no story item may appear.
                if (item.isStoryItem)
                {
                    removedList.Add(item);
                }
            }
        
            
        }
        else if(currentLevel == currentChapter.storyBeginLevel)
        {
            //If first story level
            //Add what story will chapter begin

            //Check if any of the side story is unlocked

            List<string> avliableSideStoryList = new List<string>();

            // Only unlocked side stories are candidates. One is picked at random and the main
            // story is always added, so at most two stories contribute an entry item.
            foreach(string storyId in currentChapter.sideStory)
            {
                if(UnlockManager.IsStoryUnlocked(storyId))
                {
                    avliableSideStoryList.Add(storyId);
                }
            }
            

            Debug.Log("total avliable side story:" + avliableSideStoryList.Count);

            List<string> chooseSubStoryList = new List<string>();

            if (avliableSideStoryList.Count > 0)
            {
                chooseSubStoryList.Add(ClientUtil.RandomFromList(avliableSideStoryList));
            }

            chooseSubStoryList.Add(currentChapter.mainStory);

            List<string> selectedStoryItemList = new List<string>();

            foreach(string storyId in chooseSubStoryList)
            {
                RefStory stroy = GameData.Instance.GetRefStoryById(storyId);
                
                // A story with no entry item adds nothing, which can leave this level with no
                // story items at all.
                if (!string.IsNullOrEmpty(stroy.entryItem))
                {
                    selectedStoryItemList.Add(stroy.entryItem);
                }
            }

            foreach(RefItem item in itemList)
            {
                if (item.isStoryItem && !selectedStoryItemList.Contains(item.GetId()))
                {
                    removedList.Add(item);
                }
            }
        }
        else if(currentLevel > currentChapter.storyBeginLevel)
        {
            //If story level


            //Current is first story item, then remove all other story item

            Debug.Log("making story level");

            RefStory refStory = GameData.Instance.GetRefStoryById(PlayerData.Instance.GetCurrentStoryRefId());
            // Story levels map to story item slots starting at zero on the level after
            // storyBeginLevel; for example, storyBeginLevel 4 and level index 6 give slot 1, the
            // story's second item.
            int storyLevelIndex = PlayerData.Instance.GetCurrentLevelIndex() - currentChapter.storyBeginLevel - 1;
            Debug.Log("current story item index:" + storyLevelIndex);
            RefItem currentStoryItem = GameData.Instance.GetRefItemById(refStory.storyItems[storyLevelIndex]);

            Debug.Log("current story item:" + currentStoryItem.GetId());

            foreach (RefItem item in itemList)
            {

                // Only the story item for the current slot survives.
                if (item.isStoryItem && item.GetId()!=currentStoryItem.GetId())
                {
                    removedList.Add(item);
                }
            }
        }
        else
        {
            throw new System.Exception("Incorrect Level Type");
        }
     
        // Removal is deferred to this loop because removing from itemList while enumerating it
        // would throw.
        foreach(RefItem removed in removedList)
        {
            itemList.Remove(removed);
        }

        // Maps difficulty names to multipliers; an item whose difficulty has no key makes the
        // lookups below throw.
        StringIntDictionary difficultyDict = ClientUtil.StringToIntDictionary(refLevel.levelItemConfig, '@', '#');

        foreach (RefItem item in itemList)
        {
            if (item.isStoryItem)
            {
                // Story items go into both pools with the same weight; for example, itemWeight 3
                // with multiplier 2 gives weight 6 in each.
                storyItemPool.Add(item, item.itemWeight * difficultyDict[item.itemDifficulty.ToString()]);
            }

            levelItemPool.Add(item, item.itemWeight * difficultyDict[item.itemDifficulty.ToString()]);
        }
    }
    

    /// <summary>
    /// With storyItemFirst and a non-empty story pool, only story items are drawn; otherwise any
    /// item in the level pool may come out. A drawn story item is removed from both pools so it
    /// cannot repeat, while ordinary items stay in place and can be drawn again.
    /// </summary>
    public static RefItem TryGetNewItem(bool storyItemFirst = false)
    {
        RefItem item;
        if (storyItemFirst && storyItemPool.Count>0)
        {

            item = storyItemPool.GetRandom();

            storyItemPool.Remove(item);
            levelItemPool.Remove(item);
        }
        else
        {
            item = levelItemPool.GetRandom();

            if (storyItemPool.Contains(item))
            {
                storyItemPool.Remove(item);
                levelItemPool.Remove(item);
            }
        }

      
        return item;
    }

    static WeightedList<RefItem> storyItemPool = new WeightedList<RefItem>();
    static WeightedList<RefItem> levelItemPool = new WeightedList<RefItem>();
}
