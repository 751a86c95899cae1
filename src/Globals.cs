/*
 * Holds game-wide settings, tuning constants and the current mission and campaign state in one
 * persistent instance that other code reads and writes. Awake fills almost every field in a fixed
 * order: it sets frame rate and quality level, starts the Facebook and Upsight SDKs, reads
 * graphics and message preferences from PlayerPrefs, and assigns layer indices and mechanic
 * constants. It then scans every turret class for the largest shell count, fills the perk cost
 * table, starts anti-cheat detection and builds a default two-player single battle. Until Awake
 * has run, fields keep their declared initializers or type defaults. The anti-cheat callbacks
 * count detections in cD and report each one to GA.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;

/// <summary>
/// The protected constructor keeps outside code from creating its own instance, so everything goes
/// through the SingletonPersistent base.
/// </summary>
public class Globals : SingletonPersistent<Globals> {
  // ----------------INTERNAL----------------

  // Outline
  public int layerDefault;
  /// <summary>
  /// Every layer field stays 0 until Awake assigns it, so layer masks built earlier all resolve to
  /// the default layer.
  /// </summary>
  public int layerObject;
  public int layerObjectSelector;
  public int layerUnselectable;
  public int layerTerrain;
  public int layerUI2D;
  public int layerUI3D;
  public int layerHUD3D;
  public int layerTeam1;
  public int layerTeam2;
  public int layerHidden;

  // Versioning

  public float gameVersion;

  public float gameVersionMultiplayer; // Needed because we can't update the multiplayer version separately yet
  public bool useGameCenter;
  public bool demoMode;
  public bool steamEdition;

  // Globals with no context
  public ObscuredFloat gameSpeed;
  /// <summary>
  /// These match the 1 to 3 range that Awake clamps the saved gameSpeed into.
  /// </summary>
  public float[] possibleGameSpeeds = new float[] { 1.0f, 2.0f, 3.0f };
  // [IMPORTANT] Global constants recalculated at Awake()
  public ObscuredInt fuelExplosionDamage;
  /// <summary>
  /// ObscuredInt and ObscuredFloat keep their values encrypted in memory and convert implicitly
  /// from plain numbers, so the literal assignments in Awake work unchanged.
  /// </summary>
  public ObscuredFloat airDefenseRadius;

  public Color fogColor = new Color(0.85f, 0.85f, 0.85f, 1.0f);
  public ObscuredInt emergencyRepairsHPValue;
  public ObscuredInt minefieldDamage;
  public ObscuredInt prestigeValueDivider;
  public ObscuredInt maxTurretShellCount;
  public ObscuredFloat[] subDetectionRadius;

  public int battleTurnLimit;
  public float musicVolume;
  public float collisionShakeLength;
  public int shipLimitPerBattle;
  public ObscuredFloat multiplayerTimerLimit = 0.0f;

  // ----------------CORE MISSION----------------

  public ObscuredFloat distanceMultiplier;

  public GameType currentGameType;
  public CampaignType currentCampaignType;
  public AssistType currentAssistType;
  public bool oneShipPerTurn;
  public DifficultyType difficulty;
  /// <summary>
  /// Three entries each, matching the three-entry shape of the aim, recon-attack and prestige
  /// modifier tables below.
  /// </summary>
  public ObscuredFloat[] difficultyDamageModifiers = new ObscuredFloat[] { 0.7f, 0.85f, 1.3f };
  /// <summary>
  /// Each of the three rows holds two values.
  /// </summary>
  public ObscuredFloat[,] difficultyAimModifiers = new ObscuredFloat[,] { { 3.0f, 100.0f }, { 0.5f, 50.0f }, { 0.0f, 10.0f } };
  public ObscuredInt[] chanceOfAttackReconedTerritory = new ObscuredInt[] { 4, 3, 2 };

  public ObscuredFloat[] difficultyAICampaignPrestigeModifier = new ObscuredFloat[] { 0.8f, 1.2f, 1.8f };
  public ObscuredFloat[] difficultyAICampaignPrestigeModifierCleanSlateStart = new ObscuredFloat[] { 0.8f, 1.0f, 1.2f };
  public List<PlayerStats> playerList;
  public BetterList<Color> teamColorsList;
  public MissionStats currentMission;
  public bool allowCarriers;

  // It indexes into the enum FactionType.

  public Color[] factionColors = new Color[] { Color.white, new Color(0.0f, 0.25f, 0.75f, 1.0f), Color.blue, new Color(0.6f, 0.1f, 0.1f, 1.0f), Color.black };

  // ----------------CAMPAIGN----------------

  // The memory file that we currently have loaded.
  public Foundation.CampaignSave SaveFile;

  // Ship Names - Used for Campaign

  // Change in order to centralize shipname access
  public ShipName[] shipNames;

  // Captains Data
  public CaptainStats[] captainStats;
  public ObscuredInt captainXPperPrestigePoint;
  public Dictionary<CaptainPerkType, int> captainPerkCosts;
  public ObscuredInt captainXPPrestigeDivider;

  public CampaignType[] availableCampaigns;
  /// <summary>
  /// Allocated in Awake as a 2 by 5 table.
  /// </summary>
  public ObscuredInt[,] campaignStartingPrestige;

  public List<ObjectStats> campaignFleet;
  public TerritoryStats[] campaignMap;
  public TerritoryStats campaignOriginBattleTerritory;

  private TerritoryStats _campaignCurrentBattleTerritory;




  /// <summary>
  /// Assigning the value already held returns early, so the result is the same as a plain
  /// assignment.
  /// </summary>
  public TerritoryStats campaignCurrentBattleTerritory {
      get {
          return _campaignCurrentBattleTerritory;
      }
      set {
          if (_campaignCurrentBattleTerritory == value) return;
          _campaignCurrentBattleTerritory = value;
      }
  }

  public ObscuredInt campaignBattleWinnerIndex;

  public Vector3 campaignCameraPosition;
  public ObscuredInt campaignAICurrentTerritoryIndex;
  public ObscuredInt campaignCurrentPlayerIndex;

  public bool campaignRepairTipShown;
  public int campaignAIAggressionModifier;

  public ObscuredInt campaignCurrentTurnNumber;

  public ObscuredInt campaignCaptainStartingXPLimit;
  // ----------------MESSAGE BOARD----------------

  public int saveSalvoMessage;
  public int saveDepthMessage;
  public int saveMoveMessage;
  public int saveWeaponSelectMessage;
  public int saveFireMessage;
  public int saveTurnMessage;
  public int saveAirstrikeMessage;
  public int saveCampaignWinMessage;
  public int saveCampaignTerritoryMessage;
  public int saveShipEditMessage;
  public int saveShipEditWeaponMessage;
  public int saveDepthChargeMessage;
  public int saveEndTurnMessage;

  // ----------------MULTIPLAYER----------------

  public MultiplayerManager MultiplayerInstance;

  // ----------------GRAPHICS MANAGEMENT----------------
  // Holds the useFOWEffect boolean
  public bool useFOWEffect;

  // For quality settings
  public int waterQuality; // 0 = faster; 1 = prettier
  /// <summary>
  /// Awake overwrites this with the current Unity quality level, so the 3 only holds before Awake
  /// runs.
  /// </summary>
  public int deviceQualityLevel = 3; // 0 = "SimpleTextures", 1=Gaussian, 2= Simple, 3 = Pretty

  /// <summary>
  /// Profile widths indexed by position, with entry 0 set to 0 in both arrays.
  /// </summary>
  public int[] shipProfileWidths = new int[] { 0, 130, 155, 170, 200, 200, 140, 160 };
  public int[] groundForceProfileWidths = new int[] { 0, 200, 200, 160, 180, 140, 180 };

  // PROVISIONS FOR PATCH V1.14: creation of global available territory array
  public TerritoryStats[] loadedTerritoryList;

  // UPSIGHT
  private ObscuredString androidAppTokenUpsight = "YOUR_UPSIGHT_ANDROID_APP_TOKEN";
  private ObscuredString androidAppSecretUpsight = "YOUR_UPSIGHT_ANDROID_APP_SECRET";
  private ObscuredString iosAppTokenUpsight = "YOUR_UPSIGHT_IOS_APP_TOKEN";
  private ObscuredString iosAppSecretUpsight = "YOUR_UPSIGHT_IOS_APP_SECRET";

  // Flag to prevent others from trying to initialize acheivement manager.
  private bool achievementManagerInitialized;

  // -------------
  // Anti-Cheat
  // -------------
  public ObscuredInt cD = 0; // CD = Cheat Detection, The GA log ID

  // -------------
  // METHODS
  // -------------

  protected Globals() { }

  /// <summary>
  /// Runs once when the instance wakes, and other code relies on the values it sets, such as
  /// layers, perk costs and the default mission.
  /// </summary>
  void Awake() {
    Application.targetFrameRate = 60;
    deviceQualityLevel = QualitySettings.GetQualityLevel(); // Prevents error
    if (deviceQualityLevel != QualitySettings.GetQualityLevel()) {
      QualitySettings.SetQualityLevel(deviceQualityLevel);
    }

    // The single-player and multiplayer version numbers are set separately and differ here, 1.131
    // against 1.13.
    gameVersion = 1.131f;
    gameVersionMultiplayer = 1.13f;

    demoMode = false;
    steamEdition = false;

    // Changed for games in china
    useGameCenter = false;

    // FB Init
    FB.Init(OnInitComplete, OnHideUnity);
    // Upsight is initialised before the app-open, push-registration and content requests that
    // follow it.
    Upsight.init(androidAppTokenUpsight, androidAppSecretUpsight, "YOUR_PUSH_PROJECT_NUMBER");
    Upsight.requestAppOpen();

    Upsight.registerForPushNotifications();
    Upsight.sendContentRequest("app_launch", true, true, null);

    // Fog of war defaults to on, and only a stored value of 0 turns it off; a missing key (-1), a
    // 1 or any other stored value leaves it on.
    useFOWEffect = true;
    if (PlayerPrefs.GetInt("fowEffect", -1) == 1) {
      useFOWEffect = true;
    }
    else if (PlayerPrefs.GetInt("fowEffect", -1) == 0) {
      useFOWEffect = false;
    }

    // The default comes from the quality level: level 2 gives 0 and level 3 gives 1. Any stored
    // waterQuality pref then replaces it, so a saved 1 on level 2 still yields 1.
    if (deviceQualityLevel < 3) {
      waterQuality = 0;
    }
    else {
      waterQuality = 1;
    }

    if (PlayerPrefs.GetInt("waterQuality", -1) != -1) {
      waterQuality = PlayerPrefs.GetInt("waterQuality");
    }

    // -----------------------
    // ASSIGN MASKS
    // -----------------------

    layerDefault = 0;
    layerObject = 8;
    layerTerrain = 9;
    layerUI2D = 10;
    layerUI3D = 11;
    layerHUD3D = 12;
    layerObjectSelector = 16;
    layerUnselectable = 17;
    layerTeam1 = 18;
    layerTeam2 = 19;
    layerHidden = 22;
    // A saved speed of 5 becomes 3 and 0.5 becomes 1; with no saved value it is 1.
    gameSpeed = Mathf.Clamp(PlayerPrefs.GetFloat("gameSpeed", 1.0f), 1.0f, 3.0f);

    // ------------------
    // INITIALIZE MISSION
    // - Assign initial values
    // ------------------

    // IMPORTANT MECHANIC GLOBALS:
    distanceMultiplier = 1.0f;
    // Starts at 3 and is only raised by the scan below, never lowered.
    fuelExplosionDamage = 15; // Can't be changed since it will be loaded and overridden via WeaponProfiles.xml
    airDefenseRadius = 1000.0f;
    emergencyRepairsHPValue = 50;
    minefieldDamage = 15;

    //----
    collisionShakeLength = 1.5f;

    // -------
    // CAMPAIGN
    // -------
    shipLimitPerBattle = 24;
    captainXPperPrestigePoint = 2;
    prestigeValueDivider = 10;
    captainXPPrestigeDivider = 8;

    // -------
    // AUDIO
    // -------
    musicVolume = PlayerPrefs.GetFloat("musicVolume", 1f);

    // Iterate through all shells (so far only 25mm) value and get the maximum number.
    maxTurretShellCount = 3;

    // Call this here first
    subDetectionRadius = new ObscuredFloat[] { 0.0f, 1500.0f, 750.0f };

    battleTurnLimit = 20;

    // Casts each index to TurretClassType, so this visits every enum member only while its values
    // run 0 to n-1 without gaps. If turrets report shell counts of 2 and 4, the result is 4.
    // StatsManager.Instance must already return usable stats during this Awake.
    for (int i = 0; i < Enum.GetNames(typeof(TurretClassType)).Length; i++) {
      TurretStats ts = StatsManager.Instance.CreateTurretStats((TurretClassType)i); // Kind of a memory hog for this method, but only called once at boot.
      if (ts.turretShellCount > maxTurretShellCount)
        maxTurretShellCount = ts.turretShellCount;
    }

    // Need this here because the Dictionary is not primitive
    // CAPTAIN PERK COSTS
    captainPerkCosts = new Dictionary<CaptainPerkType, int>();
    // Dictionary.Add throws on a repeated key, so each perk type may be added only once.
    captainPerkCosts.Add(CaptainPerkType.Airstrike, 50);
    captainPerkCosts.Add(CaptainPerkType.Sabotage, 30);
    captainPerkCosts.Add(CaptainPerkType.AdvancedRangekeeper, 50);
    captainPerkCosts.Add(CaptainPerkType.EmergencyRepairs, 50);
    captainPerkCosts.Add(CaptainPerkType.Minefield, 50);
    captainPerkCosts.Add(CaptainPerkType.Recon, 20);

    // CORE MISSION

    currentGameType = GameType.SinglePlayerBattle;
    currentAssistType = AssistType.AngleAssist;
    difficulty = DifficultyType.Lieutenant;
    oneShipPerTurn = true;

    // CAMPAIGN
    availableCampaigns = new CampaignType[] { CampaignType.PacificHistorical, CampaignType.PacificCleanSlate };
    // Dimensions are given explicitly, so each row must hold exactly five values or the code will
    // not compile.
    campaignStartingPrestige = new ObscuredInt[2, 5] { { 0, 200, 0, 200, 0 }, { 0, 1000, 0, 1200, 0 } };
    campaignFleet = new List<ObjectStats>();
    campaignCameraPosition = Vector3.zero;
    campaignAICurrentTerritoryIndex = 0;
    campaignCurrentPlayerIndex = 0;
    campaignRepairTipShown = false;
    // Only a stored 1 marks the tip as shown; a missing key or any other value leaves it unshown.
    if (PlayerPrefs.GetInt("campaignRepairTip", 0) == 1)
      campaignRepairTipShown = true;

    campaignCaptainStartingXPLimit = 30;

    // MESSAGE BOARD

    // Get saved values to see which ones we have seen
    saveSalvoMessage = PlayerPrefs.GetInt("salvoMessage", 0);
    saveDepthMessage = PlayerPrefs.GetInt("depthMessage", 0);
    saveMoveMessage = PlayerPrefs.GetInt("moveMessage", 0);
    saveWeaponSelectMessage = PlayerPrefs.GetInt("weaponSelectMessage", 0);
    saveFireMessage = PlayerPrefs.GetInt("fireMessage", 0);
    saveTurnMessage = PlayerPrefs.GetInt("turnMessage", 0);
    saveAirstrikeMessage = PlayerPrefs.GetInt("airstrikeMessage", 0);
    saveCampaignWinMessage = PlayerPrefs.GetInt("campaignWinMessage", 0);
    saveCampaignTerritoryMessage = PlayerPrefs.GetInt("campaignTerritoryMessage", 0);
    saveShipEditMessage = PlayerPrefs.GetInt("shipEditMessage", 0);
    saveShipEditWeaponMessage = PlayerPrefs.GetInt("shipEditWeaponMessage", 0);
    saveDepthChargeMessage = PlayerPrefs.GetInt("depthChargeMessage", 0);
    saveEndTurnMessage = PlayerPrefs.GetInt("endTurnMessage", 0);

    // Anti-Cheat
    ObscuredCheatingDetector.StartDetection(OnObscuredTypeDetected);
    // With DeviceLockLevel.None, data saved through ObscuredPrefs is not tied to this device.
    ObscuredPrefs.lockToDevice = ObscuredPrefs.DeviceLockLevel.None;
    InjectionDetector.StartDetection(OnInjectionDetected);

    // Players

    playerList = new List<PlayerStats>();

    // The first entry of playerList is the human player on team 0, and the second, added next, is
    // the AI on team 1.
    PlayerStats player = new PlayerStats();
    player.playerName = "GARVOLIX";
    player.playerPrestigePoints = 300;
    player.playerFaction = FactionType.US;
    player.playerTeam = 0;
    player.playerType = OwnerType.Player;
    // The colour comes from factionColors at the faction's enum value, so FactionType.US picks the
    // entry at its numeric position.
    player.playerColor = factionColors[(int)player.playerFaction];
    player.playerPowerups = new BetterList<PowerupManager>();
    player.playerInMission = true;
    player.playerShips = new BetterList<ObjectStats>();
    // One counter per ShipClassType name, all starting at 0.
    player.playerCampaignShipsDestroyed = new int[Enum.GetNames(typeof(ShipClassType)).Length];

    playerList.Add(player);

    PlayerStats player2 = new PlayerStats();
    player2.playerName = "P2";
    player2.playerPrestigePoints = 300;
    player2.playerFaction = FactionType.JP;
    player2.playerTeam = 1;
    player2.playerType = OwnerType.AI;
    player2.playerColor = factionColors[(int)player2.playerFaction];
    player2.playerPowerups = new BetterList<PowerupManager>();
    player2.playerInMission = true;
    player2.playerShips = new BetterList<ObjectStats>();
    player2.playerCampaignShipsDestroyed = new int[Enum.GetNames(typeof(ShipClassType)).Length];

    playerList.Add(player2);

    teamColorsList = new BetterList<Color>();
    // Copies the two player colours in list order, so this must run after both players are added;
    // team colour 0 belongs to the first player.
    teamColorsList.Add(playerList[0].playerColor);
    teamColorsList.Add(playerList[1].playerColor);

    currentMission = new MissionStats();
    currentMission.missionType = MissionType.SingleBattle;
    currentMission.multiplayerType = MissionMultiplayerType.SinglePlayer;
    // The factions, teams and marker flags are two-entry arrays, one entry per player in
    // playerList, and they follow the same order.
    currentMission.playerFactions = new FactionType[2] { FactionType.US, FactionType.JP };
    currentMission.teams = new int[2] { 0, 1 };
    currentMission.hasPowerups = true;
    currentMission.randomTerrain = true;
    currentMission.randomPositions = true;
    currentMission.usePositionMarkerShipsForPlayer = new bool[2] { true, true };
    currentMission.objectives = new List<ObjectiveStats>();
    currentCampaignType = CampaignType.PacificHistorical;

    allowCarriers = true;
  }

  /// <summary>
  /// Passed to FB.Init as its completion callback, so ActivateApp runs only after Facebook
  /// initialisation finishes.
  /// </summary>
  private void OnInitComplete() {
    FB.ActivateApp();
  }

  private void OnHideUnity(bool isGameShown) { }

  // Special events called by the anti-cheat code to Game Analytics
  void OnObscuredTypeDetected() {
    // Both detection callbacks raise the same counter, so cD is the total of both detection kinds,
    // and each also logs its own named GA design event.
    cD++;
    GA.API.Design.NewEvent("CD:ObscuredDataType");
  }

  void OnInjectionDetected() {
    cD++;
    GA.API.Design.NewEvent("CD:Injection");
  }

  void OnApplicationPause(bool pauseStatus) {
  }
}
