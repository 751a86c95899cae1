using UnityEngine;
using Mvvm;
 
public class PlayerStats
{
    public int index; // this is used as a local reference in arrays to homemade prefabs that do not use PhotonView.

	public string playerId;    // this is internal and allows the player to move armada either on or off through the web service
	/// <summary>
	/// Stored as an int.
	/// </summary>
	public int connectionId;    // this is the ip address and port number from the connected device.

    public string playerName;

    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt    playerPrestigePoints     = 0;    // This is used in single player modes like Territory Control where the prestige is based on islands captured and enemy ships destroyed
    /// <summary>
    /// Compared with objectOwnerIndex to decide ownership.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt    playerTeam               = 0;   // used as an index to compare against ShipManager.objectOwnerIndex
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt    playerCampaignReconCount = 0;   // used to count the number of times a ship can move from an unreconned territory into a newly reconned territory.
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt    playerCampaignTotalPrestige = 0;

	public FactionType playerFaction;

    public OwnerType    playerType;

    public Color playerColor;

    // Indexed by campaign number
    // I believe this is being used as a log of the ships/territories a player has already sunk
    // in a given campaign.
    public int[]    playerCampaignShipsDestroyed;

    /// <summary>
    /// Left out of JSON serialization.
    /// </summary>
    [JsonExclude]
    public BetterList<PowerupManager>    playerPowerups;

    public BetterList<ObjectStats> playerShips;

    public bool playerInMission;
}

public class PlayerSyncStateDTO
{
 public int playerIndex;
 public int[] powerupIndexes;
}
