using System.Globalization;
using System.Linq;
using System.Reflection;
using Mvvm;
using UnityEngine;
using Xunit;

public class AirAndPowerupTests : GameTest
{
    private BattleManager battle;

    public AirAndPowerupTests()
    {
        // The battle's static events outlive a reset engine: a fresh process starts without the
        // listeners the units of earlier tests left on them.
        foreach (string name in new[] { "statsModeSelected", "toggleObjectHUD", "endTurnActivated", "currentTeamChanged" })
            typeof(BattleManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        CameraControlManager.onCameraZoom = null;
    }

    /// <summary>
    /// A quick battle from the main menu, the fleets drawn from these classes only, both seats
    /// played from this screen (as in a hot-seat battle) so the test gives each side's orders.
    /// </summary>
    private void QuickBattle(int prestige, params ShipClassType[] classes)
    {
        Boot();
        StatsManager.Instance.selectableShipClasses = classes.ToList();
        Ui("BFMainMenu.ToggleSinglePlayer");
        Ui("BFMainMenu.OpenQuickBattle");
        Ui("BFMainMenu.PrestigePoints " + prestige);
        Ui("BFMainMenu.StartBattle");
        Ui("BFLevelMenu.Continue");
        Assert.StartsWith("Map", Application.loadedLevelName);
        battle = BattleManager.Instance;
        Globals.Instance.playerList[1].playerType = OwnerType.Player;
        battle.SetLocalPlayerTurn();
        Wait(3f);
        Assert.False(battle.waitingForTurnToStart);
        Shown();
    }

    private static void Wait(float seconds)
    {
        PlayerLoop.RunSeconds(seconds);
    }

    private ObjectManager Turn
    {
        get { return battle.currentTurnObject.GetComponent<ObjectManager>(); }
    }

    private ObjectManager EnemyOf(ObjectManager unit)
    {
        return battle.objectManagersInMission.ToArray().First(m => m.myObjectStats.objectOwnerIndex != unit.myObjectStats.objectOwnerIndex);
    }

    private void EndTurn()
    {
        Ui("BattleManager.EndTurn");
        Wait(2f);
    }

    /// <summary>
    /// The camera's focus on the sea, which aims strikes, recon and powerups. The point keeps a
    /// decimal point: the console reads "0,0,1000" as the number 1000.
    /// </summary>
    private void Aim(Vector3 point)
    {
        Ui(string.Format(CultureInfo.InvariantCulture, "CameraControlManager.MoveToObject {0:0.0},0.0,{1:0.0}", point.x, point.z));
    }

    private string Launch(int flight, string mission, Vector3 target)
    {
        Ui("BattleManager.FireMode");
        Ui("BattleManager.FlightSelected " + flight);
        Ui("BattleManager." + mission);
        Aim(target);
        return Ui("BattleManager.Engage");
    }

    /// <summary>
    /// The unit whose turn it is goes straight ahead that far (the slider's lowest quarter is
    /// reverse); returns what the screen showed meanwhile.
    /// </summary>
    private string Move(float distance)
    {
        ObjectManager unit = Turn;
        float speed = unit.myObjectStats.shipMaxSpeed * (unit.submergedStatus == SubmergedStatusType.Submerged ? 0.5f : 1f);
        Ui("BattleManager.MoveMode");
        Ui("BattleManager.PowerChanged " + (0.25f + 0.75f * distance / speed).ToString(CultureInfo.InvariantCulture));
        string shown = Ui("BattleManager.Engage");
        Wait(5f);
        return shown + Shown();
    }

    /// <summary>A powerup of the map laid that far ahead of the unit, of that kind.</summary>
    private PowerupManager LayAhead(ObjectManager unit, float distance, PowerupType type)
    {
        PowerupManager powerup = battle.powerupsList.Select(p => p.GetComponent<PowerupManager>())
            .First(p => p.gameObject.activeSelf && (p.transform.position - unit.transform.position).magnitude > 1000f);
        powerup.transform.position = unit.transform.position + unit.transform.forward * distance;
        powerup.myPowerupType = type;
        return powerup;
    }

    private string UsePowerup(PowerupType type, GameObject target)
    {
        Ui("BattleManager.ShowPowerupSelector");
        int index = Globals.Instance.playerList[battle.currentPlayerIndex].playerPowerups.ToArray().ToList().FindIndex(p => p.myPowerupType == type);
        Ui("BattleManager.PowerupSelected " + index);
        if (target != null)
            battle.SelectObject(target);
        return Ui("BattleManager.Engage");
    }

    private static string Text(string key)
    {
        return LocalizationService.Instance.Get(key);
    }

    private static FlightManager Flight(ObjectManager unit, int index)
    {
        return unit.myFlights[index];
    }

    // Job 8: aircraft

    [Fact]
    public void AirStrikeBombsItsTargetAndMeetsAntiAirAndFightersAndReconReveals()
    {
        QuickBattle(300, ShipClassType.Cruiser);
        ObjectManager striker = Turn, defender = EnemyOf(striker);

        // The enemy's AA guns fire at the flight; its bombs hit the enemy.
        Launch(0, "AirStrikeSelected", defender.transform.position);
        Assert.True(battle.waitingForAnimationToComplete);
        Wait(10f);
        Assert.InRange((int)defender.myObjectStats.objectCurrentHullHP, 1, 249);
        Assert.Contains("Hull: " + defender.myObjectStats.objectCurrentHullHP + "/250", Shown());
        Assert.True(Flight(striker, 0).myFlightStats.componentHealth < 75);
        // The flight is over: the unit's orders are back.
        Assert.False(battle.waitingForAnimationToComplete);
        Assert.Equal(ObjectModeType.Fire, battle.currentOrderPackage.orderMode);
        EndTurn();

        // The enemy's fighter goes up on air defence, and meets the next strike.
        FlightManager fighter = defender.myFlights.First(f => f.myFlightStats.componentHealth == 75);
        Ui("BattleManager.FireMode");
        Ui("BattleManager.FlightSelected " + System.Array.IndexOf(defender.myFlights, fighter));
        Assert.Contains("Air defense", Ui("BattleManager.AirDefenseSelected"));
        EndTurn();
        Assert.Same(striker, Turn);
        Launch(1, "AirStrikeSelected", defender.transform.position);
        Assert.True(fighter.myFlightStats.componentHealth < 75);
        Assert.True(Flight(striker, 1).myFlightStats.componentHealth < 75);
        Wait(10f);

        // Beyond the striker's sight the enemy is hidden, until a recon flies over it (the first
        // flight is ready again in the fourth round).
        EndTurn();
        defender.transform.position = new Vector3(-Mathf.Sign(striker.transform.position.x) * 3800f, 0f, -Mathf.Sign(striker.transform.position.z) * 3800f);
        EndTurn();
        EndTurn();
        EndTurn();
        Assert.False(defender.myObjectStats.objectVisible);
        Launch(0, "AirReconSelected", defender.transform.position);
        Wait(6f);
        Assert.True(defender.myObjectStats.objectVisible);
        Assert.Equal(Globals.Instance.layerObjectSelector, defender.gameObject.layer);
    }

    [Theory]
    [InlineData(20, false)]
    [InlineData(5, true)]
    public void InterceptingFighterIsReportedShotDownOnlyWhenItFalls(int fighterHealth, bool falls)
    {
        QuickBattle(300, ShipClassType.Cruiser);
        ObjectManager striker = Turn, defender = EnemyOf(striker);
        EndTurn();
        Ui("BattleManager.FireMode");
        Ui("BattleManager.FlightSelected 0");
        Ui("BattleManager.AirDefenseSelected");
        EndTurn();

        // Both worn by earlier fights: a 30 HP strike hits the fighter for 10 to 19.
        FlightManager fighter = Flight(defender, 0);
        Flight(striker, 0).myFlightStats.componentHealth = 30;
        fighter.myFlightStats.componentHealth = fighterHealth;
        string shown = Launch(0, "AirStrikeSelected", defender.transform.position);
        Assert.Equal(falls, fighter.myFlightStats.componentStatus == ComponentStatus.Destroyed);
        Assert.Equal(falls, shown.Contains(Text("airDestroyedDefense")));
    }

    [Fact]
    public void StrikeMeetsAntiAirOnlyNearEnemiesAndPlanesFlyTheirPath()
    {
        QuickBattle(300, ShipClassType.Cruiser);
        ObjectManager striker = Turn, target = EnemyOf(striker);

        // Over the enemy a flight worn to 2 HP falls to its AA guns alone: its planes go down.
        Flight(striker, 1).myFlightStats.componentHealth = 2;
        Assert.Contains(Text("airShotDown"), Launch(1, "AirStrikeSelected", target.transform.position));
        Assert.Equal(ComponentStatus.Destroyed, Flight(striker, 1).myFlightStats.componentStatus);
        Transform[] planes = Planes();
        Assert.Equal(2, planes.Length);
        Wait(6f);
        Assert.All(planes, p => Assert.False(p.gameObject.activeSelf));
        Wait(4f);

        // On open sea, 2000 from every ship, nothing fires at the next flight and nothing is hit; it
        // shows its planes again and flies them along the path at its speed (100).
        EndTurn();
        EndTurn();
        Launch(0, "AirStrikeSelected", new Vector3(-2500f, 0f, 0f));
        Wait(3f);
        Assert.All(planes, p =>
        {
            Assert.True(p.gameObject.activeInHierarchy);
            Assert.InRange(p.localPosition.z, 350f, 450f);
        });
        Wait(7f);
        Assert.Equal(75, (int)Flight(striker, 0).myFlightStats.componentHealth);
        Assert.Equal(250, (int)target.myObjectStats.objectCurrentHullHP);
    }

    [Fact]
    public void FlightShotDownIsListedAsDestroyed()
    {
        QuickBattle(300, ShipClassType.Cruiser);
        // Its planes shot down in an earlier fight, its turns of waiting over.
        Flight(Turn, 1).myFlightStats.componentStatus = ComponentStatus.Destroyed;
        Assert.Contains("1. " + Text("componentFlight") + " " + Flight(Turn, 1).myFlightStats.flightClass + ": " + Text("damageDestroyed"), Ui("BattleManager.FireMode"));
    }

    [Fact]
    public void ReconRevealsItsAreaForTwoRounds()
    {
        QuickBattle(300, ShipClassType.Cruiser);
        ObjectManager scout = Turn, enemy = EnemyOf(scout);
        enemy.transform.position = new Vector3(-Mathf.Sign(scout.transform.position.x) * 3800f, 0f, -Mathf.Sign(scout.transform.position.z) * 3800f);
        Wait(1f);
        Assert.False(enemy.myObjectStats.objectVisible);

        Launch(0, "AirReconSelected", enemy.transform.position);
        Wait(6f);
        Assert.True(enemy.myObjectStats.objectVisible);
        EndTurn();
        EndTurn();
        Assert.Same(scout, Turn);
        Assert.True(enemy.myObjectStats.objectVisible);
        EndTurn();
        EndTurn();
        Assert.Null(GameObject.Find("ReconPosition(Clone)"));
        Assert.False(enemy.myObjectStats.objectVisible);
    }

    // Job 9: powerups and mines

    [Fact]
    public void PowerupPickedUpOnTheMapIsChosenAndUsed()
    {
        QuickBattle(300, ShipClassType.Cruiser);
        ObjectManager unit = Turn, enemy = EnemyOf(unit);
        PowerupManager powerup = LayAhead(unit, 200f, PowerupType.Sabotage);
        Assert.Contains("Powerup: Sabotage", Move(400f));
        Assert.False(powerup.gameObject.activeSelf);

        Assert.Contains("0. Sabotage", Ui("BattleManager.ShowPowerupSelector"));
        Assert.Contains(Text("powerupTargetSabotage"), Ui("BattleManager.PowerupSelected 0"));
        // A tap on the enemy ship, then engage.
        battle.SelectObject(enemy.gameObject);
        Ui("BattleManager.Engage");
        Assert.Equal(0, Globals.Instance.playerList[battle.currentPlayerIndex].playerPowerups.size);
        Assert.Equal(ObjectStatusType.Sabotaged, enemy.myObjectStatus);

        // The sabotaged enemy loses its turn: the next round begins with the unit again.
        EndTurn();
        Assert.Same(unit, Turn);
        Assert.Equal(1, (int)battle.currentTurnNumber);
        Assert.Equal(ObjectStatusType.Active, enemy.myObjectStatus);
    }

    [Fact]
    public void AirstrikeAndReconPowerupsFlyAtTheAimedPoint()
    {
        // Submarines carry no AA: nothing stops the strike.
        QuickBattle(200, ShipClassType.Submarine);
        ObjectManager unit = Turn, enemy = EnemyOf(unit);
        LayAhead(unit, 150f, PowerupType.Airstrike);
        LayAhead(unit, 300f, PowerupType.Recon);
        Move(400f);

        Aim(enemy.transform.position);
        UsePowerup(PowerupType.Airstrike, null);
        Wait(10f);
        Assert.InRange((int)enemy.myObjectStats.objectCurrentHullHP, 1, 99);

        Vector3 area = unit.transform.position + new Vector3(1000f, 0f, 0f);
        Aim(area);
        UsePowerup(PowerupType.Recon, null);
        GameObject recon = GameObject.Find("ReconPosition(Clone)");
        Assert.Equal(area.x, recon.transform.position.x, 1f);
        Assert.Equal(area.z, recon.transform.position.z, 1f);
        Assert.Equal(0, Globals.Instance.playerList[battle.currentPlayerIndex].playerPowerups.size);
    }

    [Fact]
    public void RepairsMendAndRangekeeperShowsWhereTheChosenShipsShellsLand()
    {
        QuickBattle(300, ShipClassType.Cruiser);
        ObjectManager unit = Turn;
        LayAhead(unit, 150f, PowerupType.EmergencyRepairs);
        LayAhead(unit, 300f, PowerupType.AdvancedRangekeeper);
        Move(400f);

        // Damaged in an earlier fight: the repairs give back 50.
        unit.myObjectStats.objectCurrentHullHP = 150;
        Assert.Contains(Text("powerupTargetRepair"), Ui("BattleManager.ShowPowerupSelector") + Ui("BattleManager.PowerupSelected 0"));
        battle.SelectObject(unit.gameObject);
        Assert.Contains("Hull: 200/250", Ui("BattleManager.Engage"));

        Assert.DoesNotContain("Lands at", AimTurret());
        Ui("BattleManager.CancelOrder");
        UsePowerup(PowerupType.AdvancedRangekeeper, unit.gameObject);
        Assert.True(unit.hasAdvancedRangeFinder);
        Assert.Equal(0, Globals.Instance.playerList[battle.currentPlayerIndex].playerPowerups.size);
        // Its turret aimed, the HUD shows where the shells will land.
        Vector3 landing = unit.transform.position + unit.transform.forward * 0.5f * unit.myTurrets[0].myTurretStats.turretRange;
        Assert.Contains("Lands at (" + Mathf.RoundToInt(landing.x) + ", " + Mathf.RoundToInt(landing.z) + ")", AimTurret());
        // Aimed farther than a turret of shorter range reaches, that turret shows its own range.
        Ui("BattleManager.PowerChanged 1");
        Ui("BattleManager.CancelOrder");
        int shorter = System.Array.FindIndex(unit.myTurrets, t => t.myTurretStats.turretRange > 1000 && t.myTurretStats.turretRange < unit.myTurrets[0].myTurretStats.turretRange);
        float range = unit.myTurrets[shorter].myTurretStats.turretRange;
        string aimed = Ui("BattleManager.FireMode") + Ui("BattleManager.TurretSelected " + shorter);
        landing = unit.transform.position + Quaternion.Euler(0f, unit.transform.eulerAngles.y + battle.currentOrderPackage.angle, 0f) * Vector3.forward * range;
        Assert.Contains("Distance: " + range + "\nLands at (" + Mathf.RoundToInt(landing.x) + ", " + Mathf.RoundToInt(landing.z) + ")", aimed);

        // The enemy's turn: its aim shows no landing point.
        EndTurn();
        Assert.DoesNotContain("Lands at", AimTurret());
    }

    private string AimTurret()
    {
        return Ui("BattleManager.FireMode") + Ui("BattleManager.TurretSelected 0") + Ui("BattleManager.PowerChanged 0.5");
    }

    [Fact]
    public void MinesHurtOnlyTheUnitCrossingThem()
    {
        QuickBattle(300, ShipClassType.Cruiser);
        ObjectManager unit = Turn, enemy = EnemyOf(unit);
        LayAhead(unit, 100f, PowerupType.Minefield);
        Move(200f);
        Vector3 field = unit.transform.position + unit.transform.forward * 600f;
        Aim(field);
        Assert.Contains("Set the angle, then engage", Ui("BattleManager.ShowPowerupSelector") + Ui("BattleManager.PowerupSelected 0"));
        Ui("BattleManager.Engage");
        Assert.Equal(field.z, GameObject.Find("Minefield(Clone)").transform.position.z, 1f);
        EndTurn();
        EndTurn();

        // The enemy waits inside the field, beside the unit's way through it.
        enemy.transform.position = field + unit.transform.right * 100f;
        string shown = Move(800f);
        int hull = unit.myObjectStats.objectCurrentHullHP;
        Assert.InRange(hull, 1, 249);
        // Each blast is 15 give or take 5.
        int[] blasts = shown.Split('\n').Where(l => l.StartsWith(unit.myObjectStats.objectName + ": ") && char.IsDigit(l[l.Length - 1]))
            .Select(l => int.Parse(l.Substring(l.IndexOf(": ") + 2))).ToArray();
        Assert.Equal(250 - hull, blasts.Sum());
        Assert.All(blasts, b => Assert.InRange(b, 10, 19));
        Assert.Equal(250, (int)enemy.myObjectStats.objectCurrentHullHP);
    }

    [Fact]
    public void CaptainPerksComeAsPowerups()
    {
        Boot();
        Ui("BFMainMenu.OpenCustomBattle");
        Ui("BFMainMenu.PrestigePoints 800");
        Ui("BFMainMenu.StartBattle");
        Ui("BFLevelMenu.LoadLevel MapMidway");
        Ui("BFLevelMenu.Close");
        Ui("FleetSetupMenuManager.ShipSelectionAddButtonPressed 3");
        Ui("FleetSetupMenuManager.EditShipButtonSelected");
        Ui("FleetSetupMenuManager.CaptainSelectButtonPressed 5");
        Ui("FleetSetupMenuManager.CaptainCustomizeButtonPressed");
        Ui("FleetSetupMenuManager.SelectCaptainPerk " + (int)CaptainPerkType.Sabotage);
        Ui("FleetSetupMenuManager.SelectCaptainPerk " + (int)CaptainPerkType.Recon);
        Ui("FleetSetupMenuManager.CaptainCustomizeConfirmButtonPressed");
        Ui("FleetSetupMenuManager.BackButtonPressed");
        Ui("BFFleetMenu.Done");
        string shown = Ui("BFConfirmDialogView.Cancel");
        Wait(3f);
        shown += Shown();

        PowerupManager[] powerups = Globals.Instance.playerList[0].playerPowerups.ToArray();
        Assert.Equal(new[] { PowerupType.Sabotage, PowerupType.Recon }, powerups.Select(p => p.myPowerupType));
        Assert.All(powerups, p =>
        {
            Assert.Equal(0, p.ownerID);
            // Held, not lying on the map.
            Assert.False(p.gameObject.activeSelf);
        });
        Assert.Equal(0, Globals.Instance.playerList[1].playerPowerups.size);
        // The captain (80 XP) has the first turn: the powerups are there to choose.
        Assert.Equal(0, (int)BattleManager.Instance.currentPlayerIndex);
        Assert.Contains("Powerups", shown);
        Assert.Contains("0. Sabotage\n1. Recon", Ui("BattleManager.ShowPowerupSelector"));
    }

    // Job 10: submarines

    [Fact]
    public void SubmarineDepthDecidesWhatFiresAndWhereItIsSeen()
    {
        QuickBattle(200, ShipClassType.Submarine);
        ObjectManager sub = Turn, hunter = EnemyOf(sub);
        int deckGun = System.Array.FindIndex(sub.myTurrets, t => t.myTurretStats.turretClass == TurretClassType.DeckGun);
        int tube = System.Array.FindIndex(sub.myTurrets, t => t.myTurretStats.turretClass == TurretClassType.TorpedoTube);

        // At periscope depth only the torpedoes fire.
        Assert.Contains("Depth: Periscope", Ui("BattleManager.ChangeDepth"));
        Move(100f);
        Assert.Equal(SubmergedStatusType.Periscope, sub.submergedStatus);
        Ui("BattleManager.FireMode");
        Assert.Contains(Text("mPeriscopeWeapon"), Ui("BattleManager.TurretSelected " + deckGun));
        Assert.Null(battle.currentSelectedTurret);
        Ui("BattleManager.TurretSelected " + tube);
        Assert.NotNull(battle.currentSelectedTurret);

        // 1600 from the hunter it is hidden; once the hunter closes within 1500 it is seen.
        Ui("BattleManager.CancelOrder");
        Approach(sub, hunter, 1600f);
        EndTurn();
        Assert.False(sub.myObjectStats.objectVisible);
        Assert.Equal(Globals.Instance.layerUnselectable, sub.gameObject.layer);
        Move(200f);
        Assert.True(sub.myObjectStats.objectVisible);
        EndTurn();

        // Submerged it cannot fire, and is seen only within 750.
        Assert.Same(sub, Turn);
        Ui("BattleManager.ChangeDepth");
        Assert.Contains("Depth: Submerged", Ui("BattleManager.ChangeDepth"));
        Move(100f);
        Assert.Equal(SubmergedStatusType.Submerged, sub.submergedStatus);
        Assert.DoesNotContain(ObjectModeType.Fire, sub.mySelectionPackage.availableModes.ToArray());
        Approach(sub, hunter, 1000f);
        EndTurn();
        Assert.False(sub.myObjectStats.objectVisible);
        Move(300f);
        Assert.True(sub.myObjectStats.objectVisible);
    }

    [Fact]
    public void SubmergedMoveGoesTheDistanceTheHudShows()
    {
        QuickBattle(200, ShipClassType.Submarine);
        ObjectManager sub = Turn;
        sub.submergedStatus = SubmergedStatusType.Submerged;
        Vector3 start = sub.transform.position;
        Ui("BattleManager.MoveMode");
        // The full submerged distance shown, then one less typed in.
        Assert.Contains("Distance: " + sub.myObjectStats.shipMaxSpeed / 2, Ui("BattleManager.PowerChanged 1"));
        Ui("BattleManager.IncrementPower false -1");
        float distance = sub.myObjectStats.shipMaxSpeed / 2f - 1f;
        Ui("BattleManager.Engage");
        Wait(5f);
        Assert.InRange((sub.transform.position - start).magnitude, distance * 0.97f, distance + 1f);
    }

    /// <summary>The sub placed that far ahead of the hunter, which is turned to face it.</summary>
    private static void Approach(ObjectManager sub, ObjectManager hunter, float distance)
    {
        Vector3 toCentre = new Vector3(0f, 0f, -Mathf.Sign(hunter.transform.position.z));
        hunter.transform.rotation = Quaternion.LookRotation(toCentre, Vector3.up);
        sub.transform.position = hunter.transform.position + toCentre * distance;
    }

    [Fact]
    public void DepthDecidesWhatShellsAndChargesHit()
    {
        QuickBattle(200, ShipClassType.Submarine);
        ObjectManager sub = EnemyOf(Turn);
        int[] taken = new[] { SubmergedStatusType.Surfaced, SubmergedStatusType.Periscope, SubmergedStatusType.Submerged }.SelectMany(depth =>
        {
            sub.submergedStatus = depth;
            return new[] { ShellType.Shell, ShellType.DepthCharge, ShellType.Torpedo }.Select(shell =>
            {
                int before = sub.myObjectStats.objectCurrentHullHP;
                battle.SendDamage(new DamagePackage { damageAmount = 10, damageObject = sub.gameObject, damagedBasicType = BasicType.Objects, shellType = shell });
                return before - (int)sub.myObjectStats.objectCurrentHullHP;
            }).ToArray();
        }).ToArray();
        // Shell, depth charge, torpedo at the surface, at periscope depth and submerged.
        Assert.Equal(new[] { 10, 0, 10, 5, 10, 10, 0, 10, 10 }, taken);
    }

    [Fact]
    public void SubmarinesAreSeenWithinTheDetectionRadiusOfTheirDepthOrByRecon()
    {
        // Two submarines a side.
        QuickBattle(400, ShipClassType.Submarine);
        ObjectManager hunter = Turn;
        ObjectManager[] enemies = battle.objectManagersInMission.ToArray().Where(m => m.myObjectStats.objectOwnerIndex != hunter.myObjectStats.objectOwnerIndex).ToArray();
        ObjectManager periscope = enemies[0], submerged = enemies[1];
        LayAhead(hunter, 100f, PowerupType.Recon);
        Move(200f);
        foreach (ObjectManager own in battle.objectManagersInMission.ToArray().Where(m => m != hunter && !enemies.Contains(m)))
            own.transform.position = hunter.transform.position + new Vector3(0f, 0f, 3000f * Mathf.Sign(hunter.transform.position.z));

        periscope.submergedStatus = SubmergedStatusType.Periscope;
        submerged.submergedStatus = SubmergedStatusType.Submerged;
        Place(periscope, hunter, 1000f, 1f);
        Place(submerged, hunter, 1000f, -1f);
        Ui("BattleManager.CheckVisibilityOfSubmarines");
        Assert.True(periscope.myObjectStats.objectVisible);
        Assert.False(submerged.myObjectStats.objectVisible);

        Place(periscope, hunter, 1600f, 1f);
        Place(submerged, hunter, 700f, -1f);
        Ui("BattleManager.CheckVisibilityOfSubmarines");
        Assert.False(periscope.myObjectStats.objectVisible);
        Assert.True(submerged.myObjectStats.objectVisible);

        // A recon over both shows the one at periscope depth; the one submerged stays hidden.
        Place(submerged, hunter, 1000f, -1f);
        Ui("BattleManager.CheckVisibilityOfSubmarines");
        Aim(hunter.transform.position + new Vector3(0f, 0f, 1300f * -Mathf.Sign(hunter.transform.position.z)));
        UsePowerup(PowerupType.Recon, null);
        Assert.True(periscope.myObjectStats.objectVisible);
        Assert.False(submerged.myObjectStats.objectVisible);
    }

    /// <summary>The unit placed that far from the other, toward the map's centre, to one side.</summary>
    private static void Place(ObjectManager unit, ObjectManager from, float distance, float side)
    {
        Vector3 toCentre = new Vector3(0f, 0f, -Mathf.Sign(from.transform.position.z));
        unit.transform.position = from.transform.position + Quaternion.Euler(0f, 30f * side, 0f) * toCentre * distance;
    }

    /// <summary>The "Plane" models in flight.</summary>
    private static Transform[] Planes()
    {
        return Object.FindObjectsOfType(typeof(AircraftModelManager)).Cast<AircraftModelManager>().Select(m => m.transform.Find("Plane")).ToArray();
    }
}
