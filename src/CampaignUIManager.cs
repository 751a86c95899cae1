/*
 * Drives the campaign map's NGUI interface: the territory mode selector, the stats panels anchored
 * to each territory, the territory object list, the fleet movement window, the resource labels and
 * the modal windows (options, confirmation, AI attack, timed messages, help, game over). Other
 * campaign code reaches it through the static Instance set in Awake. It reads game state from
 * Globals.Instance and CampaignManager.Instance and takes every user-facing string from
 * LocalizationService. Rows it creates are kept in BetterLists built in Start, so each panel can
 * destroy and release its old rows before rebuilding. It subscribes to
 * CampaignManager.fleetSetupShown while enabled, so the map panels hide whenever fleet setup is
 * shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mvvm;

public class CampaignUIManager : MonoBehaviour {


	public GameObject shopItemPrefab;
	public GameObject buyItemPrefab;
	public GameObject objectiveItemPrefab;
	public GameObject campaignFleetIconPrefab;
	public GameObject campaignFleetIconContainer;

	public GameObject territoryObjectItemPrefab;
	public GameObject fleetMoveSelectionItemPrefab;

	public UIWidget territoryModeSelector;
	public GameObject territoryAttackButton;
	public GameObject territoryMoveButton;
	public GameObject territoryBuildButton;
	public GameObject territoryReconButton;
	public UILabel territoryReconLabel;
	public GameObject territoryRepairButton;
	public GameObject territoryObjectList;
	public UILabel territoryObjectListEnemyForceLabel;
	public UIGrid territoryObjectListGrid;
	public GameObject doneButton;

	public bool fleetSetupMenuShowing;

	public GameObject nextTurnWindow;
	public UILabel nextTurnWindowLabel;
	public GameObject endTurnButton;

	public GameObject fleetMoveSelectionWindow;
	public UIGrid fleetMoveSelectionOriginGrid;
	public UIScrollView fleetMoveSelectionOriginScrollView;
	public UIGrid fleetMoveSelectionDestinationGrid;
	public UIScrollView fleetMoveSelectionDestinationScrollView;
	public UILabel fleetMoveSelectionEngageButtonLabel;
	public UILabel fleetMoveSelectionWindowEnemyForceLabel;
	public UILabel fleetMoveSelectionWindowOriginNameLabel;
	public UILabel fleetMoveSelectionWindowDestinationNameLabel;
	public UISprite fleetMoveSelectionWindowEngageIcon;

	public UILabel prestigePointsLabel;
	public UILabel reconFlightsLabel;

	public GameObject optionsMenu;
	public UISlider musicVolumeSlider;

	public GameObject confirmationWindow;
	public UILabel confirmationMessageLabel;

	public GameObject aiAttackWindow;
	public UILabel aiAttackMessageLabel;

	public GameObject messageWindow;
	public UILabel messageWindowLabel;

	public GameObject gameOverWindow;
	public GameObject gameOverCloseButton;
	public UILabel gameOverTitleLabel;
	public UILabel gameOverSubTitleLabel;
	public UISprite gameOverFlag;
	public UILabel gameOverDescriptionLabel;
	public UILabel gameOverTurnsLabel;
	public UILabel gameOverPointsLabel;
	public UIGrid gameOverShipGrid;
	public GameObject gameOverShipPrefab;
	/// <summary>
	/// Sets the order of rows in the game-over ship grid; each value is also cast to int to index
	/// shipProfileWidths and playerCampaignShipsDestroyed.
	/// </summary>
	ShipClassType[] gameOverShipClasses = new ShipClassType[]{ShipClassType.Frigate, ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.Cruiser, ShipClassType.Carrier, ShipClassType.Battleship};

	public GameObject[] helpWindowImagePrefabs;
	public GameObject helpWindow;
	public GameObject helpWindowItemPrefab;
	public UITable helpWindowTable;
	private bool helpWindowCreated;
	/// <summary>
	/// Maps a display position to a help image prefab index and a title number, and helpItemKeys is
	/// read at the same position. For example, position 1 reads order 9, so it uses title key
	/// "helpCampaign09Title", description helpItemKeys[1] and helpWindowImagePrefabs[9].
	/// </summary>
	int[] helpItemOrder = new int[]{0, 9, 1, 2, 3, 4, 5, 6, 7, 8};
	string[] helpItemKeys = new string[]{"helpCampaign00", "helpCampaign09", "helpCampaign01", "helpCampaign02", "helpCampaign03", "helpCampaign04", "helpCampaign05", "helpCampaign06", "helpCampaign07", "helpCampaign08"};

	/// <summary>
	/// Assigned in Awake, so the last instance to awaken is the one other code reaches.
	/// </summary>
	public static CampaignUIManager Instance;
	
	BetterList<GameObject> shopItemObjects;
	Dictionary<GameObject, ObjectiveStats> objectiveItemList;
	/// <summary>
	/// Rows of the fleet movement window from both grids, in the order they were added; SelectShip
	/// indexes into it and each row's name is its position here.
	/// </summary>
	BetterList<GameObject> fleetMoveSelectionList;
	/// <summary>
	/// Rows of the territory object list, kept so the next show or hide can destroy them.
	/// </summary>
	BetterList<GameObject> territoryObjectListList;
	/// <summary>
	/// One stats panel per territory added through AddTerritoryStats; FleetSetup toggles them all
	/// together.
	/// </summary>
	BetterList<GameObject> territoryStatsList;
	
	void Awake(){
		Instance = this;
	}
	
	void Start () {
		// The lists are created here and not in field initializers, so any method that touches
		// them must run after Start.
		fleetMoveSelectionList = new BetterList<GameObject>();
		territoryObjectListList = new BetterList<GameObject>();
		territoryStatsList = new BetterList<GameObject>();
		// Copies the stored music volume into the options slider so it opens showing the current
		// setting.
		musicVolumeSlider.value = Globals.Instance.musicVolume;
	}
		
	void Update () {
		
	}
	
	void OnEnable(){
		// Pairs with the unsubscribe in OnDisable, so the static event never calls a disabled or
		// destroyed manager.
		CampaignManager.fleetSetupShown += FleetSetup;
	}
	
	void OnDisable(){
		CampaignManager.fleetSetupShown -= FleetSetup;
	}
	
	// territory selection methods

	public void ShowModeSelector(bool show, BetterList<TerritoryModeType> availableModes){
		// select correct mode container anchor and visuals
		
		territoryAttackButton.SetActive(false);
		territoryMoveButton.SetActive(false);
		territoryBuildButton.SetActive(false);
		territoryReconButton.SetActive(false);
		territoryRepairButton.SetActive(false);
		
		// All five buttons are cleared first, and each available mode then turns its own button
		// back on. Attack anchors the selector to the destination territory and every other mode
		// anchors it to the origin, so when several modes are passed the last one in the list
		// decides the anchor. availableModes is read only when show is true, which is why
		// FleetSetup can pass null.
		if(show){
			for(int i = 0; i < availableModes.size; i++){
				switch(availableModes[i]){
				case TerritoryModeType.Attack:
					territoryModeSelector.SetAnchor(CampaignManager.Instance.destinationTerritory);
					territoryAttackButton.SetActive(true);
					break;
				case TerritoryModeType.Move:
					territoryModeSelector.SetAnchor(CampaignManager.Instance.originTerritory);
					territoryMoveButton.SetActive(true);
					break;
				case TerritoryModeType.Build:
					territoryModeSelector.SetAnchor(CampaignManager.Instance.originTerritory);
					territoryBuildButton.SetActive(true);
					break;
				case TerritoryModeType.Recon:
					territoryModeSelector.SetAnchor(CampaignManager.Instance.originTerritory);
					territoryReconButton.SetActive(true);
					// The text is the localized "bRecon" string, a space, then the current
					// player's recon count and reconTotal joined by a slash; a count of 2 and a
					// total of 3 ends in "2/3".
					territoryReconLabel.text = LocalizationService.Instance.Get("bRecon") + " " + Globals.Instance.playerList[(int)Globals.Instance.campaignCurrentPlayerIndex].playerCampaignReconCount+"/"+CampaignManager.Instance.reconTotal;
					break;
				case TerritoryModeType.Repair:
					territoryModeSelector.SetAnchor(CampaignManager.Instance.originTerritory);
					territoryRepairButton.SetActive(true);
					break;
				}
			}
		}
		
		// The root is toggled after the buttons, so a hide call also leaves every button off for
		// the next show.
		territoryModeSelector.gameObject.SetActive(show);
	}
	
	public void UpdateResources(){
		// Both labels read the player at campaignCurrentPlayerIndex, so call this again after the
		// current player changes.
		prestigePointsLabel.text = Globals.Instance.playerList[(int)Globals.Instance.campaignCurrentPlayerIndex].playerPrestigePoints.ToString();
		reconFlightsLabel.text = Globals.Instance.playerList[(int)Globals.Instance.campaignCurrentPlayerIndex].playerCampaignReconCount+"/"+CampaignManager.Instance.reconTotal;
	}
	
	public void SelectShip(bool isSelected, int shipIndex){
		// mark ship as selected and change color on the UI
		Color rowColor = new Color(0.33f, 0.33f, 0.33f, 0.5f);

		// A selected row turns green at 0.75 alpha and a deselected row returns to grey at 0.5
		// alpha. Origin rows are added before destination rows, so the first n indexes are the n
		// origin ships.
		if(isSelected){
			rowColor = new Color(0f, 1f, 0f, 0.75f);
		}

		fleetMoveSelectionList[shipIndex].transform.Find("Background").GetComponent<UISprite>().color = rowColor;
	}
	
	public void NextTurnWindow(bool show){
		nextTurnWindow.SetActive(show);
		
		if(show){
			// Player and turn indexes are stored zero-based and shown plus one, so player index 0
			// on turn index 4 shows player 1 and turn 5.
			nextTurnWindowLabel.text = LocalizationService.Instance.Get("mPlayer")+" "+((int)Globals.Instance.campaignCurrentPlayerIndex+1)+"\n"+LocalizationService.Instance.Get("mTurn")+" "+((int)Globals.Instance.campaignCurrentTurnNumber+1);
		}
	}
	
	public void ShowEndTurnButton(bool showButton){
		endTurnButton.SetActive(showButton);
	}
	
	public void ShowFleetSetupDoneButton(bool showButton){
		// The done and end-turn buttons are kept mutually exclusive during fleet setup.
		doneButton.SetActive(showButton);
		endTurnButton.SetActive(!showButton);
	}
	
	// stats panels
	public GameObject AddTerritoryStats(TerritoryManager manager){
		// The panel is a child of the shared icon container and anchored to the territory object
		// so it follows it on screen. It is filled immediately and recorded for FleetSetup, and
		// the returned object is what callers pass back to UpdateTerritoryStats and
		// TerritorySelected.
		GameObject newItem = NGUITools.AddChild(campaignFleetIconContainer, campaignFleetIconPrefab);
		newItem.GetComponent<UIWidget>().SetAnchor(manager.gameObject);
		UpdateTerritoryStats(manager, newItem);
		territoryStatsList.Add(newItem);
		return newItem;
	}
	
	public void UpdateTerritoryStats(TerritoryManager manager, GameObject statsObject){
		// Child widgets are found by fixed names, so the prefab must keep them. The flag sprite
		// comes from the owning player's faction, and the name uses the key "territory" plus the
		// index, e.g. "territory3" for index 3.
		statsObject.transform.Find("Flag").GetComponent<UISprite>().spriteName = "HUD_Flag_" + Globals.Instance.playerList[manager.myTerritoryStats.territoryOwnerIndex].playerFaction.ToString();
		statsObject.transform.Find("NameLabel").GetComponent<UILabel>().text = LocalizationService.Instance.Get("territory"+manager.myTerritoryStats.territoryIndex);
		statsObject.transform.Find("PrestigePointsValueLabel").GetComponent<UILabel>().text = manager.myTerritoryStats.territoryPrestigeValue.ToString();
		
		UILabel shipCountLabel = statsObject.transform.Find("ShipCounterLabel").GetComponent<UILabel>();
		UISprite shipProfile = statsObject.transform.Find("ShipProfile").GetComponent<UISprite>();
		UISprite hqIcon = statsObject.transform.Find("HQIcon").GetComponent<UISprite>();
		UISprite airfieldIcon = statsObject.transform.Find("AirfieldIcon").GetComponent<UISprite>();
		
		// With no ships, the counter and ship silhouette are hidden instead of showing 0.
		if(manager.shipsInTerritory.Count > 0){
			shipCountLabel.enabled = true;
			shipCountLabel.text = manager.shipsInTerritory.Count.ToString();
			shipProfile.enabled = true;
		} else {
			shipCountLabel.enabled = false;
			shipProfile.enabled = false;
		}
		
		if(manager.myTerritoryStats.territoryHasBase){
			hqIcon.enabled = true;
		} else {
			hqIcon.enabled = false;
		}
		
		// Reset on every refresh, then turned on if any ground force is an airfield; a null or
		// empty ground force list leaves it off.
		airfieldIcon.enabled = false;
		
		if(manager.groundForcesInTerritory != null && manager.groundForcesInTerritory.Count > 0){
			foreach(ObjectStats forceStats in manager.groundForcesInTerritory){
				if(forceStats.objectType == ObjectType.Airfield){
					airfieldIcon.enabled = true;
					break;
				}
			}
		}
	}
	
	public void TerritorySelected(bool selected, TerritoryManager manager, GameObject statsObject){
		// display on select icon (or not)
		Transform selectedGlow = statsObject.transform.Find("SelectedGlow");
		selectedGlow.GetComponent<UISprite>().enabled = selected;
		
		if(selected){
			TweenAlpha selectedGlowTween = selectedGlow.GetComponent<TweenAlpha>();
			// Restarting the tween replays the glow fade on each selection; on deselect only the
			// sprite is hidden and the tween is left alone.
			selectedGlowTween.ResetToBeginning();
			selectedGlowTween.enabled = selected;
		}
	}
	
	public void ShowTerritoryObjectList(bool show, TerritoryManager manager){
		// generate list of ship/fortification project live to be displayed 
		territoryObjectList.SetActive(show);
		
		if(show){
			// DestroyImmediate removes the old rows at once, so the Reposition below lays out only
			// the new children in this same frame.
			if(territoryObjectListList.size != 0){
				foreach(GameObject itemObject in territoryObjectListList){
					DestroyImmediate(itemObject);
				}
				territoryObjectListList.Release();
			}
			// Full contents are listed when the territory's owner is on the current player's team
			// or the territory has been reconned. Otherwise only the enemy-force label is shown,
			// and only if there are ships.
			if(Globals.Instance.playerList[manager.myTerritoryStats.territoryOwnerIndex].playerTeam == Globals.Instance.playerList[(int)Globals.Instance.campaignCurrentPlayerIndex].playerTeam || manager.myTerritoryStats.territoryHasBeenReconed){ 
				territoryObjectListEnemyForceLabel.enabled = false;

				for(int i = 0; i < manager.shipsInTerritory.Count; i++){
					AddTerritoryObjectListItem(manager.shipsInTerritory[i]);
				}
				for(int j = 0; j < manager.groundForcesInTerritory.Count; j++){
					AddTerritoryObjectListItem(manager.groundForcesInTerritory[j]);
				}
			} else {
				if(manager.shipsInTerritory.Count > 0){
					territoryObjectListEnemyForceLabel.enabled = true;
				} else {
					territoryObjectListEnemyForceLabel.enabled = false;
				}
			}

			// align grid
			territoryObjectListGrid.Reposition();
		} else {
			// The hide path never reads manager, so FleetSetup can pass null.
			foreach(GameObject itemObject in territoryObjectListList){
					DestroyImmediate(itemObject);
			}
		
			territoryObjectListList.Release();

			territoryObjectList.SetActive(false);
		}
	}
	
	private void AddTerritoryObjectListItem(ObjectStats stats){
		GameObject newItem = NGUITools.AddChild(territoryObjectListGrid.gameObject, territoryObjectItemPrefab);
		// The name is the row's zero-padded position, e.g. the fourth row is "003", so name order
		// matches the order rows were added.
		newItem.name = territoryObjectListList.size.ToString("000");
		newItem.transform.Find("NameLabel").GetComponent<UILabel>().text = stats.objectName;
		
		UISprite profileSprite = newItem.transform.Find("ShipProfile").GetComponent<UISprite>();
		
		if(stats.objectType == ObjectType.Ship){
			// Ships use the "ship" key and the ship-class width table, while other objects use the
			// "ground" key and the ground-force table indexed by objectType.
			newItem.transform.Find("ClassLabel").GetComponent<UILabel>().text = LocalizationService.Instance.Get("ship"+stats.shipClass).ToUpper();
			profileSprite.spriteName = "HUD_Icon_"+stats.shipClass;
			// MakePixelPerfect sets the native size, and BasedOnWidth then lets the height follow
			// when the width is set, so the silhouette keeps its proportions.
			profileSprite.MakePixelPerfect();
			profileSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			profileSprite.width = Globals.Instance.shipProfileWidths[(int)stats.shipClass];
			
			// The health bar is the current/max hull fraction, e.g. 30 of 120 hull points gives
			// 0.25.
			newItem.transform.Find("HealthBar").GetComponent<UISlider>().value = (float)stats.objectCurrentHullHP / (float)stats.objectMaxHullHP;
			
			UILabel movedLabel = newItem.transform.Find("StatusLabel").GetComponent<UILabel>();
			
			if(stats.shipHasMovedInCampaign){
				movedLabel.enabled = true;
			} else {
				movedLabel.enabled = false;
			}
		} else {
			newItem.transform.Find("ClassLabel").GetComponent<UILabel>().text = LocalizationService.Instance.Get("ground"+stats.objectType).ToUpper();
			profileSprite.spriteName = "HUD_Icon_"+stats.objectType;
			profileSprite.MakePixelPerfect();
			profileSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			profileSprite.width = Globals.Instance.groundForceProfileWidths[(int)stats.objectType];
			profileSprite.spriteName = "HUD_Icon_"+stats.objectType;
		}
		
		newItem.transform.Find("Flag").GetComponent<UISprite>().spriteName = "HUD_Flag_"+Globals.Instance.playerList[(int)stats.objectOwnerIndex].playerFaction.ToString();
		
		// add stats item to the list 
		territoryObjectListList.Add(newItem);
	}
	
	public void ShowFleetMovementWindow(bool show){
		fleetMoveSelectionWindow.SetActive(show);
		
		if(show){
			fleetMoveSelectionWindowOriginNameLabel.text = LocalizationService.Instance.Get("territory"+CampaignManager.Instance.originTerritoryManager.myTerritoryStats.territoryIndex);
			fleetMoveSelectionWindowDestinationNameLabel.text = LocalizationService.Instance.Get("territory"+CampaignManager.Instance.destinationTerritoryManager.myTerritoryStats.territoryIndex);
			
			
			if(CampaignManager.Instance.currentTerritoryMode == TerritoryModeType.Move){
				fleetMoveSelectionWindowEngageIcon.spriteName = "HUD_Icon_Move";
				fleetMoveSelectionEngageButtonLabel.text = LocalizationService.Instance.Get("bMove");
			} else {
				fleetMoveSelectionWindowEngageIcon.spriteName = "HUD_Icon_Fire";
				fleetMoveSelectionEngageButtonLabel.text = LocalizationService.Instance.Get("bAttack");
			}
			
			bool showDestinationGrid = false;
			
			// The destination contents are shown for a move, or for an attack on a reconned
			// territory; an unreconned attack target shows only the enemy-force label.
			if(CampaignManager.Instance.currentTerritoryMode == TerritoryModeType.Move || (CampaignManager.Instance.currentTerritoryMode == TerritoryModeType.Attack && CampaignManager.Instance.destinationTerritoryManager.myTerritoryStats.territoryHasBeenReconed)){ 
				showDestinationGrid = true;
			} else {
				showDestinationGrid = false;
			}
			
			fleetMoveSelectionWindowEnemyForceLabel.enabled = !showDestinationGrid;
			
		
			// The list holds rows from both grids, so clearing it empties the origin and
			// destination grids together.
			if(fleetMoveSelectionList.size != 0){
				foreach(GameObject itemObject in fleetMoveSelectionList){
					DestroyImmediate(itemObject);
				}
				fleetMoveSelectionList.Release();
			}

			for(int j = 0; j < CampaignManager.Instance.originTerritoryManager.shipsInTerritory.Count; j++){
				// Only origin rows are selectable, since the third argument true attaches the
				// click handler.
				AddShipToMovementGrid(CampaignManager.Instance.originTerritoryManager.shipsInTerritory[j], fleetMoveSelectionOriginGrid.gameObject, true);
			}


			if(showDestinationGrid){
				for(int j = 0; j < CampaignManager.Instance.destinationTerritoryManager.shipsInTerritory.Count; j++){
					AddShipToMovementGrid(CampaignManager.Instance.destinationTerritoryManager.shipsInTerritory[j], fleetMoveSelectionDestinationGrid.gameObject, false);
				}
				for(int j = 0; j < CampaignManager.Instance.destinationTerritoryManager.groundForcesInTerritory.Count; j++){
					AddShipToMovementGrid(CampaignManager.Instance.destinationTerritoryManager.groundForcesInTerritory[j], fleetMoveSelectionDestinationGrid.gameObject, false);
				}
				// The destination grid is repositioned only when it was filled.
				fleetMoveSelectionDestinationGrid.Reposition();
			}

			fleetMoveSelectionOriginGrid.Reposition();
			// Both scroll views are reset so a reopened window starts at the top of each list.
			fleetMoveSelectionOriginScrollView.ResetPosition();
			fleetMoveSelectionDestinationScrollView.ResetPosition();
		} else {
			// Closing uses the deferred Destroy, since no layout runs on these rows in the same
			// frame.
			foreach(GameObject itemObject in fleetMoveSelectionList){
					Destroy(itemObject);
			}
		
			fleetMoveSelectionList.Release();

		}
	}
	
	private void AddShipToMovementGrid(ObjectStats stats, GameObject parent, bool selectable){
		GameObject newItem = NGUITools.AddChild(parent, fleetMoveSelectionItemPrefab);
		// Because one list spans both grids, destination row names continue from the origin count;
		// for example, with three origin ships the first destination row is "003".
		newItem.name = fleetMoveSelectionList.size.ToString("000");
		
		// set HasMoved Flag
		UILabel movedLabel = newItem.transform.Find("ShipStatusLabel").GetComponent<UILabel>();

		if(stats.shipHasMovedInCampaign){
			movedLabel.enabled = true;
		} else {
			movedLabel.enabled = false;
		}

		// set ship type icon and owner icon
		UILabel nameLabel =	newItem.transform.Find("ShipName").GetComponent<UILabel>();
			
		nameLabel.text = stats.objectName;

		
		UISprite profileSprite = newItem.transform.Find("ShipProfile").GetComponent<UISprite>();
		if(stats.objectType == ObjectType.Ship){
			profileSprite.spriteName = "HUD_Icon_"+stats.shipClass;
			profileSprite.MakePixelPerfect();
			profileSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			profileSprite.width = Globals.Instance.shipProfileWidths[(int)stats.shipClass];
			// Ship rows append the localized class after " - " to the name; ground forces keep the
			// bare name.
			nameLabel.text = nameLabel.text + " - " + LocalizationService.Instance.Get("ship"+stats.shipClass);
		} else {
			profileSprite.spriteName = "HUD_Icon_"+stats.objectType;
			profileSprite.MakePixelPerfect();
			profileSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			profileSprite.width = Globals.Instance.groundForceProfileWidths[(int)stats.objectType];
		}
		
		newItem.transform.Find("Flag").GetComponent<UISprite>().spriteName = "HUD_Flag_"+Globals.Instance.playerList[(int)stats.objectOwnerIndex].playerFaction.ToString();
		
		// set healthbar
		
		
		if(stats.objectType == ObjectType.Ship){
			newItem.transform.Find("HealthBar").GetComponent<UISlider>().value = (float)stats.objectCurrentHullHP / (float)stats.objectMaxHullHP;

			// if ship
			// show turret layout
			UILabel forwardLabel = newItem.transform.Find("ForeTurretsLabel").GetComponent<UILabel>();
			UILabel portLabel = newItem.transform.Find("PortTurretsLabel").GetComponent<UILabel>();
			UILabel starboardLabel = newItem.transform.Find("StarboardTurretsLabel").GetComponent<UILabel>();
			UILabel mainLabel = newItem.transform.Find("MidTurretsLabel").GetComponent<UILabel>();
			UILabel aftLabel = newItem.transform.Find("AftTurretsLabel").GetComponent<UILabel>();
			
			// turretOrientations is read at the same index as turretClasses, so it must be at
			// least as long. Each turret's localized "turretLower" text plus " | " is appended to
			// the label for its orientation, on top of any text the prefab label already has.
			for(int i = 0; i < stats.turretClasses.Length; i++){
				switch(stats.turretOrientations[i]){
					case TurretOrientationType.Fore:
						forwardLabel.text = forwardLabel.text +  LocalizationService.Instance.Get("turretLower"+stats.turretClasses[i]) + " | ";
						break;
					case TurretOrientationType.Port:
						portLabel.text = portLabel.text + LocalizationService.Instance.Get("turretLower"+stats.turretClasses[i]) + " | ";
						break;
					case TurretOrientationType.Starboard:
						starboardLabel.text = starboardLabel.text + LocalizationService.Instance.Get("turretLower"+stats.turretClasses[i]) + " | ";
						break;
					case TurretOrientationType.Aft:
						aftLabel.text = aftLabel.text + LocalizationService.Instance.Get("turretLower"+stats.turretClasses[i]) + " | ";
						break;
					case TurretOrientationType.Centerline:
						mainLabel.text = mainLabel.text + LocalizationService.Instance.Get("turretLower"+stats.turretClasses[i]) + " | ";
						break;
				}
			}
		}
		
		// The click goes to CampaignControlManager.Instance.ShipSelected, which selects the ship
		// in that window.
		if(selectable){
			// make clickable
			UIEventListener.Get(newItem).onClick += CampaignControlManager.Instance.ShipSelected;
		}
		fleetMoveSelectionList.Add(newItem);
	}
	
	// set fleet setup menu visibility
	private void FleetSetup(bool show){
		// hide/show territory panels 
		for(int i = 0; i < territoryStatsList.size; i++){
			// The territory panels are hidden while fleet setup shows and restored when it closes.
			territoryStatsList[i].SetActive(!show);
		}
		
		// The flag is kept public for other code to read. On show, the selector and object list
		// are hidden with null arguments, since their hide paths never read them.
		fleetSetupMenuShowing = show;
		
		if(show){
			ShowModeSelector(false, null);
			ShowTerritoryObjectList(false, null);
		}
	}
	
	// option window methods
	public void ShowOptionsMenu(){
		// toggle 
		optionsMenu.SetActive(!optionsMenu.activeSelf);
		
		// Opening the options while the movement window is open cancels the pending move through
		// CampaignManager.
		if(optionsMenu.activeSelf && fleetMoveSelectionWindow.activeSelf){
			CampaignManager.Instance.CancelMoveOrder();
		}
	}
	
	public void ShowConfirmationWindow(bool show, string key){
		// hide options if showing
		if(optionsMenu.activeSelf){
			// Closes the options by toggling them, since ShowOptionsMenu only flips the current
			// state.
			ShowOptionsMenu();
		}

		confirmationWindow.SetActive(show);
		
		if(show){
			confirmationMessageLabel.text = LocalizationService.Instance.Get(key);
		}
	}
	
	public void ShowAIAttackWindow(bool show, string message){
		aiAttackWindow.SetActive(show);
		
		if(show){
			aiAttackMessageLabel.text = message;
		}
	}
	
	public void ShowMessageWindow(bool show, string message){
		messageWindow.SetActive(show);
		
		if(show){
			messageWindowLabel.text = message;
			// Any earlier timer is stopped first so it can't hide this newer message early; the
			// coroutine is started by name so it can be stopped by name.
			StopCoroutine("HideMessageWindow");
			// The delay is 0.09 s per character with a 3 s floor: 20 characters gives 1.8, so 3 s
			// is used, while 50 characters gives 4.5 s.
			float delay = Mathf.Max(3, messageWindowLabel.text.Length * 0.09f);
			StartCoroutine("HideMessageWindow", delay);
		}
	}
	
	IEnumerator HideMessageWindow(float delay){
		yield return new WaitForSeconds(delay);
		messageWindow.SetActive(false);
	}
	
	public void ShowHelpWindow(bool show){

		helpWindow.SetActive(show);
		if(show && optionsMenu.activeSelf) {ShowOptionsMenu();}

		// The items are built only on the first show; later shows reuse the same children.
		if(show && !helpWindowCreated){
			helpWindowCreated = true;
			
			// create help items in display order
			for(int i = 0; i < helpItemOrder.Length; i++){
				GameObject newItem = NGUITools.AddChild(helpWindowTable.gameObject, helpWindowItemPrefab);
				UILabel newItemLabel = newItem.transform.Find("DescriptionLabel").GetComponent<UILabel>();
				UILabel newItemTitle = newItem.transform.Find("TitleLabel").GetComponent<UILabel>();
				string leadingZero = string.Empty;
				// With ten entries i is always below 10, so each title key gets a 0 before its
				// number.
				if(i < 10){leadingZero = "0";}
				newItemTitle.text = LocalizationService.Instance.Get("helpCampaign"+leadingZero+(helpItemOrder[i])+"Title");
				newItemLabel.text = LocalizationService.Instance.Get(helpItemKeys[i]);
				NGUITools.AddChild(newItem.transform.Find("ImageContainer").gameObject, helpWindowImagePrefabs[helpItemOrder[i]]);
				// Each item is placed at the origin and the table Reposition below does the
				// layout.
				newItem.transform.localPosition = Vector3.zero;
			}
			
			helpWindowTable.Reposition();
		}
	}
	
	public void ShowGameOverWindow(int winningPlayerIndex, bool playerHasWon){
		gameOverWindow.SetActive(true);
		
		// set faction data 
		gameOverFlag.spriteName = "HUD_Flag_"+Globals.Instance.playerList[winningPlayerIndex].playerFaction.ToString();
		// The subtitle key is "m", the winner's faction name and "Victory".
		gameOverSubTitleLabel.text = LocalizationService.Instance.Get("m"+Globals.Instance.playerList[winningPlayerIndex].playerFaction.ToString() + "Victory");
		
		
		// set stats data
		gameOverTurnsLabel.text = Globals.Instance.campaignCurrentTurnNumber.ToString();
		// The points and destroyed counts always read player index 0, whoever won.
		gameOverPointsLabel.text = Globals.Instance.playerList[0].playerCampaignTotalPrestige.ToString();
			
		if(playerHasWon){ // on player win
			// A win routes the close button to the victory cutscene; a defeat routes it to the
			// main menu.
			UIEventListener.Get(gameOverCloseButton).onClick += CampaignManager.Instance.ShowVictoryCutscene;
			gameOverTitleLabel.text = LocalizationService.Instance.Get("hVictory");
			gameOverDescriptionLabel.text = LocalizationService.Instance.Get("mCampaignVictory"+Globals.Instance.playerList[winningPlayerIndex].playerFaction.ToString());
		} else { // on player defeat
			// On defeat the description key depends on the winner: a US winner gives
			// "mCampaignDefeatJP" and any other faction gives "mCampaignDefeatUS".
			if(Globals.Instance.playerList[winningPlayerIndex].playerFaction == FactionType.US){
				gameOverDescriptionLabel.text = LocalizationService.Instance.Get("mCampaignDefeatJP");
			} else {
				gameOverDescriptionLabel.text = LocalizationService.Instance.Get("mCampaignDefeatUS");
			}
			UIEventListener.Get(gameOverCloseButton).onClick += CampaignManager.Instance.ReturnToMainMenu;
			gameOverTitleLabel.text = LocalizationService.Instance.Get("hDefeat");
		}

		// populate ship grid
		for(int i = 0; i < gameOverShipClasses.Length; i++){
			// instantiate item
			GameObject newItem = NGUITools.AddChild(gameOverShipGrid.gameObject, gameOverShipPrefab);
			newItem.transform.Find("ShipClassLabel").GetComponent<UILabel>().text = LocalizationService.Instance.Get("ship"+gameOverShipClasses[i]);
			UISprite profileSprite = newItem.transform.Find("Icon").GetComponent<UISprite>();
		    profileSprite.spriteName = "HUD_Icon_"+gameOverShipClasses[i];
		    profileSprite.MakePixelPerfect();
		    profileSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		    // The icon width is capped at 170, so a class with a profile width of 240 is drawn 170
		    // wide.
		    profileSprite.width = Mathf.Min(170, Globals.Instance.shipProfileWidths[(int)gameOverShipClasses[i]]);
			
			// Each row shows player 0's destroyed count for that class, read by the class's int
			// value.
			newItem.transform.Find("ShipCounterLabel").GetComponent<UILabel>().text = Globals.Instance.playerList[0].playerCampaignShipsDestroyed[(int)gameOverShipClasses[i]].ToString();
		}
		
		gameOverShipGrid.Reposition();
	}
}
