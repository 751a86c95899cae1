// The UI controls example (`dotnet run --project host -- controls`): loads the main menu for its
// AudioRegulatorConfig, builds a small panel of the game's controls, does what NGUI's UICamera does
// when a player uses them, and prints the sounds asked for, the selected tab and the hold's repeats.
using System;
using System.Linq;
using Foundation;
using Mvvm;
using Mvvm.Components;
using Mvvm.NGUI;
using UnityEngine;

public static class Controls
{
    private static int repeats;

    public static int Run()
    {
        SceneSetup.Register();
        PlayerLoop.LoadFirst("MainMenu");

        GameObject panel = new GameObject("Panel");
        TabController tabs = panel.AddComponent<TabController>();
        foreach (string name in new[] { "Fleet", "Captains", "Perks" })
        {
            GameObject tab = new GameObject(name);
            tab.transform.parent = panel.transform;
            tab.AddComponent<TabChild>();
        }
        UIControlSound click = new GameObject("Fire").AddComponent<UIControlSound>();
        click.audioClip = new AudioClip { name = "Click" };
        click.volume = 0.8f;
        ButtonPressAndHold hold = new GameObject("AngleUp").AddComponent<ButtonPressAndHold>();
        hold.target = panel;
        hold.functionName = "Count";
        panel.AddComponent<Counter>();
        HostGame model = new HostGame();
        panel.AddComponent<BindingContext>().Model = model;
        UISoundBinder binder = panel.AddComponent<UISoundBinder>();
        binder.MemberName = "IsLobby";
        binder.Clip = new AudioClip { name = "Lobby" };
        binder.Layer = AudioLayer.Sfx;
        PlayerLoop.RunSeconds(Program.SettleSeconds);

        Use("click Fire", () => click.SendMessage("OnClick"));
        Use("hover Fire", () => click.SendMessage("OnHover", true));
        Use("hold AngleUp for 1 s", () =>
        {
            hold.SendMessage("OnPress", true);
            PlayerLoop.RunSeconds(1f);
            hold.SendMessage("OnPress", false);
        });
        // NGUI's Tab key moves the selection to the next control.
        Use("Tab", tabs.Next);
        Use("Tab", tabs.Next);
        Use("IsLobby = true", () => model.IsLobby = true);
        return 0;
    }

    private static void Use(string action, Action act)
    {
        int played = Audio2DListener.Played.Count;
        act();
        PlayerLoop.RunSeconds(0.5f);
        Console.WriteLine(action);
        foreach (Audio2DListener.Request sound in Audio2DListener.Played.Skip(played))
            Console.WriteLine("  sound " + sound.Clip.name + " at volume " + sound.Volume);
        Console.WriteLine("  selected tab: " + (TabChild.Selected ? TabChild.Selected.name : "none") + ", hold repeats: " + repeats);
    }

    /// <summary>The hold's target: counts the repeats (the messages sent while held).</summary>
    public class Counter : MonoBehaviour
    {
        private void Count(bool held)
        {
            if (held)
                repeats++;
        }
    }
}
