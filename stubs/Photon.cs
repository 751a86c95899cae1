// Stand-in for Photon Unity Networking (classic): an offline local room.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public enum DisconnectCause
{
}

public static class PhotonNetwork
{
    public static bool connected { get; }
    public static bool connectedAndReady { get; }
    public static bool inRoom { get; }
    public static bool isMasterClient { get; }
    public static bool autoJoinLobby { get; set; }
    public static PhotonPlayer player { get; }
    public static Room room { get; }
    public static bool ConnectUsingSettings(string gameVersion) { throw new NotImplementedException(); }
    public static bool JoinRoom(string roomName) { throw new NotImplementedException(); }
}

public class PhotonPlayer
{
}

public enum PhotonTargets
{
    All,
    Others,
}

public class PhotonView : MonoBehaviour
{
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) { }
}

public class Room : RoomInfo
{
    public bool open { get; set; }
}

public class RoomInfo
{
    public string name { get; }
}

