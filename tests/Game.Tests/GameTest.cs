using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Base of every test: a fresh data folder (GAME_DATA_PATH) and an empty engine.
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
}
