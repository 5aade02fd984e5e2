// Runs the game's start (play/) as a player would: a fresh process with its own save folder, fed
// typed commands on standard input; returns what it printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    public readonly string saveFolder = Path.Combine(Path.GetTempPath(), "profix-test-" + Guid.NewGuid().ToString("N"));
    /// <summary>The Assets folder the game reads (PROFIX_ASSETS); the project's own when null.</summary>
    public string assets;

    /// <summary>The first-launch intro was seen on an earlier start.</summary>
    public GameRun NoIntro()
    {
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(saveFolder).FullName, "PlayerPrefs.txt"), "FIRST_TIME=1");
        return this;
    }

    /// <summary>A save as the game writes one, every field empty but for the given fields (JSON,
    /// e.g. "currentChapterRefId: 'chapter1'"); the intro seen.</summary>
    public GameRun Save(string fields)
    {
        JObject save = JObject.Parse("{playerName: null, playerRankPoint: 0, completedEndingList: [], completedChapterList: [], completedAchievementList: [], " +
            "completedStoryList: [], achievementCounterList: [], itemDamagedRecord: [], itemRepairedRecord: [], currentChapterRefId: '', currentCoin: 0, " +
            "currentLevel: 0, currentAdWatched: 0, currentStoryRefId: '', currentEquippedTools: [], currentToolInventory: [], " +
            "currenGameRecord: [], currentItemRecord: [], currentToolUseCount: []}");
        save.Merge(JObject.Parse("{" + fields + "}"));
        File.WriteAllText(Path.Combine(NoIntro().saveFolder, "savedGame.txt"), save.ToString());
        return this;
    }

    /// <summary>The game's start in a process of its own with this save folder.</summary>
    public Process Start()
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Play.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["PROFIX_DATA"] = saveFolder;
        if (assets != null) start.Environment["PROFIX_ASSETS"] = assets;
        return Process.Start(start);
    }

    public string Play(params string[] commands)
    {
        using Process process = Start();
        var errors = process.StandardError.ReadToEndAsync();
        process.StandardInput.WriteLine(string.Join("\n", commands));
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Log = errors.Result;
        return output;
    }

    /// <summary>The screens printed, in order from 0, each ending with its time line.</summary>
    public static string[] Screens(string output)
    {
        return Regex.Matches(output.Replace("\r", ""), @"(?s).*?^time .*?$", RegexOptions.Multiline).Select(m => m.Value).ToArray();
    }

    /// <summary>The last screen printed.</summary>
    public static string LastScreen(string output)
    {
        return Screens(output).Last();
    }

    /// <summary>A draw command for each stroke of each gesture the action bar shows, from its shape file.</summary>
    public static string[] Shown(string screen)
    {
        return screen.Split('\n').Where(l => l.Contains("actionIcon: <GestureSprite/"))
            .Select(l => l.Substring(l.IndexOf('/') + 1).Replace(".png>", "").Trim())
            .SelectMany(id => File.ReadAllLines(Path.Combine(UnityEngine.Engine.AssetsPath, "Gesture", id + ".txt")).Select(s => "draw " + s)).ToArray();
    }

    /// <summary>What the last run logged (Debug.Log goes to standard error).</summary>
    public string Log { get; private set; }

    public void Dispose()
    {
        if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
    }
}

/// <summary>The game played a few commands at a time, so a test can act on what a screen shows.</summary>
public sealed class Session : IDisposable
{
    readonly Process process;
    readonly StringBuilder log = new StringBuilder();

    public Session(GameRun run)
    {
        process = run.Start();
        process.ErrorDataReceived += (sender, e) => log.AppendLine(e.Data);
        process.BeginErrorReadLine();
    }

    /// <summary>Runs the commands, then returns the screen printed after them.</summary>
    public string Screen(params string[] commands)
    {
        foreach (string command in commands.Append("screen")) process.StandardInput.WriteLine(command);
        var text = new StringBuilder();
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("time ")) text.AppendLine(line);
        return text.ToString().Replace("\r", "");
    }

    /// <summary>Ends the game; returns what it logged.</summary>
    public string End()
    {
        process.StandardInput.Close();
        process.WaitForExit();
        return log.ToString();
    }

    public void Dispose()
    {
        if (!process.HasExited) End();
        process.Dispose();
    }
}
