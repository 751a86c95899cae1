/*
 * Runs a turn-based naval battle. It keeps the mission's object lists, whose turn it is and the
 * order being built, and turns HUD input into that order before forwarding it by SendMessage to
 * the acting ship, turret, flight or powerup. A typical turn goes from selecting an object,
 * through MoveMode, FireMode, TurretSelected, FlightSelected or PowerupSelected, then SendAngle
 * and the power calls, to Engage, and finally EndTurn. EndTurn picks the next unit by captain
 * experience or the next player, shows the turn window and schedules StartTurn, which starts the
 * multiplayer timer that Update watches. In online games most actions run only on the local
 * player's turn and are sent through the multiplayer instance. CheckForBattleEnd, the turn limit
 * in EndTurn and QuitMission all finish through EndBattle once gameOver is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Mvvm;
using Foundation;
using CodeStage.AntiCheat.ObscuredTypes;

public class BattleManager : Singleton<BattleManager>
{	
	public delegate void StatsModeEventHandler(bool statsModeIsActive);
	/// <summary>
	/// Raised by StatsMode with the new state before the order mode changes.
	/// </summary>
	public static event StatsModeEventHandler statsModeSelected;
	public delegate void ToggleObjectHUDEventHandler(bool showObjectHUD);
	/// <summary>
	/// Raised with false when entering move or fire aiming, and with true when Engage, CancelOrder
	/// or FlightSelected hand control back.
	/// </summary>
	public static event ToggleObjectHUDEventHandler toggleObjectHUD;
	public delegate void EndTurnEventHandler(bool endTurn);
	/// <summary>
	/// Raised with true by EndTurn each time no unit is left to act and a new round begins, before
	/// the turn counter advances.
	/// </summary>
	public static event EndTurnEventHandler endTurnActivated;
	public delegate void TeamChangedHandler();
	/// <summary>
	/// Raised by EndTurn in one-ship-per-turn play when the next unit belongs to a different team
	/// than the previous one.
	/// </summary>
	public static event TeamChangedHandler currentTeamChanged;
	
	public bool gameOver = false;
	
	/// <summary>
	/// Counts completed rounds from 0; the turn window shows it plus one, and reaching
	/// battleTurnLimit ends the battle.
	/// </summary>
	public ObscuredInt currentTurnNumber = 0;
	/// <summary>
	/// Index into the Globals playerList for the side acting now; set by FindNextObject or by the
	/// player rotation in EndTurn.
	/// </summary>
	public ObscuredInt currentPlayerIndex = 0;
	/// <summary>
	/// Upper bound on captain experience for the next unit search; EndTurn sets it to the chosen
	/// captain's experience, and back to 1000 at each new round.
	/// </summary>
	public ObscuredInt currentExperienceLevel;
	public FactionType currentFaction;
	public int currentTeamIndex = 0;
	/// <summary>
	/// Decides whether this client acts on HUD input, sends network messages and ends the turn on
	/// timeout; recomputed by SetLocalPlayerTurn.
	/// </summary>
	public bool isLocalPlayersTurn = true;
	
	public GameObject currentTurnObject; //object with its turn
	public GameObject currentSelectedObject; //object last selected
	public ObjectManager currentSelectedObjectManager; //object manager of the ship currently selected
	
	public float currentObjectAvailableArc = 360f; //the arc the current selected object lets a turret rotate through (used to constrain turret movements for ai)
	public float currentObjectDefaultRotation = 0f; //the starting position that the auto-rotation constraint is based off of
	
	public GameObject currentSelectedTurret; //turret currently selected (Battle hud order), if available
	public Transform placeholderTarget; //place to store the target's position for multiplayer purpose
	public Transform powerupTargetTracker; //GameObject that mimicks the target for powerups
	public PowerupManager currentSelectedPowerup; //powerup currently selected (Battle hud order), if active
	
	
	public bool hostileActionTaken = false;
	public bool lastTargetDestroyed = false;
	
	public bool currentObjectHasAdvancedRangefinder = false;
	
	/// <summary>
	/// True from EndTurn until StartTurn runs; Update does not count turn time while it is set.
	/// </summary>
	public bool waitingForTurnToStart = true;
	/// <summary>
	/// While true the multiplayer timer neither advances nor ends the turn.
	/// </summary>
	public bool waitingForAnimationToComplete = false;
	
	/// <summary>
	/// Order being built for the current turn; its orderMode decides where angle, power and engage
	/// calls are routed.
	/// </summary>
	public OrderPackage currentOrderPackage;
	/// <summary>
	/// Copy of the last engaged fire order, used by LastAngle, LastPower and TurretSelected to
	/// reapply earlier aim.
	/// </summary>
	public OrderPackage lastOrderPackage;
	
	public ConfirmationTypes currentConfirmationType;
	
	/// <summary>
	/// Seconds elapsed in the current turn; reset to zero by StartTurn.
	/// </summary>
	public float multiplayerTimer = 0f;
	
	public List<GameObject> objectsInMission = null; //all objects created in this mission
	public BetterList<GameObject> shipsInMission = null; //all ships created in this mission
	public BetterList<ObjectManager> objectManagersInMission = null; //all ship managers created in this mission
	public Dictionary<int, BetterList<GameObject>> shipsInMissionByPlayer = null; //all ships created in this mission sorted by owner index
	/// <summary>
	/// Read by FindNextObject at the same index as objectsInMission, as the experience value of the
	/// object at that index.
	/// </summary>
	public List<int> objectsInMissionByExperience = null; //keeps track of experience order of objects
	
	public List<GameObject> componentsInMission = null; //all turrets and flights
	
	
	public List<GameObject> powerupsList = null; //powerup gameobjects placed in the initial setup
	
	/// <summary>
	/// Counts per event key, compared by CheckEventKeys against each objective's
	/// eventTriggerAmount.
	/// </summary>
	public Dictionary<string,int> missionEventKeys = null; //keeps track of mission event keys
	
	/// <summary>
	/// Together with sameObjectSelectionCounter, tracks repeated selection of one object for
	/// PlaySelectionAudio.
	/// </summary>
	private GameObject lastSelectedObject = null;
	private int sameObjectSelectionCounter = 0;
	
	/// <summary>
	/// For each player index, an index into objectsInMission that EndTurn uses to pick where the
	/// camera goes when that player's turn begins.
	/// </summary>
	public int[] lastSelectedObjectByPlayer;
	/// <summary>
	/// Indexed by player index; decides the turn-limit winner in EndTurn and is added to profiles
	/// or campaign totals in EndBattle.
	/// </summary>
	public ObscuredInt[] prestigePointsEarnedByPlayer;
	/// <summary>
	/// Indexed by player index; a zero for the winning player allows the no-damage achievement
	/// check in EndBattle.
	/// </summary>
	public int[] damageTakenByPlayer;
	
	/// <summary>
	/// Protected, so other classes cannot construct it with new.
	/// </summary>
	protected BattleManager()
	{
	}
	
	/// <summary>
	/// Creates every mission collection empty and resets the turn flags, so each battle starts with
	/// no objects and waits for its first turn to start.
	/// </summary>
	void Awake()
	{	
		objectsInMission = new List<GameObject>();
		shipsInMission = new BetterList<GameObject>();
		objectManagersInMission = new BetterList<ObjectManager>();
		objectsInMissionByExperience = new List<int>();
		shipsInMissionByPlayer =  new Dictionary<int, BetterList<GameObject>>();
		
		componentsInMission = new List<GameObject>();
		
		powerupsList = new List<GameObject>();
		
		missionEventKeys = new Dictionary<string,int>();

		gameOver = false;
		
		currentObjectHasAdvancedRangefinder = false;
		
		waitingForTurnToStart = true;
		waitingForAnimationToComplete = false;
		
		currentOrderPackage = new OrderPackage();
		currentOrderPackage.angle = 0f;
		currentOrderPackage.power = 0f;
		currentOrderPackage.orderMode = ObjectModeType.Deselected;
		currentOrderPackage.salvoFire = false;
		currentOrderPackage.targetPosition = Vector3.zero;
		currentOrderPackage.postAngleTargetPosition = Vector3.zero;
		currentOrderPackage.placeholderTargetPosition = Vector3.zero;
		// One offset per possible shell; Engage fills every slot whatever the selected turret's
		// own shell count.
		currentOrderPackage.shellOffsets = new ObscuredVector2[(int)SingletonPersistent<Globals>.Instance.maxTurretShellCount];
		currentOrderPackage.depth = SubmergedStatusType.Surfaced;
		
		// Only angle, power and the offset array are set here, because Engage overwrites
		// lastOrderPackage as a whole on each fire order.
		lastOrderPackage = new OrderPackage();
		lastOrderPackage.angle = 0f;
		lastOrderPackage.power = 0f;
		lastOrderPackage.shellOffsets = new ObscuredVector2[(int)SingletonPersistent<Globals>.Instance.maxTurretShellCount];
	}
	
	
	void Start()
	{			
		hostileActionTaken = false;
		lastTargetDestroyed = false;
	}
	
	
	/// <summary>
	/// Counts turn time only while the battle runs, the turn has started and a nonzero
	/// multiplayerTimerLimit is set, and only in hotseat or online games.
	/// </summary>
	void Update()
	{
		//keep track of time for turns in multiplayer games
		if (!gameOver && !waitingForTurnToStart && (float)SingletonPersistent<Globals>.Instance.multiplayerTimerLimit != 0f){
			if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerHotseat || SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
				// An online connection error freezes the timer entirely until it clears.
				if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline && SingletonPersistent<Globals>.Instance.MultiplayerInstance.ConnectionError == true){
					return;
				}
					
				if (!waitingForAnimationToComplete){
					multiplayerTimer = multiplayerTimer + Time.deltaTime;
				}
	
				// Only the local side ends a turn on timeout; online, the other client is told
				// through SendEndTurn inside EndTurn.
				if (!waitingForAnimationToComplete && multiplayerTimer >= (float)SingletonPersistent<Globals>.Instance.multiplayerTimerLimit && isLocalPlayersTurn){
					EndTurn();
				}
			}
		}
	}


	void OnEnable()
	{
		// Registers the mission event listener and the debug console commands; OnDisable removes
		// them by the same names, so a new command must be added to both lists.
		UnifyMessenger.Messenger.AddListener("check_event_keys", CheckEventKeys);
		Simple.SimpleConsole.AddDebugCommand("ship.edit", "Lets a ship move again: ship.edit <index>", ConsoleEditShip);
		Simple.SimpleConsole.AddDebugCommand("ship.sink", "Sinks a ship: ship.sink <index>", ConsoleSinkShip);
		Simple.SimpleConsole.AddDebugCommand("fleet.sink", "Sinks a player's fleet: fleet.sink <player index>", ConsoleSinkFleet);
		Simple.SimpleConsole.AddDebugCommand("ship.index", "Adds each unit's index to its name label", ConsoleShowIndex);
		Simple.SimpleConsole.AddDebugCommand("achievements.reset", "Resets the achievements", ConsoleResetAchievements);
	}


	void OnDisable()
	{
		UnifyMessenger.Messenger.RemoveListener("check_event_keys", CheckEventKeys);
		foreach (string command in new string[] { "ship.edit", "ship.sink", "fleet.sink", "ship.index", "achievements.reset" }){
			Simple.SimpleConsole.RemoveCommand(command);
		}
	}


	/// <summary>
	/// Marks an objective completed once its event key count reaches eventTriggerAmount, for
	/// example a count of 3 against an amount of 3. It also counts the objectives that are done,
	/// newly done, or optional with no key recorded yet.
	/// </summary>
	void CheckEventKeys()
	{
		int minimumConditionAmount = 0;
		for (int i = 0; i < SingletonPersistent<Globals>.Instance.currentMission.objectives.Count; i++){
			if (!SingletonPersistent<Globals>.Instance.currentMission.objectives[i].objectiveCompleted){
				if (missionEventKeys.ContainsKey(SingletonPersistent<Globals>.Instance.currentMission.objectives[i].objectiveEventTrigger)){
					if (missionEventKeys[SingletonPersistent<Globals>.Instance.currentMission.objectives[i].objectiveEventTrigger] >= SingletonPersistent<Globals>.Instance.currentMission.objectives[i].eventTriggerAmount){
						SingletonPersistent<Globals>.Instance.currentMission.objectives[i].objectiveCompleted = true;
						minimumConditionAmount++;
					}
				}else if (SingletonPersistent<Globals>.Instance.currentMission.objectives[i].objectiveOptional){
					minimumConditionAmount++;
				}
			}else{
				minimumConditionAmount++;
			}
		}

		if (minimumConditionAmount >= SingletonPersistent<Globals>.Instance.currentMission.objectives.Count){
		}
	}


	/// <summary>
	/// Console commands take an index into objectsInMission; an index past the end or a null entry
	/// is ignored and the same reply string is returned.
	/// </summary>
	string ConsoleEditShip(Simple.SimpleContainer args)
	{
		int shipIndex = args.getAtIndex(0).iData;
		
		if (shipIndex < objectsInMission.Count && objectsInMission[shipIndex] != null){
			ObjectManager manager = objectsInMission[shipIndex].GetComponent<ObjectManager>();
			if (manager != null){
				// Clearing objectHasMoved lets the ship take its move again this turn.
				manager.objectHasMoved = false;
			}
		}
		return "Edited";
	}


	string ConsoleSinkShip(Simple.SimpleContainer args)
	{		
		int shipIndex = args.getAtIndex(0).iData;

		if (shipIndex < objectsInMission.Count && objectsInMission[shipIndex] != null){
			ObjectManager manager = objectsInMission[shipIndex].GetComponent<ObjectManager>();
			// HP is zeroed before CheckForDeath so that check finds no hull left.
			manager.myObjectStats.objectCurrentHullHP = 0;
			manager.CheckForDeath();
		}
		return "Sunk";
	}
	
	
	/// <summary>
	/// Sinks every ship of the given player index that is still in battle; destroyed or departed
	/// ships are skipped, so CheckForDeath is not run on them again.
	/// </summary>
	string ConsoleSinkFleet(Simple.SimpleContainer args)
	{		
		int playerIndex = args.getAtIndex(0).iData;
		
		for (int i = 0; i < objectManagersInMission.size; i++){
			if (objectManagersInMission[i] != null){
				if (objectManagersInMission[i].myObjectStatus != ObjectStatusType.Destroyed && objectManagersInMission[i].myObjectStatus != ObjectStatusType.LeftBattle){
					if (objectManagersInMission[i].myObjectStats.objectOwnerIndex == playerIndex){
						objectManagersInMission[i].myObjectStats.objectCurrentHullHP = 0;
						objectManagersInMission[i].CheckForDeath();
					}
				}
			}
		}
		return "Sunk";
	}
	
	
	string ConsoleShowIndex(Simple.SimpleContainer args)
	{		
		foreach(GameObject objectInMission in objectsInMission){
			if (objectInMission != null){
				// DontRequireReceiver lets objects without a DebugShowIndex handler pass without
				// error.
				objectInMission.SendMessage("DebugShowIndex", SendMessageOptions.DontRequireReceiver);
			}
		}
		return "added index";
	}


	string ConsoleResetAchievements(Simple.SimpleContainer args)
	{		
		SingletonPersistent<AchievementManager>.Instance.ResetAchievements();
		return "reset";
	}
	
	
	/// <summary>
	/// Returns the yaw from source to targetPosition in degrees, relative to the root object's
	/// heading and kept in 0 to 360. For example, a world yaw of 30 with a root heading of 90 gives
	/// -60, which is returned as 300.
	/// </summary>
	float FindAngleToTarget(Transform source, Vector3 targetPosition)
	{
		Vector3 vecRLocal = source.TransformPoint(targetPosition);
		float angleZY = Mathf.Atan2(vecRLocal.x, vecRLocal.z) * Mathf.Rad2Deg;
		float angle = Quaternion.LookRotation(targetPosition - source.position, source.up).eulerAngles.y - source.root.localEulerAngles.y;
		
		if(angle < 0){
			angle = 360 + angle;
		}
		
		return angle;
	}

		

	/// <summary>
	/// Handles a click or tap on an object. It is ignored in stats or move mode, used as an aim
	/// point in fire mode, and otherwise counts as a selection only when it hits the long-range
	/// selector layer on the local turn.
	/// </summary>
	public void SelectObject(GameObject selectedObject)
	{	
		if (currentOrderPackage.orderMode == ObjectModeType.Stats || currentOrderPackage.orderMode == ObjectModeType.Move){
			return;
		}
		
		if (currentOrderPackage.orderMode == ObjectModeType.Fire){
			if (currentSelectedTurret != null){
				// In fire mode, clicking an object turns the selected turret toward it instead of
				// changing the selection.
				SendAngle(FindAngleToTarget(currentSelectedTurret.transform, selectedObject.transform.position));
			}
			return;
		}
		
		if (selectedObject.layer == SingletonPersistent<Globals>.Instance.layerObjectSelector && isLocalPlayersTurn){ //selected a ship via long-range selector bar			
			bool objectWasSelected = false;
			// Tapping the object that is already selected deselects it: it gets ObjectSelected
			// false and never true, so the selection toggles off.
			if (currentSelectedObject != null && currentSelectedObject == selectedObject){
				objectWasSelected = true;
			}
			
			if (currentSelectedObject != null){
				currentSelectedObject.SendMessage("ObjectSelected",false,SendMessageOptions.DontRequireReceiver);
			}
						
			if (!objectWasSelected){
				PlaySelectionAudio(selectedObject);
				selectedObject.SendMessage("ObjectSelected",true,SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	
	/// <summary>
	/// Callback from an object with its new selection state. Deselection clears both references,
	/// sets Deselected and zeroes the order and the HUD readouts; selection also relays to an
	/// active powerup.
	/// </summary>
	public void ObjectSelected(ObjectSelectionPackage package)
	{
		if (!package.isSelected){ //deselected
			currentSelectedObject = null;
			currentSelectedObjectManager = null;
			Singleton<BattleManager>.Instance.currentOrderPackage.orderMode = ObjectModeType.Deselected;
			ResetOrderValues();
		}else{
			currentSelectedObject = package.selectedObject;
			currentSelectedObjectManager = currentSelectedObject.GetComponent<ObjectManager>();
			if (Singleton<BattleManager>.Instance.currentOrderPackage.orderMode == ObjectModeType.Powerup && currentSelectedPowerup != null){ //relay info to powerup
				currentSelectedPowerup.ObjectSelected(package);
			}
		}
	}
	
	
	/// <summary>
	/// Plays selection speech only for the acting player's own units on the local turn. Picking the
	/// same ship again raises sameObjectSelectionCounter, so picks one to three (counter 0, 1, 2)
	/// play the normal clip and the fourth in a row plays the annoyed one.
	/// </summary>
	public void PlaySelectionAudio(GameObject selectedObject)
	{
		ObjectManager manager = selectedObject.GetComponent<ObjectManager>();
		if (manager.myObjectStats.objectOwnerIndex == currentPlayerIndex && isLocalPlayersTurn){
			if (lastSelectedObject != null && selectedObject == lastSelectedObject){
				sameObjectSelectionCounter++;
			}else{
				sameObjectSelectionCounter = 0;
			}
			
			// Factions other than US and JP play nothing but still update lastSelectedObject.
			if (SingletonPersistent<Globals>.Instance.playerList[manager.myObjectStats.objectOwnerIndex].playerFaction == FactionType.US){
				if (sameObjectSelectionCounter < 3){
					MasterAudio.PlaySound("ShipSelectionUS");
				}else{
					MasterAudio.PlaySound("ShipSelectionAnnoyedUS");
				}
			}else if (SingletonPersistent<Globals>.Instance.playerList[manager.myObjectStats.objectOwnerIndex].playerFaction == FactionType.JP){
				if (sameObjectSelectionCounter < 3){
					MasterAudio.PlaySound("ShipSelectionJP");
				}else{
					MasterAudio.PlaySound("ShipSelectionAnnoyedJP");
				}
			}
			lastSelectedObject = selectedObject;
		}
	}
	
	
	/// <summary>
	/// Stores the angle and forwards the whole order to whatever the current mode aims with: the
	/// selected ship in Move, the selected turret or flight in Fire and LaunchFlight, and the
	/// active powerup in Powerup. Other modes only store it.
	/// </summary>
	public void SendAngle(float angle)
	{
		currentOrderPackage.angle = angle;
		
		if (currentOrderPackage.orderMode == ObjectModeType.Move){ //sends angle to move automation
			if (currentSelectedObject != null){
				currentSelectedObject.SendMessage("ReceiveAngle",currentOrderPackage);
			}
		}else if (currentOrderPackage.orderMode == ObjectModeType.Fire || currentOrderPackage.orderMode == ObjectModeType.LaunchFlight){ //sends angle to turret
			if (currentSelectedTurret != null){
				currentSelectedTurret.SendMessage("ReceiveAngle",currentOrderPackage);
			}
		}else if (currentOrderPackage.orderMode == ObjectModeType.Powerup){ //sends angle to powerup
			currentSelectedPowerup.ReceiveAngle(currentOrderPackage);
		}
	}
	
	/// <summary>
	/// Steps the angle by 2 degrees while held or 1 per tap, in the direction of signMultiplier. It
	/// wraps at the ends rather than by modulo: 359 plus 2 gives 361 and becomes 0, and 1 minus 2
	/// gives -1 and becomes 359.
	/// </summary>
	public void IncrementAngle(bool holding, float signMultiplier)
	{
		float angleChange = 0;
		if (holding){
			angleChange = 2f * signMultiplier;
		}else{
			angleChange = 1f * signMultiplier;
		}
	
		float finalAngleChange = (float)currentOrderPackage.angle + angleChange;
		
		if (finalAngleChange >= 360f){
			finalAngleChange = 0f;
		}else if (finalAngleChange < 0f){
			finalAngleChange = 359f;
		}
		SendAngle(finalAngleChange);
	}
	
	/// <summary>
	/// Re-aims at the angle of the last engaged fire order.
	/// </summary>
	public void LastAngle()
	{
		SendAngle(lastOrderPackage.angle);
	}
	
	/// <summary>
	/// Restores the last order's powerDistance, then sets the slider from currentOrderPackage.power
	/// as it stands after that call.
	/// </summary>
	public void LastPower()
	{
		PowerDistanceChanged(lastOrderPackage.powerDistance);
		HUDManager.Instance.UpdatePowerBarSlider(currentOrderPackage.power);
	}
	
	/// <summary>
	/// Steps powerDistance by 3 while held or 1 per tap; no limit is applied here.
	/// </summary>
	public void IncrementPower(bool holding, float signMultiplier)
	{
	
		float changeAmount = 0;
		if (holding){
			changeAmount = 3f * signMultiplier;
		}else{
			changeAmount = 1f * signMultiplier;
		}
	
		PowerDistanceChanged(currentOrderPackage.powerDistance + changeAmount);
	}
	
	
	/// <summary>
	/// Slider callback. In fire and flight modes the raw 0 to 1 value is kept, and Engage
	/// multiplies it by turret range. Otherwise the lowest quarter of the slider means reverse: 1
	/// gives 1, 0.625 gives 0.5, 0.25 gives 0, 0.125 gives -0.25 and 0 gives -0.5.
	/// </summary>
	public void PowerChanged(float value)
	{
		if (currentOrderPackage.orderMode == ObjectModeType.Fire || currentOrderPackage.orderMode == ObjectModeType.LaunchFlight){
			currentOrderPackage.power = value;
			currentSelectedTurret.SendMessage("ReceivePower");
		}else{
			if (value >= 0.25f){
				currentOrderPackage.power = (value - 0.25f) / (1f - 0.25f);
			}else{
				currentOrderPackage.power = ((0.25f - value) / 0.25f) * (-0.5f);
			}
			
			currentSelectedObject.SendMessage("ReceivePower");
		}
	}
	
	
	/// <summary>
	/// Stores the distance and then notifies without an argument, so the value reaches receivers
	/// only through currentOrderPackage.powerDistance; in other modes it is stored silently.
	/// </summary>
	void PowerDistanceChanged(float value)
	{
		currentOrderPackage.powerDistance = value;
		
		if (currentOrderPackage.orderMode == ObjectModeType.Fire || currentOrderPackage.orderMode == ObjectModeType.LaunchFlight){
			if (currentSelectedTurret != null){
				currentSelectedTurret.SendMessage("ReceivePowerDistance");
			}
		}else if (currentOrderPackage.orderMode == ObjectModeType.Move){ //send to move automation
			if (currentSelectedObject != null){
				currentSelectedObject.SendMessage("ReceivePowerDistance");
			}
		}
	}
	
	
	/// <summary>
	/// Enters move aiming for the selected ship and needs currentSelectedObject set. The mode
	/// becomes Move before PowerDistanceChanged(0), so that call reaches the ship and not a turret.
	/// </summary>
	public void MoveMode()
	{
		currentSelectedObject.SendMessage("MoveModeSelected");
		if (toggleObjectHUD != null){
			toggleObjectHUD(false);
		}
		
		currentOrderPackage.angle = 0f;
		currentOrderPackage.power = 0f;
	
		currentOrderPackage.orderMode = ObjectModeType.Move;
		HUDManager.Instance.MoveModeSelected();
		
		CameraControlManager.Instance.AimingPosition();
		
		PowerDistanceChanged(0f);
	}
	
	
	/// <summary>
	/// Clears any chosen turret before entering Fire, so Engage reports mNoTurret until
	/// TurretSelected picks one; the ship is told only after the mode changes.
	/// </summary>
	public void FireMode()
	{ 	
		if (toggleObjectHUD != null){
			toggleObjectHUD(false);
		}
		
		ClearSelectedTurret();
		
		currentOrderPackage.orderMode = ObjectModeType.Fire;
		currentSelectedObject.SendMessage("FireModeSelected");
	}
	
	
	/// <summary>
	/// Raises statsModeSelected before switching. It then either enters Stats with the detail
	/// camera, or returns to Selected, hides the stats and re-sends ObjectSelected true so the ship
	/// shows its normal selection again.
	/// </summary>
	public void StatsMode(bool isSelected)
	{
		if (statsModeSelected != null){
			statsModeSelected(isSelected);
		}
		
		if (isSelected == true){
			currentOrderPackage.orderMode = ObjectModeType.Stats;
			
			CameraControlManager.Instance.DetailPosition();
		}else{
			currentOrderPackage.orderMode = ObjectModeType.Selected;
			HUDManager.Instance.HideDetailStats();
			
			currentSelectedObject.SendMessage("ObjectSelected",true,SendMessageOptions.DontRequireReceiver);
			
			CameraControlManager.Instance.ViewingPosition();
		}
	}
	
	
	/// <summary>
	/// Toggles salvo fire; FlightSelected turns it off again.
	/// </summary>
	public void SalvoMode()
	{
		currentOrderPackage.salvoFire = !currentOrderPackage.salvoFire;
		HUDManager.Instance.SalvoToggled(currentOrderPackage.salvoFire);
	}
	
	
	/// <summary>
	/// Commits the current order. Fire with no turret and zero power are rejected first, and
	/// powerup and flight orders are exempt from the power check; on a remote turn these rejections
	/// show no message.
	/// </summary>
	public void Engage()
	{
		
		if (currentOrderPackage.orderMode == ObjectModeType.Fire && currentSelectedTurret == null && isLocalPlayersTurn){
			HUDManager.Instance.ShowMessageWindow(true, "mNoTurret");
			return;
		}else if (currentOrderPackage.power == 0f && currentOrderPackage.orderMode != ObjectModeType.Powerup && currentOrderPackage.orderMode != ObjectModeType.LaunchFlight){
			if (isLocalPlayersTurn){
				HUDManager.Instance.ShowMessageWindow(true, "m0Power");
				HUDManager.Instance.HighlightPowerBar();
			}
			return;
		}
		
		if (toggleObjectHUD != null){
			toggleObjectHUD(true);
		}
		
		// On the local turn the target is the point under the camera offset, flattened to y 0, and
		// the camera is freed while the order plays out.
		if (isLocalPlayersTurn){
			CameraControlManager.Instance.SetCameraInteraction(CameraInteractionType.All);
			Singleton<BattleManager>.Instance.TargetSet(new Vector3(CameraControlManager.Instance.cameraOffsetTransform.position.x, 0f, CameraControlManager.Instance.cameraOffsetTransform.position.z));
			
			HUDManager.Instance.EngageOrder();

			currentOrderPackage.postAngleTargetPosition = CameraControlManager.Instance.cameraOffsetTransform.position;
		}

		
		if (currentOrderPackage.orderMode == ObjectModeType.Fire){
			// OrderPackage is a struct, so this copies the order: resetting currentOrderPackage
			// later keeps the last angle and power (only the shellOffsets array is shared).
			lastOrderPackage = currentOrderPackage;

			// Offline, and online on the local turn, the shot is computed here; otherwise the
			// placeholder is placed from the placeholderTargetPosition already in
			// currentOrderPackage.
			if ((SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline && isLocalPlayersTurn) || SingletonPersistent<Globals>.Instance.currentGameType != GameType.MultiPlayerOnline){
				TurretManager manager = currentSelectedTurret.GetComponent<TurretManager>();
				// The aim point lies power times turret range ahead of the turret: power 0.5 and
				// range 2000 put it 1000 units along the turret's forward axis.
				float distanceToIntended = (float)currentOrderPackage.power * (float)manager.myTurretStats.turretRange;
				placeholderTarget.transform.position = currentSelectedTurret.transform.position;
				placeholderTarget.transform.rotation = currentSelectedTurret.transform.rotation;
				placeholderTarget.Translate(new Vector3(0f, 0f, distanceToIntended));
				currentOrderPackage.placeholderTargetPosition = placeholderTarget.position;
				
				// Scatter half-width grows with distance, with a floor per shell count. At 1000
				// units, three or more shells give max(40, 33.3) = 40, two give max(20, 20) = 20,
				// and one gives max(10, 12.5) = 12.5. Depth charges override this with max(50, 50)
				// = 50, and a shell count below one leaves it at 0.
				float spreadAmount = 0f;
				if ((int)manager.myTurretStats.turretShellCount > 2){
					spreadAmount = Mathf.Max(40f, distanceToIntended / 30f);
				}else if ((int)manager.myTurretStats.turretShellCount == 2){
					spreadAmount = Mathf.Max(20f, distanceToIntended / 50f);
				}else if ((int)manager.myTurretStats.turretShellCount == 1){
					spreadAmount = Mathf.Max(10f, distanceToIntended / 80f);
				}
				
				if (manager.myTurretStats.turretClass == TurretClassType.DepthCharges){
					spreadAmount = Mathf.Max(50f, distanceToIntended / 20f);
				}
				
				// Each slot gets an x and a y offset drawn independently in plus or minus the
				// spread.
				for (int i = 0; i < (int)SingletonPersistent<Globals>.Instance.maxTurretShellCount; i++){
					ObscuredVector2 randomOffsetValue = new ObscuredVector2();
					randomOffsetValue.x = UnityEngine.Random.Range(-spreadAmount, spreadAmount);
					randomOffsetValue.y = UnityEngine.Random.Range(-spreadAmount, spreadAmount);
					currentOrderPackage.shellOffsets[i] = randomOffsetValue;
				}
			}else{
				placeholderTarget.position = currentOrderPackage.placeholderTargetPosition;
			}
		}
		
		// The order is sent only after the shell offsets are filled, and before the local object
		// acts on it.
		if (isLocalPlayersTurn && SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
			SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendOrder();
		}
		
		// Move, fire and flight orders go to currentTurnObject rather than currentSelectedObject;
		// powerups consume the order themselves.
		if (currentOrderPackage.orderMode == ObjectModeType.Move || currentOrderPackage.orderMode == ObjectModeType.Fire || currentOrderPackage.orderMode == ObjectModeType.LaunchFlight){ //tell turn object to implement the order
			currentTurnObject.SendMessage("ReceiveOrder", currentOrderPackage);
		}else if (currentOrderPackage.orderMode == ObjectModeType.Powerup){
			currentSelectedPowerup.UsePowerup(currentOrderPackage);
		}
	}
	
	
	public void ChangeDepth()
	{
		currentTurnObject.SendMessage("ReceiveDepthChange");
	}
	
	
	/// <summary>
	/// Backs out of the current aiming step. Fire and flight return to fire mode with no turret
	/// chosen, after a flight is told CancelFlight. A powerup goes back through SelectObject on the
	/// turn object, and anything else returns to Selected on the current object.
	/// </summary>
	public void CancelOrder()
	{
		HUDManager.Instance.CancelOrder();
		CameraControlManager.Instance.ViewingPosition();
		
		if (toggleObjectHUD != null){
			toggleObjectHUD(true);
		}
		
		if ((currentOrderPackage.orderMode == ObjectModeType.Fire || currentOrderPackage.orderMode == ObjectModeType.LaunchFlight) && Singleton<BattleManager>.Instance.currentSelectedTurret != null){
			if (currentOrderPackage.orderMode == ObjectModeType.LaunchFlight){
				currentSelectedTurret.SendMessage("CancelFlight",SendMessageOptions.DontRequireReceiver);
			}
			
			FireMode();
		}else if (currentOrderPackage.orderMode == ObjectModeType.Powerup){
			currentOrderPackage.orderMode = ObjectModeType.Deselected;
			SelectObject(currentTurnObject);
		}else{
			currentOrderPackage.orderMode = ObjectModeType.Selected;
			
			if (currentSelectedObject != null){
				currentSelectedObject.SendMessage("ObjectSelected",true,SendMessageOptions.DontRequireReceiver);
			}
		}		
	}
	
	
	/// <summary>
	/// Keeps the powerup tracker and the order's target on the same point.
	/// </summary>
	public void TargetSet(Vector3 position)
	{
		powerupTargetTracker.position = position;
		currentOrderPackage.targetPosition = position;
	}
	
	
	/// <summary>
	/// Zeroes angle, power and distance and pushes zeros to the HUD; orderMode and salvoFire are
	/// left as they are.
	/// </summary>
	public void ResetOrderValues()
	{				
		currentOrderPackage.angle = 0f;
		currentOrderPackage.power = 0f;
		currentOrderPackage.powerDistance = 0f;
		HUDManager.Instance.UpdatePowerBarSlider(currentOrderPackage.power);
		HUDManager.Instance.PowerChanged(0f);
		HUDManager.Instance.AngleChanged(0f);
	}
	
	
	/// <summary>
	/// Sets Fire before asking the turn object for the turret. When it returns null the method
	/// stops with the mode already Fire and no turret, which Engage then rejects; on the local turn
	/// the previous fire angle is reused if the last order fired.
	/// </summary>
	public void TurretSelected(int selectedTurretIndex)
	{	
		currentOrderPackage.orderMode = ObjectModeType.Fire;
		
		currentSelectedTurret = currentTurnObject.GetComponent<ObjectManager>().TurretSelected(selectedTurretIndex);

		if (currentSelectedTurret == null){
			return;
		}
		
		if (isLocalPlayersTurn){
			if (lastOrderPackage.orderMode == ObjectModeType.Fire){
				SendAngle(lastOrderPackage.angle);
			}
		}
		// Sent on local and remote turns alike, unlike the HUD and network steps below.
		currentSelectedTurret.SendMessage("ReceivePowerDistance");

		if (isLocalPlayersTurn){
			HUDManager.Instance.TurretSelected(currentSelectedTurret);
			CameraControlManager.Instance.AimingPosition();
			
			if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
				SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendTurretSelection(selectedTurretIndex);
			}
		}
	}
	
	
	public void ClearSelectedTurret()
	{
		currentSelectedTurret = null;
	}
	
	
	/// <summary>
	/// Switches to flight launch with salvo off and angle zero. The flight comes from
	/// currentSelectedObjectManager, so a ship must be selected first, and its FlightManager feeds
	/// the HUD.
	/// </summary>
	public void FlightSelected(int selectedFlightIndex)
	{
		if (toggleObjectHUD != null){
			toggleObjectHUD(true);
		}
		
		currentOrderPackage.orderMode = ObjectModeType.LaunchFlight;
		currentOrderPackage.salvoFire = false;
		currentOrderPackage.angle = 0f;
		
		currentSelectedTurret = currentSelectedObjectManager.FlightSelected(selectedFlightIndex);

		if (isLocalPlayersTurn){
			HUDManager.Instance.FlightSelected(currentSelectedTurret.GetComponent<FlightManager>());
			
			if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
				SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendFlightSelection(selectedFlightIndex);
			}
		}
	}
	
	
	/// <summary>
	/// Flight mission orders go to currentSelectedTurret, which holds the flight set by
	/// FlightSelected, and are mirrored online only from the local turn.
	/// </summary>
	public void AirDefenseSelected()
	{
		currentSelectedTurret.SendMessage("FlightDefend");
		
		if (isLocalPlayersTurn){
			HUDManager.Instance.FlightDefendSelected();
			
			if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
				SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendFlightDefend();
			}
		}
	}
	
	
	public void AirStrikeSelected()
	{
		currentSelectedTurret.SendMessage("FlightAirstrike");
		
		if (isLocalPlayersTurn){
			HUDManager.Instance.FlightAirstrikeSelected();
			CameraControlManager.Instance.AimingPosition();
			
			if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
				SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendFlightAirstrike();
			}
		}
	}
	
	
	public void AirReconSelected()
	{
		currentSelectedTurret.SendMessage("FlightRecon");

		if (isLocalPlayersTurn){
			HUDManager.Instance.FlightReconSelected();
			CameraControlManager.Instance.AimingPosition();
			
			if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
				SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendFlightRecon();
			}
		}
	}
	
	
	/// <summary>
	/// Activates the chosen powerup from the acting player's list; on the local online turn the
	/// same index is passed on through SendPowerupSelection.
	/// </summary>
	public void PowerupSelected(int powerupIndex)
	{		
		currentOrderPackage.orderMode = ObjectModeType.Powerup;
		
		SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerPowerups[powerupIndex].Activate();
		
		if (isLocalPlayersTurn){
			HUDManager.Instance.ClearPowerupCards();
			
			if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
				SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendPowerupSelection(powerupIndex);
			}
		}
	}
	
	
	/// <summary>
	/// Called with the powerup that became active; from then on SendAngle, ObjectSelected and
	/// Engage route to it.
	/// </summary>
	public void PowerupActivated(PowerupManager powerupManager)
	{
		currentSelectedPowerup = powerupManager;
		Singleton<BattleManager>.Instance.currentOrderPackage.orderMode = ObjectModeType.Powerup;
	}
	
	
	/// <summary>
	/// Drops the used powerup from the acting player's list, hides the button once the list is
	/// empty, and reselects the turn object unless it is already selected.
	/// </summary>
	public void PowerupUsed(PowerupManager powerupManager)
	{
		SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerPowerups.Remove(powerupManager);
		if (SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerPowerups.size <= 0){
			HUDManager.Instance.ShowPowerupButton(false);
		}
		
		currentOrderPackage.orderMode = ObjectModeType.Deselected;
		
		if (currentSelectedObject == null || currentSelectedObject != currentTurnObject){
			SelectObject(currentTurnObject);
		}
	}
	
	
	/// <summary>
	/// Remote counterpart of PickupPowerup. The index is the position in powerupsList that
	/// PickupPowerup sent, so both clients depend on powerupsList being built in the same order;
	/// the pickup object is also hidden here.
	/// </summary>
	public void ReceiveMultiplayerPowerupPickup(int powerupIndex)
	{
		MasterAudio.PlaySound("MorseCode");

		PowerupManager manager = powerupsList[powerupIndex].GetComponent<PowerupManager>();
		manager.ownerID = currentPlayerIndex;
		SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerPowerups.Add(manager);
		HUDManager.Instance.PowerupWindow(true, manager.myPowerupType);
		powerupsList[powerupIndex].SetActive(false);
	}
	
	/// <summary>
	/// Gives the powerup to the player whose turn it is and shows its window and button.
	/// </summary>
	public void PickupPowerup(PowerupManager powerupManager)
	{
		MasterAudio.PlaySound("MorseCode");

		HUDManager.Instance.PowerupWindow(true, powerupManager.myPowerupType);
		HUDManager.Instance.ShowPowerupButton(true);
		
		SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerPowerups.Add(powerupManager);
		powerupManager.ownerID = currentPlayerIndex;
		
		if (isLocalPlayersTurn && SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
			SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendPowerupPickup(powerupsList.IndexOf(powerupManager.gameObject));
		}
	}
	
	
	/// <summary>
	/// Cancels the current order before showing the acting player's powerups as cards.
	/// </summary>
	public void ShowPowerupSelector()
	{
		CancelOrder();
		HUDManager.Instance.AddPowerupCards(SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerPowerups);
	}
	
	
	/// <summary>
	/// Offline, every hit is applied here. Online, only the client whose turn it is applies hits
	/// and sends them on, except that hits on objects tagged Island are applied without being sent.
	/// </summary>
	public void SendDamage(DamagePackage package)
	{
		if (SingletonPersistent<Globals>.Instance.currentGameType != GameType.MultiPlayerOnline){
			package.damageObject.SendMessage("ReceiveDamage",package,SendMessageOptions.DontRequireReceiver);
		}else if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline && Singleton<BattleManager>.Instance.isLocalPlayersTurn){
			package.damageObject.SendMessage("ReceiveDamage",package,SendMessageOptions.DontRequireReceiver);
			if (package.damageObject.tag != "Island"){
				SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendDamage(package);
			}
		}//otherwise, wait for the mirrors to sync up
	}
	
	
	/// <summary>
	/// Hides every surviving submersible owned by a player whose team is not currentTeamIndex; it
	/// never sends true.
	/// </summary>
	public void CheckVisibilityOfSubmarines()
	{
		for (int i = 0; i < objectManagersInMission.size; i++){
			if (objectManagersInMission[i].myObjectStatus != ObjectStatusType.Destroyed && objectManagersInMission[i].myObjectStatus != ObjectStatusType.LeftBattle){
				if (objectManagersInMission[i].myObjectStats.objectIsSubmersible){
					if (SingletonPersistent<Globals>.Instance.playerList[objectManagersInMission[i].myObjectStats.objectOwnerIndex].playerTeam != currentTeamIndex){
						objectManagersInMission[i].SendMessage("UpdateObjectVisibility",false,SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Online play refuses speed changes. Each button name picks a slot in possibleGameSpeeds; an
	/// unknown name leaves gameSpeed unchanged, but it is still saved to PlayerPrefs.
	/// </summary>
	public void ChangeGameSpeed(string toggleName)
	{
		if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
			HUDManager.Instance.ToggleOptionsWindow();
			HUDManager.Instance.ShowMessageWindow(true, "mGameSpeedMultiplayer");
			return;
		}
		
		switch(toggleName){
			case "SlowSpeedButton":
				SingletonPersistent<Globals>.Instance.gameSpeed = SingletonPersistent<Globals>.Instance.possibleGameSpeeds[0];
				break;
			case "NormalSpeedButton":
				SingletonPersistent<Globals>.Instance.gameSpeed = SingletonPersistent<Globals>.Instance.possibleGameSpeeds[1];
				break;
			case "FastSpeedButton":
				SingletonPersistent<Globals>.Instance.gameSpeed = SingletonPersistent<Globals>.Instance.possibleGameSpeeds[2];
				break;
		}
		
		PlayerPrefs.SetFloat("gameSpeed",SingletonPersistent<Globals>.Instance.gameSpeed);
		PlayerPrefs.Save();
	}
	
	
	/// <summary>
	/// Cancels any pending scheduled start, so a manual start and the timed one from
	/// ShowNextTurnWindow cannot both run; the turn timer restarts from zero.
	/// </summary>
	public void StartTurn()
	{
		CancelInvoke("StartTurn");
		waitingForTurnToStart = false;
		HUDManager.Instance.HideNextTurnWindow();
		multiplayerTimer = 0f; //start the timer on the next ship's turn
	}
	
	
	/// <summary>
	/// Ends the acting unit's or player's turn and starts the next. With oneShipPerTurn the used
	/// unit is marked unavailable and FindNextObject picks the next one; otherwise play passes to
	/// the next player in the mission. Either way the next-turn window, HUD and camera are updated
	/// afterward.
	/// </summary>
	public void EndTurn()
	{		
		if (gameOver){
			return;
		}
		
		HUDManager.Instance.CancelOrder();
		
		// Online, the local client syncs state and announces the end before its selection is
		// cleared.
		if (isLocalPlayersTurn && SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
			SingletonPersistent<Globals>.Instance.MultiplayerInstance.SyncGameState();
			SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendEndTurn(); //let the other player know that you've ended your turn
		}
	
		waitingForTurnToStart = true;
		if (currentSelectedObject != null){
			currentSelectedObject.SendMessage("ObjectSelected",false,SendMessageOptions.DontRequireReceiver);
		}
		
		if (currentTurnObject != null){
			currentTurnObject.SendMessage("ObjectTurnActivated",false,SendMessageOptions.DontRequireReceiver);
		}
		
		Vector3 lastTurnPosition = Vector3.zero;
		
		if (SingletonPersistent<Globals>.Instance.oneShipPerTurn){
			if (currentTurnObject != null){
				currentTurnObject.GetComponent<ObjectManager>().objectAvailableThisTurn = false;
				// Cleared so that FindNextObject can report an empty result by leaving it null.
				currentTurnObject = null;
			}
			
			int lastTeamIndex = currentTeamIndex;
			
			FindNextObject();

			// When no unit is left, a new round starts: the counter advances, and the search
			// restarts from experience 1000 so every captain is eligible again.
			while (currentTurnObject == null){
				if (endTurnActivated != null){
					endTurnActivated(true);
				}
				
				currentTurnNumber++;
				// At the turn limit the highest prestige wins. A score equal to the running
				// highest marks a tie, which a later strictly higher score clears; prestige 10,
				// 10, 5 is a tie, and so is 0, 0, since the running highest starts at 0.
				if (currentTurnNumber >= SingletonPersistent<Globals>.Instance.battleTurnLimit){
					ObscuredInt currentWinner = 0;
					int currentHighest = 0;
					bool isTie = false;
					for (int i = 0; i < prestigePointsEarnedByPlayer.Length; i++){
						if (prestigePointsEarnedByPlayer[i] > currentHighest){
							currentWinner = i;
							currentHighest = prestigePointsEarnedByPlayer[i];
							isTie = false;
						}else if (prestigePointsEarnedByPlayer[i] == currentHighest){
							isTie = true;
						}
					}
					
					gameOver = true;
					if (isTie){
						// -1 marks a tie for EndBattle.
						EndBattle(-1);
					}else{
						EndBattle(SingletonPersistent<Globals>.Instance.playerList[currentWinner].playerTeam);
					}
					return;
				}
				
				currentExperienceLevel = 1000;
				
				FindNextObject();
			}
			
			// The next search is capped at this captain's experience, so units act from most to
			// least experienced within a round.
			currentExperienceLevel = currentTurnObject.GetComponent<ObjectManager>().myObjectStats.objectCaptain.captainExperience;

			SetLocalPlayerTurn();
			if (lastTeamIndex != currentTeamIndex){
				if (currentTeamChanged != null){
					currentTeamChanged();
				}
			}
		
			currentTurnObject.SendMessage("ObjectSelected",true,SendMessageOptions.DontRequireReceiver);		
			// Resetting the counter keeps the start of a turn from playing the annoyed clip.
			sameObjectSelectionCounter = 0;
			PlaySelectionAudio(currentTurnObject);
			currentTurnObject.SendMessage("ObjectTurnActivated",true,SendMessageOptions.DontRequireReceiver);
			
			lastTurnPosition = currentTurnObject.transform.position;
		}else{
			// Rotates to the next player in the mission, wrapping to 0 and skipping players whose
			// playerInMission is false.
			currentPlayerIndex++;
			if (currentPlayerIndex >= SingletonPersistent<Globals>.Instance.playerList.Count){
				currentPlayerIndex = 0;
			}
			while (SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerInMission == false){
				currentPlayerIndex++;
				if (currentPlayerIndex >= SingletonPersistent<Globals>.Instance.playerList.Count){
					currentPlayerIndex = 0;
				}
			}
			
			currentFaction = SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerFaction;
			currentTeamIndex = SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerTeam;

			// The camera goes to the player's last selected ship, or to the first surviving ship
			// of their fleet if that one is gone; if none survive it stays at the origin.
			if (objectsInMission[lastSelectedObjectByPlayer[currentPlayerIndex]] == null){ //eliminated
				for (int i = 0; i < shipsInMissionByPlayer[currentPlayerIndex].size; i++){
					if (shipsInMissionByPlayer[currentPlayerIndex][i] != null){
						lastTurnPosition = shipsInMissionByPlayer[currentPlayerIndex][i].transform.position;
						break;
					}
				}
			}else{
				lastTurnPosition = objectsInMission[lastSelectedObjectByPlayer[currentPlayerIndex]].transform.position;
			}			
			
			// EndTurnCleanup is broadcast to every surviving object and its children only in this
			// per-player mode.
			foreach(GameObject objectInMission in objectsInMission){
				if (objectInMission != null){
					objectInMission.BroadcastMessage("EndTurnCleanup",SendMessageOptions.DontRequireReceiver);
				}
			}
			
			SetLocalPlayerTurn();
		}
		
		ShowNextTurnWindow();
		HUDManager.Instance.ShowEndTurnButton(isLocalPlayersTurn);
		
		HUDManager.Instance.UpdateObjectOrderList();
		HUDManager.Instance.UpdatePrestigePoints();
		if (isLocalPlayersTurn){
			if (SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerPowerups.size > 0){
				HUDManager.Instance.ShowPowerupButton(true);
			}else{
				HUDManager.Instance.ShowPowerupButton(false);
			}
		}else{
			HUDManager.Instance.ShowPowerupButton(false);
		}
		
		CameraControlManager.Instance.MoveToObject(lastTurnPosition);
	}
	
	
	/// <summary>
	/// Picks, among objects that are alive, not departed and still available this turn, the one
	/// with the highest experience not above currentExperienceLevel; ties go to the lowest index. A
	/// pick with a disabled bridge or a sabotaged status loses this turn, has its disabled turns
	/// reduced, and the search repeats. It never clears currentTurnObject, so callers clear it
	/// first and read null as no unit found.
	/// </summary>
	void FindNextObject()
	{
		bool nextObjectSelected = false;
		
		while (!nextObjectSelected){
			int lastSelectedExperience = -1000;
			for (int i = 0; i < objectsInMission.Count; i++){ //look through objects for an active one and use it as context below
				if (objectsInMission[i] != null){
					if (objectsInMissionByExperience[i] <= currentExperienceLevel){
						if (objectsInMissionByExperience[i] > lastSelectedExperience){
							ObjectManager manager = objectsInMission[i].GetComponent<ObjectManager>();
							if (manager.myObjectStatus != ObjectStatusType.Destroyed && manager.myObjectStatus != ObjectStatusType.LeftBattle && manager.objectAvailableThisTurn == true){
								lastSelectedExperience = objectsInMissionByExperience[i];
								currentTurnObject = objectsInMission[i];
								// Player, faction and team follow the best candidate found so far,
								// so they end up matching the unit that is picked.
								currentPlayerIndex = manager.myObjectStats.objectOwnerIndex;
								currentFaction = SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerFaction;
								currentTeamIndex = SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerTeam;
							}
						}
					}
				}
			}
		
			if (currentTurnObject != null){
				ObjectManager manager = currentTurnObject.GetComponent<ObjectManager>();
				if (manager.myObjectStatus == ObjectStatusType.BridgeDisabled || manager.myObjectStatus == ObjectStatusType.Sabotaged){
					manager.objectAvailableThisTurn = false;
					manager.ReduceDisabledTurns();
					currentTurnObject = null;
				}else{
					nextObjectSelected = true;
				}
			}else{
				nextObjectSelected = true;
			}
		}
	}
	
	
	/// <summary>
	/// A turn is local only for a player whose playerType is Player; online, that player's index
	/// must also be the local player's, otherwise the turn is treated as remote.
	/// </summary>
	public void SetLocalPlayerTurn()
	{
		if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
			if (SingletonPersistent<Globals>.Instance.MultiplayerInstance.PlayerService.LocalPlayer.Index == currentPlayerIndex){
				if (SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerType == OwnerType.Player){
					isLocalPlayersTurn = true;
				}else{
					isLocalPlayersTurn = false;
				}
			}else{
				isLocalPlayersTurn = false;
			}
		}else{
			if (SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerType == OwnerType.Player){
				isLocalPlayersTurn = true;
			}else{
				isLocalPlayersTurn = false;
			}
		}
	}
	
	
	/// <summary>
	/// Shows Player N counted from 1, or your or the opponent's turn online, with the unit's name
	/// and the turn as count plus one over the limit. It then schedules StartTurn after 1.5
	/// seconds, replacing any pending call, and needs currentTurnObject set.
	/// </summary>
	public void ShowNextTurnWindow()
	{
		string playerString = Mvvm.LocalizationService.Instance.Get("mPlayer") + " " + (currentPlayerIndex + 1);
		if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline){
			if (isLocalPlayersTurn){
				playerString = Mvvm.LocalizationService.Instance.Get("mYourTurn");
			}else{
				playerString = Mvvm.LocalizationService.Instance.Get("mOpponentsTurn");
			}
		}
		
		string text = playerString + " - " + currentTurnObject.GetComponent<ObjectManager>().myObjectStats.objectName + "\n" + Mvvm.LocalizationService.Instance.Get("mTurn") + " " + ((int)currentTurnNumber + 1) + "/" + SingletonPersistent<Globals>.Instance.battleTurnLimit;
		HUDManager.Instance.NextTurnWindow(true, text, SingletonPersistent<Globals>.Instance.playerList[currentPlayerIndex].playerFaction);
		
		CancelInvoke("StartTurn");
		Invoke("StartTurn", 1.5f);
	}
	
	
	/// <summary>
	/// Counts surviving objects per team, using each team value of the mission as an index into
	/// teamTotal. If team 0 has none left, team 1 wins; otherwise, if team 1 has none left, team 0
	/// wins. If both are empty, team 1 wins because team 0 is checked first.
	/// </summary>
	public void CheckForBattleEnd()
	{
	
		if (gameOver){
			return;
		}
		
		int[] teamTotal = new int[SingletonPersistent<Globals>.Instance.currentMission.teams.Length]; //number of ships alive for each team in the mission
		
		for (int i = 0; i < objectsInMission.Count; i++){
			if (objectsInMission[i] != null){
				ObjectManager manager = objectsInMission[i].GetComponent<ObjectManager>();
				if (manager != null){
					if (manager.myObjectStatus != ObjectStatusType.Destroyed && manager.myObjectStatus != ObjectStatusType.LeftBattle){
						for (int j = 0; j < SingletonPersistent<Globals>.Instance.currentMission.teams.Length; j++){
							if (SingletonPersistent<Globals>.Instance.playerList[manager.myObjectStats.objectOwnerIndex].playerTeam == SingletonPersistent<Globals>.Instance.currentMission.teams[j]){
								teamTotal[SingletonPersistent<Globals>.Instance.currentMission.teams[j]]++;
							}
						}
					}
				}
			}
		}
		
		//only goes through this if one team has no objects left
		ObscuredInt winningTeam = 0;
		if (teamTotal[0] == 0){
			gameOver = true;
			winningTeam = 1;
		}else if (teamTotal[1] == 0){
			gameOver = true;
		}
		
		if (gameOver){
			EndBattle(winningTeam);
		}
	}
	
	
	/// <summary>
	/// Picks the winner when the local side quits. A single-player battle gives team 1; hotseat and
	/// campaign give team 1 when player 0 is acting and team 0 otherwise; other game types stay at
	/// team 0.
	/// </summary>
	public void QuitMission()
	{
		ObscuredInt winningTeam = 0;
		switch (SingletonPersistent<Globals>.Instance.currentGameType){
			case GameType.SinglePlayerBattle:
				winningTeam = 1;
				break;
			case GameType.MultiPlayerHotseat:
				if (currentPlayerIndex == 0){
					winningTeam = 1;
				}
				break;
			case GameType.MultiPlayerOnline:
				// Online the local player is the one quitting, whoever's turn it is; the opponent is told.
				if (SingletonPersistent<Globals>.Instance.MultiplayerInstance.PlayerService.LocalPlayer.Index == 0){
					winningTeam = 1;
				}
				SingletonPersistent<Globals>.Instance.MultiplayerInstance.Surrender();
				break;
			case GameType.SinglePlayerCampaign:
				if (currentPlayerIndex == 0){
					winningTeam = 1;
				}
				break;
		}
		
		QuitMission(winningTeam);
	}
	
	
	/// <summary>
	/// Ends the battle only once; calls after gameOver is set do nothing.
	/// </summary>
	public void QuitMission(ObscuredInt winningTeam)
	{
		if (!gameOver){
			gameOver = true;
			EndBattle(winningTeam);
		}
	}
	
	
	/// <summary>
	/// Finishes the battle for winningTeam, or -1 for a tie. It locks the camera, credits prestige,
	/// checks achievements, records online results, updates the campaign and shows the game-over
	/// screen.
	/// </summary>
	public void EndBattle(ObscuredInt winningTeam)
	{
		CameraControlManager.Instance.SetCameraInteraction(CameraInteractionType.None);

		int winningPlayerIndex = 0;
		// winningPlayerIndex becomes the last player on the winning team; on a tie no player
		// matches and it stays 0.
		for (int i = 0; i < SingletonPersistent<Globals>.Instance.playerList.Count; i++){
			if (SingletonPersistent<Globals>.Instance.playerList[i].playerTeam == winningTeam){
				winningPlayerIndex = i;
			}
			
			// In a campaign, each player's earned prestige is added both to their campaign total
			// and to playerPrestigePoints.
			if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.SinglePlayerCampaign){
				PlayerStats stats = SingletonPersistent<Globals>.Instance.playerList[i];
				stats.playerCampaignTotalPrestige += prestigePointsEarnedByPlayer[i];
				stats.playerPrestigePoints += prestigePointsEarnedByPlayer[i];
			}
		}
		
		// Offline, the no-damage achievement is checked only when player 0 won outright without
		// taking damage.
		if (winningTeam != -1 && damageTakenByPlayer[winningPlayerIndex] == 0 && SingletonPersistent<Globals>.Instance.currentGameType != GameType.MultiPlayerHotseat && SingletonPersistent<Globals>.Instance.currentGameType != GameType.MultiPlayerOnline && winningPlayerIndex == 0){
			SingletonPersistent<AchievementManager>.Instance.CheckAchievement(AchievementType.WIN_NO_DAMAGE, 1, false);
		}
		
		if (!SingletonPersistent<Globals>.Instance.demoMode && SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline) {	
			var userService = Injector.GetFirst<IUserService>();
			var playerService = Injector.GetFirst<IPlayerService>();
			// Only the local player's earned prestige is added to the stored profile, which is
			// then published and saved.
			userService.Profile.Prestige += prestigePointsEarnedByPlayer[playerService.LocalPlayer.Index];
			userService.Profile.Publish();
			userService.Save();

			if (winningTeam != -1 && winningPlayerIndex == playerService.LocalPlayer.Index && damageTakenByPlayer[winningPlayerIndex] == 0) {
				SingletonPersistent<AchievementManager>.Instance.CheckAchievement(AchievementType.WIN_NO_DAMAGE, 1, false);
			}

			// Only the authority client writes the tournament record, so it is saved by one
			// client.
			if (MultiplayerManager.Instance.IsAuthority) {
				var tournamentService = Injector.GetFirst<ITournamentService>();
				var badgeService = Injector.GetFirst<BadgeService>();

				// BattleLength is in whole seconds from the level start to now; a start 125.8
				// seconds ago gives 125.
				var record = new TournamentRecord {
					MatchId = Guid.NewGuid().ToString(),
					MapName = SingletonPersistent<Globals>.Instance.currentMission.terrainName,
					TurnLimit = SingletonPersistent<Globals>.Instance.battleTurnLimit,
					Turns = currentTurnNumber,
					Prestige = SingletonPersistent<Globals>.Instance.playerList[0].playerPrestigePoints,
					EndedOn = DateTime.UtcNow,
					StartedOn = LevelSetupManager.LastStart,
					BattleLength = (int)(DateTime.UtcNow - LevelSetupManager.LastStart).TotalSeconds,
					IsTie = winningTeam == -1
				};

				var players = new List<TournamentPlayer>();
				foreach (var player in SingletonPersistent<Globals>.Instance.playerList) {
					var tournamentPlayer = new TournamentPlayer {
						MatchId = record.MatchId,
						Faction = player.playerFaction,
						UserId = player.playerName,
						IsWinner = winningPlayerIndex == player.index,
						PrestigeEarned = prestigePointsEarnedByPlayer[player.index]
					};

					// On a tie no player is marked as winner and WinnerId stays unset; otherwise
					// the winner's playerName becomes WinnerId.
					if (record.IsTie) {
						tournamentPlayer.IsWinner = false;
					}
					else if (tournamentPlayer.IsWinner) {
						record.WinnerId = tournamentPlayer.UserId;
					}

					players.Add(tournamentPlayer);
				}

				record.Players = players.ToArray();

				tournamentService.Save(record);
			}
		}

		if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.SinglePlayerCampaign){
			// A tie leaves the territory with its current owner.
			if (winningTeam == -1){
				winningPlayerIndex = SingletonPersistent<Globals>.Instance.campaignCurrentBattleTerritory.territoryOwnerIndex;
			}
			
			SingletonPersistent<Globals>.Instance.campaignCurrentBattleTerritory.territoryOwnerIndex = winningPlayerIndex;
			SingletonPersistent<Globals>.Instance.campaignBattleWinnerIndex = winningPlayerIndex;
			
			for (int i = 0; i < objectsInMission.Count; i++){
				if (objectsInMission[i] != null) {
					ObjectManager manager = objectsInMission[i].GetComponent<ObjectManager>();
					if (manager != null) {
						if (manager.myObjectStats.objectType == ObjectType.Ship && manager.myObjectStatus != ObjectStatusType.Destroyed && manager.myObjectStatus != ObjectStatusType.LeftBattle) {
							// Surviving ships gain 10 captain experience if their owner is the
							// winning player and 5 otherwise, capped at 100, so 95 plus 10 gives
							// 100.
							int expGain = 5;
							if (manager.myObjectStats.objectOwnerIndex == winningPlayerIndex){
								expGain = 10;
							}
					
							manager.myObjectStats.objectCaptain.captainExperience = Mathf.Min(100, manager.myObjectStats.objectCaptain.captainExperience + expGain);
						}
					}
				}
			}
		}
	
		HUDManager.Instance.GameOver(winningTeam);
		
		// The music switches only when a playlist controller exists.
		if (PlaylistController.Instances.Count > 0){
			MasterAudio.ChangePlaylistByName("MenuMusic", true);	
		}
	}
	
	
	public void RestartBattle()
	{
		Injector.GetFirst<ILevelService>().ResetLevel();
	}
	
	
	public void ReturnToMainMenu()
	{
		// Campaign battles return to the campaign map scene; other modes go to the main menu
		// through the level service.
		if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.SinglePlayerCampaign){
			Application.LoadLevel("CampaignMap");
		}else{			
			var levelService = Injector.GetFirst<ILevelService>();
			levelService.LoadMain();
		}
	}
}
