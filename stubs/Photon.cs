// Stand-in for Photon Unity Networking (classic): an offline game server. Connecting and joining
// make one local room with the local player as master client; RPCs to All run locally, to Others
// reach nobody. Callbacks (OnJoinedRoom...) are sent at once to every active MonoBehaviour. What
// the client sends in a room is kept in PhotonNetwork.sentRPCs, as no server takes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum DisconnectCause
{
}

public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    none = 4
}

public static class PhotonNetwork
{
    private static readonly PhotonPlayer localPlayer = new PhotonPlayer();
    private static bool isConnected;
    private static bool isInLobby;
    private static Room currentRoom;
    private static readonly List<SentRPC> sent = new List<SentRPC>();

    public static bool connected
    {
        get { return isConnected; }
    }

    /// <summary>
    /// The local server answers at once, so a connection is ready as soon as it is made.
    /// </summary>
    public static bool connectedAndReady
    {
        get { return isConnected; }
    }

    public static bool insideLobby
    {
        get { return isInLobby; }
    }

    public static bool inRoom
    {
        get { return currentRoom != null; }
    }

    public static bool isMasterClient
    {
        get { return currentRoom != null; }
    }

    public static bool autoJoinLobby { get; set; } = true;

    /// <summary>
    /// Pauses the dispatch of incoming events. Offline nothing comes in, and RPCs to the local
    /// player run at once as in PUN, so this is only kept.
    /// </summary>
    public static bool isMessageQueueRunning { get; set; } = true;

    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    public static PhotonPlayer masterClient
    {
        get { return currentRoom != null ? localPlayer : null; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return currentRoom != null ? new[] { localPlayer } : new PhotonPlayer[0]; }
    }

    public static Room room
    {
        get { return currentRoom; }
    }

    /// <summary>
    /// The RPCs this client has sent in rooms, oldest first, whoever they reached.
    /// </summary>
    public static IList<SentRPC> sentRPCs
    {
        get { return sent.AsReadOnly(); }
    }

    internal static void Record(SentRPC rpc)
    {
        sent.Add(rpc);
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        return Connect();
    }

    /// <summary>
    /// Every region is the same local server.
    /// </summary>
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        return Connect();
    }

    public static bool JoinLobby()
    {
        if (!isConnected || currentRoom != null)
        {
            Debug.LogError("JoinLobby: not connected to the master server.");
            return false;
        }
        if (!isInLobby)
        {
            isInLobby = true;
            SendMonoMessage("OnJoinedLobby");
        }
        return true;
    }

    /// <summary>
    /// The rooms listed in the lobby: offline no other player opens one.
    /// </summary>
    public static RoomInfo[] GetRoomList()
    {
        return new RoomInfo[0];
    }

    public static bool CreateRoom(string roomName)
    {
        return EnterRoom(roomName ?? Guid.NewGuid().ToString(), "CreateRoom");
    }

    /// <summary>
    /// Offline there is no other room to join, so the named room is made.
    /// </summary>
    public static bool JoinRoom(string roomName)
    {
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinRoom failed. A roomname is required.");
            return false;
        }
        return EnterRoom(roomName, "JoinRoom");
    }

    public static bool JoinRandomRoom()
    {
        return EnterRoom(Guid.NewGuid().ToString(), "JoinRandomRoom");
    }

    public static bool LeaveRoom()
    {
        if (currentRoom == null)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() called while not in a room.");
            return false;
        }
        ExitRoom();
        EnterMaster();
        return true;
    }

    public static void Disconnect()
    {
        if (!isConnected)
        {
            return;
        }
        if (currentRoom != null)
        {
            ExitRoom();
        }
        isConnected = false;
        isInLobby = false;
        SendMonoMessage("OnDisconnectedFromPhoton");
    }

    /// <summary>
    /// Offline no RPC comes from another level, so there is nothing for the prefix to filter.
    /// </summary>
    public static void SetLevelPrefix(short prefix)
    {
    }

    /// <summary>
    /// Offline nobody joins later, so no buffered RPC is ever replayed and none is kept.
    /// </summary>
    public static void RemoveRPCs(PhotonPlayer targetPlayer)
    {
    }

    /// <summary>
    /// Back to a state before any connection, for a fresh engine state.
    /// </summary>
    internal static void Reset()
    {
        isConnected = false;
        isInLobby = false;
        currentRoom = null;
        localPlayer.ID = -1;
        autoJoinLobby = true;
        isMessageQueueRunning = true;
        sent.Clear();
    }

    private static bool Connect()
    {
        if (isConnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'.");
            return false;
        }
        isConnected = true;
        SendMonoMessage("OnConnectedToPhoton");
        EnterMaster();
        return true;
    }

    private static void EnterMaster()
    {
        if (autoJoinLobby)
        {
            isInLobby = true;
            SendMonoMessage("OnJoinedLobby");
        }
        else
        {
            SendMonoMessage("OnConnectedToMaster");
        }
    }

    private static bool EnterRoom(string roomName, string operation)
    {
        if (!isConnected || currentRoom != null)
        {
            Debug.LogError(operation + " failed. Client is not on the master server.");
            return false;
        }
        isInLobby = false;
        currentRoom = new Room(roomName);
        localPlayer.ID = 1;
        SendMonoMessage("OnJoinedRoom");
        return true;
    }

    private static void ExitRoom()
    {
        currentRoom = null;
        localPlayer.ID = -1;
        SendMonoMessage("OnLeftRoom");
    }

    private static void SendMonoMessage(string methodName, object value = null)
    {
        IEnumerable<GameObject> targets = UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour))
            .Cast<MonoBehaviour>()
            .Select(o => o.gameObject)
            .Distinct()
            .ToList();
        foreach (GameObject go in targets)
        {
            Messages.Send(go, methodName, value);
        }
    }
}

