using System;
using System.Diagnostics;
using System.IO;
using Fungus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base of every test: a fresh data folder (GAME_DATA_PATH) and an empty engine; the game's scenes
/// come from the start's builders (example/Scenes.cs).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath;

    protected GameTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        Host.Reset();
    }

    public void Dispose()
    {
        Host.Reset();
        Directory.Delete(DataPath, true);
    }

    /// <summary>
    /// Clicks the shown button of that name, as the player would.
    /// </summary>
    protected static void Click(string name)
    {
        Button button = Build.Button(name);
        Assert.True(button != null, "no button " + name + " is shown");
        button.onClick.Invoke();
    }

    /// <summary>
    /// Runs frames until the condition holds. Saves and loads read and write files on a worker
    /// thread, so the wait is bounded by real time (10 s) rather than by simulated time.
    /// </summary>
    protected static void RunUntil(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed.TotalSeconds < 10, "the condition never held");
            Host.Frame();
        }
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        T found = Build.Find<T>();
        Assert.True(found != null, "no " + typeof(T).Name + " in the scene");
        return found;
    }
}

/// <summary>
/// A command that only counts its runs: the mark a test puts in the blocks a command should start.
/// </summary>
public class Mark : Command
{
    public int Runs;

    public override void OnEnter()
    {
        Runs++;
        Continue();
    }
}
