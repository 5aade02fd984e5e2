// GameState's jobs and the rules the level rests on, played from the game's start with typed
// commands: a saved chapter 1 is continued, the door opened, and the first customer's item (the
// story item, two difficulty-1 gestures) is worked on. The gesture flips are tried in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GestureRecognizer;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the game through GameRun and Session with typed commands to check level play: repairing
/// and damaging the item in work, each tool's effect, the clock and its bill, pause, and the
/// pricing rules. Most tests build a chapter-1 save with Continue, replay ToItem to reach the first
/// customer's item, then add their own commands. Play sends everything to one process at once, and
/// Screens splits the output at each time line, so screens[k] is the (k+1)-th screen printed.
/// Session tests read one screen at a time so they can draw the gestures that screen shows, through
/// GameRun.Shown. Two tests skip the process and build the HUD or gesture manager in-process with
/// Engine and Addressables.
/// </summary>
public class GameStateTests
{
    /// <summary>
    /// With no "#k" suffix this targets the first slot of the tool bar, which is the single tool
    /// Continue equips.
    /// </summary>
    const string Tool = "press ToolHUD/content/ToolHUD.panelObj";
    /// <summary>The Z of gesture 3-0, which no item of chapter 1's first levels asks for.</summary>
    const string Wrong = "draw 0,100 100,100 0,0 100,0";

    /// <summary>Continue the day's dialogue, open the door, hear the customer: the item is in work.</summary>
    static readonly string[] ToItem = { "wait 2", "click StartPanel CONTINUE", "wait 1", "click DialoguePanel SKIP", "tap Door", "wait 4", "click DialoguePanel SKIP", "wait 2" };

    /// <summary>A save of chapter 1 in progress (the intro already seen), with one of a tool equipped.</summary>
    static GameRun Continue(int level = 1, int coins = 10, string tool = null, string repaired = "", string damaged = "")
    {
        // A given tool is both equipped and held with quantity one, e.g. "ToolHammer" adds
        // currentEquippedTools ['ToolHammer'] and currentToolInventory ['ToolHammer:1']; with null
        // the save keeps the empty lists GameRun.Save starts from.
        string tools = tool == null ? "" : $", currentEquippedTools: ['{tool}'], currentToolInventory: ['{tool}:1']";
        // repaired and damaged go into the JSON arrays as written, so callers pass already-quoted
        // "id:count" entries such as "\"c1Letter:2\""; the empty default leaves [] and no record.
        var run = new GameRun().Save($"itemDamagedRecord: [{damaged}], itemRepairedRecord: [{repaired}], currentChapterRefId: 'chapter1', " +
            $"currentCoin: {coins}, currentLevel: {level}, currentStoryRefId: 'storyC1Main'" + tools);
        return run;
    }

    /// <summary>
    /// ToItem goes first, so the caller's commands start with the item already in work; all
    /// commands reach the process before it reads them, so the only pacing comes from the wait
    /// commands.
    /// </summary>
    static string Play(GameRun run, params string[] commands)
    {
        return run.Play(ToItem.Concat(commands).ToArray());
    }

    #region Jobs
    /// <summary>
    /// Uses a Session so the item's screen can be read before drawing. Two draws mean two
    /// one-stroke gestures. Sending both without a miss gives Object_perfect, and after wait 2 the
    /// coins are 10 + 20 = 30, the saved 10 plus the item's price.
    /// </summary>
    [Fact]
    public void DrawingTheShownGesturesRepairsTheItemPerfectlyForItsPrice()
    {
        using var run = Continue();
        using var game = new Session(run);
        string item = game.Screen(ToItem);
        Assert.Contains("itemName: 信件", item);
        Assert.Contains("shieldText: 2", item);
        Assert.Contains("goalBase: 20", item);
        string[] draws = GameRun.Shown(item);
        Assert.Equal(2, draws.Length);
        // each gesture shows the one marker of its special value
        Assert.Equal(2, Regex.Matches(item, @"(NONE|FLIPX|FLIPY|FLIPXY): <\1>").Count);

        string done = game.Screen(draws);
        Assert.Contains("model: <ItemSprite/c1Letter_repaired.png>", done);
        Assert.Contains("Gesture_success Gesture_success", done);
        Assert.Contains("Object_perfect", done);
        Assert.Contains("coinBase: 30", game.Screen("wait 2"));
    }

