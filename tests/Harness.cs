// Shared test set-up: each test gets a fresh data folder (GAME_DATA_DIR) and a fresh engine world.
// Tests run one at a time, because the engine stand-in is one world per process.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string DataDir;

    protected GameTest()
    {
        DataDir = Path.Combine(Path.GetTempPath(), "match3-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("GAME_SEED", "1");
        PlayerLoop.Reset();
    }

    /// <summary>Runs frames of the player's fixed time for this many seconds.</summary>
    protected static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += GamePlayer.FrameTime) PlayerLoop.Frame(GamePlayer.FrameTime);
    }

    /// <summary>A live object with the given game component, woken as in a scene.</summary>
    protected static T Spawn<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
