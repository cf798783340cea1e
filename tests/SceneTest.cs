using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets the start's scene, fresh, over its own PlayerPrefs file.</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string prefs = Path.GetTempFileName();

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