public class PhotonPlayer
{
    /// <summary>
    /// The actor number in the room, -1 outside one.
    /// </summary>
    public int ID { get; internal set; } = -1;
}

/// <summary>
/// An RPC as it left this client: to a target group, or to one player (target is then null).
/// </summary>
public class SentRPC
{
    public string methodName;
    public PhotonTargets? target;
    public PhotonPlayer targetPlayer;
    public object[] parameters;
}

public enum PhotonTargets
{
    All = 0,
    Others = 1,
    MasterClient = 2,
    AllBuffered = 3,
    OthersBuffered = 4
}

public class PhotonView : MonoBehaviour
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!CanSend(methodName))
        {
            return;
        }
        PhotonNetwork.Record(new SentRPC { methodName = methodName, target = target, parameters = parameters ?? new object[0] });
        // The local player is the room's only player and its master client.
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.MasterClient)
        {
            Execute(methodName, parameters ?? new object[0]);
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!CanSend(methodName))
        {
            return;
        }
        PhotonNetwork.Record(new SentRPC { methodName = methodName, targetPlayer = targetPlayer, parameters = parameters ?? new object[0] });
        if (targetPlayer == PhotonNetwork.player)
        {
            Execute(methodName, parameters ?? new object[0]);
        }
    }

    private static bool CanSend(string methodName)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs the [RPC] method of that name, public or not, on each script of this object.
    /// </summary>
    private void Execute(string methodName, object[] parameters)
    {
        bool found = false;
        foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
        {
            MethodInfo method = FindRpc(behaviour.GetType(), methodName, parameters);
            if (method == null || !behaviour)
            {
                continue;
            }
            found = true;
            PlayerLoop.Call(behaviour, method, parameters);
        }
        if (!found)
        {
            Debug.LogError("PhotonView on " + gameObject.name + " has no method \"" + methodName + "\" marked with the [RPC] property that takes " + parameters.Length + " argument(s)!");
        }
    }

    private static MethodInfo FindRpc(Type type, string methodName, object[] parameters)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(flags))
            {
                if (method.Name == methodName && method.IsDefined(typeof(UnityEngine.RPC), true) && Accepts(method.GetParameters(), parameters))
                {
                    return method;
                }
            }
        }
        return null;
    }

    private static bool Accepts(ParameterInfo[] declared, object[] parameters)
    {
        if (declared.Length != parameters.Length)
        {
            return false;
        }
        for (int i = 0; i < declared.Length; i++)
        {
            Type type = declared[i].ParameterType;
            if (parameters[i] == null ? type.IsValueType : !type.IsInstanceOfType(parameters[i]))
            {
                return false;
            }
        }
        return true;
    }
}

public class Room : RoomInfo
{
    internal Room(string roomName)
    {
        nameField = roomName;
        playerCountField = 1;
        openField = true;
        visibleField = true;
    }

    public new bool open
    {
        get { return openField; }
        set { openField = value; }
    }

    public new bool visible
    {
        get { return visibleField; }
        set { visibleField = value; }
    }

    /// <summary>
    /// 0 means no limit.
    /// </summary>
    public new int maxPlayers
    {
        get { return maxPlayersField; }
        set { maxPlayersField = value; }
    }
}

public class RoomInfo
{
    protected string nameField;
    protected int playerCountField;
    protected int maxPlayersField;
    protected bool openField;
    protected bool visibleField;

    public string name
    {
        get { return nameField; }
    }

    public int playerCount
    {
        get { return playerCountField; }
    }

    public int maxPlayers
    {
        get { return maxPlayersField; }
    }

    public bool open
    {
        get { return openField; }
    }

    public bool visible
    {
        get { return visibleField; }
    }
}
