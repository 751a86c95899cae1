/*
 * Implements INetworkService on Photon rooms. Each server operation returns a UnityTask, only one
 * runs at a time through Begin and RunAsync, and it ends when its condition holds, the timeout
 * passes or a Photon callback records a failure in _failure. Callbacks also publish HostConnect,
 * ClientConnected, ClientDisconnected, HostDisconnect and HostChanged on the messenger, with
 * _joined keeping leave events to after a join. Outgoing messages travel with their
 * assembly-qualified type name and json; PublishRPC rebuilds them and publishes them locally, and
 * outside a room it is called directly instead of over the network.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Mvvm;
using UnityEngine;

namespace Foundation
{
    /// <summary>
    /// The network service over Photon: a room is a hosted game and its master client the
    /// authority. A message goes out as an RPC with its type and json, and each peer it reaches
    /// publishes it again through the messenger.
    /// </summary>
    [AddComponentMenu("Foundation/Services/PhotonNetworkService")]
    [RequireComponent(typeof(PhotonView))]
    public class PhotonNetworkService : LobbyBehaviour, INetworkService
    {
        /// <summary>
        /// Player limit of a registered game.
        /// </summary>
        public int MaxPlayers = 2;

        /// <summary>
        /// Seconds a task waits for the server before it fails.
        /// </summary>
        public float Timeout = 15;

        private PhotonView _photonView;
        /// <summary>
        /// none means no region was chosen, so ConnectServer uses ConnectUsingSettings.
        /// </summary>
        private CloudRegionCode _region = CloudRegionCode.none;
        /// <summary>
        /// The operation in progress. Begin refuses a new one while this is busy, and RunAsync
        /// clears it when done.
        /// </summary>
        private UnityTask _pending;
        /// <summary>
        /// Set by Photon failure callbacks, a failed connect or the timeout while an operation
        /// waits; RunAsync hands it to the task as the error. Begin clears it.
        /// </summary>
        private string _failure;
        /// <summary>
        /// The room name from the last successful join, kept for Reconnect. Only OnJoinedRoom sets
        /// it; leaving does not clear it.
        /// </summary>
        private string _lastRoom;
        /// <summary>
        /// _joined and _joinedId let Left publish the leave events once per join, with the actor
        /// number from join time rather than the one after leaving.
        /// </summary>
        private bool _joined;
        private int _joinedId = -1;
        /// <summary>
        /// The generic Deserialize definition, found by reflection on first use and cached.
        /// </summary>
        private MethodInfo _deserialize;

        protected PhotonView photonView
        {
            // Looked up on first access; RequireComponent makes sure the component is there.
            get { return _photonView ?? (_photonView = GetComponent<PhotonView>()); }
        }

        #region Properties
        public bool IsConnected
        {
            get { return PhotonNetwork.inRoom; }
        }

        public bool IsClient
        {
            // Outside a room this is false while IsAuthority is true, so a lone peer is the
            // authority and never a client.
            get { return PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient; }
        }

        /// <summary>
        /// Without a room the local peer settles its own state.
        /// </summary>
        public bool IsAuthority
        {
            get { return !PhotonNetwork.inRoom || PhotonNetwork.isMasterClient; }
        }

        public int AuthorityId
        {
            // Outside a room the local peer is the authority, so its own ConnectionId is returned.
            get { return PhotonNetwork.inRoom ? PhotonNetwork.masterClient.ID : ConnectionId; }
        }

        /// <summary>
        /// The actor number in the room, -1 outside one.
        /// </summary>
        public int ConnectionId
        {
            get { return PhotonNetwork.player.ID; }
        }

        public int[] Connections
        {
            get { return PhotonNetwork.playerList.Select(o => o.ID).ToArray(); }
        }
        #endregion

        #region Game Management
        public UnityTask<HostGame[]> FindGames()
        {
            // Marked busy before Begin stores it, so an operation started meanwhile is refused.
            var task = new UnityTask<HostGame[]> { IsBusy = true };
            if (PhotonNetwork.inRoom)
            {
                // The lobby lists rooms only to peers outside one.
                task.ReturnError("Leave the game to find others");
            }
            else if (Begin(task))
            {
                // Joins the lobby unless already inside it and waits for insideLobby. The room
                // list is read in the result callback, which runs only after success.
                StartCoroutine(RunAsync(task, PhotonNetwork.JoinLobby, () => PhotonNetwork.insideLobby, "The lobby could not be joined",
                    () => PhotonNetwork.GetRoomList().Select(o => ToHostGame(o)).ToArray()));
            }
            return task;
        }

        public UnityTask Connect(HostGame model)
        {
            var info = model.HostData as RoomInfo;
            var roomName = info != null ? info.name : model.HostName;
            // Leaves a different room first. In the same room, RunAsync skips the join because
            // done already holds.
            if (PhotonNetwork.inRoom && PhotonNetwork.room.name != roomName)
            {
                PhotonNetwork.LeaveRoom();
            }
            return Join(() => PhotonNetwork.JoinRoom(roomName), () => PhotonNetwork.inRoom, "The game could not be joined");
        }

        public UnityTask ConnectRandom()
        {
            // Any room will do, so done checks only inRoom.
            return Join(PhotonNetwork.JoinRandomRoom, () => PhotonNetwork.inRoom, "No game to join");
        }

        /// <summary>
        /// Rejoins the last game, as after a lost connection.
        /// </summary>
        public UnityTask Reconnect()
        {
            if (_lastRoom == null)
            {
                var task = new UnityTask();
                task.ReturnError("No game to rejoin");
                return task;
            }
            var roomName = _lastRoom;
            // Unlike Connect, done also requires the current room's name to match the saved one.
            return Join(() => PhotonNetwork.JoinRoom(roomName), () => PhotonNetwork.inRoom && PhotonNetwork.room.name == roomName, "The game could not be rejoined");
        }

        /// <summary>
        /// The host closes its game to newcomers.
        /// </summary>
        public UnityTask StartGame()
        {
            var task = new UnityTask();
            if (!PhotonNetwork.inRoom)
            {
                task.ReturnError("Not in a game");
            }
            else if (!PhotonNetwork.isMasterClient)
            {
                task.ReturnError("Only the host starts the game");
            }
            else
            {
                // Hides and closes the room, then returns a task that is already finished.
                SetListed(false);
                task.Return();
            }
            return task;
        }

        public void Disconnect()
        {
            PhotonNetwork.Disconnect();
        }

        /// <summary>
        /// Lists this peer's game in the lobby, making the game first if not in one.
        /// </summary>
        public void RegisterGame()
        {
            StartCoroutine(RegisterAsync());
        }

        public void UnregisterGame()
        {
            SetListed(false);
        }
        #endregion

        #region Network Control
        public void EnableQueue()
        {
            // While the queue is off, incoming messages are held rather than dispatched; turning
            // it back on delivers them.
            PhotonNetwork.isMessageQueueRunning = true;
        }

        public void DisableQueue()
        {
            PhotonNetwork.isMessageQueueRunning = false;
        }

        public void ClearBuffer()
        {
            if (PhotonNetwork.inRoom)
            {
                // Removes the local player's buffered RPCs from the room, so players who join
                // later don't receive them.
                PhotonNetwork.RemoveRPCs(PhotonNetwork.player);
            }
        }

        public void SetPrefix(int prefix)
        {
            // The cast keeps the low 16 bits, so 40000 becomes -25536.
            PhotonNetwork.SetLevelPrefix((short)prefix);
        }

        /// <summary>
        /// Used from the next connection on.
        /// </summary>
        public void SetCloudRegion(CloudServerRegion region)
        {
            // Any region besides EU, Asia and Japan maps to the US region.
            switch (region)
            {
                case CloudServerRegion.EU:
                    _region = CloudRegionCode.eu;
                    break;
                case CloudServerRegion.Asia:
                    _region = CloudRegionCode.asia;
                    break;
                case CloudServerRegion.Japan:
                    _region = CloudRegionCode.jp;
                    break;
                default:
                    _region = CloudRegionCode.us;
                    break;
            }
        }
        #endregion

        #region Publishing
        public void Publish(NetworkTarget mode, object message)
        {
            if (!CanSend(message))
            {
                return;
            }
            // The assembly-qualified name lets Type.GetType on the receiving side find the type.
            var typeName = message.GetType().AssemblyQualifiedName;
            var json = Serializer.Serialize(message);
            if (!PhotonNetwork.inRoom)
            {
                // Alone, the local peer is all there is and its own authority.
                if (mode != NetworkTarget.Others && mode != NetworkTarget.OthersBuffered)
                {
                    // Called directly, so All, AllBuffered and Authority reach this peer, while
                    // the Others modes reach nobody.
                    PublishRPC(typeName, json);
                }
                return;
            }
            // Authority goes to the master client; unlisted modes go to everyone.
            photonView.RPC("PublishRPC", ToTarget(mode), typeName, json);
        }

        public void Publish(int clientId, object message)
        {
            if (!CanSend(message))
            {
                return;
            }
            var typeName = message.GetType().AssemblyQualifiedName;
            var json = Serializer.Serialize(message);
            if (!PhotonNetwork.inRoom)
            {
                // Outside a room, only a message addressed to this peer's own id is delivered, by
                // a direct call.
                if (clientId == ConnectionId)
                {
                    PublishRPC(typeName, json);
                }
                return;
            }
            // An id that is not among the room's players is logged and the message dropped.
            var target = PhotonNetwork.playerList.FirstOrDefault(o => o.ID == clientId);
            if (target == null)
            {
                Debug.LogWarning("No client " + clientId + " in the game");
                return;
            }
            photonView.RPC("PublishRPC", target, typeName, json);
        }

        [RPC]
        private void PublishRPC(string typeName, string json)
        {
            // A type this peer cannot load is logged and the message dropped.
            var type = Type.GetType(typeName);
            if (type == null)
            {
                Debug.LogError("Unknown network message " + typeName);
                return;
            }
            if (_deserialize == null)
            {
                // Picks the generic Deserialize with one parameter. MakeGenericMethod then binds
                // it to the message's type on every call.
                _deserialize = typeof(Serializer).GetMethods()
                    .First(o => o.Name == "Deserialize" && o.IsGenericMethodDefinition && o.GetParameters().Length == 1);
            }
            // The cast holds for anything Publish sent, since CanSend lets only IMessengerObject
            // through. The rebuilt message is then published on this peer's messenger.
            var message = (IMessengerObject)_deserialize.MakeGenericMethod(type).Invoke(null, new object[] { json });
            message.Publish();
        }
        #endregion

        #region Photon callbacks
        private void OnJoinedRoom()
        {
            // The id and room name are stored before the events go out. Both events report whether
            // this peer is the master client.
            _joined = true;
            _joinedId = PhotonNetwork.player.ID;
            _lastRoom = PhotonNetwork.room.name;
            new HostConnect { IsAuthority = PhotonNetwork.isMasterClient }.Publish();
            new ClientConnected { IsSelf = true, IsAuthority = PhotonNetwork.isMasterClient, ConnectionId = _joinedId }.Publish();
        }

        private void OnLeftRoom()
        {
            Left(false);
        }

        private void OnDisconnectedFromPhoton()
        {
            Left(false);
        }

        /// <summary>
        /// Records the cause for any waiting operation, then publishes the leave events with
        /// LostConnection true.
        /// </summary>
        private void OnConnectionFail(DisconnectCause cause)
        {
            _failure = "Connection lost: " + cause;
            Left(true);
        }

        private void OnFailedToConnectToPhoton(DisconnectCause cause)
        {
            // Only records the failure, since no room was joined; a waiting RunAsync returns it as
            // the error.
            _failure = "Could not connect: " + cause;
        }

        private void OnPhotonJoinRoomFailed()
        {
            // Failure callbacks like this end a waiting Join early, because Waiting stops once
            // _failure is set.
            _failure = "The game could not be joined";
        }

        private void OnPhotonRandomJoinFailed()
        {
            _failure = "No game to join";
        }

        private void OnPhotonCreateRoomFailed()
        {
            _failure = "The game could not be created";
        }

        private void OnPhotonPlayerConnected(PhotonPlayer other)
        {
            // IsAuthority is true when the newcomer is the master client.
            new ClientConnected { IsSelf = false, IsAuthority = other.ID == AuthorityId, ConnectionId = other.ID }.Publish();
        }

        private void OnPhotonPlayerDisconnected(PhotonPlayer other)
        {
            new ClientDisconnected { IsSelf = false, ConnectionId = other.ID }.Publish();
        }

        private void OnMasterClientSwitched(PhotonPlayer newMaster)
        {
            // IsLocal tells listeners whether this peer became the host.
            new HostChanged { IsLocal = newMaster.ID == ConnectionId, ConnectionId = newMaster.ID }.Publish();
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Marks the start of an operation; one runs at a time.
        /// </summary>
        private bool Begin(UnityTask task)
        {
            if (_pending != null && _pending.IsBusy)
            {
                task.ReturnError("A network operation is already running");
                return false;
            }
            // Clearing _failure keeps a failure left from an earlier operation from failing this
            // one.
            _pending = task;
            _failure = null;
            return true;
        }

        private UnityTask Join(Func<bool> operation, Func<bool> done, string error)
        {
            // Busy from the start, like FindGames, so Begin sees it as running.
            var task = new UnityTask { IsBusy = true };
            if (Begin(task))
            {
                StartCoroutine(RunAsync(task, operation, done, error, null));
            }
            return task;
        }

        /// <summary>
        /// Connects to the server if need be, then runs the operation unless done already holds,
        /// and returns the task once done holds.
        /// </summary>
        private IEnumerator RunAsync(UnityTask task, Func<bool> operation, Func<bool> done, string error, Func<object> result)
        {
            // One deadline covers both the connect wait and the operation wait; with Timeout = 15,
            // that is 15 seconds in all. realtimeSinceStartup keeps it independent of the time
            // scale.
            var deadline = Time.realtimeSinceStartup + Timeout;

            // A failed connect call leaves _failure set, so the first wait ends at once and the
            // operation is skipped.
            if (!PhotonNetwork.connected && !ConnectServer())
            {
                _failure = "Could not connect to the server";
            }
            while (Waiting(() => PhotonNetwork.connectedAndReady, deadline))
            {
                yield return null;
            }

            // done() is checked first so an operation that already holds is not repeated. An
            // operation call that returns false fails with the given error.
            if (_failure == null && !done() && !operation())
            {
                _failure = error;
            }
            while (Waiting(done, deadline))
            {
                yield return null;
            }

            // _pending is cleared before the task completes, so code continuing from the task can
            // start another operation.
            _pending = null;
            if (_failure != null)
            {
                task.ReturnError(_failure);
            }
            else
            {
                // result runs only on success, so FindGames reads the room list after the lobby is
                // joined.
                task.Return(result != null ? result() : null);
            }
        }

        /// <summary>
        /// True while the condition is pending; a timeout counts as a failure.
        /// </summary>
        private bool Waiting(Func<bool> done, float deadline)
        {
            // An earlier failure ends every wait, including one that would otherwise time out.
            if (_failure != null || done())
            {
                return false;
            }
            if (Time.realtimeSinceStartup > deadline)
            {
                _failure = "The server did not answer";
                return false;
            }
            return true;
        }

        private bool ConnectServer()
        {
            // The version MultiplayerManager reconnects with, so both land among the same games.
            var version = Globals.Instance.gameVersionMultiplayer.ToString();
            return _region == CloudRegionCode.none
                ? PhotonNetwork.ConnectUsingSettings(version)
                : PhotonNetwork.ConnectToRegion(_region, version);
        }

        private IEnumerator RegisterAsync()
        {
            if (!PhotonNetwork.inRoom)
            {
                // The room is created with a null name; only after the task succeeds is the room
                // listed.
                var task = Join(() => PhotonNetwork.CreateRoom(null), () => PhotonNetwork.inRoom, "The game could not be created");
                yield return task;
                if (task.Error)
                {
                    Debug.LogWarning(task.Message);
                    yield break;
                }
            }
            SetListed(true);
        }

        /// <summary>
        /// Shows or hides the host's game in the lobby and opens or closes it to newcomers.
        /// </summary>
        private void SetListed(bool listed)
        {
            // Nothing happens unless this peer is the master client in a room.
            if (!PhotonNetwork.inRoom || !PhotonNetwork.isMasterClient)
            {
                return;
            }
            var room = PhotonNetwork.room;
            if (listed)
            {
                // maxPlayers is applied only when listing; unlisting leaves it as it was.
                room.maxPlayers = MaxPlayers;
            }
            room.open = listed;
            room.visible = listed;
        }

        private void Left(bool lostConnection)
        {
            // Several callbacks lead here, and _joined keeps the events to once per join and to
            // none when no room was joined.
            if (!_joined)
            {
                return;
            }
            _joined = false;
            new HostDisconnect { LostConnection = lostConnection }.Publish();
            new ClientDisconnected { IsSelf = true, ConnectionId = _joinedId }.Publish();
        }

        private static bool CanSend(object message)
        {
            // Anything that is not an IMessengerObject is logged and not sent, because PublishRPC
            // publishes every message it receives.
            if (message is IMessengerObject)
            {
                return true;
            }
            Debug.LogError("A network message must be an IMessengerObject: " + message);
            return false;
        }

        private static PhotonTargets ToTarget(NetworkTarget mode)
        {
            switch (mode)
            {
                case NetworkTarget.AllBuffered:
                    return PhotonTargets.AllBuffered;
                case NetworkTarget.Others:
                    return PhotonTargets.Others;
                case NetworkTarget.OthersBuffered:
                    return PhotonTargets.OthersBuffered;
                case NetworkTarget.Authority:
                    return PhotonTargets.MasterClient;
                default:
                    return PhotonTargets.All;
            }
        }

        private static HostGame ToHostGame(RoomInfo room)
        {
            // IsLobby reports whether the room is open, which StartGame and UnregisterGame turn
            // off.
            return new HostGame
            {
                HostData = room,
                HostName = room.name,
                PlayerCount = room.playerCount,
                PlayerMaximum = room.maxPlayers,
                IsLobby = room.open
            };
        }
        #endregion
    }
}
