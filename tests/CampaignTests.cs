/*
 * Plays the single-player campaign end to end through UI and console commands, then checks the
 * state that Globals and CampaignManager hold after each step. The helpers build on one another.
 * OpenMap boots and starts a PacificHistorical campaign in save slot 1. It waits out the intro and
 * dismisses the turn window. Select taps territories in order, first an origin and then a
 * destination, and Order picks a mode, ticks ship rows and engages. Battles are settled by
 * SinkInBattle, which sinks one side from the console. StoredSlot rereads the save service so
 * tests can check what each step stored.
 */
using System.Linq;
using Foundation;
using Mvvm;
using UnityEngine;
using Xunit;

public class CampaignTests : GameTest
{
    /// <summary>
    /// Prefix of the origin ship rows in the fleet move window. Order appends a three-digit row
    /// number, so row 5 becomes ".../Grid/005".
    /// </summary>
    private const string OriginRows = "CampaignUI/FleetMoveSelectionWindow/OriginScrollView/Grid/";

    private static Globals G
    {
        get { return Globals.Instance; }
    }

    private static CampaignManager Campaign
    {
        get { return CampaignManager.Instance; }
    }

    /// <summary>A new campaign in save slot 1, through the intro to the map.</summary>
    private void OpenMap(params string[] menu)
    {
        Boot();
        Ui("BFMainMenu.ToggleSelectCampaign");
        Ui("BFMainMenu.ToggleCampaign PacificHistorical");
        // Menu toggles such as faction or difficulty are applied before StartBattle so that they
        // shape the generated map.
        foreach (string line in menu)
            Ui("BFMainMenu." + line);
        Ui("BFMainMenu.StartBattle");
        Ui("BFLoadCampaignMenu.Select 1");
        // Twenty-eight seconds covers the whole intro cutscene, after which the CampaignMap scene
        // is loaded.
        PlayerLoop.RunSeconds(28f);
        // Dismisses the turn window shown on arrival so the test's first taps go to the map.
        Ui("CampaignUIManager.NextTurnWindow false");
    }

    /// <summary>
    /// Index into the scene's territory managers. The tests treat Territory(n) and G.campaignMap[n]
    /// as the same territory.
    /// </summary>
    private static TerritoryManager Territory(int index)
    {
        return Campaign.territories[index];
    }

    /// <summary>
    /// Taps each territory in turn and joins the text each tap returns, so a caller can look for a
    /// message raised by any tap. Tapping the current origin again clears it, and tapping a
    /// non-neighbour makes it the new origin.
    /// </summary>
    private string Select(params int[] territories)
    {
        return string.Concat(territories.Select(t => Ui("CampaignManager.TerritorySelected Territory" + t)));
    }

    /// <summary>
    /// Copied into an array so xUnit compares the offered modes element by element and in order.
    /// </summary>
    private static TerritoryModeType[] Modes()
    {
        return Campaign.AvailableModes().ToArray();
    }

    /// <summary>The order's ships by their rows in the fleet movement window, then engage.</summary>
    private string Order(string mode, params int[] rows)
    {
        Ui("CampaignManager.ModeSelected " + mode);
        // Each row number is padded to three digits to match the child names in the origin grid.
        foreach (int row in rows)
            Ui("CampaignControlManager.ShipSelected " + OriginRows + row.ToString("000"));
        // Returns the text Engage shows, such as the capture message or the warning that no ships
        // were picked.
        return Ui("CampaignManager.Engage");
    }

    private static CampaignSave StoredSlot(int slot)
    {
        ICampaignSaveService saves = Injector.GetFirst<ICampaignSaveService>();
        // Load is called before reading Saves so the slot reflects what the game stored.
        saves.Load();
        return saves.Saves[slot];
    }

    /// <summary>Sinks a side's units on the player's turn, so the player earns their prestige, and ends the battle.</summary>
    private void SinkInBattle(int owner)
    {
        // Lets the battle scene settle before the turn is forced.
        PlayerLoop.RunSeconds(2f);
        // Index 0 is the human player in these tests.
        BattleManager.Instance.currentPlayerIndex = 0;
        Program.Enter("fleet.sink " + owner);
        // Five seconds gives the battle time to notice the sunk side and finish.
        PlayerLoop.RunSeconds(5f);
    }

