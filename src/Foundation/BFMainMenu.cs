/*
 * Drives the game's main menu as a bindable lobby view. Its properties hold the menu's visual
 * state and battle options and raise change notifications, and its public commands move between
 * menu screens and start each game mode. Each mode's coroutine hides this menu, waits on a
 * sub-menu's OpenAsync (level, fleet, campaign slot, authentication or host menu), shows the menu
 * again, and stops if the user backed out. A finished setup writes the game type, mission and
 * player list into the shared Globals and StatsManager singletons, then loads a scene, so those
 * singletons carry the setup into the battle or campaign scenes. Online play first signs in and
 * loads each IRequireLoad service before it opens the host menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

using Mvvm;

namespace Foundation
{
    /// <summary>
    /// Bound view for the main lobby screen. It is open only while the lobby is in its main level
    /// state. It is hidden, not closed, while any sub-menu it starts is on screen.
    /// </summary>
    [AddComponentMenu("Foundation/Views/BFMainMenu")]
    public class BFMainMenu : LobbyViewBase
    {
        // Static
        private string _version;
        /// <summary>
        /// Set once in Awake from Globals. While it is true, ToggleSinglePlayer, ToggleMultiplayer
        /// and Back pick the demo variants of their screens.
        /// </summary>
        private bool _demoMode;
        private bool _isIOS;
        /// <summary>
        /// Raw text from the time limit binding; only its digits reach Globals, as ExtractNumber
        /// shows.
        /// </summary>
        private string _timeLimmit;

        /// <summary>
        /// Serialized, so the Inspector value is the screen the menu starts on. Later changes go
        /// through VisualState, which also refreshes the Show flags.
        /// </summary>
        [SerializeField]
        private MainMenuVisualStates _visualState;
        /// <summary>
        /// Budget for every fleet built or chosen in quick, custom and hotseat battles. The 400
        /// holds only until the Inspector sets another value. Campaigns ignore it and take prestige
        /// from the campaign starting table instead.
        /// </summary>
        [SerializeField]
        private int _prestigePoints = 400;
        [SerializeField]
        private bool _angleAssist;
        [SerializeField]
        private bool _distanceAssist;

        /// <summary>
        /// Defaults used until the player toggles them. StartCampaign casts Difficulty and Faction
        /// to int and uses them to index Globals tables.
        /// </summary>
        private DifficultyType _difficulty = DifficultyType.Lieutenant;
        private FactionType _faction = FactionType.US;
        /// <summary>
        /// Bound copy only. StartCampaign reads Globals.currentCampaignType, which ToggleCampaign
        /// sets at the same time as this field.
        /// </summary>
        private CampaignType _campaignType = CampaignType.PacificCleanSlate;
        private bool _splash;
        private bool _showAchievementsButton;

        /// <summary>
        /// Scene names passed to Application.LoadLevel. A new campaign opens the cutscene scene,
        /// and a continued one goes straight to the map scene.
        /// </summary>
        private string CampaignCutscene = "CampaignCutsceneIntro";
        private string CampaignMap = "CampaignMap";

        /// <summary>
        /// Public so the Inspector can set them. WatchTrailer opens TrailerUrl, and BuyFullGame
        /// opens BuyGameAndroidUrl.
        /// </summary>
        public string OtherGamesUrl = "http://www.studio.example/";
        public string TrailerUrl = "http://video.example/trailer";
        public string BuyGameWebPlayerUrl = "http://www.game.example";
        public string BuyGameStandaloneUrl = "http://www.game.example/buy.html";
        public string BuyGameAndroidUrl = "https://play.google.com/store/apps/details?id=com.example.game";
        public string BuyGameiOSUrl = "itms-apps://appstore.com/battlefleet2ww2inthepacific";
            
        #region Properties
        // Dependencies
        [Import]
        public ILevelService LevelService { get; set; }

        /// <summary>
        /// Injected dependencies. OnOpen reads NetworkService, and OpenOptions and OpenSubscribe
        /// open the two views below, so all of these must be set before those calls run.
        /// </summary>
        [Import]
        public INetworkService NetworkService { get; set; }

        [Import]
        public BFOptionsMenu OptionsMenu { get; set; }

        [Import]
        public BFSubscribeView SubscribeView { get; set; }

        // DataBindings
        public string Version
        {
            get { return _version; }
            // Every bound setter in this class follows this pattern. An equal value returns early
            // so no change notification fires; otherwise the field is stored first and then
            // NotifyProperty is raised under the binding's name.
            set
            {
                // Same value?
                if (_version == value)
                {
                    return;
                }

                // Update value
                _version = value;

                // Notify Change
                NotifyProperty("Version", value);
            }
        }
        public bool DemoMode
        {
            get { return _demoMode; }
            set
            {
                // Same value?
                if (_demoMode == value)
                {
                    return;
                }

                // Update value
                _demoMode = value;

                // Notify change
                NotifyProperty("DemoMode", value);
            }
        }
        public bool IsIos
        {
            get { return _isIOS; }
            set
            {
                // Same value?
                if (_isIOS == value)
                {
                    return;
                }

                // Update value
                _isIOS = value;

                // Notify change
                NotifyProperty("IsIos", value);
            }
        }
        public string TimeLimmit
        {
            get { return _timeLimmit; }
            set
            {
                // Same value?
                if (_timeLimmit == value)
                {
                    return;
                }

                // Update value
                _timeLimmit = value;

                // The digits of the text are stored as the multiplayer limit before the
                // notification, so Globals is already current when bound listeners react. For
                // example, "15 min" stores 15.
                Globals.Instance.multiplayerTimerLimit = ExtractNumber(value);
                NotifyProperty("TimeLimmit", value);

                Debug.Log(Globals.Instance.multiplayerTimerLimit);
            }
        }
        
        #region Visual state
        public MainMenuVisualStates VisualState
        {
            get { return _visualState; }
            set
            {
                // Same value?
                if (_visualState == value)
                {
                    return;
                }

                // Update value
                _visualState = value;

                // Notify change
                NotifyProperty("VisualState", value);
                // The Show flags are computed from VisualState and have no setters of their own.
                // Each state change must raise their notifications here, or bound panels would
                // keep their old visibility.
                NotifyProperty("ShowConfig", ShowConfig);
                NotifyProperty("ShowCampaignSelect", ShowCampaignSelect);
                NotifyProperty("ShowCampaignConfig", ShowCampaignConfig);
                NotifyProperty("ShowHotseatConfig", ShowHotseatConfig);
                NotifyProperty("ShowMain", ShowMain);
            }
        }
        public bool ShowConfig
        {
            // Quick and custom battles share one configuration panel; StartBattle later tells them
            // apart by VisualState.
            get { return VisualState == MainMenuVisualStates.QuickBattle || VisualState == MainMenuVisualStates.CustomBattle; }
        }
        public bool ShowCampaignSelect
        {
            // Each of these three flags matches exactly one state, so at most one of their panels
            // is shown at a time.
            get { return VisualState == MainMenuVisualStates.CampaignSelectToggle; }
        }
        public bool ShowCampaignConfig
        {
            get { return VisualState == MainMenuVisualStates.CampaignDifficultyToggle; }
        }
        public bool ShowHotseatConfig
        {
            get { return VisualState == MainMenuVisualStates.HotSeat; }
        }
        public bool ShowMain
        {
            // The main panel stays visible on the plain main state and on all four single and
            // multiplayer toggle states, demo or not. The toggles therefore open alongside it
            // rather than replacing it.
            get
            {
                return VisualState == MainMenuVisualStates.Main ||
                    VisualState == MainMenuVisualStates.SingleToggle ||
                    VisualState == MainMenuVisualStates.SingleToggleDemo ||
                    VisualState == MainMenuVisualStates.MultiToggle ||
                    VisualState == MainMenuVisualStates.MultiToggleDemo;
            }
        }
        #endregion
        public int PrestigePoints
        {
            get { return _prestigePoints; }
            set
            {
                // Same value?
                if (_prestigePoints == value)
                {
                    return;
                }

                // Update value
                _prestigePoints = value;

                // Notify change
                NotifyProperty("PrestigePoints", value);
            }
        }
        public bool AngleAssist
        {
            get { return _angleAssist; }
            set
            {
                // Same value?
                if (_angleAssist == value)
                {
                    return;
                }

                // Update value
                _angleAssist = value;

                // Notify change
                NotifyProperty("AngleAssist", value);
            }
        }
        public bool DistanceAssist
        {
            get { return _distanceAssist; }
            set
            {
                // Same value?
                if (_distanceAssist == value)
                {
                    return;
                }

                // Update value
                _distanceAssist = value;

                // Notify change
                NotifyProperty("DistanceAssist", value);
            }
        }
        public DifficultyType Difficulty
        {
            get { return _difficulty; }
            set
            {
                // Same value?
                if (_difficulty == value)
                {
                    return;
                }

                // Update value
                _difficulty = value;

                // Notify change
                NotifyProperty("Difficulty", value);
            }
        }
        public FactionType Faction
        {
            get { return _faction; }
            set
            {
                // Same value?
                if (_faction == value)
                {
                    return;
                }

                // Update value
                _faction = value;
                Debug.Log(value);
                // Notify change
                NotifyProperty("Faction", value);
            }
        }
        public CampaignType CampaignType
        {
            get { return _campaignType; }
            set
            {
                // Same value?
                if (_campaignType == value)
                {
                    return;
                }

                // Update value
                _campaignType = value;

                // Notify change
                NotifyProperty("CampaignType", value);
            }
        }
        public bool Splash
        {
            get { return _splash; }
            set
            {
                // Same value?
                if (_splash == value)
                {
                    return;
                }

                // Update value
                _splash = value;

                // Notify change
                NotifyProperty("Splash", value);
            }
        }

        public bool ShowAchievementsButton
        {
            get { return _showAchievementsButton; }
            set
            {
                // Same value?
                if (_showAchievementsButton == value)
                {
                    return;
                }

                // Update value
                _showAchievementsButton = value;

                // Notify change
                NotifyProperty("ShowAchievementsButton", value);
            }
        }
        #endregion

        #region Unity
        /// <summary>
        /// Platform, version and demo flag are assigned through the setters, so bindings get their
        /// start values as change notifications. The achievements button starts hidden.
        /// </summary>
        protected override void Awake()
        {
            // Base
            base.Awake();

            // Static
            IsIos = Application.platform == RuntimePlatform.IPhonePlayer;
            Version = Globals.Instance.gameVersion.ToString();
            DemoMode = Globals.Instance.demoMode;
           
            // Disable at start
            ShowAchievementsButton = false;
        }
        #endregion

        #region Command handlers
        /// <summary>
        /// The menu is open only in the MainLevel lobby state; any other state closes it.
        /// </summary>
        public override void OnLobbyState(LobbyState args)
        {
            // Base
            base.OnLobbyState(args);

            // Is main?
            IsOpen = args == LobbyState.MainLevel;
        }

        /// <summary>
        /// Reaching this open means loading is done, so the splash is cleared. If the network
        /// service still reports a connection, the menu goes straight to the host menu through
        /// OpenReconnect.
        /// </summary>
        protected override void OnOpen()
        {
            // Base
            base.OnOpen();

            // Finished load
            Splash = false;

            // Reopen
            if (NetworkService.IsConnected)
            {
                // Coroutine
                StartCoroutine(OpenReconnect());
            }
        }
        #endregion

        // Toggle
        public void ToggleDifficulty(DifficultyType arg)
        {
            Difficulty = arg;
        }

        /// <summary>
        /// Sets both the bound value and Globals.currentCampaignType, which StartCampaign later
        /// uses to look up starting prestige. It then moves on to the difficulty screen.
        /// </summary>
        public void ToggleCampaign(CampaignType arg)
        {
            CampaignType = arg;
            Globals.Instance.currentCampaignType = arg;

            // Continue
            ToggleCampaignDif();
        }

        public void ToggleFaction(FactionType arg)
        {
            Faction = arg;
        }

        /// <summary>
        /// DemoMode decides which variant of the single player screen is shown; ToggleMultiplayer
        /// makes the same choice for its screens.
        /// </summary>
        public void ToggleSinglePlayer()
        {
            // Demo?
            if (DemoMode)
            {
                // Jump
                VisualState = MainMenuVisualStates.SingleToggleDemo;
            }
            else
            {
                // Jump
                VisualState = MainMenuVisualStates.SingleToggle;
            }
        }

        public void ToggleSelectCampaign()
        {
            VisualState = MainMenuVisualStates.CampaignSelectToggle;
        }

        /// <summary>
        /// Reached from ToggleCampaign. From this state, StartBattle starts a new campaign.
        /// </summary>
        public void ToggleCampaignDif()
        {
            VisualState = MainMenuVisualStates.CampaignDifficultyToggle;
        }

        public void OpenQuickBattle()
        {
            VisualState = MainMenuVisualStates.QuickBattle;
        }

        public void OpenCustomBattle()
        {
            VisualState = MainMenuVisualStates.CustomBattle;
        }

        public void ToggleMultiplayer()
        {
            // Demo?
            if (DemoMode)
            {
                // Jump
                VisualState = MainMenuVisualStates.MultiToggleDemo;
            }
            else
            {
                // Jump
                VisualState = MainMenuVisualStates.MultiToggle;
            }
        }

        public void OpenHotSeat()
        {
            // From this state, StartBattle runs StartHotseatBattle and Back returns to the
            // multiplayer toggle screen.
            VisualState = MainMenuVisualStates.HotSeat;
        }

        /// <summary>
        /// Online entry point, run as a coroutine. Application.genuine is false when Unity detects
        /// the build was altered; in that case the connect error is shown with a (G) suffix and
        /// nothing else happens. Otherwise the method shows a busy message, waits a frame, unloads
        /// each IRequireLoad service that is loaded, and runs the authentication view. It then
        /// loads each service again and opens the host menu.
        /// </summary>
        public IEnumerator OpenOnline()
        {
            if (!Application.genuine) 
            {
                Notice.LogError(LocalizationService.Instance.Get("mUnableConnect") + " (G)");
                yield break;
            }

            // Is busy
            IsBusy = true;
            // The busy state stays set through sign-in and loading. Each early exit below clears
            // it except the one where no host menu is found.
            BusyContent = LocalizationService.Instance.Get("mConnecting");

            // In a Unity coroutine a plain value such as 1 waits one frame, which lets the busy
            // overlay appear before the work below starts.
            yield return 1;

            var auth = this.Resolve<IAuthentication>();
            var view = this.Resolve<BFAuthenticateView>();

            // Dispose currect
            var preLoad = Injector.GetAll<IRequireLoad>();
            // Each loaded service is unloaded before sign-in, so all of them are loaded again
            // below after authentication succeeds.
            foreach (var o in preLoad)
            {
                // Is loaded?
                if (o.IsLoaded)
                    o.UnLoad();
            }

            // Host main ui
            IsHidden = true; {
                // The main menu is hidden while the authentication view runs. The braces only mark
                // the hidden span.
                yield return StartCoroutine(view.OpenAsync());
            }
            IsHidden = false;

            // Authenticated?
            if (!auth.IsAuthenticated)
            {
                // Sign-in did not authenticate, so busy is cleared and the menu stays open with
                // the services left unloaded.
                IsBusy = false;

                yield break;
            }

            // Load needed async
            foreach (var o in preLoad)
            {
                // Is loaded?
                if (!o.IsLoaded)
                {
                    // Load
                    var task = o.LoadAsync();
                    // Services load one at a time, in the order the Injector returned them. The
                    // first error is shown and ends the sequence, which leaves any later services
                    // unloaded.
                    yield return StartCoroutine(task);

                    // Error
                    if (task.Error)
                    {
                        Notice.LogError(task.Message);

                        IsBusy = false;

                        yield break;
                    }
                }
            }

            // Open main
            var hostMenu = this.Resolve<BFHostMenu>();
            // If no host menu resolves, there is nothing to open and the coroutine ends here.
            if (!hostMenu)
                yield break;

            // Host main ui
            IsHidden = true; {
                yield return StartCoroutine(hostMenu.OpenAsync());
            }
            IsHidden = false;
          
            // Is busy
            IsBusy = false;
        }

        /// <summary>
        /// Reopens the host menu without signing in or loading services. OnOpen uses it while the
        /// network is already connected.
        /// </summary>
        public IEnumerator OpenReconnect()
        {
            // Open main
            var hostMenu = this.Resolve<BFHostMenu>();
            if (!hostMenu)
                yield break;

            // Host main ui
            IsHidden = true; {
                yield return StartCoroutine(hostMenu.OpenAsync());
            }
            IsHidden = false;

            // Is busy
            IsBusy = false;
        }

        /// <summary>
        /// The main menu is hidden for as long as the options view's OpenAsync runs; OpenSubscribe
        /// does the same for the subscribe view.
        /// </summary>
        public IEnumerator OpenOptions()
        {
            // Host main ui
            IsHidden = true; {
                yield return StartCoroutine(OptionsMenu.OpenAsync());
            }
            IsHidden = false;
        }

        public void InvokeQuit()
        {
            Application.Quit();
        }

        public void OpenOtherGames()
        {
            // Send
            Upsight.sendContentRequest("more_games", true, true, null);
        }

        public IEnumerator OpenSubscribe()
        {
            // Host main ui
            IsHidden = true; {
                yield return StartCoroutine(SubscribeView.OpenAsync());
            }
            IsHidden = false;
        }

        public void OpenAchievements()
        {
            AchievementManager.Instance.OpenAchievementsUI();
        }

        public void WatchTrailer()
        {
            Application.OpenURL(TrailerUrl);
        }

        public void BuyFullGame()
        {
            Application.OpenURL(BuyGameAndroidUrl);
        }

        /// <summary>
        /// Returns from a configuration screen. Leaving HotSeat lands on the multiplayer toggle
        /// screen, and any other state lands on the single player toggle screen, each in its demo
        /// variant when DemoMode is set. For example, CustomBattle with DemoMode false goes to
        /// SingleToggle.
        /// </summary>
        public void Back()
        {
            // Clearing IsHidden here makes the menu visible again even if a sub-menu left it
            // hidden.
            IsHidden = false;
            VisualState = DemoMode ? (VisualState == MainMenuVisualStates.HotSeat ? MainMenuVisualStates.MultiToggleDemo : MainMenuVisualStates.SingleToggleDemo) : (VisualState == MainMenuVisualStates.HotSeat ? MainMenuVisualStates.MultiToggle : MainMenuVisualStates.SingleToggle);
        }

        /// <summary>
        /// Play button handler. The current screen decides the mode, so only the four configuration
        /// states start anything; any other state shows an error notice.
        /// </summary>
        public void StartBattle()
        {
            switch (VisualState)
            {
                case MainMenuVisualStates.QuickBattle:
                    StartCoroutine(StartQuickBattle());
                    break;
                case MainMenuVisualStates.CustomBattle:
                    StartCoroutine(StartCustomBattle());
                    break;
                case MainMenuVisualStates.HotSeat:
                    StartCoroutine(StartHotseatBattle());
                    break;
                case MainMenuVisualStates.CampaignDifficultyToggle:
                    StartCoroutine(StartCampaign());
                    break;
                default:
                    Notice.LogError("Invalid selection.");
                    break;
            }
        }
        
        /// <summary>
        /// Two local players share one device. After one level pick, the same fleet menu is used
        /// for US and then for JP, each with the full PrestigePoints budget. Backing out of any
        /// menu ends the coroutine before the level loads.
        /// </summary>
        public IEnumerator StartHotseatBattle()
        {
            // Select level
            IsHidden = true;
            var levelMenu = this.Resolve<BFLevelMenu>();
            // The level menu's LevelInfo stays null when the user backs out, which the next check
            // tests.
            yield return StartCoroutine(levelMenu.OpenAsync());
            IsHidden = false;

            // Back
            if (null == levelMenu.LevelInfo)
                yield break;

            // Game info
            Globals.Instance.currentGameType = GameType.MultiPlayerHotseat;
            // Players and teams are fixed: index 0 is US on team 0 and index 1 is JP on team 1.
            // The PlayerStats below read playerFactions by the same indices.
            Globals.Instance.currentMission.playerFactions = new FactionType[] { FactionType.US, FactionType.JP };
            Globals.Instance.currentMission.teams = new int[] { 0, 1 };
            Globals.Instance.currentMission.missionType = MissionType.SingleBattle;
            Globals.Instance.currentMission.randomPositions = true;
            Globals.Instance.currentMission.usePositionMarkerShipsForPlayer = new bool[2];
            // Each setup path clears the player list and the used ship names first, so players and
            // names from an earlier setup never carry into this match.
            Globals.Instance.playerList.Clear();
            StatsManager.Instance.usedShipNames.Clear();

            // Player one
            var p1 = new PlayerStats
            {
                playerId = "Player1",
                connectionId = -1,
                playerPowerups = new BetterList<PowerupManager>(),
                playerInMission = true,
                playerName = Globals.Instance.currentMission.playerFactions[0].ToString(),
                playerType = OwnerType.Player,
                playerFaction = Globals.Instance.currentMission.playerFactions[0],
                playerTeam = 0,
                playerPrestigePoints = PrestigePoints,
            };

            // Add
            Globals.Instance.playerList.Add(p1);

            // Tells the players whose fleet the menu is about to build, since both use the same
            // fleet menu.
            Notice.Warning("Player 1 Fleet Setup");

            // Select options for player 1
            IsHidden = true;
            // Invoke a ships selection
            var fleetMenu = this.Resolve<BFFleetMenu>();
            // Faction and budget are set before OpenAsync so the selection matches this player.
            // Faction is set back to None once the menu closes.
            fleetMenu.Faction = FactionType.US;
            fleetMenu.PrestigePoints = PrestigePoints;

            // Menu selection
            yield return StartCoroutine(fleetMenu.OpenAsync());
            fleetMenu.Faction = FactionType.None;
            IsHidden = false;

            // Back?
            if (!fleetMenu.IsComplete)
                yield break;

            // Store
            p1.playerShips = new BetterList<ObjectStats>();
            // Null entries in ShipsSelected are skipped, so playerShips holds only ships that were
            // actually chosen.
            foreach (var ship in fleetMenu.ShipsSelected)
            {
                // Valid?
                if (ship == null)
                    continue;

                // Store stunt
                p1.playerShips.Add(ship);
            }

            // Player two
            var p2 = new PlayerStats
            {
                index = 1,
                playerId = "Player2",
                connectionId = -1,
                playerPowerups = new BetterList<PowerupManager>(),
                playerInMission = true,
                playerName = Globals.Instance.currentMission.playerFactions[1].ToString(),
                playerType = OwnerType.Player,
                playerFaction = Globals.Instance.currentMission.playerFactions[1],
                playerTeam = 1,
                playerPrestigePoints = PrestigePoints,
            };

            // Add
            Globals.Instance.playerList.Add(p2);

            // Player one is already in the list at this point. Backing out here leaves the list
            // partly built until the next setup clears it.
            Notice.Warning("Player 2 Fleet Setup");

            // Select options for player 2
            IsHidden = true;
            // The fleet menu is reused with the JP faction; its ShipsSelected now reflects player
            // two's choice.
            fleetMenu.PrestigePoints = PrestigePoints;
            fleetMenu.Faction = FactionType.JP;

            // Menu selection
            yield return StartCoroutine(fleetMenu.OpenAsync());
            fleetMenu.Faction = FactionType.None;
            IsHidden = false;

            // Back?
            if (!fleetMenu.IsComplete)
                yield break; 

            // Store
            p2.playerShips = new BetterList<ObjectStats>();
            foreach (var ship in fleetMenu.ShipsSelected)
            {
                // Valid?
                if (ship == null)
                    continue;

                // Store stunt
                p2.playerShips.Add(ship);
            }

            // Load level
            StartCoroutine(LoadLevel(levelMenu.LevelInfo));
        }

        /// <summary>
        /// One human fleet, chosen in the fleet menu, faces an AI. The player may also pick the
        /// AI's fleet or leave it to the random builder. Unlike hotseat, this mode copies
        /// Difficulty to Globals.
        /// </summary>
        public IEnumerator StartCustomBattle()
        {
            // Select level
            IsHidden = true;
            var levelMenu = this.Resolve<BFLevelMenu>();
            yield return StartCoroutine(levelMenu.OpenAsync());
            IsHidden = false;

            // Back
            if (null == levelMenu.LevelInfo)
                yield break;

            // Game info
            Globals.Instance.difficulty = Difficulty;
            // The game type is single player battle, the same as quick battle; only how the fleets
            // are picked differs.
            Globals.Instance.currentGameType = GameType.SinglePlayerBattle;
            Globals.Instance.currentMission.playerFactions = new FactionType[] { FactionType.US, FactionType.JP };
            Globals.Instance.currentMission.teams = new int[] { 0, 1 };
            Globals.Instance.currentMission.missionType = MissionType.SingleBattle;
            Globals.Instance.currentMission.randomPositions = true;
            Globals.Instance.currentMission.usePositionMarkerShipsForPlayer = new bool[2];
            StatsManager.Instance.usedShipNames.Clear();
            Globals.Instance.playerList.Clear();

            // New player
            var p = new PlayerStats
            {
                playerId = string.Empty,
                connectionId = -1,
                playerPowerups = new BetterList<PowerupManager>(),
                playerInMission = true,
                playerName = Globals.Instance.currentMission.playerFactions[0].ToString(),
                playerType = OwnerType.Player,
                playerFaction = Globals.Instance.currentMission.playerFactions[0],
                playerTeam = 0,
                playerPrestigePoints = PrestigePoints,
            };

            // Add
            Globals.Instance.playerList.Add(p);

            // Select options for player one
            IsHidden = true;
            // Invoke a ships selection
            var fleetMenu = this.Resolve<BFFleetMenu>();
            fleetMenu.PrestigePoints = PrestigePoints;
            fleetMenu.Faction = FactionType.US;

            // Menu selection
            yield return StartCoroutine(fleetMenu.OpenAsync());
            fleetMenu.Faction = FactionType.None;
            IsHidden = false;

            // Back?
            if (!fleetMenu.IsComplete)
                yield break; 

            // Store
            p.playerShips = new BetterList<ObjectStats>();
            // As in hotseat, null slots in the chosen fleet are dropped.
            foreach (var ship in fleetMenu.ShipsSelected)
            {
                // Valid?
                if (ship == null)
                    continue;

                // Store stunt
                p.playerShips.Add(ship);
            }

            // Break
            yield return 1;

            // AI
            var confirm = new ConfirmDialog()
            {
                Title = LocalizationService.Instance.Get("dCustomAiTitle"),
                Description = LocalizationService.Instance.Get("dCustomAiLabel"),
                OkLabel = LocalizationService.Instance.Get("dYes"),
                CancelLabel = LocalizationService.Instance.Get("dNo"),
            };
            // Waits for the yes/no dialog. confirm.Result, checked below, decides whether the
            // player chooses the AI fleet or a random fleet is built.
            yield return StartCoroutine(confirm.PublishAsync());

            // Enemy
            var ai = new PlayerStats
            {
                index = 1,
                playerId = string.Empty,
                connectionId = -1,
                playerPowerups = new BetterList<PowerupManager>(),
                playerInMission = true,
                playerName = Globals.Instance.currentMission.playerFactions[1].ToString(),
                playerType = OwnerType.AI,
                playerFaction = Globals.Instance.currentMission.playerFactions[1],
                playerTeam = 1,
                playerPrestigePoints = PrestigePoints,
            };

            // Add
            Globals.Instance.playerList.Add(ai);

            // On yes, the player picks the JP fleet for the AI with the same budget, and backing
            // out abandons the whole setup. Otherwise CreateFleet builds the fleet from all
            // selectable classes. Its third argument is the prestige divided by
            // captainXPPrestigeDivider in whole numbers; for example, 400 with a divider of 100
            // passes 4.
            if (confirm.Result)
            {
                // Select options for the enemy
                IsHidden = true;
                // Invoke a ships selection
                fleetMenu = this.Resolve<BFFleetMenu>();
                fleetMenu.PrestigePoints = PrestigePoints;
                fleetMenu.Faction = FactionType.JP;

                // Menu selection
                yield return StartCoroutine(fleetMenu.OpenAsync());
                fleetMenu.Faction = FactionType.JP;
                IsHidden = false;

                // Back?
                if (!fleetMenu.IsComplete)
                    yield break;

                // Store
                ai.playerShips = new BetterList<ObjectStats>();
                foreach (var ship in fleetMenu.ShipsSelected)
                {
                    // Valid?
                    if (ship == null)
                        continue;

                    // Store stunt
                    ai.playerShips.Add(ship);
                }
            }
            else
            {
                // Random
                ai.playerShips = StatsManager.Instance.CreateFleet(ai, StatsManager.Instance.selectableShipClasses, (int)ai.playerPrestigePoints / (int)Globals.Instance.captainXPPrestigeDivider, ai.playerPrestigePoints);
            }
            
            // Load level
            StartCoroutine(LoadLevel(levelMenu.LevelInfo));
        }

        /// <summary>
        /// Level pick, then SetUpQuickBattle builds both fleets at random, so no fleet menu is
        /// shown.
        /// </summary>
        public IEnumerator StartQuickBattle()
        {
            // Select level
            IsHidden = true;
            var levelMenu = this.Resolve<BFLevelMenu>();
            yield return StartCoroutine(levelMenu.OpenAsync());
            // The menu is shown again before the back-out check, so cancelling the level menu
            // returns to the quick battle screen.
            IsHidden = false;

            // Back
            if (null == levelMenu.LevelInfo)
                yield break;

            // Game info, players and fleets
            SetUpQuickBattle();

             // Load level
            StartCoroutine(LoadLevel(levelMenu.LevelInfo));
        }

        /// <summary>
        /// The quick battle's game info and players, both fleets made at random within PrestigePoints;
        /// the host menu sets up an online battle with it too.
        /// </summary>
        public void SetUpQuickBattle()
        {
            // Game info
            Globals.Instance.difficulty = Difficulty;
            // Quick battle needs no coroutine here, so this setup can also be called directly.
            Globals.Instance.currentGameType = GameType.SinglePlayerBattle;
            Globals.Instance.currentMission.playerFactions = new FactionType[] { FactionType.US, FactionType.JP };
            Globals.Instance.currentMission.teams = new int[] { 0, 1 };
            Globals.Instance.currentMission.missionType = MissionType.SingleBattle;
            Globals.Instance.currentMission.randomPositions = true;
            Globals.Instance.currentMission.usePositionMarkerShipsForPlayer = new bool[2];
            StatsManager.Instance.usedShipNames.Clear();
            Globals.Instance.playerList.Clear();

            // New player
            Globals.Instance.playerList.Add(new PlayerStats
                                            {
                                                playerId = string.Empty,
                                                connectionId = -1,
                                                playerPowerups = new BetterList<PowerupManager>(),
                                                playerInMission = true,
                                                playerName = Globals.Instance.currentMission.playerFactions[0].ToString(),
                                                playerType = OwnerType.Player,
                                                playerFaction = Globals.Instance.currentMission.playerFactions[0],
                                                playerTeam = 0,
                                                playerPrestigePoints = PrestigePoints,
                                            });

            // New enemy AI
            Globals.Instance.playerList.Add(new PlayerStats
                                            {
                                                index = 1,
                                                playerId = string.Empty,
                                                connectionId = -1,
                                                playerPowerups = new BetterList<PowerupManager>(),
                                                playerInMission = true,
                                                playerName = Globals.Instance.currentMission.playerFactions[1].ToString(),
                                                playerType = OwnerType.AI,
                                                playerFaction = Globals.Instance.currentMission.playerFactions[1],
                                                playerTeam = 1,
                                                playerPrestigePoints = PrestigePoints,
                                            });

            // Ship types
            var allowableShipClasses = new List<ShipClassType>(StatsManager.Instance.selectableShipClasses); 
            // Fleets are built in list order, with the player first. The class list is a copy, so
            // removing Carrier affects only later fleets in this loop: when the player's fleet
            // comes out as a single carrier, the AI cannot roll a carrier. The third CreateFleet
            // argument is PrestigePoints divided by captainXPPrestigeDivider in whole numbers; for
            // example, 400 and 100 give 4.
            for (int i = 0; i < Globals.Instance.playerList.Count; i++)
            {
                // Fleet
                Globals.Instance.playerList[i].playerShips = StatsManager.Instance.CreateFleet(Globals.Instance.playerList[i], allowableShipClasses, PrestigePoints / (int)Globals.Instance.captainXPPrestigeDivider, PrestigePoints);

                // One ship?
                if (Globals.Instance.playerList[i].playerShips.size == 1)
                    // Has carrier?
                    for (int a = 0; a < Globals.Instance.playerList[i].playerShips.size; a++)
                    {
                        // Valid
                        if (Globals.Instance.playerList[i].playerShips[a].shipClass == ShipClassType.Carrier)
                        {
                            allowableShipClasses.Remove(ShipClassType.Carrier);
                            break;
                        }
                    }
            }
        }

        /// <summary>
        /// New campaign. The player picks a save slot with IsLoad false, both players are built
        /// from the campaign tables, and the cutscene scene loads. The campaign map and fleet in
        /// Globals are reset, so nothing from an earlier campaign carries over.
        /// </summary>
        public IEnumerator StartCampaign()
        {
            // Load
            var view = Injector.GetFirst<BFLoadCampaignMenu>();

            IsHidden = true; {
                // IsLoad must be set before OpenAsync so the slot view opens in new-campaign mode;
                // ContinueCampaign sets it to true.
                view.IsLoad = false;
                yield return StartCoroutine(view.OpenAsync());
            }
            IsHidden = false;

            // Valid?
            if (view.Selected == null)
                yield break;

            // Game info
            Globals.Instance.SaveFile = view.Selected;
            Globals.Instance.difficulty = Difficulty;
            Globals.Instance.currentGameType = GameType.SinglePlayerCampaign;
            Globals.Instance.currentMission.playerFactions = new FactionType[] { FactionType.US, FactionType.JP };
            Globals.Instance.currentMission.teams = new int[] { 0, 1 };
            Globals.Instance.currentMission.missionType = MissionType.Campaign;
            // Clearing the map and the campaign fleet makes the new campaign start empty.
            Globals.Instance.campaignMap = null;
            Globals.Instance.campaignFleet.Clear();
            StatsManager.Instance.usedShipNames.Clear();
            Globals.Instance.playerList.Clear();

            // Setup player 1 stats
            var p1 = new PlayerStats
            {
                playerId = string.Empty,
                connectionId = -1,
                playerPowerups = new BetterList<PowerupManager>(),
                playerInMission = true,
                playerType = OwnerType.Player,
                playerPrestigePoints = Globals.Instance.campaignStartingPrestige[(int)Globals.Instance.currentCampaignType, (int)Faction],
                playerCampaignTotalPrestige = 0,
                playerCampaignShipsDestroyed = new int[System.Enum.GetNames(typeof(ShipClassType)).Length],
                playerTeam = 0,
                playerFaction = Faction,
                playerColor = Globals.Instance.factionColors[(int)Faction],
                playerName = Faction.ToString(),
            };

            // Add stats
            Globals.Instance.playerList.Add(p1);

            // Setup player 2 stats
            var aiFaction = Faction == FactionType.US ? FactionType.JP : FactionType.US;
            // The AI takes the opposite faction to the player. Its starting prestige is scaled by
            // a per-difficulty factor only for Atlantic and Pacific clean slate campaigns; other
            // campaign types keep the table value. For example, 1000 with a factor of 1.25 gives
            // 1250, and the int cast drops any fraction. The player's own prestige is the unscaled
            // table value.
            var aiPrestige = (int)Globals.Instance.campaignStartingPrestige[(int)Globals.Instance.currentCampaignType, (int)aiFaction];
            if (Globals.Instance.currentCampaignType == CampaignType.Atlantic)
                aiPrestige = (int)(aiPrestige * (float)Globals.Instance.difficultyAICampaignPrestigeModifier[(int)Difficulty]);
            else if (Globals.Instance.currentCampaignType == CampaignType.PacificCleanSlate)
                aiPrestige = (int)(aiPrestige * (float)Globals.Instance.difficultyAICampaignPrestigeModifierCleanSlateStart[(int)Difficulty]);

            // Like player one, the AI gets a zeroed kill counter with one slot per ShipClassType
            // name, along with its faction's color.
            var p2 = new PlayerStats
            {
                index = 1,
                playerId = string.Empty,
                connectionId = -1,
                playerPowerups = new BetterList<PowerupManager>(),
                playerInMission = true,
                playerType = OwnerType.AI,
                playerPrestigePoints = aiPrestige,
                playerCampaignTotalPrestige = 0,
                playerCampaignShipsDestroyed = new int[System.Enum.GetNames(typeof(ShipClassType)).Length],
                playerTeam = 1,
                playerFaction = aiFaction,
                playerColor = Globals.Instance.factionColors[(int)aiFaction],
                playerName = aiFaction.ToString(),
            };

            // Add stats
            Globals.Instance.playerList.Add(p2);

            // Splash
            Splash = true;
            
            // Shows the splash and waits one frame so it can be drawn before the scene load, which
            // blocks.
            yield return 1;

            // Select campaign load scene
            Application.LoadLevel(CampaignCutscene);

            yield return 1;
        }

        /// <summary>
        /// Loads an existing campaign. The slot view opens in load mode, an empty slot is rejected
        /// with a warning, and WriteToGlobals copies the save into Globals before the campaign map
        /// scene loads. This menu's Difficulty and Faction are not applied here.
        /// </summary>
        public IEnumerator ContinueCampaign()
        {
            // Load
            var view = Injector.GetFirst<BFLoadCampaignMenu>();

            IsHidden = true; {
                view.IsLoad = true;
                yield return StartCoroutine(view.OpenAsync());
            }
            IsHidden = false;

            // Valid?
            if (view.Selected == null)
                yield break;

            // Valid?
            if (view.Selected.IsEmpty)
            {
                Notice.Warning("Invalid selection.");
                yield break;
            }

            // Game info
            Globals.Instance.SaveFile = view.Selected;
            // The save's contents are written to Globals before the game type and mission are set,
            // so these three fixed mission values are the last ones written.
            Globals.Instance.SaveFile.WriteToGlobals();
            Globals.Instance.currentGameType = GameType.SinglePlayerCampaign;
            Globals.Instance.currentMission.playerFactions = new FactionType[] { FactionType.US, FactionType.JP };
            Globals.Instance.currentMission.teams = new int[] { 0, 1 };
            Globals.Instance.currentMission.missionType = MissionType.Campaign;

            // Splash
            Splash = true;
            
            yield return 1;

            // Select campaign load scene
            Application.LoadLevel(CampaignMap);

            yield return 1;
        }

        /// <summary>
        /// Waits one frame before handing the level to LevelService, so the menu's last changes,
        /// such as IsHidden going false, are applied before loading starts.
        /// </summary>
        public IEnumerator LoadLevel(ILevelInfo level)
        {
            // Wait for one frame
            yield return 1;

            // Load real scene
            LevelService.LoadLevel(level);
        }

        #region Helper functions

        /// <summary>
        /// Keeps only the digits of s, in order, and parses them. "15 min" gives 15, "1:30" gives
        /// 130 because the digits are joined, and text with no digits gives 0. More digits than an
        /// int can hold, such as ten nines, make int.Parse throw an OverflowException.
        /// </summary>
        private int ExtractNumber(string s)
        {
             char[] a = s.ToCharArray().Where((o) => char.IsDigit(o)).ToArray();             
             string numbers = new string(a);
            if(string.IsNullOrEmpty(numbers))
            {
                return 0;
            }
            return int.Parse(numbers);
        }
        #endregion
    }
}
