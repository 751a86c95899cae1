/*
 * Plays an online battle between the local host and one opponent. Each test signs in, has the
 * opponent join through a player sync message, writes a two-player battle into Globals and loads
 * MapMidway. It then keeps the opponent audible with regular pings while feeding his orders,
 * damage, state and surrender into MultiplayerManager. Received and sent calls are told apart by
 * target, so each test can check what this client applied and what it passed on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

/// <summary>
/// The online battle behind the genuine check: the services are driven directly. In the Photon
/// stand-in's room the local player is alone, so the opponent's messages are delivered as Photon
/// delivers an RPC: by name, to the receiving PhotonView; what this client sends to the opponent
/// is read from the stand-in's record.
/// </summary>
public class OnlineBattleTests : GameTest
{
    /// <summary>
    /// These properties read the singletons and the first registered service on every access, so
    /// they stay current after Restart or a level load.
    /// </summary>
    private static BattleManager Battle => BattleManager.Instance;
    private static MultiplayerManager Multiplayer => MultiplayerManager.Instance;
    private static IPlayerService Players => Injector.GetFirst<IPlayerService>();

    /// <summary>
    /// xUnit builds a new test class instance for each test, so the Prestige change made in one
    /// test does not reach the others. The host menu test expects this player's connection ID to be
    /// 2.
    /// </summary>
    private readonly Foundation.Player bob = new Foundation.Player { PlayerId = "bob-id", UserName = "bob", ConnectionId = 2, Prestige = 300 };

    /// <summary>A message from the opponent, arriving at the view's RPC of that name.</summary>
    private static void Receive(Component receiver, string method, params object[] args)
    {
        // PhotonTargets.All lets the local view run the call. Sent leaves such calls out, because
        // it keeps only calls made to Others.
        receiver.GetComponent<PhotonView>().RPC(method, PhotonTargets.All, args);
    }

    /// <summary>A message the opponent published through its network service.</summary>
    private static void ReceivePublished(object message)
    {
        // The message goes out in the shape PublishRPC takes: the type's assembly-qualified name
        // followed by the serialized body.
        Receive((Component)Injector.GetFirst<INetworkService>(), "PublishRPC", message.GetType().AssemblyQualifiedName, Serializer.Serialize(message));
    }

    /// <summary>What this client sent the opponent through that RPC, each call's arguments joined.</summary>
    private static string[] Sent(string method)
    {
        // Each call's parameters are joined with commas, so a test can match a leading mode number
        // or a fragment of serialized JSON.
        return PhotonNetwork.sentRPCs.Where(o => o.methodName == method && o.target == PhotonTargets.Others)
            .Select(o => string.Join(",", o.parameters)).ToArray();
    }

    private static bool Noticed(string text)
    {
        return View<BFNoticeView>().Notices.Any(n => n.Message.Contains(text));
    }

    /// <summary>Runs the game while the opponent's client pings, as it does every 6 seconds.</summary>
    private static void Play(float seconds)
    {
        // One ping goes before each run of at most 5 seconds. For example, Play(7) pings, runs 5
        // seconds, pings again and runs 2 more.
        for (; seconds > 0f; seconds -= 5f)
        {
            Receive(Multiplayer, "PingRPC");
            PlayerLoop.RunSeconds(Mathf.Min(5f, seconds));
        }
    }

    private static void ReceiveOrder(ObjectModeType mode, float angle, float power, Vector3 placeholder = default, bool salvo = false, int powerupTarget = 0)
    {
        // The shell offsets are left all zero, one for each possible shell, and serialized like
        // the order's other text arguments.
        ObscuredVector2[] offsets = new ObscuredVector2[(int)Globals.Instance.maxTurretShellCount];
        // The same Vector3 is passed for all three positions. The shot test checks that it becomes
        // placeholderTarget.
        Receive(Multiplayer, "SendOrderRPC", (int)mode, angle, power, 0f, placeholder, placeholder, placeholder, salvo, powerupTarget, Serializer.Serialize(offsets), 0);
    }

    private static ObjectManager Unit(int index)
    {
        return Battle.objectsInMission[index].GetComponent<ObjectManager>();
    }

    /// <summary>Each unit's name and place.</summary>
    private static string[] Ships()
    {
        // Each unit's name plus position, in objectsInMission order, so that two builds of one
        // battle can be compared as arrays.
        return Battle.objectsInMission.Select((o, i) => Unit(i).myObjectStats.objectName + o.transform.position).ToArray();
    }

    /// <summary>Signed in (ann), her profile loaded.</summary>
    private void SignIn()
    {
        Boot();
        Ui("BFAuthenticateView.Open");
        Ui("BFAuthenticateView.Username ann");
        Ui("BFAuthenticateView.Password secret1");
        Ui("BFAuthenticateView.Email ann@example.com");
        Ui("BFAuthenticateView.Register");
        Ui("ParseUserService.LoadAsync");
    }

    /// <summary>Signed in (ann) and in a room, which bob joins.</summary>
    private void SignInAndMeetBob()
    {
        SignIn();
        // ConnectRandom returns a UnityTask, which finishes within three frames; its Message
        // explains a failure.
        UnityTask join = Injector.GetFirst<INetworkService>().ConnectRandom();
        PlayerLoop.RunFrames(3);
        Assert.False(join.IsBusy || join.Error, join.Message);
        // The opponent joins through this player sync, which adds him to the player service and
        // posts the joined notice.
        ReceivePublished(new PlayerService.PlayerSyncRPC { Data = Serializer.Serialize(bob) });
    }

    /// <summary>
    /// The battle a host menu starts: ann (player 0, US, this client, the room's host) against bob
    /// (player 1, JP), the ships on their preset markers. Bob's captains have more experience, so
    /// bob moves first. Units are listed ann's first: ann's are 0.., bob's follow.
    /// </summary>
    private void StartBattle(ShipClassType[] annShips, ShipClassType[] bobShips)
    {
        Globals globals = Globals.Instance;
        globals.currentGameType = GameType.MultiPlayerOnline;
        globals.currentMission.playerFactions = new[] { FactionType.US, FactionType.JP };
        globals.currentMission.teams = new[] { 0, 1 };
        globals.currentMission.missionType = MissionType.SingleBattle;
        // A fresh bool array leaves usePositionMarkerShipsForPlayer false for both players.
        globals.currentMission.usePositionMarkerShipsForPlayer = new bool[2];
        globals.playerList.Clear();
        string[] names = { "ann", "bob" };
        ShipClassType[][] fleets = { annShips, bobShips };
        for (int i = 0; i < 2; i++)
        {
            PlayerStats player = new PlayerStats
            {
                index = i, playerId = names[i], playerName = names[i], playerInMission = true, playerType = OwnerType.Player,
                playerFaction = globals.currentMission.playerFactions[i], playerTeam = i, playerPrestigePoints = 1000,
                playerPowerups = new BetterList<PowerupManager>(), playerShips = new BetterList<ObjectStats>()
            };
            for (int j = 0; j < fleets[i].Length; j++)
            {
                ObjectStats ship = StatsManager.Instance.CreateShipStats(fleets[i][j], true, player.playerFaction);
                // The position ID is the ship's index within its fleet.
                ship.objectPositionID = j;
                // Experience is 50 + 10*i - j, so the local ships get 50, 49 and so on, and the
                // opponent's get 60, 59 and so on. His first ship therefore has the most
                // experience, and his turn comes first.
                ship.objectCaptain.captainExperience = 50 + 10 * i - j;
                player.playerShips.Add(ship);
            }
            globals.playerList.Add(player);
        }
        // Player 0 is this client.
        Players.LocalPlayer.Index = 0;
        ILevelService levels = Injector.GetFirst<ILevelService>();
        levels.LoadLevel(levels.GetLevel("MapMidway"));
        // Three seconds let the map load and the battle set itself up.
        PlayerLoop.RunSeconds(3);
    }

    private void StartBattle()
    {
        // One destroyer each: unit 0 is the local player's and unit 1 the opponent's.
        StartBattle(new[] { ShipClassType.Destroyer }, new[] { ShipClassType.Destroyer });
    }

    // Job 26
    [Fact]
    public void OpponentsMessagesAreAppliedAndOwnInputIsSent()
    {
        SignInAndMeetBob();
        Assert.True(Noticed("Connected to the network") && Noticed("bob has joined"));
        // The player service lists the opponent before the local player.
        Assert.Equal(new[] { "bob", "ann" }, Players.GetPlayers().Select(o => o.UserName));

        StartBattle();
        string shown = Shown();
        Assert.Contains("Waiting for the opponent...", shown);
        Assert.Contains("Opponent's turn - " + Unit(1).myObjectStats.objectName, shown);
        // Seven seconds with pings keep the connection up, and the host sends the powerup setup
        // exactly once, including an entry with owner ID -1.
        Play(7);
        Assert.False(Multiplayer.ConnectionError);
        // The host hands out the powerups once the opponent is heard from.
        Assert.Contains("\"OwnerID\":-1", Assert.Single(Sent("SendPowerupSetupRPC")));

        // Bob's turn: his destroyer (unit 1) sails half its speed ahead, and his hit on ann's comes.
        Vector3 start = Unit(1).transform.position;
        ReceiveOrder(ObjectModeType.Move, 0f, 0.5f);
        Play(5);
        // At half power the unit moves half of shipMaxSpeed scaled by distanceMultiplier, compared
        // to one decimal place.
        Assert.Equal(0.5f * Unit(1).myObjectStats.shipMaxSpeed * Globals.Instance.distanceMultiplier, Vector3.Distance(start, Unit(1).transform.position), 1);
        // A 10-point hit on the local destroyer takes its hull from 150 to 140.
        Receive(Multiplayer, "SendDamageRPC", 10, Unit(0).transform.position, (int)BasicType.Objects, true, true, 0, (int)ShellType.Shell);
        Receive(Multiplayer, "SendEndTurnRPC");
        Play(3);
        Assert.Contains("Hull: 140/150", Shown());
        Assert.True(Battle.isLocalPlayersTurn);

        // Ann's turn: her shot and the end of her turn go to bob.
        Ui("BattleManager.FireMode");
        Ui("BattleManager.TurretSelected 0");
        Ui("BattleManager.PowerChanged 0.5");
        Ui("BattleManager.Engage");
        Play(5);
        // Turret 0 and then the fire order go out as this client's input, and the order begins
        // with the Fire mode number.
        Assert.Equal(new[] { "0" }, Sent("SendTurretSelectionRPC"));
        Assert.StartsWith((int)ObjectModeType.Fire + ",", Assert.Single(Sent("SendOrderRPC")));
        Ui("BattleManager.EndTurn");
        // Ending the turn sends the state once, carrying the 140 hull, then sends the end of turn
        // and hands the turn to unit 1.
        Assert.Contains("\"objectCurrentHP\":140", Assert.Single(Sent("SyncGameStateRPC")));
        Assert.Single(Sent("SendEndTurnRPC"));
        Assert.Equal(Unit(1).gameObject, Battle.currentTurnObject);

        // Bob gives up.
        Receive(Multiplayer, "SurrenderRPC", "bob-id");
        // Two frames let the surrender show up and the local fleet be declared the winner.
        PlayerLoop.RunFrames(2);
        shown = Shown();
        Assert.Contains("bob has left the battle.", shown);
        Assert.Contains("The United States fleet is victorious!", shown);
        Assert.True(Battle.gameOver);
    }

    // Job 26: the host menu starts the battle; the opponent builds it from the one message he gets.
    [Fact]
    public void HostMenuStartsTheBattleTheOpponentBuildsTheSameAndItsEndIsRecorded()
    {
        SignIn();
        Ui("BFHostMenu.Open");
        Ui("BFHostMenu.Host");
        Ui("BFHostMenu.StartBattle");
        // With no opponent in the room, the host menu refuses to start the battle.
        Assert.True(Noticed("The opponent is missing."));
        ReceivePublished(new PlayerService.PlayerSyncRPC { Data = Serializer.Serialize(bob) });
        Ui("BFHostMenu.StartBattle");
        Ui("BFLevelMenu.LoadLevel MapMidway");
        Ui("BFLevelMenu.Continue");
        PlayerLoop.RunSeconds(3);
        Assert.Equal((GameType.MultiPlayerOnline, "MapMidway"), (Globals.Instance.currentGameType, Application.loadedLevelName));
        // Connection IDs come from the room: 1 for the host and 2 for the opponent's sync.
        Assert.Equal(new[] { (1, "ann"), (2, "bob") }, Globals.Instance.playerList.Select(p => (p.connectionId, p.playerName)));
        string[] ships = Ships();

        // Bob's client: the setup, sent to him alone, builds the same ships on the same markers.
        SentRPC setup = Assert.Single(PhotonNetwork.sentRPCs, o => o.target == PhotonTargets.Others && string.Concat(o.parameters).Contains("BattleSetupRPC"));
        // The setup went to Others only and is found by the message name inside the PublishRPC
        // arguments. Replayed here as the opponent would receive it, it must rebuild the same
        // units at the same places.
        Receive((Component)Injector.GetFirst<INetworkService>(), "PublishRPC", setup.parameters);
        PlayerLoop.RunSeconds(3);
        Assert.Equal(ships, Ships());

        Ui("BattleManager.QuitMission");
        // Quitting records the match, and after three frames GetAllMatches(10, 0) returns it with
        // its map name.
        UnityTask<TournamentRecord[]> matches = Injector.GetFirst<ITournamentService>().GetAllMatches(10, 0);
        PlayerLoop.RunFrames(3);
        Assert.Equal("MapMidway", Assert.Single(matches.Result).MapName);
    }

    // The opponent's input is replayed through BattleManager on this client, and not sent back.

    [Fact]
    public void OpponentsSelectionTurretAndShotAreReplayed()
    {
        SignInAndMeetBob();
        StartBattle();
        Play(7);
        Receive(Multiplayer, "SendObjectSelectionRPC", 0);
        Assert.Equal(Battle.objectsInMission[0], Battle.currentSelectedObject);
        // Index 99 is out of range, so the selection stays on unit 0.
        Receive(Multiplayer, "SendObjectSelectionRPC", 99);
        Assert.Equal(Battle.objectsInMission[0], Battle.currentSelectedObject);

        // The turret is the one of the unit whose turn it is, whatever is selected.
        int index = Array.FindIndex(Unit(1).myTurrets, o => o.myTurretStats.turretClass == TurretClassType.Standard && o.myTurretStats.turretOrientation == 0);
        // The turret is looked up on unit 1, the unit whose turn it is, even though unit 0 is
        // selected.
        TurretManager turret = Unit(1).myTurrets[index];
        Receive(Multiplayer, "SendTurretSelectionRPC", index);
        Assert.Equal(turret.gameObject, Battle.currentSelectedTurret);
        Assert.Equal(ObjectModeType.Fire, Battle.currentOrderPackage.orderMode);

        // The shells fly to where bob's client aimed, the point his order carries.
        Vector3 aim = turret.transform.position + Unit(1).transform.forward * 1200f;
        // The aim point goes in as the order's position. The replayed shot holds on its animation,
        // which finishes within the eight seconds played.
        ReceiveOrder(ObjectModeType.Fire, 0f, 0.4f, aim);
        Assert.True(Battle.waitingForAnimationToComplete);
        Assert.Equal(aim, Battle.placeholderTarget.position);
        Play(8);
        Assert.False(Battle.waitingForAnimationToComplete);
        // Replayed input is never sent back to the opponent.
        Assert.Empty(Sent("SendTurretSelectionRPC"));
        Assert.Empty(Sent("SendOrderRPC"));
        Assert.Empty(Sent("SendDamageRPC"));
    }

    [Fact]
    public void OpponentsFlightOrdersAreReplayedOnHisCarrier()
    {
        SignInAndMeetBob();
        StartBattle(new[] { ShipClassType.Destroyer }, new[] { ShipClassType.Carrier });
        Play(7);
        ObjectManager carrier = Unit(1);
        Assert.Equal(carrier.gameObject, Battle.currentTurnObject);
        // Selecting unit 0 first shows that a flight selection reselects the carrier whose turn it
        // is.
        Receive(Multiplayer, "SendObjectSelectionRPC", 0);

        // The flight comes from bob's carrier, selected again for it as on his client.
        Receive(Multiplayer, "SendFlightSelectionRPC", 1);
        Assert.Equal(carrier.gameObject, Battle.currentSelectedObject);
        Assert.Equal(carrier.myFlights[1].gameObject, Battle.currentSelectedTurret);
        Assert.Equal(ObjectModeType.LaunchFlight, Battle.currentOrderPackage.orderMode);
        // The recon order and then the airstrike order change the status of the selected flight,
        // 1.
        Receive(Multiplayer, "SendFlightReconRPC");
        Assert.Equal(FlightStatus.OnReconMission, carrier.myFlights[1].myFlightStatus);
        Receive(Multiplayer, "SendFlightAirstrikeRPC");
        Assert.Equal(FlightStatus.OnAirstrikeMission, carrier.myFlights[1].myFlightStatus);

        // Selecting flight 0 sends the next order to that flight.
        Receive(Multiplayer, "SendFlightSelectionRPC", 0);
        Receive(Multiplayer, "SendFlightDefendRPC");
        Assert.Equal(FlightStatus.OnDefendMission, carrier.myFlights[0].myFlightStatus);
        Assert.Empty(Sent("SendFlightSelectionRPC").Concat(Sent("SendFlightReconRPC")).Concat(Sent("SendFlightAirstrikeRPC")).Concat(Sent("SendFlightDefendRPC")));
    }

    [Fact]
    public void HostsPowerupsAreSetUpAndOpponentsRepairActsOnHisTarget()
    {
        SignInAndMeetBob();
        StartBattle();
        Play(7);
        int before = Battle.powerupsList.Count;
        PowerupDTO[] setup =
        {
            new PowerupDTO { PowerupType = (int)PowerupType.EmergencyRepairs, Position = Vector3.zero, OwnerID = 1 },
            new PowerupDTO { PowerupType = (int)PowerupType.Sabotage, Position = new Vector3(300f, 0f, -200f), OwnerID = -1 }
        };
        Receive(Multiplayer, "SendPowerupSetupRPC", Serializer.Serialize(setup));
        // Each DTO makes one powerup. Owner 1 makes a perk held by player 1 and kept inactive,
        // while owner -1 makes an active pickup at its position.
        Assert.Equal(before + 2, Battle.powerupsList.Count);
        PowerupManager perk = Battle.powerupsList[before].GetComponent<PowerupManager>();
        PowerupManager pickup = Battle.powerupsList[before + 1].GetComponent<PowerupManager>();
        Assert.Equal((PowerupType.EmergencyRepairs, 1, false), (perk.myPowerupType, perk.ownerID, perk.gameObject.activeSelf));
        Assert.Equal(perk, Assert.Single(Globals.Instance.playerList[1].playerPowerups.ToArray()));
        Assert.Equal((PowerupType.Sabotage, -1, true, new Vector3(300f, 0f, -200f)), (pickup.myPowerupType, pickup.ownerID, pickup.gameObject.activeSelf, pickup.transform.position));

        // Bob repairs his damaged destroyer (unit 1) with his perk.
        Unit(1).myObjectStats.objectCurrentHullHP = 60;
        Receive(Multiplayer, "SendPowerupSelectionRPC", 0);
        // Perk index 0 is the opponent's repair, and the Powerup order's last argument, 1, aims it
        // at unit 1.
        ReceiveOrder(ObjectModeType.Powerup, 0f, 0f, default, false, 1);
        Assert.True(Unit(1).myObjectStats.objectCurrentHullHP > 60);
        // The notice appears one frame later, and by then the used perk has left the player's
        // list.
        PlayerLoop.RunFrames(1);
        Assert.Contains("Repairs used on " + Unit(1).myObjectStats.objectName, Shown());
        Assert.Empty(Globals.Instance.playerList[1].playerPowerups.ToArray());
        Assert.Empty(Sent("SendPowerupSelectionRPC"));
    }

    [Fact]
    public void OpponentsStateCorrectsThisOneAndIncompleteStateIsIgnored()
    {
        SignInAndMeetBob();
        StartBattle();
        Play(7);
        Receive(Multiplayer, "SendPowerupSetupRPC", Serializer.Serialize(new[] { new PowerupDTO { PowerupType = (int)PowerupType.EmergencyRepairs, OwnerID = 1 } }));
        Battle.currentTurnObject = Battle.objectsInMission[0];
        Vector3 position = Unit(1).transform.position;
        // The state is sent with unit 0 on turn and the opponent holding his repair perk. Its
        // string parameters are kept so they can be replayed.
        Multiplayer.SyncGameState();
        string[] state = PhotonNetwork.sentRPCs.Last(o => o.methodName == "SyncGameStateRPC").parameters.Cast<string>().ToArray();

        // This client went astray: another hull, another place, another unit's turn, bob without his powerup.
        Battle.currentTurnObject = Battle.objectsInMission[1];
        Unit(0).myObjectStats.objectCurrentHullHP = 90;
        Unit(1).transform.position = position + new Vector3(0f, 0f, -300f);
        Globals.Instance.playerList[1].playerPowerups = new BetterList<PowerupManager>();
        // Replaying the message restores the 150 hull, the position, the turn and the perk,
        // whatever this client had changed.
        Receive(Multiplayer, "SyncGameStateRPC", state);
        Assert.Equal(PowerupType.EmergencyRepairs, Assert.Single(Globals.Instance.playerList[1].playerPowerups.ToArray()).myPowerupType);
        Assert.Equal(150, (int)Unit(0).myObjectStats.objectCurrentHullHP);
        Assert.Equal(position, Unit(1).transform.position);
        Assert.Equal(Battle.objectsInMission[0], Battle.currentTurnObject);

        Battle.currentTurnObject = Battle.objectsInMission[1];
        Unit(0).myObjectStats.objectCurrentHullHP = 90;
        // With the sixth parameter empty, the state is incomplete and ignored, so the turn and the
        // 90 hull stay as they are.
        Receive(Multiplayer, "SyncGameStateRPC", state[0], state[1], state[2], state[3], state[4], "");
        Assert.Equal(Battle.objectsInMission[1], Battle.currentTurnObject);
        Assert.Equal(90, (int)Unit(0).myObjectStats.objectCurrentHullHP);
    }

    // The connection: the opponent's pings, the reconnect loop and the end of the battle.

    [Fact]
    public void SilenceShowsReconnectingAndALostConnectionIsRejoined()
    {
        SignInAndMeetBob();
        StartBattle();
        string room = PhotonNetwork.room.name;
        Play(7);
        Shown();
        Assert.False(Multiplayer.ConnectionError);
        // Twelve seconds without a ping raise ConnectionError and show the reconnecting text.
        PlayerLoop.RunSeconds(12);
        Assert.True(Multiplayer.ConnectionError);
        Assert.Contains("Disconnected\nReconnecting...", Shown());

        // A lost connection posts both notices, and within ten seconds the client rejoins the same
        // room without ending the battle.
        PhotonNetwork.Disconnect();
        Assert.True(Noticed("Disconnected from the network") && Noticed("bob has left"));
        PlayerLoop.RunSeconds(10);
        Assert.True(PhotonNetwork.inRoom);
        Assert.Equal(room, PhotonNetwork.room.name);
        Assert.False(Battle.gameOver);

        // Once the opponent syncs again and pings, the error clears and he is listed again.
        ReceivePublished(new PlayerService.PlayerSyncRPC { Data = Serializer.Serialize(bob) });
        Play(7);
        Assert.False(Multiplayer.ConnectionError);
        Assert.Contains("bob", Players.GetPlayers().Select(o => o.UserName));
    }

    [Fact]
    public void AnErrorClearedAndSetAgainStartsTheRejoinTriesAfresh()
    {
        SignInAndMeetBob();
        StartBattle();
        Play(7);
        // After 100 silent seconds, the reconnect loop is waiting.
        PlayerLoop.RunSeconds(100);
        // As the poll does when bob is heard from once, while the reconnect loop waits.
        Multiplayer.ConnectionError = false;
        Multiplayer.ConnectionError = true;
        // Without the reset, the mission would quit within 370 seconds, as the next test shows.
        // Here it is still running 300 seconds after the reset and over within 60 more, so the
        // tries count from when the error was set again.
        PlayerLoop.RunSeconds(300);
        Assert.False(Battle.gameOver);
        PlayerLoop.RunSeconds(60);
        Assert.True(Battle.gameOver);
    }

    [Fact]
    public void AFailedRejoinQuitsTheMissionForThePlayerWhoStayed()
    {
        SignInAndMeetBob();
        StartBattle();
        Play(7);
        // Three hundred silent seconds do not end the mission. By 370 seconds the rejoin tries
        // have failed: the local fleet wins, and the error and the polling are cleared.
        PlayerLoop.RunSeconds(300);
        Assert.False(Battle.gameOver);
        PlayerLoop.RunSeconds(70);
        Assert.True(Battle.gameOver);
        Assert.False(Multiplayer.ConnectionError || Multiplayer.IsPolling);
        Assert.Contains("The United States fleet is victorious!", Shown());
    }

    [Fact]
    public void QuittingTellsTheOpponentAndGivesHimTheBattle()
    {
        SignInAndMeetBob();
        StartBattle();
        Play(7);
        Assert.False(Battle.isLocalPlayersTurn);
        // Quitting on the opponent's turn sends a single surrender carrying the local player's ID
        // and gives the Japanese fleet the win.
        string shown = Ui("BattleManager.QuitMission");
        Assert.Equal(new[] { Players.LocalPlayer.PlayerId }, Sent("SurrenderRPC"));
        Assert.True(Battle.gameOver);
        Assert.Contains("The Japanese fleet is victorious!", shown);
    }

    // The players: synced, updated and removed through the network service's messages.

    [Fact]
    public void PlayersAreSyncedUpdatedAndRemoved()
    {
        SignInAndMeetBob();
        // The host is the authority, and its own player sync has already gone out through
        // PublishRPC.
        Assert.True(Players.LocalPlayer.IsAuthority);
        Assert.Contains(Sent("PublishRPC"), o => o.Contains("PlayerSyncRPC") && o.Contains("ann"));
        View<BFNoticeView>().Notices.Clear();

        bob.Prestige = 450;
        // A second sync for a known player updates his prestige in place, adds no one and posts no
        // joined notice.
        ReceivePublished(new PlayerService.PlayerSyncRPC { Data = Serializer.Serialize(bob) });
        Assert.Equal(450, Players.GetPlayer("bob-id").Prestige);
        Assert.Equal(2, Players.GetPlayers().Length);
        Assert.False(Noticed("has joined"));

        // The remove message drops the player and posts the left notice.
        ReceivePublished(new PlayerService.PlayerRemoveRPC { PlayerId = "bob-id" });
        Assert.Null(Players.GetPlayer("bob-id"));
        Assert.True(Noticed("bob has left"));
        Assert.Equal(new[] { "ann" }, Players.GetPlayers().Select(o => o.UserName));
    }

    // Job 27

    /// <summary>A signed-in Game Center that keeps what it is given.</summary>
    private class SignedInGameCenter : ISocialPlatform, ILocalUser
    {
        /// <summary>
        /// Each score is recorded as the board name followed by the score, and opening the
        /// achievements screen adds its own entry, so the order of both can be checked.
        /// </summary>
        public readonly List<string> reported = new List<string>();
        public bool authenticated { get; private set; }
        public ILocalUser localUser => this;
        /// <summary>
        /// Authentication always succeeds and reports that through the callback at once.
        /// </summary>
        public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
        public void ReportScore(long score, string board, Action<bool> callback) { reported.Add(board + " " + score); callback(true); }
        public void ShowAchievementsUI() { reported.Add("achievements screen"); }
    }

    /// <summary>Runs the test with that Game Center in use.</summary>
    private static void With(ISocialPlatform gameCenter, Action test)
    {
        // The previous platform is put back in finally, so a failing test still leaves it in place
        // for the next one.
        ISocialPlatform standIn = Social.Active;
        Social.Active = gameCenter;
        try
        {
            test();
        }
        finally
        {
            Social.Active = standIn;
        }
    }

    /// <summary>Signs ann up, or in, and saves her profile with that prestige.</summary>
    private void SaveProfile(int prestige, bool signUp = true)
    {
        Ui("BFAuthenticateView.Open");
        Ui("BFAuthenticateView.Username ann");
        Ui("BFAuthenticateView.Password secret1");
        Ui("BFAuthenticateView.Email ann@example.com");
        // With signUp true the account is registered; a later call with false signs in to the
        // account kept across Restart.
        Ui(signUp ? "BFAuthenticateView.Register" : "BFAuthenticateView.SignIn");
        Ui("ParseUserService.LoadAsync");
        IUserService users = Injector.GetFirst<IUserService>();
        // The saved prestige is what gets reported as a score when useGameCenter is on.
        users.Profile.Prestige = prestige;
        users.Save();
    }

    [Fact]
    public void AchievementsAreCountedAndResetAndScoresReportedOnlyWithGameCenter()
    {
        SignedInGameCenter gameCenter = new SignedInGameCenter();
        With(gameCenter, () =>
        {
            Boot();
            // Ten destroyers sunk earn SINK_DESTROYERS_10, and the reset clears it.
            for (int i = 0; i < 10; i++)
                AchievementManager.Instance.ShipSunk(ShipClassType.Destroyer);
            Assert.True(AchievementManager.Instance.IsEarned(AchievementType.SINK_DESTROYERS_10));
            AchievementManager.Instance.ResetAchievements();
            Assert.False(AchievementManager.Instance.IsEarned(AchievementType.SINK_DESTROYERS_10));

            // Game Center is off, as Globals has it: nothing goes to it.
            SaveProfile(700);
            // useGameCenter is false after boot, so neither the saved score nor the screen reaches
            // the platform.
            Ui("BFMainMenu.OpenAchievements");
            Assert.Empty(gameCenter.reported);

            Restart();
            // Turned on after the restart, so the 750 save below is reported before the
            // achievements screen opens.
            Globals.Instance.useGameCenter = true;
            SaveProfile(750, false);
            Ui("BFMainMenu.OpenAchievements");
            Assert.Equal(new[] { "grp.battlefleet2.mppoints 750", "achievements screen" }, gameCenter.reported);
        });
    }

    [Fact]
    public void AchievementsCountTowardTheirGoalsAndAreKept()
    {
        Boot();
        AchievementManager achievements = AchievementManager.Instance;
        for (int i = 0; i < 9; i++)
            achievements.ShipSunk(ShipClassType.Carrier);
        Assert.False(achievements.IsEarned(AchievementType.SINK_CARRIERS_10));
        // The tenth carrier earns the 10 goal. The 50 goal shows progress 10, and destroyer
        // progress stays at 0.
        achievements.ShipSunk(ShipClassType.Carrier);
        Assert.Equal((true, false, 10), (achievements.IsEarned(AchievementType.SINK_CARRIERS_10), achievements.IsEarned(AchievementType.SINK_CARRIERS_50), achievements.Progress(AchievementType.SINK_CARRIERS_50)));
        Assert.Equal(0, achievements.Progress(AchievementType.SINK_DESTROYERS_10));

        // A total is kept at its highest; a one-off is earned at once.
        achievements.AirstrikesUsedAllTime += 6;
        // With a total of 6, a check with 4 keeps the higher value, 6, which is still short of 10.
        achievements.CheckAchievement(AchievementType.AIRSTRIKES_10, 4, false);
        Assert.False(achievements.IsEarned(AchievementType.AIRSTRIKES_10));
        achievements.AirstrikesUsedAllTime += 4;
        // Once the total reaches 10, checking the one-off WIN_NO_DAMAGE earns it, and the test
        // expects AIRSTRIKES_10 to be earned as well.
        achievements.CheckAchievement(AchievementType.WIN_NO_DAMAGE, 1, false);
        Assert.True(achievements.IsEarned(AchievementType.AIRSTRIKES_10) && achievements.IsEarned(AchievementType.WIN_NO_DAMAGE));

        Restart();
        achievements = AchievementManager.Instance;
        // Progress and the total survive a restart. ResetAchievements zeroes both and clears the
        // one-offs.
        Assert.Equal((10, 10), (achievements.Progress(AchievementType.SINK_CARRIERS_10), achievements.AirstrikesUsedAllTime));
        achievements.ResetAchievements();
        Assert.Equal((0, 0, false), (achievements.Progress(AchievementType.SINK_CARRIERS_10), achievements.AirstrikesUsedAllTime, achievements.IsEarned(AchievementType.WIN_NO_DAMAGE)));
    }

    [Fact]
    public void GameCenterNotSignedInGetsNoScore()
    {
        // This GameCenterPlatform is not signed in, so the only GameCenter warning logged while
        // saving is the failed authentication.
        With(new GameCenterPlatform(), () =>
        {
            Boot();
            Globals.Instance.useGameCenter = true;
            List<string> warnings = new List<string>();
            // Warnings are collected through the log callback so that the failed sign-in can be
            // checked.
            Application.RegisterLogCallback((text, trace, type) => { if (type == LogType.Warning) warnings.Add(text); });
            SaveProfile(500);
            Assert.Equal(new[] { "GameCenter Authentication Failed" }, warnings.Where(o => o.StartsWith("GameCenter")));
        });
    }
}
