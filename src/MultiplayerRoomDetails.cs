/*
 * Holds a room's name, its current and maximum player counts, and its map name.
 */
using UnityEngine;

public struct MultiplayerRoomDetails {
    public string roomName;
    public int currentPlayerCount;
    public int maxPlayerCount;
    public string mapName;
}
