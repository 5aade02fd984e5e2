/*
 * Shows a grid of every item, each unlocked once the player has repaired it at least once, with a
 * chapter filter and a detail card for unlocked items. On open, MakeFilter builds the dropdown and
 * SpawnItems loads every sprite under the "Item" label, then instantiates one cell per item. Each
 * cell is stored by item id and subscribes to the filter event. Picking a filter broadcasts the
 * chosen chapter id to every cell, and clicking a cell sends "OPEN_DESC@id" back through
 * ProcessClick. Closing releases the cells and clears the map and subscriptions, so the next open
 * starts fresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using TMPro;
public class CollectionPanel : UIPanel
{
    public TMP_Dropdown filter;
    public Transform content;
    public AssetReference itemObject;
    public GameObject descBg;
    public Image descItemImg;
    public TextMeshProUGUI descItemTitle;
    public TextMeshProUGUI descItemFixCount;
    public TextMeshProUGUI descItemDamageCount;
    public TextMeshProUGUI descProgressText;
    public Image progressFill;
    /// <summary>
    /// Kept parallel to the dropdown options: entry 0 is defaultOption, then chapter ids in the
    /// order GameData returns them, so filter.value indexes straight into this list.
    /// </summary>
    List<string> filterData = new List<string>();
    
    /// <summary>
    /// Keyed by item id; Add throws on a repeated id, which is why the map is cleared on close
    /// before a reopen spawns the cells again.
    /// </summary>
    Dictionary<string, CellObj> itemObjs = new Dictionary<string, CellObj>();
    /// <summary>
    /// Every spawned cell adds its handler here, and OnClosed sets the event to null so handlers
    /// from closed cells do not pile up.
    /// </summary>
    private event Action<string> onFilterChanged;
    public override void ProcessClick(string clickName)
    {
        if (clickName == "CLOSE")
        {
            UIManager.ClosePanel<CollectionPanel>();
        }else if (clickName == "SELECTED_FILTER")
        {
            onFilterChanged?.Invoke(filterData[filter.value]);
        }else if (clickName == "CLOSE_DESC")
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
            descBg.SetActive(false);
        }else if (clickName.Contains("OPEN_DESC"))
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
            // The id is the text after the first '@', so "OPEN_DESC@abc" gives "abc".
            var itemId = clickName.Split('@')[1];
            var info = MonoSingleton<GameData>.Instance.GetRefItemById(itemId);
            var cell = itemObjs[itemId];
            descItemTitle.text = LocalizationManager.GetLocalizedText(info.itemName);
            descItemFixCount.text = String.Format(LocalizationManager
                    .GetLocalizedText("collectionPanel10003"),
                MonoSingleton<PlayerData>.Instance.GetItemRepairedCountRecord(itemId).ToString());
            descItemDamageCount.text = String.Format(LocalizationManager
                    .GetLocalizedText("collectionPanel10004"),
                MonoSingleton<PlayerData>.Instance.GetItemDamagedCountRecord(itemId).ToString());
            // Child 0 of a cell holds the repaired sprite set in SpawnItems, so the card reuses it
            // without loading anything.
            descItemImg.sprite = cell.itemObj.transform.GetChild(0).GetComponent<Image>().sprite;
            AdjustImageScale(descItemImg,descItemImg.transform.parent.GetComponent<RectTransform>());
            descBg.SetActive(true);

        }
    }

    protected override void OnOpened(params object[] param)
    {
        base.OnOpened(param);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
        MakeFilter();
        StartCoroutine(SpawnItems());
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
        
        // Cells made by Addressables are released; if ReleaseInstance returns false the object was
        // not made that way, so it is destroyed directly.
        foreach (Transform child in content)
        {
            if (!Addressables.ReleaseInstance(child.gameObject))
            {
                Destroy(child.gameObject);
            }
        }
        itemObjs.Clear();
        onFilterChanged = null;
        System.GC.Collect();
    }
    void MakeFilter()
    {
        filterData.Clear();
        // The sentinel goes first so that dropdown index 0 shows every item.
        filterData.Add(defaultOption);
        foreach (var chapter in MonoSingleton<GameData>.Instance.GetRefChapterList())
        {
            filterData.Add(chapter.GetId());
        }
        List<string> displayNames = new List<string>();
        foreach (var filterValue in filterData)
        {
            if (filterValue == defaultOption)
            {
                displayNames.Add(LocalizationManager.GetLocalizedText("collectionPanel10002"));
            }
            else
            {
                var refData = MonoSingleton<GameData>.Instance.GetRefChapterById(filterValue);
                displayNames.Add(LocalizationManager.GetLocalizedText(refData.chapterName));
            }
        }
        // Old options are cleared first, otherwise each reopen would append a second copy of the
        // chapter list.
        filter.ClearOptions();
        filter.AddOptions(displayNames);
    }
    IEnumerator SpawnItems()
    {
        Dictionary<string,Sprite> assetName2SpriteMapping = new Dictionary<string, Sprite>();
        // Waits until every asset labelled "Item" has loaded; the callback runs once per asset and
        // maps its name to its repaired sprite, and Add throws if two assets share a name.
        yield return Addressables.LoadAssetsAsync<GameObject>("Item", (go) =>
        {
            //Gather Item of Name to Sprite mapping
            assetName2SpriteMapping.Add(go.name, go.GetComponent<ItemAsset>().repaired);
        });
        var itemList = MonoSingleton<GameData>.Instance.GetRefItemList();
        foreach (var item in itemList)
        {
            // The instantiation is not awaited, so every cell is requested at once, the callbacks
            // run later, and the progress lines after the loop run before any cell exists.
            Addressables.InstantiateAsync(itemObject, content).Completed += (op) =>
            {
           
                CellObj cell = new CellObj();
                cell.itemObj = op.Result;
                cell.refItem = item.Value;
                itemObjs.Add(item.Value.GetId(),cell);
                onFilterChanged += cell.OnFilterChanged;
                var button = op.Result.GetComponent<Button>();
                var img = op.Result.transform.GetChild(0)
                    .GetComponent<Image>();
                var block = op.Result.transform.GetChild(1);
                var bg = op.Result.GetComponent<Image>();
                // Unlocked means repaired at least once; a locked cell hides its sprite, disables
                // its button and shows child 1 as a cover.
                var unlocked = MonoSingleton<PlayerData>.Instance.GetItemRepairedCountRecord(item.Key) > 0;
             
                // itemImg must match the name of a loaded "Item" asset, or this lookup throws.
                img.sprite = assetName2SpriteMapping[item.Value.itemImg];
                img.enabled = unlocked;
                button.interactable = unlocked;
                button.onClick.AddListener(() =>
                {
                    ProcessClick("OPEN_DESC@" + item.Value.GetId());
                });
                block.gameObject.SetActive(!unlocked);
                AdjustImageScale(img, bg.rectTransform);
            };
        }

        // Share of repaired items, rounded up for the text: 13 repaired of 40 gives 0.325, a fill
        // of 0.325 and "33".
        var progress = (float)MonoSingleton<PlayerData>.Instance.GetTotalRepairedItemCount() / itemList.Count;
        progressFill.fillAmount = progress;
        descProgressText.text =
            String.Format(LocalizationManager.GetLocalizedText("collectionPanel10005"), Mathf.CeilToInt(progress * 100).ToString());
    }

     /// <summary>
     /// Keeps the sprite's aspect ratio by shrinking one axis of the parent size. A wide 200x100
     /// sprite in a 100x100 frame takes the Height branch and becomes 100x50; a tall 100x200 sprite
     /// takes the Width branch and becomes 50x100; a square sprite keeps the frame size.
     /// </summary>
     void AdjustImageScale(Image target, RectTransform parent)
    {
        var size = target.sprite.bounds.size;
        
        AdjustMode adjustMode = size.x > size.y ? AdjustMode.Height : AdjustMode.Width;
       
        var uiSizeToChange = parent.rect.size;
        
        uiSizeToChange.x *= adjustMode == AdjustMode.Width ?  size.x / size.y : 1;
        uiSizeToChange.y *= adjustMode == AdjustMode.Height ?  size.y / size.x : 1;
        
        target.rectTransform.sizeDelta = uiSizeToChange;
    }

    
    /// <summary>
    /// Pairs one spawned cell with its item data so that it can show or hide itself when the filter
    /// changes.
    /// </summary>
    class CellObj
    {
        public RefItem refItem;
        public GameObject itemObj;

        /// <summary>
        /// The sentinel shows every cell; any other value shows only cells whose item's inChapterId
        /// equals that chapter id.
        /// </summary>
        public void OnFilterChanged(string newFilter)
        {
            if (newFilter == defaultOption)
            {
                itemObj.SetActive(true);
                return;
            }
            itemObj.SetActive(newFilter == refItem.inChapterId);
        }
    }

    enum AdjustMode
    {
        Width = 0,
        Height,
    }
    /// <summary>
    /// Sentinel for "all chapters"; it is static so the nested CellObj can compare against it.
    /// </summary>
    protected static string defaultOption = "DEFAULT";
}