    // Job 15
    [Fact]
    public void NewCampaignGoesThroughTheIntroToItsMap()
    {
        Boot();
        Ui("BFMainMenu.ToggleSelectCampaign");
        Ui("BFMainMenu.ToggleCampaign PacificHistorical");
        Ui("BFMainMenu.StartBattle");
        Ui("BFLoadCampaignMenu.Select 1");
        Assert.Equal("CampaignCutsceneIntro", Application.loadedLevelName);
        PlayerLoop.RunSeconds(28f);

        Assert.Equal("CampaignMap", Application.loadedLevelName);
        string shown = Shown();
        Assert.Contains("Hawaii", shown);
        Assert.Contains("Player 1\nTurn 1", shown);
        // The Pacific map has 30 territories. At the start, territory 5 belongs to the player
        // (index 0) and territory 10 to the computer (index 1).
        Assert.Equal(30, G.campaignMap.Length);
        Assert.Equal(0, Territory(5).ownerIndex);
        Assert.Equal(1, Territory(10).ownerIndex);
        // Territory 1 starts with exactly this ship order. Other tests rely on it when they pick
        // move rows by index.
        Assert.Equal(new[] { ShipClassType.Battleship, ShipClassType.Battleship, ShipClassType.Destroyer, ShipClassType.Submarine, ShipClassType.Frigate },
            Territory(1).shipsInTerritory.Select(s => s.shipClass));
        Assert.Equal(5, Territory(1).groundForcesInTerritory.Count);
        // The player starts with 3 recon uses.
        Assert.Equal(3, (int)G.playerList[0].playerCampaignReconCount);
    }

    // Job 16
    [Fact]
    public void ContinueOpensTheSavedCampaignOnItsMap()
    {
        OpenMap();
        // An aggression of -100 keeps the computer from attacking, so ending the turn comes back
        // to the player without a battle.
        G.campaignAIAggressionModifier = -100;
        Select(1, 4);
        Order("Move", 0);
        Ui("CampaignManager.EndTurn");
        PlayerLoop.RunSeconds(3f);
        int[] owners = G.campaignMap.Select(t => t.territoryOwnerIndex).ToArray();
        int ships = G.campaignFleet.Count;
        DifficultyType difficulty = G.difficulty;

        // Everything asserted after the restart has to come from save slot 1.
        Restart();
        Ui("BFMainMenu.ContinueCampaign");
        // The load menu lists 5 slots. Slot 0 was never used, and slot 1 holds this campaign.
        Assert.Equal(5, View<BFLoadCampaignMenu>().Saves.Count);
        Assert.True(View<BFLoadCampaignMenu>().Saves[0].IsEmpty);
        Assert.False(View<BFLoadCampaignMenu>().Saves[1].IsEmpty);
        string shown = Ui("BFLoadCampaignMenu.Select 1");
        Assert.Equal(difficulty, G.difficulty);
        Assert.Equal(GameType.SinglePlayerCampaign, G.currentGameType);

        Assert.Equal("CampaignMap", Application.loadedLevelName);
        // Turn numbers show one higher than campaignCurrentTurnNumber: internal turn 1 appears as
        // "Turn 2".
        Assert.Contains("Player 1\nTurn 2", shown);
        Assert.Equal(owners, G.campaignMap.Select(t => t.territoryOwnerIndex));
        Assert.Equal(ships, G.campaignFleet.Count);
        // The battleship moved from territory 1 before the save is still in territory 4 after
        // loading.
        Assert.Equal(ShipClassType.Battleship, Territory(4).shipsInTerritory[0].shipClass);
    }

