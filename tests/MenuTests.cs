// The menu's jobs, played from a new game with typed commands: journal, endings, a chapter's
// start and reward draw, collection, forum, pause.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Checks the menu from a fresh start: chapter select with its locks and progress, ending
/// descriptions, starting a chapter through its intro and reward draw, the collection, the forum
/// and pause. Saved builds a save with chosen endings, chapters and item records. Play opens the
/// journal after Menu, and Start adds the confirm, intro and dialogue steps. Outputs are split with
/// GameRun.Screens, and Count checks how many times a literal piece of text appears. run.Log, which
/// holds standard error, shows whether the game switched to LoadoutState.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Completed with the chapter's place and "/button" or "/progressBtn"; place 0 is the tutorial,
    /// the first chapter listed.
    /// </summary>
    const string Chapter = "press ChapterSelectPanel/chapterSelectRoot/ChapterSelectPanel.chapterSelectObj#";
    const string Ending = "EndingProgressPanel/content/EndingProgressPanel.progressObj";
    /// <summary>
    /// The leading bracket matches the start of a button line, so each collection entry counts
    /// once.
    /// </summary>
    const string Cell = "[CollectionPanel/content/CollectionPanel.itemObject";
    static readonly string[] Menu = { "wait 2", "click StartPanel NEW", "wait 1" };
    static readonly string[] C1Endings = { "endingC1MainGood", "endingC1MainBad", "endingC1SideGood", "endingC1SideBad", "endingC1Fail" };

    /// <summary>A save with these completed endings and chapters and item records ("id:count").</summary>
    static GameRun Saved(string[] endings = null, string[] chapters = null, string[] repaired = null, string[] damaged = null)
    {
        // Builds a quoted list, e.g. {"a","b"} gives ['a','b']; null or empty first gives [''],
        // which the Replace turns into [].
        static string List(string[] ids) => ("['" + string.Join("','", ids ?? new string[0]) + "']").Replace("['']", "[]");
        var run = new GameRun().Save("completedEndingList:" + List(endings) + ",completedChapterList:" + List(chapters) +
            ",itemDamagedRecord:" + List(damaged) + ",itemRepairedRecord:" + List(repaired));
        return run;
    }

    /// <summary>Plays from a new game at the menu, with the journal open.</summary>
    static string Play(GameRun run, params string[] commands) => run.Play(Menu.Concat(new[] { "tap JournalBook", "wait 1" }).Concat(commands).ToArray());

    /// <summary>Starts the journal's chapter at place: YES, then through its intro.</summary>
    static string Start(GameRun run, int place, params string[] more) => Play(run, new[] { Chapter + place + "/button", "click GeneralPopupPanel YES", "wait 1",
        "click CutscenePanel SKIP", "click CutscenePanel CLOSE", "wait 1" }.Concat(Enumerable.Repeat("click DialoguePanel SKIP", 4)).Append("wait 1").Concat(more).Append("screen").ToArray());

    /// <summary>
    /// Regex.Escape lets parts with brackets, dots or slashes, such as Cell, count as literal text.
    /// </summary>
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    #region Journal: chapter select, locks and ending progress
    [Fact]
    public void JournalListsChaptersInIndexOrderWithProgressAndLocks()
    {
        using var run = Saved();
        // Pressing the buttons of the two locked chapters opens no popup, so CLOSE alone leaves
        // the journal and s[1] shows neither panel.
        string[] s = GameRun.Screens(Play(run, "screen", Chapter + "2/button", Chapter + "3/button", "click ChapterSelectPanel CLOSE", "screen"));
        // chapters 2 (COMPLETE_CHAPTER) and 3 (PREMIUM) are locked; their buttons do nothing
        Assert.Equal("教程;第一章 丢失的信;第二章 古董花瓶;第三章 钢琴之夜", string.Join(";", Regex.Matches(s[0], "chapterName: (.*)").Select(m => m.Groups[1].Value)));
        Assert.Contains("progressTxt: 0 / 5", s[0]);
        Assert.Equal(2, Count(s[0], "lockedOverlay: <lockedOverlay>"));
        Assert.Contains("lockOverlayText: 完成第一章 丢失的信后解锁", s[0]);
        Assert.Contains("lockOverlayText: 完整版解锁", s[0]);
        Assert.DoesNotContain("panel GeneralPopupPanel", s[1]);
        Assert.DoesNotContain("panel ChapterSelectPanel", s[1]);
    }

    [Fact]
    public void CompletingTheChapterUnlocksItButPremiumStaysLocked()
    {
        // Completing chapter1 unlocks chapter 2's place. Chapter 3 stays locked despite "chapter3"
        // in the completed list, and its button still does nothing. The tutorial's two endings
        // show as 2 / 2 with one complete mark.
        using var run = Saved(new[] { "endingTutorial", "endingTutorialFail" }, new[] { "chapter1", "chapter3", "tutorial" });
        string screen = GameRun.LastScreen(Play(run, Chapter + "3/button", "screen"));
        Assert.DoesNotContain("完成第一章", screen);
        Assert.Equal(1, Count(screen, "lockedOverlay: <lockedOverlay>"));
        Assert.Contains("lockOverlayText: 完整版解锁", screen);
        Assert.DoesNotContain("panel GeneralPopupPanel", screen);
        Assert.Equal(1, Count(screen, "completeMark: <completeMark>"));
        Assert.Contains("progressTxt: 2 / 2", screen);
    }

    [Fact]
    public void EndingProgressShowsCompletedEndingsAndClosesTheDescriptionFirst()
    {
        using var run = Saved(new[] { "endingC1SideGood" });
        // One of the five ending entries shows its icon. Pressing #2 opens that ending's
        // description. The first CLOSE drops only the description, and the second closes the panel
        // back to chapter select.
        string[] s = GameRun.Screens(Play(run, Chapter + "1/progressBtn", "wait 1", "screen",
            "press " + Ending + "#2", "screen",
            "click EndingProgressPanel CLOSE", "screen", "click EndingProgressPanel CLOSE", "screen"));
        Assert.Equal(5, Count(s[0], Ending));
        Assert.Equal(1, Count(s[0], "endingIcon: <CutsceneSprite/endC1SideGood.png>"));
        Assert.Contains("descImg: <CutsceneSprite/endC1SideGood.png>", s[1]);
        Assert.Contains("descTitle: 信已送达", s[1]);
        Assert.Contains("panel EndingProgressPanel\n  [EndingProgressPanel/CLOSE] CLOSE\n  [", s[2]); // no description
        Assert.DoesNotContain("panel EndingProgressPanel", s[3]);
        Assert.Contains("panel ChapterSelectPanel", s[3]);
    }
    #endregion

    #region A chapter's start: confirmation, intro, reward draw
    [Fact]
    public void ChoosingAChapterPlaysItsIntroThenTheRewardDrawThenTheLoadout()
    {
        using var run = Saved(C1Endings); // all five: the three rewards
        // s[0] is the confirm popup, s[1] is after NO, s[2] is the intro cutscene, s[3] and s[4]
        // are dialogue lines, s[5] is the opened chests and s[6] is the loadout after CLOSE.
        string[] s = GameRun.Screens(Play(run, Chapter + "1/button", "screen", "click GeneralPopupPanel NO", "screen",
            Chapter + "1/button", "click GeneralPopupPanel YES", "wait 1", "screen", "click CutscenePanel SKIP", "click CutscenePanel CLOSE", "wait 1",
            "screen", "click DialoguePanel SKIP", "click DialoguePanel SKIP", "screen", "click DialoguePanel SKIP", "click DialoguePanel SKIP", "wait 1",
            "click RewardPanel CHEST_0", "click RewardPanel CHEST_1", "click RewardPanel CHEST_2", "wait 1", "screen", "click RewardPanel CLOSE", "wait 3", "screen"));
        Assert.Contains("确定开始第一章 丢失的信吗？", s[0]);
        Assert.Contains("panel ChapterSelectPanel", s[1]);
        Assert.DoesNotContain("panel GeneralPopupPanel", s[1]);
        Assert.Contains("panel CutscenePanel", s[2]);
        Assert.Contains("coinBase: 10", s[2]);
        foreach (string view in new[] { "JournalBook", "Collection", "Forum" }) Assert.DoesNotContain("view " + view + "View", s[2]);
        Assert.Contains("mainDialogue: 镇上的信件总是寄丢。", s[3]);
        Assert.Contains("mainDialogue: 也许修好的东西里藏着线索。", s[4]);
        Assert.DoesNotContain("CHEST_", s[5]);
        // The three chests hold two coin rewards and one tape of quantity 1, which later shows in
        // the loadout.
        Assert.Equal(2, Count(s[5], "icon: <Coin>"));
        Assert.Contains("icon: <ToolSprite/ToolTape.png>\n  price: 1", s[5]);
        Assert.DoesNotContain("panel RewardPanel", s[6]);
        Assert.Contains("coinBase: 80\n", s[6]); // 10 + 20 + 50
        Assert.Contains("icon: <ToolSprite/ToolTape.png>\n  qty: 1", s[6]);
        Assert.Contains("Swtiched to:LoadoutState", run.Log);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 1)]
    [InlineData(3, 2)]
    public void RewardsFollowTheCompletedEndingsOfTheChapter(int endings, int rewards)
    {
        // Per the data rows, completed endings map to rewards as 0→0, 1→1, 3→2. Start stops before
        // any chest is opened, so the switch to LoadoutState is logged only when there is no
        // reward to draw.
        using var run = Saved(C1Endings.Take(endings).ToArray());
        string screen = GameRun.LastScreen(Start(run, 1));
        Assert.Equal(rewards, Count(screen, "[RewardPanel/reward"));
        Assert.Equal(rewards == 0, run.Log.Contains("Swtiched to:LoadoutState"));
    }

    [Fact]
    public void TheTutorialSkipsTheRewardDraw()
    {
        // With both tutorial endings completed, the tutorial still opens no reward panel and
        // reaches the loadout with 20 coins.
        using var run = Saved(new[] { "endingTutorial", "endingTutorialFail" });
        string output = Start(run, 0);
        Assert.DoesNotContain("panel RewardPanel", output);
        Assert.Contains("coinBase: 20", GameRun.LastScreen(output));
        Assert.Contains("Swtiched to:LoadoutState", run.Log);
    }
    #endregion

    #region Collection, forum, pause
    [Fact]
    public void CollectionUnlocksRepairedItemsFiltersByChapterAndShowsTheCard()
    {
        // Of 15 cells, 13 show as disabled and blocked, leaving 2 unlocked: the two repaired
        // items. The damage record only adds to the teapot card's count. Filter 2 shows 7 cells,
        // #4 opens the teapot's card with 3 repairs and 1 damage, and filter 0 lists all 15 again.
        using var run = Saved(repaired: new[] { "c1Teapot:3", "tutKey:1" }, damaged: new[] { "c1Teapot:1" });
        string output = run.Play(Menu.Concat(new[] { "tap Collection", "wait 1", "screen", "press CollectionPanel/filter 2", "screen",
            "press CollectionPanel/content/CollectionPanel.itemObject#4", "screen", "click CollectionPanel CLOSE_DESC", "press CollectionPanel/filter 0", "screen",
            "click CollectionPanel CLOSE", "press CollectionPanel/filter 2" }).ToArray());
        string[] s = GameRun.Screens(output);
        Assert.Equal(15, Count(s[0], Cell));
        Assert.Equal(13, Count(s[0], "(disabled)\n  block: <block>"));
        Assert.Contains("img: <ItemSprite/tutKey_repaired.png>", s[0]);
        Assert.Contains("descProgressText: 收集进度：14%", s[0]);
        Assert.Equal(7, Count(s[1], Cell));
        Assert.Contains("descItemTitle: 茶壶", s[2]);
        Assert.Contains("descItemFixCount: 修好：3次", s[2]);
        Assert.Contains("descItemDamageCount: 损坏：1次", s[2]);
        Assert.DoesNotContain("descItemTitle", s[3]);
        Assert.Equal(15, Count(s[3], Cell));
        // the closed panel's dropdown is refused as its buttons are
        Assert.EndsWith("no button CollectionPanel/filter\n", output.Replace("\r", ""));
    }

    [Fact]
    public void ForumOpensTheTapTapForum()
    {
        using var run = Saved();
        // Tapping the forum view prints the line checked here.
        Assert.Contains("TapTap: open forum", run.Play(Menu.Append("tap Forum").ToArray()));
    }

    [Fact]
    public void PauseAtTheMenuHasNoCloseButtonAndResumes()
    {
        using var run = Saved();
        // At the menu the pause panel has no close button, and RESUME alone clears the paused mark
        // from the time line.
        string[] s = GameRun.Screens(run.Play(Menu.Concat(new[] { "press Pause", "screen", "click PausePanel RESUME", "screen" }).ToArray()));
        Assert.Contains("panel PausePanel", s[0]);
        Assert.DoesNotContain("closeBtn", s[0]);
        Assert.Contains("(paused)", s[0]);
        Assert.DoesNotContain("panel PausePanel", s[1]);
        Assert.DoesNotContain("(paused)", s[1]);
    }
    #endregion
}
