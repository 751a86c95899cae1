using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Mvvm;
using Foundation;

//this script is attached to an object in each Battle scene that controls the placement of ships, powerups, and other battle information
public class LevelSetupManager : MonoBehaviour {

    public GameObject flightPrefab;
    public GameObject powerupPrefab;
    public GameObject shipCreatorPrefab;
    public GameObject objectHUDPrefab;
    public GameObject consolePrefab;
    public string[] availableTerrainNames;
    public string[] availablePositionMarkerNames;
    public GameObject waterShoreline;

    private float powerupPositionXRange = 3000f;
    private float powerupPositionZRange = 3000f;

    public static DateTime LastStart;

    private void Awake() {
        //create an object to hold the catched ship models
        GameObject shipCreatorObject = GameObject.Find("ShipCreator");

        if (shipCreatorObject == null) {
            Instantiate(shipCreatorPrefab);
        }

        //destroy any console prefabs left over from debugging
        GameObject foundConsole = GameObject.Find("__ConsoleObject(Clone)");
        if (foundConsole != null) {
            Destroy(foundConsole);
        }

        if (PlaylistController.Instances.Count != 0) {
            MasterAudio.ChangePlaylistByName("BattleMusic", true);
        }

        if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline) {
            // Online matches run at the second entry of possibleGameSpeeds, so every device plays
            // at the same speed no matter what was chosen locally.
            SingletonPersistent<Globals>.Instance.gameSpeed = SingletonPersistent<Globals>.Instance.possibleGameSpeeds[1];
        }

