// The end of a level: its jobs played from the game's start on a saved chapter 1, and
// the rules they rest on, in-process where the code is reachable.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Most tests play a real session from a save written by Saved; the rest call UnlockManager's and
/// AchievementManager's rules directly.
/// </summary>
public class ResultTests
{
    /// <summary>A save of chapter 1 at a level, the intro seen.</summary>
    static GameRun Saved(int level, int coins, string story = "", string records = "", string counters = "")
    {
        // The fields are written in a loose quoted form, and records and counters go inside the
        // array brackets as they are given, so an empty string gives an empty array.
        var run = new GameRun().Save($"currentChapterRefId: 'chapter1', currentCoin: {coins}, currentLevel: {level}, currentStoryRefId: '{story}', " +
            $"currentItemRecord: [{records}], achievementCounterList: [{counters}]");
        return run;
    }

    /// <summary>
    /// Read after a session is disposed, when the game has written its save.
    /// </summary>
    static string SavedText(GameRun run) => File.ReadAllText(Path.Combine(run.saveFolder, "savedGame.txt"));

    /// <summary>
    /// A '1' in the pattern is a repaired item and any other character is not; the condition string
    /// is passed unchanged, with its 2 meaning BOTH.
    /// </summary>
    static bool Matches(string pattern, string condition, StoryEndingCondition rule) =>
        UnlockManager.CheckIfEndingMatched(pattern.Select(c => c == '1').ToList(), condition, rule);

    /// <summary>The door opened: the first item is in work.</summary>
    static string Open(Session game) => game.Screen("wait 2", "click StartPanel CONTINUE", "wait 1", "click DialoguePanel FORCE_CLOSE",
        "wait 1", "tap Door", "wait 2", "click DialoguePanel FORCE_CLOSE", "wait 3");

    /// <summary>Runs out the clock, closing each dialogue, until the bill.</summary>
    static string UntilBill(Session game)
    {
        string screen = game.Screen("wait 1");
        // Stops at the first screen showing the bill, or after 40 rounds. In that case the last
        // screen is returned anyway and the caller's asserts fail on it.
        for (int i = 0; i < 40 && !screen.Contains("panel BillPanel"); i++)
        {
            screen = game.Screen(screen.Contains("panel DialoguePanel") ? "click DialoguePanel FORCE_CLOSE" : "wait 3");
        }
        return screen;
    }

    [Fact]
    public void PassBillsTheItemsAndGoesOnWithTheSideStory()
    {
        // Level 1 with 10 coins: the repaired letter's +20 covers the goal's -20, leaving +10, the
        // coin count the save keeps.
        using var run = Saved(1, 10);
        using (var game = new Session(run))
        {
            string item = Open(game);
            // The commands built from the item's screen repair it perfectly, which gives the
            // perfect-day achievement in the log below.
            game.Screen(GameRun.Shown(item));
            string bill = UntilBill(game);
            Assert.Contains("title: 第1/3天账单", bill);
            Assert.Contains("entryName: 今日目标\n  entryValue: -20", bill);
            Assert.Contains("entryName: 剩余金币\n  entryValue: +10", bill);
            Assert.Contains("entryName: 信件\n  entryValue: +20", bill);
            // Closing the bill starts day 2 of 3.
            Assert.Contains("display: 2/3", game.Screen("click BillPanel CLOSE", "wait 1"));
            string log = game.End();
            Assert.Contains("Enter Side Story:c1Letter", log);
            Assert.Contains("Achievement Unlock: COMPLETE_LEVEL_ALL_PERFECT", log);
            // Searching only after "passed" checks that the switch to the loadout comes after the
            // level is passed.
            Assert.Contains("Swtiched to:LoadoutState", log.Substring(log.IndexOf("passed")));
        }
        // Read after the inner using block ends, once the session has written the save.
        string saved = SavedText(run);
        Assert.Contains("\"currentLevel\": 2", saved);
        Assert.Contains("\"currentCoin\": 10", saved);
        Assert.Contains("\"currentStoryRefId\": \"c1Letter\"", saved);
    }

