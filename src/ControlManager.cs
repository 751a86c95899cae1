using Foundation;
using UnityEngine;

/// <summary>
/// Replays the online opponent's input, which MultiplayerManager receives, through the
/// BattleManager members the opponent's own buttons called; BattleManager skips the local HUD and
/// the sends on the opponent's turn.
/// </summary>
public class ControlManager : MonoBehaviour
{
    public static ControlManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>The opponent selected a unit, by its index in objectsInMission.</summary>
    public void ReceiveMultiplayerSelection(int selectedObjectIndex)
    {
        BattleManager battle = BattleManager.Instance;
        if (selectedObjectIndex < 0 || selectedObjectIndex >= battle.objectsInMission.Count || battle.objectsInMission[selectedObjectIndex] == null)
            return;
        if (battle.currentSelectedObject != null)
            battle.currentSelectedObject.SendMessage("ObjectSelected", false, SendMessageOptions.DontRequireReceiver);
        battle.objectsInMission[selectedObjectIndex].SendMessage("ObjectSelected", true, SendMessageOptions.DontRequireReceiver);
    }

    public void ReceiveMultiplayerTurretSelection(int turretIndex)
    {
        BattleManager.Instance.TurretSelected(turretIndex);
    }

    /// <summary>The opponent launched from the unit whose turn it is, which was selected for it.</summary>
    public void ReceiveMultiplayerFlightSelection(int flightIndex)
    {
        BattleManager battle = BattleManager.Instance;
        if (battle.currentSelectedObject != battle.currentTurnObject)
            ReceiveMultiplayerSelection(battle.objectsInMission.IndexOf(battle.currentTurnObject));
        battle.FlightSelected(flightIndex);
    }

    /// <summary>
    /// The opponent engaged the order MultiplayerManager has put in currentOrderPackage. A repair,
    /// sabotage or rangekeeper acts on the unit the opponent chose for it.
    /// </summary>
    public void ReceiveMultiplayerOrder()
    {
        BattleManager battle = BattleManager.Instance;
        PowerupManager powerup = battle.currentSelectedPowerup;
        if (battle.currentOrderPackage.orderMode == ObjectModeType.Powerup && powerup != null &&
            (powerup.myPowerupType == PowerupType.EmergencyRepairs || powerup.myPowerupType == PowerupType.Sabotage || powerup.myPowerupType == PowerupType.AdvancedRangekeeper))
            ReceiveMultiplayerSelection(battle.currentOrderPackage.powerupTargetIndex);
        battle.Engage();
    }

    public void ReceiveMultiplayerFlightDefend()
    {
        BattleManager.Instance.AirDefenseSelected();
    }

    public void ReceiveMultiplayerFlightAirstrike()
    {
        BattleManager.Instance.AirStrikeSelected();
    }

    public void ReceiveMultiplayerFlightRecon()
    {
        BattleManager.Instance.AirReconSelected();
    }

    /// <summary>
    /// The host's powerups, in its powerupsList order: the captains' perks held by their owners,
    /// the rest on the map where the host placed them.
    /// </summary>
    public void ReceiveMultiplayerPowerupSetup(PowerupDTO[] powerups)
    {
        GameObject prefab = GetComponent<LevelSetupManager>().powerupPrefab;
        foreach (PowerupDTO dto in powerups)
        {
            GameObject powerup = (GameObject)Instantiate(prefab, dto.Position, Quaternion.identity);
            PowerupManager manager = powerup.GetComponent<PowerupManager>();
            manager.myPowerupType = (PowerupType)dto.PowerupType;
            manager.ownerID = dto.OwnerID;
            if (dto.OwnerID >= 0)
            {
                SingletonPersistent<Globals>.Instance.playerList[dto.OwnerID].playerPowerups.Add(manager);
                powerup.SetActive(false);
            }
            BattleManager.Instance.powerupsList.Add(powerup);
        }
    }
}
