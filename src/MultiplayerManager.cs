/*
 * Keeps two Photon clients in step during a battle. It watches the link by exchanging a ping every
 * six seconds, and when pings stop it reconnects and rejoins the room. It relays each player's
 * selections, orders, damage, powerups and turn ends as RPCs, and it can push a full snapshot of
 * battle state that the receiver uses to overwrite its own. PollAsync sets ConnectionError, and
 * that setter starts or stops ReconnectAsync and drives the HUD window. Lists in BattleManager and
 * Globals are addressed by position on both peers, so every RPC and sync relies on both sides
 * holding those lists in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Foundation;
using Mvvm;
using UnityEngine;
using System.Linq;

/// <summary>
/// Unity keeps a PhotonView on this object; the photonView getter relies on it, and every RPC in
/// this class is sent through it.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class MultiplayerManager : LobbyBehaviour
{
    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so it holds the most recently woken instance.
    /// </summary>
    public static MultiplayerManager Instance { get; private set; }

    [Import] public IPlayerService PlayerService { get; set; }

    /// <summary>
    /// Counts received gameplay RPCs. Each selection, order, flight, powerup and end-turn handler
    /// adds one. The damage handler adds one only after the damage has reached a target.
    /// </summary>
    public int EvCount;
    private PhotonView _photonView;

    /// <summary>
    /// Room name captured when a battle level loads; ReconnectAsync rejoins the room by this name.
    /// </summary>
    private string GameName;
    private bool MultiplayerGame;
    /// <summary>
    /// Unscaled time of the last ping received from the opponent, or of the start of polling.
    /// PollAsync compares it with the current time to detect silence.
    /// </summary>
    private double LastPoll;
    private bool IsConnectedToPhoton;
    private bool IsConnectedToPhotonFailed;
    private bool IsConnectedToRoom;
    private bool IsConnectedToRoomFailed;
    /// <summary>
    /// While true, incoming pings are ignored, so the next poll raises ConnectionError as if the
    /// opponent had gone quiet.
    /// </summary>
    public bool MockLag;
    /// <summary>
    /// Set by the opponent's first ping. It picks which text the disconnect window shows and holds
    /// back SendPowerupSetupAsync until the opponent is heard.
    /// </summary>
    private bool HasFirstRpc;

    /// <summary>
    /// True only on the Photon master client; SendPowerupSetup does nothing on other clients.
    /// </summary>
    public bool IsAuthority
    {
        get { return PhotonNetwork.isMasterClient; }
    }

    public bool IsConnected
    {
        get { return PhotonNetwork.connectedAndReady; }
    }

    public Dictionary<string, int> SavedGames = new Dictionary<string, int>();

    #region Photon

    /// <summary>
    /// Looks up the required PhotonView on first use and caches it in _photonView; later calls
    /// reuse the cached field.
    /// </summary>
    public PhotonView photonView {
        get {
            return _photonView ?? (_photonView = GetComponent<PhotonView>());
        }
    }

    public PhotonPlayer LocalPlayer
    {
        get
        {
            return PhotonNetwork.player;
        }
    }

    #region Polling

    /// <summary>
    /// Backing flag; PollAsync keeps looping only while it stays true.
    /// </summary>
    private bool _isPolling ;
    public bool IsPolling
    {
        get
        {
            return _isPolling ;
        }
        set
        {
            // Ignoring repeated values means a second PollAsync is never started while one is
            // already running.
            if ( _isPolling == value )
            {
                return ;
            }

            _isPolling = value ;
            Debug.Log("IsPolling : " + value) ;

            if ( value )
            {
                // Started by name because Unity's StopCoroutine(string) only stops coroutines
                // started with a string, and the else branch relies on that.
                StartCoroutine( "PollAsync" ) ;
            }
            else
            {
                StopCoroutine( "PollAsync" ) ;
            }
        }
    }

    private bool _connectionError ;

    public bool ConnectionError
    {
        get
        {
            return _connectionError ;
        }
        set
        {
            // Same repeat guard as IsPolling, so the HUD call and ReconnectAsync start run only on
            // a real change.
            if ( _connectionError == value )
            {
                return ;
            }

            _connectionError = value ;
            Debug.Log("ConnectionError : " + value) ;

            // Before the opponent's first ping the window uses the second pair of text keys, and
            // after it the first pair. The new flag is passed on each time, so the window follows
            // the error state.
            if ( HUDManager.Instance )
            {
                if ( HasFirstRpc )
                {
                    HUDManager.Instance.ShowDisconnectWindow(value, "hDisconnected", "mReconnecting");
                }
                else
                {
                    HUDManager.Instance.ShowDisconnectWindow(value, "hLoading", "mWaitingForOpponent");
                }
            }

            if ( PhotonNetwork.room != null )
            {
                // The room is open only while an error is flagged and this client is ready; every
                // other case closes it.
                PhotonNetwork.room.open = value && PhotonNetwork.connectedAndReady ;
            }

            if ( value )
            {
                // Started and stopped by name for the same reason as PollAsync; clearing the error
                // therefore also ends any reconnect in progress.
                StartCoroutine( "ReconnectAsync" ) ;
            }
            else
            {
                StopCoroutine( "ReconnectAsync" ) ;
            }
        }
    }

    /// <summary>
    /// A battle is assumed when the scene holds a GameManagers object and Photon is ready.
    /// Otherwise every multiplayer flag is cleared, which also stops both named coroutines.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if ( GameObject.Find("GameManagers") != null && PhotonNetwork.connectedAndReady )
        {
            MultiplayerGame = PhotonNetwork.connectedAndReady ;
            GameName = PhotonNetwork.room.name ;
            // StartCoroutine runs PollAsync up to its first yield at once. That stamps LastPoll,
            // sends a ping and leaves ConnectionError false before the next lines run.
            IsPolling = MultiplayerGame ;
            HasFirstRpc = false ;
            // Starts in the error state, which shows the waiting window and launches
            // ReconnectAsync. The error stays until a later poll finds that an opponent ping has
            // arrived.
            ConnectionError = true ;
        }
        else
        {
            MultiplayerGame = false ;
            IsPolling = false ;
            HasFirstRpc = false ;
            ConnectionError = false ;
        }
    }

    /// <summary>
    /// Every six seconds, pings the opponent and then flags an error if no ping has come back
    /// within the last six seconds. Example: polling starts at t=0, so LastPoll=0. The opponent's
    /// ping arrives at t=3, so LastPoll=3. At the t=6 poll, 3+6 &lt; 6 is false and the error is
    /// cleared. If no ping had come, 0+6 is below a time just past 6 and the error is raised.
    /// </summary>
    private IEnumerator PollAsync()
    {
        LastPoll = Time.unscaledTime ;

        while ( IsPolling == true )
        {

            if ( PhotonNetwork.connectedAndReady && PhotonNetwork.inRoom )
            {
                // Each side's ping refreshes the other side's LastPoll through PingRPC. A ping is
                // only sent while connected and inside a room.
                photonView.RPC( "PingRPC", PhotonTargets.Others ) ;
            }

            var now = Time.unscaledTime ;
            // Set on every pass, so one fresh ping from the opponent clears the error, and six
            // quiet seconds raise it again.
            ConnectionError = LastPoll + 6 < now ;

            yield return new WaitForSeconds( 6 ) ;
        }
    }

    /// <summary>
    /// Runs on the receiver of a ping. It records the arrival time and marks that the opponent has
    /// been heard at least once.
    /// </summary>
    [RPC]
    protected void PingRPC()
    {
        if ( MockLag )
        {
            return ;
        }

        LastPoll = Time.unscaledTime ;
        HasFirstRpc = true ;
    }

    /// <summary>
    /// Repeats rounds of reconnecting to Photon and rejoining GameName until ConnectionError clears
    /// or 50 rounds pass. Each round first checks whether the battle has ended. If the battle is
    /// still on after 50 rounds and the error remains, the player leaves the mission.
    /// </summary>
    private IEnumerator ReconnectAsync()
    {
        var tries = 0 ;

        // Each round ends with a two-second wait, so giving up takes at least about 100 seconds
        // unless the error clears or the game ends first.
        while ( ConnectionError && tries < 50 )
        {
            ++tries ;

            // If the battle ended while the link was down, CheckBattleManager shuts everything
            // down and the coroutine stops here.
            if ( CheckBattleManager() )
            {
                yield break ;
            }

            if ( !PhotonNetwork.connectedAndReady )
            {
                // Both flags are reset before connecting, so the wait below reacts only to this
                // attempt's callback.
                IsConnectedToPhoton = false ;
                IsConnectedToPhotonFailed = false ;

                // With the lobby skipped, the client goes straight on to JoinRoom once connected.
                PhotonNetwork.autoJoinLobby = false ;
                PhotonNetwork.ConnectUsingSettings( Globals.Instance.gameVersionMultiplayer.ToString() ) ;

                // Yields one frame at a time until OnConnectedToPhoton or
                // OnFailedToConnectToPhoton sets its flag.
                while ( IsConnectedToPhoton == false &&
                        IsConnectedToPhotonFailed == false )
                {
                    yield return 1 ;
                }

                yield return new WaitForSeconds( 1 ) ;

                if ( CheckBattleManager() )
                {
                    yield break ;
                }
            }

            if ( PhotonNetwork.connectedAndReady )
            {
                // Only rejoins when not in a room. If still in the room, it waits five seconds and
                // lets polling decide whether the link has recovered.
                if ( !PhotonNetwork.inRoom )
                {
                    IsConnectedToRoom = false ;
                    IsConnectedToRoomFailed = false ;

                    // Rejoins the room captured in OnLevelWasLoaded, not a new or random room.
                    PhotonNetwork.JoinRoom( GameName ) ;

                    // Yields each frame until OnJoinedRoom or OnPhotonJoinRoomFailed answers this
                    // join attempt.
                    while ( IsConnectedToRoom == false &&
                            IsConnectedToRoomFailed == false )
                    {
                        yield return 1 ;
                    }

                    yield return new WaitForSeconds( 1 ) ;

                    if ( CheckBattleManager() )
                    {
                        yield break ;
                    }
                }
                else
                {
                    yield return new WaitForSeconds( 5 ) ;
                }
            }

            yield return new WaitForSeconds( 2 ) ;
        }

        // Reached after 50 rounds, or earlier if the error cleared. Only a remaining error counts
        // as a failed rejoin.
        if ( ConnectionError )
        {
            OnRejoinFailed() ;
        }
    }

    /// <summary>
    /// Returns true and shuts networking down when BattleManager reports game over. Clearing both
    /// flags stops the named coroutines. StopAllCoroutines also ends any other coroutine on this
    /// object, including a pending powerup setup, so callers yield break right after a true result.
    /// </summary>
    private bool CheckBattleManager()
    {
        if ( BattleManager.Instance.gameOver )
        {
            ConnectionError = false ;
            IsPolling = false ;

            StopAllCoroutines() ;

            return true ;
        }

        return false ;
    }

    /// <summary>
    /// Ends the battle when the opponent could not be reached again. Polling and reconnecting are
    /// switched off first so neither restarts during the quit.
    /// </summary>
    private void OnRejoinFailed()
    {
        Debug.Log("OnRejoinFailed") ;

        ConnectionError = false ;
        IsPolling = false ;

        // The local player's index from the player service selects its stats in Globals' player
        // list, and that player's team is passed to QuitMission.
        var playerIndex = PlayerService.LocalPlayer.Index ;
        var playerStats = Globals.Instance.playerList[ playerIndex ] ;

        if ( BattleManager.Instance )
        {
            BattleManager.Instance.QuitMission( playerStats.playerTeam ) ;
        }
    }

    /// <summary>
    /// Photon callback; sets the success flag ReconnectAsync waits on.
    /// </summary>
    private void OnConnectedToPhoton()
    {
        Debug.Log("OnConnectedToPhoton") ;

        IsConnectedToPhoton = true ;
    }

    /// <summary>
    /// Photon callback; sets the failure flag so ReconnectAsync stops waiting and moves on to its
    /// next round.
    /// </summary>
    private void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.Log("OnFailedToConnectToPhoton") ;

        IsConnectedToPhotonFailed = true ;
    }

    /// <summary>
    /// Photon callback; ends ReconnectAsync's wait on a successful JoinRoom.
    /// </summary>
    private void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom") ;

        IsConnectedToRoom = true ;
    }

    /// <summary>
    /// Photon callback; ends ReconnectAsync's wait when the join is refused.
    /// </summary>
    private void OnPhotonJoinRoomFailed()
    {
        Debug.Log("OnPhotonJoinRoomFailed") ;

        IsConnectedToRoomFailed = true ;
    }

    #endregion

    #region Sync

    /// <summary>
    /// Builds a full snapshot of the battle and sends it to the other players. Turn, player and
    /// experience values come from BattleManager. Objects, components, powerups, player powerups
    /// and prestige are listed by position in their lists. SyncGameStateRPC on the receiver
    /// overwrites whatever differs.
    /// </summary>
    public void SyncGameState()
    {
        var battleManagerSyncState = new BattleManagerSyncStateDTO() ;
        battleManagerSyncState.turnNumber = BattleManager.Instance.currentTurnNumber ;
        battleManagerSyncState.currentPlayerIndex = BattleManager.Instance.currentPlayerIndex ;
        battleManagerSyncState.currentExperiencePoints = BattleManager.Instance.currentExperienceLevel ;

        // -1 marks "no object". The receiver treats -1 as "leave the local value as it is", not as
        // "clear it".
        if ( BattleManager.Instance.currentSelectedObject != null )
        {
            battleManagerSyncState.currentSelectedObjectIndex = BattleManager.Instance.objectsInMission.IndexOf(BattleManager.Instance.currentSelectedObject) ;
        }
        else
        {
            battleManagerSyncState.currentSelectedObjectIndex = -1 ;
        }

        if ( BattleManager.Instance.currentTurnObject != null )
        {
            battleManagerSyncState.currentTurnObjectIndex = BattleManager.Instance.objectsInMission.IndexOf(BattleManager.Instance.currentTurnObject) ;
        }
        else
        {
            battleManagerSyncState.currentTurnObjectIndex = -1 ;
        }

        var objectSyncStates = new List<ObjectSyncStateDTO>() ;

        // One entry for every slot, including destroyed ones, so entry i always lines up with slot
        // i on the receiver.
        for ( var i = 0 ; i < BattleManager.Instance.objectManagersInMission.size ; i++ )
        {
            var destroyed = false ;
            ObjectManager objectManager = null ;

            if ( BattleManager.Instance.objectManagersInMission[ i ] == null )
            {
                destroyed = true ;
            }
            else
            {
                objectManager = BattleManager.Instance.objectManagersInMission[ i ] ;
            }

            var objectSyncState = new ObjectSyncStateDTO() ;
            objectSyncState.objectIndex = i ;


            if ( destroyed )
            {
                // A destroyed object gets zero HP, origin position, identity rotation and
                // Destroyed status; objectDepth keeps its default.
                objectSyncState.objectCurrentHP = 0 ;
                objectSyncState.objectPosition = Vector3.zero ;
                objectSyncState.objectRotation = Quaternion.identity ;
                objectSyncState.objectStatus = ( int ) ObjectStatusType.Destroyed ;
                objectSyncState.shipMaxSpeed = 0 ;
                objectSyncState.shipMaxTurningRadius = 0 ;
            }
            else
            {
                objectSyncState.objectCurrentHP = objectManager.myObjectStats.objectCurrentHullHP ;
                objectSyncState.objectPosition = objectManager.myTransform.position ;
                objectSyncState.objectRotation = objectManager.myTransform.rotation ;
                objectSyncState.objectStatus = ( int ) objectManager.myObjectStatus ;
                objectSyncState.shipMaxSpeed = objectManager.myObjectStats.shipMaxSpeed ;
                objectSyncState.shipMaxTurningRadius = objectManager.myObjectStats.shipTurningRadius ;
                objectSyncState.objectDepth = ( int ) objectManager.submergedStatus ;

            }

            objectSyncStates.Add(objectSyncState) ;
        }

        var componentSyncStates = new List<ComponentSyncStateDTO>() ;

        for ( var i = 0 ; i < BattleManager.Instance.componentsInMission.Count ; i++ )
        {
            ComponentManager componentManager = null ;

            // A component slot that is null, or has no ComponentManager, is reported as Destroyed
            // with zero health.
            if ( BattleManager.Instance.componentsInMission[ i ] != null )
            {
                componentManager = BattleManager.Instance.componentsInMission[ i ].GetComponent<ComponentManager>() ;
            }

            var componentSyncState = new ComponentSyncStateDTO() ;

            if ( componentManager == null )
            {
                componentSyncState.componentStatus = ( int ) ComponentStatus.Destroyed ;
                componentSyncState.componentHealth = 0 ;
            }
            else
            {
                componentSyncState.componentStatus = ( int ) componentManager.myComponentStats.componentStatus ;
                componentSyncState.componentHealth = componentManager.myComponentStats.componentHealth ;
            }

            componentSyncStates.Add(componentSyncState) ;
        }

        var powerupSyncStates = new List<PowerupSyncStateDTO>() ;

        for ( var i = 0 ; i < BattleManager.Instance.powerupsList.Count ; ++i )
        {
            var powerupSyncState = new PowerupSyncStateDTO() ;
            powerupSyncState.powerupIndex = i ;
            // Only the owner is sent; the receiver finds each powerup by its position in
            // powerupsList.
            powerupSyncState.ownerID = BattleManager.Instance.powerupsList[ i ].GetComponent<PowerupManager>().ownerID ;
            powerupSyncStates.Add(powerupSyncState) ;
        }

        var playerSyncStates = new List<PlayerSyncStateDTO>() ;

        for ( var i = 0 ; i < Globals.Instance.playerList.Count ; ++i )
        {
            var playerSyncState = new PlayerSyncStateDTO() ;
            playerSyncState.playerIndex = i ;
            // Each player's powerups travel as positions in powerupsList. IndexOf returns -1 for a
            // powerup missing from the list, and the receiver skips -1.
            playerSyncState.powerupIndexes = new int[ Globals.Instance.playerList[ i ].playerPowerups.size ] ;

            for ( var j = 0 ; j < playerSyncState.powerupIndexes.Length ; ++j )
            {
                playerSyncState.powerupIndexes[ j ] =
                        BattleManager.Instance.powerupsList.IndexOf(Globals.Instance.playerList[ i ].playerPowerups[ j ].gameObject) ;
            }

            playerSyncStates.Add(playerSyncState) ;
        }

        var prestigePoints = new int[ BattleManager.Instance.prestigePointsEarnedByPlayer.Length ] ;

        for ( var i = 0 ; i < BattleManager.Instance.prestigePointsEarnedByPlayer.Length ; i++ )
        {
            prestigePoints[ i ] = BattleManager.Instance.prestigePointsEarnedByPlayer[ i ] ;
        }

        // Each part is serialized on its own and sent as a separate string argument, in the order
        // SyncGameStateRPC declares its parameters.
        var battleManagerString = Serializer.Serialize(battleManagerSyncState) ;
        var objectString = Serializer.Serialize(objectSyncStates) ;
        var componentString = Serializer.Serialize(componentSyncStates) ;
        var powerupString = Serializer.Serialize(powerupSyncStates) ;
        var playerString = Serializer.Serialize(playerSyncStates) ;
        var prestigeString = Serializer.Serialize(prestigePoints) ;

        // The snapshot is built in every case but sent only while connected, and only to the other
        // players.
        if ( PhotonNetwork.connected )
        {
            Debug.Log("Sending game state sync") ;

            photonView.RPC( "SyncGameStateRPC",
                            PhotonTargets.Others,
                            battleManagerString,
                            objectString,
                            componentString,
                            powerupString,
                            playerString,
                            prestigeString ) ;
        }
    }

    /// <summary>
    /// Applies a snapshot from SyncGameState, taking the sender's values as correct and overwriting
    /// each local value that differs, with one warning per mismatch. Sections run in order: battle
    /// manager, objects, components, powerups, player powerups, prestige. A missing object in the
    /// object section returns early, so the later sections are then not applied.
    /// </summary>
    [RPC]
    public void SyncGameStateRPC(
            string battleManagerString,
            string objectString,
            string componentString,
            string powerupString,
            string playerString,
            string prestigeString)
    {
        Debug.Log("Received game state sync") ;

        var dirty = false ;

        var battleManagerSyncState = Serializer.Deserialize<BattleManagerSyncStateDTO>(battleManagerString) ;

        var objectSyncStates = Serializer.Deserialize<ObjectSyncStateDTO[]>(objectString) ;

        var componentSyncStates = Serializer.Deserialize<ComponentSyncStateDTO[]>(componentString) ;

        var powerupSyncStates = Serializer.Deserialize<PowerupSyncStateDTO[]>(powerupString) ;

        var playerSyncStates = Serializer.Deserialize<PlayerSyncStateDTO[]>(playerString) ;

        var prestigePoints = Serializer.Deserialize<int[]>(prestigeString) ;

        // If any part fails to deserialize, the whole snapshot is dropped, so a broken message
        // never changes anything.
        if ( battleManagerSyncState == null ||
             objectSyncStates == null ||
             componentSyncStates == null ||
             powerupSyncStates == null ||
             playerSyncStates == null ||
             prestigePoints == null )
        {
            Debug.LogWarning("Game state sync incomplete") ;
            return ;
        }

        // Checked before anything is written, because these values index Globals' player list and
        // objectsInMission below; -1 is accepted for object indexes.
        if ( battleManagerSyncState.currentPlayerIndex < 0 ||
             battleManagerSyncState.currentPlayerIndex >= Globals.Instance.playerList.Count ||
             !IsObjectIndexOrNone(battleManagerSyncState.currentSelectedObjectIndex) ||
             !IsObjectIndexOrNone(battleManagerSyncState.currentTurnObjectIndex) )
        {
            Debug.LogWarning("Game state sync index out of range") ;
            return ;
        }


        if ( battleManagerSyncState.currentExperiencePoints != BattleManager.Instance.currentExperienceLevel )
        {
            dirty = true ;

            Debug.LogWarning("Battlemanager experience level out of sync") ;

            BattleManager.Instance.currentExperienceLevel =
                    battleManagerSyncState.currentExperiencePoints ;
        }

        if ( battleManagerSyncState.turnNumber != BattleManager.Instance.currentTurnNumber )
        {
            dirty = true ;

            Debug.LogWarning("Battlemanager turn number out of sync") ;

            BattleManager.Instance.currentTurnNumber = battleManagerSyncState.turnNumber ;
        }

        if ( battleManagerSyncState.currentPlayerIndex != BattleManager.Instance.currentPlayerIndex )
        {
            dirty = true ;

            Debug.LogWarning("Battlemanager current player out of sync") ;

            // Faction and team are taken from the same player entry, so they stay consistent with
            // the new player index.
            BattleManager.Instance.currentPlayerIndex = battleManagerSyncState.currentPlayerIndex ;
            BattleManager.Instance.currentFaction = Globals.Instance.playerList[ battleManagerSyncState.currentPlayerIndex ].playerFaction ;
            BattleManager.Instance.currentTeamIndex = Globals.Instance.playerList[ battleManagerSyncState.currentPlayerIndex ].playerTeam ;
        }

        if ( battleManagerSyncState.currentSelectedObjectIndex != -1 )
        {
            // A local null, or a different position, counts as a mismatch. Example: the sender
            // says 3 and the local selection sits at position 5, so objectsInMission[3] becomes
            // the selection.
            if ( BattleManager.Instance.currentSelectedObject == null ||
                 battleManagerSyncState.currentSelectedObjectIndex != BattleManager.Instance.objectsInMission.IndexOf(BattleManager.Instance.currentSelectedObject) )
            {
                dirty = true ;

                Debug.LogWarning("Battlemanager current selected object out of sync") ;

                BattleManager.Instance.currentSelectedObject =
                        BattleManager.Instance.objectsInMission[ battleManagerSyncState.currentSelectedObjectIndex ] ;
            }
        }

        if ( battleManagerSyncState.currentTurnObjectIndex != -1 )
        {
            if ( BattleManager.Instance.currentTurnObject == null ||
                 battleManagerSyncState.currentTurnObjectIndex != BattleManager.Instance.objectsInMission.IndexOf(BattleManager.Instance.currentTurnObject) )
            {
                dirty = true ;

                Debug.LogWarning("Battlemanager current turn object out of sync") ;

                BattleManager.Instance.currentTurnObject =
                        BattleManager.Instance.objectsInMission[ battleManagerSyncState.currentTurnObjectIndex ] ;
            }
        }

        // Only slots that both sides have are walked; extra entries on either side are ignored.
        for ( var i = 0 ; i < objectSyncStates.Length && i < BattleManager.Instance.objectManagersInMission.size ; i++ )
        {
            var destroyed = false ;
            ObjectManager objectManager = null ;

            if ( objectSyncStates[ i ] == null )
            {
                continue ;
            }

            // An object counts as locally destroyed if its slot is empty or its manager's status
            // is already Destroyed.
            if ( BattleManager.Instance.objectManagersInMission[ i ] == null )
            {
                destroyed = true ;
            }
            else
            {
                objectManager = BattleManager.Instance.objectManagersInMission[ i ] ;

                if ( objectManager.myObjectStatus == ObjectStatusType.Destroyed )
                {
                    destroyed = true ;
                }
            }


            // Sender dead, local alive: HP is set to zero, the object is marked destroyed and then
            // removed. If both sides are dead, nothing is done.
            if ( objectSyncStates[ i ].objectStatus == ( int ) ObjectStatusType.Destroyed && !destroyed )
            {
                Debug.LogWarning("object death out of sync ID" + i + " " + objectManager.myObjectStats.objectName) ;

                dirty = true ;

                objectManager.myObjectStats.objectCurrentHullHP = 0 ;
                objectManager.myObjectStatus = ObjectStatusType.Destroyed ;
                objectManager.RemoveObjectDuringMultiplayerSync() ;
            }
            else if ( objectSyncStates[ i ].objectStatus != ( int ) ObjectStatusType.Destroyed )
            {
                // Sender alive, local destroyed: a kept manager is reactivated and then takes
                // every field below. An empty slot cannot be restored, so both players see the
                // sync error and the rest of this sync is skipped.
                if ( destroyed )
                {
                    dirty = true ;

                    Debug.LogWarning("object death out of sync (local is destroyed, remove is active) ID" + i) ;

                    if ( objectManager != null )
                    {
                        objectManager.gameObject.SetActive(true) ;
                        Debug.LogWarning(objectManager.myObjectStats.objectName) ;
                    }
                    else
                    {
                        const string text = "mSyncError" ;

                        HUDManager.Instance.ShowMessageWindow(
                                       true,
                                       text) ;

                        // Sent to All, so this client also receives its own notification.
                        SendNotificationMessage( text ) ;

                        return ;
                    }
                }

                // From here on objectManager is set, because its slot either held it or it was
                // just reactivated.
                if ( objectSyncStates[ i ].objectCurrentHP != objectManager.myObjectStats.objectCurrentHullHP )
                {
                    dirty = true ;

                    Debug.LogWarning("object HP out of sync ID" + i + " " + objectManager.myObjectStats.objectName + " oldHP: " +
                                     objectManager.myObjectStats.objectCurrentHullHP + " newHP: " + objectSyncStates[ i ].objectCurrentHP) ;

                    objectManager.myObjectStats.objectCurrentHullHP = objectSyncStates[ i ].objectCurrentHP ;
                }

                // Unity's Vector3 and Quaternion equality allow a small tolerance, so only real
                // drift causes a correction.
                if ( objectSyncStates[ i ].objectPosition != objectManager.myTransform.position )
                {
                    dirty = true ;

                    Debug.LogWarning("object position out of sync ID" + i + " " + objectManager.myObjectStats.objectName + " oldPos: " +
                                     objectManager.myTransform.position + " newPos: " + objectSyncStates[ i ].objectPosition) ;

                    objectManager.myTransform.position = objectSyncStates[ i ].objectPosition ;
                }

                if ( objectSyncStates[ i ].objectRotation != objectManager.myTransform.rotation )
                {
                    dirty = true ;

                    Debug.LogWarning("object rotation out of sync ID" + i + " " + objectManager.myObjectStats.objectName +
                                     " oldRotation: " + objectManager.myTransform.rotation + " newRotation: " +
                                     objectSyncStates[ i ].objectRotation) ;

                    objectManager.myTransform.rotation = objectSyncStates[ i ].objectRotation ;
                }

                if ( objectSyncStates[ i ].objectStatus != ( int ) objectManager.myObjectStatus )
                {
                    dirty = true ;

                    Debug.LogWarning("object status out of sync ID" + i + " " + objectManager.myObjectStats.objectName + " oldStatus: " +
                                     objectManager.myObjectStatus + " newStatus: " + ( ObjectStatusType ) objectSyncStates[ i ].objectStatus) ;

                    objectManager.myObjectStatus = ( ObjectStatusType ) objectSyncStates[ i ].objectStatus ;
                }

                if ( objectSyncStates[ i ].shipMaxSpeed != objectManager.myObjectStats.shipMaxSpeed )
                {
                    dirty = true ;

                    Debug.LogWarning("object max speed out of sync ID" + i + " " + objectManager.myObjectStats.objectName + " oldSpeed: " +
                                     objectManager.myObjectStats.shipMaxSpeed + " newSpeed: " + objectSyncStates[ i ].shipMaxSpeed) ;

                    objectManager.myObjectStats.shipMaxSpeed = objectSyncStates[ i ].shipMaxSpeed ;
                }

                if ( objectSyncStates[ i ].shipMaxTurningRadius != objectManager.myObjectStats.shipTurningRadius )
                {
                    dirty = true ;

                    Debug.LogWarning("object turning radius out of sync ID" + i + " " + objectManager.myObjectStats.objectName +
                                     " oldTurning: " + objectManager.myObjectStats.shipTurningRadius + " newTurning: " +
                                     objectSyncStates[ i ].shipMaxTurningRadius) ;

                    objectManager.myObjectStats.shipTurningRadius = objectSyncStates[ i ].shipMaxTurningRadius ;
                }

                // Depth travels as an int and is cast back to SubmergedStatusType on assignment.
                if ( objectSyncStates[ i ].objectDepth != ( int ) objectManager.submergedStatus )
                {
                    dirty = true ;

                    Debug.LogWarning("object depth out of sync ID" + i + " " + objectManager.myObjectStats.objectName + " oldDepth: " +
                                     objectManager.submergedStatus + " newDepth: " + objectSyncStates[ i ].objectDepth) ;

                    objectManager.submergedStatus = ( SubmergedStatusType ) objectSyncStates[ i ].objectDepth ;
                }
            }
        }

        // Status and health are corrected only for slots that exist on both sides and carry a
        // ComponentManager.
        for ( var i = 0 ; i < componentSyncStates.Length && i < BattleManager.Instance.componentsInMission.Count ; i++ )
        {
            if ( componentSyncStates[ i ] == null || BattleManager.Instance.componentsInMission[ i ] == null )
            {
                continue ;
            }

            var componentManager = BattleManager.Instance.componentsInMission[ i ].GetComponent<ComponentManager>() ;

            if ( componentManager != null )
            {
                if ( ( int ) componentManager.myComponentStats.componentStatus != componentSyncStates[ i ].componentStatus )
                {
                    dirty = true ;

                    Debug.LogWarning("component status out of sync ID " + i) ;

                    componentManager.myComponentStats.componentStatus = ( ComponentStatus )
                            componentSyncStates[ i ].componentStatus ;
                }

                if ( componentManager.myComponentStats.componentHealth != componentSyncStates[ i ].componentHealth )
                {
                    dirty = true ;

                    Debug.LogWarning("component health out of sync ID " + i) ;

                    componentManager.myComponentStats.componentHealth = componentSyncStates[ i ].componentHealth ;
                }
            }
        }

        Debug.Log("powerups total " + powerupSyncStates.Length) ;
        for ( var i = 0 ; i < powerupSyncStates.Length && i < BattleManager.Instance.powerupsList.Count ; i++ )
        {
            if ( powerupSyncStates[ i ] == null )
            {
                continue ;
            }

            var powerup = BattleManager.Instance.powerupsList[ i ].GetComponent<PowerupManager>() ;

            // When owners differ, the sender's owner wins and the powerup object is deactivated.
            if ( powerupSyncStates[ i ].ownerID != powerup.ownerID )
            {
                dirty = true ;

                Debug.LogWarning("powerup out of sync ID" + i + " oldOwner: " + powerup.ownerID + " newOwner: " +
                                 powerupSyncStates[ i ].ownerID) ;

                powerup.ownerID = powerupSyncStates[ i ].ownerID ;
                powerup.gameObject.SetActive(false) ;
            }
        }

        for ( var i = 0 ; i < playerSyncStates.Length && i < Globals.Instance.playerList.Count ; i++ )
        {
            if ( playerSyncStates[ i ] == null || playerSyncStates[ i ].powerupIndexes == null )
            {
                continue ;
            }

            // Runs only when the counts differ, and only ever adds entries. For each sender
            // position j where the local list is shorter or holds null, powerupsList[index] is
            // claimed for player i. Example: local holds one powerup and the sender lists [4, 7].
            // j=0 exists locally and is skipped; j=1 is past the end, so powerup 7 gets owner i,
            // is deactivated and is appended.
            if ( Globals.Instance.playerList[ i ].playerPowerups.size != playerSyncStates[ i ].powerupIndexes.Length )
            {
                for ( var j = 0 ; j < playerSyncStates[ i ].powerupIndexes.Length ; j++ )
                {
                    if ( j >= Globals.Instance.playerList[ i ].playerPowerups.size || Globals.Instance.playerList[ i ].playerPowerups[ j ] == null )
                    {
                        var powerupIndex = playerSyncStates[ i ].powerupIndexes[ j ] ;

                        // Skips -1 from the sender and any index past the end of powerupsList.
                        if ( powerupIndex < 0 || powerupIndex >= BattleManager.Instance.powerupsList.Count )
                        {
                            continue ;
                        }

                        dirty = true ;

                        Debug.LogWarning("player " + i + " powerup put of sync ID " + j) ;

                        var powerup =
                                BattleManager.Instance.powerupsList[ powerupIndex ]
                                             .GetComponent<PowerupManager>() ;
                        powerup.ownerID = i ;
                        powerup.gameObject.SetActive(false) ;

                        Globals.Instance.playerList[ i ].playerPowerups.Add(powerup) ;
                    }
                }
            }
        }

        // Prestige is overwritten per player, up to the shorter of the two arrays.
        for ( var i = 0 ; i < prestigePoints.Length && i < BattleManager.Instance.prestigePointsEarnedByPlayer.Length ; i++ )
        {
            if ( BattleManager.Instance.prestigePointsEarnedByPlayer[ i ] != prestigePoints[ i ] )
            {
                dirty = true ;

                Debug.LogWarning("prestige earned out of sync for player " + i) ;

                BattleManager.Instance.prestigePointsEarnedByPlayer[ i ] = prestigePoints[ i ] ;
            }
        }
    }

    /// <summary>
    /// True for -1 ("no object") or for a valid position in objectsInMission.
    /// </summary>
    private bool IsObjectIndexOrNone(int index)
    {
        return index == -1 || ( index >= 0 && index < BattleManager.Instance.objectsInMission.Count ) ;
    }

    #region Misc

    /// <summary>
    /// Requires a ready connection. With All as the target, the sender also shows the message
    /// through its own handler.
    /// </summary>
    public void SendNotificationMessage(string message)
    {
        if ( PhotonNetwork.connectedAndReady )
        {
            photonView.RPC( "NotificationMessageRPC", PhotonTargets.All, message ) ;
        }
    }

    [RPC]
    public void NotificationMessageRPC(string message)
    {
        HUDManager.Instance.ShowMessageWindow(true, message) ;
    }

    /// <summary>
    /// Sends the local PlayerId so the other side can name who left; nothing changes locally here.
    /// </summary>
    public void Surrender()
    {
        Debug.Log("Surrender") ;

        if ( PhotonNetwork.connectedAndReady )
        {
            photonView.RPC("SurrenderRPC", PhotonTargets.Others, PlayerService.LocalPlayer.PlayerId);
        }
    }

    [RPC]
    public void SurrenderRPC(string id)
    {
        Debug.Log("SurrenderRPC") ;
        // The sender's PlayerId is resolved through the player service to get the name shown in
        // the message.
        var them = PlayerService.GetPlayer(id);

        HUDManager.Instance.ShowMessageWindowText(true, them.UserName + " " + LocalizationService.Instance.Get("mPlayerLeftBattle"));

        ConnectionError = false ;
        IsPolling = false ;

        StopAllCoroutines() ;

        var playerIndex = PlayerService.LocalPlayer.Index ;
        var playerStats = Globals.Instance.playerList[ playerIndex ] ;

        if ( BattleManager.Instance )
        {
            BattleManager.Instance.QuitMission( playerStats.playerTeam ) ;
        }
    }

    #endregion

    #region Player Input

    /// <summary>
    /// The selection relays all share this pattern: the sender posts an index to the other players
    /// only while connected, and the handler counts the event and passes it to ControlManager.
    /// </summary>
    public void SendObjectSelection(int objectIndex)
    {
        Debug.Log("send object selection");
        if ( PhotonNetwork.connected )
        {
            photonView.RPC("SendObjectSelectionRPC", PhotonTargets.Others, objectIndex);
        }
    }

    [RPC]
    protected void SendObjectSelectionRPC(int selectedObjectIndex)
    {
        EvCount++;
        ControlManager.Instance.ReceiveMultiplayerSelection(selectedObjectIndex);
    }

    public void SendTurretSelection(int turretIndex)
    {
        Debug.Log("send turret selection");
        if ( PhotonNetwork.connected )
        {
            photonView.RPC("SendTurretSelectionRPC", PhotonTargets.Others, turretIndex);
        }
    }

    [RPC]
    protected void SendTurretSelectionRPC(int turretIndex)
    {
        EvCount++;
        ControlManager.Instance.ReceiveMultiplayerTurretSelection(turretIndex);
    }

    public void SendFlightSelection(int flightIndex)
    {
        Debug.Log("send flight selection");
        if ( PhotonNetwork.connected )
        {
            photonView.RPC("SendFlightSelectionRPC", PhotonTargets.Others, flightIndex);
        }
    }

    [RPC]
    protected void SendFlightSelectionRPC(int flightIndex)
    {
        Debug.Log("Receive flight selection "+flightIndex);
        EvCount++;
        ControlManager.Instance.ReceiveMultiplayerFlightSelection(flightIndex);
    }

    /// <summary>
    /// Mirrors BattleManager's current order package onto the other players. The arguments go in
    /// the exact order SendOrderRPC declares, so adding a field means changing both methods.
    /// </summary>
    public void SendOrder()
    {
        // Shell offsets are an array, so they travel as one serialized string; the other fields go
        // as plain RPC arguments with explicit casts.
        var serializedShellOffsets = Serializer.Serialize(BattleManager.Instance.currentOrderPackage.shellOffsets) ;

        if ( PhotonNetwork.connected )
        {
            Debug.Log("send order");

            photonView.RPC(
                    "SendOrderRPC",
                    PhotonTargets.Others,
                    ( int ) BattleManager.Instance.currentOrderPackage.orderMode,
                    ( float ) BattleManager.Instance.currentOrderPackage.angle,
                    ( float ) BattleManager.Instance.currentOrderPackage.power,
                    ( float ) BattleManager.Instance.currentOrderPackage.powerDistance,
                    ( Vector3 ) BattleManager.Instance.currentOrderPackage.targetPosition,
                    ( Vector3 ) BattleManager.Instance.currentOrderPackage.postAngleTargetPosition,
                    ( Vector3 ) BattleManager.Instance.currentOrderPackage.placeholderTargetPosition,
                    ( bool ) BattleManager.Instance.currentOrderPackage.salvoFire,
                    ( int ) BattleManager.Instance.currentOrderPackage.powerupTargetIndex,
                    serializedShellOffsets,
                    ( int ) BattleManager.Instance.currentOrderPackage.depth) ;
        }
    }

    /// <summary>
    /// Overwrites the local current order package field by field and only then calls
    /// ReceiveMultiplayerOrder, so ControlManager sees the complete order.
    /// </summary>
    [RPC]
    protected void SendOrderRPC(
            int mode,
            float angle,
            float power,
            float powerDistance,
            Vector3 targetPosition,
            Vector3 postAngleTargetPosition,
            Vector3 placeholderTargetPosition,
            bool salvo,
            int powerupTargetIndex,
            string shellOffsets,
            int depth)
    {
        Debug.Log("received order " + ( ObjectModeType ) mode) ;
        EvCount++;

        BattleManager.Instance.currentOrderPackage.orderMode = ( ObjectModeType ) mode ;
        BattleManager.Instance.currentOrderPackage.angle = angle ;
        BattleManager.Instance.currentOrderPackage.power = power ;
        BattleManager.Instance.currentOrderPackage.powerDistance = powerDistance ;
        BattleManager.Instance.currentOrderPackage.targetPosition = targetPosition ;
        BattleManager.Instance.currentOrderPackage.postAngleTargetPosition = postAngleTargetPosition ;
        BattleManager.Instance.currentOrderPackage.placeholderTargetPosition = placeholderTargetPosition ;
        BattleManager.Instance.currentOrderPackage.salvoFire = salvo ;
        BattleManager.Instance.currentOrderPackage.powerupTargetIndex = powerupTargetIndex ;
        BattleManager.Instance.currentOrderPackage.shellOffsets =
                Serializer.Deserialize<ObscuredVector2[]>(shellOffsets) ;
        BattleManager.Instance.currentOrderPackage.depth = ( SubmergedStatusType ) depth ;

        ControlManager.Instance.ReceiveMultiplayerOrder();
    }

    #endregion

    #region Damage 
    /// <summary>
    /// Sends a damage event that names its target by position in objectsInMission or
    /// componentsInMission, since the target object itself is not passed in the RPC.
    /// </summary>
    public void SendDamage(DamagePackage package)
    {
        Debug.Log("send damage");

        // Stays 0 for other basic types. IndexOf gives -1 for a target missing from its list, and
        // the receiver drops -1.
        var index = 0 ;

        switch ( package.damagedBasicType )
        {
            case BasicType.Objects:
                index = BattleManager.Instance.objectsInMission.IndexOf(package.damageObject);
                break;
            case BasicType.Components:
                index = BattleManager.Instance.componentsInMission.IndexOf(package.damageObject);
                break;
        }

        if ( PhotonNetwork.connected )
        {
            photonView.RPC(
                    "SendDamageRPC",
                    PhotonTargets.Others,
                    ( int ) package.damageAmount,
                    ( Vector3 ) package.damagePosition,
                    ( int ) package.damagedBasicType,
                    package.allowDamageMessage,
                    package.allowDamageSmoke,
                    index,
                    ( int ) package.shellType) ;
        }
    }

    /// <summary>
    /// Rebuilds a DamagePackage from the RPC arguments and hands it to the target found by position
    /// in the list that matches damagedBasicType.
    /// </summary>
    [RPC]
    protected void SendDamageRPC(
            int damageAmount,
            Vector3 damagePosition,
            int damagedBasicType,
            bool allowDamageMessage,
            bool allowDamageSmoke,
            int index,
            int shell)
    {
        var damagePackage = new DamagePackage() ;
        damagePackage.damageAmount = damageAmount ;
        damagePackage.damagePosition = damagePosition ;
        damagePackage.damagedBasicType = ( BasicType ) damagedBasicType ;
        damagePackage.allowDamageMessage = allowDamageMessage ;
        damagePackage.allowDamageSmoke = allowDamageSmoke ;
        damagePackage.shellType = ( ShellType ) shell ;

        // An index out of range or an empty slot drops the event. Basic types other than objects
        // and components leave the package with no target.
        if ( index > -1 )
        {
            switch ( damagePackage.damagedBasicType )
            {
                case BasicType.Objects:
                    if ( index < BattleManager.Instance.objectsInMission.Count &&
                         BattleManager.Instance.objectsInMission[ index ] != null )
                    {
                        damagePackage.damageObject = BattleManager.Instance.objectsInMission[ index ] ;
                    }
                    else
                    {
                        return ;
                    }

                    break ;
                case BasicType.Components:
                    if ( index < BattleManager.Instance.componentsInMission.Count &&
                         BattleManager.Instance.componentsInMission[ index ] != null )
                    {
                        damagePackage.damageObject = BattleManager.Instance.componentsInMission[ index ];
                    }
                    else
                    {
                        return;
                    }
                    break;
            }
        }

        // No target was resolved, including for index -1, so the damage is dropped and not
        // counted.
        if ( damagePackage.damageObject == null )
        {
            return ;
        }

        // Unity's SendMessage calls ReceiveDamage on the target's scripts with the rebuilt
        // package; EvCount counts only damage that gets this far.
        damagePackage.damageObject.SendMessage ( "ReceiveDamage" , damagePackage ) ;

        EvCount++;
    }
    #endregion

    #region Powerups

    /// <summary>
    /// Sends the picked-up powerup's position; the receiver passes it to
    /// BattleManager.ReceiveMultiplayerPowerupPickup.
    /// </summary>
    public void SendPowerupPickup(int powerupIndex)
    {
        Debug.Log("send powerup pickup");

        if ( PhotonNetwork.connected )
        {
            photonView.RPC("SendPowerupPickupRPC", PhotonTargets.Others, powerupIndex);
        }
    }

    [RPC]
    protected void SendPowerupPickupRPC(int powerupIndex)
    {
        BattleManager.Instance.ReceiveMultiplayerPowerupPickup(powerupIndex);
        EvCount++;
    }

    /// <summary>
    /// The flight relays below carry no arguments; the receiver calls the matching ControlManager
    /// method and counts the event.
    /// </summary>
    public void SendFlightDefend()
    {
        Debug.Log("send flight defend");
        if ( PhotonNetwork.connected )
        {
            photonView.RPC("SendFlightDefendRPC", PhotonTargets.Others);
        }
    }

    [RPC]
    protected void SendFlightDefendRPC()
    {
        ControlManager.Instance.ReceiveMultiplayerFlightDefend();
        EvCount++;
    }

    public void SendFlightAirstrike()
    {
        Debug.Log("send flight airstrike");
        if ( PhotonNetwork.connected )
        {
            photonView.RPC("SendFlightAirstrikeRPC", PhotonTargets.Others);
        }
    }

    [RPC]
    protected void SendFlightAirstrikeRPC()
    {
        ControlManager.Instance.ReceiveMultiplayerFlightAirstrike();
        EvCount++;
    }

    public void SendFlightRecon()
    {
        Debug.Log("send flight recon");
        if ( PhotonNetwork.connected )
        {
            photonView.RPC("SendFlightReconRPC", PhotonTargets.Others);
        }
    }

    [RPC]
    protected void SendFlightReconRPC()
    {
        ControlManager.Instance.ReceiveMultiplayerFlightRecon();
        EvCount++;
    }

    /// <summary>
    /// Only the master client sends the powerup layout. The list is captured now and sent later by
    /// SendPowerupSetupAsync.
    /// </summary>
    public void SendPowerupSetup()
    {
        if ( !IsAuthority )
        {
            return ;
        }

        var powerups = BattleManager.Instance.powerupsList ;

        // Each powerup becomes a DTO before any waiting, so changes made to the list afterwards
        // are not in the message.
        var powerupDtos = powerups.Select(o => PowerupDTO.Create(o)).ToArray();

        var serializedPowerups = Serializer.Serialize(powerupDtos);

        StartCoroutine(SendPowerupSetupAsync(serializedPowerups));
    }

    /// <summary>
    /// Yields one frame at a time until the opponent's first ping arrives, then sends the layout if
    /// still connected.
    /// </summary>
    private IEnumerator SendPowerupSetupAsync(string powerups)
    {
        while ( !HasFirstRpc )
        {
            yield return 1;
        }

        if ( PhotonNetwork.connected )
        {
            photonView.RPC( "SendPowerupSetupRPC", PhotonTargets.Others, powerups ) ;
        }
    }

    [RPC]
    protected void SendPowerupSetupRPC(string powerups)
    {
        Debug.Log("Received SendPowerupSetupRPC " + powerups);

        // An empty or null payload is ignored before deserializing.
        if ( string.IsNullOrEmpty(powerups) )
        {
            return;
        }

        var powerupDtos = Serializer.Deserialize<PowerupDTO[]>(powerups);

        ControlManager.Instance.ReceiveMultiplayerPowerupSetup(powerupDtos);
    }

    /// <summary>
    /// Sends the chosen powerup's position; the receiver passes it to
    /// BattleManager.PowerupSelected.
    /// </summary>
    public void SendPowerupSelection(int powerupIndex)
    {
        Debug.Log("send powerup selected");
        if ( PhotonNetwork.connected )
        {
            photonView.RPC("SendPowerupSelectionRPC", PhotonTargets.Others, powerupIndex);
        }
    }

    [RPC]
    protected void SendPowerupSelectionRPC(int powerupIndex)
    {
        BattleManager.Instance.PowerupSelected(powerupIndex);
        EvCount++;
    }

    #endregion

    #region End Turn

    /// <summary>
    /// The receiving peer calls BattleManager.EndTurn directly and counts the event.
    /// </summary>
    public void SendEndTurn()
    {
        Debug.Log("send end turn " );
        if ( PhotonNetwork.connected )
        {
            photonView.RPC("SendEndTurnRPC", PhotonTargets.Others);
        }
    }

    [RPC]
    protected void SendEndTurnRPC()
    {
        BattleManager.Instance.EndTurn();
        EvCount++;
    }

    #endregion

    #region Map

    /// <summary>
    /// Targets All, so the sender also receives this call while connected.
    /// </summary>
    public void SendLevelLoadComplete()
    {
        if ( PhotonNetwork.connected )
        {
            photonView.RPC("SendLevelLoadCompleteRPC", PhotonTargets.All);
        }
    }

    [RPC]
    protected void SendLevelLoadCompleteRPC()
    {
    }

    #endregion

    #endregion

    #endregion

    /// <summary>
    /// runInBackground keeps Unity updating when the window loses focus, so pings, coroutines and
    /// Photon traffic continue. The instance is published both through Instance and through
    /// Globals.
    /// </summary>
    protected override void Awake()
    {
        base.Awake() ;

        Application.runInBackground = true ;
        Instance = this ;
        SingletonPersistent<Globals>.Instance.MultiplayerInstance = this ;
    }

    /// <summary>
    /// Clears Instance so the static property stops pointing at a destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy() ;

        Instance = null ;
    }

}
