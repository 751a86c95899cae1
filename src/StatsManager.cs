/*
 * Builds stat records for the game's ships, tanks, coastal guns, airfields, components, turrets,
 * flights, captains and map territories from fixed tables, and assembles random fleets from them.
 * Awake decides which ship classes are selectable from the Globals demo and carrier flags, then
 * finds the cheapest and dearest prestige cost among them. CreateFleet sizes its loop by that
 * cheapest cost, so Awake must run first. CreateFleet buys ships through CreateShipStats, which
 * draws names from Globals and records them in usedShipNames, and gives each ship a captain from
 * CreateCaptainStats. AddRandomTurrets rerolls a hull's turret classes from its slot sizes, and
 * the remaining factories are plain lookups.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Mvvm;

/// <summary>
/// One persistent instance holds the selectable class list, the cost bounds, the AA count and the
/// names used so far. The factory methods read or add to this state, so their results depend on
/// what was created earlier on the same instance.
/// </summary>
public class StatsManager : SingletonPersistent<StatsManager> {
	
	/// <summary>
	/// Rebuilt in Awake. Frigate, Cruiser and Destroyer are always present. Battleship and
	/// Submarine are added only outside demo mode, and Carrier only when carriers are also allowed.
	/// </summary>
	public List<ShipClassType> selectableShipClasses;
	/// <summary>
	/// Names handed out by CreateShipStats, shared by every ship this instance creates. This class
	/// only ever adds entries, so a name once taken is avoided by every later draw.
	/// </summary>
	public List<string> usedShipNames = new List<string>();
    /// <summary>
    /// Both bounds are set in Awake from each selectable class's prestige value. With the table in
    /// CreateShipStats the cheapest is the Frigate at 100, and the dearest is the Cruiser at 300 in
    /// demo mode or the Battleship at 500 otherwise.
    /// </summary>
    public int mostExpensiveShipCost;
    public int leastExpensiveShipCost;

	/// <summary>
	/// CreateFleet sets this to zero when it starts building a fleet; no other method in this class
	/// changes it.
	/// </summary>
	public int numberOfAATurretsInFleet;

	/// <summary>
	/// Protected, so other classes cannot construct StatsManager with new.
	/// </summary>
	protected StatsManager () 
	{
	}

	/// <summary>
	/// Reads Globals.Instance directly and through CreateShipStats, so Globals must already be
	/// available when this runs.
	/// </summary>
	void Awake(){

		selectableShipClasses = new List<ShipClassType>();
        selectableShipClasses.Add(ShipClassType.Frigate);
        
		if (!Globals.Instance.demoMode){
			selectableShipClasses.Add(ShipClassType.Battleship);
			selectableShipClasses.Add(ShipClassType.Submarine);
            if (Globals.Instance.allowCarriers)
            {
                selectableShipClasses.Add(ShipClassType.Carrier);
            }
		}

        selectableShipClasses.Add(ShipClassType.Cruiser);
        selectableShipClasses.Add(ShipClassType.Destroyer);
        


        // 10000 starts above every class cost and 0 below, so the first class probed sets both
        // bounds.
        leastExpensiveShipCost = 10000;
        mostExpensiveShipCost = 0;
        for (int i = 0; i < selectableShipClasses.Count; i++)
        {
            // Probes with randomTurrets false and FactionType.None, since only the price is
            // needed. The probe still passes through the naming step of CreateShipStats, so when
            // ship names are loaded it can add entries to usedShipNames.
            ObjectStats shipStats = CreateShipStats(selectableShipClasses[i], false, FactionType.None);

            // Costs are cast to int here, as in every other cost comparison in this class.
            if ((int)shipStats.objectPrestigeValue < leastExpensiveShipCost)
            {
                leastExpensiveShipCost = (int)shipStats.objectPrestigeValue;
            }
            if ((int)shipStats.objectPrestigeValue > mostExpensiveShipCost)
            {
                mostExpensiveShipCost = (int)shipStats.objectPrestigeValue;
            }
        }
    }
		
	/// <summary>
	/// Spends up to prestigeLimit of the player's prestige on randomly chosen ships from
	/// shipClasses, giving each a captain that fits the remaining xp. What was spent is then
	/// deducted from player.playerPrestigePoints. Returns an empty list and leaves the player
	/// untouched when the budget cannot buy even the cheapest selectable class.
	/// </summary>
	public BetterList<ObjectStats> CreateFleet(PlayerStats player, List<ShipClassType> shipClasses, int xp, int prestigeLimit) 
	{
		BetterList <ObjectStats> playerFleet = new BetterList<ObjectStats>();

        // Copied so that classes found too dear can be dropped without changing the caller's list.
        List<ShipClassType> shipClassesLeft = new List<ShipClassType>(shipClasses);

        // Example: 1200 points with a limit of 800 gives a budget of 800.
        int prestigeLeft = Mathf.Min(player.playerPrestigePoints, prestigeLimit);

		int newPrestigePoints = 0;

		// This early return also skips resetting numberOfAATurretsInFleet, so the count from the
		// previous fleet stays.
		if (prestigeLeft < leastExpensiveShipCost){
			return playerFleet;
		}

		numberOfAATurretsInFleet = 0;

		// Upper bound on ship count if every ship were the cheapest: 800 / 100 gives 8 slots.
		// Dearer buys drain the budget sooner, and the checks inside the loop then end each later
		// slot without a ship.
		int numberOfShips = Mathf.FloorToInt((float)prestigeLeft/(float)leastExpensiveShipCost);

		for (int i = 0; i < numberOfShips; i++){

            bool shipCreatedCompleted = false;

            // Keeps drawing for one slot until a ship is bought or no buy is possible. A class too
            // dear for the remaining budget is removed for the rest of the fleet, because the
            // budget only shrinks, so a slot ends within as many draws as there are classes left.
            while (!shipCreatedCompleted)
            {
                // Below the cheapest cost nothing more can be bought, so this slot and every later
                // one end here.
                if (prestigeLeft < leastExpensiveShipCost)
                {
                    shipCreatedCompleted = true;
                    break;
                }

                // Empty when the caller passed no classes, or when every class has been dropped as
                // too dear; each remaining slot then ends at once.
                if (shipClassesLeft.Count > 0){

                    //Randomly pick a ship
                    ShipClassType shipClass = shipClassesLeft[UnityEngine.Random.Range(0, shipClassesLeft.Count)];

                    // Built with random turrets and the player's faction, so it already carries a
                    // faction name and a rolled armament. A draw that turns out too dear has still
                    // gone through naming, so it can still add a name to usedShipNames.
                    ObjectStats thisShipStats = CreateShipStats(shipClass, true, player.playerFaction);
                    // Trace with 800: a Battleship (500) fits and leaves 300. Another Battleship
                    // draw fails and Battleship is dropped. A Cruiser (300) then fits and leaves
                    // 0.
                    if (prestigeLeft >= (int)thisShipStats.objectPrestigeValue){
                        prestigeLeft -= (int)thisShipStats.objectPrestigeValue;
                        newPrestigePoints += (int)thisShipStats.objectPrestigeValue;

                        //Add captain
                        thisShipStats.objectHasCaptain = true;
                        // Replaces the generic captain that CreateShipStats set. The captain may
                        // have at most xp experience, and xp then shrinks by that amount: with 100
                        // xp, a first captain of 60 leaves 40 for the rest. A fallback captain has
                        // 0 experience and uses none.
                        thisShipStats.objectCaptain = CreateCaptainStats(player.playerFaction, xp);
                        xp -= (int)thisShipStats.objectCaptain.captainExperience;
                        playerFleet.Add(thisShipStats);

                        // When the budget is spent exactly, the method deducts and returns at
                        // once, skipping the remaining slots.
                        if (prestigeLeft == 0){
                            player.playerPrestigePoints = player.playerPrestigePoints - newPrestigePoints;
                            return playerFleet;
                        }

                        shipCreatedCompleted = true;
                    }
                    else
                    {
                        // Drops only this class; the same slot is retried with the classes still
                        // left.
                        shipClassesLeft.Remove(shipClass);
                    }
                }
                else
                {
                    shipCreatedCompleted = true;
                    break;
                }
            }
		}
		
		// Deducts only what was spent, so any unspent budget stays with the player. With 1000
		// points and 800 spent, the player keeps 200.
		player.playerPrestigePoints = player.playerPrestigePoints - newPrestigePoints;
		return playerFleet;
		
	}

	/// <summary>
	/// Coastal artillery has one Large slot with no orientation holding an Artillery gun, 50 hull
	/// and prestige, and a nameless captain. With randomTurrets, AddRandomTurrets treats that Large
	/// slot like any other and replaces Artillery with Heavy or Medium.
	/// </summary>
	public ObjectStats CreateArtilleryStats(bool randomTurrets) 
	{

		ObjectStats artilleryStats = new ObjectStats();
		artilleryStats.objectType = ObjectType.Artillery;
        artilleryStats.objectVisible = true;
		artilleryStats.objectHasCaptain = true;
		artilleryStats.objectCaptain = new CaptainStats();
		artilleryStats.objectCaptain.captainName = "None";
		// Random.Range with int bounds excludes the upper one, so experience is 0 to 49. The
		// airfield below uses the same range.
		artilleryStats.objectCaptain.captainExperience = Random.Range(0, 50);
		artilleryStats.objectCaptain.captainPerks = new List<CaptainPerkType>();
		artilleryStats.objectName = "Coastal Artillery";
		artilleryStats.objectMaxHullHP = 50;
		artilleryStats.objectPrestigeValue = 50;
        artilleryStats.objectFlightsPerTurnLimit = 0;
		artilleryStats.objectViewRange = 2000;
		// The four turret arrays are parallel, one entry per slot. AddRandomTurrets reads
		// orientations at each size index, so they must stay the same length.
		artilleryStats.turretSlotSizes = new TurretSizeType[1] {TurretSizeType.Large};
		artilleryStats.turretOrientations = new TurretOrientationType[1]{TurretOrientationType.NoneType};
		artilleryStats.turretSelectorPositions = new Vector2[1]{new Vector2(0, 0)};
		artilleryStats.turretClasses = new TurretClassType[1]{TurretClassType.Artillery};
		artilleryStats.objectCurrentHullHP = artilleryStats.objectMaxHullHP;

		// Without randomTurrets the fixed Artillery class set above is kept.
		if (randomTurrets){
			artilleryStats.turretClasses = AddRandomTurrets(artilleryStats, artilleryStats.turretSlotSizes, artilleryStats.turretOrientations);
		}

		return artilleryStats;
	}

	/// <summary>
	/// An airfield has no turrets, four empty flight slots at fixed selector positions, one flight
	/// per turn, and 300 hull and prestige. Its captain is nameless, with 0 to 49 experience as for
	/// artillery.
	/// </summary>
	public ObjectStats CreateAirfieldStats() 
	{
		
		ObjectStats airfieldStats = new ObjectStats();
		airfieldStats.objectType = ObjectType.Airfield;
        airfieldStats.objectVisible = true;
		airfieldStats.objectHasCaptain = true;
		airfieldStats.objectCaptain = new CaptainStats();
		airfieldStats.objectCaptain.captainName = "None";
		airfieldStats.objectCaptain.captainExperience = Random.Range(0, 50);
		airfieldStats.objectCaptain.captainPerks = new List<CaptainPerkType>();
		airfieldStats.objectName = "Airfield";
		airfieldStats.objectMaxHullHP = 300;
		airfieldStats.objectPrestigeValue = 300;
		airfieldStats.objectFlightsPerTurnLimit = 1;
		airfieldStats.objectViewRange = 3000;
		// flightSelectorPositions and flightClasses are parallel, one entry per flight slot, and
		// here every slot is set to NoneType.
		airfieldStats.flightSelectorPositions = new Vector2[4]{new Vector2(-140, 340), new Vector2(-140, 200), new Vector2(-140, 0), new Vector2(-140, -200)};
		airfieldStats.flightClasses = new FlightClassType[4]{FlightClassType.NoneType, FlightClassType.NoneType, FlightClassType.NoneType, FlightClassType.NoneType};
		airfieldStats.objectCurrentHullHP = airfieldStats.objectMaxHullHP;

		return airfieldStats;
	}
	
	/// <summary>
	/// Fills in one ship class from the table below. When Globals has ship names, it then picks an
	/// unused name for the faction and class, and it rerolls the armament if asked. The captain is
	/// a generic placeholder with no experience, which CreateFleet replaces.
	/// </summary>
	public ObjectStats CreateShipStats(ShipClassType shipClass, bool randomTurrets, FactionType faction) 
	{

		ObjectStats newShipStats = new ObjectStats();
		newShipStats.objectType = ObjectType.Ship;
        newShipStats.objectVisible = true;
        newShipStats.shipClass = shipClass;
        newShipStats.objectHasCaptain = true;
		newShipStats.objectCaptain = new CaptainStats();
		newShipStats.objectCaptain.captainName = "Generic Captain";
		newShipStats.objectCaptain.captainExperience = 0;
		newShipStats.objectCaptain.captainPerks = new List<CaptainPerkType>();
		newShipStats.objectIsSubmersible = false;
		newShipStats.canDetectSubs = false;

		// Each class sets its hull, speed, turning radius, prestige cost, view range, flights per
		// turn and four parallel turret arrays. The prestige values here are what Awake compares
		// to find the cost bounds.
		switch(shipClass){
			
			case ShipClassType.Battleship:
				newShipStats.objectName = "BattleShip";
				newShipStats.objectMaxHullHP = 350;
				newShipStats.shipMaxSpeed = 700; 
				newShipStats.shipTurningRadius = 90; 
				newShipStats.objectPrestigeValue = 500;
				newShipStats.objectViewRange = 5000;
				newShipStats.objectFlightsPerTurnLimit = 0;
				// Ten slots: two Large fore, six Small split between port and starboard, and a
				// Medium and a Large aft. With random turrets, the aft Medium slot cannot roll AA
				// and keeps Medium on a roll of 0.
				newShipStats.turretSlotSizes        = new TurretSizeType[10] {TurretSizeType.Large, TurretSizeType.Large, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Medium, TurretSizeType.Large};
				newShipStats.turretOrientations     = new TurretOrientationType[10]{TurretOrientationType.Fore, TurretOrientationType.Fore, TurretOrientationType.Port, TurretOrientationType.Starboard, TurretOrientationType.Port, TurretOrientationType.Starboard, TurretOrientationType.Port, TurretOrientationType.Starboard, TurretOrientationType.Aft, TurretOrientationType.Aft};
				newShipStats.turretSelectorPositions = new Vector2   [10]{new Vector2(0, 340), new Vector2(0, 200), new Vector2(-140, 140), new Vector2(140, 140), new Vector2(-140, 0), new Vector2(140, 0), new Vector2(-140, -140), new Vector2(140, -140), new Vector2(0, -200), new Vector2(0, -340)};
				newShipStats.turretClasses          = new TurretClassType[10]{TurretClassType.Heavy, TurretClassType.Heavy, TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Medium, TurretClassType.Heavy};
				break;

			case ShipClassType.Cruiser:
				newShipStats.objectName = "Cruiser";
				newShipStats.objectMaxHullHP = 250;
				newShipStats.shipMaxSpeed = 800; 
				newShipStats.shipTurningRadius = 100; 
				newShipStats.objectPrestigeValue = 300;
				newShipStats.objectViewRange = 4500;
				newShipStats.objectFlightsPerTurnLimit = 1;
				newShipStats.turretSlotSizes        = new TurretSizeType[7]{TurretSizeType.Medium, TurretSizeType.Medium, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Medium};
				newShipStats.turretOrientations     = new TurretOrientationType[7]{TurretOrientationType.Fore, TurretOrientationType.Fore, TurretOrientationType.Port, TurretOrientationType.Starboard, TurretOrientationType.Port, TurretOrientationType.Starboard, TurretOrientationType.Aft};
				newShipStats.turretSelectorPositions = new Vector2   [7]{new Vector2(0, 340), new Vector2(0, 200), new Vector2(-140, 140), new Vector2(140, 140), new Vector2(-140, 0), new Vector2(140, 0), new Vector2(0, -200)};
				newShipStats.turretClasses          = new TurretClassType[7]{TurretClassType.Medium, TurretClassType.Medium, TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Medium};
				// Two seaplane flights, with their own parallel position and class arrays,
				// launched at most one per turn.
				newShipStats.flightSelectorPositions = new Vector2   [2]{new Vector2(-140, -340), new Vector2(140, -340)};
				newShipStats.flightClasses          = new FlightClassType[2]{FlightClassType.Seaplane, FlightClassType.Seaplane};
				break;
				
			case ShipClassType.Carrier:
				newShipStats.objectName = "Carrier";
				newShipStats.objectMaxHullHP = 300;
				newShipStats.shipMaxSpeed = 600;
				newShipStats.shipTurningRadius = 90;
				newShipStats.objectPrestigeValue = 400;
				newShipStats.objectViewRange = 5000;
                newShipStats.objectFlightsPerTurnLimit = 1;
				// This is left as default-valued sizes, which are Small, so with randomTurrets the
				// carrier rolls Standard guns or AA (never torpedoes) in place of those listed here.
				newShipStats.turretSlotSizes        = new TurretSizeType[3];
				newShipStats.turretOrientations     = new TurretOrientationType[3]{TurretOrientationType.Fore, TurretOrientationType.Fore, TurretOrientationType.Aft};
				newShipStats.turretSelectorPositions = new Vector2   [3]{new Vector2(140, 280), new Vector2(140, 140), new Vector2(140, -140)};
				newShipStats.turretClasses          = new TurretClassType[3]{TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Standard};
				newShipStats.flightSelectorPositions = new Vector2   [4] {new Vector2(-140, 340), new Vector2(-140, 200), new Vector2(-140, 0), new Vector2(-140, -200)};
				// Four flight slots left at FlightClassType's default value, whereas the airfield
				// sets NoneType explicitly.
				newShipStats.flightClasses = new FlightClassType[4];
				break;
			
			case ShipClassType.Destroyer:
				newShipStats.objectName = "Destroyer";
				newShipStats.objectMaxHullHP = 150;
				newShipStats.shipMaxSpeed = 1000; 
				newShipStats.shipTurningRadius = 120; 
				newShipStats.objectPrestigeValue = 200;
				newShipStats.objectViewRange = 4000;
				newShipStats.objectFlightsPerTurnLimit = 0;
                newShipStats.canDetectSubs = true;
				// Of the five Small slots only the last faces aft, so it alone cannot roll AA. The
				// Fixed slot always becomes DepthCharges.
				newShipStats.turretSlotSizes  = new TurretSizeType[6]{TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Fixed};
				newShipStats.turretOrientations =new TurretOrientationType[6]{TurretOrientationType.Fore, TurretOrientationType.Fore, TurretOrientationType.Centerline, TurretOrientationType.Centerline, TurretOrientationType.Aft, TurretOrientationType.Aft};
				newShipStats.turretSelectorPositions = new Vector2   [6]{new Vector2(0, 240), new Vector2(0, 120), new Vector2(0, -60), new Vector2(0, -180), new Vector2(-140, -280), new Vector2(140, -280)};
				newShipStats.turretClasses= new TurretClassType[6]{TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Torpedo, TurretClassType.Standard, TurretClassType.Standard, TurretClassType.DepthCharges};
				break;
			
			case ShipClassType.Frigate:
				newShipStats.objectName = "Frigate";
				newShipStats.objectMaxHullHP = 100;
				newShipStats.shipMaxSpeed = 900; 
				newShipStats.shipTurningRadius = 100; 
				newShipStats.objectViewRange = 4000;
				newShipStats.objectPrestigeValue = 100;
				newShipStats.objectFlightsPerTurnLimit = 0;
                newShipStats.canDetectSubs = true;
                newShipStats.turretSlotSizes        = new TurretSizeType[4]{TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Small, TurretSizeType.Fixed};
				newShipStats.turretOrientations     = new TurretOrientationType[4]{TurretOrientationType.Fore, TurretOrientationType.Aft, TurretOrientationType.Aft, TurretOrientationType.Aft};
				newShipStats.turretSelectorPositions = new Vector2   [4]{new Vector2(0, 120), new Vector2(0, -60), new Vector2(-140, -180), new Vector2(140, -180)};
				newShipStats.turretClasses          = new TurretClassType[4]{TurretClassType.Standard, TurretClassType.Standard, TurretClassType.Standard, TurretClassType.DepthCharges};
				break;
				
			case ShipClassType.Transport:
				newShipStats.objectName = "Transport";
				newShipStats.objectMaxHullHP = 200;
				newShipStats.shipMaxSpeed = 600; 
				newShipStats.shipTurningRadius = 90; 
				newShipStats.objectPrestigeValue = 100;
				newShipStats.objectViewRange = 4000;
				newShipStats.objectFlightsPerTurnLimit = 0;
				// One NoneType slot. No case in AddRandomTurrets handles NoneType, so with random
				// turrets its entry is left at TurretClassType's default value instead of the
				// Standard listed here.
				newShipStats.turretSlotSizes        = new TurretSizeType[1]{TurretSizeType.NoneType};
				newShipStats.turretOrientations     = new TurretOrientationType[1]{TurretOrientationType.NoneType};
				newShipStats.turretSelectorPositions = new Vector2   [1]{new Vector2(0, 60)};
				newShipStats.turretClasses          = new TurretClassType[1]{TurretClassType.Standard};
				break;

			case ShipClassType.Submarine:
				newShipStats.objectName = "Submarine";
				newShipStats.objectMaxHullHP = 100;
				newShipStats.shipMaxSpeed = 900; 
				newShipStats.shipTurningRadius = 65; 
				newShipStats.objectPrestigeValue = 200;
				newShipStats.objectFlightsPerTurnLimit = 0;
				newShipStats.objectViewRange = 3000;
				// The only class marked submersible. Its Tube and Deck slots map one-to-one to
				// TorpedoTube and DeckGun in AddRandomTurrets, so random turrets give the same
				// armament listed here.
				newShipStats.objectIsSubmersible = true;
                newShipStats.canDetectSubs = true;
                newShipStats.turretSlotSizes        = new TurretSizeType[4]{TurretSizeType.Tube, TurretSizeType.Tube, TurretSizeType.Deck, TurretSizeType.Tube};
				newShipStats.turretOrientations     = new TurretOrientationType[4]{TurretOrientationType.Fore, TurretOrientationType.Fore, TurretOrientationType.Fore, TurretOrientationType.Aft};
				newShipStats.turretSelectorPositions = new Vector2   [4]{new Vector2(0, 360), new Vector2(0, 240), new Vector2(0, 120), new Vector2(0, -60)};
				newShipStats.turretClasses          = new TurretClassType[4]{TurretClassType.TorpedoTube, TurretClassType.TorpedoTube, TurretClassType.DeckGun, TurretClassType.TorpedoTube};
				break;
				
			// An unlisted class is logged, and its name, hull, speed, cost and turret arrays keep
			// their starting values.
			default:
				Debug.LogError("No Ship Class");
				break;
		}

		// Runs after the switch so the current hull starts full and the original speed and turning
		// radius record the class values just set.
		newShipStats.objectCurrentHullHP = newShipStats.objectMaxHullHP;
		newShipStats.shipOriginalMaxSpeed = newShipStats.shipMaxSpeed;
		newShipStats.shipOriginalTurningRadius = newShipStats.shipTurningRadius;

		//Get ship name
		if (Globals.Instance.shipNames != null && Globals.Instance.shipNames.Length > 0) {

			//Pick random ship name
			bool nameSet = false; 
			// Nine draws are allowed. nameCount is raised before the test, so it is below 10 for
			// counts 1 to 9, and the tenth pass takes the fallback.
			int nameCount = 0;
			int nameLimit = 10;
			while(!nameSet){
				nameCount++;
				if (nameCount < nameLimit){
					// Draws only among names for the requested faction and class. A drawn name
					// already in usedShipNames sends the loop round for another draw.
					newShipStats.objectName = Globals.Instance.shipNames.Where(o => o.Faction == faction && o.Type == shipClass).Random().Name;
					if (!usedShipNames.Contains(newShipStats.objectName)){
						usedShipNames.Add(newShipStats.objectName);
						nameSet = true;
						break;
					}
				}
				else
				{
					newShipStats.objectName += " I";
					usedShipNames.Add(newShipStats.objectName);
					nameSet = true;
					break;
				}
			}
		}

		//Randomly distribute turrets
        if (randomTurrets)
        {
            // Rolls new classes from the slot sizes, replacing the fixed classes set in the
            // switch.
            newShipStats.turretClasses = AddRandomTurrets(newShipStats, newShipStats.turretSlotSizes, newShipStats.turretOrientations);
        }

		return newShipStats;
	}

	/// <summary>
	/// Same shape as CreateShipStats but for ground vehicles, reusing the ship speed and turning
	/// fields. It has no naming step and no turret reroll step.
	/// </summary>
	public ObjectStats CreateTankStats(TankClassType tankClass, bool randomTurrets, FactionType faction) 
	{
		ObjectStats newTankStats = new ObjectStats();
		newTankStats.objectType = ObjectType.Tank;
        newTankStats.objectVisible = true;
        newTankStats.tankClass = tankClass;
		newTankStats.objectHasCaptain = true;
		newTankStats.objectCaptain = new CaptainStats();
		newTankStats.objectCaptain.captainName = "Generic Captain";
		newTankStats.objectCaptain.captainExperience = 0;
		newTankStats.objectCaptain.captainPerks = new List<CaptainPerkType>();
		newTankStats.objectIsSubmersible = false;
		newTankStats.canDetectSubs = false;
		
		// Sherman is the only class handled. Any other class keeps only the fields set above, with
		// hull, speed and turret arrays at their starting values.
		switch(tankClass){
		
		case TankClassType.Sherman:
			newTankStats.objectName = "Sherman";
            newTankStats.objectMaxHullHP = 50;
			newTankStats.shipMaxSpeed = 200; 
			newTankStats.shipTurningRadius = 270; 
			newTankStats.objectPrestigeValue = 500;
			newTankStats.objectViewRange = 2000;
            newTankStats.objectFlightsPerTurnLimit = 0;
            newTankStats.turretSlotSizes = new TurretSizeType[1] { TurretSizeType.NoneType };
            newTankStats.turretOrientations = new TurretOrientationType[1] { TurretOrientationType.NoneType };
            newTankStats.turretSelectorPositions = new Vector2[1] { new Vector2(0, 0) };
            newTankStats.turretClasses = new TurretClassType[1] { TurretClassType.Tank };				 
			break;
		}

		newTankStats.objectCurrentHullHP = newTankStats.objectMaxHullHP;
		newTankStats.shipOriginalMaxSpeed = newTankStats.shipMaxSpeed;
		newTankStats.shipOriginalTurningRadius = newTankStats.shipTurningRadius;

		return newTankStats;
	}

	/// <summary>
	/// Builds a functional, full-health component whose maximum health depends on its type and, for
	/// some types, on the owner's hull through integer division. Example with hull 350: Ammunition
	/// 35 + 35 = 70, Bridge max(20, 35) = 35, Engine 20 + 35 = 55 and Rudder max(15, 35) = 35. Fire
	/// Control and Flight Deck are fixed at 30 and 100.
	/// </summary>
	public ComponentStats CreateComponentStats(ComponentTypes componentType, int objectHullHP) 
	{
		
		ComponentStats newComponentStats = new ComponentStats();
		newComponentStats.componentStatus = ComponentStatus.Functional;
		newComponentStats.componentType = componentType;
		newComponentStats.secondaryDamage = 0;
		
		switch(componentType){
			
		case ComponentTypes.AmmoStorage:
			// Integer division: hull 100 gives 35 + 10 = 45, and hull 155 gives 35 + 15 = 50.
			// Ammunition is the only type given secondary damage, 50.
			newComponentStats.componentHealthMax = 35 + objectHullHP/10;
			newComponentStats.componentName = "Ammunition";
            newComponentStats.secondaryDamage = 50;
			break;
			
		case ComponentTypes.Bridge:
			// Max sets a floor: hull 100 gives max(20, 10) = 20, so small hulls still get a
			// 20-point bridge. The rudder works the same way with a floor of 15.
			newComponentStats.componentHealthMax = Mathf.Max(20, objectHullHP/10);
			newComponentStats.componentName = "Bridge";
			break;
			
		case ComponentTypes.Engine:
			newComponentStats.componentHealthMax = 20 + objectHullHP/10;
			newComponentStats.componentName = "Engine";
			break;
			
		case ComponentTypes.FireControl:
			newComponentStats.componentHealthMax = 30;
			newComponentStats.componentName = "Fire Control";
			break;
			
		case ComponentTypes.FlightDeck:
			newComponentStats.componentHealthMax = 100;
			newComponentStats.componentName = "Flight Deck";
			break;
			
		case ComponentTypes.Rudder:
			newComponentStats.componentHealthMax = Mathf.Max(15, objectHullHP/10);
			newComponentStats.componentName = "Rudder";
			break;

		}

		// Health is copied after the switch so it equals the maximum for every type. A type
		// without a case, such as Turret or Flight, gets neither a maximum nor a name here.
		newComponentStats.componentHealth = newComponentStats.componentHealthMax;
		return newComponentStats;
	}

	/// <summary>
	/// Picks any captain of the faction, ignoring experience. When the array is missing, empty or
	/// without a captain of the faction, an unnamed default captain is returned. Perks are always reset to an empty list.
	/// </summary>
	public CaptainStats CreateCaptainStats(FactionType faction)
	{

		CaptainStats captainStats = new CaptainStats();

		if (Globals.Instance.captainStats != null && Globals.Instance.captainStats.Length > 0) 
		{
			// The ?? keeps the fresh default instance whenever the pick yields null.
			captainStats = Globals.Instance.captainStats.Where(o => o.faction== faction).Random() ?? captainStats;
		}

		captainStats.captainPerks = new List<CaptainPerkType>();

		return captainStats;
	}

	/// <summary>
	/// Picks a random captain of the faction whose experience is at most xpLimit, which lets
	/// CreateFleet spend its xp budget on captains. Falls back to a generic captain with 0
	/// experience when none qualifies.
	/// </summary>
	public CaptainStats CreateCaptainStats(FactionType faction, int xpLimit)
	{
		
		CaptainStats captainStats = null;
		
		if (Globals.Instance.captainStats != null && Globals.Instance.captainStats.Length > 0) {
			// An xpLimit of 0 matches only captains with no experience.
			captainStats = Globals.Instance.captainStats.Where(o => o.faction== faction && o.captainExperience <= xpLimit).Random();
		} 

		// Catches a missing or empty captain array as well as a null pick.
		if (captainStats==null){
			captainStats = new CaptainStats();
            captainStats.captainExperience = 0;
            // The fallback's name comes from the localization service under the miscGeneric key.
            // It is also marked available for single battles and tagged with the requested
            // faction.
            captainStats.captainName = LocalizationService.Instance.Get("miscGeneric");
            captainStats.availableForSingleBattles = true;
            captainStats.faction = faction;
		}

        
		
		// Perks are reset on every result, the fallback included, so each returned captain starts
		// with none.
		captainStats.captainPerks = new List<CaptainPerkType>();
		
		return captainStats;
	}

	/// <summary>
	/// Overwrites every entry of the given array in place and returns that same array, not a copy.
	/// </summary>
	public TurretClassType[] AddAllStandardTurrets(TurretClassType[] turretClasses){
		for (int i = 0; i < turretClasses.Length; i++){
			turretClasses[i] = TurretClassType.Standard;
		}
		return turretClasses;
	}

	/// <summary>
	/// Returns a new array of classes, one per slot size. Small, Medium and Large slots are rolled
	/// from a draw of 0 to 9, while Tube, Fixed and Deck slots are fixed. Only the object type and
	/// ship class of shipStats are read, and orientations must have an entry at every size index.
	/// </summary>
	public TurretClassType[] AddRandomTurrets(ObjectStats shipStats, TurretSizeType[] turretSizes, TurretOrientationType[] orientations){

		TurretClassType[] newTurretClasses = new TurretClassType[turretSizes.Length];
		
		for (int j = 0; j < turretSizes.Length; j++) {

			// Aft-facing slots cannot get AA; rolls that would give AA fall back to another class.
			bool hasAABatteries = true;
			if (orientations[j] == TurretOrientationType.Aft) {
				hasAABatteries = false;
			}

            // Carriers never get torpedoes; those rolls become Standard instead.
            bool hasTorpedos = true;
            if (shipStats.objectType == ObjectType.Ship && shipStats.shipClass == ShipClassType.Carrier)
            {
                hasTorpedos = false;
            }

            // Range(0, 10) with ints yields 0 to 9, ten equally likely outcomes, drawn anew for
            // each slot.
            int randomNumber = UnityEngine.Random.Range(0, 10);
			switch(turretSizes[j]){
			// Small odds: 5 to 9 Standard (50%), 2 to 4 Torpedo (30%), 0 to 1 AA (20%). Example: a
			// roll of 3 gives Torpedo, or Standard on a carrier, and a roll of 1 on an aft slot
			// gives Standard.
			case TurretSizeType.Small:
				// Submarine Small slots always become deck guns, whatever the roll.
				if (shipStats.objectType == ObjectType.Ship && shipStats.shipClass == ShipClassType.Submarine){
					newTurretClasses[j] = TurretClassType.DeckGun;
				}
				else if (randomNumber >= 5){
					newTurretClasses[j] = TurretClassType.Standard;
				}
				else if (randomNumber >= 2){
					if (hasTorpedos){
						newTurretClasses[j] = TurretClassType.Torpedo;
					}
					else
					{
						newTurretClasses[j] = TurretClassType.Standard;
					}
				}
				else if (hasAABatteries){
					newTurretClasses[j] = TurretClassType.AA;
				}
				else
				{
					newTurretClasses[j] = TurretClassType.Standard;
				}
				break;
			// Medium odds: 6 to 9 Medium (40%), 3 to 5 Standard (30%), 1 to 2 Torpedo (20%), 0 AA
			// (10%). An aft slot rolling 0 keeps Medium.
			case TurretSizeType.Medium:
				if (randomNumber >= 6){
					newTurretClasses[j] = TurretClassType.Medium;
				}
				else if (randomNumber >= 3){
					newTurretClasses[j] = TurretClassType.Standard;
				}
				else if (randomNumber >= 1){
					if (hasTorpedos){
						newTurretClasses[j] = TurretClassType.Torpedo;
					}
					else
					{
						newTurretClasses[j] = TurretClassType.Standard;
					}
				}
				else if (hasAABatteries){
					newTurretClasses[j] = TurretClassType.AA;
				}
				else
				{
					newTurretClasses[j] = TurretClassType.Medium;
				}
				break;
			// Large ignores orientation and ship class: 4 to 9 Heavy (60%), 0 to 3 Medium (40%).
			case TurretSizeType.Large:
				if (randomNumber >= 4){
					newTurretClasses[j] = TurretClassType.Heavy;
				}
				else
				{
					newTurretClasses[j] = TurretClassType.Medium;
				}
				break;
			// Tube, Fixed and Deck slots are not random. A size with no case, such as NoneType,
			// leaves its entry at TurretClassType's default value.
			case TurretSizeType.Tube:
				newTurretClasses[j] = TurretClassType.TorpedoTube;
				break;
			case TurretSizeType.Fixed:
				newTurretClasses[j] = TurretClassType.DepthCharges;
				break;
			case TurretSizeType.Deck:
				newTurretClasses[j] = TurretClassType.DeckGun;
				break;
			}
		}
		return newTurretClasses;
	}

	/// <summary>
	/// Sets shared defaults first (20 health, no firing arc, manual fire, one turn to reload, can
	/// target ground forces, shell ammunition), then overrides them per class. A class without a
	/// case keeps only those defaults, and its damage, range and size are not set.
	/// </summary>
	public TurretStats CreateTurretStats(TurretClassType turretClass) 
	{	
		TurretStats turretStats = new TurretStats();
		turretStats.turretClass = turretClass;
		turretStats.componentType = ComponentTypes.Turret;
		turretStats.componentHealth = 20;
		// Max is copied before the switch; Heavy, whose componentHealth is 40, copies it again.
		turretStats.componentHealthMax = turretStats.componentHealth;
		turretStats.componentStatus = ComponentStatus.Functional;
		turretStats.componentName = turretClass.ToString();
		turretStats.turretFiringArc = 0;
		turretStats.turretIsAutomatic = false;
		turretStats.turretTurnsToReload = 1;
		turretStats.turretCanTargetGroundForces = true;
		turretStats.shellType = ShellType.Shell;
		
		switch(turretClass){
		case TurretClassType.Standard:
			turretStats.turretDamage = 15;
			turretStats.turretCanSalvo = true;
			turretStats.turretExplosionRadius = 30;
			turretStats.turretRange = 3000;
			turretStats.turretShellCount = 1;
			turretStats.turretShotsPerTurn = 2;
			turretStats.turretSize = TurretSizeType.Small;
			break;
		case TurretClassType.Medium:
			turretStats.turretDamage = 30;
			turretStats.turretCanSalvo = true;
			turretStats.turretExplosionRadius = 40;
			turretStats.turretRange = 3500;
			turretStats.turretShellCount = 2;
            turretStats.turretShotsPerTurn = 1;
            turretStats.turretSize = TurretSizeType.Medium;
			break;
		case TurretClassType.Heavy:
			turretStats.componentHealth = 40;
			turretStats.componentHealthMax = turretStats.componentHealth;
			turretStats.turretDamage = 40;
			turretStats.turretCanSalvo = true;
			turretStats.turretExplosionRadius = 60;
			turretStats.turretRange = 4000;
			turretStats.turretShellCount = 3;
            turretStats.turretShotsPerTurn = 1;
            // Heavy is the only class that needs two turns to reload.
            turretStats.turretTurnsToReload = 2;
			turretStats.turretSize = TurretSizeType.Large;
			break;
		// Torpedo and TorpedoTube both deal 60 damage. The tube has less range, 1500 against 2000,
		// and a narrower arc, 40 degrees against 60.
		case TurretClassType.Torpedo:
			turretStats.turretDamage = 60;
			turretStats.turretCanSalvo = false;
			turretStats.turretExplosionRadius = 60;
			turretStats.turretRange = 2000;
			turretStats.turretShellCount = 1;
            turretStats.turretShotsPerTurn = 1;
            turretStats.turretSize = TurretSizeType.Small;
			turretStats.turretFiringArc = 60;
			turretStats.turretCanTargetGroundForces = false;
			turretStats.shellType = ShellType.Torpedo;
			break;
		// AA is the only class set to automatic. It has 0 shots per turn, a full 360-degree arc
		// and a range of 200.
		case TurretClassType.AA:
			turretStats.turretDamage = 10;
			turretStats.turretCanSalvo = false;
			turretStats.turretIsAutomatic = true;
			turretStats.turretExplosionRadius = 0;
			turretStats.turretRange = 200;
			turretStats.turretShellCount = 1;
			turretStats.turretShotsPerTurn = 0;
			turretStats.turretSize = TurretSizeType.Small;
			turretStats.turretFiringArc = 360;
			turretStats.turretCanTargetGroundForces = false;
			break;
        // Artillery matches Heavy damage and range but fires one shell twice per turn, with no
        // salvo and the default one-turn reload.
        case TurretClassType.Artillery:
            turretStats.turretDamage = 40;
            turretStats.turretCanSalvo = false;
            turretStats.turretExplosionRadius = 60;
            turretStats.turretRange = 4000;
            turretStats.turretShellCount = 1;
            turretStats.turretShotsPerTurn = 2;
            turretStats.turretSize = TurretSizeType.Large;
            break;
        case TurretClassType.TorpedoTube:
			turretStats.turretDamage = 60;
			turretStats.turretCanSalvo = false;
			turretStats.turretIsAutomatic = false;
			turretStats.turretExplosionRadius = 60;
			turretStats.turretRange = 1500;
			turretStats.turretShellCount = 1;
			turretStats.turretShotsPerTurn = 1;
			turretStats.turretSize = TurretSizeType.Tube;
			turretStats.turretFiringArc = 40;
			turretStats.turretCanTargetGroundForces = false;
			turretStats.shellType = ShellType.Torpedo;
			break;
		case TurretClassType.DeckGun:
			turretStats.turretDamage = 15;
			turretStats.turretCanSalvo = true;
			turretStats.turretExplosionRadius = 25;
			turretStats.turretRange = 2500;
			turretStats.turretShellCount = 1;
			turretStats.turretShotsPerTurn = 2;
			turretStats.turretSize = TurretSizeType.Deck;
			break;
		// Depth charges use their own shell type, two charges per shot, a 300-degree arc and a
		// range of 1000, and cannot hit ground forces.
		case TurretClassType.DepthCharges:
			turretStats.turretDamage = 30;
			turretStats.turretCanSalvo = false;
			turretStats.turretExplosionRadius = 50;
			turretStats.turretRange = 1000;
			turretStats.turretShellCount = 2;
			turretStats.turretShotsPerTurn = 2;
			turretStats.turretSize = TurretSizeType.Fixed;
			turretStats.turretFiringArc = 300;
			turretStats.shellType = ShellType.DepthCharge;
			turretStats.turretCanTargetGroundForces = false;
			break;
		case TurretClassType.Tank:
			turretStats.turretDamage = 20;
			turretStats.turretCanSalvo = false;
			turretStats.turretExplosionRadius = 10;
			turretStats.turretRange = 1000;
			turretStats.turretShellCount = 1;
			turretStats.turretShotsPerTurn = 1;
			turretStats.turretSize = TurretSizeType.Small;
			turretStats.shellType = ShellType.Shell;
			turretStats.turretCanTargetGroundForces = true;
			break;
		}
		return turretStats;
	}

	/// <summary>
	/// Every flight class gets the same numbers: 75 health, 25 damage and a blast radius of 20.
	/// flightClass is only recorded.
	/// </summary>
	public FlightStats CreateFlightStats(FlightClassType flightClass) 
	{
		
		FlightStats flightStats = new FlightStats();
		flightStats.componentType = ComponentTypes.Flight;
		flightStats.flightClass = flightClass;
		flightStats.componentHealth = 75;
		flightStats.componentHealthMax = flightStats.componentHealth;
		flightStats.componentStatus = ComponentStatus.Functional;
		flightStats.componentName = "Flight";
		flightStats.flightDamage = 25;
		flightStats.flightExplosionRadius = 20;
		
		return flightStats;
	}

	/// <summary>
	/// Returns the fixed map data for one of thirty territories, indexed 0 to 29. Each has a name,
	/// an owning side of 0 or 1, a prestige value, neighbor indices and a battle map name, and some
	/// also have starting ships and ground forces. An index outside that range gets only the index,
	/// no base and the ocean map.
	/// </summary>
	public TerritoryStats CreateTerritoryStats(int territoryIndex) 
	{	

		TerritoryStats territoryStats = new TerritoryStats();
		territoryStats.territoryIndex = territoryIndex;
		territoryStats.territoryHasBase = false;
		// Default battle map. Territories whose case sets no terrain name keep it, such as Central
		// America, Bering Sea and Kamchatka.
		territoryStats.territoryTerrainName = "MapOcean";
		
		switch(territoryIndex){
		
		case 0:
			territoryStats.territoryName = "Alaska & Canada";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 20;
			// aiSpecialImportanceValue is set for only a few territories; the rest keep its
			// starting value.
			territoryStats.aiSpecialImportanceValue = 5;
			territoryStats.territoryNeighbors = new int[3]{1, 4, 7};
			territoryStats.territoryTerrainName = "MapAleutianIslands";
			// Starting ships form a rectangular array of three rows, so every row of one territory
			// has the same width and shorter lineups are padded with ShipClassType.None. Here each
			// row holds a single Frigate.
			territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Frigate}, 
				{ShipClassType.Frigate},
				{ShipClassType.Frigate}};
			break;
			
		case 1:
			territoryStats.territoryName = "West USA";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 30;
			territoryStats.aiSpecialImportanceValue = 10;
			territoryStats.territoryHasBase = true;
			// Neighbor entries are indices into this same switch. West USA borders Alaska & Canada
			// (0), Central America (2), Pacific Zone 4 (4) and Hawaii (5).
			territoryStats.territoryNeighbors = new int[4]{0, 2, 4, 5};
			territoryStats.territoryTerrainName = "MapLosAngeles";
			// Rows grow from four ships plus two None pads in the first row to six ships in the
			// last.
			territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Battleship, ShipClassType.Cruiser, ShipClassType.Frigate, ShipClassType.Frigate, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Battleship, ShipClassType.Battleship, ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.Frigate, ShipClassType.None},
				{ShipClassType.Battleship, ShipClassType.Battleship, ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.Frigate, ShipClassType.Frigate}};
			// Ground forces are a flat list of object types, here an airfield and four artillery
			// batteries. Territories without such a list leave the field unset.
			territoryStats.territoryStartingGroundForces = new ObjectType[5]{ObjectType.Airfield, ObjectType.Artillery, ObjectType.Artillery, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 2:
			territoryStats.territoryName = "Central America";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 10;
			territoryStats.territoryNeighbors = new int[4]{1, 3, 5, 6};
			break;
			
		case 3:
			territoryStats.territoryName = "Pacific Zone 3";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[4]{2, 6, 11, 13};
			territoryStats.territoryTerrainName = "MapOcean";
			break;
			
		case 4:
			territoryStats.territoryName = "Pacific Zone 4";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[5]{0, 1, 5, 8, 9};
			territoryStats.territoryTerrainName = "MapOcean";
			break;
			
		case 5:
			territoryStats.territoryName = "Hawaii";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 25;
			territoryStats.territoryHasBase = true;
			territoryStats.territoryNeighbors = new int[6]{1, 2, 4, 6, 9, 11};
			territoryStats.territoryTerrainName = "MapHawaii";
			territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.None, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.Frigate, ShipClassType.None, ShipClassType.None},
				{ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.Destroyer, ShipClassType.Frigate, ShipClassType.None}};
			territoryStats.territoryStartingGroundForces = new ObjectType[3]{ObjectType.Airfield, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 6:
			territoryStats.territoryName = "Pacific Zone 6";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[4]{2, 3, 5, 11};
			territoryStats.territoryTerrainName = "MapOcean";
			break;
			
		case 7:
			territoryStats.territoryName = "Bering Sea";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[4]{0, 8, 14, 15};
			break;
			
		case 8:
			territoryStats.territoryName = "Pacific Zone 8";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[6]{4, 7, 9, 10, 15, 17};
			territoryStats.territoryTerrainName = "MapOcean";
			break;
			
		case 9:
			territoryStats.territoryName = "Midway";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 20;
			territoryStats.territoryNeighbors = new int[5]{4, 5, 8, 10, 11};
			territoryStats.territoryTerrainName = "MapMidway";
			// Midway's lineups lead with carriers, which the carrier entry in CreateShipStats
			// supplies with four flight slots.
			territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Carrier, ShipClassType.Cruiser, ShipClassType.Submarine, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Carrier, ShipClassType.Carrier, ShipClassType.Cruiser, ShipClassType.Submarine, ShipClassType.None},
				{ShipClassType.Carrier, ShipClassType.Carrier, ShipClassType.Cruiser, ShipClassType.Submarine, ShipClassType.None}};
			territoryStats.territoryStartingGroundForces = new ObjectType[2]{ObjectType.Airfield, ObjectType.Artillery};
			break;
			
		case 10:
			territoryStats.territoryName = "Wake";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 10;
			territoryStats.territoryNeighbors = new int[7]{8, 9, 11, 12, 17, 19, 22};
			territoryStats.territoryTerrainName = "MapWake";
			territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Destroyer, ShipClassType.Destroyer, ShipClassType.Frigate, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Cruiser, ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.None, ShipClassType.None},
				{ShipClassType.Cruiser, ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.None}};
			territoryStats.territoryStartingGroundForces = new ObjectType[3]{ObjectType.Airfield, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 11:
			territoryStats.territoryName = "Pacific Zone 11";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[6]{3, 5, 6, 9, 10, 12};
			territoryStats.territoryTerrainName = "MapOcean";
			break;
			
		case 12:
			territoryStats.territoryName = "Marshall Islands";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 10;
			territoryStats.territoryNeighbors = new int[5]{10, 11, 13, 22, 25};
            territoryStats.territoryTerrainName = "MapGilbertIslands";
            territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Submarine, ShipClassType.Frigate, ShipClassType.None, ShipClassType.None},
				{ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.Frigate, ShipClassType.None}};
			territoryStats.territoryStartingGroundForces = new ObjectType[3]{ObjectType.Airfield, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 13:
			territoryStats.territoryName = "New Zealand";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 10;
			territoryStats.territoryNeighbors = new int[4]{3, 12, 25, 26};
			territoryStats.territoryTerrainName = "MapFiji";
            territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.None, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.None, ShipClassType.None},
				{ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.None}};
			territoryStats.territoryStartingGroundForces = new ObjectType[3]{ObjectType.Artillery, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 14:
			territoryStats.territoryName = "Kamchatka";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[3]{7, 15, 16};
			break;
			
		case 15:
			territoryStats.territoryName = "Kuril Islands";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[5]{7, 8, 14, 16, 17};
			break;
			
		case 16:
			territoryStats.territoryName = "Sapporo";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 20;
			territoryStats.aiSpecialImportanceValue = 10;
			territoryStats.territoryTerrainName = "MapSapporo";
			territoryStats.territoryHasBase = true;
			territoryStats.territoryNeighbors = new int[4]{14, 15, 17, 18};
            territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Destroyer, ShipClassType.Frigate, ShipClassType.None, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Destroyer, ShipClassType.Destroyer, ShipClassType.Frigate, ShipClassType.None, ShipClassType.None},
				{ShipClassType.Destroyer, ShipClassType.Destroyer, ShipClassType.Frigate, ShipClassType.Frigate, ShipClassType.None}};
			territoryStats.territoryStartingGroundForces = new ObjectType[4]{ObjectType.Airfield, ObjectType.Artillery, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 17:
			territoryStats.territoryName = "Pacific Zone 17";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[6]{8, 10, 15, 16, 18, 19};
			territoryStats.territoryTerrainName = "MapOcean";
			territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Battleship, ShipClassType.Cruiser, ShipClassType.Cruiser, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Battleship, ShipClassType.Cruiser, ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.None},
				{ShipClassType.Battleship, ShipClassType.Battleship, ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.None}};
			break;
			
		case 18:
			territoryStats.territoryName = "Japan and Korea";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 25;
			territoryStats.aiSpecialImportanceValue = 10;
			territoryStats.territoryTerrainName = "MapJapan";
			territoryStats.territoryHasBase = true;
			territoryStats.territoryNeighbors = new int[5]{16, 17, 19, 20, 21};
			territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Battleship, ShipClassType.Carrier, ShipClassType.Submarine, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Battleship, ShipClassType.Carrier, ShipClassType.Submarine, ShipClassType.Frigate, ShipClassType.None},
				{ShipClassType.Battleship, ShipClassType.Carrier, ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.None}};
			territoryStats.territoryStartingGroundForces = new ObjectType[5]{ObjectType.Airfield, ObjectType.Artillery, ObjectType.Artillery, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 19:
			territoryStats.territoryName = "Volcano Islands";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[6]{10, 17, 18, 20, 22, 23};
			territoryStats.territoryTerrainName = "MapIwoJima";
			territoryStats.territoryStartingGroundForces = new ObjectType[3]{ObjectType.Airfield, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 20:
			territoryStats.territoryName = "Okinawa";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 10;
			territoryStats.aiSpecialImportanceValue = 5;
			territoryStats.territoryNeighbors = new int[5]{18, 19, 21, 23, 24};
			territoryStats.territoryTerrainName = "MapOkinawa";
			territoryStats.territoryStartingGroundForces = new ObjectType[4]{ObjectType.Airfield, ObjectType.Artillery, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 21:
			territoryStats.territoryName = "Taiwan";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 10;
			territoryStats.territoryNeighbors = new int[4]{18, 20, 24, 27};
			territoryStats.territoryTerrainName = "MapTaiwan";
			territoryStats.territoryStartingGroundForces = new ObjectType[3]{ObjectType.Artillery, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 22:
			territoryStats.territoryName = "Mariana Islands";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[5]{10, 12, 19, 23, 25};
            territoryStats.territoryTerrainName = "MapMarianaIslands";
            territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Frigate, ShipClassType.None}, 
				{ShipClassType.Submarine, ShipClassType.None},
				{ShipClassType.Submarine, ShipClassType.None}};
			territoryStats.territoryStartingGroundForces = new ObjectType[2]{ObjectType.Airfield, ObjectType.Artillery};
			break;
			
		case 23:
			territoryStats.territoryName = "Philippine Sea";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[5]{19, 20, 22, 24, 25};
			territoryStats.territoryTerrainName = "MapOcean";
			break;
			
		case 24:
			territoryStats.territoryName = "Philippines";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 10;
			territoryStats.territoryNeighbors = new int[6]{20, 21, 23, 25, 27, 29};
			territoryStats.territoryTerrainName = "MapLeyteGulf";
			territoryStats.territoryStartingGroundForces = new ObjectType[2]{ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 25:
			territoryStats.territoryName = "New Guinea";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 10;
			territoryStats.territoryNeighbors = new int[7]{12, 13, 22, 23, 24, 26, 29};
            territoryStats.territoryTerrainName = "MapGuadalcanal";
            territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Carrier, ShipClassType.Cruiser, ShipClassType.None, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Carrier, ShipClassType.Battleship, ShipClassType.Destroyer, ShipClassType.None, ShipClassType.None},
				{ShipClassType.Carrier, ShipClassType.Carrier, ShipClassType.Cruiser, ShipClassType.Frigate, ShipClassType.Frigate}};
			// New Guinea has an airfield but no artillery.
			territoryStats.territoryStartingGroundForces = new ObjectType[1]{ObjectType.Airfield};
			break;
			
		case 26:
			territoryStats.territoryName = "Australia";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 25;
			territoryStats.territoryNeighbors = new int[4]{13, 25, 28, 29};
			territoryStats.territoryTerrainName = "MapAustralia";
			territoryStats.territoryHasBase = true;
			territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.Destroyer, ShipClassType.Destroyer, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Battleship, ShipClassType.Destroyer, ShipClassType.Destroyer, ShipClassType.Destroyer, ShipClassType.None, ShipClassType.None},
				{ShipClassType.Battleship, ShipClassType.Carrier, ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.Destroyer, ShipClassType.Destroyer}};
			territoryStats.territoryStartingGroundForces = new ObjectType[4]{ObjectType.Airfield, ObjectType.Artillery, ObjectType.Artillery, ObjectType.Artillery};
			break;
			
		case 27:
			territoryStats.territoryName = "French Indochina";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[4]{21, 24, 28, 29};
            territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Destroyer, ShipClassType.Frigate, ShipClassType.None}, 
				{ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.None},
				{ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.None}};
			break;
			
		case 28:
			territoryStats.territoryName = "Southwest Asia";
			territoryStats.territoryOwnerIndex = 0;
			territoryStats.territoryPrestigeValue = 5;
			territoryStats.territoryNeighbors = new int[3]{26, 27, 29};
			territoryStats.territoryTerrainName = "MapOcean";
			break;
			
		case 29:
			territoryStats.territoryName = "Dutch Borneo & Java";
			territoryStats.territoryOwnerIndex = 1;
			territoryStats.territoryPrestigeValue = 10;
			territoryStats.territoryNeighbors = new int[5]{24, 25, 26, 27, 28};
			territoryStats.territoryTerrainName = "MapJavaSea";
			territoryStats.territoryStartingShips = new [ , ] {{ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.None, ShipClassType.None}, 
				{ShipClassType.Battleship, ShipClassType.Carrier, ShipClassType.Destroyer, ShipClassType.None},
				{ShipClassType.Battleship, ShipClassType.Cruiser, ShipClassType.Destroyer, ShipClassType.None}};
			break;
			
		}
		// The record is returned even when no case matched, carrying only the defaults set before
		// the switch.
		return territoryStats;
	}
}
