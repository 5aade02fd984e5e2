// Parts that nothing in the game starts, called directly in-process on the engine stand-in.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test starts from Engine.Reset, directly or through LoadGameData, so no state is left over
/// from an earlier test.
/// </summary>
public class PartsTests
{
    /// <summary>A fresh engine with the game's tables loaded.</summary>
    internal static GameData LoadGameData()
    {
        Engine.Reset();
        var data = new GameObject("GameData").AddComponent<GameData>();
        // The loading coroutine only advances while the engine runs frames, so Run(3f) below is
        // what lets it finish before the data is handed back.
        CoroutineHandler.StartStaticCoroutine(data.LoadDataCo(new LoadingOpration()));
        Engine.Run(3f);
        return data;
    }

    [Fact]
    public void DataDownloaderSavesEveryTableFromTheSetAddress()
    {
        Engine.Reset();
        _ = Engine.AssetsPath; // found before the working directory changes
        // Binding a listener to port 0 lets the system pick a free port; the listener is stopped
        // at once, and only its number is kept for the HTTP server.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var server = new HttpListener();
        // HttpListener only accepts prefixes that end in a slash.
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        // Serves one request at a time until the listener stops. GetContext throws once the
        // listener is closed at the end of the test, and the catch ends the thread there. The
        // thread is a background thread, so it cannot keep the test process alive.
        new Thread(() =>
        {
            while (server.IsListening)
            {
                HttpListenerContext context;
                try { context = server.GetContext(); } catch { return; }
                string gid = context.Request.QueryString["gid"];
                // The RefItem sheet (gid 0) fails.
                context.Response.StatusCode = gid == "0" ? 404 : 200;
                // The body echoes the requested gid, so the RefText.csv check below can tell that
                // the file came from the request for its own gid.
                byte[] body = Encoding.UTF8.GetBytes("id,gid\n1," + gid + "\n");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();

        // saveCsvPath is relative to the project folder (Unity's working directory): use a temp one.
        string cwd = Directory.GetCurrentDirectory();
        // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder.
        string project = Path.Combine(Path.GetTempPath(), "profix-dl-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(project, "Assets", "Data"));
        // Standard error is captured so the test can check that the failed RefItem table is
        // reported; the old writer is kept so it can be put back.
        var errors = new StringWriter();
        TextWriter oldError = Console.Error;
        var operation = new LoadingOpration();
        try
        {
            // Points the download at the local server instead of any outside address; the variable
            // is cleared again in the finally block.
            Environment.SetEnvironmentVariable("PROFIX_WEB", $"http://127.0.0.1:{port}");
            Directory.SetCurrentDirectory(project);
            Console.SetError(errors);
            CoroutineHandler.StartStaticCoroutine(DataDownloader.DownloadGameData(operation));
            var watch = Stopwatch.StartNew();
            // Drives frames until the operation reports completion or 20 seconds pass. The negated
            // test also keeps looping on a NaN percentage, and Sleep(1) gives the server thread
            // time to answer.
            while (!(operation.percentage >= 1f) && watch.ElapsedMilliseconds < 20000)
            {
                Engine.Frame();
                Thread.Sleep(1);
            }
            string data = Path.Combine(project, "Assets", "Data");
            Assert.Equal(1f, operation.percentage);
            Assert.Equal("id,gid\n1,1957654851\n", File.ReadAllText(Path.Combine(data, "RefText.csv")));
            // Seventeen files and none for RefItem: the table answered with 404 is reported, not
            // written.
            Assert.Equal(17, Directory.GetFiles(data).Length);
            Assert.False(File.Exists(Path.Combine(data, "RefItem.csv")));
            Assert.Contains("RefItem", errors.ToString());
        }
        finally
        {
            // Restored in the finally block so a failed assert cannot leave later tests with the
            // temp folder as their working directory or with the redirected error stream; the
            // recursive Delete removes the downloaded tables too.
            Console.SetError(oldError);
            Directory.SetCurrentDirectory(cwd);
            Environment.SetEnvironmentVariable("PROFIX_WEB", null);
            Directory.Delete(project, true);
        }
    }

    [Fact]
    public void RemoteSettingConnectorAnswersTheTestFlightFlag()
    {
        Engine.Reset();
        string file = Path.GetTempFileName();
        // Only chapter2's key is in the file, so chapter3 has nothing to read.
        File.WriteAllText(file, "TEST_FLIGHT_chapter2=true\n");
        // Nullable results let the asserts tell a callback that never ran (null) apart from one
        // that answered false.
        bool? answer = null, unset = null;
        try
        {
            Environment.SetEnvironmentVariable("PROFIX_REMOTE_CONFIG", file);
            new RemoteSettingConnector("chapter2").RequestTestFlightConfig(value => answer = value);
            Engine.Run(1f);
            // With no TEST_FLIGHT_chapter3 entry, the expected answer is false, not a missing
            // callback.
            new RemoteSettingConnector("chapter3").RequestTestFlightConfig(value => unset = value);
            Engine.Run(1f);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PROFIX_REMOTE_CONFIG", null);
            File.Delete(file);
        }
        Assert.True(answer);
        Assert.False(unset);
    }

    [Fact]
    public void TMPTestListsEveryText()
    {
        GameData data = LoadGameData();
        var test = new GameObject("TMPTest").AddComponent<TMPTest>();
        Engine.Run(3f);
        // RemoveEmptyEntries drops the empty piece after the final newline, so the count is one
        // per text.
        string[] lines = test.displayBase.text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(data.GetRefTextList().Count, lines.Length);
        // Each line has the form "[id] text", with a trailing space after the text.
        Assert.Contains("[achievementPanel10001] 成就 ", lines);
        Assert.Contains(lines, line => line.StartsWith("[event10001] "));
    }

    [Fact]
    public void ConnectionScreenFollowsItsStatus()
    {
        Engine.Reset();
        var go = new GameObject("ConnectionScreen");
        var container = new GameObject("Container");
        container.transform.SetParent(go.transform);
        // The container starts inactive, so the activeSelf check below shows that Open turned it
        // on.
        container.SetActive(false);
        var screen = go.AddComponent<ConnectionScreen>();
        var status = new ConnectionStatus { desription = "Connecting" };
        screen.Open(status);
        Engine.Frame();
        Assert.True(container.activeSelf);
        Assert.Equal("Connecting", screen.displayText.text);
        // Only the status object changes here; the text follows it after one frame, so the screen
        // reads the status each frame rather than once in Open.
        status.desription = "Connected";
        Engine.Frame();
        Assert.Equal("Connected", screen.displayText.text);
        // Close hides the container without waiting for a frame.
        screen.Close();
        Assert.False(container.activeSelf);
    }

    [Fact]
    public void PCInputHandlerGivesTheMappedGesture()
    {
        LoadGameData();
        var handler = new PCInputHandler();
        handler.Init();
        // Nothing is pressed yet, so no gesture is given.
        Assert.Null(handler.GetInputGesture());
        Input.PressKey(KeyCode.Alpha3);
        // Alpha3 maps to gesture "2-0" in the loaded tables.
        Assert.Equal("2-0", handler.GetInputGesture().GetId());
        // The press lasts one frame: after the next frame no gesture is given.
        Engine.Frame();
        Assert.Null(handler.GetInputGesture());
    }
}
