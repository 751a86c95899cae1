/*
 * Holds one multiplayer player's name, id, team number and faction.
 */
using UnityEngine;

public struct MultiplayerPlayerItem {
    public string playerName;
    public int playerID;
    public int playerTeam;
    public FactionType playerFaction;
}
