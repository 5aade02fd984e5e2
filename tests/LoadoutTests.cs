// The room between levels (LoadoutState), played from a new game with typed commands: the shop, the
// ad, the mailbox, the achievement wall, pause and the door, and the shop's rules.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class LoadoutTests
{
    /// <summary>Presses a button of the shop's entry at place (entries share a name: "#k" is the k-th).</summary>
    static string Item(int place, string button) => "press ShopPanel/itemSpawnRoot/ShopPanel.itemObject" + (place > 0 ? "#" + place : "") + "/" + button;
    static readonly string[] Ad = { "click ShopPanel AD", "click GeneralPopupPanel YES", "wait 1", "click GeneralPopupPanel YES" };

    /// <summary>From a new game, the journal's chapter at place through its intro, up to the
    /// level-start dialogue.</summary>
    static string[] Chapter(int place) => new[] { "wait 2", "click StartPanel NEW", "wait 1", "tap JournalBook", "wait 1",
        "press ChapterSelectPanel/chapterSelectRoot/ChapterSelectPanel.chapterSelectObj#" + place + "/button",
        "click GeneralPopupPanel YES", "wait 1", "click CutscenePanel SKIP", "click CutscenePanel CLOSE", "wait 1" }
        .Concat(Enumerable.Repeat("click DialoguePanel SKIP", 4)).Append("wait 1").ToArray();

    static readonly string[] Close = { "click DialoguePanel SKIP", "click DialoguePanel SKIP", "wait 1" };

    /// <summary>The tutorial chapter to its second level's room, free after its shop steps.</summary>
    static string[] TutorialLevel2() => Chapter(0).Concat(Close).Append("screen").Concat(Enumerable.Repeat(new[] { "press TutorialDialogueHelper/container/button",
        "press TutorialClickHelper/container/button", "click DialoguePanel SKIP", "click CutscenePanel CLOSE", "draw 0,50 100,50", "wait 1" }, 15).SelectMany(b => b)).ToArray();

    /// <summary>Plays chapter1's first level room, then the commands; returns the screens printed.</summary>
    static string[] Room(params string[] commands) => Play(Chapter(1).Concat(Close).Concat(commands).ToArray());

    /// <summary>Plays from a new game, the intro seen, with the save's fields if given; returns the screens printed.</summary>
    static string[] Play(string[] commands, string save = null)
    {
        using var run = save == null ? new GameRun().NoIntro() : new GameRun().Save(save);
        return run.Play(commands).Replace("\r", "").Split("\ntime ");
    }

    static string[] All(string screen, string pattern) => Regex.Matches(screen, pattern).Select(m => m.Groups[1].Value).ToArray();

    [Fact]
    public void ShopListsToolsBuysEquipsRemovesAndCloses()
    {
        string[] s = Play(Chapter(1).Append("screen").Concat(Close).Concat(new[] { "press Shop", "wait 1", "screen",
            Item(1, "buy"), Item(1, "equipe"), "screen", Item(1, "unequipe"), "click ShopPanel CLOSE", "wait 1", "screen" }).ToArray());
        // the level starts with its dialogue in a room ready to play
        Assert.Contains("mainDialogue: 新的一天开始了。", s[0]);
        Assert.Contains("display: 1/3", s[0]);
        Assert.Contains("[Shop] Shop\n", s[0]);
        Assert.Contains("view DoorView\n", s[0]);
        Assert.Contains("view MailBoxView\n", s[0]);
        Assert.Equal("锤子 胶带 闹钟 骰子 合同", string.Join(" ", All(s[1], @"name: \[(.*)\]")));
        Assert.Equal("15 10 15 20 30", string.Join(" ", All(s[1], "price: (.*)")));
        Assert.Equal(5, All(s[1], "qty: 0").Length);
        Assert.Contains("desc: 给修理中的物品恢复1点耐久。", s[1]);
        // bought and equipped: coins, quantity, HUD and buttons follow
        Assert.Contains("coinBase: 0", s[2]);
        Assert.Contains("qty: 1", s[2]);
        Assert.Contains("icon: <ToolSprite/ToolTape.png>", s[2]);
        Assert.Contains("ShopPanel.itemObject#1/unequipe]", s[2]);
        Assert.DoesNotContain("panel ShopPanel", s[3]);
        Assert.DoesNotContain("ToolTape", s[3]);
    }

    [Fact]
    public void AdAsksThenPaysItsReward()
    {
        string[] s = Room("press Shop", "wait 1", "click ShopPanel AD", "screen", "click GeneralPopupPanel YES", "wait 1", "screen");
        Assert.Contains("content: 看一段广告可以获得20金币，要看吗？", s[0]);
        Assert.Contains("content: 获得20金币！", s[1]);
        Assert.Contains("coinBase: 30", s[1]);
    }

    [Fact]
    public void OnlyTheRewardedVideoWatchedToItsEndPays()
    {
        PartsTests.LoadGameData();
        var player = new GameObject("PlayerData").AddComponent<PlayerData>();
        new GameObject("ShopPanel").AddComponent<ShopPanel>().OnUnityAdsDidFinish("banner", ShowResult.Finished);
        Assert.Equal(0, player.GetCurrentCoinAmount());
        Assert.Equal(0, player.GetCurrentAdWatched());
    }

    [Fact]
    public void AButtonMadeAgainWithItsSceneRegistersAgain()
    {
        Engine.Reset();
        new GameObject("Shop", typeof(UIButton));
        Engine.Reset(); // the scene is gone, then built again
        var button = new GameObject("Shop", typeof(UIButton)).GetComponent<Button>();
        UIManager.DeactiveateButton(ButtonType.None);
        Assert.False(button.interactable);
    }

    [Fact]
    public void MailboxShowsNewsNewestFirstWithRepairedItemsNews()
    {
        string[] s = Play(TutorialLevel2().Concat(new[] { "tap MailBox", "wait 1", "screen", "click NewsPaperPanel CLOSE", "wait 1", "screen" }).ToArray());
        // level 2's story news, the news of the lamp repaired in level 1, then level 1's
        Assert.Equal("街坊称赞新店主 台灯又亮了 修理铺重新开张", string.Join(" ", All(s[1], "content: (.*)")));
        Assert.Equal(2, All(s[1], "flavor: (.*)").Length);
        Assert.DoesNotContain("panel NewsPaperPanel", s[2]);
        Assert.Contains("achvTitle: 读报", s[2]);
    }

    [Fact]
    public void AchievementWallShowsRankAndEveryAchievement()
    {
        string[] s = Room("tap AchievementWall", "wait 1", "screen");
        Assert.Contains("panel AchievementPanel", s[0]);
        Assert.Contains("rankingTitle: 学徒", s[0]);
        Assert.Contains("rankingPoint: 0 / 20", s[0]);
        Assert.Contains("achvTitle: 第一次修理\n  achvDesc: 修好1件物品\n  achvPerText: 0%", s[0]);
        Assert.Equal(All(s[0], "achvTitle: (.*)").Length, All(s[0], "achvPerText: (.*)").Length);
    }

    [Fact]
    public void PauseStopsTimeTogglesSoundAndExitsToMenu()
    {
        string[] s = Room("press Pause", "click PausePanel AUDIO", "screen", "click PausePanel RESUME", "wait 1", "screen",
            "press Pause", "click PausePanel EXIT", "screen", "click GeneralPopupPanel YES", "wait 1", "screen");
        Assert.Contains("panel PausePanel", s[0]);
        // each screen's time line opens the next block
        Assert.EndsWith("(paused)", s[1].Split('\n')[0]);
        Assert.Contains("audioImg: <volumeOff>", s[0]);
        Assert.DoesNotContain("panel PausePanel", s[1]);
        Assert.DoesNotContain("(paused)", s[2].Split('\n')[0]);
        Assert.Contains("content: 确定退出到菜单吗？本章进度会丢失。", s[2]);
        Assert.Contains("view JournalBookView", s[3]);
        Assert.Contains("display: -", s[3]);
        Assert.Contains("[Shop] Shop (disabled)", s[3]);
    }

    [Fact]
    public void DoorStartsTheLevel()
    {
        string[] s = Room("tap Door", "wait 1", "screen");
        Assert.Contains("goalBase: 20", s[0]);
        Assert.Contains("view DoorView (not interactable)", s[0]);
        Assert.Contains("view MailBoxView (not interactable)", s[0]);
        Assert.Contains("[Shop] Shop (disabled)", s[0]);
    }

    [Fact]
    public void ShopRulesCoinsAdLimitMaximumAndRankLock()
    {
        string[] s = Room(new[] { "press Shop", "wait 1", Item(0, "buy"), "screen", "click GeneralPopupPanel YES" }.Concat(Ad).Concat(Ad)
            .Concat(new[] { "click ShopPanel AD", "screen", "click GeneralPopupPanel YES", Item(3, "buy"), Item(1, "buy"), Item(1, "buy"), Item(1, "buy"), Item(1, "buy"), "screen" }).ToArray());
        Assert.Contains("content: 金币不够。", s[0]);
        Assert.Contains("coinBase: 10", s[0]);
        Assert.Equal(new[] { "需要等级：修理工", "需要等级：修理大师" }, All(s[0], "locked: (.*)"));
        // two ads paid 40; the third only shows the limit
        Assert.Contains("content: 今天的广告已经看完了。", s[1]);
        Assert.DoesNotContain("confirmBtn", s[1]);
        Assert.Contains("coinBase: 50", s[1]);
        // the dice, under its rank's lock, is not bought; three tapes are, the fourth refused at its maximum
        Assert.Contains("buy is locked", s[2]);
        Assert.Contains("content: 这个工具已经买满了。", s[2]);
        Assert.Contains("coinBase: 20", s[2]);
        Assert.Contains("qty: 3", s[2]);
    }

    [Fact]
    public void ShopRulesThreeEquippedAtMost()
    {
        // 20 rank points earned before: rank 2, whose dice is the fourth tool a player can buy
        string[] s = Play(TutorialLevel2().Concat(new[] { "screen", "press Shop", "wait 1" }).Concat(Ad).Concat(Ad)
            .Concat(new[] { Item(0, "buy"), Item(2, "buy"), Item(3, "buy"), Item(0, "equipe"), Item(2, "equipe"), Item(3, "equipe"), "screen" }).ToArray(), "playerRankPoint: 20");
        // the tutorial's steps opened the shop in level 2, bought the tape and equipped it
        Assert.Contains("[Shop] Shop (disabled)", s[0]);
        Assert.DoesNotContain("panelText: ", s[1]);
        Assert.Contains("[Shop] Shop\n", s[1]);
        Assert.Contains("icon: <ToolSprite/ToolTape.png>", s[1]);
        Assert.Contains("coinBase: 20", s[1]);
        Assert.Contains("content: 最多只能装备三个工具。", s[2]);
        Assert.Equal(3, All(s[2], "(/unequipe)").Length);
        Assert.Contains("ShopPanel.itemObject#3/equipe]", s[2]);
        Assert.Contains("coinBase: 10", s[2]);
    }
}
