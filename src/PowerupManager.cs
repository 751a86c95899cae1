/*
 * Represents a collectible powerup in the battle scene. A ship entering its trigger hands it to
 * BattleManager through PickupPowerup and hides it. Activate, ObjectSelected and UsePowerup are
 * then called to carry the effect through. Activate clears the selection and shows HUD controls or
 * a target prompt for the type. ObjectSelected records the target's object index in the current
 * order package. UsePowerup applies the effect: it launches aircraft through the two
 * AircraftManager references found in Awake, repairs, sabotages or upgrades the selected object,
 * or drops a minefield, and then reports back through PowerupUsed.
 */
using UnityEngine;

public class PowerupManager : MonoBehaviour
{
	public bool randomPowerup;
	public PowerupType myPowerupType;
	public GameObject minefieldPrefab;

	private AircraftManager airstrikeManager;
	private AircraftManager airReconManager;
	public int ownerID = -1;
	
	void Awake()
	{
		if(randomPowerup)
		{
			// Random.Range with int bounds excludes the upper bound, so with seven enum names, for
			// example, the result is 1 to 6 and the member at index 0 is never picked.
			myPowerupType = (PowerupType)Random.Range(1, System.Enum.GetNames(typeof(PowerupType)).Length);
		}
		
		// Both lookups are by scene object name. If either object is absent, GetComponent is
		// called on null and Awake throws, so both managers must exist before any powerup wakes.
		airstrikeManager = GameObject.Find("AirstrikeManager").GetComponent<AircraftManager>();
		airReconManager = GameObject.Find("AirReconManager").GetComponent<AircraftManager>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Online, only the client whose turn it is collects the pickup; in every other game type
		// any ship contact counts.
		if((SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline && Singleton<BattleManager>.Instance.isLocalPlayersTurn) || SingletonPersistent<Globals>.Instance.currentGameType != GameType.MultiPlayerOnline)
		{
			if(other.CompareTag("Ship"))
			{
				Singleton<BattleManager>.Instance.PickupPowerup(this);
				
				// The powerup is deactivated, not destroyed, so this component is still available
				// after PickupPowerup.
				gameObject.SetActive(false);
			}
		}
	}
	
	public void ReceiveAngle(OrderPackage order)
	{
		HUDManager.Instance.AngleChanged(order.angle);
	}
	
	public virtual void Activate()
	{
		// Clears the current selection in BattleManager, and in the HUD on the local player's
		// turn, before the type-specific controls are shown.
		ObjectSelectionPackage osp = new ObjectSelectionPackage();
		osp.isSelected = false;	
		
		Singleton<BattleManager>.Instance.ObjectSelected(osp);
		Singleton<BattleManager>.Instance.PowerupActivated(this);
		
		if(Singleton<BattleManager>.Instance.isLocalPlayersTurn)
		{
			HUDManager.Instance.ObjectSelected(osp);
		}
			
		switch(myPowerupType)
		{
			case PowerupType.Airstrike:
				HUDManager.Instance.FlightAirstrikeSelected();
		        break;
			
			case PowerupType.Recon:
				HUDManager.Instance.FlightReconSelected();
		        break;
			
			case PowerupType.Minefield:
				HUDManager.Instance.ShowPowerupControls(true, false);
		        break;
			
			// The three targeted types only prompt the local player here; the chosen target is
			// handled in ObjectSelected.
			case PowerupType.AdvancedRangekeeper:
				if(Singleton<BattleManager>.Instance.isLocalPlayersTurn)
				{
					HUDManager.Instance.ShowMessageWindow(true, "powerupTargetRangekeeper");
				}
		        break;
			
			case PowerupType.EmergencyRepairs:
				if(Singleton<BattleManager>.Instance.isLocalPlayersTurn)
				{
					HUDManager.Instance.ShowMessageWindow(true, "powerupTargetRepair");
				}
		        break;
			
			case PowerupType.Sabotage:
				if(Singleton<BattleManager>.Instance.isLocalPlayersTurn)
				{
					HUDManager.Instance.ShowMessageWindow(true, "powerupTargetSabotage");
				}
		        break;
		}
	}
	
