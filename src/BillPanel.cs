/*
 * Shows the end-of-level bill: a title with the level's place in the chapter, the player's current
 * coins, the level goal as a deduction, and one row for each item record of the current level.
 * OnOpened reads the current chapter and level from the player data and fills the fixed rows.
 * SetPanelDisplay then spawns the item rows asynchronously under content. The callback passed on
 * open runs when the player closes the panel. OnClosed restores the music switched on open and
 * refreshes the coin HUD.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
public class BillPanel : UIPanel
{
    public TextMeshProUGUI title;
    public AssetReference billObj;
    public Transform content;
    public Color negativeColor;
    public Color positiveColor;
    public UIObject levelGoal;
    public UIObject coinRemain;
    private bool canClose;
    private bool skip;
    private System.Action onClose;
    private RefLevel currentLevel;
    private RefChapter currentChapter;

    protected override Vector3 showPos
    {
        get
        {
            return new Vector3(0,-82);
        }
    }

    public override void PanelAwake(){

    }

    protected override void OnOpened(params object[] param)
    {
        
        // The first open parameter is the callback to run after closing. It may be null, since it
        // is only invoked with ?.
        onClose = (System.Action)param.GetValue(0);
        canClose = true;
        skip = true;

        AudioManager.Instance.PlaySoundEffect(SFXType.Billing);
        AudioManager.Instance.SwitchBackgroundMusic( BGMType.Billing_bgm, false, false);

        // Rows from an earlier opening are destroyed before new ones are spawned.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }

        AudioManager.Instance.PlaySoundEffect(SFXType.Book_News_flipping);
        int levelIndex= PlayerData.Instance.GetCurrentLevelIndex();
        currentChapter = GameData.Instance.GetRefChapterById(PlayerData.Instance.GetCurrentChapterRefId());
        currentLevel = GameData.Instance.GetRefLevelByIndexAndSet(levelIndex, currentChapter.levelSet);
        // The format argument is, for example, "3/10" for level index 3 of a ten-level chapter.
        title.text = string.Format(LocalizationManager.GetLocalizedText("billPanel10001"),levelIndex+"/"+currentChapter.totalLevel);
       
        TextMeshProUGUI entryName = coinRemain.TryGetComponent<TextMeshProUGUI>("entryName");
        TextMeshProUGUI entryValue = coinRemain.TryGetComponent<TextMeshProUGUI>("entryValue");

        var currentCoin = PlayerData.Instance.GetCurrentCoinAmount();
        // Only a positive amount gets a plus sign and the positive colour. Zero shows as "0" and a
        // negative amount keeps its own minus sign, both in the negative colour.
        var sign = currentCoin > 0 ? "+" : "";

        entryName.text = LocalizationManager.GetLocalizedText("billPanel10002");
        entryValue.color = currentCoin > 0 ? positiveColor : negativeColor;
        entryValue.text = sign + currentCoin;

        entryName = levelGoal.TryGetComponent<TextMeshProUGUI>("entryName");
        entryValue = levelGoal.TryGetComponent<TextMeshProUGUI>("entryValue");
        entryName.text = LocalizationManager.GetLocalizedText("billPanel10006");
        entryValue.color = negativeColor;
        // The goal is always shown as a deduction, in the negative colour.
        entryValue.text = "-" + currentLevel.levelGoal;

        SetPanelDisplay();
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        AudioManager.Instance.PlaySoundEffect(SFXType.Book_News_flipping);
        AudioManager.Instance.RevertLastBackgroundMusic();
        UIManager.RefreshHud<CoinHud>(false);

    }


    /// <summary>
    /// Skips the close animation and goes straight to the end-of-animation handling.
    /// </summary>
    public override void ClosePanel()
    {
        AfterClosePanelAnimEnd();
    }

    public override void ProcessClick(string clickName)
    {
        if (animating)
        {
            return;
        }
        // SKIP and CLOSE both close the panel and run the callback while canClose is set.
        // Otherwise SKIP only sets skip.
        if(clickName == "SKIP"){
            if(canClose){
                UIManager.ClosePanel<BillPanel>();
                onClose?.Invoke();
            }else{
                skip = true;
            }
            
        }else if(clickName == "CLOSE"){
            if (canClose)
            {
                UIManager.ClosePanel<BillPanel>();
                onClose?.Invoke();
            }
            
        }
    }

   

    private void SetPanelDisplay(){
        List<ItemRecord> currentLevelRecords = PlayerData.Instance.GetItemRecordByLevel(currentLevel.levelIndex);
        foreach(var record in currentLevelRecords){
            // Each row is filled in its completion callback, so it appears once its instance has
            // loaded, and record is captured per iteration. A successful record shows "+price" in
            // the positive colour and a failed one "-price" in the negative colour.
            Addressables.InstantiateAsync(billObj, content, false, true).Completed += op => {
                RefItem refItem = GameData.Instance.GetRefItemById(record.itemRefId);
                UIObject entry = op.Result.GetComponent<UIObject>();
                TextMeshProUGUI entryName = entry.TryGetComponent<TextMeshProUGUI>("entryName");
                TextMeshProUGUI entryValue = entry.TryGetComponent<TextMeshProUGUI>("entryValue");
                var sign = record.success ? "+" : "-";
                entryName.text = LocalizationManager.GetLocalizedText(refItem.itemName);
                entryValue.color = record.success ? positiveColor : negativeColor;
                entryValue.text = sign + record.price;

            };
        }
    }
}
