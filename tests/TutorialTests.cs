// The tutorial chapter played from a new game with typed commands: each step's text, helper and
// onComplete, the ending and the menu; and the helpers' rules.
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class TutorialTests
{
    const string Dialogue = "press TutorialDialogueHelper/container/button";
    const string Click = "press TutorialClickHelper/container/button";
    /// <summary>Gesture 1-0, a line across, and 1-1, a line down.</summary>
    const string Across = "draw 0,50 100,50", Down = "draw 50,100 50,0";
    const string Skip = "click DialoguePanel SKIP";

    /// <summary>Into the tutorial chapter, through its intro and first level-start dialogue.</summary>
    static readonly string[] Start = { "wait 2", "click StartPanel NEW", "wait 1", "tap JournalBook", "wait 1",
        "press ChapterSelectPanel/chapterSelectRoot/ChapterSelectPanel.chapterSelectObj/button", "click GeneralPopupPanel YES", "wait 1",
        "click CutscenePanel SKIP", "click CutscenePanel CLOSE", "wait 1", Skip, Skip, Skip, Skip, "wait 1", Skip, "wait 1" };

    /// <summary>RefTutorial.csv's rows in play order: level,priority; the commands that bring the step
    /// up; the helper line and text it shows; the command that completes it.</summary>
    static readonly (string id, string before, string helper, string text, string done)[] Steps =
    {
        ("1,1", "", "dialogue down, no mask", "欢迎来到修理铺！我来教你怎么经营。", Dialogue),
        ("1,2", "", "click, mask on door", "点击门，开始营业。", Click),
        ("1,3", "", "dialogue up, mask on clock", "时钟走完，一天就结束了。", Dialogue),
        ("1,4", "", "dialogue down, no mask", "有客人来了！", Dialogue),
        ("1,5", "wait 3;" + Skip, "dialogue up, mask on customer", "修得好，客人会更喜欢你。", Dialogue),
        ("1,6", "", "gesture 1-0", "helpText: 照着提示画一条横线。", Across),
        ("1,7", "", "dialogue down, mask on coinHud", "修好了！修理费会加到这里。", Dialogue),
        ("1,8", "wait 4", "dialogue up, no mask", "每天结束时要付账单。", Dialogue),
        ("1,9", "click BillPanel CLOSE", "click, mask on billClose", "点击这里关闭账单。", Click),
        ("2,1", Skip, "dialogue down, mask on shopBtn", "商店开门了，可以买工具。", Dialogue),
        ("2,2", "", "click, mask on shopBtn", "点击打开商店。", Click),
        ("2,3", "", "click, mask on buyBtn", "买一卷胶带。", Click),
        ("2,4", "", "click, mask on equipBtn", "装备胶带。", Click),
        ("2,5", "", "click, mask on shopClose", "关闭商店。", Click),
        ("2,7", "tap Door", "dialogue down, mask on toolHud", "装备的工具在这里。", Dialogue),
        ("2,8", "wait 3;" + Skip, "dialogue up, no mask", "画错手势会损坏物品，损坏了要赔钱。", Dialogue),
        ("2,9", "", "dialogue down, no mask", "别灰心，今天先到这里。", Dialogue),
        ("2,10", "wait 4", "click, mask on billClose", "点击这里关闭账单。", Click),
        ("3,1", Skip, "click, mask on door", "最后一天，开门营业吧。", Click),
        ("3,2", "wait 3;" + Skip, "click, mask on toolSlot", "用胶带给物品恢复耐久。", Click),
        ("3,3", "", "dialogue down, mask on actionBar", "自己画出动作栏上的手势来修好它。", Dialogue),
        ("3,4", Across + ";" + Down, "dialogue up, no mask", "干得漂亮！", Dialogue),
        ("3,5", "wait 4", "click, mask on billClose", "点击这里关闭账单。", Click),
        ("3,6", Skip + ";wait 2;click CutscenePanel SKIP;click CutscenePanel CLOSE;wait 2;click GameOverPanel SKIP;wait 4",
            "dialogue up, no mask", "恭喜你学会了修理！", Dialogue),
    };

    static IEnumerable<string> Before(string commands) => commands.Split(';', StringSplitOptions.RemoveEmptyEntries);

    /// <summary>A new game (the first-launch intro seen); returns the screens printed.</summary>
    static string[] Play(IEnumerable<string> commands)
    {
        using var run = new GameRun().NoIntro();
        return run.Play(commands.ToArray()).Replace("\r", "").Split("\ntime ");
    }

    /// <summary>The chapter played once: each step's screen while up and a second after, the ending, the menu.</summary>
    static readonly Lazy<string[]> Walk = new(() => Play(Start.Concat(Steps.SelectMany(step => Before(step.before).Concat(new[] { "wait 3", "screen", step.done, "wait 1", "screen" })))
        .Concat(new[] { "wait 2", "click GameOverPanel CONTINUE", "wait 2", "screen", "click ObjectUnlockPanel CLOSE", "wait 2", "screen" })));

    static string Shown(string id) => Walk.Value[2 * Array.FindIndex(Steps, s => s.id == id)];
    static string After(string id) => Walk.Value[2 * Array.FindIndex(Steps, s => s.id == id) + 1];

    [Fact]
    public void PlaysTheChapterThroughItsStepsToItsEndingAndTheMenu()
    {
        foreach (var step in Steps)
        {
            // up with its text typed out, in the tutorial scene, until its click or gesture
            Assert.Contains("scene Tutorial\ntutorial " + step.helper + "\n", Shown(step.id));
            Assert.Contains(step.text + "\n", Shown(step.id));
            Assert.DoesNotContain(step.text + "\n", After(step.id));
        }
        Assert.Contains("desc: 解锁结局：出师", Walk.Value[2 * Steps.Length]);
        Assert.Contains("view JournalBookView", Walk.Value[2 * Steps.Length + 1]);
        Assert.DoesNotContain("panel ", Walk.Value[2 * Steps.Length + 1]);
        Assert.DoesNotContain("scene Tutorial", Walk.Value[2 * Steps.Length + 1]);
    }

    [Fact]
    public void LoadoutStepsOpenTheShopBuyEquipCloseItAndOpenTheDoor()
    {
        // ACTIVATE_SHOP_BTN, OPEN_SHOP_BTN, BUY_TOOL, EQUIP_TOOL, CLOSE_PANEL
        Assert.Contains("[Shop] Shop (disabled)", Shown("2,1"));
        Assert.Contains("[Shop] Shop\n", After("2,1"));
        Assert.Contains("panel ShopPanel", After("2,2"));
        Assert.Contains("coinBase: 30", Shown("2,3"));
        Assert.Contains("coinBase: 20", After("2,3"));
        Assert.Contains("itemObject#1/equipe] \n  qty: 1", After("2,3"));
        Assert.Contains("itemObject#1/unequipe]", After("2,4"));
        Assert.Contains("ToolHUD.panelObj] \n  icon: <ToolSprite/ToolTape.png>", After("2,4"));
        Assert.DoesNotContain("panel ShopPanel", After("2,5"));
        // LOAD_GAME_STATE: the door opens the level
        Assert.Contains("view DoorView\n", Shown("1,2"));
        Assert.Contains("view DoorView (not interactable)", After("1,2"));
        Assert.Contains("goalBase: 10", Shown("1,3"));
    }

    [Fact]
    public void LevelStepsRepairDamageUseTheToolWaitAndEndTheDay()
    {
        // REPAIR_ITEM: the lamp is repaired for its price, shown at once; END_GAME_STATE: the clock runs out, the bill opens
        Assert.Contains("entryName: 台灯\n  entryValue: +20", Shown("1,8"));
        Assert.Contains("fill: 9", Shown("1,7"));
        Assert.Contains("coinBase: 40", Shown("1,7"));
        Assert.Contains("fill: 0%", After("1,7"));
        // DAMAGE_ITEM: the cup loses all its durability and costs its price
        Assert.Contains("shieldText: 0", After("2,8"));
        Assert.Contains("entryName: 茶杯\n  entryValue: -10", Shown("2,10"));
        // USE_TOOL: the tape adds one durability and is used up
        Assert.Contains("shieldText: 2", Shown("3,2"));
        Assert.Contains("shieldText: 3", After("3,2"));
        Assert.Contains("qty: 0", After("3,2"));
        // WAIT_FOR_REPAIR: no step until the player's gestures repair the kettle
        Assert.DoesNotContain("tutorial ", After("3,3"));
        Assert.Contains("actionIcon: <GestureSprite/1-0.png>", After("3,3"));
        Assert.Contains("entryName: 水壶\n  entryValue: +20", Shown("3,5"));
    }

    [Fact]
    public void ClosingTheBillStartsTheNextDayOnce()
    {
        // CLOSE_PANEL of the bill; the bill itself cannot be clicked under the step's overlay
        Assert.Contains("the tutorial's overlay is up", Shown("1,9"));
        Assert.DoesNotContain("panel BillPanel", After("1,9"));
        Assert.Contains("display: 2/3", After("1,9"));
        Assert.Contains("display: 3/3", After("2,10"));
    }

    [Fact]
    public void FirstClickFinishesTheTextAndTheNextGoesOn()
    {
        string[] s = Play(Start.Concat(new[] { "screen", Dialogue, "screen", Dialogue, "screen", Click, "screen", Click, "screen" }));
        Assert.Contains("tutorial dialogue down, no mask\npanelText: 欢迎", s[0]);
        Assert.DoesNotContain("经营。", s[0]);
        Assert.Contains("tutorial dialogue down, no mask\npanelText: 欢迎来到修理铺！我来教你怎么经营。\n", s[1]);
        Assert.Contains("tutorial click, mask on door\npanelText: 点击", s[2]);
        Assert.DoesNotContain("营业。", s[2]);
        Assert.Contains("tutorial click, mask on door\npanelText: 点击门，开始营业。\n", s[3]);
        Assert.Contains("view DoorView\n", s[3]);
        Assert.Contains("view DoorView (not interactable)", s[4]);
    }

    [Fact]
    public void GestureStepWaitsForItsOwnGestureOnly()
    {
        string[] s = Play(Start.Concat(Steps.Take(5).SelectMany(step => Before(step.before).Append("wait 3").Append(step.done)))
            .Concat(new[] { "wait 3", "screen", Down, "wait 1", "screen", Across, "wait 1", "screen" }));
        // the item's other gesture neither ends the step nor reaches the level
        Assert.Contains("tutorial gesture 1-0", s[1]);
        Assert.Contains("actionIcon: <GestureSprite/1-0.png>\n  NONE: <NONE>\n  actionIcon: <GestureSprite/1-1.png>", s[1]);
        Assert.Contains("shieldText: 2", s[1]);
        Assert.DoesNotContain("tutorial gesture", s[2]);
        Assert.Contains("tutorial dialogue down, mask on coinHud", s[2]);
    }
}
