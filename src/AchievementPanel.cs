/*
 * Builds the achievement screen each time it opens: OnOpened resets the scroll view, clears
 * previously spawned rows and calls SetupPanel. SetupPanel fills the rank header from the player's
 * rank points and spawns one row per achievement definition. Rank icons, row prefabs and
 * achievement icons are all loaded through Addressables, so each piece of UI is filled in its own
 * completion callback, possibly frames after SetupPanel returns. Closing goes through
 * ProcessClick, which ignores input while the panel is animating.
 */
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class AchievementPanel : UIPanel
{
    public TextMeshProUGUI panelTitle;
    public AssetReference achivObjAsset;
    public Transform achvListRoot;
    public TextMeshProUGUI rankingTitle;
    public TextMeshProUGUI rankingPoint;
    public Image rankingPointFill;
    public Image rankIcon;
    public ScrollRect scrollRect;

    protected override Vector3 showPos => new Vector3(0, -80);
    protected override void OnClosed()
    {
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Book_News_flipping);
    }

    protected override void OnOpened(params object[] param)
    {
        // A normalized vertical position of 1 is the top of the scroll content, so every opening
        // starts at the first achievement.
        scrollRect.verticalNormalizedPosition = 1;
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Book_News_flipping);
        // Old rows are destroyed before rebuilding so reopening does not duplicate the list; Unity
        // defers Destroy until the end of the frame, so destroying children does not disturb this
        // iteration.
        foreach (Transform child in achvListRoot)
        {
            Destroy(child.gameObject);
        }

        SetupPanel();
    }

    public override void ProcessClick(string clickName)
    {
        // Clicks arriving during the open or close animation are dropped.
        if (animating)
        {
            return;
        }
        
        if (clickName == "CLOSE")
        {
            UIManager.ClosePanel<AchievementPanel>();
        }
    }

    void SetupPanel()
    {
        // 랭크 정보 업데이트
        int rankPoint = MonoSingleton<PlayerData>.Instance.GetPlayerRankPoint();
        RefRanking curRank = MonoSingleton<GameData>.Instance.GetRefRankingByPoint(rankPoint);
        
        rankingTitle.text = LocalizationManager.GetLocalizedText(curRank.rankingName);
        
        Addressables.LoadAssetAsync<Sprite>($"RankSprite/{curRank.rankingIcon}.png").Completed += op =>
        {
            rankIcon.sprite = op.Result;
        };
        
        RefRanking nextRank = MonoSingleton<GameData>.Instance.GetNextRefRankingById(curRank.GetId());

        // When the next rank returned is the current one, the player is treated as having no
        // further rank: the bar is full and a fixed localized text replaces the point counter.
        if (nextRank == curRank)
        {
            rankingPointFill.fillAmount = 1;
            rankingPoint.text = LocalizationManager.GetLocalizedText("achievementPanel10002");
        }
        else
        {
            // Progress is measured within the current rank band: with 100 required for the current
            // rank, 250 for the next and 160 points, the fill is 60 / 150 = 0.4 and the text reads
            // "60 / 150". The float cast keeps the division from truncating to 0.
            rankingPointFill.fillAmount = (rankPoint - curRank.pointRequired) / (float)(nextRank.pointRequired - curRank.pointRequired);
            rankingPoint.text = $"{rankPoint - curRank.pointRequired} / {nextRank.pointRequired - curRank.pointRequired}";
        }
        
        panelTitle.text = LocalizationManager.GetLocalizedText("achievementPanel10001");
        foreach (RefAchievement aRefData in MonoSingleton<GameData>.Instance.GetRefAchievementList())
        {
            // Each row's callback captures its own aRefData, since foreach declares a fresh
            // variable per iteration.
            achivObjAsset.InstantiateAsync(achvListRoot.transform).Completed += op =>
            {
                UIObject obj = op.Result.GetComponent<UIObject>();
                TextMeshProUGUI titleTmp = obj.TryGetComponent<TextMeshProUGUI>("achvTitle");
                TextMeshProUGUI descTmp = obj.TryGetComponent<TextMeshProUGUI>("achvDesc");
                TextMeshProUGUI perTmp = obj.TryGetComponent<TextMeshProUGUI>("achvPerText");
                Image achvIcon =  obj.TryGetComponent<Image>("achvIcon");
                Image progressBar = obj.TryGetComponent<Image>("achvPerImg");

                titleTmp.text = LocalizationManager.GetLocalizedText(aRefData.achievementName);
                descTmp.text = AchievementManager.ParseAchievementDesc(aRefData);
                Addressables.LoadAssetAsync<Sprite>($"AchvSprite/{aRefData.achievementIcon}.png").Completed += op2 =>
                {
                    achvIcon.sprite = op2.Result;
                };
                
                float percentage = AchievementManager.GetAchievementCompletePercentage(aRefData);
                progressBar.fillAmount = percentage;
                // The percentage is floored, not rounded: 0.876 shows as 87%.
                perTmp.text = $"{Mathf.FloorToInt(percentage * 100f)}%";
            };
        }
    }
}
