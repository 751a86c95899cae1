// The start: plays the engine player's part. It loads the first scene, opens the game's debug
// console as a player does (the back-quote key), and types each line read from standard input
// into it, pressing Return. `wait N` runs N simulated seconds more; end of input or `quit` ends.
using System;
using System.Globalization;
using Simple;
using UnityEngine;

public static class Program
{
    /// <summary>The simulated time run after each line, so what it started can finish.</summary>
    public const float SettleSeconds = 1f;

    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "controls")
            return Controls.Run();
        Start();
        string line;
        while (!PlayerLoop.quitRequested && (line = Console.ReadLine()) != null)
            Enter(line);
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>Registers the scenes, makes the console, loads the main menu and opens the console.</summary>
    public static void Start()
    {
        SceneSetup.Register();
        SimpleConsole.init();
        SimpleConsole.AddCommand("ui", UiCommand.Description, UiCommand.Run);
        PlayerLoop.LoadFirst("MainMenu");
        PlayerLoop.RunFrames(2);
        GUI.PressKey(KeyCode.BackQuote);
        PlayerLoop.RunSeconds(SettleSeconds);
    }

    /// <summary>Types a line into the console and presses Return, or runs `wait N`.</summary>
    public static void Enter(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            PlayerLoop.RunSeconds(seconds);
            return;
        }
        GUI.Type(line);
        GUI.PressKey(KeyCode.Return);
        PlayerLoop.RunSeconds(SettleSeconds);
    }
}