    // Job 17
    [Fact]
    public void AMapTurnMovesReconsAndPassesToTheComputer()
    {
        OpenMap();
        Select(1);
        // One tap makes territory 1 the origin and flashes it. Its base offers Build, and with no
        // destination nothing else is offered.
        Assert.True(Territory(1).GetComponent<HighlightableObject>().flashing);
        Assert.Equal(new[] { TerritoryModeType.Build }, Modes());
        Select(4);
        Assert.Equal(new[] { TerritoryModeType.Move }, Modes());
        Order("Move", 0);
        ObjectStats moved = Territory(4).shipsInTerritory.Single();
        Assert.Equal(ShipClassType.Battleship, moved.shipClass);
        Assert.True(moved.shipHasMovedInCampaign);

        Select(9, 10);
        // A friendly origin with an enemy neighbour offers Recon and Attack. Recon spends one of
        // the 3 uses, shown as "2/3", marks territory 10 as reconned and reveals its ships,
        // leaving only Attack.
        Assert.Equal(new[] { TerritoryModeType.Recon, TerritoryModeType.Attack }, Modes());
        string shown = Ui("CampaignManager.ModeSelected Recon");
        Assert.Contains("2/3", shown);
        Assert.Contains(Territory(10).shipsInTerritory[0].objectName, shown);
        Assert.True(G.campaignMap[10].territoryHasBeenReconed);
        Assert.Equal(new[] { TerritoryModeType.Attack }, Modes());
        Ui("CampaignManager.CancelMoveOrder");

        // The computer holds back: it moves and builds.
        G.campaignAIAggressionModifier = -100;
        int prestige = G.playerList[0].playerPrestigePoints;
        // Income is the sum of prestige values of the territories player 0 owns when the turn
        // ends.
        int income = G.campaignMap.Where(t => t.territoryOwnerIndex == 0).Sum(t => t.territoryPrestigeValue);
        shown = Ui("CampaignManager.EndTurn");
        PlayerLoop.RunSeconds(1f);
        shown += Shown();

        Assert.Contains("Opponent's turn", shown);
        Assert.Contains("Player 1\nTurn 2", shown);
        Assert.Equal(0, (int)G.campaignCurrentPlayerIndex);
        Assert.Equal(1, (int)G.campaignCurrentTurnNumber);
        Assert.Equal(prestige + income, (int)G.playerList[0].playerPrestigePoints);
        // Ending the turn resets the per-turn state: moved flags, recon marks and recon uses go
        // back to their start values.
        Assert.False(moved.shipHasMovedInCampaign);
        Assert.False(G.campaignMap[10].territoryHasBeenReconed);
        Assert.Equal(3, (int)G.playerList[0].playerCampaignReconCount);
    }

    // Job 18
    [Fact]
    public void AnAttackIsFoughtAndItsResultComesBackToTheMap()
    {
        OpenMap();
        Select(9, 10);
        // The first two ships of territory 9 appear as rows 0 and 1 in the move window.
        ObjectStats[] attackers = Territory(9).shipsInTerritory.Take(2).ToArray();
        int[] experience = attackers.Select(s => (int)s.objectCaptain.captainExperience).ToArray();
        int prestige = G.playerList[0].playerPrestigePoints;
        Order("Attack", 0, 1);
        // Two frames are enough for the battle scene to load.
        PlayerLoop.RunFrames(2);

        Assert.Equal("MapWake", Application.loadedLevelName);
        Assert.Same(G.campaignMap[10], G.campaignCurrentBattleTerritory);
        Assert.Equal(attackers, G.playerList[0].playerShips.ToArray());
        // The 6 units are territory 10's 3 ships plus its 3 ground forces. Ground forces also join
        // playerShips, as the ground-forces test shows.
        Assert.Equal(6, G.playerList[1].playerShips.size);
        SinkInBattle(1);
        Ui("BattleManager.ReturnToMainMenu");

        Assert.Equal("CampaignMap", Application.loadedLevelName);
        Assert.Equal(0, Territory(10).ownerIndex);
        Assert.Equal(attackers, Territory(10).shipsInTerritory);
        Assert.True(G.playerList[0].playerPrestigePoints > prestige);
        // Each attacking captain gains 10 experience, capped at 100. For example, 95 becomes 100
        // and 40 becomes 50.
        Assert.Equal(experience.Select(x => System.Math.Min(100, x + 10)), attackers.Select(s => (int)s.objectCaptain.captainExperience));
        // None of the computer's ships recorded in territory 10 is left in the campaign fleet.
        Assert.DoesNotContain(G.campaignFleet, s => s.objectOwnerIndex == 1 && s.campaignTerritoryIndex == 10);
        // The new owner is also written to save slot 1.
        Assert.Equal(0, StoredSlot(1).TerritoryStats[10].territoryOwnerIndex);
    }

