using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Simple;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine and data folder, and boots the game as the host does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter screen = new StringWriter();

    protected GameTest()
    {
        Directory.CreateDirectory(dataFolder);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataFolder);
        Environment.SetEnvironmentVariable("GAME_SEED", "7");
        FB.testUserId = null;
        PlayerLoop.Reset();
        ResetConsole();
        Screen.output = screen;
    }

    /// <summary>The console keeps its state in statics: a fresh process would start without it.</summary>
    private static void ResetConsole()
    {
        foreach (string name in new[] { "mCommands", "mOutput", "mCmdHistory" })
            Field(name).GetType().GetMethod("Clear").Invoke(Field(name), null);
        foreach (string name in new[] { "mInit", "mOpen", "mForceDisplay", "mRequireSlash" })
            typeof(SimpleConsole).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    private static object Field(string name)
    {
        return typeof(SimpleConsole).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    /// <summary>Boots as the start command does: scenes, console, main menu.</summary>
    protected void Boot()
    {
        Program.Start();
    }

    /// <summary>Quits and starts again on the same data folder.</summary>
    protected void Restart()
    {
        PlayerLoop.Reset();
        ResetConsole();
        Boot();
    }

    /// <summary>Types a `ui` line into the console, as a click or an edit; returns what it printed.</summary>
    protected string Ui(string line)
    {
        Program.Enter("ui " + line);
        return Shown();
    }

    /// <summary>The first active component of that type.</summary>
    protected static T View<T>() where T : Component
    {
        return (T)Object.FindObjectsOfType(typeof(T)).FirstOrDefault();
    }

    /// <summary>What the screen printed since the last call.</summary>
    protected string Shown()
    {
        string text = screen.ToString();
        screen.GetStringBuilder().Clear();
        return text;
    }

    public void Dispose()
    {
        Screen.output = Console.Out;
        PlayerLoop.Reset();
        Directory.Delete(dataFolder, true);
    }
}
