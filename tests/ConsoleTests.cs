/*
 * Exercises the in-game console through Program.Enter and simulated key presses, then reads its
 * text back with Shown. The tests cover help and info, error messages, and object.* commands that
 * act on the currently selected GameObject. They also cover history recall with the arrow keys,
 * tab completion, the slash requirement, culture-independent number parsing and the rule that only
 * one console exists. After each key press the tests run a few frames so the console can handle
 * the input.
 */
using System.Globalization;
using Simple;
using UnityEngine;
using Xunit;

public class ConsoleTests : GameTest
{
    /// <summary>
    /// Runs one console line and returns the visible output, so assertions can look for that
    /// command's reply.
    /// </summary>
    private string Enter(string line)
    {
        Program.Enter(line);
        return Shown();
    }

    [Fact]
    public void ConsoleAnswersHelpAndObjectCommands()
    {
        Boot();
        Assert.Contains("To get started, type: help", Shown());

        Assert.Contains("To get a list of commands, type: help -list", Enter("help"));
        Assert.Contains("Globals", Enter("object.list"));
        Assert.Contains("Globals has been selected.", Enter("object.select Globals"));
        string comps = Enter("object.comps");
        Assert.Contains("Transform", comps);
        Assert.Contains("Globals", comps);
        // "quit", like "exit", only requests the quit, which the test reads from
        // PlayerLoop.quitRequested.
        Enter("quit");
        Assert.True(PlayerLoop.quitRequested);
    }

    [Fact]
    public void HelpListsAndDescribesCommands()
    {
        Boot();
        string list = Enter("help -list");
        Assert.Contains("object.children", list);
        Assert.Contains("info", list);
        Assert.Contains("ui", list);
        Assert.Contains("Selects a GameObject by its name.", Enter("help object.select"));
        Assert.Contains("No matching command found.", Enter("help nothing"));
        Assert.Contains("Copyright 2013", Enter("info"));
    }

    [Fact]
    public void UnknownCommandsAndBadArgumentsAreReported()
    {
        Boot();
        Assert.Contains("Unrecognized command: fly", Enter("fly to the moon"));
        Assert.Contains("Too many arguments", Enter("object.select a b"));
        Assert.Contains("Could not find the object: Nowhere", Enter("object.select Nowhere"));
        Assert.Contains("No object selected.", Enter("object.position 1 2 3"));
        Assert.Contains("No object to select.", Enter("object.select"));
    }

    [Fact]
    public void ObjectCommandsChangeTheSelectedObject()
    {
        Boot();
        GameObject ship = new GameObject("Sea Wolf");
        // A child named Turret gives object.children something to list.
        new GameObject("Turret").transform.parent = ship.transform;

        // The quotes pass a name that contains a space as a single argument.
        Assert.Contains("Sea Wolf has been selected.", Enter("object.select \"Sea Wolf\""));
        Assert.Contains("Position changed to: (1.0, 2.5, -3.0)", Enter("object.position 1 2.5 -3"));
        // A non-numeric argument is refused and the earlier position is kept. The bare
        // object.position that follows reports it.
        Assert.Contains("Could not set position", Enter("object.position 1 two 3"));
        Assert.Contains("(1.0, 2.5, -3.0)", Enter("object.position"));
        Assert.Contains("Rotated successfully", Enter("object.rotation 0 90 0"));
        // The third argument compares to 3 decimal places.
        Assert.Equal(90f, ship.transform.eulerAngles.y, 3);
        Assert.Contains("Scale changed to: (2.0, 2.0, 2.0)", Enter("object.scale 2 2 2"));
        Assert.Contains("Turret", Enter("object.children"));
        Assert.Contains("Object destroyed.", Enter("object.delete"));
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(ship == null);
        Assert.Contains("No object selected.", Enter("object.comps"));
    }

    [Fact]
    public void HistoryListsAndClears()
    {
        Boot();
        Enter("help");
        Enter("object.list");
        string history = Enter("history");
        // History lists the lines in the order they were entered, including the history command
        // itself. Carriage returns are stripped so the check holds with either line ending.
        Assert.Contains("help\nobject.list\nhistory", history.Replace("\r", ""));
        Enter("history -c");
        Assert.DoesNotContain("object.list", Enter("history"));
    }