    [Fact]
    public void ABattleAgainstGroundForcesAloneEndsWhenTheyAreDestroyed()
    {
        OpenMap();
        // Removing territory 10's ships from both the fleet and the territory leaves only its
        // ground forces to defend.
        G.campaignFleet.RemoveAll(s => s.campaignTerritoryIndex == 10);
        Territory(10).shipsInTerritory.Clear();
        Select(9, 10);
        Order("Attack", 0);
        PlayerLoop.RunFrames(2);
        // Three ground forces are in the computer's list, but no ships count for it in the
        // mission. The battle therefore has to end once those ground forces are destroyed.
        Assert.Equal(3, G.playerList[1].playerShips.size);
        Assert.Equal(0, BattleManager.Instance.shipsInMissionByPlayer[1].size);
        SinkInBattle(1);

        Assert.True(BattleManager.Instance.gameOver);
        Ui("BattleManager.ReturnToMainMenu");
        Assert.Equal(0, Territory(10).ownerIndex);
    }

    [Fact]
    public void TheMapFollowsTheFactionAndTheDifficulty()
    {
        OpenMap("ToggleFaction JP", "ToggleDifficulty Captain");
        // Playing JP swaps the starting owners: the player now holds territory 10 and the computer
        // holds territory 5.
        Assert.Equal(1, Territory(5).ownerIndex);
        Assert.Equal(0, Territory(10).ownerIndex);
        Assert.Equal(FactionType.US, G.playerList[Territory(1).ownerIndex].playerFaction);
        Assert.Equal(6, Territory(1).shipsInTerritory.Count);
        // Every starting captain's experience falls between 0 and campaignCaptainStartingXPLimit.
        Assert.All(G.campaignFleet, s => Assert.InRange((int)s.objectCaptain.captainExperience, 0, (int)G.campaignCaptainStartingXPLimit));
        Assert.All(Territory(1).shipsInTerritory, s => Assert.Equal(FactionType.US, G.playerList[s.objectOwnerIndex].playerFaction));
    }

    [Fact]
    public void SelectionOffersOnlyWhatTheTerritoriesAllow()
    {
        OpenMap();
        Select(2);
        // Territory 2 offers no modes on its own, and a second tap on it clears the origin.
        Assert.Empty(Modes());
        Select(2);
        Assert.Null(Campaign.originTerritoryManager);

        // Not a neighbour: the tap picks a new origin.
        Select(1, 9);
        Assert.Same(Territory(9), Campaign.originTerritoryManager);
        Assert.Null(Campaign.destinationTerritoryManager);
        // An enemy neighbour as destination: the origin's rows go.
        Select(10);
        // Picking an enemy destination empties the object list grid that showed the origin's
        // units.
        Assert.Equal(0, View<CampaignUIManager>().territoryObjectListGrid.transform.childCount);

        // An enemy territory as origin only shows what is known of it.
        Select(9, 10);
        Assert.Same(Territory(10), Campaign.originTerritoryManager);
        Assert.Empty(Modes());
        Assert.True(View<CampaignUIManager>().territoryObjectListEnemyForceLabel.enabled);

        // A mode that is not offered does nothing.
        Select(10, 9, 8);
        Assert.Equal(new[] { TerritoryModeType.Move }, Modes());
        Ui("CampaignManager.ModeSelected Attack");
        Assert.Equal(TerritoryModeType.None, Campaign.currentTerritoryMode);

        // No recon is left: only the attack.
        G.playerList[0].playerCampaignReconCount = 0;
        // With no recon uses left, only Attack is offered against the enemy neighbour.
        Select(9, 9, 10);
        Assert.Equal(new[] { TerritoryModeType.Attack }, Modes());
    }