    [Fact]
    public void FinishPlaysTheMatchedEndingScoresAndUnlocksChapter2()
    {
        // The radio, the main story's first item, damaged on day 2: the NOT_EQUAL ending, whatever
        // becomes of the watch, repaired here.
        using var run = Saved(3, 100, "storyC1Main", "'2@[{itemRefId:\\'c1Radio\\',price:20}]'", "'COLLECT_ALL_ENDING_OF_CHAPTER#chapter1:4'");
        using var game = new Session(run);
        game.Screen(GameRun.Shown(Open(game)));
        Assert.Contains("title: 第3/3天账单", UntilBill(game));
        Assert.Contains("干得好", game.Screen("click BillPanel CLOSE", "wait 1"));
        Assert.Contains("panel CutscenePanel", game.Screen("click DialoguePanel FORCE_CLOSE", "wait 1"));
        string banner = game.Screen("click CutscenePanel CLOSE", "wait 2");
        Assert.Contains("Victory", banner);
        // The banner's titles are printed as placeholders.
        Assert.Contains("winTitle: <winTitle>", banner);
        // the banner shows alone; the results and CONTINUE come after SKIP
        Assert.DoesNotContain("结算", banner);
        Assert.DoesNotContain("CONTINUE", banner);
        string score = game.Screen("click GameOverPanel SKIP", "wait 8");
        Assert.Contains("panelTitle: 结算", score);
        // Full progress with half the items repaired rates A, the lowest A that
        // RatesHaveTheirBounds checks; the 20 lost is the damaged radio's price.
        Assert.Contains("ratingText: A", score);
        Assert.Contains("progressionText: 100%", score);
        Assert.Contains("repairPercentText: 50%", score);
        Assert.Contains("totalLostText: 20", score);
        Assert.Contains("[GameOverPanel/panelRoot/continueBtn] CONTINUE\n", score);
        string menu = game.Screen("click GameOverPanel CONTINUE", "wait 3");
        Assert.Contains("desc: 解锁结局：悬案", menu);
        Assert.Contains("view JournalBookView", menu);
        // the fifth ending's achievement, saved as the menu shows
        Assert.Contains("\"achAllEndingC1\"", SavedText(run));
        string journal = game.Screen("click ObjectUnlockPanel CLOSE", "wait 1", "tap JournalBook", "wait 1");
        // The journal is cut between the chapter-two and chapter-three headings, so the
        // lockedOverlay check covers chapter 2 only.
        string chapter2 = journal.Substring(journal.IndexOf("第二章"), journal.IndexOf("第三章") - journal.IndexOf("第二章"));
        Assert.DoesNotContain("lockedOverlay", chapter2);
        string log = game.End();
        Assert.Contains("Achievement Unlock: UNLOCK_CHAPTER with chapter2", log);
        Assert.Contains("Achievement Unlock: COMPLETE_CHAPTER with chapter1", log);
        Assert.Contains("Achievement Unlock: COMPLETE_STORY with storyC1Main", log);
    }

