/*
 * Runs the fleet setup menu as a three-stage state machine: hidden, ship selection and turret
 * selection. Awake builds display catalogs of ship and turret stats. StartFleetSetup sets a
 * prestige budget and a derived captain XP budget, then opens ship selection. Add buttons spend
 * prestige to place ships into the first free of ten slots, and editing a ship opens turret slots
 * and, in the main menu, a captain list. UI buttons and spawned ships carry integer names that
 * index the shared arrays. currentShipIndex and currentTurretSlotIndex carry the selection between
 * calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class FleetSetupMenuManager : MonoBehaviour
{
	/// <summary>
	/// BackButtonPressed steps back one stage: turret selection returns to ship selection, and ship
	/// selection closes the menu.
	/// </summary>
	public enum FleetSetupMenuStages
	{
		Hidden,
		ShipSelection,
		TurretSelection
	}
	public GameObject shipCreatorPrefab;
	public GameObject fleetSetupUIPrefab;
	public Camera fleetUICamera;

	/// <summary>
	/// These are spawn points per fleet slot; the ship in slot i is placed at
	/// selectedFleetTransforms[i].
	/// </summary>
	public Transform[] selectedFleetTransforms;

	public GameObject[] shipModels;
	public GameObject[] shipModelsDemo;
	public GameObject[] turretModels;

	/// <summary>
	/// This is the prestige budget: adding ships and captain customization spend it, and deleting
	/// ships refunds it.
	/// </summary>
	public int availablePrestigePoints;
	public int availableXPPoints;
	public FactionType currentFaction;

	[HideInInspector]
	public ObjectStats[] selectedShips;
	/// <summary>
	/// Awake sets this, so it refers to the most recently awakened instance.
	/// </summary>
	public static FleetSetupMenuManager Instance;

	/// <summary>
	/// The array order fixes which class each ship add button creates; availableShips is built in
	/// the same order.
	/// </summary>
	ShipClassType[] availableShipClasses = new ShipClassType[] {ShipClassType.Frigate,
		ShipClassType.Destroyer,
		ShipClassType.Submarine,
		ShipClassType.Cruiser,
		ShipClassType.Carrier,
		ShipClassType.Battleship
	};

	/// <summary>
	/// This array replaces availableShipClasses when Globals is in demo mode, both for the catalog
	/// and for added ships.
	/// </summary>
	ShipClassType[] availableShipClassesDemo = new ShipClassType[] {ShipClassType.Frigate,
		ShipClassType.Destroyer,
		ShipClassType.Cruiser
	};
	
	/// <summary>
	/// These are all turret choices; TurretSlotSelected filters them per slot size.
	/// </summary>
	TurretClassType[] availableTurretClasses = new TurretClassType[] {TurretClassType.AA,
		TurretClassType.Heavy,
		TurretClassType.Medium,
		TurretClassType.Standard,
		TurretClassType.Torpedo,
		TurretClassType.TorpedoTube,
		TurretClassType.DeckGun,
		TurretClassType.DepthCharges
	};

	/// <summary>
	/// Swipe and drag only pan the camera while this is None.
	/// </summary>
	EasyTouch.GestureType currentGesture;

	ObjectStats[] availableShips;
	TurretStats[] availableTurretsAll;
	/// <summary>
	/// This holds the filtered turret list for the current slot; turret add buttons index into it,
	/// so TurretSlotSelected must run first.
	/// </summary>
	TurretStats[] availableTurretsForSelectedSlot;

	/// <summary>
	/// This array runs parallel to selectedShips: a ship's stats and its spawned object share one
	/// slot index.
	/// </summary>
	GameObject[] selectedShipObjects;

	int maxShipCount = 10;
	/// <summary>
	/// A value of -1 means no ship is selected.
	/// </summary>
	int currentShipIndex;
	int currentTurretSlotIndex;
	[HideInInspector]
	public FleetSetupMenuStages currentMenuStage;
	
	CaptainStats[] currentCaptainsList;
	/// <summary>
	/// These hold the pending prestige costs of the captain editor; they stay refunded into
	/// availablePrestigePoints until the edit is confirmed.
	/// </summary>
	int captainCustomizePrestigePerksCost;
	int captainCustomizePrestigeXPCost;
	int captainCustomizeXPValue;
	List<CaptainPerkType> captainCustomizePerksList;
	
	GameObject menuShips;
	GameObject cameraPath;
	GameObject mainCamera;

	/// <summary>
	/// This is true only when setup starts from the MainMenu scene.
	/// </summary>
	bool showCaptains;

	void Awake ()
	{	
		//Create ShipCreator if missing
		GameObject shipCreator = GameObject.Find ("ShipCreator");
		if (shipCreator == null) {
			// Ship objects are spawned through ShipCreator.Instance, so one must exist before any
			// ship is added.
			Instantiate (shipCreatorPrefab);
		}

		Instance = this;
		this.name = "FleetSetupManager";
		currentMenuStage = FleetSetupMenuStages.Hidden;
		
		currentShipIndex = -1;
		
		selectedShipObjects = new GameObject[maxShipCount];
		selectedShips = new ObjectStats[maxShipCount];
		for (int i=0; i<selectedShips.Length; i++) {
			selectedShips [i] = null;
		}
		
		if (SingletonPersistent<Globals>.Instance.demoMode) {
			availableShips = new ObjectStats[availableShipClassesDemo.Length];
		} else {
			availableShips = new ObjectStats[availableShipClasses.Length];
		}
		
		// The catalog stats are built with the US faction and serve only for display and prices;
		// added ships are created again with currentFaction.
		for (int i=0; i<availableShips.Length; i++) {
			if (SingletonPersistent<Globals>.Instance.demoMode) {
				ObjectStats newShip = SingletonPersistent<StatsManager>.Instance.CreateShipStats (availableShipClassesDemo [i], false, FactionType.US);
				availableShips [i] = newShip;
			} else {
				ObjectStats newShip = SingletonPersistent<StatsManager>.Instance.CreateShipStats (availableShipClasses [i], false, FactionType.US);
				availableShips [i] = newShip;
			}
		}
		
		availableTurretsAll = new TurretStats[availableTurretClasses.Length];
		for (int i=0; i<availableTurretsAll.Length; i++) {
			TurretStats newTurret = SingletonPersistent<StatsManager>.Instance.CreateTurretStats (availableTurretClasses [i]);
			availableTurretsAll [i] = newTurret;
		}

		currentGesture = EasyTouch.GestureType.None;
		captainCustomizePerksList = new List<CaptainPerkType> ();
	}

	void Start ()
	{	
	}

	void OnEnable ()
	{
		//Subscribe and Unsubscribe to Gesture events
		EasyTouch.On_SimpleTap += OnTap;
		EasyTouch.On_Swipe += OnSwipe;
		EasyTouch.On_Drag += OnDrag;
		EasyTouch.On_PinchIn += OnPinchIn;
		EasyTouch.On_PinchOut += OnPinchOut;
		EasyTouch.On_PinchEnd += OnPinchEnd;
	}

	void OnDisable ()
	{
		EasyTouch.On_SimpleTap -= OnTap;
		EasyTouch.On_Swipe -= OnSwipe;
		EasyTouch.On_Drag -= OnDrag;
		EasyTouch.On_PinchIn -= OnPinchIn;
		EasyTouch.On_PinchOut -= OnPinchOut;
		EasyTouch.On_PinchEnd -= OnPinchEnd;
	}

	void OnSwipe (Gesture gesture)
	{
		/* Camera Movement */
		if (currentGesture != EasyTouch.GestureType.None)
			return;
		
		CameraControlManager.Instance.PanCamera (gesture.deltaPosition);
	}

	void OnTap (Gesture gesture)
	{
		// Spawned ships are renamed to their slot index, so ShipSelected can parse the tapped
		// object's name.
		if (gesture.pickObject != null && gesture.pickObject.CompareTag ("Ship")) {
			ShipSelected (gesture.pickObject);
		}
	}

	void OnDrag (Gesture gesture)
	{
		/* Camera Movement */
		if (currentGesture != EasyTouch.GestureType.None)
			return;
		
		CameraControlManager.Instance.PanCamera (gesture.deltaPosition);
	}

	void OnPinchIn (Gesture gesture)
	{
	}

	void OnPinchOut (Gesture gesture)
	{
	}

	void OnPinchEnd (Gesture gesture)
	{
	}

	public void BackButtonPressed ()
	{
		switch (currentMenuStage) {
		case FleetSetupMenuStages.ShipSelection:
			//Close menu
			currentMenuStage = FleetSetupMenuStages.Hidden;
			FleetSetupUIManager.Instance.ShowPrestigePoints (false, string.Empty);
			FleetSetupUIManager.Instance.ShowShipSelectionWindow (false, null);

			//Remove selected ships
			foreach (GameObject s in selectedShipObjects) {
				Destroy (s);
			}
			selectedShips = new ObjectStats[maxShipCount];
			
			break;
		case FleetSetupMenuStages.TurretSelection:
			// Leaving turret editing hides the turret and captain windows, shows the ship list
			// again and moves the camera back.
			currentMenuStage = FleetSetupMenuStages.ShipSelection;
			FleetSetupUIManager.Instance.ShowTurretSelectionWindow (false, null, TurretClassType.None);
			FleetSetupUIManager.Instance.ShowShipSelectionWindow (true, availableShips);
			FleetSetupUIManager.Instance.ShowCaptainSelectionWindow (false, null);
			CameraControlManager.Instance.ViewingPosition ();
			break;
		}
	}

	public void StartFleetSetup (int points, FactionType faction)
	{
		// Captains are only offered when setup starts from the main menu; that scene's decorative
		// ships are hidden and its camera path is paused.
		if (Application.loadedLevelName == "MainMenu") {
			showCaptains = true;

			//Hide the menu ships
			menuShips = GameObject.Find ("Ships");
			if (menuShips != null) {
				menuShips.SetActive (false);
			}

			cameraPath = GameObject.FindGameObjectWithTag ("CameraPath");
			if (cameraPath != null) {
				cameraPath.GetComponent<CameraPathAnimator> ().Pause ();
			}
			
			mainCamera = GameObject.FindGameObjectWithTag ("MainCamera");
			if (mainCamera != null) {
				// With the path animation paused, the camera is pinned at local (0, 0, -600)
				// facing forward.
				mainCamera.transform.localPosition = new Vector3 (0, 0, -600f);
				mainCamera.transform.localRotation = Quaternion.identity;
			}
		} else {
			showCaptains = false;
		}
				
		//Activate FleetUI
		EasyTouch.instance.nGUICameras.Add (fleetUICamera);

		//Set available Prestige Points
		availablePrestigePoints = points;

		//Set available XP points
		availableXPPoints = points / (int)SingletonPersistent<Globals>.Instance.captainXPPrestigeDivider;

		currentFaction = faction;

		//Show ship selection menu
		currentMenuStage = FleetSetupMenuStages.ShipSelection;
		currentShipIndex = -1;
		FleetSetupUIManager.Instance.ShowPrestigePoints (true, availablePrestigePoints.ToString ());
		FleetSetupUIManager.Instance.ShowShipSelectionWindow (true, availableShips);
		FleetSetupUIManager.Instance.ShowXPPoints (showCaptains);
		if (showCaptains) {
			FleetSetupUIManager.Instance.UpdateXPPoints (availableXPPoints.ToString ());
		}
		
		//Clear any existing ships
		for (int i=0; i<selectedShips.Length; i++) {
			selectedShips [i] = null;
		}
		// The camera centres on the first fleet slot.
		CameraControlManager.Instance.MoveAndZoomToPosition (selectedFleetTransforms [0].position, -350f);
	}

	public void ClearSelectedShips ()
	{
		for (int i=0; i<selectedShips.Length; i++) {
			selectedShips [i] = null;
		}
		foreach (GameObject s in selectedShipObjects) {
			Destroy (s);
		}
	}

	public void CloseFleetSetup ()
	{
		EasyTouch.instance.nGUICameras.Remove (fleetUICamera);
		// A turret-stage menu is first stepped back so the turret and captain windows close.
		if (currentMenuStage == FleetSetupMenuStages.TurretSelection) {
			BackButtonPressed ();
		}

		FleetSetupUIManager.Instance.ShowPrestigePoints (false, null);
		FleetSetupUIManager.Instance.ShowShipSelectionWindow (false, null);
		FleetSetupUIManager.Instance.ShowShipEditSelector (false, null);

		ClearSelectedShips ();
		
		//Show the menu ships
		if (Application.loadedLevelName == "MainMenu") {
			if (this.menuShips != null) {
				menuShips.SetActive (true);
			}
			if (this.cameraPath != null) {
				cameraPath.GetComponent<CameraPathAnimator> ().Play ();
			}
		}
	}

	public void ShowShipSelectionStage ()
	{
		if (currentMenuStage == FleetSetupMenuStages.TurretSelection) {
			BackButtonPressed ();
		}
	}

	public void ShipSelectionAddButtonPressed (GameObject sender)
	{
		int buttonNo = 0;
		// The index is reset so the final ShipSelected call selects the new ship instead of
		// toggling the selection off.
		currentShipIndex = -1;
		if (int.TryParse (sender.name, out buttonNo)) {

			//Check ship count limit
			bool limitStillNotReached = false;
			// The limit is reached only when no slot among the ten is null.
			for (int i=0; i<selectedShips.Length; i++) {
				if (selectedShips [i] == null) {
					limitStillNotReached = true;
				}
			}
			if (!limitStillNotReached) {
				ShowMessage ("mFleetLimit");
				return;
			}

			//Check Prestige Points availability
			if (availablePrestigePoints >= (int)availableShips [buttonNo].objectPrestigeValue) {

				//Show edit tip
				if (SingletonPersistent<Globals>.Instance.saveShipEditMessage < 1) {
					// The tip is shown only once, and the flag is stored in PlayerPrefs so it
					// stays set across sessions.
					SingletonPersistent<Globals>.Instance.saveShipEditMessage = 1;
					if (Application.loadedLevelName == "MainMenu") {
						ShowMessage ("mShipEditTipCaptains");
					} else {
						ShowMessage ("mShipEditTip");
					}
					PlayerPrefs.SetInt ("shipEditMessage", SingletonPersistent<Globals>.Instance.saveShipEditMessage);
					PlayerPrefs.Save();
				}
				
				//Deduct Prestige Points
				availablePrestigePoints -= (int)availableShips [buttonNo].objectPrestigeValue;
				FleetSetupUIManager.Instance.ShowPrestigePoints (true, availablePrestigePoints.ToString ());
				
				//Add selected ship
				int firstFreeSelectedShipIndex = 0;
				for (int i=0; i<selectedShips.Length; i++) {
					if (selectedShips [i] == null) {
						if (SingletonPersistent<Globals>.Instance.demoMode) {
							selectedShips [i] = SingletonPersistent<StatsManager>.Instance.CreateShipStats (availableShipClassesDemo [buttonNo], false, currentFaction);
						} else {
							selectedShips [i] = SingletonPersistent<StatsManager>.Instance.CreateShipStats (availableShipClasses [buttonNo], false, currentFaction);
						}
						firstFreeSelectedShipIndex = i;
						break;
					}
				}
				selectedShipObjects [firstFreeSelectedShipIndex] = ShipCreator.Instance.CreateObjectAtPosition (ObjectType.Ship, selectedShips [firstFreeSelectedShipIndex], selectedFleetTransforms [firstFreeSelectedShipIndex], firstFreeSelectedShipIndex);
				selectedShipObjects [firstFreeSelectedShipIndex].name = firstFreeSelectedShipIndex.ToString ();
				// The spawned ship's capsule collider radius is enlarged by 30% to make the ship
				// easier to pick.
				selectedShipObjects [firstFreeSelectedShipIndex].GetComponent<CapsuleCollider> ().radius *= 1.3f;
				ShipSelected (selectedShipObjects [firstFreeSelectedShipIndex]);
			} else {
				ShowMessage ("mFleetPrestigeLimit");
			}
		} else {
			Debug.LogError ("Cannot parse seleced ship button ID");
		}
	}

	public void TurretSelectionAddButtonPressed (GameObject sender)
	{
		int buttonNo = 0;
		if (int.TryParse (sender.name, out buttonNo)) {
		
			TurretClassType selectedTurretClass = availableTurretsForSelectedSlot [buttonNo].turretClass;
			// The slot's turret class is written into the ship stats first, because
			// ReplaceTurretOnObject is given those stats for the slot.
			selectedShips [currentShipIndex].turretClasses [currentTurretSlotIndex] = selectedTurretClass;
			Transform t = selectedShipObjects [currentShipIndex].GetComponent<ShipManager> ().turretPositions [currentTurretSlotIndex];
			ShipCreator.Instance.ReplaceTurretOnObject (t, selectedShips [currentShipIndex], currentTurretSlotIndex);
			FleetSetupUIManager.Instance.UpdateTurretButtonIcon (currentTurretSlotIndex, selectedTurretClass);
			FleetSetupUIManager.Instance.UpdateTurretSelection (buttonNo);
		} else {
			Debug.LogError ("Cannot parse selected turret ID");
		}
	}

	public void TurretSlotSelected (GameObject sender)
	{
		int buttonNo = 0;
		if (int.TryParse (sender.name, out buttonNo)) {
			currentTurretSlotIndex = buttonNo;
			
			// Slot rules: Tube slots take only TorpedoTube, and Deck slots take DeckGun or AA.
			// Fixed slots take only turrets sized Fixed. Any other slot takes turrets whose size
			// enum value is at most the slot's.
			TurretSizeType currentTurretSlotSize = selectedShips [currentShipIndex].turretSlotSizes [currentTurretSlotIndex];
			BetterList<TurretStats> availableLoadedTurretsList = new BetterList<TurretStats> ();
			for (int i=0; i<availableTurretsAll.Length; i++) {

				if (currentTurretSlotSize == TurretSizeType.Tube && availableTurretsAll [i].turretClass == TurretClassType.TorpedoTube) {
					availableLoadedTurretsList.Add (availableTurretsAll [i]);
				} else if (currentTurretSlotSize == TurretSizeType.Deck) {
					if (availableTurretsAll [i].turretClass == TurretClassType.DeckGun || availableTurretsAll [i].turretClass == TurretClassType.AA) {
						availableLoadedTurretsList.Add (availableTurretsAll [i]);
					}
				} else if (currentTurretSlotSize != TurretSizeType.Tube &&
						   currentTurretSlotSize != TurretSizeType.Deck &&
						   currentTurretSlotSize != TurretSizeType.Fixed &&
						   (int)availableTurretsAll [i].turretSize <= (int)currentTurretSlotSize) {

					availableLoadedTurretsList.Add (availableTurretsAll [i]);
				} else if (currentTurretSlotSize == TurretSizeType.Fixed && availableTurretsAll [i].turretSize == TurretSizeType.Fixed) {
					availableLoadedTurretsList.Add (availableTurretsAll [i]);
				}
			}

			availableTurretsForSelectedSlot = availableLoadedTurretsList.ToArray ();

			// The slot's current turret class is passed so the window can mark it.
			FleetSetupUIManager.Instance.ShowTurretSelectionWindow (true, availableLoadedTurretsList, selectedShips [currentShipIndex].turretClasses [currentTurretSlotIndex]);
			
		} else {
			Debug.LogError ("Cannot parse selected turret ID");
		}
	}

	public void TurretSlotCancelButtonPressed ()
	{
		BackButtonPressed ();
	}

	public void FlightSlotSelected (GameObject sender)
	{
	}

	public void CaptainHelpButtonSelected ()
	{
		ShowMessage ("mCaptainDesc");
	}

	public void CaptainSelectButtonPressed (GameObject sender)
	{
		int buttonNo = 0;
		if (int.TryParse (sender.name, out buttonNo)) {
			// The current captain's XP counts toward the check as if already refunded: with 20
			// available, a current captain of 30 and a new captain of 45, 50 ≥ 45 passes and 5 XP
			// remain.
			int validationXPPoints = availableXPPoints + (int)selectedShips [currentShipIndex].objectCaptain.captainExperience;
			if (validationXPPoints >= (int)currentCaptainsList [buttonNo].captainExperience) {
				availableXPPoints += (int)selectedShips [currentShipIndex].objectCaptain.captainExperience;
				availableXPPoints -= (int)currentCaptainsList [buttonNo].captainExperience;
				selectedShips [currentShipIndex].objectCaptain = currentCaptainsList [buttonNo];
				FleetSetupUIManager.Instance.UpdateCaptainSelection (buttonNo);
				FleetSetupUIManager.Instance.UpdateXPPoints (availableXPPoints.ToString ());
			} else {
				ShowMessage ("mXPLimit");
			}
		} else {
			Debug.LogError ("Cannot parse selected captain ID");
		}
	}

	public void CaptainCustomizeButtonPressed ()
	{
		// The captain's cost is XP divided by XP per prestige point plus the sum of the perk
		// costs. For example, 40 XP at 10 per point plus perks costing 3 and 2 is 9. That amount
		// is refunded while the editor is open so that the slider and perk checks work against the
		// full budget.
		int captainXP = selectedShips [currentShipIndex].objectCaptain.captainExperience;
		captainCustomizeXPValue = captainXP;
		captainCustomizePrestigeXPCost = captainXP / (int)SingletonPersistent<Globals>.Instance.captainXPperPrestigePoint;
		// This assigns the captain's own list, not a copy, so perk toggles change that list
		// directly until confirm.
		captainCustomizePerksList = selectedShips [currentShipIndex].objectCaptain.captainPerks;
		FleetSetupUIManager.Instance.ShowCaptainCustomizeWindow (true, captainCustomizePerksList);

		//Count perk costs
		captainCustomizePrestigePerksCost = 0;
		
		for (int i=0; i<captainCustomizePerksList.Count; i++) {
			captainCustomizePrestigePerksCost += SingletonPersistent<Globals>.Instance.captainPerkCosts [captainCustomizePerksList [i]];
		}

		//Give back prestige points
		availablePrestigePoints += captainCustomizePrestigeXPCost + captainCustomizePrestigePerksCost;
		FleetSetupUIManager.Instance.ChangeCustomCaptainXP (captainXP);
		FleetSetupUIManager.Instance.UpdateCustomCaptainPrestigeCost (captainCustomizePrestigeXPCost + captainCustomizePrestigePerksCost);
	}

	public void CaptainCuztomizeXPSliderChanged ()
	{
		// The slider's 0–1 value maps to 0–100 XP.
		captainCustomizeXPValue = (int)(UIProgressBar.current.value * 100);
		// XP is capped at 100 and at what the available prestige less the pending perks can pay
		// for; 3 points at 10 XP per point caps it at 30.
		captainCustomizeXPValue = Mathf.Clamp (captainCustomizeXPValue, 0, Mathf.Min (100, (availablePrestigePoints - captainCustomizePrestigePerksCost) * (int)SingletonPersistent<Globals>.Instance.captainXPperPrestigePoint));

		// Integer division truncates: 35 XP at 10 per point costs 3 points.
		captainCustomizePrestigeXPCost = captainCustomizeXPValue / (int)SingletonPersistent<Globals>.Instance.captainXPperPrestigePoint;
		FleetSetupUIManager.Instance.ChangeCustomCaptainXP (captainCustomizeXPValue);
		FleetSetupUIManager.Instance.UpdateCustomCaptainPrestigeCost (captainCustomizePrestigeXPCost + captainCustomizePrestigePerksCost);
	}

	public void CaptainCustomizeConfirmButtonPressed ()
	{
		FleetSetupUIManager.Instance.ShowCaptainCustomizeWindow (false, null);

		//Take the Prestige Points
		availablePrestigePoints -= captainCustomizePrestigeXPCost + captainCustomizePrestigePerksCost;
		FleetSetupUIManager.Instance.ShowPrestigePoints (true, availablePrestigePoints.ToString ());

		// Without a slider move, captainCustomizeXPValue is still the XP the editor opened with.
		selectedShips [currentShipIndex].objectCaptain.captainExperience = captainCustomizeXPValue;
		// The copy is made before Clear, because the working list is the captain's former list
		// object; clearing it first would erase the new perks.
		selectedShips [currentShipIndex].objectCaptain.captainPerks = new List<CaptainPerkType> (captainCustomizePerksList);

		captainCustomizePerksList.Clear ();
	}

	public void SelectCaptainPerk (GameObject sender)
	{
		int perkNumber = 0;
		if (int.TryParse (sender.name, out perkNumber)) {
			// A perk button toggles: the first press adds the perk if affordable, and the next
			// press removes it and drops its pending cost.
			if (!captainCustomizePerksList.Contains ((CaptainPerkType)perkNumber)) {

				// The perk must fit in what is left after the pending XP and perk costs. For
				// example, with 10 available, an XP cost of 4 and perks of 3, only 3 remain, so a
				// perk costing 5 is refused.
				if (availablePrestigePoints - captainCustomizePrestigeXPCost - captainCustomizePrestigePerksCost >= SingletonPersistent<Globals>.Instance.captainPerkCosts [(CaptainPerkType)perkNumber]) {
					captainCustomizePrestigePerksCost += SingletonPersistent<Globals>.Instance.captainPerkCosts [(CaptainPerkType)perkNumber];
					captainCustomizePerksList.Add ((CaptainPerkType)perkNumber);
					FleetSetupUIManager.Instance.UpdateCustomCaptainPrestigeCost (captainCustomizePrestigePerksCost + captainCustomizePrestigeXPCost);
				} else {
					ShowMessage ("mXPLimit");
				}
			} else {
				captainCustomizePrestigePerksCost -= SingletonPersistent<Globals>.Instance.captainPerkCosts [(CaptainPerkType)perkNumber];
				captainCustomizePerksList.Remove ((CaptainPerkType)perkNumber);
				FleetSetupUIManager.Instance.UpdateCustomCaptainPrestigeCost (captainCustomizePrestigePerksCost + captainCustomizePrestigeXPCost);
			}
		} else {
			Debug.LogError ("Cannot parse selected captain perk ID");
		}
	}

	public void ShipSelected (GameObject sender)
	{
		int buttonNo = 0;
		if (int.TryParse (sender.name, out buttonNo)) {
			if (currentMenuStage == FleetSetupMenuStages.ShipSelection) {
				
				// Selecting the already selected ship deselects it and hides the edit selector.
				if (currentShipIndex == buttonNo) {
					FleetSetupUIManager.Instance.ShowShipEditSelector (false, null);
					currentShipIndex = -1;
				} else {
					
					currentShipIndex = buttonNo;
					FleetSetupUIManager.Instance.ShowShipEditSelector (true, sender);
				}

			} else if (currentMenuStage == FleetSetupMenuStages.TurretSelection) {
				//Switch from turret customization to ship selection
				currentShipIndex = -1;
				BackButtonPressed ();
			}
		} else {
			Debug.LogError ("Cannot parse seleced ship ID");
		}
	}

	public void EditShipButtonSelected ()
	{
		FleetSetupUIManager.Instance.ShowShipEditSelector (false, selectedFleetTransforms [currentShipIndex].gameObject);
		currentMenuStage = FleetSetupMenuStages.TurretSelection;
		CameraControlManager.Instance.TurretSetupPosition (selectedFleetTransforms [currentShipIndex]);

		FleetSetupUIManager.Instance.ShowShipSelectionWindow (false, null);
		// Turret stats are gathered in child order, which sets the order of the turret slot
		// buttons.
		TurretManager[] tMans = selectedShipObjects [currentShipIndex].GetComponentsInChildren<TurretManager> ();
		TurretStats[] tStats = new TurretStats[tMans.Length];
		for (int i=0; i<tMans.Length; i++) {
			tStats [i] = tMans [i].myTurretStats;
		}
		FleetSetupUIManager.Instance.AddTurretButtons (tStats, selectedShipObjects [currentShipIndex]);

		if (showCaptains) {
			List<CaptainStats> currentCaptainsListSortedByXP = new List<CaptainStats> ();
			// The generic zero-XP captain is always offered, so every ship has a captain to fall
			// back on.
			CaptainStats genericCaptain = new CaptainStats ();
			genericCaptain.captainName = "Generic";
			genericCaptain.captainExperience = 0;
			genericCaptain.availableForSingleBattles = true;
			genericCaptain.captainPerks = new List<CaptainPerkType> ();
			currentCaptainsListSortedByXP.Add (genericCaptain);

			int selectedCaptainIndex = 0;
			CaptainStats currentShipCaptain = new CaptainStats ();
			if (SingletonPersistent<Globals>.Instance.captainStats != null && SingletonPersistent<Globals>.Instance.captainStats.Length > 0) {
				for (int i=0; i<SingletonPersistent<Globals>.Instance.captainStats.Length; i++) {
					//Check if captain is available for single battles in the current faction
					if (SingletonPersistent<Globals>.Instance.captainStats [i].availableForSingleBattles && SingletonPersistent<Globals>.Instance.captainStats [i].faction == currentFaction) {
			
						//Check if captain is not selected by other ship already
						bool isAlreadyUsed = false;
						bool isCurrentShipCaptain = false;
						for (int k=0; k<selectedShips.Length; k++) {
							if (selectedShips [k] != null) {
								// Captains are compared by reference. A captain on another ship is
								// left out, and the one on this ship is listed and remembered for
								// preselection.
								if (selectedShips [k].objectCaptain == SingletonPersistent<Globals>.Instance.captainStats [i]) {
									if (k == currentShipIndex) {
										isCurrentShipCaptain = true;
									} else {
										isAlreadyUsed = true;
									}
								}
							}
						}
				
						if (!isAlreadyUsed) {
							currentCaptainsListSortedByXP.Add (SingletonPersistent<Globals>.Instance.captainStats [i]);
							if (isCurrentShipCaptain) {
								currentShipCaptain = currentCaptainsListSortedByXP [currentCaptainsListSortedByXP.Count - 1];
							}
						} 
					}
				}
			}

			// OrderBy is stable, so the generic captain, added first, stays ahead of other zero-XP
			// captains.
			currentCaptainsListSortedByXP = currentCaptainsListSortedByXP.OrderBy (x => (int)x.captainExperience).ToList ();

			currentCaptainsList = currentCaptainsListSortedByXP.ToArray ();
			for (int i=0; i<currentCaptainsList.Length; i++) {
				// If no listed captain matches, the index stays 0, the lowest-XP entry, which is
				// the generic captain unless a captain has less XP.
				if (currentCaptainsList [i] == currentShipCaptain) {
					selectedCaptainIndex = i;
					break;
				}
			}

			//Show edit tip
			if (SingletonPersistent<Globals>.Instance.saveShipEditWeaponMessage < 1) {
				SingletonPersistent<Globals>.Instance.saveShipEditWeaponMessage = 1;
				if (Application.loadedLevelName == "MainMenu") {
					ShowMessage ("mShipEditWeaponTipCaptains");
				} else {
					ShowMessage ("mShipEditWeaponTip");
				}
				PlayerPrefs.SetInt ("shipEditWeaponMessage", SingletonPersistent<Globals>.Instance.saveShipEditWeaponMessage);
				PlayerPrefs.Save ();
			}

			FleetSetupUIManager.Instance.ShowCaptainSelectionWindow (true, currentCaptainsList);
			FleetSetupUIManager.Instance.UpdateCaptainSelection (selectedCaptainIndex);
		}

	}

	public void DeleteShipButtonSelected ()
	{
		FleetSetupUIManager.Instance.ShowShipEditSelector (false, null);

		Destroy (selectedShipObjects [currentShipIndex]);

		//Give back prestige points
		availablePrestigePoints += (int)selectedShips [currentShipIndex].objectPrestigeValue;
		FleetSetupUIManager.Instance.ShowPrestigePoints (true, availablePrestigePoints.ToString ());
		
		availableXPPoints += (int)selectedShips [currentShipIndex].objectCaptain.captainExperience;
		FleetSetupUIManager.Instance.UpdateXPPoints (availableXPPoints.ToString ());

		selectedShips [currentShipIndex] = null;
		currentShipIndex = -1;
	}

	private void ShowMessage (string messageKey)
	{
		// The message appears as a warning notice in MainMenu and in the campaign message window
		// on CampaignMap; in other scenes nothing is shown.
		if (Application.loadedLevelName == "MainMenu") {
			Foundation.Notice.Warning (Mvvm.LocalizationService.Instance.Get (messageKey));
		} else if (Application.loadedLevelName == "CampaignMap") {
			CampaignUIManager.Instance.ShowMessageWindow (true, Mvvm.LocalizationService.Instance.Get (messageKey));
		}
	}
}
