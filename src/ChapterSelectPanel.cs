/*
 * Lists every chapter as a card showing how many of its endings the player has completed. From a
 * card, the player can open that chapter's ending progress, or pick an unlocked chapter after
 * confirming in a popup. On open, SetupData groups all endings by the chapters whose main or side
 * stories contain them, and SetupPanel builds one card per chapter from that grouping. Card
 * buttons route back into ProcessClick with click names that carry the chapter id. The chosen id
 * is handed to the callback given on open, and the journal book stays non-interactive while the
 * panel is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine.AddressableAssets;

public class ChapterSelectPanel : UIPanel
{
    public AssetReference chapterSelectObj;
    public AssetReference chapterProgressObj;
    public TextMeshProUGUI chapterTitle;
    public GameObject chapterSelectRoot;
    public GameObject progressOverlayRoot;
    public GameObject progressGridRoot;
    public Color totalEndingColor;
    /// <summary>
    /// Built on each open and cleared on close. ProcessClick looks up a chapter fetched by id, so
    /// that lookup must find one of the keys added in SetupData.
    /// </summary>
    private Dictionary<RefChapter, List<RefEnding>> chapterEndingMapping;
    private string selectedChapterId;
    private Action<string> onSelectCallback;

    protected override void OnOpened(params object[] param)
    {
        AudioManager.Instance.PlaySoundEffect(SFXType.Book_News_flipping);
        JournalBookView.Instance.SetInteractable(false);
        // The as cast leaves the callback null if the first parameter is not an Action<string>.
        onSelectCallback = param.GetValue(0) as System.Action<string>;
        ClearAll();
        SetupData();
        SetupPanel();

    }

    protected override void OnClosed()
    {
        AudioManager.Instance.PlaySoundEffect(SFXType.Book_News_flipping);
        JournalBookView.Instance.SetInteractable(true);
        chapterEndingMapping = null;
    }


    public override void ProcessClick(string clickName)
    {
        if (animating)
        {
            return;
        }
        // Click names are "PROGRESS_<chapterId>" or "CLICK_<chapterId>". Split('_')[1] takes only
        // the text between the first and second underscore as the id. PROGRESS is tested first.
        if(clickName.Contains("PROGRESS")){
            AudioManager.Instance.PlaySoundEffect(SFXType.Button);
            var chapterRefId = clickName.Split('_')[1];
            var chapter = GameData.Instance.GetRefChapterById(chapterRefId);
            var panelParams = new object[] { chapterEndingMapping[chapter] };
            UIManager.OpenPanel<EndingProgressPanel>(panelParams);
        }else if(clickName.Contains("CLICK")){
            AudioManager.Instance.PlaySoundEffect(SFXType.Book_News_flipping);
            selectedChapterId = clickName.Split('_')[1];
            var chapter = GameData.Instance.GetRefChapterById(selectedChapterId);
            // The popup receives this panel, a title, a message naming the chosen chapter, and the
            // names of the methods to call on confirm and on cancel. The chosen id waits in
            // selectedChapterId until confirm.
            var popupParams = new object[]{
                this, 
                LocalizationManager.GetLocalizedText("notification10007"),
                string.Format(LocalizationManager.GetLocalizedText("notification10001"),LocalizationManager.GetLocalizedText(chapter.chapterName)),
                "OnPopupConfirm", 
                "OnPopupCancel"
            };
            UIManager.OpenPanel<GeneralPopupPanel>(popupParams);
        }else if(clickName == "CLOSE"){
            AudioManager.Instance.PlaySoundEffect(SFXType.Button);
            UIManager.ClosePanel<ChapterSelectPanel>();
        }
    }

    private void ClearAll(){
        foreach(Transform child in chapterSelectRoot.transform){
            Destroy(child.gameObject);
        }
    }

    private void SetupData(){
        // Dictionary.Add throws if the chapter list holds the same chapter twice.
        chapterEndingMapping = new Dictionary<RefChapter, List<RefEnding>>(); 
        foreach (var chapter in GameData.Instance.GetRefChapterList()){
            chapterEndingMapping.Add(chapter, new List<RefEnding>());
            // An ending belongs to a chapter when its story id is the chapter's main story or one
            // of its side stories. An ending whose story is listed by several chapters is added to
            // each of them.
            List<string> ids = new List<string>();
            ids.Add(chapter.mainStory);
            foreach(var story in chapter.sideStory){
                ids.Add(story);
            }

            foreach (var ending in GameData.Instance.GetRefEndingList())
            {
                if (ids.Contains(ending.inStoryRefId)){
                    chapterEndingMapping[chapter].Add(ending);
                }
            }
        }
        
    }

    private void SetupPanel(){
        chapterTitle.text = LocalizationManager.GetLocalizedText("chapterPanel10001");
        foreach(var chapter in GameData.Instance.GetRefChapterList()){
                // Each card is set up in its completion callback, once its instance has loaded.
                // chapter is captured per iteration, so every card's listeners use that card's own
                // chapter.
                chapterSelectObj.InstantiateAsync(chapterSelectRoot.transform,false).Completed += op =>
            {
                UIObject entry = op.Result.GetComponent<UIObject>();
                Button button = entry.TryGetComponent<Button>("button");
                TextMeshProUGUI chapterName = entry.TryGetComponent<TextMeshProUGUI>("chapterName");
                Button progressBtn = entry.TryGetComponent<Button>("progressBtn");
                TextMeshProUGUI progressTxt = entry.TryGetComponent<TextMeshProUGUI>("progressTxt");
                TextMeshProUGUI progressTitle = entry.TryGetComponent<TextMeshProUGUI>("progressTitle");
                TextMeshProUGUI lockOverlayTxt = entry.TryGetComponent<TextMeshProUGUI>("lockOverlayText");
                Image lockedOverlay = entry.TryGetComponent<Image>("lockedOverlay");
                Image chapterImg = entry.TryGetComponent<Image>("chapterImg");
                Image chapterBgImg = entry.TryGetComponent<Image>("chapterImgBg");
                Image completeMark = entry.TryGetComponent<Image>("completeMark");
                var totalEntry = chapterEndingMapping[chapter].Count;
                var completed = 0;
                foreach (var ending in chapterEndingMapping[chapter])
                {
                    if (PlayerData.Instance.IsEndingCompleted(ending.endingRefId))
                    {
                        completed += 1;
                    }
                }
                chapterName.text = LocalizationManager.GetLocalizedText(chapter.chapterName);
                // A chapter counts as complete only if it has at least one ending and all of them
                // are completed, so 0 / 0 shows no mark.
                completeMark.gameObject.SetActive(completed >= totalEntry && totalEntry != 0);
                progressTitle.text = LocalizationManager.GetLocalizedText("chapterPanel10002");
                progressTxt.text = string.Format("{0} / {1}", completed,totalEntry);
                // Fill is the completed share: 3 of 4 endings gives 0.75. With no endings it is 0,
                // which avoids dividing by zero.
                chapterImg.fillAmount = totalEntry == 0 ? 0f : (float)completed / totalEntry;
                // Both sprites are loaded by address from the chapter's image name, the second
                // with a _bg suffix.
                var spriteHandle = Addressables.LoadAssetAsync<Sprite>(string.Format("ChapterSprite/{0}.png", chapter.chapterImg));
                spriteHandle.Completed += op2 => chapterImg.sprite = op2.Result;
                spriteHandle = Addressables.LoadAssetAsync<Sprite>(string.Format("ChapterSprite/{0}_bg.png", chapter.chapterImg));
                spriteHandle.Completed += op3 => chapterBgImg.sprite = op3.Result;
                var isLocked = !UnlockManager.IsChapterUnlocked(chapter.GetId());
                lockedOverlay.gameObject.SetActive(isLocked);
                Debug.Log(chapter.chapterRefId + ":" + isLocked);
                if(isLocked){
                    // For a chapter unlocked by completing another, checkStr is read as that
                    // chapter's id and its name goes into the lock text. Any other condition shows
                    // a generic message.
                    if(chapter.unlockCondition == ChapterUnlockCondition.COMPLETE_CHAPTER){
                        lockOverlayTxt.text = string.Format(
                            LocalizationManager.GetLocalizedText("chapterPanel10005"),
                            LocalizationManager.GetLocalizedText(GameData.Instance.GetRefChapterById(chapter.checkStr).chapterName)
                            );
                    }else{
                        lockOverlayTxt.text = LocalizationManager.GetLocalizedText("chapterPanel10004");
                    }
                    // Locked cards only get the progress button, so their main button never leads
                    // to the selection popup.
                    progressBtn.onClick.AddListener(() => ProcessClick("PROGRESS_" + chapter.chapterRefId));
                }else{
                    progressBtn.onClick.AddListener(() => ProcessClick("PROGRESS_" + chapter.chapterRefId));
                    button.onClick.AddListener(() => ProcessClick("CLICK_" + chapter.chapterRefId));
                }
                
            };
        }
    }

    /// <summary>
    /// Passes the id picked before the popup to the open callback, then closes this panel.
    /// </summary>
    private void OnPopupConfirm(){
        onSelectCallback.Invoke(selectedChapterId);
        UIManager.ClosePanel<ChapterSelectPanel>();
    }
    private void OnPopupCancel(){

    }
}