	public virtual void UsePowerup(OrderPackage order)
	{
		switch(myPowerupType)
		{
			case PowerupType.Airstrike:
				FlightStats fsAir = SingletonPersistent<StatsManager>.Instance.CreateFlightStats(FlightClassType.Bomber);
				airstrikeManager.LaunchAirstrike(null, fsAir, order);
		        break;
			
			case PowerupType.EmergencyRepairs:
				// Repairs go to whatever BattleManager has selected. On the opponent's turn the
				// message names the repaired ship, so the local player sees what happened.
				if(Singleton<BattleManager>.Instance.currentSelectedObject != null)
				{
					if(!Singleton<BattleManager>.Instance.isLocalPlayersTurn)
					{
						string shipName = Singleton<BattleManager>.Instance.currentSelectedObject.GetComponent<ObjectManager>().myObjectStats.objectName;
						HUDManager.Instance.ShowMessageWindowText(true, Mvvm.LocalizationService.Instance.Get("powerupRepairsUsed") + " " + shipName);
					}
					
					// The heal amount comes from Globals, and the selected object needs a
					// ReceiveRepair receiver because SendMessage is called without
					// DontRequireReceiver.
					Singleton<BattleManager>.Instance.currentSelectedObject.SendMessage("ReceiveRepair", SingletonPersistent<Globals>.Instance.emergencyRepairsHPValue);
					MasterAudio.PlaySound("RepairShip");
					
					ObjectSelectionPackage osp = new ObjectSelectionPackage();
					osp.isSelected = false;	
					
					Singleton<BattleManager>.Instance.ObjectSelected(osp);
				}
				else
				{
					Debug.LogWarning("Error, no object selected to repair with powerup");
				}
		        break;
			
			case PowerupType.Minefield:
				// Only the local player's own minefields add to the achievement total; the other
				// side gets a message naming the current player instead.
				if(Singleton<BattleManager>.Instance.isLocalPlayersTurn)
				{
					SingletonPersistent<AchievementManager>.Instance.MinefieldsUsedAllTime += 1;
				}
				else
				{
					string playerName = SingletonPersistent<Globals>.Instance.playerList[Singleton<BattleManager>.Instance.currentPlayerIndex].playerName;
					HUDManager.Instance.ShowMessageWindowText(true, playerName + " " + Mvvm.LocalizationService.Instance.Get("powerupMinefieldUsed"));
				}
				
				MasterAudio.PlaySound("Minefield");
				// The minefield is placed at the current order package's post-angle target, not at
				// this powerup's position.
				Instantiate(minefieldPrefab, Singleton<BattleManager>.Instance.currentOrderPackage.postAngleTargetPosition, Quaternion.identity);
		        break;
			
			case PowerupType.Sabotage:
				if(Singleton<BattleManager>.Instance.currentSelectedObject != null)
				{
					if(!Singleton<BattleManager>.Instance.isLocalPlayersTurn)
					{
						string shipName = Singleton<BattleManager>.Instance.currentSelectedObject.GetComponent<ObjectManager>().myObjectStats.objectName;
						HUDManager.Instance.ShowMessageWindowText(true, shipName + " " + Mvvm.LocalizationService.Instance.Get("mShipSabotaged"));
					}
					
					Singleton<BattleManager>.Instance.currentSelectedObject.SendMessage("ReceiveSabotage");
					MasterAudio.PlaySound("Sabotage");
				}
				else
				{
					Debug.LogWarning("Error, no object selected to sabotage");
				}
		        break;
			
			case PowerupType.AdvancedRangekeeper:
				if(Singleton<BattleManager>.Instance.currentSelectedObject != null)
				{
					Singleton<BattleManager>.Instance.currentSelectedObject.SendMessage("AddAdvancedRangefinder");
				}
				else
				{
					Debug.LogWarning("Error, no object selected to use rangekeeper on");
				}
				
				// The selection is cleared whether or not a target was found.
				ObjectSelectionPackage clearOsp = new ObjectSelectionPackage();
				clearOsp.isSelected = false;	
					
				Singleton<BattleManager>.Instance.ObjectSelected(clearOsp);
		        break;
			
			case PowerupType.Recon:
				FlightStats fsRecon = SingletonPersistent<StatsManager>.Instance.CreateFlightStats(FlightClassType.Seaplane);
				airReconManager.LaunchRecon(null, fsRecon, order);
		        break;
		}
		
		// This is reached after every case, including those that only logged a warning and any
		// type not listed in the switch.
		Singleton<BattleManager>.Instance.PowerupUsed(this);
	}
	
	public virtual void ObjectSelected(ObjectSelectionPackage package)
	{
		// The target index is stored before the package is checked, so
		// currentSelectedObjectManager must already be set when this is called.
		Singleton<BattleManager>.Instance.currentOrderPackage.powerupTargetIndex = Singleton<BattleManager>.Instance.currentSelectedObjectManager.myObjectStats.objectIndex;
		
		switch(myPowerupType)
		{
			case PowerupType.Sabotage:
			case PowerupType.AdvancedRangekeeper:
			case PowerupType.EmergencyRepairs:
				// The powerup controls are shown only when a real object was selected; a
				// deselection hides them again.
				if(package.isSelected && package.selectedObject != null)
				{
					HUDManager.Instance.ShowPowerupControls(false, false);
				}
				else
				{
					HUDManager.Instance.HidePowerupControls();
				}
		        break;
		}
	}
}

/// <summary>
/// Holds a flat copy of a powerup's type, position and owner, with the enum stored as its integer
/// value.
/// </summary>
public class PowerupDTO
{
	public int PowerupType;
	public Vector3 Position;
	public int OwnerID;
	
	public static PowerupDTO Create(GameObject obj)
	{
		var manager = obj.GetComponent<PowerupManager>();
        return new PowerupDTO
        {
            PowerupType = (int)manager.myPowerupType,
            Position = obj.transform.position,
			OwnerID = manager.ownerID,
        };
	}
}

public class PowerupSyncStateDTO
{
	public int powerupIndex;
	public int ownerID;
}
