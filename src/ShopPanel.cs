/*
 * Tool shop that lists every tool, lets the player buy tools with coins, equip and unequip them,
 * and pays coins for rewarded ads. OnOpened rebuilds the list on every open: it destroys the old
 * entries and asynchronously instantiates one Addressables prefab per tool. Each completion fills
 * its entry, wires the entry's buttons to ProcessClick with an action string carrying the tool id,
 * and records a ToolSlot. Purchases and equip changes go through PlayerData and ToolManager, after
 * which UpdateToolObjView refreshes every recorded slot and the HUDs. An AD click opens a popup
 * that calls OnWatchAdPopupConfirm by name, and the Unity Ads finish callback pays the reward.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ShopPanel : UIPanel, IUnityAdsListener
{
    public AssetReference itemObject;
    public Transform itemSpawnRoot;
    public ScrollRect scrollRect;

    private List<ToolSlot> currentUIList = new List<ToolSlot>();

    /// <summary>
    /// Holds the parts of one spawned entry that change after a purchase or an equip, so they can
    /// be refreshed without rebuilding the list.
    /// </summary>
    class ToolSlot
    {
        public RefTool toolData;
        public TextMeshProUGUI toolQty;
        public Button equipBtn;
        public Button unqeuipBtn;
    }

    private bool isAdReady;

    /// <summary>
    /// Registers this panel for Unity Ads callbacks and starts the ads service; the callbacks in
    /// the AD region depend on this registration.
    /// </summary>
    public override void PanelAwake()
    {
        Advertisement.AddListener(this);
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
    }

    protected override void OnOpened(params object[] param)
    {
        scrollRect.verticalNormalizedPosition = 1;

        currentUIList.Clear();

        foreach (Transform child in itemSpawnRoot)
        {
            Destroy(child.gameObject);
        }

        foreach (RefTool refTool in MonoSingleton<GameData>.Instance.GetRefToolList())
        {
            // Entries load asynchronously, so slots are added, and children appear, in the order
            // the loads complete, and an entry is left out of UpdateToolObjView until its load
            // completes.
            itemObject.InstantiateAsync(itemSpawnRoot, false).Completed += op =>
            {
                UIObject itemGO = op.Result.GetComponent<UIObject>();

                // The prefab's UIObject must expose its parts under these keys, spelled exactly as
                // written here, including "equipe" and "unequipe".
                TextMeshProUGUI toolPriceTxt = itemGO.TryGetComponent<TextMeshProUGUI>("price");
                Image toolImg = itemGO.TryGetComponent<Image>("img");
                TextMeshProUGUI toolDescTxt = itemGO.TryGetComponent<TextMeshProUGUI>("desc");
                TextMeshProUGUI toolNameTxt = itemGO.TryGetComponent<TextMeshProUGUI>("name");
                Button buyBtn = itemGO.TryGetComponent<Button>("buy");
                Button equipBtn = itemGO.TryGetComponent<Button>("equipe");
                Button unqeuipBtn = itemGO.TryGetComponent<Button>("unequipe");
                TextMeshProUGUI toolQtyTxt = itemGO.TryGetComponent<TextMeshProUGUI>("qty");
                TextMeshProUGUI lockedTxt = itemGO.TryGetComponent<TextMeshProUGUI>("locked");
                
                // The sprite address is "ToolSprite/" followed by assetName and ".png", and the
                // image is set whenever that load finishes.
                Addressables.LoadAssetAsync<Sprite>("ToolSprite/" + refTool.assetName + ".png").Completed += op2 =>
                {
                    toolImg.sprite = op2.Result;
                };

                toolPriceTxt.text = "" + refTool.price;
                toolNameTxt.text = $"[{LocalizationManager.GetLocalizedText(refTool.toolName)}]";
                toolDescTxt.text = LocalizationManager.GetLocalizedText(refTool.toolDesc);
                toolQtyTxt.text = MonoSingleton<PlayerData>.Instance.GetToolQuantityById(refTool.GetId()) + "";

                // Each button sends an action string such as "BUY_" followed by the id;
                // ProcessClick takes the id as the second '_'-separated part, so tool ids must not
                // contain '_'.
                equipBtn.onClick.AddListener(() => { ProcessClick($"EQUIPETOOL_{refTool.GetId()}"); });
                unqeuipBtn.onClick.AddListener(() => { ProcessClick($"REMOVETOOL_{refTool.GetId()}"); });
                buyBtn.onClick.AddListener(() => { ProcessClick($"BUY_{refTool.GetId()}"); });

                if (MonoSingleton<PlayerData>.Instance.IsToolEquipped(refTool.GetId()))
                {
                    equipBtn.gameObject.SetActive(false);
                    unqeuipBtn.gameObject.SetActive(true);
                }
                else
                {
                    equipBtn.gameObject.SetActive(true);
                    unqeuipBtn.gameObject.SetActive(false);
                    // An unequipped tool can be equipped only when the player owns at least one.
                    equipBtn.interactable = MonoSingleton<PlayerData>.Instance.GetToolQuantityById(refTool.GetId()) >
                                            0;
                }

                // A locked tool shows an overlay, the parent of the lock text, naming the rank
                // that rankRequired points to.
                if (!UnlockManager.IsToolUnlocked(refTool.GetId()))
                {
                    RefRanking ranking = MonoSingleton<GameData>.Instance.GetRefRankingByLevel(refTool.rankRequired);
                    lockedTxt.transform.parent.gameObject.SetActive(true);
                    lockedTxt.text =
                        string.Format(LocalizationManager.GetLocalizedText("shopPanel10003"),
                            LocalizationManager.GetLocalizedText(ranking.rankingName));
                }

                ToolSlot slot = new ToolSlot();
                slot.toolData = refTool;
                slot.toolQty = toolQtyTxt;
                slot.equipBtn = equipBtn;
                slot.unqeuipBtn = unqeuipBtn;
                currentUIList.Add(slot);
            };
        }
    }

    public override void ProcessClick(string clickName)
    {
        // Clicks are ignored while the inherited animating flag is set.
        if (animating)
        {
            return;
        }

        if (clickName == "AD")
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);

            // Under the AD_WATCH_LIMIT constant the popup gets a confirm method name and an empty
            // cancel name, so it shows confirm and cancel; at the limit both names are empty and
            // it shows only OK.
            if (MonoSingleton<PlayerData>.Instance.GetCurrentAdWatched() <
                (int)MonoSingleton<GameData>.Instance.GetRefGameConstantById("AD_WATCH_LIMIT"))
            {
                int adCoinReward =
                    (int)MonoSingleton<GameData>.Instance.GetRefGameConstantById("AD_REWARD");

                UIManager.OpenPanel<GeneralPopupPanel>(this, "",
                    string.Format(LocalizationManager.GetLocalizedText("notification10004"),
                        adCoinReward.ToString()), "OnWatchAdPopupConfirm", "");
            }
            else
            {
                UIManager.OpenPanel<GeneralPopupPanel>(this, "",
                    LocalizationManager.GetLocalizedText("notification10006"), "", "");
            }
        }
        else if (clickName == "CLOSE")
        {
            UIManager.ClosePanel<ShopPanel>();
        }
        else if (clickName.Contains("EQUIPETOOL"))
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
            ToolManager.TryEquipTool(clickName.Split('_')[1]);

            UpdateToolObjView();
        }
        else if (clickName.Contains("REMOVETOOL"))
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
            ToolManager.TryUnEquipTool(clickName.Split('_')[1]);

            UpdateToolObjView();
        }
        else if (clickName.Contains("BUY"))
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
            string refId = clickName.Split('_')[1];

            RefTool refTool = MonoSingleton<GameData>.Instance.GetRefToolById(refId);

            // A tool already at maxQty cannot be bought: a message popup is shown and no coins are
            // spent.
            if (MonoSingleton<PlayerData>.Instance.GetToolQuantityById(refId) >= refTool.maxQty)
            {
                UIManager.OpenPanel<GeneralPopupPanel>(this, "",
                    LocalizationManager.GetLocalizedText("shopPanel10004"), "", "");
                return;
            }

            // The tool is added only if TrySpendCurrentCoin succeeds; otherwise the
            // not-enough-coins message is shown.
            if (MonoSingleton<PlayerData>.Instance.TrySpendCurrentCoin(refTool.price))
            {
                MonoSingleton<PlayerData>.Instance.AddToolQuantity(refId, 1);
                UpdateToolObjView();

                RefChapter currentChapterData = MonoSingleton<GameData>.Instance.GetRefChapterById(
                    MonoSingleton<PlayerData>.Instance.GetCurrentChapterRefId());
                // Purchases count toward the tool-buying achievement only outside tutorial
                // chapters.
                if (currentChapterData != null && !currentChapterData.isTutorial)
                {
                    AchievementManager.TryUnlockAchievement(RefAchievement.Set.TOTAL_BUY_TOOL_COUNT, 1);
                }
            }
            else
            {
                UIManager.OpenPanel<GeneralPopupPanel>(this, "",
                    LocalizationManager.GetLocalizedText("shopPanel10002"), "", "");
            }
        }
    }

    /// <summary>
    /// Refreshes the tool and coin HUDs, then re-reads the quantity and equip state of every slot,
    /// using the same button rules as OnOpened.
    /// </summary>
    private void UpdateToolObjView()
    {
        UIManager.RefreshHud<ToolHUD>();
        UIManager.RefreshHud<CoinHud>(false);
        foreach (ToolSlot slot in currentUIList)
        {
            slot.toolQty.text = MonoSingleton<PlayerData>.Instance.GetToolQuantityById(slot.toolData.GetId()) + "";

            if (MonoSingleton<PlayerData>.Instance.IsToolEquipped(slot.toolData.GetId()))
            {
                slot.equipBtn.gameObject.SetActive(false);
                slot.unqeuipBtn.gameObject.SetActive(true);
            }
            else
            {
                slot.equipBtn.gameObject.SetActive(true);
                slot.unqeuipBtn.gameObject.SetActive(false);
                slot.equipBtn.interactable =
                    MonoSingleton<PlayerData>.Instance.GetToolQuantityById(slot.toolData.GetId()) > 0;
            }
        }
    }

    private void OnWatchAdPopupConfirm()
    {
        Advertisement.Show("rewardedVideo");
    }

    /// <summary>
    /// A successful watch raises the watched count that the AD limit check reads, adds AD_REWARD
    /// coins and reports the amount in a popup; false does nothing.
    /// </summary>
    private void OnAdsDidWatched(bool success)
    {
        if (success)
        {
            MonoSingleton<PlayerData>.Instance.AddCurrentAdWacthed(1);

            int coinReward = (int)MonoSingleton<GameData>.Instance.GetRefGameConstantById("AD_REWARD");
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Coin_earned);
            MonoSingleton<PlayerData>.Instance.AddCurrentCoinAmount(coinReward);
            UIManager.RefreshHud<CoinHud>(false);

            UIManager.OpenPanel<GeneralPopupPanel>(this, "",
                string.Format(LocalizationManager.GetLocalizedText("notification10005"), coinReward.ToString()), "", "");
        }
    }

    #region AD related

    public void OnUnityAdsDidError(string message)
    {
        // Passes false, so an error pays nothing.
        isAdReady = true;
        OnAdsDidWatched(false);
    }

    public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
    {
        // Only the rewarded video watched to its end pays; a skip, a failure or another placement
        // pays nothing.
        isAdReady = true;
        OnAdsDidWatched(placementId == "rewardedVideo" && showResult == ShowResult.Finished);
    }

    public void OnUnityAdsDidStart(string placementId)
    {
        isAdReady = false;
    }

    public void OnUnityAdsReady(string placementId)
    {
        isAdReady = true;
    }

    #endregion
}