    [Fact]
    public void MovedShipsStayPutUntilTheNextTurn()
    {
        OpenMap();
        // Moves the first ship of territory 5 into territory 1, where it lands at index 5 behind
        // the five starting ships.
        Select(5, 1);
        Order("Move", 0);
        ObjectStats cruiser = Territory(1).shipsInTerritory[5];
        Assert.Equal(ShipClassType.Cruiser, cruiser.shipClass);

        Select(1, 4);
        Ui("CampaignManager.ModeSelected Move");
        // Row 005 is the cruiser that has just moved. Ships that have moved this turn cannot be
        // ticked, so nothing is selected.
        Ui("CampaignControlManager.ShipSelected " + OriginRows + "005");
        Assert.Empty(CampaignControlManager.Instance.selectedShips);
        Assert.Contains(LocalizationService.Instance.Get("mNoShips"), Ui("CampaignManager.Engage"));
        // A failed engage keeps the Move mode open. Only CancelMoveOrder clears it and closes the
        // move window.
        Assert.Equal(TerritoryModeType.Move, Campaign.currentTerritoryMode);
        Ui("CampaignManager.CancelMoveOrder");
        Assert.Equal(TerritoryModeType.None, Campaign.currentTerritoryMode);
        Assert.False(View<CampaignUIManager>().fleetMoveSelectionWindow.activeSelf);

        Select(1, 4);
        // Moving all five ships that have not moved leaves only the cruiser in territory 1.
        // Territory 1 then has nothing that can move, so Move is no longer offered or accepted.
        Order("Move", 0, 1, 2, 3, 4);
        Assert.Equal(new[] { cruiser }, Territory(1).shipsInTerritory);
        Select(1, 4);
        Assert.Empty(Modes());
        Ui("CampaignManager.ModeSelected Move");
        Assert.Equal(TerritoryModeType.None, Campaign.currentTerritoryMode);
    }

    [Fact]
    public void AnUndefendedTerritoryIsTakenWithoutABattle()
    {
        OpenMap();
        Select(0, 7);
        // Territory 7 has no defenders, so the attack takes it at once, no battle scene loads, and
        // the attacker becomes its only ship.
        Assert.Contains("Bering Sea has been taken.", Order("Attack", 0));
        Assert.Equal("CampaignMap", Application.loadedLevelName);
        Assert.Equal(0, Territory(7).ownerIndex);
        Assert.Single(Territory(7).shipsInTerritory);
    }

    [Fact]
    public void ABaseBuildsWithinThePrestigeAndRepairs()
    {
        OpenMap();
        int prestige = G.playerList[0].playerPrestigePoints;
        Select(1);
        Ui("CampaignManager.ModeSelected Build");
        Assert.True(View<CampaignUIManager>().fleetSetupMenuShowing);
        Assert.Equal(prestige, FleetSetupMenuManager.Instance.availablePrestigePoints);
        Ui("FleetSetupMenuManager.ShipSelectionAddButtonPressed 1");
        Ui("CampaignManager.FleetSetupDone");
        Assert.False(View<CampaignUIManager>().fleetSetupMenuShowing);
        // Adding one ship with button 1 costs 200 prestige and puts a Destroyer at the end of
        // territory 1's list.
        Assert.Equal(prestige - 200, (int)G.playerList[0].playerPrestigePoints);
        Assert.Equal(ShipClassType.Destroyer, Territory(1).shipsInTerritory.Last().shipClass);

        ObjectStats damaged = Territory(1).shipsInTerritory[0];
        damaged.objectCurrentHullHP = 10;
        // A damaged ship at a base makes the tap show the repair tip and adds Repair to the modes.
        Assert.Contains(LocalizationService.Instance.Get("mCampaignRepairTip"), Select(1));
        Assert.Equal(new[] { TerritoryModeType.Build, TerritoryModeType.Repair }, Modes());
        Ui("CampaignManager.ModeSelected Repair");
        // Repair restores full hull HP, after which Repair is no longer offered.
        Assert.Equal((int)damaged.objectMaxHullHP, (int)damaged.objectCurrentHullHP);
        Assert.Equal(new[] { TerritoryModeType.Build }, Modes());

        // No base, no build.
        Select(1, 0);
        Assert.Empty(Modes());
    }

