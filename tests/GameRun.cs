// Runs the game's start (play/) as a player would: a fresh process with its own save folder, fed
// typed commands on standard input; returns what it printed.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    public readonly string saveFolder = Path.Combine(Path.GetTempPath(), "profix-test-" + Guid.NewGuid().ToString("N"));

    public string Play(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Play.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["PROFIX_DATA"] = saveFolder;
        using Process process = Process.Start(start);
        var errors = process.StandardError.ReadToEndAsync();
        process.StandardInput.WriteLine(string.Join("\n", commands));
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Log = errors.Result;
        return output;
    }

    /// <summary>The last screen printed: what follows the screen before it.</summary>
    public static string LastScreen(string output)
    {
        string[] blocks = output.Replace("\r", "").Split("\ntime ");
        string last = blocks[blocks.Length - 2];
        return blocks.Length > 2 ? last.Substring(last.IndexOf('\n') + 1) : last;
    }

    /// <summary>What the last run logged (Debug.Log goes to standard error).</summary>
    public string Log { get; private set; }

    public void Dispose()
    {
        if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
    }
}
