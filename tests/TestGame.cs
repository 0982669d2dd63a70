using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Puts each test on a fresh data folder and a fresh engine.
/// </summary>
public static class TestGame
{
    public static void Fresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        Engine.Reset();
    }

    /// <summary>
    /// A new launch on the same data folder: the engine starts over and reads the prefs file again.
    /// </summary>
    public static void Restart()
    {
        Engine.Reset();
    }
}
