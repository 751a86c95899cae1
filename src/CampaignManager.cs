/*
 * Runs the campaign map. Its state lives in Globals, which lasts across level loads: campaignMap,
 * campaignFleet, the players, the turn, and the battle territories. Each time the map scene
 * starts, Start first builds or resumes the campaign. It then applies any finished battle, redraws
 * the territories and resumes whoever's turn it is. The player's turn runs through taps:
 * TerritorySelected, then ShowModes, then ModeSelected, then Engage or FleetSetupDone, and finally
 * EndTurn. The computer's turn is a coroutine that can stop for a battle and carry on after it
 * through a stored territory index. Turn changes go through PassTurn, and battles start in
 * StartBattle and finish in ApplyBattleResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Mvvm;
using UnityEngine;

/// <summary>
/// The campaign map's driver. It builds the map (a new campaign's from the territory stats, with
/// the starting ships for the difficulty), plays the player's orders and the computer's turn,
/// sends attacks to the territory's battle, applies a battle's result when the map returns, saves
/// the campaign after each turn and each battle, and ends it when a side holds no base.
/// </summary>
public class CampaignManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and overwritten by every new instance.
    /// </summary>
    public static CampaignManager Instance;
    /// <summary>
    /// Called with true when the build mode opens the fleet setup, and with false when
    /// FleetSetupDone closes it.
    /// </summary>
    public static Action<bool> fleetSetupShown;
    public GameObject originTerritory;
    public GameObject destinationTerritory;
    /// <summary>
    /// Origin and destination hold the current selection. They are null whenever nothing is
    /// selected. The computer's attack also fills them.
    /// </summary>
    public TerritoryManager originTerritoryManager;
    public TerritoryManager destinationTerritoryManager;
    /// <summary>
    /// None means no Move, Attack or Build order is open. Taps, mode buttons and EndTurn are
    /// ignored while it is anything else.
    /// </summary>
    public TerritoryModeType currentTerritoryMode;
    /// <summary>The recons each side has a turn.</summary>
    public int reconTotal;
    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public Material territoryOutlineMaterial;
    /// <summary>The map's territories, by territory index.</summary>
    public TerritoryManager[] territories;
    /// <summary>
    /// Once true it stays true, and it stops taps and the end of the turn.
    /// </summary>
    public bool gameOver;

    /// <summary>
    /// The computer's ships waiting in the attack window until DefendTerritory starts their battle.
    /// </summary>
    private List<ObjectStats> attackingShips = new List<ObjectStats>();

    private static Globals Globals
    {
        get { return SingletonPersistent<Globals>.Instance; }
    }

    private static string Text(string key)
    {
        return LocalizationService.Instance.Get(key);
    }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Runs on every load of the map, whether for a new game, a loaded save or a return from a
    /// battle. This order matters: the battle result changes the fleet and map data before
    /// SetupTerritory and RefreshMap read them.
    /// </summary>
    private void Start()
    {
        if (Globals.campaignMap == null)
        {
            NewCampaign();
        }

        // A battle's result is applied before the map is drawn from the campaign's data.
        TerritoryStats battle = Globals.campaignCurrentBattleTerritory;
        // A stored battle is applied only if its territory object is found in the current
        // campaignMap.
        bool fromBattle = battle != null && Array.IndexOf(Globals.campaignMap, battle) >= 0;
        if (fromBattle)
        {
            ApplyBattleResult();
        }
        // Both battle fields are cleared here so that a later reload does not apply the same
        // result twice.
        Globals.campaignCurrentBattleTerritory = null;
        Globals.campaignOriginBattleTerritory = null;

        foreach (TerritoryManager territory in territories)
        {
            SetupTerritory(territory);
        }
        RefreshMap();

        if (fromBattle)
        {
            Save();
        }
        if (CheckGameOver())
        {
            return;
        }

        if (IsPlayersTurn)
        {
            // On a return from a battle, the player's turn carries on without the new-turn window.
            BeginPlayerTurn(!fromBattle);
        }
        else
        {
            // This also resumes a computer turn broken by a battle, starting from the stored
            // territory index.
            StartCoroutine(ComputerTurn());
        }
    }

    // the map

    private void NewCampaign()
    {
        // Builds a fresh map and fleet from the territory stats. Any existing campaignFleet is
        // emptied first.
        StatsManager stats = SingletonPersistent<StatsManager>.Instance;
        Globals.campaignMap = new TerritoryStats[territories.Length];
        Globals.campaignFleet.Clear();

        for (int i = 0; i < territories.Length; i++)
        {
            TerritoryStats territory = stats.CreateTerritoryStats(i);
            // The stats give the owner as a side number, which is turned into a player index here.
            territory.territoryOwnerIndex = PlayerOfSide(territory.territoryOwnerIndex);
            Globals.campaignMap[i] = territory;

            if (territory.territoryStartingShips == null)
            {
                continue;
            }
            FactionType faction = Globals.playerList[territory.territoryOwnerIndex].playerFaction;
            for (int j = 0; j < territory.territoryStartingShips.GetLength(1); j++)
            {
                // territoryStartingShips is indexed as [difficulty, slot]. Only the current
                // difficulty's row is read, and None entries are skipped.
                ShipClassType shipClass = territory.territoryStartingShips[(int)Globals.difficulty, j];
                if (shipClass == ShipClassType.None)
                {
                    continue;
                }
                ObjectStats ship = stats.CreateShipStats(shipClass, false, faction);
                // A captain of its own, as the captains' list is shared and experience is the ship's.
                CaptainStats captain = stats.CreateCaptainStats(faction, Globals.campaignCaptainStartingXPLimit);
                // The fields are copied into a new CaptainStats with an empty perk list, so
                // nothing is shared with the captain that was created.
                ship.objectCaptain = new CaptainStats { faction = captain.faction, captainName = captain.captainName, captainExperience = captain.captainExperience, availableForSingleBattles = captain.availableForSingleBattles, captainPerks = new List<CaptainPerkType>() };
                ship.objectOwnerIndex = territory.territoryOwnerIndex;
                // objectIndex is the ship's position in campaignFleet when it joins. The same rule
                // is used for built ships.
                ship.objectIndex = Globals.campaignFleet.Count;
                ship.campaignTerritoryIndex = i;
                Globals.campaignFleet.Add(ship);
            }
        }

        foreach (PlayerStats player in Globals.playerList)
        {
            player.playerCampaignReconCount = reconTotal;
        }
        Globals.campaignCurrentTurnNumber = 0;
        Globals.campaignCurrentPlayerIndex = 0;
        Globals.campaignAICurrentTerritoryIndex = 0;
    }

    /// <summary>
    /// The territory stats name their owner by side, 0 and 1 as the mission's factions (US, JP):
    /// the player of that faction holds it.
    /// </summary>
    private int PlayerOfSide(int side)
    {
        // Example: with the mission's factions [US, JP], side 1 maps to whichever player plays JP.
        // If no player has that faction, the side number itself is used as the index.
        FactionType faction = Globals.currentMission.playerFactions[side];
        int player = Globals.playerList.FindIndex(p => p.playerFaction == faction);
        return player < 0 ? side : player;
    }

    private void SetupTerritory(TerritoryManager territory)
    {
        // Matches each territory to its stats by ID, which must be a valid index into campaignMap.
        territory.myTerritoryStats = Globals.campaignMap[territory.ID];
        // The ground forces stand with the territory, for whoever holds it.
        territory.groundForcesInTerritory = new List<ObjectStats>();
        // Ground forces are created anew from the starting list every time the map is set up, and
        // each gets its owner in UpdateTerritory.
        if (territory.myTerritoryStats.territoryStartingGroundForces != null)
        {
            foreach (ObjectType force in territory.myTerritoryStats.territoryStartingGroundForces)
            {
                if (force == ObjectType.Airfield)
                {
                    territory.groundForcesInTerritory.Add(SingletonPersistent<StatsManager>.Instance.CreateAirfieldStats());
                }
                else if (force == ObjectType.Artillery)
                {
                    territory.groundForcesInTerritory.Add(SingletonPersistent<StatsManager>.Instance.CreateArtilleryStats(false));
                }
            }
        }
        // The outline and colour are set before the stats panel is added. RefreshMap skips
        // territories whose statsObject is still null.
        territory.CreateOutline();
        UpdateTerritory(territory);
        territory.statsObject = CampaignUIManager.Instance.AddTerritoryStats(territory);
    }

    /// <summary>
    /// Copies the stats onto the territory, so it must run after any change to campaignMap or to
    /// the fleet.
    /// </summary>
    private void UpdateTerritory(TerritoryManager territory)
    {
        TerritoryStats stats = territory.myTerritoryStats;
        territory.ownerIndex = stats.territoryOwnerIndex;
        territory.teamIndex = Globals.playerList[stats.territoryOwnerIndex].playerTeam;
        territory.hasBase = stats.territoryHasBase;
        territory.territoryName = stats.territoryName;
        territory.sceneName = stats.territoryTerrainName;
        territory.prestigeValue = stats.territoryPrestigeValue;
        territory.neighbors = stats.territoryNeighbors;
        // Ships belong to a territory only through campaignTerritoryIndex. Moving a ship means
        // changing that index and then refreshing.
        territory.shipsInTerritory = Globals.campaignFleet.Where(s => s.campaignTerritoryIndex == stats.territoryIndex).ToList();
        foreach (ObjectStats force in territory.groundForcesInTerritory)
        {
            force.objectOwnerIndex = stats.territoryOwnerIndex;
        }
        territory.ChangeColor(Globals.playerList[stats.territoryOwnerIndex].playerColor);
    }

    /// <summary>
    /// Redraws every territory from the current data. The resource display is updated only on the
    /// player's turn.
    /// </summary>
    private void RefreshMap()
    {
        foreach (TerritoryManager territory in territories)
        {
            UpdateTerritory(territory);
            if (territory.statsObject != null)
            {
                CampaignUIManager.Instance.UpdateTerritoryStats(territory, territory.statsObject);
            }
        }
        if (IsPlayersTurn)
        {
            CampaignUIManager.Instance.UpdateResources();
        }
    }

    private IEnumerable<TerritoryManager> Neighbours(TerritoryManager territory)
    {
        // neighbors holds territory indices into territories.
        return territory.neighbors.Select(n => territories[n]);
    }

    private static int Team(int playerIndex)
    {
        return Globals.playerList[playerIndex].playerTeam;
    }

    private bool IsPlayersTurn
    {
        get { return Globals.playerList[Globals.campaignCurrentPlayerIndex].playerType == OwnerType.Player; }
    }

    /// <summary>
    /// Compares teams, not players, so an ally's territory counts as the current player's own.
    /// </summary>
    private bool IsOwn(TerritoryManager territory)
    {
        return Team(territory.ownerIndex) == Team(Globals.campaignCurrentPlayerIndex);
    }

    /// <summary>
    /// Ships already moved or sent to a battle this turn are left out.
    /// </summary>
    private static List<ObjectStats> ReadyShips(TerritoryManager territory)
    {
        return territory.shipsInTerritory.Where(s => !s.shipHasMovedInCampaign).ToList();
    }

    /// <summary>
    /// Ground forces count as defenders too, so a territory with only an airfield or artillery
    /// still needs a battle.
    /// </summary>
    private static bool HasDefenders(TerritoryManager territory)
    {
        return territory.shipsInTerritory.Count > 0 || territory.groundForcesInTerritory.Count > 0;
    }

    // the player's turn

    private void BeginPlayerTurn(bool showTurnWindow)
    {
        // Also called when the player's turn resumes after a battle, and then without the turn
        // window.
        CampaignUIManager.Instance.UpdateResources();
        CampaignUIManager.Instance.ShowEndTurnButton(true);
        if (showTurnWindow)
        {
            CampaignUIManager.Instance.NextTurnWindow(true);
        }
    }

    /// <summary>
    /// A tap on a territory: the first picks the origin (its modes shown when it is the player's),
    /// a neighbour of the player's origin becomes the destination, the origin again backs out.
    /// </summary>
    public void TerritorySelected(GameObject territory)
    {
        // There are four outcomes. With no origin, the tap picks one. Tapping the origin again
        // clears the selection. Tapping a neighbour of an own origin makes it the destination. Any
        // other tap starts over with the tapped territory as the origin.
        TerritoryManager selected = territory != null ? territory.GetComponent<TerritoryManager>() : null;
        if (selected == null || gameOver || !IsPlayersTurn || currentTerritoryMode != TerritoryModeType.None)
        {
            return;
        }

        if (originTerritoryManager == null)
        {
            // Any territory can be the origin. An enemy one only shows as selected and offers no
            // modes.
            SelectOrigin(selected);
        }
        else if (selected == originTerritoryManager)
        {
            ClearSelection();
        }
        else if (IsOwn(originTerritoryManager) && originTerritoryManager.neighbors.Contains(selected.ID))
        {
            destinationTerritory = selected.gameObject;
            destinationTerritoryManager = selected;
            CampaignUIManager.Instance.ShowTerritoryObjectList(true, selected);
            ShowModes();
        }
        else
        {
            ClearSelection();
            SelectOrigin(selected);
        }
    }

    private void SelectOrigin(TerritoryManager territory)
    {
        originTerritory = territory.gameObject;
        originTerritoryManager = territory;
        territory.Selected(true);

        if (IsOwn(territory))
        {
            foreach (TerritoryManager neighbour in Neighbours(territory))
            {
                neighbour.HighlightAsDestination(true);
            }
            ShowModes();
        }
    }

    private void ClearSelection()
    {
        // Resets the selection and the open mode, and empties CampaignControlManager's
        // selectedShips, so callers needing that list must copy it first.
        CampaignUIManager.Instance.ShowModeSelector(false, null);
        if (originTerritoryManager != null)
        {
            originTerritoryManager.Selected(false);
        }
        foreach (TerritoryManager territory in territories)
        {
            territory.HighlightAsDestination(false);
        }
        originTerritory = null;
        originTerritoryManager = null;
        destinationTerritory = null;
        destinationTerritoryManager = null;
        currentTerritoryMode = TerritoryModeType.None;
        CampaignControlManager.Instance.selectedShips.Clear();
    }

    /// <summary>
    /// What the selection allows: at the player's own base, build and (for damaged ships) repair;
    /// towards an own neighbour, a move; towards an enemy one, a recon while any is left and it is
    /// not reconned, and an attack. Moves and attacks need a ship that has not moved this turn.
    /// </summary>
    public BetterList<TerritoryModeType> AvailableModes()
    {
        // An empty list means the mode selector is hidden. An enemy origin or no origin always
        // yields an empty list.
        BetterList<TerritoryModeType> modes = new BetterList<TerritoryModeType>();
        TerritoryManager origin = originTerritoryManager, destination = destinationTerritoryManager;
        if (origin == null || !IsOwn(origin))
        {
            return modes;
        }

        if (destination == null)
        {
            if (origin.hasBase)
            {
                modes.Add(TerritoryModeType.Build);
                // Repair is offered only when some ship at the base is below its maximum hull HP.
                if (origin.shipsInTerritory.Any(s => s.objectCurrentHullHP < s.objectMaxHullHP))
                {
                    modes.Add(TerritoryModeType.Repair);
                }
            }
            return modes;
        }

        bool shipsReady = ReadyShips(origin).Count > 0;
        if (IsOwn(destination))
        {
            if (shipsReady)
            {
                modes.Add(TerritoryModeType.Move);
            }
        }
        else
        {
            // The recon count is the current player's, and a territory already reconned cannot be
            // reconned again.
            if (!destination.myTerritoryStats.territoryHasBeenReconed && Globals.playerList[Globals.campaignCurrentPlayerIndex].playerCampaignReconCount > 0)
            {
                modes.Add(TerritoryModeType.Recon);
            }
            if (shipsReady)
            {
                modes.Add(TerritoryModeType.Attack);
            }
        }
        return modes;
    }

    private void ShowModes()
    {
        BetterList<TerritoryModeType> modes = AvailableModes();
        CampaignUIManager.Instance.ShowModeSelector(modes.size > 0, modes);

        // Shown once: the flag is kept in PlayerPrefs under "campaignRepairTip" as well as in
        // Globals.
        if (modes.Contains(TerritoryModeType.Repair) && !Globals.campaignRepairTipShown)
        {
            Globals.campaignRepairTipShown = true;
            PlayerPrefs.SetInt("campaignRepairTip", 1);
            PlayerPrefs.Save();
            CampaignUIManager.Instance.ShowMessageWindow(true, Text("mCampaignRepairTip"));
        }
    }

    /// <summary>A button of the mode selector; only a mode the selection allows is taken.</summary>
    public void ModeSelected(TerritoryModeType mode)
    {
        // Checking the selection again here means a button left showing from an older selection
        // cannot start a mode it no longer allows.
        if (currentTerritoryMode != TerritoryModeType.None || !AvailableModes().Contains(mode))
        {
            return;
        }

        PlayerStats player = Globals.playerList[Globals.campaignCurrentPlayerIndex];
        switch (mode)
        {
            case TerritoryModeType.Move:
            case TerritoryModeType.Attack:
                currentTerritoryMode = mode;
                CampaignUIManager.Instance.ShowModeSelector(false, null);
                CampaignControlManager.Instance.selectedShips.Clear();
                CampaignUIManager.Instance.ShowFleetMovementWindow(true);
                break;
            // Recon and Repair take effect at once and leave currentTerritoryMode at None. The
            // mode selector is then rebuilt for the same selection.
            case TerritoryModeType.Recon:
                Recon(destinationTerritoryManager);
                CampaignUIManager.Instance.UpdateResources();
                CampaignUIManager.Instance.ShowTerritoryObjectList(true, destinationTerritoryManager);
                ShowModes();
                break;
            case TerritoryModeType.Build:
                currentTerritoryMode = mode;
                if (fleetSetupShown != null)
                {
                    fleetSetupShown(true);
                }
                FleetSetupMenuManager.Instance.StartFleetSetup(player.playerPrestigePoints, player.playerFaction);
                CampaignUIManager.Instance.ShowFleetSetupDoneButton(true);
                break;
            case TerritoryModeType.Repair:
                // A repair has no cost: every ship in the territory gets its full hull HP back.
                foreach (ObjectStats ship in originTerritoryManager.shipsInTerritory)
                {
                    ship.objectCurrentHullHP = ship.objectMaxHullHP;
                }
                RefreshMap();
                CampaignUIManager.Instance.ShowTerritoryObjectList(true, originTerritoryManager);
                ShowModes();
                break;
        }
    }

    /// <summary>
    /// Spends one of the current player's recons. Callers check that one is left.
    /// </summary>
    private void Recon(TerritoryManager territory)
    {
        Globals.playerList[Globals.campaignCurrentPlayerIndex].playerCampaignReconCount--;
        territory.myTerritoryStats.territoryHasBeenReconed = true;
    }

    /// <summary>
    /// The fleet movement window's order: the chosen ships move to the destination, or attack it.
    /// An attack on a territory with nothing to defend it takes it at once.
    /// </summary>
    public void Engage()
    {
        // Origin, destination, mode and the selected ships are copied into locals below, because
        // ClearSelection resets those fields and the selection list before they are used.
        if (currentTerritoryMode != TerritoryModeType.Move && currentTerritoryMode != TerritoryModeType.Attack)
        {
            return;
        }
        List<ObjectStats> ships = CampaignControlManager.Instance.selectedShips.ToList();
        if (ships.Count == 0)
        {
            CampaignUIManager.Instance.ShowMessageWindow(true, Text("mNoShips"));
            return;
        }

        TerritoryManager origin = originTerritoryManager, destination = destinationTerritoryManager;
        TerritoryModeType mode = currentTerritoryMode;
        CampaignUIManager.Instance.ShowFleetMovementWindow(false);
        ClearSelection();

        if (mode == TerritoryModeType.Move)
        {
            // On a move, the ships change territory and are marked as moved. The turn does not
            // end.
            MoveShips(ships, destination);
            RefreshMap();
        }
        else if (HasDefenders(destination))
        {
            StartBattle(origin, destination, ships);
        }
        else
        {
            // With no ships and no ground forces to defend, the attackers take the territory
            // without a battle.
            Capture(ships, destination);
        }
    }

    public void CancelMoveOrder()
    {
        // Closes the window and drops the selection without moving any ship.
        CampaignUIManager.Instance.ShowFleetMovementWindow(false);
        ClearSelection();
    }

    /// <summary>The fleet setup's done button: the ships bought join the campaign fleet at the base.</summary>
    public void FleetSetupDone()
    {
        // Only acts while Build mode is open. ClearSelection runs after the loop, because the loop
        // reads originTerritoryManager.ID.
        if (currentTerritoryMode != TerritoryModeType.Build)
        {
            return;
        }

        PlayerStats player = Globals.playerList[Globals.campaignCurrentPlayerIndex];
        foreach (ObjectStats ship in FleetSetupMenuManager.Instance.selectedShips.Where(s => s != null))
        {
            // Each bought ship's prestige value is taken from the player's prestige points. Null
            // entries in the setup's list are skipped.
            player.playerPrestigePoints -= ship.objectPrestigeValue;
            ship.objectOwnerIndex = Globals.campaignCurrentPlayerIndex;
            ship.objectIndex = Globals.campaignFleet.Count;
            ship.campaignTerritoryIndex = originTerritoryManager.ID;
            Globals.campaignFleet.Add(ship);
        }

        FleetSetupMenuManager.Instance.CloseFleetSetup();
        if (fleetSetupShown != null)
        {
            fleetSetupShown(false);
        }
        CampaignUIManager.Instance.ShowFleetSetupDoneButton(false);
        ClearSelection();
        RefreshMap();
    }

    /// <summary>
    /// Marking the ships as moved takes them out of ReadyShips until the flag is reset.
    /// </summary>
    private void MoveShips(List<ObjectStats> ships, TerritoryManager destination)
    {
        foreach (ObjectStats ship in ships)
        {
            ship.campaignTerritoryIndex = destination.ID;
            ship.shipHasMovedInCampaign = true;
        }
    }

    private void Capture(List<ObjectStats> ships, TerritoryManager territory)
    {
        // The new owner is the first ship's owner, so ships must not be empty. Both callers make
        // sure of this.
        territory.myTerritoryStats.territoryOwnerIndex = ships[0].objectOwnerIndex;
        MoveShips(ships, territory);
        RefreshMap();
        CampaignUIManager.Instance.ShowMessageWindow(true, string.Format(Text("mCampaignCaptured"), Text("territory" + territory.ID)));
        // A capture can take a side's last base, so the end of the game is checked straight away.
        CheckGameOver();
    }

    public void EndTurn()
    {
        // Ignored during the computer's turn, after the game is over, or while a Move, Attack or
        // Build order is open.
        if (gameOver || !IsPlayersTurn || currentTerritoryMode != TerritoryModeType.None)
        {
            return;
        }
        ClearSelection();
        CampaignUIManager.Instance.ShowEndTurnButton(false);
        PassTurn();
    }

    /// <summary>
    /// Ends the current side's turn: recons and moves are spent, the side earns the prestige of
    /// the territories it holds, the next side gets its recons, and the campaign is saved.
    /// </summary>
    private void PassTurn()
    {
        // Each territory gets an "EndTurnCleanup" message before the income is counted.
        foreach (TerritoryManager territory in territories)
        {
            territory.SendMessage("EndTurnCleanup");
        }

        int current = Globals.campaignCurrentPlayerIndex;
        PlayerStats player = Globals.playerList[current];
        // Income is counted from campaignMap by player index, so an ally's territories do not
        // count. For the computer it is scaled and truncated: 25 with a modifier of 1.5 gives 37.
        int income = Globals.campaignMap.Where(t => t.territoryOwnerIndex == current).Sum(t => t.territoryPrestigeValue);
        if (player.playerType == OwnerType.AI)
        {
            income = (int)(income * Globals.difficultyAICampaignPrestigeModifier[(int)Globals.difficulty]);
        }
        player.playerPrestigePoints += income;
        player.playerCampaignTotalPrestige += income;

        // With two players, 1 wraps to 0, and only that wrap adds one to the turn number.
        int next = (current + 1) % Globals.playerList.Count;
        if (next == 0)
        {
            Globals.campaignCurrentTurnNumber++;
        }
        Globals.campaignCurrentPlayerIndex = next;
        // Resets the computer's progress, so its next turn starts at territory 0.
        Globals.campaignAICurrentTerritoryIndex = 0;
        Globals.playerList[next].playerCampaignReconCount = reconTotal;

        RefreshMap();
        Save();

        if (IsPlayersTurn)
        {
            BeginPlayerTurn(true);
        }
        else
        {
            StartCoroutine(ComputerTurn());
        }
    }

    // the computer's turn

    /// <summary>
    /// The computer goes through its territories from campaignAICurrentTerritoryIndex, so a turn
    /// broken by a battle goes on after it. Ships that have not moved and border the player recon
    /// the neighbour most important to it and attack it, if reconned, with a chance of one in
    /// chanceOfAttackReconedTerritory (less the aggression modifier); ships away from the front
    /// move to a territory of its own on it; a base builds ships with the prestige it has.
    /// </summary>
    private IEnumerator ComputerTurn()
    {
        // The loop counter is Globals.campaignAICurrentTerritoryIndex, which outlives a level
        // load. The territory under attack bumps it before the coroutine stops for a battle, so
        // after the battle Start calls this again and it goes on with the next territory.
        int computer = Globals.campaignCurrentPlayerIndex;
        PlayerStats player = Globals.playerList[computer];
        CampaignUIManager.Instance.ShowMessageWindow(true, Text("mOpponentsTurn"));
        yield return new WaitForSeconds(1f);

        for (; Globals.campaignAICurrentTerritoryIndex < territories.Length; Globals.campaignAICurrentTerritoryIndex++)
        {
            TerritoryManager origin = territories[Globals.campaignAICurrentTerritoryIndex];
            // Skips any territory the computer's own player index does not hold, including its
            // allies' territories.
            if (origin.ownerIndex != computer)
            {
                continue;
            }

            // Ships moved to the front earlier this turn are already flagged, so they are not
            // moved again when the loop reaches their new territory.
            List<ObjectStats> ships = ReadyShips(origin);
            if (ships.Count > 0)
            {
                // Picks the enemy-team neighbour with the highest aiSpecialImportanceValue.
                // OrderByDescending keeps the neighbour order for ties.
                TerritoryManager target = Neighbours(origin).Where(t => Team(t.ownerIndex) != Team(computer)).OrderByDescending(t => t.myTerritoryStats.aiSpecialImportanceValue).FirstOrDefault();
                if (target != null)
                {
                    if (!target.myTerritoryStats.territoryHasBeenReconed && player.playerCampaignReconCount > 0)
                    {
                        Recon(target);
                    }
                    // Random.Range with int bounds excludes the top, so an attack comes with a
                    // chance of one in `chance`. For example, 4 − 1 = 3 gives a chance of one in
                    // three. The floor of 1 makes Range(0, 1), which always attacks.
                    int chance = Mathf.Max(1, Globals.chanceOfAttackReconedTerritory[(int)Globals.difficulty] - Globals.campaignAIAggressionModifier);
                    // A target that is still not reconned, with no recons left to spend, is not
                    // attacked this turn.
                    if (target.myTerritoryStats.territoryHasBeenReconed && UnityEngine.Random.Range(0, chance) == 0)
                    {
                        if (HasDefenders(target))
                        {
                            // Moving on to the next territory before stopping keeps the battle's
                            // origin from being handled twice when the turn resumes.
                            Globals.campaignAICurrentTerritoryIndex++;
                            originTerritory = origin.gameObject;
                            originTerritoryManager = origin;
                            destinationTerritory = target.gameObject;
                            destinationTerritoryManager = target;
                            attackingShips = ships;
                            CampaignUIManager.Instance.ShowAIAttackWindow(true, string.Format(Text("mCampaignAIAttack"), Text("territory" + target.ID), Text("territory" + origin.ID)));
                            // The turn stops here. It carries on through DefendTerritory, the
                            // battle, and then Start.
                            yield break;
                        }
                        Capture(ships, target);
                        if (gameOver)
                        {
                            yield break;
                        }
                    }
                }
                else
                {
                    // With no enemy neighbour, the ships go to the first neighbour in order that
                    // the computer holds and that borders an enemy team. If there is none, they
                    // stay.
                    TerritoryManager front = Neighbours(origin).FirstOrDefault(t => t.ownerIndex == computer && Neighbours(t).Any(n => Team(n.ownerIndex) != Team(computer)));
                    if (front != null)
                    {
                        MoveShips(ships, front);
                        RefreshMap();
                    }
                }
            }

            // Builds only while the prestige points cover the cheapest ship. CreateFleet is given
            // all the prestige the player has.
            if (origin.hasBase && player.playerPrestigePoints >= SingletonPersistent<StatsManager>.Instance.leastExpensiveShipCost)
            {
                BetterList<ObjectStats> built = SingletonPersistent<StatsManager>.Instance.CreateFleet(player, SingletonPersistent<StatsManager>.Instance.selectableShipClasses, 0, player.playerPrestigePoints);
                foreach (ObjectStats ship in built)
                {
                    ship.objectOwnerIndex = computer;
                    ship.objectIndex = Globals.campaignFleet.Count;
                    ship.campaignTerritoryIndex = origin.ID;
                    Globals.campaignFleet.Add(ship);
                }
                RefreshMap();
            }
        }

        // Reached only when every territory has been handled without a battle stopping the turn.
        PassTurn();
    }

    /// <summary>The computer's attack window's button: the player defends the territory in battle.</summary>
    public void DefendTerritory()
    {
        // The empty check makes a second press do nothing, as the list is replaced after the
        // battle starts.
        if (attackingShips.Count == 0)
        {
            return;
        }
        CampaignUIManager.Instance.ShowAIAttackWindow(false, null);
        StartBattle(originTerritoryManager, destinationTerritoryManager, attackingShips);
        attackingShips = new List<ObjectStats>();
    }

    // battles

    /// <summary>
    /// Sets up the territory's battle, the attackers against the ships and ground forces holding
    /// it, and loads its terrain's level.
    /// </summary>
    private void StartBattle(TerritoryManager origin, TerritoryManager destination, List<ObjectStats> ships)
    {
        // Attacker and defender are player indices taken from the two territories' owners at the
        // time of the call.
        int attacker = origin.ownerIndex, defender = destination.ownerIndex;
        Globals.campaignOriginBattleTerritory = origin.myTerritoryStats;
        Globals.campaignCurrentBattleTerritory = destination.myTerritoryStats;

        for (int i = 0; i < Globals.playerList.Count; i++)
        {
            // Only the two sides of this battle are in the mission. Every player's ship list is
            // replaced, so nothing from an earlier battle is left in it.
            Globals.playerList[i].playerInMission = i == attacker || i == defender;
            Globals.playerList[i].playerShips = new BetterList<ObjectStats>();
        }
        foreach (ObjectStats ship in ships)
        {
            // The attackers are marked as moved, so after the battle they are not among the ready
            // ships.
            ship.shipHasMovedInCampaign = true;
            Globals.playerList[attacker].playerShips.Add(ship);
        }
        // The defending side fields both the territory's ships and its ground forces.
        foreach (ObjectStats defending in destination.shipsInTerritory.Concat(destination.groundForcesInTerritory))
        {
            Globals.playerList[defender].playerShips.Add(defending);
        }

        MissionStats mission = Globals.currentMission;
        mission.missionType = MissionType.Campaign;
        mission.terrainName = destination.sceneName;
        mission.randomPositions = true;
        // A new bool array is all false, so no player uses the marker ships.
        mission.usePositionMarkerShipsForPlayer = new bool[Globals.playerList.Count];

        ILevelService levels = Injector.GetFirst<ILevelService>();
        // The level is found by the destination's terrain name. Loading it leaves this scene, and
        // Start runs again when the map comes back.
        levels.LoadLevel(levels.GetLevel(destination.sceneName));
    }

    /// <summary>
    /// BattleManager.EndBattle has given the territory to the winner and counted prestige and
    /// experience: sunk ships leave the fleet, a winning attacker's ships move into the territory,
    /// and a losing defender's survivors fall back to a neighbour their side holds (lost if none).
    /// </summary>
    private void ApplyBattleResult()
    {
        // Reads the owner of the origin territory as the attacker. The winner index is read from
        // Globals.
        TerritoryStats battle = Globals.campaignCurrentBattleTerritory;
        int attacker = Globals.campaignOriginBattleTerritory.territoryOwnerIndex;
        int winner = Globals.campaignBattleWinnerIndex;

        // Sunk ships, those at 0 HP or below, leave the whole fleet, including ones that were not
        // in the battle.
        Globals.campaignFleet.RemoveAll(s => s.objectCurrentHullHP <= 0);
        // Loops over a copy, because a defender with nowhere to fall back to is removed from
        // campaignFleet inside the loop.
        foreach (ObjectStats ship in Globals.campaignFleet.ToList())
        {
            int owner = ship.objectOwnerIndex;
            // Only ships that fought are touched, meaning those in their owner's playerShips from
            // StartBattle.
            if (!Globals.playerList[owner].playerShips.Contains(ship))
            {
                continue;
            }
            // There are four cases. A winning attacker's ships move in. A losing defender's ships
            // fall back. A losing attacker's ships and a winning defender's ships stay where they
            // are.
            if (owner == attacker && owner == winner)
            {
                ship.campaignTerritoryIndex = battle.territoryIndex;
            }
            else if (owner != attacker && owner != winner)
            {
                // The refuge must be held by the same player, not just the same team, and is the
                // first such neighbour in order.
                TerritoryStats refuge = battle.territoryNeighbors.Select(n => Globals.campaignMap[n]).FirstOrDefault(t => t.territoryOwnerIndex == owner);
                if (refuge != null)
                {
                    ship.campaignTerritoryIndex = refuge.territoryIndex;
                }
                else
                {
                    Globals.campaignFleet.Remove(ship);
                }
            }
        }

        foreach (PlayerStats player in Globals.playerList)
        {
            player.playerShips = new BetterList<ObjectStats>();
            // The mission lists are cleared and every player is marked as in the mission again,
            // undoing what StartBattle set up.
            player.playerInMission = true;
        }
    }

    private void Save()
    {
        // With no save file, nothing is written. Otherwise the Globals state is copied into it
        // before writing.
        CampaignSave save = Globals.SaveFile;
        if (save != null)
        {
            save.ReadFromGlobals();
            save.Save();
        }
    }

    // the end

    /// <summary>The campaign ends when a side holds no territory with a base.</summary>
    private bool CheckGameOver()
    {
        // Takes the first human and the first non-human player and checks only those two.
        int human = Globals.playerList.FindIndex(p => p.playerType == OwnerType.Player);
        int computer = Globals.playerList.FindIndex(p => p.playerType != OwnerType.Player);
        bool humanHasBase = Globals.campaignMap.Any(t => t.territoryOwnerIndex == human && t.territoryHasBase);
        bool computerHasBase = Globals.campaignMap.Any(t => t.territoryOwnerIndex == computer && t.territoryHasBase);
        // Once the game is over this keeps returning true without showing the window again.
        if (gameOver || (humanHasBase && computerHasBase))
        {
            return gameOver;
        }

        gameOver = true;
        ClearSelection();
        CampaignUIManager.Instance.ShowEndTurnButton(false);
        // The side that still holds a base wins. If neither holds one, humanHasBase is false and
        // the computer is shown as the winner.
        CampaignUIManager.Instance.ShowGameOverWindow(humanHasBase ? human : computer, humanHasBase);
        return true;
    }

    /// <summary>The victory's closing words, then the main menu.</summary>
    public void ShowVictoryCutscene(GameObject sender)
    {
        // sender is not used.
        StartCoroutine(VictoryCutscene());
    }

    private IEnumerator VictoryCutscene()
    {
        CampaignUIManager.Instance.gameOverWindow.SetActive(false);
        // The message key takes the faction of playerList[0].
        string text = Text("mCampaignVictory" + Globals.playerList[0].playerFaction);
        CampaignUIManager.Instance.ShowMessageWindow(true, text);
        // Waits 0.09 s per character, but never less than 3 s. A 100-character text waits 9 s and
        // a 20-character text waits 3 s.
        yield return new WaitForSeconds(Mathf.Max(3, text.Length * 0.09f));
        ReturnToMainMenu(sender: null);
    }

    public void ReturnToMainMenu(GameObject sender)
    {
        // Leaves the campaign scene. The campaign data in Globals is left unchanged.
        Injector.GetFirst<ILevelService>().LoadMain();
    }
}