    [Fact]
    public void ClearEmptiesTheOutput()
    {
        Boot();
        Enter("help");
        Enter("clear");
        // Back-quote is pressed twice, each time followed by three frames, before the output is
        // read.
        GUI.PressKey(KeyCode.BackQuote);
        PlayerLoop.RunFrames(3);
        GUI.PressKey(KeyCode.BackQuote);
        PlayerLoop.RunFrames(3);
        Assert.DoesNotContain("To get a list of commands", Shown());
    }

    [Fact]
    public void ArrowKeysWalkTheHistoryAndTabCompletes()
    {
        Boot();
        Enter("help");
        Enter("object.list");

        // Up from an empty line recalls the newest entry. A third Up stays on the oldest entry,
        // "help". Down steps forward again, and Down past the newest entry empties the line.
        GUI.PressKey(KeyCode.UpArrow);
        PlayerLoop.RunFrames(3);
        Assert.Equal("object.list", SimpleConsole.cmdLineText);
        GUI.PressKey(KeyCode.UpArrow);
        PlayerLoop.RunFrames(3);
        GUI.PressKey(KeyCode.UpArrow);
        PlayerLoop.RunFrames(3);
        Assert.Equal("help", SimpleConsole.cmdLineText);
        GUI.PressKey(KeyCode.DownArrow);
        PlayerLoop.RunFrames(3);
        Assert.Equal("object.list", SimpleConsole.cmdLineText);
        GUI.PressKey(KeyCode.DownArrow);
        PlayerLoop.RunFrames(3);
        Assert.Equal("", SimpleConsole.cmdLineText);

        GUI.Type("histo");
        PlayerLoop.RunFrames(3);
        // Tab completes the partial "histo" to the single command that matches it.
        GUI.PressKey(KeyCode.Tab);
        PlayerLoop.RunFrames(3);
        Assert.Equal("history", SimpleConsole.cmdLineText);
    }

    [Fact]
    public void KeysWorkWhileTheConsoleIsForcedOpen()
    {
        Boot();
        // Forcing the console open must not stop the arrow keys from recalling history.
        SimpleConsole.displayConsole(true);
        Assert.Contains("To get a list of commands", Enter("help"));
        GUI.PressKey(KeyCode.UpArrow);
        PlayerLoop.RunFrames(3);
        Assert.Equal("help", SimpleConsole.cmdLineText);
    }

    [Fact]
    public void SlashCommandsRunWhenTheSlashIsRequired()
    {
        Boot();
        SimpleConsole.RequireSlash(true);
        Assert.Contains("object.children", Enter("/help -list"));
        // Once the slash is required, a line without it is refused with a reminder.
        Assert.Contains("Commands require a beginning slash", Enter("help"));
        Enter("/clear");
        for (int i = 0; i < 2; i++)
        {
            GUI.PressKey(KeyCode.BackQuote);
            PlayerLoop.RunFrames(3);
        }
        Assert.DoesNotContain("object.children", Shown());
    }

    [Fact]
    public void UnclosedQuotesAndDecimalPointsParseInAnyCulture()
    {
        Boot();
        // An unclosed quote stays part of the name, so the search is for "\"Globals", quote
        // included.
        Assert.Contains("Could not find the object: \"Globals", Enter("object.select \"Globals"));
        new GameObject("2.5");
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture writes decimals with a comma. "1.5" must still parse as 1.5, and "2.5"
        // must still work as an object name.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Contains("2.5 has been selected.", Enter("object.select 2.5"));
            Enter("object.position 1.5 0 0");
            Assert.Equal(1.5f, GameObject.Find("2.5").transform.position.x);
        }
        finally
        {
            // Restores the culture so later tests are not affected.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ASecondConsoleGivesWayToTheFirst()
    {
        Boot();
        // A second console added on a new object is gone within two frames, leaving a single
        // instance that still answers.
        new GameObject("__ConsoleObject").AddComponent<SimpleConsole>();
        PlayerLoop.RunFrames(2);
        Assert.Single(Object.FindObjectsOfType(typeof(SimpleConsole)));
        Assert.Contains("To get a list of commands", Enter("help"));
        // Destroys the object found under that name and then adds a console again. No exception
        // text may appear.
        Object.Destroy(GameObject.Find("__ConsoleObject"));
        PlayerLoop.RunFrames(1);
        new GameObject("__ConsoleObject").AddComponent<SimpleConsole>();
        PlayerLoop.RunFrames(2);
        Assert.DoesNotContain("Exception", Shown());
    }

    [Fact]
    public void ExitQuitsTheGame()
    {
        Boot();
        Enter("exit");
        Assert.True(PlayerLoop.quitRequested);
    }
}