    [Fact]
    public void EachTurnEarnsTheTerritoriesPrestigeAndIsSaved()
    {
        OpenMap();
        G.campaignAIAggressionModifier = -100;
        PlayerStats computer = G.playerList[1];
        int prestige = computer.playerPrestigePoints;
        int fleetValue = ComputerFleetValue();
        int income = G.campaignMap.Where(t => t.territoryOwnerIndex == 1).Sum(t => t.territoryPrestigeValue);
        Ui("CampaignManager.EndTurn");
        PlayerLoop.RunSeconds(2f);

        // The computer's base spends its prestige on ships down to less than the cheapest; its
        // income, scaled for the difficulty, comes at the end of its turn.
        int spent = ComputerFleetValue() - fleetValue;
        Assert.InRange(prestige - spent, 0, StatsManager.Instance.leastExpensiveShipCost - 1);
        // Income is scaled by the difficulty's AI modifier and truncated. For example, 30 income
        // at a modifier of 1.5 gives 45.
        int scaledIncome = (int)(income * (float)G.difficultyAICampaignPrestigeModifier[(int)G.difficulty]);
        Assert.Equal(prestige - spent + scaledIncome, (int)computer.playerPrestigePoints);
        Assert.Equal(scaledIncome, (int)computer.playerCampaignTotalPrestige);
        CampaignSave stored = StoredSlot(1);
        // The save made after the computer's turn records turn 1 with player 0 to move.
        Assert.Equal(1, stored.Turn);
        Assert.Equal(0, stored.CurrentPlayer);
        Assert.Equal(G.campaignFleet.Count, stored.CampaignFleet.Length);
    }

    /// <summary>
    /// Sums the prestige value of every campaign ship owned by player 1. The change across a turn
    /// is what the computer built.
    /// </summary>
    private static int ComputerFleetValue()
    {
        return G.campaignFleet.Where(s => s.objectOwnerIndex == 1).Sum(s => (int)s.objectPrestigeValue);
    }

    [Fact]
    public void TheComputerAttacksAndThePlayerDefends()
    {
        OpenMap();
        // A positive aggression makes the computer attack during its turn. The turn pauses on the
        // attack window until the player responds.
        G.campaignAIAggressionModifier = 10;
        Ui("CampaignManager.EndTurn");
        PlayerLoop.RunSeconds(3f);

        CampaignUIManager ui = View<CampaignUIManager>();
        Assert.True(ui.aiAttackWindow.activeSelf);
        TerritoryManager target = Campaign.destinationTerritoryManager, origin = Campaign.originTerritoryManager;
        Assert.Equal(0, target.ownerIndex);
        Assert.Equal(string.Format(LocalizationService.Instance.Get("mCampaignAIAttack"), LocalizationService.Instance.Get("territory" + target.ID), LocalizationService.Instance.Get("territory" + origin.ID)), ui.aiAttackMessageLabel.text);
        // The value equals origin.ID + 1: an attack from territory 12 leaves it at 13.
        Assert.Equal(origin.ID + 1, (int)G.campaignAICurrentTerritoryIndex);
        int defenders = target.shipsInTerritory.Count + target.groundForcesInTerritory.Count;
        int targetIndex = target.ID;
        string terrain = target.sceneName;

        // Set to passive before defending, so the rest of the computer's turn makes no further
        // attack.
        G.campaignAIAggressionModifier = -100;
        Ui("CampaignManager.DefendTerritory");
        PlayerLoop.RunFrames(2);
        Assert.Equal(terrain, Application.loadedLevelName);
        // Every defending ship and ground force enters the battle as one of the player's units.
        Assert.Equal(defenders, G.playerList[0].playerShips.size);
        ObjectStats[] attackers = G.playerList[1].playerShips.ToArray();
        SinkInBattle(1);
        Ui("BattleManager.ReturnToMainMenu");
        PlayerLoop.RunSeconds(3f);

        // The defence held, the attackers are gone, and the computer's turn went on to its end.
        Assert.Equal(0, G.campaignMap[targetIndex].territoryOwnerIndex);
        // None of the attacking ships is left in the campaign fleet.
        Assert.Empty(G.campaignFleet.Intersect(attackers));
        Assert.Equal(0, (int)G.campaignCurrentPlayerIndex);
        Assert.Equal(1, (int)G.campaignCurrentTurnNumber);
    }

