/*
 * Shows the newspaper for the current level and every earlier level of the current story. Each
 * level contributes its story headline plus the headlines of items repaired successfully in the
 * level before it. OnOpened resolves the chapter, level and story from the player data, then
 * requests the levels from the current one down to 1. Only the current level's entries get the
 * flavour text and the new colour. Closing the panel counts as reading the news for the
 * achievement.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
public class NewsPaperPanel : UIPanel
{
    [ReadOnly]
    public Color colorNew;
    [ReadOnly]
    public Color colorOld;
    public ScrollRect scrollRect;
    public Transform content;
    public AssetReference newsObj;
    private RefStory currentStory;
    private RefChapter currentChapter;
    private RefLevel currentLevel;

    protected override Vector3 showPos
    {
        get
        {
            return new Vector3(0, -76);
        }
    }


    public override void ProcessClick(string clickName)
    {
        if (animating)
        {
            return;
        }
        if(clickName == "CLOSE"){
                UIManager.ClosePanel<NewsPaperPanel>();
        }
    }

    protected override void OnClosed()
    {
        AudioManager.Instance.PlaySoundEffect(SFXType.Book_News_flipping);
        AchievementManager.TryUnlockAchievement(RefAchievement.Set.READ_NEWS, 1, "");

    }

    protected override void OnOpened(params object[] param)
    {
        // Resets the scroll to the top, since 1 is the top in a ScrollRect.
        scrollRect.verticalNormalizedPosition = 1f;
        AudioManager.Instance.PlaySoundEffect(SFXType.Book_News_flipping);
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        currentChapter = GameData.Instance.GetRefChapterById(PlayerData.Instance.GetCurrentChapterRefId());
        currentLevel = GameData.Instance.GetRefLevelByIndexAndSet(PlayerData.Instance.GetCurrentLevelIndex(), currentChapter.levelSet);
        var currentStoryRefId = PlayerData.Instance.GetCurrentStoryRefId();
        // With no story id stored, the chapter's main story is used.
        if(string.IsNullOrEmpty(currentStoryRefId)){
            currentStoryRefId = currentChapter.mainStory;
        }
        currentStory = GameData.Instance.GetRefStoryById(currentStoryRefId);
        for(int i = currentLevel.levelIndex; i >= 1; i--) {
            SpawnsNewsByLevel(i, currentLevel.levelIndex == i);
        }

    }

    private void SpawnsNewsByLevel(int levelIndex, bool showFlavor) {
        List<string> allNewsRefIds = new List<string>();
        // storyNews is indexed from zero while levels start at 1, so level 3 reads element 2.
        var newsRefId = currentStory.storyNews[levelIndex-1];
        allNewsRefIds.Add(newsRefId);
        // Level 1 has no earlier level, so it shows only the story headline. Empty and duplicate
        // item headlines are skipped.
        if(levelIndex > 1){
            foreach(ItemRecord record in PlayerData.Instance.GetItemRecordByLevel(levelIndex - 1)){
                if(record.success){
                    var item = GameData.Instance.GetRefItemById(record.itemRefId);
                    if(!string.IsNullOrEmpty(item.itemNews) && !allNewsRefIds.Contains(item.itemNews)){
                        allNewsRefIds.Add(item.itemNews);
                    }
                }
            }
        }
        foreach(var key in allNewsRefIds){
            var refNew = GameData.Instance.GetRefNewsPaperById(key);
            // Each entry is filled in once its instance has loaded. Inside the callback, content
            // is the text component, not the content Transform field.
            newsObj.InstantiateAsync(content,false).Completed += op => {
                UIObject entry = op.Result.GetComponent<UIObject>();
                Image img = op.Result.GetComponent<Image>();
                TextMeshProUGUI header = entry.TryGetComponent<TextMeshProUGUI>("header");
                TextMeshProUGUI content = entry.TryGetComponent<TextMeshProUGUI>("content");
                TextMeshProUGUI flavor = entry.TryGetComponent<TextMeshProUGUI>("flavor");
                header.text = $"[{LocalizationManager.GetLocalizedText(refNew.newsPublisher)}]";
                content.text = LocalizationManager.GetLocalizedText(refNew.newsTitle);
                // Older levels use the old colour and hide the flavour block by deactivating its
                // parent.
                if(showFlavor){
                    flavor.text = LocalizationManager.GetLocalizedText(refNew.newsFlavourText);
                    flavor.GetComponentInParent<Image>().color = (refNew.flavorTextColor.hexToColor());
                    img.color = colorNew;
                }else{
                    img.color = colorOld;
                    flavor.transform.parent.gameObject.SetActive(false);
                }
            };
        }
       
    }

}
