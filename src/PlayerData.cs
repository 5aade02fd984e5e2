/*
 * Keeps the player's saved progress in one singleton: rank points, completed endings, chapters,
 * achievements and stories, repair counters, coins, the current chapter, story and level, equipped
 * tools, tool stock, game and item records and tool use counts. Other code reads and changes this
 * state through the getter, setter and add methods, and several getters hand back the live
 * collections themselves. LoadData reads savedGame.txt through JsonUtil into a DynData and copies
 * it field by field into this object, while SaveData builds a DynData from the current fields and
 * writes it back. For the save, dictionaries are flattened to string lists: simple counters pass
 * ':' to ClientUtil, and game and item records join key and value with '@'.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Sirenix.OdinInspector;

/// <summary>
/// PlayerData主要包含的内容
/// 1. 玩家的通关信息 -> 玩家在每一章节通关的最高层数
/// 2. 玩家解锁的Ending
/// 3. 玩家的成就记录
/// 4. 玩家道具库存 & 已装备的道具
/// 5. 玩家修理的物品的统计数据
/// 6. 玩家完成的剧情章节记录
/// 7. 玩家的金钱数量
/// </summary>
public class PlayerData : MonoSingleton<PlayerData>
{
    /// 一致性数据: 可能会在游戏玩法上有体现
    //================================

    [Header("Consistent")]
    [ShowInInspector] private string playerName;
    [ShowInInspector] private int playerRankPoint;
    /// 玩家完成的结局
    [ShowInInspector] private List<string> completedEndingList = new List<string>();
    /// 玩家完成的剧情章节
    [ShowInInspector] private List<string> completedChapterList = new List<string>();
    /// 玩家获得的成就
    [ShowInInspector] private List<string> completedAchievementList = new List<string>();
    /// 玩家完成的剧情文案
    [ShowInInspector] private List<string> completedStoryList = new List<string>();
    /// 玩家和成就相关的计数器
    [ShowInInspector] private Dictionary<string, int> achievementCounterList = new Dictionary<string, int>();

    // 玩家修理物品的统计 - 完美修理
    [ShowInInspector] private Dictionary<string, int> itemRepairedRecord = new Dictionary<string, int>();
    // 玩家修理物品的统计 - 失败
    [ShowInInspector] private Dictionary<string, int> itemDamagedRecord = new Dictionary<string, int>();

    /// <summary>
    /// 玩家总Rank点数
    /// </summary>
    /// <returns></returns>
    public int GetPlayerRankPoint()
    {
        return playerRankPoint;
    }

    /// <summary>
    /// Adds with no bounds check, so a negative amount lowers the total and the sum can go below
    /// zero.
    /// </summary>
    public void AddPlayerRankPoint(int amount)
    {
        playerRankPoint += amount;
    }

    public void SetPlayerRankPoint(int point)
    {
        this.playerRankPoint = point;
    }

    /// <summary>
    /// 该Ending是否被完成过
    /// </summary>
    /// <param name="endingRefId"></param>
    /// <returns></returns>
    public bool IsEndingCompleted(string endingRefId)
    {
        return this.completedEndingList.Contains(endingRefId);
    }

    /// <summary>
    /// 记录玩家完成的Ending
    /// </summary>
    /// <param name="endingRefId"></param>
    public void AddCompleteEnding(string endingRefId)
    {
        // List.Add does not look for an existing entry, so adding the same ending twice stores it
        // twice; IsEndingCompleted needs only one match.
        this.completedEndingList.Add(endingRefId);
    }

    /// <summary>
    /// 该剧情章节当前是否被完成过
    /// </summary>
    /// <param name="chapterRefId"></param>
    /// <returns></returns>
    public bool IsChapterCompleted(string chapterRefId)
    {
        return this.completedChapterList.Contains(chapterRefId);
    }

    /// <summary>
    /// 记录玩家完成的章节
    /// </summary>
    public void AddCompleteChapter(string chapterRefId)
    {
        // As with endings, there is no duplicate check, and IsChapterCompleted scans the list with
        // Contains.
        this.completedChapterList.Add(chapterRefId);
    }

    /// <summary>
    /// 获取当前被记录过的已经达成的成就列表
    /// </summary>
    /// <returns></returns>
    public List<string> GetUnlockedAchievementList()
    {
        // Returns the stored list itself, so any change a caller makes goes straight into the data
        // that SaveData writes.
        return this.completedAchievementList;
    }

    /// <summary>
    /// 添加新完成的成就
    /// </summary>
    public void AddUnlockedAchievement(string achievementId)
    {
        // Duplicates are kept; IsAchievementUnlocked answers true as soon as any copy is present.
        this.completedAchievementList.Add(achievementId);
    }

    /// <summary>
    /// 获取某一个成就是否已经被获取
    /// </summary>
    public bool IsAchievementUnlocked(string achievementId)
    {
        return this.completedAchievementList.Contains(achievementId);
    }

    /// <summary>
    /// 获取当前玩家已经完成的剧情记录
    /// </summary>
    /// <returns></returns>
    public List<string> GetCompletedStoryList()
    {
        return this.completedStoryList;
    }

    /// <summary>
    /// 某一个剧情是否被完成过
    /// </summary>
    /// <param name="aRefId"></param>
    /// <returns></returns>
    public bool IsStoryCompleted(string aRefId)
    {
        return this.completedStoryList.Contains(aRefId);
    }

    /// <summary>
    /// 添加玩家完成修理的物品记录
    /// </summary>
    public void AddItemRepairedCountRecord(string itemId, int count = 1)
    {
        // A missing id starts at 0 so that the += below works. For example, the first call with
        // count 1 leaves the entry at 1, and a second call makes it 2.
        if (!this.itemRepairedRecord.ContainsKey(itemId))
        {
            this.itemRepairedRecord.Add(itemId, 0);
        }
        this.itemRepairedRecord[itemId] += count;
    }

    /// <summary>
    /// 添加玩家损坏修理的物品记录
    /// </summary>
    public void AddItemDamagedCountRecord(string itemId, int count = 1)
    {
        if (!this.itemDamagedRecord.ContainsKey(itemId))
        {
            this.itemDamagedRecord.Add(itemId, 0);
        }
        this.itemDamagedRecord[itemId] += count;
    }

    /// <summary>
    /// 直接设置玩家成功修理物品的数量(尽量用Add接口)
    /// </summary>
    public void SetItemRepairedCountRecord(string itemId, int count)
    {
        if (!this.itemRepairedRecord.ContainsKey(itemId))
        {
            this.itemRepairedRecord.Add(itemId, 0);
        }
        // Overwrites rather than adds; a missing id is first created at 0 and then replaced by
        // count.
        this.itemRepairedRecord[itemId] = count;
    }

    /// <summary>
    /// 直接设置玩家失败修理物品的数量(尽量用Add接口)
    /// </summary>
    public void SetItemDamagedCountRecord(string itemId, int count)
    {
        if (!this.itemDamagedRecord.ContainsKey(itemId))
        {
            this.itemDamagedRecord.Add(itemId, 0);
        }
        this.itemDamagedRecord[itemId] = count;
    }

    /// <summary>
    /// 获取玩家成功修理的物品数量
    /// </summary>
    public int GetItemRepairedCountRecord(string itemId)
    {
        int count;
        // Ids never recorded read as 0, and unlike GetCurrentGameRecord no entry is added.
        if (this.itemRepairedRecord.TryGetValue(itemId, out count))
        {
            return count;
        }
        return 0;
    }

    /// <summary>
    /// 获取玩家修理过的物品总数
    /// </summary>
    /// <returns></returns>
    public int GetTotalRepairedItemCount()
    {
        // Counts distinct item ids in the repaired record, not the sum of their counts: ids a:3
        // and b:1 give 2. An id set to 0 through SetItemRepairedCountRecord still counts.
        return this.itemRepairedRecord.Count;
    }

    /// <summary>
    /// 获取玩家失败修理的物品数量
    /// </summary>
    public int GetItemDamagedCountRecord(string itemId)
    {
        int count;
        if (this.itemDamagedRecord.TryGetValue(itemId, out count))
        {
            return count;
        }
        return 0;
    }

    /// <summary>
    /// 玩家当前修理的章节Index
    /// </summary>
    [Header("Progression")]
    [ShowInInspector] private string currentChapterRefId = "";
    public void SetCurrentChapterRefId(string chapterRefId)
    {
        this.currentChapterRefId = chapterRefId;
    }

    public string GetCurrentChapterRefId()
    {
        return this.currentChapterRefId;
    }

    /// <summary>
    /// 玩家当前的金钱数量
    /// </summary>
    [ShowInInspector] private int currentCoin;
    public void SetCurrentCoinAmount(int amount)
    {
        // Sets the balance directly, with no range check.
        this.currentCoin = amount;
    }

    /// <summary>
    /// 花费游戏中的金钱
    /// </summary>
    /// <param name="amount"></param>
    /// <returns></returns>
    public bool TrySpendCurrentCoin(int amount, bool spendAnyway = false, bool clamp = true)
    {
        // Refuses only when the balance is short and spendAnyway is false; in that case nothing
        // changes and false is returned.
        if (this.currentCoin < amount && !spendAnyway)
        {
            // 当前的钱不足以支付
            return false;
        }
        // With 5 coins, amount 8 and spendAnyway true, the balance becomes -3; clamp then sets it
        // to 0, and with clamp false it stays at -3. In both cases true is returned.
        this.currentCoin -= amount;
        // 是否需要保证Coin不小于零
        if (clamp && this.currentCoin < 0)
        {
            this.currentCoin = 0;
        }
        return true;
    }

    /// <summary>
    /// 收到游戏中的金钱
    /// </summary>
    public void AddCurrentCoinAmount(int amount)
    {
        // No check on sign or size, so a negative amount lowers the balance.
        this.currentCoin += amount;
    }

    // 获得现在金钱的数量
    public int GetCurrentCoinAmount()
    {
        return this.currentCoin;
    }

    /// <summary>
    /// 玩家当前处理的剧情进行到的节点
    /// </summary>
    [ShowInInspector] private string currentStoryRefId = "";
    public void SetCurrentStoryId(string aRefId)
    {
        this.currentStoryRefId = aRefId;
    }

    public string GetCurrentStoryRefId()
    {
        return this.currentStoryRefId;
    }

    /// <summary>
    /// 玩家当前修理的关卡Index
    /// </summary>
    [ShowInInspector] private int currentLevel;
    /// <summary>
    /// Moves the level index by amount, which may be negative.
    /// </summary>
    public void IncreaseCurrentLevel(int amount)
    {
        this.currentLevel += amount;
    }

    /// <summary>
    /// 重置玩家的关卡
    /// </summary>
    public void SetCurrentLevel(int level)
    {
        this.currentLevel = level;
    }

    /// <summary>
    /// 玩家当前所在的关卡Index
    /// </summary>
    /// <returns></returns>
    public int GetCurrentLevelIndex()
    {
        return this.currentLevel;
    }

    /// <summary>
    /// 玩家当前观看的广告数量
    /// </summary>
    [ShowInInspector] private int currentAdWatched;
    public void SetCurrentAdWatched(int count)
    {
        this.currentAdWatched = count;
    }

    public void AddCurrentAdWacthed(int amount)
    {
        this.currentAdWatched += amount;
    }

    public int GetCurrentAdWatched()
    {
        return this.currentAdWatched;
    }

    /// <summary>
    /// 玩家当前装备的道具
    /// </summary>
    [ShowInInspector] private List<string> currentEquippedTools = new List<string>();
    /// <summary>
    /// 获取到玩家装备的道具(不能修改list)
    /// </summary>
    /// <returns></returns>
    public List<string> GetEquippedToolList()
    {
        // Returns the live list. Edits should go through AddEquipeTool and RemoveEquipeTool so
        // that the three-tool cap in IsEquippedToolFull holds.
        return this.currentEquippedTools;
    }

    /// <summary>
    /// 道具是否已经装备
    /// </summary>
    /// <param name="toolRefId"></param>
    /// <returns></returns>
    public bool IsToolEquipped(string toolRefId)
    {
        return this.currentEquippedTools.Contains(toolRefId);
    }

    /// <summary>
    /// 玩家装备的道具是否已经满了
    /// </summary>
    /// <returns></returns>
    public bool IsEquippedToolFull()
    {
        // The cap is three equipped tools. Using >= keeps the check true even if the list grew
        // past three through direct edits or a loaded save.
        return this.currentEquippedTools.Count >= 3;
    }

    /// <summary>
    /// 添加道具到Equipped Tool List, 不可操作这里的List
    /// </summary>
    /// <param name="toolRefId"></param>
    public void AddEquipeTool(string toolRefId)
    {
        // When the list is full the call returns without adding and gives the caller no signal;
        // check IsEquippedToolFull first to tell.
        if (IsEquippedToolFull())
        {
            // Hard check to ensure equiped tool is full
            return;
        }
        // There is no duplicate check, so the same tool id can take more than one of the three
        // slots.
        this.currentEquippedTools.Add(toolRefId);
    }

    /// <summary>
    /// 移除道具到Equip Tool List, 不可操作这里的List
    /// </summary>
    /// <param name="toolRefId"></param>
    public void RemoveEquipeTool(string toolRefId)
    {
        // List.Remove takes out only the first matching entry, so a tool added twice stays
        // equipped after one call.
        if (IsToolEquipped(toolRefId))
        {
            // Only Remove when is eqipped
            this.currentEquippedTools.Remove(toolRefId);
        }
    }

    /// <summary>
    /// 重置卸下当前玩家所有的工具
    /// </summary>
    public void ClearEquipToolList()
    {
        this.currentEquippedTools.Clear();
    }
    
    /// <summary>
    /// 玩家当前的道具库存 - 工具ID - 工具数量
    /// </summary>
    [ShowInInspector] private Dictionary<string, int> currentToolInventory = new Dictionary<string, int>();
    public Dictionary<string, int> GetToolInvetory()
    {
        return this.currentToolInventory;
    }

    public void ClearToolInventory()
    {
        this.currentToolInventory.Clear();
    }

    /// <summary>
    /// 获取玩家查询某一个道具当前拥有的数量
    /// </summary>
    /// <param name="toolRefId"></param>
    public int GetToolQuantityById(string toolRefId)
    {
        int result = 0;
        // TryGetValue sets result to 0 when the id is missing, so unknown tools read as 0.
        this.currentToolInventory.TryGetValue(toolRefId, out result);
        return result;
    }

    /// <summary>
    /// 玩家减少一个工具 (游戏玩法)
    /// </summary>
    /// <param name="toolRefId"></param>
    /// <param name="count"></param>
    public void ReduceToolQuantity(string toolRefId, int count)
    {
        // A missing tool is created at 0 before subtracting, and nothing stops the count going
        // negative: reducing an unknown tool by 2 stores -2.
        if (!this.currentToolInventory.ContainsKey(toolRefId))
        {
            this.currentToolInventory.Add(toolRefId, 0);
        }
        this.currentToolInventory[toolRefId] -= count;
    }

    /// <summary>
    /// 增加玩家拥有的道具数量 (剧情/购买)
    /// </summary>
    /// <param name="toolRefId"></param>
    /// <param name="count"></param>
    public void AddToolQuantity(string toolRefId, int count)
    {
        if (!this.currentToolInventory.ContainsKey(toolRefId))
        {
            this.currentToolInventory.Add(toolRefId, 0);
        }
        this.currentToolInventory[toolRefId] += count;
    }

    /// <summary>
    /// 记录当前的游戏记录
    /// </summary>
    [ShowInInspector] private Dictionary<GameRecord, int> currentGameRecord = new Dictionary<GameRecord, int>();
    /// <summary>
    /// 清空当前的游戏记录
    /// </summary>
    public void ClearGameRecord()
    {
        this.currentGameRecord.Clear();
    }
    
    /// <summary>
    /// 添加玩家的游戏记录
    /// </summary>
    public void AddCurrentGameRecord(GameRecord record, int amount)
    {
        if (!this.currentGameRecord.ContainsKey(record))
        {
            this.currentGameRecord.Add(record, 0);
        }
        // Missing records start at 0, and the amount is added as given, including negative
        // amounts.
        this.currentGameRecord[record] += amount;
    }
    /// <summary>
    /// 获取玩家某一个游戏记录
    /// </summary>
    public int GetCurrentGameRecord(GameRecord record)
    {
        // Reading an unknown record adds it with value 0, so this getter changes the dictionary
        // and the key appears in the next save.
        if (!this.currentGameRecord.ContainsKey(record))
        {
            this.currentGameRecord.Add(record, 0);
        }
        return this.currentGameRecord[record];
    }

    /// <summary>
    /// 记录关卡内的物品处理情况[只有物品独立计算]
    /// </summary>
    [ShowInInspector] private Dictionary<int, List<ItemRecord>> currentItemRecord = new Dictionary<int, List<ItemRecord>>();
    /// <summary>
    /// 清空当前关卡内部的物品记录(RESET)
    /// </summary>
    public void ClearItemRecord()
    {
        this.currentItemRecord.Clear();
    }
    
    /// <summary>
    /// 添加物品记录
    /// </summary>
    /// <param name="levelIndex"></param>
    /// <param name="itemRefId"></param>
    /// <param name="success"></param>
    /// <param name="perfect"></param>
    public void AddCurrentItemRecord(int levelIndex, string itemRefId, bool success, bool perfect, int price)
    {
        if (!this.currentItemRecord.ContainsKey(levelIndex))
        {
            this.currentItemRecord.Add(levelIndex, new List<ItemRecord>());
        }
        // Records are grouped by level index. Each call appends a new ItemRecord, so each handling
        // of the same item in one level is kept separately.
        this.currentItemRecord[levelIndex].Add(new ItemRecord(itemRefId, success, perfect, price));
    }

    /// <summary>
    /// 通过LevelIndex获取物品的记录
    /// </summary>
    /// <param name="levelIndex"></param>
    public List<ItemRecord> GetItemRecordByLevel(int levelIndex)
    {
        List<ItemRecord> result = null;
        this.currentItemRecord.TryGetValue(levelIndex, out result);
        // A level with no records gets a fresh empty list that is not stored, so adding to it does
        // not change the data; use AddCurrentItemRecord instead.
        if(result == null)
        {
            result = new List<ItemRecord>();
        }
        return result;
    }

    /// <summary>
    /// 获取所有的物品记录(可能比较慢)
    /// </summary>
    /// <returns></returns>
    public Dictionary<int, List<ItemRecord>> GetAllItemRecord()
    {
        // Returns the live dictionary, so callers' changes affect what is saved.
        return this.currentItemRecord;
    }

    /// <summary>
    /// 玩家道具使用计数器
    /// </summary>
    [ShowInInspector] private Dictionary<string, int> currentToolUseCount = new Dictionary<string, int>();
    public Dictionary<string, int> GetToolUseCount()
    {
        return this.currentToolUseCount;
    }

    /// <summary>
    /// 获取玩家使用某一个道具的次数
    /// </summary>
    public int GetToolUseCountById(string toolRefId)
    {
        int result = 0;
        this.currentToolUseCount.TryGetValue(toolRefId, out result);
        return result;
    }

    /// <summary>
    /// 增加工具计数
    /// </summary>
    /// <param name="toolRefId"></param>
    public void AddToolUseCount(string toolRefId, int count)
    {
        if (!this.currentToolUseCount.ContainsKey(toolRefId))
        {
            this.currentToolUseCount.Add(toolRefId, 0);
        }
        this.currentToolUseCount[toolRefId] += count;
    }

    /// <summary>
    /// 清空工具使用计数器
    /// </summary>
    public void ClearToolUseCount()
    {
        this.currentToolUseCount.Clear();
    }

    /// <summary>
    /// 获取玩家成就系统计数器列表
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, int> GetAchievementCounterList()
    {
        return this.achievementCounterList;
    }

    /// <summary>
    /// 清除成就系统计数器记录
    /// </summary>
    public void ClearAchievementCounterList()
    {
        this.achievementCounterList.Clear();
    }

    /// <summary>
    /// 通过Key获取玩家某一个计数器的数值
    /// </summary>
    /// <param name="aCounterId"></param>
    /// <returns></returns>
    public int GetAchievementCounterBySearchKey(string aCounterId)
    {
        if (this.achievementCounterList.ContainsKey(aCounterId))
        {
            return this.achievementCounterList[aCounterId];
        }
        return 0;
    }

    /// <summary>
    /// 使某一个计数器加一
    /// </summary>
    public void AddAchievementCounter(string aCounterId, int aValue)
    {
        // The first call for an id stores aValue directly instead of adding it to 0. The total
        // comes out the same: adding 2 and then 3 gives 5.
        if (this.achievementCounterList.ContainsKey(aCounterId))
        {
            this.achievementCounterList[aCounterId] += aValue;
        }
        else
        {
            this.achievementCounterList.Add(aCounterId, aValue);
        }
    }

    /// <summary>
    /// 加载玩家数据
    /// </summary>
    public void LoadData(LoadingOpration operation)
    {
        // Show Load Status
        operation.Clear();
        // For progress reporting, the operation is cleared, given one unit of work, and marked
        // finished once the save is loaded or created.
        operation.desription = "Loading Player Data";
        operation.AddTotal(1);

        DynData dynData = null;
        // DynData load, may got error if data format changed
        try
        {
            // Any exception while reading or parsing the file lands in the catch below, which
            // deletes the file and leaves dynData null.
            dynData = JsonUtil.Load<DynData>("savedGame.txt");
        }
        catch
        {
            Debug.Log("Data Format Error");
            JsonUtil.Delete("savedGame.txt");
        }

        // No Save File Detect OR save file corrupted
        if (dynData == null)
        {
            // New Game or data corrupted
            Debug.Log("No Save File Detected");
            // With no usable file, the current field values are written out as a new save under
            // the same name.
            SaveData();
        }
        else
        {
            // MakePlayerData runs outside the try block, so an exception from its parsing is not
            // caught here.
            MakePlayerData(dynData);
        }

        operation.AddFinished(1);
        Debug.Log("Player Data Loaded");
    }

    /// <summary>
    /// 保存玩家数据
    /// </summary>
    [Button("Save")]
    public void SaveData()
    {
        // Builds a fresh DynData snapshot and writes it to the same file name that LoadData reads.
        JsonUtil.Save<DynData>(MakeDynData(), "savedGame.txt");
    }

    /// <summary>
    /// 将动态数据类型转换为资源数据
    /// </summary>
    private void MakePlayerData(DynData dynData)
    {
        playerName = dynData.playerName;
        playerRankPoint = dynData.playerRankPoint;
        // Lists are taken from dynData as they are, so this object and the loaded DynData share
        // the same list instances.
        this.completedEndingList = dynData.completedEndingList;
        this.completedChapterList = dynData.completedChapterList;
        this.completedAchievementList = dynData.completedAchievementList;
        this.completedStoryList = dynData.completedStoryList;
        // Counter dictionaries are rebuilt from string lists through ClientUtil with ':' as the
        // separator, matching the ':' that MakeDynData uses when writing.
        this.achievementCounterList = ClientUtil.ListToDictionary(dynData.achievementCounterList, ':');
        this.itemRepairedRecord = ClientUtil.ListToDictionary(dynData.itemRepairedRecord, ':');
        this.itemDamagedRecord = ClientUtil.ListToDictionary(dynData.itemDamagedRecord, ':');

        this.currentChapterRefId = dynData.currentChapterRefId;
        this.currentCoin = dynData.currentCoin;
        this.currentLevel = dynData.currentLevel;
        this.currentAdWatched = dynData.currentAdWatched;
        this.currentStoryRefId = dynData.currentStoryRefId;
        this.currentEquippedTools = dynData.currentEquippedTools;
        this.currentToolInventory = ClientUtil.ListToDictionary(dynData.currentToolInventory, ':');
        // Game and item records use their own '@'-based formats, parsed by the helpers at the end
        // of the class.
        this.currentGameRecord = ParseGameRecordFromList(dynData.currenGameRecord);
        this.currentItemRecord = ParseItemRecordFromList(dynData.currentItemRecord);
        this.currentToolUseCount = ClientUtil.ListToDictionary(dynData.currentToolUseCount, ':');
    }

    /// <summary>
    /// 将资源的数据类型转换为动态数据
    /// </summary>
    private DynData MakeDynData()
    {
        // Plain lists are stored by reference and dictionaries are converted to string lists. The
        // field set mirrors MakePlayerData, so a save followed by a load restores each field.
        return new DynData
        {
            playerName = this.playerName,
            playerRankPoint = this.playerRankPoint,

            completedEndingList = this.completedEndingList,
            completedChapterList = this.completedChapterList,
            completedAchievementList = this.completedAchievementList,
            completedStoryList = this.completedStoryList,
            achievementCounterList = ClientUtil.DictionaryToList(this.achievementCounterList, ':'),

            itemRepairedRecord = ClientUtil.DictionaryToList(this.itemRepairedRecord, ':'),
            itemDamagedRecord = ClientUtil.DictionaryToList(this.itemDamagedRecord, ':'),

            currentChapterRefId = this.currentChapterRefId,
            currentCoin = this.currentCoin,
            currentLevel = this.currentLevel,
            currentAdWatched = this.currentAdWatched,
            currentStoryRefId = this.currentStoryRefId,
            currentToolInventory = ClientUtil.DictionaryToList(this.currentToolInventory, ':'),
            currentEquippedTools = this.currentEquippedTools,
            currenGameRecord = ParseGameRecordToList(this.currentGameRecord),
            currentItemRecord = ParseCurrentItemRecordToList(this.currentItemRecord),
            currentToolUseCount = ClientUtil.DictionaryToList(this.currentToolUseCount, ':'),
        };
    }

    private List<string> ParseGameRecordToList(Dictionary<GameRecord, int> records)
    {
        List<string> result = new List<string>();
        foreach(KeyValuePair<GameRecord, int> pair in records)
        {
            // Each entry becomes the enum member name, '@', and then the number; a record with
            // value 12 is written as its name followed by '@12'.
            result.Add($"{pair.Key}@{pair.Value.ToString()}");
        }
        return result;
    }

    private Dictionary<GameRecord, int> ParseGameRecordFromList(List<string> records)
    {
        Dictionary<GameRecord, int> result = new Dictionary<GameRecord, int>();
        foreach(string line in records)
        {
            // Only split[0] and split[1] are read: split[0] must name a GameRecord member and
            // split[1] must parse as an int. A line without '@' has no split[1], so indexing it
            // throws.
            string[] split = line.Split('@');
            // Dictionary.Add throws if the same record name appears twice in the list.
            result.Add(ClientUtil.ParseEnum<GameRecord>(split[0]), int.Parse(split[1]));
        }
        return result;
    }

    private List<string> ParseCurrentItemRecordToList(Dictionary<int, List<ItemRecord>> records)
    {
        List<string> result = new List<string>();
        foreach(var aKeyPair in records)
        {
            // Each entry is the level index, '@', and then that level's ItemRecord list serialized
            // to JSON by Newtonsoft.
            result.Add(aKeyPair.Key.ToString() + "@" + Newtonsoft.Json.JsonConvert.SerializeObject(aKeyPair.Value));
        }
        return result;
    }

    private Dictionary<int, List<ItemRecord>> ParseItemRecordFromList(List<string> records)
    {
        Dictionary<int, List<ItemRecord>> result = new Dictionary<int, List<ItemRecord>>();
        foreach(string line in records)
        {
            // Only the text between the first and second '@' goes to the JSON parser, so the
            // stored JSON must contain no '@'. For example, "3@[...]" restores the list for level
            // 3.
            string[] split = line.Split('@');
            result.Add(int.Parse(split[0]), Newtonsoft.Json.JsonConvert.DeserializeObject<List<ItemRecord>>(split[1]));
        }
        return result;
    }
}
