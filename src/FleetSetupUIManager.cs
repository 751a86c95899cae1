/*
 * Builds and tears down NGUI widgets for a fleet setup menu: ship cards, turret cards, captain
 * cards, turret and flight slot buttons pinned over a chosen ship, and a captain perk panel. Each
 * Show method clones a prefab under a grid when asked to show, and destroys the clones when asked
 * to hide. The clones are kept in BetterList fields so the Update methods can reach an entry by
 * index. Clickable children are renamed to their index in the input array, and their clicks go to
 * FleetSetupMenuManager.Instance handlers. Awake must run before any other call, since it creates
 * every list and sets Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class FleetSetupUIManager : MonoBehaviour {
	
	#region vars
	
	public GameObject backButton;
	
	public GameObject shipSelectionWindow;
	public GameObject shipSelectionPrefab;
	public UIGrid shipSelectionGrid;
	public UIScrollBar shipSelectionScrollBar;
	
	/// <summary>
	/// Ship cards made by the last show, in input order; emptied when the ship window is hidden.
	/// </summary>
	private BetterList<GameObject> shipSelectionList;
	
	public AnchorToObject shipEditSelectorAnchor;
	public GameObject shipEditCloseButton;
	
	public GameObject turretSelectionPrefab;
	
	public AnchorToObject turretSelectorAnchor;
	public GameObject turretButtonPrefab;
	
	/// <summary>
	/// Turret cards share the ship window and grid. They are indexed as in the turrets list of the
	/// last ShowTurretSelectionWindow call.
	/// </summary>
	private BetterList<GameObject> turretSelectionList;
	/// <summary>
	/// Holds the turret slot buttons and then any flight buttons appended after them, so list
	/// positions and button names agree only for the turret part.
	/// </summary>
	private BetterList<GameObject> turretButtonList;
	
	public GameObject captainSelectionWindow;
	public GameObject captainSelectionPrefab;
	public UIGrid captainSelectionGrid;
	
	private BetterList<GameObject> captainSelectionList;
	
	public GameObject captainCuztomizeButton;
	
	public GameObject captainCustomizeWindow;
	public UILabel captainCustomizeNameLabel;
	public UILabel captainCustomizePrestigeCostLabel;
	public UILabel captainCustomizeXPLabel;
	public UISlider captainCustomizeXPSlider;
	public UIGrid captainCustomizePerkGrid;
	public GameObject captainCustomizePerkSelectionPrefab;
	/// <summary>
	/// Filled once in Awake; position i stands for CaptainPerkType value i+1.
	/// </summary>
	private BetterList<GameObject> captainCustomizePerksList;
	
	public GameObject pointsSection;
	public UILabel prestigePointsValueLabel;
	public GameObject xpPointsSection;
	public UILabel xpPointsValueLabel;
	#endregion
	
	#region startingAndDestroying
	/// <summary>
	/// Set in Awake; if more than one instance wakes, the last one is kept.
	/// </summary>
	public static FleetSetupUIManager Instance;
	
	/// <summary>
	/// Creates all lists here, so any later method that adds to or walks a list would hit null
	/// before Awake.
	/// </summary>
	private void Awake(){
		Instance = this;
		name = "FleetSetupUI";
		shipSelectionList = new BetterList<GameObject>();
		turretButtonList = new BetterList<GameObject>();
		turretSelectionList = new BetterList<GameObject>();
		captainSelectionList = new BetterList<GameObject>();
		captainCustomizePerksList = new BetterList<GameObject>();
		// The perk toggles are the perk grid's children, in CaptainPerkType order.
		foreach(Transform perkToggle in captainCustomizePerkGrid.transform){
			captainCustomizePerksList.Add(perkToggle.gameObject);
		}
		
	}
	
	private void Start () {
		
	}
	#endregion
	#region showingNGUIObjects
	public void ShowBackButton(bool show){
		backButton.SetActive(show);
	}
	
	/// <summary>
	/// Both references are checked, so either may be left unassigned. The label text is written
	/// even when hiding.
	/// </summary>
	public void ShowPrestigePoints(bool show, string pointsValue){
		if(prestigePointsValueLabel){
			prestigePointsValueLabel.text = pointsValue;
		}
		if(pointsSection){
			pointsSection.SetActive(show);
		}
	}
	
	public void ShowXPPoints(bool show){
		xpPointsSection.SetActive(show);
	}
	
	public void UpdateXPPoints(string pointsValue){
		xpPointsValueLabel.text = pointsValue;
	}
	
	/// <summary>
	/// Showing appends cards without clearing older ones, so cards from a previous show stay unless
	/// a hide comes in between. Hiding ignores ships.
	/// </summary>
	public void ShowShipSelectionWindow(bool show, ObjectStats[] ships){
		shipSelectionWindow.SetActive(show);
		if(show){
			
			for (int i = 0; i<ships.Length; i++){
				GameObject shipSelection = NGUITools.AddChild(shipSelectionGrid.gameObject, shipSelectionPrefab);
				// Lookup keys join a prefix with the enum name, so a class named X reads "shipX"
				// here and "shipNotesX" for the notes.
				shipSelection.transform.Find("NameSection/ShipClassLabel").GetComponent<UILabel>().text = 
					Mvvm.LocalizationService.Instance.Get("ship"+ships[i].shipClass.ToString());
				shipSelection.transform.Find("PrestigePointsSection/ShipPrestigeValueLabel").GetComponent<UILabel>().text = ships[i].objectPrestigeValue.ToString();
				shipSelection.transform.Find("StatsSection/SpeedLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("statsMaxSpeed")+" "+ships[i].shipMaxSpeed.ToString();
				shipSelection.transform.Find("StatsSection/HPLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("statsHP")+" "+ships[i].objectMaxHullHP.ToString();
				shipSelection.transform.Find("StatsSection/TurningRadiusLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("statsTurningRadius")+" "+ships[i].shipTurningRadius.ToString();
				shipSelection.transform.Find("StatsSection/WeaponsLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("statsTurrets")+" "+ships[i].turretSlotSizes.Length.ToString();
				// The cast with as yields null when no texture exists at that Resources path,
				// which leaves the card without a picture.
				shipSelection.transform.Find("ShipTexture").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/Menu_Ship_"+ships[i].shipClass.ToString()) as Texture;
				shipSelection.transform.Find("StatsSection/NotesLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("shipNotes"+ships[i].shipClass.ToString());
				
				UIEventListener.Get(shipSelection.transform.Find("AddButton").gameObject).onClick += FleetSetupMenuManager.Instance.ShipSelectionAddButtonPressed;
				
				// Renamed only after the Find calls that use the "AddButton" path. The third
				// ship's button, for example, is named "2".
				shipSelection.transform.Find("AddButton").name = i.ToString();
				
				shipSelectionList.Add(shipSelection);
			}
			
			// Reposition runs once after all children exist so the grid lays them out together;
			// the scroll bar then returns to the start.
			shipSelectionGrid.Reposition();
			shipSelectionScrollBar.value = 0f;
			shipSelectionScrollBar.ForceUpdate();
		}else{
			foreach(GameObject shipSelection in shipSelectionList){
				Destroy(shipSelection);
			}
			shipSelectionList.Release();
			// Requests unloading of assets that nothing references any more, such as the card
			// textures.
			Resources.UnloadUnusedAssets();
			shipSelectionScrollBar.value = 0f;
		}
	}
	
	/// <summary>
	/// anchorTarget is read only when showing, so it may be null on hide.
	/// </summary>
	public void ShowShipEditSelector(bool show, GameObject anchorTarget){
		if(show){
			shipEditSelectorAnchor.target = anchorTarget.transform;
		}
		shipEditSelectorAnchor.gameObject.SetActive(show);
	}
	
	public void ShowTurretSelectionWindow(bool show, BetterList<TurretStats> turrets, TurretClassType currentClass){
		// DestroyImmediate removes the old turret cards at once, not at frame end, so the
		// Reposition below does not lay them out again. The turret cards go into the same grid as
		// the ship cards.
		RemoveTurretSelections();
		shipSelectionWindow.SetActive(show);
		if(show){
			
			for (int i = 0; i<turrets.size; i++){
				GameObject turretSelection = NGUITools.AddChild(shipSelectionGrid.gameObject, turretSelectionPrefab);
				turretSelection.transform.Find("NameSection/TurretClassLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("turret"+turrets[i].turretClass.ToString());
				turretSelection.transform.Find("StatsSection/DamageLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("statsDamage")+" "+turrets[i].turretDamage.ToString();
				turretSelection.transform.Find("StatsSection/ExplosiveRadiusLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("statsExplosiveRadius")+" "+turrets[i].turretExplosionRadius.ToString();
				turretSelection.transform.Find("StatsSection/RangeLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("statsRange")+" "+turrets[i].turretRange.ToString();
				turretSelection.transform.Find("StatsSection/ShellsLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("statsShells")+" "+turrets[i].turretShellCount.ToString();
				turretSelection.transform.Find("StatsSection/ShotsPerTurnLabel").GetComponent<UILabel>().text = Mvvm.LocalizationService.Instance.Get("statsShotsPerTurn")+" "+turrets[i].turretShotsPerTurn.ToString();
				turretSelection.transform.Find("TurretTexture").GetComponent<UITexture>().mainTexture = Resources.Load("Textures/Menu_Turret_"+turrets[i].turretClass.ToString()) as Texture;
				
				UIEventListener.Get(turretSelection.transform.Find("AddButton").gameObject).onClick += FleetSetupMenuManager.Instance.TurretSelectionAddButtonPressed;
				// Every card whose class equals currentClass gets its toggle turned on.
				if(turrets[i].turretClass == currentClass){
					turretSelection.transform.Find("Toggle").GetComponent<UIToggle>().value = true;
				}
				turretSelection.transform.Find("AddButton").name = i.ToString();
				
				turretSelectionList.Add(turretSelection);
			}
			
			shipSelectionGrid.Reposition();
			shipSelectionScrollBar.ForceUpdate();
		}else{
			
			// Hiding also removes the slot buttons above the ship, but it keeps the turret cards
			// until the next call clears them.
			shipSelectionScrollBar.value = 0f;
			RemoveTurretButtons();
				
		}
	}
	
	/// <summary>
	/// index is a position in the turrets list of the last show.
	/// </summary>
	public void UpdateTurretSelection(int index){
		turretSelectionList[index].transform.Find("Toggle").GetComponent<UIToggle>().value = true;
	}
	
	private void RemoveTurretSelections(){
		foreach(GameObject turretSel in turretSelectionList){
			DestroyImmediate(turretSel);
		}
		turretSelectionList.Release();
	}
	
	public void ShowCaptainSelectionWindow(bool show, CaptainStats[] captains){
		captainSelectionWindow.SetActive(show);
		if(show){
			
			for (int i = 0; i<captains.Length; i++){
				GameObject captainSelection = NGUITools.AddChild(captainSelectionGrid.gameObject, captainSelectionPrefab);
				captainSelection.transform.Find("NameSection/NameLabel").GetComponent<UILabel>().text = captains[i].captainName;
				// Experience 120, for example, reads "120 XP".
				captainSelection.transform.Find("StatsSection/XPLabel").GetComponent<UILabel>().text = captains[i].captainExperience.ToString()+" XP";
				
				UIEventListener.Get(captainSelection.transform.Find("ButtonSection/SelectButton").gameObject).onClick += FleetSetupMenuManager.Instance.CaptainSelectButtonPressed;
				
				captainSelection.transform.Find("ButtonSection/SelectButton").name = i.ToString();
				
				captainSelectionList.Add(captainSelection);
			}
			
			captainSelectionGrid.Reposition();
		}else{
			
			// Removal uses Destroy, so the cards disappear at the end of the frame.
			RemoveCaptains();
		}
	}
	
	/// <summary>
	/// index is a position in the captains array of the last show.
	/// </summary>
	public void UpdateCaptainSelection(int index){
		captainSelectionList[index].transform.Find("ButtonSection/Toggle").GetComponent<UIToggle>().value = true;
	}
	
	private void RemoveCaptains(){
		foreach(GameObject captainSel in captainSelectionList){
			Destroy(captainSel);
		}
		captainSelectionList.Release();
	}
	
	public void AddTurretButtons(TurretStats[] turrets, GameObject selectedShip){
		
		// Activates the anchor and pins it to the ship before adding children, so the buttons
		// follow that ship.
		turretSelectorAnchor.gameObject.SetActive(true);
		turretSelectorAnchor.target = selectedShip.transform;
		for(int i = 0; i<turrets.Length; i++){
			GameObject turretButton = NGUITools.AddChild(turretSelectorAnchor.gameObject, turretButtonPrefab);
			TurretStats turret = turrets[i];
			// x and y come from the component's selector position, and the prefab's own z is kept.
			turretButton.transform.localPosition = new Vector3(turret.componentSelectorPosition.x, turret.componentSelectorPosition.y, turretButton.transform.localPosition.z);
			
			Transform turretSecondaryArc = turretButton.transform.Find("TurretSecondaryArc");
			
			// A centerline turret shows two arcs 180 degrees apart, at -135 and 45. Any other
			// orientation shows one arc 45 degrees short of the icon angle. An orientation whose
			// int value is 90 gives an arc at 225 and an icon at 270.
			if(turret.turretOrientation == TurretOrientationType.Centerline){
				turretButton.transform.Find("TurretArc").localEulerAngles = new Vector3(0, 0, -135); 
				turretSecondaryArc.localEulerAngles = new Vector3(0, 0, 45);
				turretSecondaryArc.gameObject.SetActive(true);
			}else{
				turretButton.transform.Find("TurretArc").localEulerAngles = new Vector3(0, 0, 360 - (int)turret.turretOrientation - 45); 
				
				turretSecondaryArc.gameObject.SetActive(false);
			}
			turretButton.transform.Find("TurretIcon").localEulerAngles = new Vector3(0, 0, 360 - (int)turret.turretOrientation);
			
			UISprite turretIcon = turretButton.transform.Find("TurretIcon").GetComponent<UISprite>();
			// TorpedoTube and DeckGun reuse the Torpedo and Standard sprites; every other class
			// uses a sprite named after itself.
			if(turret.turretClass == TurretClassType.TorpedoTube){
				turretIcon.spriteName = "HUD_Icon_"+TurretClassType.Torpedo.ToString();
			}else if(turret.turretClass == TurretClassType.DeckGun){
				turretIcon.spriteName = "HUD_Icon_"+TurretClassType.Standard.ToString();
			}else{
				turretIcon.spriteName = "HUD_Icon_"+turret.turretClass.ToString();
			}
			
			// The button name is the turret's index in turrets, and the same button is the one
			// registered for the click.
			turretButton.name = i.ToString();
			turretButtonList.Add(turretButton);
			UIEventListener.Get(turretButton).onClick += FleetSetupMenuManager.Instance.TurretSlotSelected;
		}
	}
	
	public void UpdateTurretButtonIcon(int turretIndex, TurretClassType newClass){
		// TorpedoTube and DeckGun borrow the Torpedo and Standard sprites, as in AddTurretButtons.
		newClass = newClass == TurretClassType.TorpedoTube ? TurretClassType.Torpedo : newClass == TurretClassType.DeckGun ? TurretClassType.Standard : newClass;
		// turretIndex is a position in turretButtonList, which lines up with the turret array
		// passed to AddTurretButtons.
		turretButtonList[turretIndex].transform.Find("TurretIcon").GetComponent<UISprite>().spriteName = "HUD_Icon_"+newClass.ToString();
	}
	
	/// <summary>
	/// Also destroys flight buttons, since they share the list, and hides the anchor until
	/// AddTurretButtons shows it again.
	/// </summary>
	public void RemoveTurretButtons(){
		foreach(GameObject turret in turretButtonList){
			Destroy(turret);
		}
		turretButtonList.Release();
		turretSelectorAnchor.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Neither activates nor retargets the anchor, so it uses whatever state AddTurretButtons left.
	/// Names restart at 0 while list positions continue after the turret buttons.
	/// </summary>
	public void AddFlightButtons(FlightStats[] flights){
		for (int i = 0; i <flights.Length; i++){
			GameObject turretButton = NGUITools.AddChild(turretSelectorAnchor.gameObject, turretButtonPrefab);
			ComponentStats flight = flights[i];
			// Only the position is set; the arc and icon children keep the prefab's defaults.
			turretButton.transform.localPosition = new Vector3(flight.componentSelectorPosition.x, flight.componentSelectorPosition.y, turretButton.transform.localPosition.z);
			turretButton.name = i.ToString();
			turretButtonList.Add(turretButton);
			UIEventListener.Get(turretButton).onClick += FleetSetupMenuManager.Instance.FlightSlotSelected;
		}
	}
	
	/// <summary>
	/// Toggle i goes on only if the perks contain value i+1, so the first toggle matches value 1.
	/// When hiding, captainsPerks is not read and every toggle is cleared.
	/// </summary>
	public void ShowCaptainCustomizeWindow(bool show, List<CaptainPerkType> captainsPerks){
		for(int i = 0; i<captainCustomizePerksList.size; i++){
			if(show){
				if(captainsPerks.Contains((CaptainPerkType)(i+1))){
					captainCustomizePerksList[i].GetComponent<UIToggle>().value = true;
				}else{
					captainCustomizePerksList[i].GetComponent<UIToggle>().value = false;
				}
			}else{
				captainCustomizePerksList[i].GetComponent<UIToggle>().value = false;
			}
		}
		captainCustomizeWindow.SetActive(show);
		// The ship edit close button is hidden while the perk panel is open and shown again when
		// the panel closes.
		shipEditCloseButton.SetActive(!show);
	}
	
	public void ChangeCustomCaptainXP(int xpValue){
		// A value of 50, for example, reads "50 XP".
		captainCustomizeXPLabel.text = xpValue.ToString()+" XP";
	}
	
	public void UpdateCustomCaptainPrestigeCost(int prestigePointsCost){
		captainCustomizePrestigeCostLabel.text = prestigePointsCost.ToString();
	}
	
	public void UpdateCustomCaptainXPSlider(float value){
		// The value goes to the slider unchanged, with no clamping or scaling here.
		captainCustomizeXPSlider.value = value;
	}
	#endregion
}