    /// <summary>
    /// The shield starts at 2, and each shape no gesture asks for takes one: 2 to 1 on the first,
    /// then 0 on the second, which breaks the item. The bill then takes the price as a loss: 10 −
    /// 20 = −10.
    /// </summary>
    [Fact]
    public void DrawingOtherShapesUntilNoDurabilityIsLeftDamagesTheItemForItsPrice()
    {
        using var run = Continue();
        var screens = GameRun.Screens(Play(run, Wrong, "screen", Wrong, "screen", "wait 2", "screen"));
        Assert.Contains("shieldText: 1", screens[0]);
        Assert.Contains("Gesture_failed", screens[0]);
        Assert.Contains("model: <ItemSprite/c1Letter_damaged.png>", screens[1]);
        Assert.Contains("Object_break", screens[1]);
        Assert.Contains("coinBase: -10", screens[2]);
    }

    /// <summary>
    /// The hammer's outcome is random, so either sprite is accepted, and the coin line is checked
    /// against whichever one showed: 30 after a repair, −10 after a damage. With quantity 0,
    /// pressing the slot on the next customer's item shows the general popup.
    /// </summary>
    [Fact]
    public void TheHammerForcesARepairOrADamageAndWhenNoneIsLeftShowsItsPopup()
    {
        using var run = Continue(tool: "ToolHammer");
        // used on the item in work; pressed again, with none left, on the next customer's item
        var screens = GameRun.Screens(Play(run, Tool, "screen", "wait 2", "screen", "wait 3", "click DialoguePanel SKIP", "wait 2", Tool, "screen"));
        Assert.Contains(" Hammer", screens[0]);
        Assert.Contains("qty: 0", screens[0]);
        bool repaired = screens[0].Contains("c1Letter_repaired");
        Assert.True(repaired || screens[0].Contains("c1Letter_damaged"));
        Assert.Contains(repaired ? "coinBase: 30" : "coinBase: -10", screens[1]);
        Assert.Contains("panel GeneralPopupPanel", screens[2]);
        Assert.Contains("这个工具用完了。", screens[2]);
    }

    /// <summary>
    /// Equal draws after the press mean both remaining gestures now share one shape; drawing it
    /// twice still counts as a perfect repair.
    /// </summary>
    [Fact]
    public void TheDiceTurnsTheRemainingGesturesIntoOne()
    {
        using var run = Continue(tool: "ToolDice");
        using var game = new Session(run);
        game.Screen(ToItem);
        string diced = game.Screen(Tool);
        Assert.Contains("Lens_sound", diced);
        string[] draws = GameRun.Shown(diced);
        Assert.Equal(2, draws.Length);
        Assert.Equal(draws[0], draws[1]);
        Assert.Contains("Object_perfect", game.Screen(draws));
    }

    /// <summary>
    /// screens[0] still shows quantity 1, so the press between items did nothing. screens[1] shows
    /// the next item at the ordinary 2, not 3. A miss takes it to 1, and the tape brings it back to
    /// 2 with its sound.
    /// </summary>
    [Fact]
    public void TheTapeAddsDurabilityToTheItemInWorkOnly()
    {
        using var run = Continue(tool: "ToolTape");
        // pressed between the first item, damaged, and the next: not used, nor kept for the next item
        var screens = GameRun.Screens(Play(run, Wrong, Wrong, "wait 1", Tool, "screen", "wait 3", "click DialoguePanel SKIP", "wait 2", "screen", Wrong, "screen", Tool, "screen"));
        Assert.Contains("qty: 1", screens[0]);
        Assert.Contains("shieldText: 2", screens[1]);
        Assert.Contains("shieldText: 1", screens[2]);
        Assert.Contains("shieldText: 2", screens[3]);
        Assert.Contains("Peel_tape", screens[3]);
    }

