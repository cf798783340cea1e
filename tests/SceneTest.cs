using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets the start's scene, fresh, over its own PlayerPrefs file.</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string prefs = Path.GetTempFileName();
    public const string Address = "http://127.0.0.1:5181";
    public static readonly string Root = FindRoot();

    static string FindRoot()
    {
        var d = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(d, "Ludo.csproj"))) d = Path.GetDirectoryName(d.TrimEnd('/'));
        return d;
    }

    // The web API's host names reach the server stand-in through the proxy setting, as the README says.
    static SceneTest()
    {
        Environment.SetEnvironmentVariable("http_proxy", Address);
        Environment.SetEnvironmentVariable("GAMESPARKS_URL", Address);
    }

    /// <summary>Starts the server stand-in as a process and waits until it answers.</summary>
    protected static Process StartServer(double matchTimeout = 3)
    {
        var server = Process.Start(new ProcessStartInfo("dotnet", $"{Root}/stubs/Server/bin/Debug/net10.0/Server.dll --urls {Address} --data {Root}/stubs/Server/data.json --match-timeout {matchTimeout}") { RedirectStandardOutput = true });
        using var client = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { UseProxy = false });
        for (int i = 0; i < 100; i++)
        {
            try { client.GetAsync(Address + "/ready.png").Wait(); return server; }
            catch { Thread.Sleep(100); }
        }
        throw new Exception("the server stand-in did not start");
    }

    /// <summary>Runs frames in real time until the condition holds.</summary>
    protected static void Until(Func<bool> condition, double seconds = 15)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            Engine.Frame(1 / 30f);
            Thread.Sleep(10);
        }
    }

    protected SceneTest(string seed = null)
    {
        File.WriteAllText(prefs, seed ?? "{}");
        Environment.SetEnvironmentVariable("LUDO_PREFS", prefs);
        Start();
    }

    // A start of the program: the scene, built anew, and its first frame.
    protected void Start()
    {
        Engine.Clear();
        Scene.Build();
        Engine.Frame(1 / 30f);
    }

    protected void Do(params string[] commands)
    {
        foreach (var c in commands) Program.Run(c.Split(' '));
    }

    protected static GameObject O(string name) => Scene.named[name];
    protected static T C<T>(string name) => O(name).GetComponent<T>();
    protected static string Text(string name) => C<UnityEngine.UI.Text>(name).text;

    protected static string Output(Action action)
    {
        var old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { action(); } finally { Console.SetOut(old); }
        return w.ToString();
    }

    // Opens a piece and puts it on a node of the first board.
    protected static void Place(string name, int node)
    {
        var p = C<puck>(name);
        p.isOpen = p.player_start = true;
        p.previousCount = node;
        p.isHome = node >= 52;
        p.transform.position = C<player_sc>("GM").grid.transform.GetChild(0).GetChild(node).position;
    }

    // Seeds Random so that its next draw passes the test.
    protected static void Seed(Func<System.Random, bool> draw)
    {
        int seed = 0;
        while (!draw(new System.Random(seed))) seed++;
        UnityEngine.Random.InitState(seed);
    }

    protected static void Frames(float seconds, float frame = 1 / 30f)
    {
        for (float t = 0; t < seconds; t += frame) Engine.Frame(frame);
    }

    public virtual void Dispose()
    {
        Engine.Clear();
        File.Delete(prefs);
    }
}
