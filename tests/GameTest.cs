using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh in a scene of the example, with its saved progress in a
/// temporary file; what the game prints is kept in Out. No script may throw along the way.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Out = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs);
        Engine.Reset();
        Scenes.Register();
        UnityEngine.Random.InitState(7);
        Console.SetOut(Out);
    }

    protected static void Start(string scene) { Host.Start(scene); }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command);
    }

    protected static GameObject Go(string name) { return Host.Find(name); }

    protected static T Get<T>(string name) { return Go(name).GetComponent<T>(); }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefs);
        Assert.Empty(Engine.Errors);
    }
}