    [Fact]
    public void ATapeFromTheRewardDrawInTheHammersSlotIsTheToolUsed()
    {
        // Chapter 1 left for the menu with the hammer on the bar, then started again: the draw's tape
        // takes the hammer's slot in place.
        using var run = new GameRun().Save("completedEndingList: ['endingC1MainGood','endingC1MainBad','endingC1SideGood','endingC1SideBad','endingC1Fail'], " +
            "currentChapterRefId: 'chapter1', currentCoin: 10, currentLevel: 1, currentStoryRefId: 'storyC1Main', currentEquippedTools: ['ToolHammer'], currentToolInventory: ['ToolHammer:1']");
        // Take(4) continues the save and skips its dialogue. The commands then exit to the menu
        // and restart chapter 1 from the journal, where the five completed endings open three
        // chests. Skip(4) resumes at tapping the door. After a miss lowers the shield from 2 to 1,
        // the slot press restores 2 with the tape's sound, which shows the tape held that slot.
        string screen = GameRun.LastScreen(run.Play(ToItem.Take(4).Concat(new[] { "press Pause", "click PausePanel EXIT", "click GeneralPopupPanel YES", "wait 1",
            "tap JournalBook", "wait 1", "press ChapterSelectPanel/chapterSelectRoot/ChapterSelectPanel.chapterSelectObj#1/button", "click GeneralPopupPanel YES", "wait 1",
            "click CutscenePanel SKIP", "click CutscenePanel CLOSE", "wait 1" }).Concat(Enumerable.Repeat("click DialoguePanel SKIP", 4)).Concat(new[] { "wait 1",
            "click RewardPanel CHEST_0", "click RewardPanel CHEST_1", "click RewardPanel CHEST_2", "wait 1", "click RewardPanel CLOSE", "wait 3",
            "click DialoguePanel SKIP", "click DialoguePanel SKIP", "wait 1" }).Concat(ToItem.Skip(4)).Concat(new[] { Wrong, Tool, "screen" }).ToArray()));
        Assert.Contains("shieldText: 2", screen);
        Assert.Contains("Peel_tape", screen);
    }

    /// <summary>
    /// In-process: both Refresh calls happen before Engine.Run lets the slot asset load. A count of
    /// exactly three children is what one build yields, so building the bar once per call would
    /// show as more children.
    /// </summary>
    [Fact]
    public void TwoRefreshesAtOnceBuildTheToolBarOnce()
    {
        PartsTests.LoadGameData();
        var player = new GameObject("PlayerData").AddComponent<PlayerData>();
        player.AddEquipeTool("ToolTape");
        player.AddEquipeTool("ToolClock");
        var slot = new GameObject("slot", typeof(Button), typeof(UIObject));
        new GameObject("icon", typeof(Image)).transform.SetParent(slot.transform);
        new GameObject("qty", typeof(TextMeshProUGUI)).transform.SetParent(slot.transform);
        Addressables.Register("slot", slot);
        var hud = new GameObject("ToolHUD").AddComponent<ToolHUD>();
        hud.panelObj = new AssetReference("slot");
        hud.Refresh();
        hud.Refresh();
        Engine.Run(1f);
        // two tool slots and a placeholder
        Assert.Equal(3, hud.content.Cast<Transform>().Count());
    }

    /// <summary>
    /// The price line shows a green 1.5 and a red 1.2 factor. Pressing the slot shows "-" for
    /// quantity, opens no popup and leaves the shield at 2, so the tool does nothing when pressed.
    /// The income follows the green factor: 10 + 20 × 1.5 = 40.
    /// </summary>
    [Fact]
    public void TheContractIsPassiveAndRaisesTheIncome()
    {
        using var run = Continue(tool: "ToolContract");
        using var game = new Session(run);
        string item = game.Screen(ToItem);
        Assert.Contains("itemPrice: 20(<color=green>1.5</color>)(<color=red>1.2</color>)", item);
        string pressed = game.Screen(Tool);
        Assert.Contains("qty: -", pressed);
        Assert.DoesNotContain("panel GeneralPopupPanel", pressed);
        Assert.Contains("shieldText: 2", pressed);
        game.Screen(GameRun.Shown(item));
        Assert.Contains("coinBase: 40", game.Screen("wait 2"));
    }

