// The start and the StartPanel's jobs, played from the game's start with typed commands.
using System.IO;
using Xunit;

/// <summary>
/// Every test opens a GameRun on a fresh save folder and plays typed commands from the game's
/// start, reading the printed screens and the save.
/// </summary>
public class StartTests
{
    /// <summary>
    /// Leads every command list so that loading has finished before the first click.
    /// </summary>
    const string Ready = "wait 2";

    /// <summary>A save whose current chapter is chapter1, as one left by a started chapter.</summary>
    static void SaveWithChapter(GameRun run)
    {
        // Enough of a save for CONTINUE to be enabled and for the loadout to show the equipped
        // tape.
        run.Save("currentChapterRefId: 'chapter1', currentCoin: 10, currentLevel: 1, currentEquippedTools: ['ToolTape'], currentToolInventory: ['ToolTape:1']");
    }

    [Fact]
    public void StartShowsLoadingThenTheStartPanelWithItsMusic()
    {
        using var run = new GameRun();
        // The screen is printed both before and after Ready, so the loading screen and the start
        // panel are both captured.
        string screen = run.Play("screen", Ready, "screen");
        Assert.Contains("loading Loading Database", screen);
        // Only the part from the first "time 0" marker on is checked, and the loading line must
        // not appear in it.
        string after = screen.Substring(screen.IndexOf("time 0"));
        Assert.Contains("panel StartPanel", after);
        Assert.Contains("[StartPanel/NEW]", after);
        Assert.Contains("music Profix_main_theme", after);
        Assert.DoesNotContain("loading", after);
        Assert.True(File.Exists(Path.Combine(run.saveFolder, "savedGame.txt")), "a first start writes a new save");
    }

    [Fact]
    public void FirstLaunchPlaysTheIntroOnce()
    {
        using var run = new GameRun();
        // The intro plays on the first start, then a popup is answered YES.
        string first = run.Play(Ready, "screen", "click CutscenePanel SKIP", "click CutscenePanel CLOSE", "wait 1", "screen", "click GeneralPopupPanel YES", "screen");
        Assert.Contains("panel CutscenePanel", first);
        Assert.Contains("小镇街角", first);
        Assert.Contains("欢迎来到修理铺", first);
        Assert.DoesNotContain("panel GeneralPopupPanel", GameRun.LastScreen(first));
        // A second Play on the same run reuses its save folder, so the intro, already seen, does
        // not come again.
        string second = run.Play(Ready, "screen");
        Assert.DoesNotContain("panel CutscenePanel", second);
    }

    [Fact]
    public void NewWithoutASaveGoesStraightToTheMenu()
    {
        using var run = new GameRun();
        // Marks the intro as seen, so no cutscene comes between the start panel and the menu.
        run.NoIntro();
        string screen = run.Play(Ready, "click StartPanel NEW", "wait 1", "screen");
        Assert.DoesNotContain("panel StartPanel", screen);
        Assert.DoesNotContain("panel GeneralPopupPanel", screen);
        Assert.Contains("view JournalBookView", screen);
        Assert.Contains("view CollectionView", screen);
        Assert.Contains("view ForumView", screen);
    }

    [Fact]
    public void NewWithASaveAsksFirst()
    {
        using var run = new GameRun();
        SaveWithChapter(run);
        // Answering NO leaves the save alone and keeps the start panel up.
        string no = run.Play(Ready, "click StartPanel NEW", "screen", "click GeneralPopupPanel NO", "screen");
        Assert.Contains("开始新游戏会清除当前进度", no);
        Assert.Contains("panel StartPanel", GameRun.LastScreen(no));
        Assert.DoesNotContain("panel GeneralPopupPanel", GameRun.LastScreen(no));
        // Answering YES starts the new game and goes to the menu.
        string yes = run.Play(Ready, "click StartPanel NEW", "click GeneralPopupPanel YES", "wait 1", "screen");
        Assert.DoesNotContain("panel StartPanel", yes);
        Assert.Contains("view JournalBookView", yes);
    }

    [Fact]
    public void ContinueIsEnabledOnlyWithASaveAndGoesToTheLoadout()
    {
        using var run = new GameRun();
        // With no save yet, CONTINUE is printed as disabled.
        Assert.Contains("[StartPanel/continueBtn] CONTINUE (disabled)", run.Play(Ready, "screen"));
        SaveWithChapter(run);
        string screen = run.Play(Ready, "screen", "click StartPanel CONTINUE", "wait 1", "screen");
        // Carriage returns are removed so the "\n" after CONTINUE matches whatever line endings
        // the screen text uses.
        Assert.Contains("[StartPanel/continueBtn] CONTINUE\n", screen.Replace("\r", ""));
        string after = GameRun.LastScreen(screen);
        Assert.DoesNotContain("panel StartPanel", after);
        Assert.DoesNotContain("view JournalBookView", after);
        Assert.Contains("hud ToolHUD", after);
        // a tutorial chapter's shop stays off until its ACTIVATE_SHOP_BTN step
        run.Save("currentChapterRefId: 'tutorial', currentLevel: 1, currentStoryRefId: 'storyTutorial'");
        Assert.Contains("[Shop] Shop (disabled)", run.Play(Ready, "click StartPanel CONTINUE", "wait 1", "screen"));
    }

    [Fact]
    public void AboutShowsTheCreditsWithOnlyOk()
    {
        using var run = new GameRun();
        run.NoIntro();
        string screen = run.Play(Ready, "click StartPanel OPEN_ABT", "screen", "click StartPanel NEW", "wait 1", "screen");
        // The first screen printed is the one right after the About popup opens.
        string popup = GameRun.Screens(screen)[0];
        Assert.Contains("我们的团队", popup);
        Assert.Contains("[GeneralPopupPanel/okBtn]", popup);
        Assert.DoesNotContain("confirmBtn", popup);
        Assert.DoesNotContain("cancelBtn", popup);
        // the popup covers the StartPanel: its NEW is refused
        Assert.Contains("the GeneralPopupPanel is in the way", screen);
        Assert.Contains("panel StartPanel", GameRun.LastScreen(screen));
    }

    [Theory]
    [InlineData("{ not json")]
    [InlineData("{\"currentChapterRefId\":\"chapter1\",\"currentCoin\":30}")]
    public void ACorruptSaveIsDeletedAndANewGameStarts(string text)
    {
        using var run = new GameRun();
        // The bad save is in place before the game starts, so the game reads it at startup.
        Directory.CreateDirectory(run.saveFolder);
        File.WriteAllText(Path.Combine(run.saveFolder, "savedGame.txt"), text);
        string screen = run.Play(Ready, "screen");
        Assert.Contains("[StartPanel/continueBtn] CONTINUE (disabled)", screen);
        // The corrupt file is replaced by a new save that starts with 0 coins.
        Assert.Contains("\"currentCoin\": 0", File.ReadAllText(Path.Combine(run.saveFolder, "savedGame.txt")));
        Assert.Contains("Data Format Error", run.Log);
    }
}