        //set up other stuff
        RenderSettings.fogColor = SingletonPersistent<Globals>.Instance.fogColor;
    }

    // Use this for initialization
    IEnumerator Start() {
        // Recorded in UTC each time a battle scene starts.
        LastStart = DateTime.UtcNow;

        //Set the height map resolution higher if possible
        if (Terrain.activeTerrain != null) {
            // Quality level 3 and above gets a finer heightmap, 2 pixels of error against 5.
            if (SingletonPersistent<Globals>.Instance.deviceQualityLevel >= 3) {
                Terrain.activeTerrain.heightmapPixelError = 2f;
            }
            else {
                Terrain.activeTerrain.heightmapPixelError = 5f;
            }
        }

        if (SingletonPersistent<Globals>.Instance.deviceQualityLevel >= 4) {
            FOWSystem.instance.blurIterations = 2;
        }
        else {
            FOWSystem.instance.blurIterations = 1;
        }

        //initialize the object manager collections
        BattleManager.Instance.objectManagersInMission.Release();
        // These collections live on BattleManager beyond a single scene, so the last battle's
        // contents are emptied here before anything new is added.
        BattleManager.Instance.shipsInMissionByPlayer.Clear();
        BattleManager.Instance.objectsInMission.Clear();
        BattleManager.Instance.shipsInMission.Release();
        BattleManager.Instance.componentsInMission.Clear();
        BattleManager.Instance.objectsInMissionByExperience.Clear();
        BattleManager.Instance.powerupsList.Clear();
        BattleManager.Instance.missionEventKeys.Clear();
        BattleManager.Instance.gameOver = false;
        BattleManager.Instance.waitingForTurnToStart = true;
        BattleManager.Instance.currentObjectHasAdvancedRangefinder = false;
        BattleManager.Instance.powerupTargetTracker = GameObject.Find("PowerupTargetTracker").transform;
        BattleManager.Instance.placeholderTarget = GameObject.Find("TargetPlaceholder").transform;
        // These arrays hold one entry per player in playerList, including players not in this
        // mission, so they are indexed by player index.
        BattleManager.Instance.prestigePointsEarnedByPlayer = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[SingletonPersistent<Globals>.Instance.playerList.Count];
        BattleManager.Instance.damageTakenByPlayer = new int[SingletonPersistent<Globals>.Instance.playerList.Count];

        //look for any marker groups for ships
        GameObject[] markerGroups = GameObject.FindGameObjectsWithTag("ShipMarkerGroup");
        // Sorted by name because FindGameObjectsWithTag returns no fixed order, and online games
        // pick a group by index.
        markerGroups = markerGroups.OrderBy(x => x.name).ToArray();

        //look for any markers for ground forces
        GameObject[] groundForcesMarkers = GameObject.FindGameObjectsWithTag("GroundForceMarker");

        int numberOfPlayers = 0;

        for (int i = 0; i < SingletonPersistent<Globals>.Instance.playerList.Count; i++) {
            if (SingletonPersistent<Globals>.Instance.playerList[i].playerInMission) {
                numberOfPlayers++;
            }
        }

        // Column 0 holds the player index and column 1 the marker group index. The rows list only
        // players in the mission, in playerList order.
        int[, ] markerGroupForPlayer = new int [numberOfPlayers, 2];
        int currentGroup = 0;

        //first, assign the playerIndex
        for (int i = 0; i < SingletonPersistent<Globals>.Instance.playerList.Count; i++) {
            if (SingletonPersistent<Globals>.Instance.playerList[i].playerInMission) {
                markerGroupForPlayer[currentGroup, 0] = i;
                currentGroup++;
            }
        }

        //now assign a randomly generated group ID that isn't already used
        //don't care about team placement when ships are given presets because positions aren't randomized
        BetterList<GameObject>[] groundForcesForPlayer = new BetterList<GameObject>[numberOfPlayers];
        for (int i = 0; i < groundForcesForPlayer.Length; i++) {
            groundForcesForPlayer[i] = new BetterList<GameObject>();
        }

        BetterList<int> usedGroups = new BetterList<int>();
        for (int i = 0; i < markerGroupForPlayer.GetLength(0); i++) {
            if (SingletonPersistent<Globals>.Instance.currentMission.usePositionMarkerShipsForPlayer != null && SingletonPersistent<Globals>.Instance.currentMission.usePositionMarkerShipsForPlayer[i] &&
                SingletonPersistent<Globals>.Instance.currentMission.positionMarkersForPlayer != null && SingletonPersistent<Globals>.Instance.currentMission.positionMarkersForPlayer[i] != string.Empty) {
                // 1000 sits outside any real group index. It marks a player who brings their own
                // marker prefab, and it is never added to usedGroups.
                markerGroupForPlayer[i, 1] = 1000;
                continue;
            }

            //in a multiplayer online game we need to have the ship positions in the same order on all devices
            if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline) {
                // Online, row i always takes group i, so every device builds the same layout. This
                // needs at least as many marker groups as players.
                markerGroupForPlayer[i, 1] = i;
            }
            else {
                markerGroupForPlayer[i, 1] = UnityEngine.Random.Range(0, markerGroups.Length);
            }

            // On a duplicate group, i-- repeats the same row with a new random pick. With fewer
            // groups than players and no preset markers, this never ends.
            if (!usedGroups.Contains(markerGroupForPlayer[i, 1])) {
                usedGroups.Add(markerGroupForPlayer[i, 1]);
            }
            else {
                i--;
                continue;
            }
        }

        List<PlayerStats> playerList = SingletonPersistent<Globals>.Instance.playerList;

        //place the ships
        BattleManager.Instance.lastSelectedObjectByPlayer = new int[playerList.Count];
        for (int i = 0; i < markerGroupForPlayer.GetLength(0); i++) {
            int playerIndex = markerGroupForPlayer[i, 0];

            //used to keep track of sub groups in the marker group that might be used for the spawn area
            //each player should have it's own spawn area
            BetterList<Transform> usedSubGroups = new BetterList<Transform>();

            Transform[] presetMarkers = null;

            // This is indexed by row i rather than by player index. As in the check above, a
            // null array means no player uses the markers' ships.
            if (SingletonPersistent<Globals>.Instance.currentMission.usePositionMarkerShipsForPlayer != null && SingletonPersistent<Globals>.Instance.currentMission.usePositionMarkerShipsForPlayer[i]) {
                //In some mission files, shipsInMission can be set by a campaign.  If so, we need to clear those values out
                if (SingletonPersistent<Globals>.Instance.playerList[playerIndex].playerShips != null && SingletonPersistent<Globals>.Instance.playerList[playerIndex].playerShips.size > 0) {
                    // The player's ship list is rebuilt from the markers below, so any ships a
                    // campaign has already set are dropped first.
                    SingletonPersistent<Globals>.Instance.playerList[playerIndex].playerShips.Release();
                }

                ObjectPositionMarker[] markers = new ObjectPositionMarker[1];

                if (SingletonPersistent<Globals>.Instance.currentMission.positionMarkersForPlayer != null && SingletonPersistent<Globals>.Instance.currentMission.positionMarkersForPlayer[i] != string.Empty) {
                    GameObject loadedMarkerGroup = (GameObject)Instantiate(Resources.Load("MissionPositionMarkers/" + SingletonPersistent<Globals>.Instance.currentMission.positionMarkersForPlayer[i]));
                    markers = loadedMarkerGroup.GetComponentsInChildren<ObjectPositionMarker>();
                }
                else {
                    markers = markerGroups[markerGroupForPlayer[i, 1]].GetComponentsInChildren<ObjectPositionMarker>();
                }

                for (int k = 0; k < markers.Length; k++) {
                    // A marker is skipped if it has no ship class or is neither a ship nor a tank.
                    if (markers[k].shipClass == ShipClassType.None || (markers[k].objectType != ObjectType.Ship && markers[k].objectType != ObjectType.Tank)) {
                        continue;
                    }

                    // A custom marker brings its own ObjectStats. Otherwise stats are made from
                    // the marker's class with a random captain.
                    if (markers[k].custom) {
                        CreateObject(markers[k].objectType, markers[k].objectStats, markers[k].transform, BattleManager.Instance.objectsInMission.Count);
                        SingletonPersistent<Globals>.Instance.playerList[playerIndex].playerShips.Add(markers[k].objectStats);

                        if (markers[k].objectStats.aiMissionTargetPositionName != string.Empty) {
                            if (markers[k].objectType == ObjectType.Ship) {
                                // CreateObject has just added this object, so the last entry in
                                // objectManagersInMission is its manager.
                                ShipManager newShipManager = BattleManager.Instance.objectManagersInMission[BattleManager.Instance.objectManagersInMission.size - 1] as ShipManager;
                                newShipManager.myAIMoveMode = AIMoveType.Chase;
                                GameObject targetObject = GameObject.Find(markers[k].objectStats.aiMissionTargetPositionName);
                                if (targetObject != null) {
                                    newShipManager.myAIChaseTarget = targetObject.transform;
                                }
                                else {
                                    Debug.LogWarning("Can't find target for AI ship " + markers[k].objectStats.objectName);
                                }
                            }
                        }
                    }
                    else {
                        //create a new ship stats object using the settings from the marker
                        ObjectStats newShip = new ObjectStats();

                        if (markers[k].objectType == ObjectType.Ship) {
                            // Ownership and faction come from the marker's own playerIndex, but
                            // the ship is added to the list of the player for the current row.
                            newShip = SingletonPersistent<StatsManager>.Instance.CreateShipStats(markers[k].shipClass, true, SingletonPersistent<Globals>.Instance.playerList[markers[k].playerIndex].playerFaction);
                        }
                        else if (markers[k].objectType == ObjectType.Tank) {
                            // Tanks made from markers are always Shermans, whatever class the
                            // marker holds.
                            newShip = SingletonPersistent<StatsManager>.Instance.CreateTankStats(TankClassType.Sherman, true, SingletonPersistent<Globals>.Instance.playerList[markers[k].playerIndex].playerFaction);
                        }

                        newShip.objectOwnerIndex = markers[k].playerIndex;
                        newShip.objectHasCaptain = true;
                        // Range(10, 100) with integers gives 10 to 99. This value later decides
                        // who moves first.
                        newShip.objectCaptain.captainExperience = UnityEngine.Random.Range(10, 100);
                        newShip.objectCaptain.captainPerks = new List<CaptainPerkType>();

                        CreateObject(markers[k].objectType, newShip, markers[k].transform, BattleManager.Instance.objectsInMission.Count);
                        SingletonPersistent<Globals>.Instance.playerList[playerIndex].playerShips.Add(newShip);
                    }
                }
            }
            else {
                //not using the position marker ship
                ObjectPositionMarker[] markers = new ObjectPositionMarker[1];

                if (SingletonPersistent<Globals>.Instance.currentMission.positionMarkersForPlayer != null && SingletonPersistent<Globals>.Instance.currentMission.positionMarkersForPlayer[i] != string.Empty) {
                    GameObject loadedMarkerGroup = (GameObject)Instantiate(Resources.Load("MissionPositionMarkers/" + SingletonPersistent<Globals>.Instance.currentMission.positionMarkersForPlayer[i]));
                    markers = loadedMarkerGroup.GetComponentsInChildren<ObjectPositionMarker>();
                }
                else {
                    markers = markerGroups[markerGroupForPlayer[i, 1]].GetComponentsInChildren<ObjectPositionMarker>();
                    presetMarkers = markerGroups[markerGroupForPlayer[i, 1]].GetComponent<MarkerGroup>().positionMarkers;

                    //don't shuffle it in a multiplayer game
                    if (SingletonPersistent<Globals>.Instance.currentGameType != GameType.MultiPlayerOnline) {
                        //add a little shuffle here to make sure positions aren't in an obvious order
                        for (int k = 0; k < markers.Length; k++) {
                            ObjectPositionMarker temp = markers[k];
                            // Fisher-Yates shuffle: slot k swaps with a random slot from k to the
                            // end, so every order is equally likely.
                            int randomIndex = UnityEngine.Random.Range(k, markers.Length);
                            markers[k] = markers[randomIndex];
                            markers[randomIndex] = temp;
                        }
                    }
                }

                //assign each ship to the markers we know about
                for (int j = 0; j < playerList[playerIndex].playerShips.size; j++) {
                    //the position markers all need to be of object type ship
                    if (playerList[playerIndex].playerShips[j].objectType != ObjectType.Ship) {
                        continue;
                    }

                    //don't add more than n ships
                    if (j >= SingletonPersistent<Globals>.Instance.shipLimitPerBattle) {
                        Debug.LogWarning("Ship limit reached, cannot add any more ships to battle");
                        break;
                    }

                    playerList[playerIndex].playerShips[j].objectOwnerIndex = playerIndex;

                    if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline) {
                        //at this point the position marker ID for each ship has been preset for multiplayer games so we don't need to do anything but send
                        //the position marker ID
                        if (presetMarkers != null) {
                            // Online placement uses each ship's objectPositionID as an index into
                            // the group's positionMarkers.
                            Transform presetMarker = presetMarkers[playerList[playerIndex].playerShips[j].objectPositionID];
                            CreateObject(ObjectType.Ship, playerList[playerIndex].playerShips[j], presetMarker, BattleManager.Instance.objectsInMission.Count);
                        }
                        else {
                            Debug.LogError("Object position markers have not been preset for this multiplayer game");
                        }
                    }
                    else {
                        CreateObject(ObjectType.Ship, playerList[playerIndex].playerShips[j], markers[j].transform, BattleManager.Instance.objectsInMission.Count);
                    }
                }
            }
        }

        BetterList<ObjectStats> groundForces = new BetterList<ObjectStats>();

        //set up the powerups
        for (int i = 0; i < playerList.Count; i++) {
            // Every player's powerup list is reset, including players not in the mission.
            playerList[i].playerPowerups = new BetterList<PowerupManager>();

            for (int j = 0; j < playerList[i].playerShips.size; j++) {
                //add the captain perks as powerups
                //look for ground forces
                //ground forces made from position markers are already in the mission
                if (playerList[i].playerShips[j].objectType != ObjectType.Ship && !BattleManager.Instance.objectManagersInMission.ToArray().Any(m => m.myObjectStats == playerList[i].playerShips[j])) {
                    groundForces.Add(playerList[i].playerShips[j]);
                }

                //in a multiplayer game, powerups will be assigned later.  The round timer ticks downward so it might be an issue if the countdown starts and this process is still underway
                if (SingletonPersistent<Globals>.Instance.currentGameType != GameType.MultiPlayerOnline || (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline && SingletonPersistent<Globals>.Instance.MultiplayerInstance.IsAuthority)) {
                    if (playerList[i].playerShips[j].objectCaptain.captainPerks != null && playerList[i].playerShips[j].objectCaptain.captainPerks.Count > 0) {
                        for (int perk = 0; perk < playerList[i].playerShips[j].objectCaptain.captainPerks.Count; perk++) {
                            CaptainPerkType myPerk = playerList[i].playerShips[j].objectCaptain.captainPerks[perk];
                            if (myPerk == CaptainPerkType.None) 
							{
								continue;
                            }

                            GameObject newPowerup = (GameObject)Instantiate(powerupPrefab);
                            PowerupManager newPowerupManager = newPowerup.GetComponent<PowerupManager>();

                            //local helper because of how the powerups are set up
                            newPowerupManager.randomPowerup = false;
                            // Perk values are cast straight to PowerupType, so the two enums must
                            // stay lined up value for value.
                            newPowerupManager.myPowerupType = (PowerupType)myPerk;

                            newPowerupManager.ownerID = i;
                            SingletonPersistent<Globals>.Instance.playerList[i].playerPowerups.Add(newPowerupManager);
                            BattleManager.Instance.powerupsList.Add(newPowerup);
                            // Perk powerups are registered but left inactive, so they do not show
                            // as pickups on the map.
                            newPowerup.SetActive(false);
                        }
                    }
                }
            }
        }

        //assign the ground forces
        if (groundForces.size > 0) {
            int currentForceIndex = 0;

            BetterList<GameObject> usedGroundForceMarkers = new BetterList<GameObject>();

            for (int i = 0; i < groundForces.size; i++) {
                for (int j = 0; j < groundForcesMarkers.Length; j++) {
                    ObjectPositionMarker groundForceMarker = groundForcesMarkers[j].GetComponent<ObjectPositionMarker>();
                    // Each marker takes only one object, and it must match the object's type.
                    // Forces with no free matching marker are not placed.
                    if (groundForces[i].objectType == groundForceMarker.objectType && !usedGroundForceMarkers.Contains(groundForcesMarkers[j])) {
                        usedGroundForceMarkers.Add(groundForcesMarkers[j]);
                        CreateObject(groundForces[i].objectType, groundForces[i], groundForcesMarkers[j].transform, BattleManager.Instance.objectsInMission.Count);
                        break;
                    }
                }
            }
        }

        //set up ships by player lists
        for (int i = 0; i < playerList.Count; i++) {
            if (playerList[i].playerInMission) {
                BetterList<GameObject> shipList = new BetterList<GameObject>();

                for (int j = 0; j < BattleManager.Instance.objectManagersInMission.size; j++) {
                    if (BattleManager.Instance.objectManagersInMission[j].myObjectStats.objectOwnerIndex == i && BattleManager.Instance.shipsInMission.Contains(BattleManager.Instance.objectsInMission[j])) {
                        // objectsInMission shares index j with objectManagersInMission; only ships
                        // and tanks are also in shipsInMission.
                        shipList.Add(BattleManager.Instance.objectsInMission[j]);
                    }
                }

                BattleManager.Instance.shipsInMissionByPlayer.Add(i, shipList);
            }
        }

        //find which captain has the highest experience and set up the game around him
        int highestExperienceLevel = -1;
        int lowestExperienceLevel = 0;

        for (int i = 0; i < BattleManager.Instance.objectsInMission.Count; i++) {
            ObjectStats myStats = BattleManager.Instance.objectsInMission[i].transform.GetComponent<ObjectManager>().myObjectStats;

            //if this experience level is already in the objectsInMissionByExperience list, then we need to shift it down one level
            if (BattleManager.Instance.objectsInMissionByExperience.Contains(myStats.objectCaptain.captainExperience)) {
                int tempLevel = myStats.objectCaptain.captainExperience - 1;

                while (BattleManager.Instance.objectsInMissionByExperience.Contains(tempLevel)) {
                    tempLevel--;
                }

                BattleManager.Instance.objectsInMissionByExperience.Add(tempLevel);
            }
            else {
                BattleManager.Instance.objectsInMissionByExperience.Add(myStats.objectCaptain.captainExperience);
            }

            // A strict greater-than means the first object reaches the highest experience wins
            // ties.
            if (myStats.objectCaptain.captainExperience > highestExperienceLevel) {
                highestExperienceLevel = myStats.objectCaptain.captainExperience;
                BattleManager.Instance.currentExperienceLevel = highestExperienceLevel;
                BattleManager.Instance.currentTurnObject = BattleManager.Instance.objectsInMission[i];
                BattleManager.Instance.currentPlayerIndex = myStats.objectOwnerIndex;
                BattleManager.Instance.currentTeamIndex = SingletonPersistent<Globals>.Instance.playerList[myStats.objectOwnerIndex].playerTeam;
            }
        }

        //grab the first ship for whichever player goes first
        //only needed for camera position
        Vector3 firstShipPosition = Vector3.zero;

        if (SingletonPersistent<Globals>.Instance.oneShipPerTurn) {
            firstShipPosition = BattleManager.Instance.currentTurnObject.transform.position;
        }
        else {
            //find the last player that's in the game
            for (int i = 0; i < SingletonPersistent<Globals>.Instance.playerList.Count; i++) {
                if (SingletonPersistent<Globals>.Instance.playerList[i].playerInMission) {
                    BattleManager.Instance.currentPlayerIndex = i;
                }
            }

            firstShipPosition = BattleManager.Instance.shipsInMissionByPlayer[BattleManager.Instance.currentPlayerIndex][0].transform.position;
        }

        //this is the fancy way of doing this
        GameObject cameraPath = GameObject.FindGameObjectWithTag("CameraPath");
        // With a camera path in the scene, the camera is left to the path. DelayedStart is also
        // skipped further down.
        if (cameraPath == null) {
            CameraControlManager.Instance.MoveToObject(firstShipPosition);
        }

        BattleManager.Instance.SetLocalPlayerTurn();

        //we need to wait until the level is loaded so we can override things
        if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline && SingletonPersistent<Globals>.Instance.MultiplayerInstance.IsAuthority) {
            ILevelService levels = Injector.GetFirst<ILevelService>();
            while (levels.IsLoading) {
                yield return 1;
            }

            SetupPowerups();
        }
        else if (SingletonPersistent<Globals>.Instance.currentGameType != GameType.MultiPlayerOnline) {
            SetupPowerups();
        }


        if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerHotseat || SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline) {
            // A timer limit of zero means no turn timer is shown.
            if ((float)SingletonPersistent<Globals>.Instance.multiplayerTimerLimit != 0f) {
                                HUDManager.Instance.ShowMultiplayerTimer (true);
            }
        }

        //show the end turn button if it's supposed to be visible
        HUDManager.Instance.ShowEndTurnButton(BattleManager.Instance.isLocalPlayersTurn);

        //set up the ship list button at the bottom of the screen
        HUDManager.Instance.CreateObjectOrderList();

        //set up catching places where the map vanishes
        HUDManager.Instance.CreateMapBorderLines();

        if (cameraPath == null) {
            // The one-second delay lets the objects placed this frame finish starting before the
            // first turn is chosen.
            Invoke("DelayedStart", 1f);
            Invoke("SendMissionStart", 1f);
        }
        else {
            Invoke("SendMissionStart", 0.3f);
        }
    }

    /// <summary>
    /// Opens the first turn for the object chosen by captain experience.
    /// </summary>
    void DelayedStart() {
        BattleManager.Instance.ShowNextTurnWindow();
        BattleManager.Instance.currentTurnObject.SendMessage("ObjectSelected", true, SendMessageOptions.DontRequireReceiver);
        BattleManager.Instance.currentTurnObject.SendMessage("ObjectTurnActivated", true, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Sends analytics events and tells every placed object the mission has begun. Objects already
    /// destroyed are skipped.
    /// </summary>
    void SendMissionStart() {
        GA.API.Design.NewEvent("GameType:" + SingletonPersistent<Globals>.Instance.currentGameType.ToString());
        GA.API.Design.NewEvent("Difficulty:" + SingletonPersistent<Globals>.Instance.difficulty.ToString());
        foreach (GameObject item in BattleManager.Instance.objectsInMission) {
            if (item != null) {
                item.SendMessage("MissionStart", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void SetupPowerups() {
        if (SingletonPersistent<Globals>.Instance.currentMission.hasPowerups) {
            // Range(3, 7) gives 3 to 6, and the loop's <= adds one more, so 4 to 7 powerups are
            // placed.
            int powerupCount = UnityEngine.Random.Range(3, 7);
            BetterList<Vector3> placedPowerupPositions = new BetterList<Vector3>();

            // The distance is stored squared so it can be compared with sqrMagnitude. 1500 units
            // gives 2,250,000.
            float powerupMinimumDistance = 1500f * 1500f;

            for (int i = 0; i <= powerupCount; i++) {
                GameObject newPowerup = (GameObject)Instantiate(powerupPrefab);

                Vector3 randomPosition = Vector3.zero;

                bool validPosition = false;
                int tryLimit = 100;
                int tryCount = 0;

                while (!validPosition) {
                    randomPosition = new Vector3(UnityEngine.Random.Range(-CameraControlManager.Instance.gameMapXLimit, CameraControlManager.Instance.gameMapXLimit), 0, UnityEngine.Random.Range(-CameraControlManager.Instance.gameMapZLimit, CameraControlManager.Instance.gameMapZLimit));
                    validPosition = true;

                    // After 100 tries the last position tried is used anyway. It may be too close
                    // to something or off the navmesh.
                    if (tryCount >= tryLimit) {
                        Debug.LogWarning("Could not find valid position for powerup after " + tryLimit.ToString() + " attempts");
                        break;
                    }
                    tryCount++;

                    //look for a nearby navpoint
                    NavMeshHit myNavHit;
                    if (!NavMesh.SamplePosition(randomPosition, out myNavHit, 5f, NavMesh.AllAreas)) {
                        validPosition = false;
                    }

                    if (validPosition && Terrain.activeTerrain != null) {
                        float terrainHeight = Terrain.activeTerrain.transform.position.y + Terrain.activeTerrain.SampleHeight(randomPosition);
                        // A spot is only valid if the ground under it is below -5, which keeps
                        // powerups off land and shallows.
                        if (terrainHeight >= -5f) {
                            validPosition = false;
                        }
                    }

                    //make sure we aren't on top of a ship
                    if (validPosition) {
                        for (int j = 0; j < BattleManager.Instance.objectsInMission.Count; j++) {
                            float sqrDistance = (BattleManager.Instance.objectsInMission[j].transform.position - randomPosition).sqrMagnitude;

                            if (sqrDistance < powerupMinimumDistance) {
                                validPosition = false;
                                break;
                            }
                        }
                    }

                    //make sure we aren't on top of another powerup
                    if (validPosition) {
                        for (int j = 0; j < placedPowerupPositions.size; j++) {
                            float powerupToPowerupDistance = (placedPowerupPositions[j] - randomPosition).sqrMagnitude;

                            if (powerupToPowerupDistance < powerupMinimumDistance) {
                                validPosition = false;
                                break;
                            }
                        }
                    }
                }

                newPowerup.transform.position = randomPosition;
                placedPowerupPositions.Add(randomPosition);
            }
        }

        // This also picks up powerups placed by hand in the scene, as well as the ones just made.
        GameObject[] powerups = GameObject.FindGameObjectsWithTag("Powerup");

        for (int i = 0; i < powerups.Length; i++) {
            BattleManager.Instance.powerupsList.Add(powerups[i]);
        }

        //the first turn's player may already hold powerups (captain perks); EndTurn shows the button from the next turn on
        HUDManager.Instance.ShowPowerupButton(BattleManager.Instance.isLocalPlayersTurn && SingletonPersistent<Globals>.Instance.playerList[BattleManager.Instance.currentPlayerIndex].playerPowerups.size > 0);

        //in a multiplayer game, the owner must send out the object positions
        if (SingletonPersistent<Globals>.Instance.currentGameType == GameType.MultiPlayerOnline) {
            SingletonPersistent<Globals>.Instance.MultiplayerInstance.SendPowerupSetup();
        }

    }

    /// <summary>
    /// Registers a new object in the BattleManager lists. Only ships and tanks go into
    /// shipsInMission, so the lists can differ in length.
    /// </summary>
    void CreateObject(ObjectType objectType, ObjectStats objectStats, Transform location, int objectIndex) {
        GameObject newObject = ShipCreator.Instance.CreateObjectAtPosition(objectType, objectStats, location, objectIndex);

        switch (objectType) {
            case ObjectType.Ship:
            case ObjectType.Tank:
                BattleManager.Instance.shipsInMission.Add(newObject);
                break;
            case ObjectType.Artillery:
                break;
        }
        BattleManager.Instance.objectsInMission.Add(newObject);
        ObjectManager newManager = newObject.GetComponent<ObjectManager>();
        // Each unit gets its HUD on the UI camera, kept over the unit on screen.
        newManager.myHUD = NGUITools.AddChild(GameObject.Find("UICamera"), objectHUDPrefab).GetComponent<ObjectHUD>();
        newManager.myHUD.target = newManager.myHUD.GetComponent<AnchorToObject>().target = newObject.transform;
        BattleManager.Instance.objectManagersInMission.Add(newManager);
        // The object's owner must be a valid index into lastSelectedObjectByPlayer, which is sized
        // to playerList.
        BattleManager.Instance.lastSelectedObjectByPlayer[newManager.myObjectStats.objectOwnerIndex] = newManager.myObjectStats.objectIndex;
    }
}
