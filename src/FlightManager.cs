using UnityEngine;

/// <summary>
/// Carrier flight deck: tracks which mission is armed, its turn cooldown, and whether the parked
/// plane models are shown.
/// </summary>
public class FlightManager : ComponentManager {
	[HideInInspector]
	public OrderPackage myFlightOrder;
	public FlightStatus myFlightStatus;
	public GameObject airstrikePlanePrefab;
	public GameObject reconPlanePrefab;
	public FlightStats myFlightStats;
	public int turnsUntilAvailable;
	public GameObject planeModels;
	
	private AircraftManager airstrikeManager;
	private AircraftManager airReconManager;
	
	private void Start() {
		myFlightStatus = FlightStatus.Ready;
		myFlightStats = myComponentStats as FlightStats;
		turnsUntilAvailable = 0;
		
		// The menu and campaign map scenes have no aircraft managers to find, so the lookups are
		// skipped there.
		if(Application.loadedLevelName != "MainMenu" && Application.loadedLevelName != "CampaignMap") {
			airstrikeManager = GameObject.Find("AirstrikeManager").GetComponent<AircraftManager>();
			airReconManager = GameObject.Find("AirReconManager").GetComponent<AircraftManager>();
		}
	}
	
	private void FireTurret(OrderPackage order) {
		myFlightOrder = order;
		
		if(myFlightStatus == FlightStatus.OnAirstrikeMission) {
			// Set turn cooldown
			turnsUntilAvailable = 3;
			
			// Launch Airstrike via AirstrikeManager
			airstrikeManager.LaunchAirstrike(gameObject, myFlightStats, myFlightOrder);
		}
		else if(myFlightStatus == FlightStatus.OnDefendMission) {
			// Play Air Defense audio
			MasterAudio.PlaySound ("AirDefense");
			
			// Set turn cooldown
			turnsUntilAvailable = 1;
			
			// Defense Mission plane launches when enemy airstrike fired, so no point in calling AirstrikeManager unnecessarily
		}
		else if(myFlightStatus == FlightStatus.OnReconMission) {
			// Set turn cooldown
			turnsUntilAvailable = 3;
			
			// Set recon as target
			if (BattleManager.Instance.isLocalPlayersTurn) {
				// Recon targets the ground point under the camera offset, at height zero.
				BattleManager.Instance.TargetSet(new Vector3(CameraControlManager.Instance.cameraOffsetTransform.position.x, 0, CameraControlManager.Instance.cameraOffsetTransform.position.z));
			}
			
			// Launch Recon plane via AirReconManager
			airReconManager.LaunchRecon(gameObject, myFlightStats, myFlightOrder);
		}
		
		// Hide plane models
		planeModels.SetActive(false);
		
		// Send message to master object with SOC Network commands
		myTransform.root.SendMessage("FlightLaunched");
	}
	
	private void FlightAirstrike() {
		myFlightStatus = FlightStatus.OnAirstrikeMission;
	}
	
	private void FlightDefend() {
		// Play Air Defense audio
		MasterAudio.PlaySound ("AirDefense");
		
		myFlightStatus = FlightStatus.OnDefendMission;
		
		// Send message to flight launched to set SOC Network cooldown
		myTransform.root.SendMessage("FlightLaunched");
		// A defend mission launches nothing now, so the flight is ended in the same step; it stays
		// OnDefendMission until cancelled.
		myTransform.root.SendMessage("EndFlight");
	}
	
	private void FlightRecon() {
		myFlightStatus = FlightStatus.OnReconMission;
	}
	
	private void CancelFlight() {
		// A pending defend mission survives cancellation; only the cooldown is cleared.
		if(myFlightStatus != FlightStatus.OnDefendMission) {
			myFlightStatus = FlightStatus.Ready;
		}
		
		turnsUntilAvailable = 0;
	}
	
	private void ReceiveAngle(OrderPackage order) {
		HUDManager.Instance.AngleChanged(order.angle);
	}
	
	public override void EndTurnCleanup(bool endTurn) {
		// Each end of turn counts down one; a cooldown of 3 becomes available after three
		// cleanups, and the floor keeps it from going below zero.
		turnsUntilAvailable--;
		
		if(turnsUntilAvailable <= 0) {
			turnsUntilAvailable = 0;
			
			// Setting status to ready here breaks SOC Network airstrike defend availability
			if(myFlightStatus != FlightStatus.OnDefendMission) {
				myFlightStatus = FlightStatus.Ready;
			}
			
			// Plane models reappear only once the flight is Ready, so they stay hidden while a
			// defend mission is still armed.
			if(myFlightStatus == FlightStatus.Ready) {
				planeModels.SetActive(true);
			}
		}
	}
}
