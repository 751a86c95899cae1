/*
 * Holds one territory's map data: its name, index, owner, prestige and AI importance, neighbour
 * list, terrain, base and recon flags, and starting ground forces and ships.
 */
using UnityEngine;

public class TerritoryStats
{
    public string territoryName;
    public int territoryIndex;
    public int territoryOwnerIndex;
    public int territoryPrestigeValue;
    public int aiSpecialImportanceValue;
    public int[] territoryNeighbors;
    public string territoryTerrainName;
    public bool territoryHasBase;
    public bool territoryHasBeenReconed;
    public ObjectType[] territoryStartingGroundForces;
    public ShipClassType[,] territoryStartingShips;
}

