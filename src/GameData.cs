/*
 * Holds every design table of the game in memory and answers lookups on them. LoadDataCo is the
 * entry point: it loads all text assets labelled "Data" through Addressables into a name-keyed
 * dictionary, then runs ProcessRefData once per table. Each ProcessRefData pass parses one
 * CSV, passes the rows to that table's Set method, and then advances the shared loading progress.
 * The Set methods keep, sort or index the parsed rows, and the Get methods read those fields, so
 * lookups are only meaningful after LoadDataCo has finished. Most by-id lookups scan a list, log
 * an error and return null on a miss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class GameData : MonoSingleton<GameData>
{
    private string addressablePath = "Data/{0}.csv";

    /// <summary>
    /// Keyed by each row's GetId(); SetRefItemList rebuilds it from scratch.
    /// </summary>
    [ShowInInspector]private Dictionary<string, RefItem> refItemList = new Dictionary<string, RefItem>();
    [ShowInInspector]private List<RefCustomer> refCustomerList = new List<RefCustomer>();
    [ShowInInspector]private List<RefTool> refToolList = new List<RefTool>();
    /// <summary>
    /// Rows grouped by their levelSet value, each group keeping the CSV row order.
    /// </summary>
    [ShowInInspector]private Dictionary<int,List<RefLevel>> refLevelList = new Dictionary<int, List<RefLevel>>();
    [ShowInInspector]private List<RefChapter> refChapterList = new List<RefChapter>();
    [ShowInInspector]private List<RefCutscene> refCutsceneList = new List<RefCutscene>();
    [ShowInInspector] private List<RefEnding> refEndingList = new List<RefEnding>();
    [ShowInInspector] private List<RefStory> refStoryList = new List<RefStory>();
    [ShowInInspector] private List<RefEvent> refEventList = new List<RefEvent>();
    [ShowInInspector] private List<RefGesture> refGestureList = new List<RefGesture>();
    [ShowInInspector] private List<RefNewsPaper> refNewsPaperList = new List<RefNewsPaper>();
    [ShowInInspector] private List<RefRanking> refRankingList = new List<RefRanking>();
    [ShowInInspector] private List<RefAchievement> refAchievementList = new List<RefAchievement>();
    [ShowInInspector] private List<RefTutorial> refTutorialList = new List<RefTutorial>();

    /// <summary>
    /// Filled from two CSV files (RefText and RefInGameText) merged into one dictionary, so it is
    /// appended to rather than replaced.
    /// </summary>
    [ShowInInspector]private Dictionary<string, RefText> refTextList = new Dictionary<string, RefText>();

    /// <summary>
    /// Keyed by lookUpKey rather than GetId(), and only each row's float value is ever read back.
    /// </summary>
    [ShowInInspector] private Dictionary<string, RefGameConstant> refConstantDict = new Dictionary<string, RefGameConstant>(); 

    [ShowInInspector] private List<RefReward> refRewardList = new List<RefReward>();
    
    /// <summary>
    /// Only the text dictionary is reset here because SetRefTextList adds to it instead of
    /// replacing it; without this a second LoadDataCo would throw on the first repeated key. The
    /// other tables are replaced or cleared by their own Set methods.
    /// </summary>
    public void Clear()
    {
        refTextList.Clear();
    }
    
    #region Ref Story
    public void SetRefStoryList(List<RefStory> aRefList)
    {
        // Stores the caller's list reference itself, so later changes by the caller show up here;
        // the other list-based Set methods below do the same.
        refStoryList = aRefList;
    }
    public List<RefStory> GetRefStoryList()
    {
        return refStoryList;
    }
    /// <summary>
    /// Linear scan returning the first row whose GetId() matches; on a miss it logs an error and
    /// returns null, the pattern shared by the other by-id lookups over lists.
    /// </summary>
    public RefStory GetRefStoryById(string aRefId)
    {
        foreach (RefStory refItem in refStoryList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefStoryId Not Found:" + aRefId);
        return null;
    }
    #endregion
    
    #region Ref Ending
    public void SetRefEndingList(List<RefEnding> aRefList)
    {
        refEndingList = aRefList;
    }
    public List<RefEnding> GetRefEndingList()
    {
        return refEndingList;
    }
    public RefEnding GetRefEndingById(string aRefId)
    {
        foreach (RefEnding refItem in refEndingList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefEndingId Not Found:" + aRefId);
        return null;
    }


    


    #endregion
    
    #region Ref Cutscene
    public void SetRefCutsceneList(List<RefCutscene> aRefList)
    {
        refCutsceneList = aRefList;
    }
    public List<RefCutscene> GetRefCutsceneList()
    {
        return refCutsceneList;
    }
    public RefCutscene GetRefCutsceneById(string aRefId)
    {
        foreach (RefCutscene refItem in refCutsceneList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefCutsceneId Not Found:" + aRefId);
        return null;
    }
    


    #endregion
    
    #region Ref Chapter

    public void SetRefChapterList(List<RefChapter> aRefList)
    {
        refChapterList = aRefList;
        // Sort with no comparer uses RefChapter's own comparison, so the order of
        // GetRefChapterList depends on that type rather than the CSV row order; it also reorders
        // the very list the caller passed in.
        refChapterList.Sort();
    }
    public List<RefChapter> GetRefChapterList()
    {
        return refChapterList;
    }
    public RefChapter GetRefChapterById(string aRefId)
    {
        foreach (RefChapter refItem in refChapterList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefChapterId Not Found:" + aRefId);
        return null;
    }

    #endregion

    #region RefItem A Start

    public void SetRefItemList(List<RefItem> aRefList)
    {
        // Clearing first makes a reload replace the items; a duplicate id within the CSV makes Add
        // throw an ArgumentException, leaving only the rows before it in the dictionary.
        refItemList.Clear();
        foreach (RefItem row in aRefList) { 
            refItemList.Add(row.GetId(),row);
        }
    }

    public Dictionary<string,RefItem> GetRefItemList()
    {
        return refItemList;
    }
    public RefItem GetRefItemById(string aRefId)
    {
        // A dictionary lookup, so unlike the list-based tables no scan is needed.
        if (refItemList.TryGetValue(aRefId, out var item))
        {
            return item;
        }
        Debug.LogError("RefItemId Not Found:" + aRefId);
        
        return null;
    }


    #endregion

    #region RefTool

    public void SetRefToolList(List<RefTool> aRefList)
    {
        refToolList = aRefList;
        refToolList.Sort();
    }
    public List<RefTool> GetRefToolList()
    {
        return refToolList;
    }
    public RefTool GetRefToolById(string aRefId)
    {
        foreach (RefTool refItem in refToolList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefToolId Not Found:" + aRefId);
        return null;
    }
    


    #endregion
    
    #region RefText
    
    /// <summary>
    /// Appends rather than replaces; it is called once for RefText and once for RefInGameText, so a
    /// key present in both files, or repeated within one, throws in Add on the later row.
    /// </summary>
    public void SetRefTextList(List<RefText> aRefList)
    {
        foreach (RefText row in aRefList) { 
            refTextList.Add(row.GetId(), row);
        }
    }

    public RefText GetRefTextById(string aRefId)
    {
        // Returns null silently on a miss, with no error logged, unlike the other lookups.
        if (refTextList.TryGetValue(aRefId, out var item))
        {
            return item;
        }

        return null;
    }

    public Dictionary<string,RefText> GetRefTextList()
    {
        return refTextList;
    }

    #endregion

    #region RefCustomer

    public void SetRefCustomerList(List<RefCustomer> aRefList)
    {
        refCustomerList = aRefList;
    }
    public List<RefCustomer> GetRefCustomerList()
    {
        return refCustomerList;
    }
    public RefCustomer GetRefCustomerById(string aRefId)
    {
        foreach (RefCustomer refItem in refCustomerList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefCustomerId Not Found:" + aRefId);
        return null;
    }


    #endregion

    #region RefLevel

    public void SetRefLevelList(List<RefLevel> aRefList)
    {
        refLevelList.Clear();
        foreach (RefLevel row in aRefList)
        {
            // Creates the group the first time a levelSet appears, so rows of one set need not be
            // contiguous in the CSV.
            if (!refLevelList.ContainsKey(row.levelSet))
            {
                refLevelList.Add(row.levelSet, new List<RefLevel>());
            }
            refLevelList[row.levelSet].Add(row);
        }
    }

    public RefLevel GetRefLevelByIndexAndSet(int index, int levelSet)
    {
        // Indexing throws KeyNotFoundException when levelSet has no rows at all; only a missing
        // index inside an existing set reaches the logged null return, and that log shows the
        // index but not the set.
        foreach (RefLevel levelSetting in refLevelList[levelSet])
        {
            if (levelSetting.levelIndex == index)
            {
                return levelSetting;
            }
        }
        Debug.LogError("RefLevelId Not Found:" + index);
        return null;
    }


    #endregion
    
    #region RefEvent

    public void SetRefEventList(List<RefEvent> aRefList)
    {
        refEventList = aRefList;
    }
    public List<RefEvent> GetRefEventList()
    {
        return refEventList;
    }
    public RefEvent GetRefEventById(string aRefId)
    {
        foreach (RefEvent refItem in refEventList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefEventId Not Found:" + aRefId);
        return null;
    }
    #endregion
    
    #region RefGesture

    public void SetRefGestureList(List<RefGesture> aRefList)
    {
        refGestureList = aRefList;
    }

    public List<RefGesture> GetRefGestureList()
    {
        return refGestureList;
    }
    
    public RefGesture GetRefGestureById(string aRefId)
    {
        foreach (RefGesture refItem in refGestureList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefGestureId Not Found:" + aRefId);
        return null;
    }
    #endregion
    
    #region REFTutorial

    public void SetRefTutorialList(List<RefTutorial> aRefList)
    {
        refTutorialList = aRefList;

    }
    
    public List<RefTutorial> GetRefTutorialList()
    {
        return refTutorialList;
    }
    
    public RefTutorial GetRefTutorialById(string aRefId)
    {
        foreach (RefTutorial refItem in refTutorialList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefTutorialId Not Found:" + aRefId);
        return null;
    }

    #endregion
    
    #region RefNewsPaper

    public void SetRefNewsPaperList(List<RefNewsPaper> aRefList)
    {
        refNewsPaperList = aRefList;
    }
    
    public List<RefNewsPaper> GetRefNewsPaperList()
    {
        return refNewsPaperList;
    }
    
    public RefNewsPaper GetRefNewsPaperById(string aRefId)
    {
        foreach (RefNewsPaper refItem in refNewsPaperList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefNewsPaperId Not Found:" + aRefId);
        return null;
    }

    #endregion

    #region REF Ranking

    public void SetRefRankingList(List<RefRanking> aRefList)
    {
        refRankingList = aRefList;
        // The lookups by points and by successor below rely on the order this Sort produces
        // through RefRanking's own comparison.
        refRankingList.Sort();
    }
    
    public List<RefRanking> GetRefRankingList()
    {
        return refRankingList;
    }

    /// <summary>
    /// Returns the first row whose rankingLevel equals level.
    /// </summary>
    public RefRanking GetRefRankingByLevel(int level)
    {
        foreach (RefRanking refItem in refRankingList) {
            if (refItem.rankingLevel == level)
            {
                return refItem;
            }
        }
        Debug.LogError("RefRankingId Not Found:" + level);
        return null;
    }
    
    public RefRanking GetRefRankingById(string aRefId)
    {
        foreach (RefRanking refItem in refRankingList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefRankingId Not Found:" + aRefId);
        return null;
    }

    /// <summary>
    /// Returns the last ranking whose pointRequired is not above point, assuming the list runs in
    /// ascending pointRequired. With thresholds 0, 100, 250 and point 150, index 2 is the first
    /// above 150, so index 1 (100) is returned. A point below the first threshold returns the first
    /// ranking rather than null.
    /// </summary>
    public RefRanking GetRefRankingByPoint(int point)
    {
        for (var i = 0; i < refRankingList.Count; i++)
        {
            var refItem = refRankingList[i];
            if (refItem.pointRequired > point)
            {
                  if (i == 0)
                  {
                      return refItem;
                  }
                  else
                  {
                      return refRankingList[i - 1];
                  }
            }
        }

        // Reached when no threshold exceeds point, e.g. 300 with the thresholds above, giving the
        // top ranking; an empty list makes this index -1 and throws.
        return refRankingList[refRankingList.Count - 1];

    }

    /// <summary>
    /// Returns the ranking after the one with this id. The loop stops one short of the end, so with
    /// three rankings the last id finds no match and the last ranking itself is returned; an
    /// unknown id also returns the last ranking, with nothing logged.
    /// </summary>
    public RefRanking GetNextRefRankingById(string aRefId)
    {
        for (var i = 0; i < refRankingList.Count - 1; i++)
        {
            if (refRankingList[i].GetId() == aRefId)
            {
                return refRankingList[i + 1];
            }
        }
       
        return refRankingList[refRankingList.Count - 1];
    }
    
    #endregion

    #region RefAchievement

    public void SetRefAchievementList(List<RefAchievement> aRefList)
    {
        refAchievementList = aRefList;
        refAchievementList.Sort();
    }
    
    public List<RefAchievement> GetRefAchievementList()
    {
        return refAchievementList;
    }
    
    public RefAchievement GetRefAchievementById(string aRefId)
    {
        foreach (RefAchievement refItem in refAchievementList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefAchievementId Not Found:" + aRefId);
        return null;
    }
    
    

    #endregion

    #region RefGameConstant

    public void SetRefGameConstantList(List<RefGameConstant> aRefList)
    {
        refConstantDict.Clear();
        foreach (RefGameConstant row in aRefList) { 
            refConstantDict.Add(row.lookUpKey,row);
        }
    }

    /// <summary>
    /// Returns 0 for a missing key after logging, so without the log a caller cannot tell a missing
    /// constant from one whose value is 0.
    /// </summary>
    public float GetRefGameConstantById(string aRefId)
    {
        if (refConstantDict.TryGetValue(aRefId, out var item))
        {
            return item.value;
        }
        Debug.LogError("RefGameConstantId Not Found:" + aRefId);
        
        return 0;
    }


    #endregion
    
    #region RefReward

    public void SetRefRewardList(List<RefReward> aRefList)
    {
        refRewardList = aRefList;
    }
    
    public List<RefReward> GetRefRewardList()
    {
        return refRewardList;
    }
    
    public RefReward GetRefRewardById(string aRefId)
    {
        foreach (RefReward refItem in refRewardList) {
            if (refItem.GetId() == aRefId)
            {
                return refItem;
            }
        }
        Debug.LogError("RefRewardId Not Found:" + aRefId);
        return null;
    }

    #endregion
    /// <summary>
    /// Coroutine that fills every table; Get calls return loaded data only after it ends. The
    /// loading operation is reset and given its total up front, and each processed table adds one
    /// finished step.
    /// </summary>
    public IEnumerator LoadDataCo(LoadingOpration operation)
    {
        operation.Clear();
        operation.desription = "Loading Database";
        operation.AddTotal(18);
        Clear();
        
        Dictionary<string,TextAsset> loadedData = new Dictionary<string, TextAsset>();

        // The per-asset callback fills loadedData keyed by asset name, so each table's CSV must
        // carry the name ProcessRefData looks up; two assets with the same name make Add throw.
        AsyncOperationHandle<IList<TextAsset>> operationHandle = Addressables.LoadAssetsAsync<TextAsset>("Data", text =>
        {
            loadedData.Add(text.name,text);
        });
        // Yielding the handle suspends until every asset is loaded, so the dictionary is complete
        // before parsing starts.
        yield return operationHandle;
        
        
        // Tables are parsed one after another, each waiting for the previous one to report back.
        yield return ProcessRefData<RefStory>(loadedData, SetRefStoryList, operation);
        yield return ProcessRefData<RefEnding>(loadedData, SetRefEndingList, operation);
        yield return ProcessRefData<RefCutscene>(loadedData, SetRefCutsceneList, operation);
        yield return ProcessRefData<RefChapter>(loadedData, SetRefChapterList, operation);
        yield return ProcessRefData<RefItem>(loadedData, SetRefItemList,operation);
        yield return ProcessRefData<RefTool>(loadedData, SetRefToolList,operation);
        yield return ProcessRefData<RefText>(loadedData, SetRefTextList,operation);
        yield return ProcessRefData<RefCustomer>(loadedData, SetRefCustomerList,operation);
        yield return ProcessRefData<RefLevel>(loadedData, SetRefLevelList,operation);
        yield return ProcessRefData<RefGameConstant>(loadedData, SetRefGameConstantList,operation);
        yield return ProcessRefData<RefEvent>(loadedData, SetRefEventList,operation);
        yield return ProcessRefData<RefGesture>(loadedData, SetRefGestureList,operation);
        // Second pass over the text table: the RefInGameText asset is read into RefText rows and
        // merged into the same dictionary as the RefText file.
        yield return ProcessRefData<RefText>(loadedData, SetRefTextList,operation, "RefInGameText");
        yield return ProcessRefData<RefAchievement>(loadedData, SetRefAchievementList,operation);

        yield return ProcessRefData<RefNewsPaper>(loadedData, SetRefNewsPaperList, operation);
        yield return ProcessRefData<RefRanking>(loadedData, SetRefRankingList, operation);
        yield return ProcessRefData<RefTutorial>(loadedData, SetRefTutorialList, operation);
        yield return ProcessRefData<RefReward>(loadedData, SetRefRewardList, operation);
        
        Debug.Log("Game Data Loaded");
        
    }
    
    /// <summary>
    /// Parses one CSV into rows of T and hands them to handle. Without overwriteFile the asset is
    /// found by typeof(T).ToString(), the type's full name, so a RefStory type outside any
    /// namespace reads the asset named RefStory; a missing name throws KeyNotFoundException.
    /// </summary>
    private IEnumerator ProcessRefData<T>(Dictionary<string, TextAsset> data, Action<List<T>> handle, LoadingOpration opration, string overwriteFile = "") where T: RawData
    {
        bool finished = false;
        TextAsset dataText;
        if (string.IsNullOrEmpty(overwriteFile))
        {
            dataText = data[typeof(T).ToString()];
        }
        else
        {
            dataText = data[overwriteFile];
        }
        Debug.Log(typeof(T));
        // The parsed records reach this callback, which turns them into a list for the Set method
        // and raises finished.
        CsvReader.ProcessCsvRecords<T>(dataText, records =>{
            handle?.Invoke(records.ToList());
            finished = true;
        });
        // Waits one frame per pass until the callback has run; if it is never invoked the
        // coroutine never ends and progress stops here.
        while (!finished)
        {
            yield return null;
        }
        
        // Counts this table as done in the shared progress only after its Set method has run.
        opration.AddFinished(1);
    }
    
}
