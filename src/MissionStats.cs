/*
 * Serializable mission setup data: mission and multiplayer type, mission and campaign numbers,
 * per-player faction and team arrays, terrain and position marker choices, and a list of
 * objectives, each holding completion, optional flag, level, event trigger name and trigger
 * amount.
 */
using System;
using Mvvm;

[System.Serializable]
public class MissionStats
{
    public MissionType missionType;

    public MissionMultiplayerType 	multiplayerType;

    public int missionNumber;
    public int campaignNumber;

    public FactionType[]    playerFactions;
    public int[]            teams;
    
    public bool hasPowerups;

    public bool    randomTerrain;
    public string    terrainName;

    public bool    randomPositions;
    public string    positionMarkersName;

    public string[]    positionMarkersForPlayer;
    public bool[]    usePositionMarkerShipsForPlayer;

    public System.Collections.Generic.List<ObjectiveStats>    objectives;
}

[System.Serializable]
public class ObjectiveStats
{
    public bool objectiveCompleted;

    public bool    objectiveOptional;
    public int    objectiveLevel;

    public string    objectiveEventTrigger;

    public int    eventTriggerAmount;

    public ObjectiveType objectiveType;
}