    [Fact]
    public void ALostAttackLeavesTheTerritoryAndSinksTheAttackers()
    {
        OpenMap();
        Select(9, 10);
        Order("Attack", 0);
        PlayerLoop.RunFrames(2);
        // Sinking player 0's side loses the attack.
        SinkInBattle(0);
        Ui("BattleManager.ReturnToMainMenu");

        Assert.Equal(1, Territory(10).ownerIndex);
        // The territory stays with the computer. Only the sunk attacker is gone from territory 9,
        // and the save also shows 3 ships there.
        Assert.Equal(3, Territory(9).shipsInTerritory.Count);
        Assert.Equal(3, Territory(10).shipsInTerritory.Count);
        Assert.Equal(3, StoredSlot(1).CampaignFleet.Count(s => s.campaignTerritoryIndex == 9));
    }

    [Fact]
    public void ALosingDefenderFallsBackToANeighbourItHolds()
    {
        OpenMap();
        Select(9, 10);
        ObjectStats[] defenders = Territory(10).shipsInTerritory.ToArray();
        Order("Attack", 0);
        PlayerLoop.RunFrames(2);
        // Quitting the mission ends the battle without sinking either side. The territory still
        // goes to player 0.
        Ui("BattleManager.QuitMission 0");
        Ui("BattleManager.ReturnToMainMenu");

        Assert.Equal(0, Territory(10).ownerIndex);
        // All the defenders fall back into territory 12, which the computer still holds. Territory
        // 10 keeps only the attacker.
        Assert.Equal(defenders, Territory(12).shipsInTerritory.Intersect(defenders));
        Assert.Single(Territory(10).shipsInTerritory);
    }

    /// <summary>Every base goes to the owner, then the map opens again.</summary>
    private CampaignUIManager BasesTo(int owner)
    {
        OpenMap();
        foreach (TerritoryStats territory in G.campaignMap.Where(t => t.territoryHasBase))
            territory.territoryOwnerIndex = owner;
        // Reloading the map scene after changing the owners brings up the game-over window.
        Application.LoadLevel("CampaignMap");
        PlayerLoop.RunFrames(3);
        return View<CampaignUIManager>();
    }

    [Fact]
    public void ACampaignWonEndsWithTheVictoryAndTheMainMenu()
    {
        CampaignUIManager ui = BasesTo(0);
        Assert.True(ui.gameOverWindow.activeSelf);
        Assert.Equal(LocalizationService.Instance.Get("hVictory"), ui.gameOverTitleLabel.text);
        // Once the campaign is over, the end-turn button is hidden and taps no longer pick an
        // origin.
        Assert.False(ui.endTurnButton.activeSelf);
        Select(1);
        Assert.Null(Campaign.originTerritoryManager);

        Shown();
        // Invokes the close button's click handler directly, as a tap would.
        UIEventListener.Get(ui.gameOverCloseButton).onClick(ui.gameOverCloseButton);
        PlayerLoop.RunFrames(1);
        Assert.Contains(LocalizationService.Instance.Get("mCampaignVictoryUS"), Shown());
        // The victory text stays up for five seconds before the game returns to the main menu.
        PlayerLoop.RunSeconds(5f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void ACampaignLostEndsWithTheDefeatAndTheMainMenu()
    {
        CampaignUIManager ui = BasesTo(1);
        Assert.Equal(LocalizationService.Instance.Get("hDefeat"), ui.gameOverTitleLabel.text);
        Assert.Equal(LocalizationService.Instance.Get("mCampaignDefeatUS"), ui.gameOverDescriptionLabel.text);
        UIEventListener.Get(ui.gameOverCloseButton).onClick(ui.gameOverCloseButton);
        PlayerLoop.RunFrames(3);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
