using System;
using Foundation;
using Foundation.Parse;
using Foundation.Web;
using Mvvm.Components;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The scenes the game loads, as plain setup code in place of scene files: each makes the objects
/// the code finds or binds, with their field values.
/// </summary>
public static partial class SceneSetup
{
    /// <summary>
    /// The battle maps the game names (StatsManager.CreateTerritoryStats), each a level of its own.
    /// </summary>
    public static readonly string[] BattleMaps =
    {
        "MapOcean", "MapAleutianIslands", "MapLosAngeles", "MapHawaii", "MapMidway", "MapWake",
        "MapGilbertIslands", "MapFiji", "MapSapporo", "MapJapan", "MapIwoJima", "MapOkinawa",
        "MapTaiwan", "MapMarianaIslands", "MapLeyteGulf", "MapGuadalcanal", "MapAustralia", "MapJavaSea"
    };

    public static void Register()
    {
        PlayerLoop.RegisterScene("MainMenu", MainMenu);
        PlayerLoop.RegisterScene("CampaignCutsceneIntro", CampaignCutsceneIntro);
        PlayerLoop.RegisterScene("CampaignMap", CampaignMap);
        foreach (string map in BattleMaps)
            PlayerLoop.RegisterScene(map, Battle);
    }

    /// <summary>
    /// Globals, StatsManager and the lobby (views, services, levels) are made only once: they are
    /// kept across scene loads.
    /// </summary>
    private static void MainMenu()
    {
        if (Object.FindObjectsOfType(typeof(Globals)).Length == 0)
            new GameObject("Globals").AddComponent<Globals>();
        if (Object.FindObjectsOfType(typeof(StatsManager)).Length == 0)
            new GameObject("StatsManager").AddComponent<StatsManager>();
        if (GameObject.Find("Lobby") == null)
            Lobby();
    }

    private static void Lobby()
    {
        GameObject lobby = new GameObject("Lobby");
        Object.DontDestroyOnLoad(lobby);

        GameObject levels = Child(lobby, "Levels");
        Level(levels, "MainMenu", 0, true, "Main Menu");
        for (int i = 0; i < BattleMaps.Length; i++)
            Level(levels, BattleMaps[i], i + 1, false, BattleMaps[i].Substring(3));

        GameObject services = Child(lobby, "Services");
        Add<LevelService>(services);
        Add<PhotonNetworkService>(services);
        Add<CampaignService>(services);
        Add<CensorService>(services);
        Add<ParseAuthenticationService>(services);
        // A rank for each ExperienceRanks member, in order: the member's value is its prestige
        // threshold, its name comes from the localization, the last one ends the progression.
        ExperienceRanks[] ranks = (ExperienceRanks[])Enum.GetValues(typeof(ExperienceRanks));
        BadgeService badges = Add<BadgeService>(services);
        badges.Ranks = new BadgeService.RankInfo[ranks.Length];
        for (int i = 0; i < ranks.Length; i++)
        {
            badges.Ranks[i] = new BadgeService.RankInfo
            {
                Id = i,
                NameKey = "rank" + ranks[i],
                Name = Mvvm.LocalizationService.Instance.Get("rank" + ranks[i]),
                IsLocalized = true,
                Prestige = (int)ranks[i],
                Image = new Texture2D { name = ranks[i].ToString() }
            };
        }
        badges.highestRankID = ranks.Length - 1;
        Add<PlayerService>(services);
        // The online battle's messages: kept with the lobby, it watches each battle level loaded.
        Add<MultiplayerManager>(services);
        Add<ParseUserService>(services);
        Add<TournamentService>(services);
        Add<ParseTerritoryList>(services);
        Add<WWWTerritoryList>(services);
        // The download addresses point at the bundled files on this machine.
        Add<WWWCaptList>(services).Path = new Uri(System.IO.Path.Combine(Resources.folder, "Captains.csv")).AbsoluteUri;
        Add<WWWShipNamesList>(services).Path = new Uri(System.IO.Path.Combine(Resources.folder, "ShipNames.csv")).AbsoluteUri;
        SplashScreen splash = Add<SplashScreen>(services);
        splash.label = Add<UILabel>(splash.gameObject);
        splash.label.gameObject.SetActive(false);

        Add<AudioRegulatorConfig>(lobby);

        GameObject views = Child(lobby, "Views");
        Add<BFMainMenu>(views);
        Add<BFOptionsMenu>(views);
        Add<BFLevelMenu>(views);
        Add<BFFleetMenu>(views).FleetManagerPrefab = FleetSetupPrefab();
        Add<BFLoadCampaignMenu>(views);
        Add<BFConfirmDialogView>(views);
        BFNoticeView notices = Add<BFNoticeView>(views);
        notices.NormalClip = Clip("Notice");
        notices.ErrorClip = Clip("NoticeError");
        notices.WarningClip = Clip("NoticeWarning");
        notices.SuccessClip = Clip("NoticeSuccess");
        BFNetworkNotices networkNotices = Add<BFNetworkNotices>(views);
        networkNotices.Connected = Clip("Connected");
        networkNotices.Disconnected = Clip("Disconnected");
        BFPlayerNotices playerNotices = Add<BFPlayerNotices>(views);
        playerNotices.ConnectedClip = Clip("PlayerConnected");
        playerNotices.DisconnectedClip = Clip("PlayerDisconnected");
        Add<BFAuthenticateView>(views);
        Add<BFSubscribeView>(views);
        Add<BFHostMenu>(views);
    }

    private static void Level(GameObject parent, string sceneId, int index, bool isMain, string name)
    {
        LevelInfoBase level = Child(parent, sceneId).AddComponent<LevelInfoBase>();
        PlayerLoop.Set(level, "_id", sceneId);
        PlayerLoop.Set(level, "_sceneId", sceneId);
        PlayerLoop.Set(level, "_index", index);
        PlayerLoop.Set(level, "_isMain", isMain);
        PlayerLoop.Set(level, "_name", name);
        PlayerLoop.Set(level, "_imageResourceKey", sceneId);
        PlayerLoop.Set(level, "_color", Color.white);
        PlayerLoop.Set(level, "_enabled", true);
    }

    /// <summary>
    /// The campaign's intro: subtitles in turn, then the campaign map.
    /// </summary>
    private static void CampaignCutsceneIntro()
    {
        GameObject cutscene = new GameObject("CutsceneManager");
        GameObject window = Child(cutscene, "MessageWindow");
        UILabel label = Add<UILabel>(Child(window, "MessageLabel"));
        window.SetActive(false);

        CutsceneManager manager = cutscene.AddComponent<CutsceneManager>();
        manager.messageWindow = window;
        manager.messageWindowLabel = label;
        manager.subtitleKeys = new[] { "cutsceneIntro1", "cutsceneIntro2", "cutsceneIntro3", "cutsceneIntro4" };
        manager.subtitleStartTimes = new[] { 2f, 8f, 14f, 20f };
        // The cutscene's timeline ends it.
        manager.Invoke("EndCutscene", 26f);
    }

    /// <summary>A blank sound: the audio is not here.</summary>
    private static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static T Add<T>(GameObject parent) where T : Component
    {
        return Child(parent, typeof(T).Name).AddComponent<T>();
    }
}