    /// <summary>
    /// The level ends between 24 s and 28 s after ToItem. The bill then names day 1 of 3, plays its
    /// window sound and removes the action bar.
    /// </summary>
    [Fact]
    public void TheClockRunningOutClosesTheShopAndOpensTheBill()
    {
        using var run = Continue();
        var screens = GameRun.Screens(Play(run, "wait 24", "screen", "wait 4", "screen"));
        Assert.DoesNotContain("panel BillPanel", screens[0]);
        Assert.Contains("panel BillPanel", screens[1]);
        Assert.Contains("title: 第1/3天账单", screens[1]);
        Assert.Contains("entryValue: -20", screens[1]);
        Assert.Contains("Window_open", screens[1]);
        Assert.DoesNotContain("actionIcon", screens[1]);
    }

    /// <summary>
    /// Sixty seconds waited while paused still leave the level running ten seconds after RESUME, so
    /// paused time does not count. Exiting then leads to the menu's journal view and theme music.
    /// </summary>
    [Fact]
    public void PauseStopsTheClockAndExitReturnsToTheMenu()
    {
        using var run = Continue();
        var screens = GameRun.Screens(Play(run, "press Pause", "wait 60", "screen", "click PausePanel RESUME", "wait 10", "screen",
            "press Pause", "click PausePanel EXIT", "click GeneralPopupPanel YES", "wait 1", "screen"));
        Assert.Contains("panel PausePanel", screens[0]);
        Assert.Contains("(paused)", screens[0]);
        Assert.Contains("actionIcon", screens[1]);
        Assert.DoesNotContain("panel PausePanel", screens[1]);
        Assert.DoesNotContain("panel BillPanel", screens[1]);
        Assert.Contains("view JournalBookView", screens[2]);
        Assert.Contains("music Profix_main_theme", screens[2]);
        Assert.DoesNotContain("panel PausePanel", screens[2]);
    }
    #endregion

    #region Rules
    /// <summary>
    /// The miss is spent on the first gesture, so only draws[1] is left to finish the item. It ends
    /// as Object_fixed, not perfect, yet the bill still adds the full 20: 10 + 20 = 30.
    /// </summary>
    [Fact]
    public void AMissCostsOneDurabilityAndTheRepairIsNotPerfect()
    {
        using var run = Continue();
        using var game = new Session(run);
        string[] draws = GameRun.Shown(game.Screen(ToItem));
        game.Screen(Wrong);
        string done = game.Screen(draws[1]);
        Assert.Contains("Object_fixed", done);
        Assert.DoesNotContain("Object_perfect", done);
        Assert.Contains("coinBase: 30", game.Screen("wait 2"));
    }

    /// <summary>
    /// Each of the seven rounds skips the next customer's dialogue, misses three times and waits
    /// for the item to close. Up to ten fresh runs are tried. The test passes once any output
    /// contains Gesture_success, which the misses alone cannot earn. Every run must still show
    /// Gesture_failed, so the misses reach the item.
    /// </summary>
    [Fact]
    public void WithTheHammerEquippedAMissIsSometimesAutoCorrected()
    {
        // The hammer's EXTRA gives each miss a 10% chance: about twelve misses a level, a few levels.
        var commands = new List<string>(ToItem.Take(6));
        for (int i = 0; i < 7; i++)
        {
            commands.AddRange(new[] { "click DialoguePanel SKIP", "click DialoguePanel SKIP", "wait 1", Wrong, Wrong, Wrong, "screen", "wait 3" });
        }
        bool corrected = false;
        for (int tries = 0; tries < 10 && !corrected; tries++)
        {
            using var run = Continue(tool: "ToolHammer");
            string output = run.Play(commands.ToArray());
            Assert.Contains("Gesture_failed", output);
            corrected = output.Contains("Gesture_success");
        }
        Assert.True(corrected);
    }