    [Fact]
    public void NoMatchedEndingStillScoresAndReturnsToTheMenu()
    {
        // The side story's endings left out of a copy of the tables: none matches at the chapter's end.
        using var run = Saved(3, 100, "c1Letter");
        // The session is pointed at a full copy of the assets under the save folder, keeping their
        // folder layout, so only this run sees the cut endings table.
        run.assets = Path.Combine(run.saveFolder, "Assets");
        foreach (string file in Directory.GetFiles(Engine.AssetsPath, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(run.assets, Path.GetRelativePath(Engine.AssetsPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        string endings = Path.Combine(run.assets, "Data", "RefEnding.csv");
        // Drops every RefEnding row with a ",c1Letter," field, so the side story has no ending
        // left to match.
        File.WriteAllLines(endings, File.ReadAllLines(endings).Where(line => !line.Contains(",c1Letter,")));
        using var game = new Session(run);
        // No repair is made; the 100 coins still cover the goal, so the level is passed.
        Open(game);
        UntilBill(game);
        Assert.Contains("干得好", game.Screen("click BillPanel CLOSE", "wait 1"));
        // With no matched ending, no cutscene comes: closing the dialogue goes straight to the
        // GameOverPanel.
        Assert.Contains("panel GameOverPanel", game.Screen("click DialoguePanel FORCE_CLOSE", "wait 2"));
        Assert.Contains("view JournalBookView", game.Screen("click GameOverPanel SKIP", "wait 8", "click GameOverPanel CONTINUE", "wait 3"));
        Assert.Contains("No Matched Ending", game.End());
    }

    [Fact]
    public void FailPlaysTheFailEndingThenTheMenu()
    {
        // With 10 coins and no repair, the goal's 20 leaves -10, so the bill cannot be paid. The
        // counter makes this ending the fifth of chapter 1.
        using var run = Saved(1, 10, counters: "'COLLECT_ALL_ENDING_OF_CHAPTER#chapter1:4'");
        using var game = new Session(run);
        Open(game);
        Assert.Contains("entryName: 剩余金币\n  entryValue: -10", UntilBill(game));
        Assert.Contains("付不起账单", game.Screen("click BillPanel CLOSE", "wait 1"));
        game.Screen("click DialoguePanel FORCE_CLOSE", "wait 1");
        string banner = game.Screen("click CutscenePanel CLOSE", "wait 2");
        Assert.Contains("Gameover_1", banner);
        Assert.DoesNotContain("Victory", banner);
        Assert.Contains("failTitle: <failTitle>", banner);
        // A failed chapter rates D.
        Assert.Contains("ratingText: D", game.Screen("click GameOverPanel SKIP", "wait 8"));
        string menu = game.Screen("click GameOverPanel CONTINUE", "wait 3");
        Assert.Contains("desc: 解锁结局：破产", menu);
        Assert.Contains("view JournalBookView", menu);
        // the fifth ending's achievement, and the rank it reaches, saved as the menu shows
        string saved = SavedText(run);
        Assert.Contains("\"achAllEndingC1\"", saved);
        // The ending achievement's points reach rank 2, saved as achRank2.
        Assert.Contains("\"achRank2\"", saved);
        Assert.Contains("Achievement Unlock: FAIL_ANY_CHAPTER", game.End());
    }

    [Fact]
    public void AchievementsShowInTurnAndReachARank()
    {
        using var run = Saved(1, 10);
        using var game = new Session(run);
        string item = Open(game);
        // A first, perfect repair: two achievements at once, shown in turn.
        Assert.Contains("achvTitle: 第一次修理", game.Screen(GameRun.Shown(item)) + game.Screen("wait 1"));
        // The second achievement shows only after the first has had its time on screen.
        Assert.Contains("achvTitle: 完美", game.Screen("wait 3.5"));
        UntilBill(game);
        game.Screen("click BillPanel CLOSE", "wait 1", "click DialoguePanel FORCE_CLOSE", "wait 1");
        // 5 + 5 + 10 (perfect day) reach rank 2 at 20, whose own 10 adds to it.
        string panel = game.Screen("tap AchievementWall", "wait 1");
        Assert.Contains("rankingTitle: 修理工", panel);
        Assert.Contains("rankingPoint: 10 / 40", panel);
        Assert.Contains("Achievement Unlock: REACH_RANK with 2", game.End());
    }
    [Fact]
    public void EndingsMatchEqualNotEqualAndBoth()
    {
        // Repaired 1, damaged 0; in a condition 2 is BOTH.
        Assert.True(Matches("10", "10", StoryEndingCondition.EQUAL));
        Assert.False(Matches("10", "11", StoryEndingCondition.EQUAL));
        Assert.False(Matches("10", "10", StoryEndingCondition.NOT_EQUAL));
        Assert.True(Matches("10", "11", StoryEndingCondition.NOT_EQUAL));
        // A 2 in the condition matches either value, so it matches here as it does for "11" below.
        Assert.True(Matches("10", "12", StoryEndingCondition.EQUAL));
        Assert.True(Matches("11", "12", StoryEndingCondition.EQUAL));
        Assert.True(Matches("00", "22", StoryEndingCondition.EQUAL));
        // NOT_EQUAL holds because the first place differs, and the BOTH in the second place does
        // not count against it.
        Assert.True(Matches("01", "12", StoryEndingCondition.NOT_EQUAL));
    }

    [Fact]
    public void RatesHaveTheirBounds()
    {
        // Each pair of progress and repair sits on or next to a bound. At full progress, 0.5
        // repair is an A and 0.49 falls to B. At half progress, 0.49 is a C. A quarter on both is
        // still a C, while 0.24 repair drops to D.
        Assert.Equal(RateType.S, UnlockManager.CalculateRateType(1f, 1f));
        Assert.Equal(RateType.A, UnlockManager.CalculateRateType(1f, 0.5f));
        Assert.Equal(RateType.B, UnlockManager.CalculateRateType(1f, 0.49f));
        Assert.Equal(RateType.C, UnlockManager.CalculateRateType(0.5f, 0.49f));
        Assert.Equal(RateType.C, UnlockManager.CalculateRateType(0.25f, 0.25f));
        Assert.Equal(RateType.D, UnlockManager.CalculateRateType(0.25f, 0.24f));
    }

    [Fact]
    public void ZeroBalancePassesAndNoEntryItemGivesTheMainStory()
    {
        // 20 coins exactly meet the goal of 20 with nothing repaired: a balance of 0 still passes.
        // With no item repaired, no side story is entered and the main story is set instead.
        using var run = Saved(1, 20);
        using (var game = new Session(run))
        {
            Open(game);
            Assert.Contains("entryName: 剩余金币\n  entryValue: 0", UntilBill(game));
            game.Screen("click BillPanel CLOSE", "wait 1");
            string log = game.End();
            Assert.Contains("passed", log);
            Assert.Contains("Enter Main Story Line", log);
        }
        // Checked after the session is disposed, when the save has been written.
        Assert.Contains("\"currentLevel\": 2", SavedText(run));
        Assert.Contains("\"currentStoryRefId\": \"storyC1Main\"", SavedText(run));
    }

    [Fact]
    public void TwoAchievementsOfOneSetUnlockInTurn()
    {
        // The achievement rules read the loaded tables, and PlayerData holds what gets unlocked.
        PartsTests.LoadGameData();
        var player = new GameObject("PlayerData").AddComponent<PlayerData>();
        new GameObject("AudioManager").AddComponent<AudioManager>();
        AchievementManager.Init();
        // Each call adds 1 to the same counter: the first reaches achRepair1, the second leaves
        // achRepair3 locked, and the third unlocks it.
        AchievementManager.TryUnlockAchievement(RefAchievement.Set.TOTAL_ITEM_REPAIRED_COUNT, 1);
        Assert.True(player.IsAchievementUnlocked("achRepair1"));
        AchievementManager.TryUnlockAchievement(RefAchievement.Set.TOTAL_ITEM_REPAIRED_COUNT, 1);
        Assert.False(player.IsAchievementUnlocked("achRepair3"));
        AchievementManager.TryUnlockAchievement(RefAchievement.Set.TOTAL_ITEM_REPAIRED_COUNT, 1);
        Assert.True(player.IsAchievementUnlocked("achRepair3"));
        Assert.Equal(15, player.GetPlayerRankPoint());
    }
}
