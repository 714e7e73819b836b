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

/// <summary>A test that plays through the player, as a person at the device would; signed out after.</summary>
public abstract class PlayerTest : GameTest
{
    protected readonly GamePlayer Player = new GamePlayer(TextWriter.Null);

    /// <summary>Runs the player's frames until what show prints holds the text, then what it prints.</summary>
    protected string ShowWhen(string text, float seconds = 20)
    {
        string shown = Player.Show();
        for (float t = 0; t < seconds && !shown.Contains(text); t += 0.1f)
        {
            Player.Wait(0.1f);
            shown = Player.Show();
        }
        Assert.Contains(text, shown);
        return shown;
    }

    /// <summary>Runs the player's frames until the active object at the path is there, then what show prints.</summary>
    protected string ShowWhenFound(string path, float seconds = 20)
    {
        for (float t = 0; t < seconds && GamePlayer.Find(path) == null; t += 0.1f) Player.Wait(0.1f);
        Assert.NotNull(GamePlayer.Find(path));
        return Player.Show();
    }

    protected string Tap(string path, float wait = 0.5f)
    {
        Player.Run("tap " + path);
        Player.Wait(wait);
        return Player.Show();
    }

    public override void Dispose()
    {
        Facebook.Unity.FB.LogOut();
        foreach (string name in new[] { "FB_USER_ID", "FB_USER_NAME", "FB_GRAPH" }) Environment.SetEnvironmentVariable(name, null);
        base.Dispose();
    }
}
