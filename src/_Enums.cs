public enum AIMoveType
{
    None,
    Autonomous,
    Chase,
    PathBased
}

public enum AchievementType
{
    SINK_WITH_TORPEDOES,
    SINK_FRIGATES_10,
    SINK_FRIGATES_50,
    SINK_DESTROYERS_10,
    SINK_DESTROYERS_50,
    SINK_CRUISERS_10,
    SINK_CRUISERS_50,
    SINK_SUBMARINES_10,
    SINK_SUBMARINES_50,
    SINK_CARRIERS_10,
    SINK_CARRIERS_50,
    SINK_BATTLESHIPS_10,
    SINK_BATTLESHIPS_50,
    MINEFIELDS_10,
    SINK_WITH_COLLISION,
    WIN_NO_DAMAGE,
    AIRSTRIKES_10
}

public enum AssistType
{
    AngleAssist,
    DistanceAssist
}

public enum BasicType
{
	Objects,
	Components
}

public enum CameraInteractionType
{
    None,
    Pan,
    Zoom,
    All
}

public enum CameraViewType
{
    Viewing,
    Aiming,
    Detail,
    FleetSetup
}

public enum CampaignType
{
    PacificHistorical,
    PacificCleanSlate,
    Atlantic
}

public enum CaptainPerkType
{
    None,
    Airstrike,
    Minefield,
    Sabotage,
    AdvancedRangekeeper,
    EmergencyRepairs,
    Recon
}

public enum CharacterState
{
    Idle = 0,
    Walking = 1,
    Trotting = 2,
    Running = 3,
    /// <summary>
    /// Values are given explicitly, so stored or animator-linked numbers stay fixed if members are
    /// reordered.
    /// </summary>
    Jumping = 4,
}

public enum CloudServerRegion
{
    EU,
    US,
    Asia,
    Japan
}

public enum ComponentStatus
{
    None,
    Functional,
    Destroyed,
}
public enum ComponentTypes
{
    Turret,
    Engine,
    Bridge,
    Rudder,
    AmmoStorage,
    FlightDeck,
    FireControl,
    Flight
}

public enum ConfirmationTypes
{
    EndMission
}


public enum ConnectionState {
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

public enum CustomAuthenticationType : byte {
    Custom = 0,

    Steam = 1,

    Facebook = 2,

    /// <summary>Disables custom authentication. Same as not providing any AuthValues for connect (more specifically the operation Authenticate).</summary>
    None = byte.MaxValue
}

public enum GameType
{
	SinglePlayerCampaign,
    SinglePlayerBattle,
    MultiPlayerHotseat,
    MultiPlayerOnline
}

public enum DifficultyType
{
    Ensign,
    Lieutenant,
    Captain
}

/// <summary>
/// Each value is the experience needed to reach that rank, e.g. 3200 points sits at
/// LieutenantJuniorGrade (3000) until Lieutenant (3500).
/// </summary>
public enum ExperienceRanks
{
    SeamanRecruit = 0,
    Seaman = 50,
    PettyOfficer = 200,
    ChiefPettyOfficer = 500,
    MasterChiefPettyOfficer = 1000,
    ChiefWarrantOfficer = 1500,
    Ensign = 2000,
    LieutenantJuniorGrade = 3000,
    Lieutenant = 3500,
    LieutenantCommander = 5000,
    Commander = 7000,
    Captain = 10000,
    RearAdmiral = 15000,
    ViceAdmiral = 20000,
    FleetAdmiral = 30000
}

public enum FactionType
{
    None,
    US,
    UK,
    JP,
    GE
}

public enum FlightClassType
{
    Bomber,
    Seaplane,
    NoneType
}

public enum FlightStatus
{
    Ready,
    OnAirstrikeMission,
    OnDefendMission,
    OnReconMission
}

internal enum JoinType
{
    CreateGame,
    JoinGame,
    JoinRandomGame,
    JoinOrCreateOnDemand
}

public enum LeaderboardTypes
{
    MultiplayerScore
}

public enum LobbyType : byte {
    
    /// <summary>This lobby is used unless a lobby is supplied in the join/create options. No impact on matchmaking.</summary>
    Default = 1,

    /// <summary>This lobby allows mateching by properties defined in "SqlLobbyFilter". It uses less memory and traffic than the classic lobbies as result lists are not sent automatic.</summary>
    SqlLobby = 2,
}

public enum MatchmakingMode : byte {
    
    /// <summary>Fills up rooms (oldest first) to get players together as fast as possible. Makes most sense with MaxPlayers > 0 and games that can only start with more players.</summary>
    FillRoom = 0,

    /// <summary>Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.</summary>
    SerialMatching = 1,

    /// <summary>Joins a (fully) random room. Expected MaxPlayers and playerTTL can be set to match players into a room.</summary>
    RandomMatching = 2
}

/// <summary>
/// Chooses whether a broadcast with no registered listener is accepted or treated as required.
/// </summary>
public enum MessengerMode
{
    DONT_REQUIRE_LISTENER = 0,
    REQUIRE_LISTENER = 1,
}

public enum MissionMultiplayerType
{
    SinglePlayer,
    MultiPlayerHotseat,
    MultiPlayerOnlineMatch
}

public enum MissionType
{
    Campaign,
    SingleBattle
}

public enum ObjectiveType
{
	None,
	Occupy,
	Destroy,
	Protect
}

public enum ObjectModeType
{
    Deselected,
    Selected,
    Move,
    Fire,
    Powerup,
    Stats,
    LaunchFlight
}

public enum ObjectStatusType
{
    Active,
    BridgeDisabled,
    Sabotaged,
    Destroyed,
    LeftBattle
}

public enum ObjectType
{
    None,
    TerrainObject,
	Ship,
	Artillery,
	Tank,
	Airfield,
	Obstacle
}

public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All
}

public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}

public enum OwnerType
{
    None,
    AI,
    Player
}

public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}

public enum PowerupType
{
    None,
    Airstrike,
    Minefield,
    Sabotage,
    AdvancedRangekeeper,
    EmergencyRepairs,
    Recon
}

public enum ServerConnection {
    MasterServer,
    GameServer,
    NameServer
}

public enum ShellType
{
    None,
    Shell,
    Torpedo,
    DepthCharge
}

public enum ShipClassType
{
    None,
    Frigate,
    Destroyer,
    Cruiser,
    Battleship,
    Carrier,
    Submarine,
    Transport
}

public enum SubmergedStatusType
{
    Surfaced,
    Periscope,
    Submerged
}

public enum TankClassType
{
    None,
    Sherman
}

public enum TerritoryModeType
{
    None,
    Move,
    Attack,
    Build,
    Recon,
    Repair
}

public enum TurretClassType
{
    None,
    Standard,
    Medium,
    Heavy,
    Torpedo,
    AA,
    Artillery,
	TorpedoTube,
	DeckGun,
	DepthCharges,
	Tank
}

/// <summary>
/// Values are headings in degrees clockwise from the bow, e.g. Starboard 90, Aft 180.
/// </summary>
public enum TurretOrientationType
{
    NoneType,
    Fore = 0,
    Port = 270,
    Starboard = 90,
    Aft = 180,
	/// <summary>
	/// Centerline uses 360, a full turn, so it points the same way as Fore yet stays a distinct
	/// member.
	/// </summary>
	Centerline = 360
}

public enum TurretSizeType
{
    Small,
    Medium,
    Large,
    Tube,
    Fixed,
	Deck,
	NoneType
}

public enum ViewSynchronization {
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}
