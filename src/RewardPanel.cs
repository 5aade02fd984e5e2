/*
 * Shows up to three reward chests that the player taps open one at a time, revealing each reward's
 * icon and count, and shows a close button once every reward is revealed. OnOpened takes the
 * reward list and a close callback from its parameters, hides the button and resets the chest
 * slots with a pop-in scale animation. Chest clicks arrive as names like "CHEST_1", whose number
 * indexes both the slot list and the reward list. The CLOSE click shuts the panel and then runs
 * the callback.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.AddressableAssets;

public class RewardPanel : UIPanel
{
    public List<UIObject> rewardObjects;
    public Sprite coinSprite;
    public Button button;
    /// <summary>
    /// Number of chest slots set up on open. rewardObjects must hold at least this many entries,
    /// and slots beyond the reward count are hidden.
    /// </summary>
    private int maxReward = 3;
    private List<RefReward> rewards;
    /// <summary>
    /// Counts the chests revealed since the last open. When it reaches the reward count, the close
    /// button is scheduled.
    /// </summary>
    private int openedCount;
    private System.Action onClosed;

    protected override void OnOpened(params object[] param)
    {
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Achievement_unlock_extended);

        // Parameter 0 is the reward list and parameter 1 a callback run after the panel closes.
        // Because of the as casts, a value of the wrong type becomes null.
        rewards = param.GetValue(0) as List<RefReward>;
        onClosed = param.GetValue(1) as System.Action;
        button.GetComponentInChildren<TextMeshProUGUI>().text =
                LocalizationManager.GetLocalizedText("rewardPanel10001");
        // The close button stays hidden until every chest is opened.
        button.gameObject.SetActive(false);
        PrepareRewards();
    }

    public override void ProcessClick(string clickName)
    {
        if (clickName.Contains("CHEST"))
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);

            // The index is the text after the first underscore, so "CHEST_2" gives 2. Indices past
            // the reward count are ignored.
            int index = int.Parse(clickName.Split('_')[1]);
            if (index < rewards.Count)
            {
                ProcessOpenChest(rewardObjects[index], rewards[index]);
            }
        }
        else if (clickName == "CLOSE")
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(SFXType.Button);
            UIManager.ClosePanel<RewardPanel>();
            // The callback runs only after the panel has been closed.
            onClosed?.Invoke();
        }
    }

    void PrepareRewards()
    {
        openedCount = 0;
        for (int i = 0; i < maxReward; i++)
        {
            // With two rewards, slots 0 and 1 show and slot 2 is hidden. Every slot is reset to
            // its closed-chest look, with the icon and count hidden.
            rewardObjects[i].gameObject.SetActive(rewards.Count > i);
            rewardObjects[i].TryGetComponent<Image>("icon").gameObject.SetActive(false);
            rewardObjects[i].TryGetComponent<TextMeshProUGUI>("price").gameObject.SetActive(false);
            rewardObjects[i].TryGetComponent<Image>("chest").gameObject.SetActive(true);
        }

        // Every slot, hidden ones included, starts at zero scale and springs to full size over one
        // second. The tween uses unscaled time, so it still plays when the time scale is zero.
        foreach (var item in rewardObjects)
        {
            item.transform.localScale = Vector3.zero;
            iTween.ScaleTo(item.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "islocal", true,
                "time", 1f,
                "easetype", iTween.EaseType.easeOutElastic,
                "ignoretimescale", true));
        }
    }

    void ProcessOpenChest(UIObject obj, RefReward reward)
    {
        Image icon = obj.TryGetComponent<Image>("icon");
        Image chest = obj.TryGetComponent<Image>("chest");
        TextMeshProUGUI price = obj.TryGetComponent<TextMeshProUGUI>("price");
        // Coin rewards use the inspector sprite. Other rewards are looked up as tools by checkStr
        // and their sprite is loaded by asset name, so the icon stays blank until that load
        // completes.
        if (reward.rewardType == RewardType.COIN)
        {
            icon.sprite = coinSprite;
        }
        else
        {
            var tool = MonoSingleton<GameData>.Instance.GetRefToolById(reward.checkStr);
            Addressables.LoadAssetAsync<Sprite>(string.Format("ToolSprite/{0}.png", tool.assetName)).Completed += (op) =>
            {
                icon.sprite = op.Result;
            };
        }
        price.text = reward.count.ToString();
        chest.gameObject.SetActive(false);
        price.gameObject.SetActive(true);
        icon.gameObject.SetActive(true);
        openedCount++;
        // The close button appears one second after the last chest opens.
        if (openedCount >= rewards.Count) Invoke("EnableCloseBtn", 1f);
    }

    void EnableCloseBtn()
    {
        button.gameObject.SetActive(true);
    }

    #region Test

    /// <summary>
    /// These editor buttons open the panel with one, two or three sample rewards.
    /// </summary>
    [Button("Test3")]
    void Test3()
    {
        var rewards = new List<RefReward>();
        rewards.Add(MonoSingleton<GameData>.Instance.GetRefRewardById("10001"));
        rewards.Add(MonoSingleton<GameData>.Instance.GetRefRewardById("10002"));
        rewards.Add(MonoSingleton<GameData>.Instance.GetRefRewardById("10003"));
        OnOpened(rewards, null);
    }

    [Button("Test2")]
    void Test2()
    {
        var rewards = new List<RefReward>();
        rewards.Add(MonoSingleton<GameData>.Instance.GetRefRewardById("10001"));
        rewards.Add(MonoSingleton<GameData>.Instance.GetRefRewardById("10002"));
        OnOpened(rewards, null);
    }

    [Button("Test1")]
    void Test1()
    {
        var rewards = new List<RefReward>();
        rewards.Add(MonoSingleton<GameData>.Instance.GetRefRewardById("10001"));
        OnOpened(rewards, null);
    }

    #endregion
}