    /// <summary>
    /// Two repairs of c1Letter in the save set the relationship text shown at the customer's
    /// dialogue. The green 1.5 factor then lifts the income to 10 + 20 × 1.5 = 40.
    /// </summary>
    [Fact]
    public void AGoodRelationshipRaisesTheIncomeAndABadOneTheLossWithTheContract()
    {
        using (var run = Continue(repaired: "\"c1Letter:2\""))
        using (var game = new Session(run))
        {
            Assert.Contains("relationshipText: 友好", game.Screen(ToItem.Take(6).ToArray()));
            string item = game.Screen("click DialoguePanel SKIP", "wait 2");
            Assert.Contains("itemPrice: 20(<color=green>1.5</color>)", item);
            game.Screen(GameRun.Shown(item));
            Assert.Contains("coinBase: 40", game.Screen("wait 2"));
        }
        // Two damages of c1Letter, with the contract equipped, give a red 1.8 factor; two misses
        // break the item, and 10 − 20 × 1.8 = −26.
        using (var run = Continue(tool: "ToolContract", damaged: "\"c1Letter:2\""))
        {
            var screens = GameRun.Screens(Play(run, "screen", Wrong, Wrong, "wait 2", "screen"));
            Assert.Contains("itemPrice: 20(<color=green>1.5</color>)(<color=red>1.8</color>)", screens[0]);
            Assert.Contains("coinBase: -26", screens[1]);
        }
    }

    [Fact]
    public void TheClockShowsTheTimeItAddsAndItAndItsBuffLengthenTheLevel()
    {
        // 30 s of level, 10 s while the clock is equipped, 10 s more when it is used.
        using var run = Continue(tool: "ToolClock");
        // Without the clock the bill is open by 28 s (see the clock test above). Here 34 s still
        // shows none, thanks to the equipped clock's 10 s. The press adds 10 s more and empties
        // the quantity, so 43 s still shows no bill, and 47 s does.
        var screens = GameRun.Screens(Play(run, "wait 34", "screen", Tool, "screen", "wait 9", "screen", "wait 4", "screen"));
        Assert.DoesNotContain("panel BillPanel", screens[0]);
        Assert.Contains("diffText: + 10秒", screens[1]);
        Assert.Contains("Alarm_clock", screens[1]);
        Assert.Contains("qty: 0", screens[1]);
        Assert.DoesNotContain("panel BillPanel", screens[2]);
        Assert.Contains("panel BillPanel", screens[3]);
    }

    /// <summary>
    /// In-process: the 2-0 pattern is registered from its asset text, and the manager gets one
    /// second of engine time to initialise before recognition is wired. Each pass sets a new FLIPY
    /// GestureData over the same reference pattern and draws the Λ. A match on the second pass
    /// shows the flip is not applied on top of the first.
    /// </summary>
    [Fact]
    public void AGestureFlippedAgainIsMirroredOnceAsItsMarkerSays()
    {
        var data = PartsTests.LoadGameData();
        Addressables.Register("2-0", GesturePattern.FromText("2-0", File.ReadAllText(Path.Combine(Engine.AssetsPath, "Gesture", "2-0.txt"))), "Gesture");
        var manager = new GameObject("GestureManager").AddComponent<GestureManager>();
        CoroutineHandler.StartStaticCoroutine(manager.InitCo());
        Engine.Run(1f);
        manager.detector.OnRecognize.AddListener(manager.HandleGestureRecognized);
        manager.StartDetecting();
        // the V of 2-0 flipped in Y, on two items in a row: a Λ both times
        for (int item = 0; item < 2; item++)
        {
            manager.SetActiveGesture(new GestureData(data.GetRefGestureById("2-0"), SpecialGesture.FLIPY));
            manager.detector.AddStroke(new List<Vector2> { new Vector2(0, 0), new Vector2(50, 100), new Vector2(100, 0) });
            Assert.Equal("2-0", manager.GetCurrentGesture(true));
            manager.ClearActiveGesture();
        }
    }

    /// <summary>
    /// Three separate runs, because which items follow can vary; each run must show the radio and
    /// the officer as the first customer.
    /// </summary>
    [Fact]
    public void TheLevelsStoryItemComesFirst()
    {
        // Level 2 of the main story: the radio is one of three items, but always the first.
        for (int i = 0; i < 3; i++)
        {
            using var run = Continue(level: 2);
            string screen = GameRun.LastScreen(Play(run, "screen"));
            Assert.Contains("itemName: 收音机", screen);
            Assert.Contains("customerRenderer: <CustomerSprite/officer.png>", screen);
        }
    }
    #endregion
}
