/*
 * Each test boots the game, picks a quick battle in the main menu and then advances the simulated
 * clock in steps until the state it needs holds. In between it issues turn and order lines and
 * checks positions, hull points, statuses and the console text. Until checks a condition every
 * quarter second of simulated time, and PlayersTurn and Settle are built on it. Orders are
 * therefore given only after PlayersTurn has returned, and a move or shot is awaited with Settle
 * before its results are read. Fire and Move send the same sequence of choices a player makes in
 * the battle panel. ContinueIntoMission lets a test rewrite the map's markers before the battle
 * reads them.
 */
using System;
using System.Globalization;
using System.Linq;
using Foundation;
using Mvvm;
using UnityEngine;
using Xunit;

/// <summary>
/// A quick battle against the computer, played from the main menu through the console's `ui` lines
/// and its debug commands. With GAME_SEED 7 and 300 prestige the player (US) gets a submarine and a
/// frigate, the computer (JP) a cruiser whose captain has the first turn; with 400 the computer's
/// frigate has it.
/// </summary>
public class BattleTests : GameTest
{
    private static BattleManager Battle => BattleManager.Instance;
    private static string Text(string key) => LocalizationService.Instance.Get(key);
    private static string Number(float value) => value.ToString(CultureInfo.InvariantCulture);
    /// <summary>
    /// The height is dropped, so a sinking unit or a tank on the sea floor does not add to the
    /// distance: an offset of (3, -40, 4) gives 5.
    /// </summary>
    private static float Flat(Vector3 offset) => new Vector2(offset.x, offset.z).magnitude;
    /// <summary>
    /// Splitting gives one piece more than there are matches: "ab ab" split on "ab" gives "", " "
    /// and "", so the count is 2.
    /// </summary>
    private static int Count(string text, string part) => text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
    /// <summary>
    /// In these tests owner 0 is the player (US) and owner 1 the computer (JP).
    /// </summary>
    private static ObjectManager[] Units(int owner) => Battle.objectManagersInMission.ToArray().Where(u => u.myObjectStats.objectOwnerIndex == owner).ToArray();

    private string Enter(string line) { Program.Enter(line); return Shown(); }

    /// <summary>Main menu to the level menu of a quick battle.</summary>
    private void OpenQuickBattle(int prestige)
    {
        foreach (string line in new[] { "ToggleSinglePlayer", "OpenQuickBattle", "PrestigePoints " + prestige, "StartBattle" })
            Ui("BFMainMenu." + line);
    }

    /// <summary>
    /// The default of 300 gives the computer's cruiser the first turn, so tests that give orders
    /// must first wait in PlayersTurn.
    /// </summary>
    private void QuickBattle(int prestige = 300)
    {
        Boot();
        OpenQuickBattle(prestige);
        Ui("BFLevelMenu.Continue");
    }

    /// <summary>Into the battle map; once it is built, before its setup runs, a mission sets each group's first marker.</summary>
    private void ContinueIntoMission(Action<ObjectPositionMarker> mission)
    {
        GUI.Type("ui BFLevelMenu.Continue");
        GUI.PressKey(KeyCode.Return);
        // At most 200 frames are run while waiting for a level whose name starts with Map. If none
        // loads, the markers are looked up in whatever scene is current.
        for (int i = 0; i < 200 && !Application.loadedLevelName.StartsWith("Map"); i++)
            PlayerLoop.Frame();
        // Only the first marker of each group is handed to the mission action, once per group, so
        // with two groups the action runs twice.
        foreach (GameObject group in GameObject.FindGameObjectsWithTag("ShipMarkerGroup"))
            mission(group.GetComponent<MarkerGroup>().positionMarkers[0].GetComponent<ObjectPositionMarker>());
        // Program.SettleSeconds of simulated time then let the battle finish its setup before the
        // test reads its units.
        PlayerLoop.RunSeconds(Program.SettleSeconds);
    }

    /// <summary>Runs simulated time until the condition holds (or the time is up).</summary>
    private static bool Until(Func<bool> condition, float seconds = 60f)
    {
        // The condition is checked before each quarter-second step, so the default 60 seconds
        // allow up to 240 steps. The final check is returned so the caller can assert it.
        for (float t = 0f; t < seconds && !condition(); t += 0.25f)
            PlayerLoop.RunSeconds(0.25f);
        return condition();
    }

    /// <summary>The computer plays its units until one of the player's has its turn.</summary>
    private static ObjectManager PlayersTurn()
    {
        // The player's turn alone is not enough: the turn's start and any running animation must
        // also be over. Otherwise the assert fails after 60 simulated seconds.
        Assert.True(Until(() => Battle.isLocalPlayersTurn && !Battle.waitingForTurnToStart && !Battle.waitingForAnimationToComplete));
        return Battle.currentTurnObject.GetComponent<ObjectManager>();
    }

    /// <summary>Until the running move or shot has finished.</summary>
    private static void Settle()
    {
        // A timeout is not asserted here, so an animation that never ends shows up only in the
        // caller's own checks. The extra half second lets what follows the animation run.
        Until(() => !Battle.waitingForAnimationToComplete, 20f);
        PlayerLoop.RunSeconds(0.5f);
    }

    /// <summary>Who should have the turn next: the most experienced captain below the current one yet to act this round.</summary>
    private static GameObject NextByExperience()
    {
        BattleManager b = Battle;
        // Candidates are the other units whose captain experience is at most the current level,
        // that are still available this round and that are Active. The highest experience wins,
        // and among equals the earliest in objectsInMission wins, since the ordering is stable.
        // For example, with levels 3 (current), 3, 2 and an unavailable 5, the other 3 is chosen.
        // First throws if no candidate is left.
        return Enumerable.Range(0, b.objectsInMission.Count)
            .Where(i => b.objectsInMission[i] != b.currentTurnObject && b.objectsInMissionByExperience[i] <= b.currentExperienceLevel)
            .Where(i => b.objectsInMission[i].GetComponent<ObjectManager>().objectAvailableThisTurn && b.objectsInMission[i].GetComponent<ObjectManager>().myObjectStatus == ObjectStatusType.Active)
            .OrderByDescending(i => b.objectsInMissionByExperience[i]).Select(i => b.objectsInMission[i]).First();
    }

    private void Move(float angle, float slider)
    {
        // Number writes values with an invariant decimal point. An angle of 345 turns the heading
        // by -15 degrees, slider 1 moves the unit its full speed, and the reversing tests use
        // slider 0 to back the unit.
        foreach (string line in new[] { "MoveMode", "SendAngle " + Number(angle), "PowerChanged " + Number(slider), "Engage" })
            Ui("BattleManager." + line);
        Settle();
    }

    /// <summary>Fires the unit's first turret that bears on the target and reaches it, aimed at the target's centre.</summary>
    private void Fire(ObjectManager unit, GameObject target)
    {
        // The target is picked by its name in SelectObject, so the name must find this very object
        // and not another with the same name.
        Assert.Same(target, GameObject.Find(target.name));
        int index = Array.FindIndex(unit.myTurrets, t =>
        {
            Vector3 offset = target.transform.position - t.transform.position;
            // This is the target's bearing from the turret, clockwise from +z and relative to the
            // ship's heading, kept in 0 to 360. A target due east (x 10, z 0) gives 90, and with
            // the ship heading 30 it gives 60.
            float angle = Mathf.Repeat(Mathf.Atan2(offset.x, offset.z) * Mathf.Rad2Deg - unit.transform.eulerAngles.y, 360f);
            // AA turrets are skipped, and range is compared on the sea plane only. If no turret
            // qualifies, FindIndex gives -1 and the indexing on the next line throws.
            return t.myTurretStats.turretClass != TurretClassType.AA && t.IsTargetWithinAngle(angle) && Flat(offset) < t.myTurretStats.turretRange;
        });
        TurretManager turret = unit.myTurrets[index];
        // Power is the share of the turret's range the shell travels beyond the barrel: range
        // 1000, barrel 10 and a target 510 away give (510 - 10) / 1000 = 0.5.
        float power = (Flat(target.transform.position - turret.transform.position) - turret.barrelLength) / turret.myTurretStats.turretRange;
        foreach (string line in new[] { "FireMode", "TurretSelected " + index, "SelectObject " + target.name, "PowerChanged " + Number(power), "Engage" })
            Ui("BattleManager." + line);
    }

    // The jobs

    [Fact]
    public void QuickBattleIsSetUpFromTheMenuWithBothFleetsOnTheirMarkers()
    {
        Boot();
        OpenQuickBattle(300);
        // The level picked in the menu is read before continuing, so it can be compared with the
        // level that loads.
        string level = View<BFLevelMenu>().LevelInfo.Id;
        // Waiting one second after the battle opens lets the turn banner reach the text collected
        // here.
        string shown = Ui("BFLevelMenu.Continue") + Enter("wait 1");

        Assert.Equal(level, Application.loadedLevelName);
        ObjectPositionMarker[][] groups = GameObject.FindGameObjectsWithTag("ShipMarkerGroup").Select(g => g.GetComponentsInChildren<ObjectPositionMarker>()).ToArray();
        int[] used = new int[2];
        for (int owner = 0; owner < 2; owner++)
        {
            ObjectManager[] units = Units(owner);
            Assert.Equal(Globals.Instance.playerList[owner].playerShips.size, units.Length);
            // Each fleet costs at least one prestige point and no more than the 300 chosen in the
            // menu.
            Assert.InRange(units.Sum(u => (int)u.myObjectStats.objectPrestigeValue), 1, 300);
            // A player's units stand each on its own marker, all of one group.
            used[owner] = Array.FindIndex(groups, g => units.All(u => g.Any(m => m.transform.position == u.transform.position)));
            Assert.NotEqual(-1, used[owner]);
            // Distinct positions mean no two units of one side share a marker.
            Assert.Equal(units.Length, units.Select(u => u.transform.position).Distinct().Count());
        }
        // The two sides stand in different marker groups.
        Assert.NotEqual(used[0], used[1]);
        ObjectManager first = Battle.currentTurnObject.GetComponent<ObjectManager>();
        // The first turn goes to the highest captain experience on either side.
        Assert.Equal(Battle.objectManagersInMission.ToArray().Select(u => (int)u.myObjectStats.objectCaptain.captainExperience).Max(), (int)first.myObjectStats.objectCaptain.captainExperience);
        // The banner shows the unit's name over the localized turn word and "1/20".
        Assert.Contains(first.myObjectStats.objectName + "\n" + Text("mTurn") + " 1/20", shown);
    }

    [Fact]
    public void PlayersUnitTurnsAndMovesAsOrdered()
    {
        QuickBattle();
        ObjectManager unit = PlayersTurn();
        Vector3 start = unit.transform.position;
        float heading = unit.transform.eulerAngles.y, speed = unit.myObjectStats.shipMaxSpeed;

        Ui("BattleManager.MoveMode");
        Assert.Contains("Angle: 345°", Ui("BattleManager.SendAngle 345"));
        // At power 1, the distance shown is the unit's full speed.
        Assert.Contains("Distance: " + speed, Ui("BattleManager.PowerChanged 1"));
        Ui("BattleManager.Engage");
        Assert.True(Battle.waitingForAnimationToComplete);
        Settle();

        // Repeat keeps the expected heading in 0 to 360: a heading of 10 gives 355.
        Assert.Equal(Mathf.Repeat(heading - 15f, 360f), unit.transform.eulerAngles.y, 1);
        // The move may fall up to 3% short of full speed or overshoot it by 1.
        Assert.InRange(Flat(unit.transform.position - start), speed * 0.97f, speed + 1f);
        Assert.True(unit.objectHasMoved);
        Assert.Contains("Hull: " + unit.myObjectStats.objectCurrentHullHP + "/" + unit.myObjectStats.objectMaxHullHP + " - Fire\n", Shown());
    }

    [Fact]
    public void PlayersShellFliesLandsSinksTheDamagedEnemyAndEarnsItsPrestige()
    {
        QuickBattle();
        ObjectManager unit = PlayersTurn();
        ObjectManager enemy = Units(1)[0];
        // With a single hull point left, any hit sinks the enemy.
        enemy.myObjectStats.objectCurrentHullHP = 1;

        Fire(unit, enemy.gameObject);
        // A shell object exists as soon as the shot is fired, before it lands.
        Assert.NotNull(View<ShellManager>());
        Settle();

        string shown = Shown();
        Assert.Contains("Impact at", shown);
        Assert.Contains(enemy.myObjectStats.objectName + ": " + Text("damageDestroyed"), shown);
        Assert.Equal(ObjectStatusType.Destroyed, enemy.myObjectStatus);
        // Prestige is the sunk unit's value divided by the divider, in integer division: a value
        // of 45 with a divider of 10 gives 4.
        int prestige = enemy.myObjectStats.objectPrestigeValue / Globals.Instance.prestigeValueDivider;
        Assert.Equal(prestige, (int)Battle.prestigePointsEarnedByPlayer[0]);
        Assert.Contains("Prestige: US " + prestige + ", JP 0", shown);
        // A sunk unit ends up more than 30 below the surface.
        Assert.True(enemy.transform.position.y < -30f);
    }

    [Fact]
    public void ComputerPlaysItsUnitsTurnByItselfAndHandsItOn()
    {
        QuickBattle();
        ObjectManager ai = Battle.currentTurnObject.GetComponent<ObjectManager>();
        // At 300 prestige, the computer's unit moves first.
        Assert.Equal(1, (int)ai.myObjectStats.objectOwnerIndex);
        Assert.False(Battle.isLocalPlayersTurn);
        // The player's total hull is taken before the computer fires, so any loss shows that its
        // shot hit.
        int hull = Units(0).Sum(u => (int)u.myObjectStats.objectCurrentHullHP);

        // PlayersTurn runs the clock until the computer has finished its turn.
        ObjectManager next = PlayersTurn();

        string shown = Shown();
        Assert.Contains(ai.myObjectStats.objectName + " (JP) - ", shown);
        Assert.Contains("Impact at", shown);
        Assert.True(Units(0).Sum(u => (int)u.myObjectStats.objectCurrentHullHP) < hull);
        Assert.False(ai.objectAvailableThisTurn);
        // The next banner names the side, the player number and the unit.
        Assert.Contains("US - " + Text("mPlayer") + " 1 - " + next.myObjectStats.objectName, shown);
    }

    [Fact]
    public void TurnsPassByCaptainExperienceAndQuittingEndsTheBattleBackToTheMenu()
    {
        QuickBattle();
        PlayersTurn();
        // The expected next unit is worked out before EndTurn changes currentTurnObject.
        GameObject next = NextByExperience();
        Ui("BattleManager.EndTurn");
        Assert.Same(next, Battle.currentTurnObject);

        // The fast button sets a game speed of 3 and also stores it in PlayerPrefs.
        Ui("BattleManager.ChangeGameSpeed FastSpeedButton");
        Assert.Equal(3f, (float)Globals.Instance.gameSpeed);
        Assert.Equal(3f, PlayerPrefs.GetFloat("gameSpeed", 0f));

        // Quitting twice must still show the defeat message only once.
        string shown = Ui("BattleManager.QuitMission") + Ui("BattleManager.QuitMission");
        Assert.True(Battle.gameOver);
        Assert.Equal(1, Count(shown, Text("hDefeat") + "\n" + Text("mJPVictory")));

        Ui("BattleManager.ReturnToMainMenu");
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.NotNull(View<BFMainMenu>());
        Assert.Null(View<BattleManager>());
    }

    [Fact]
    public void UnitHudFollowsItsUnitThroughTheCameraAndPointsAtItFromTheEdge()
    {
        Boot();
        OpenQuickBattle(300);
        // Each side's first unit starts far out to sea, off screen.
        ContinueIntoMission(marker => marker.transform.position += new Vector3(9000f, 0f, 0f));
        Camera game = GameObject.Find("MainCamera").GetComponent<Camera>(), hud = GameObject.Find("UICamera").GetComponent<Camera>();
        // A unit's name label is shown exactly when the unit lies below the top edge of the game
        // camera's view (viewport y < 1).
        Assert.All(Battle.objectManagersInMission.ToArray(), u => Assert.Equal(game.WorldToViewportPoint(u.transform.position).y < 1f, u.myHUD.nameLabel.enabled));
        ObjectManager unit = PlayersTurn();
        Transform anchor = unit.myHUD.transform;
        Vector3 before = anchor.position;

        // A point typed with decimals: the console reads "200,100" as the number 200100.
        Ui("CameraControlManager.PanCamera 200.0,100.0");
        // The unit's point on the game camera's viewport is carried into the HUD camera's world,
        // and the anchor must sit there at depth 0.
        Vector3 projected = hud.ViewportToWorldPoint(game.WorldToViewportPoint(unit.transform.position));
        Assert.NotEqual(before, anchor.position);
        Assert.Equal(new Vector3(projected.x, projected.y, 0f), anchor.position);
        Assert.True(unit.myHUD.nameLabel.enabled);
        // While the unit is on screen, its edge arrow is hidden.
        Assert.False(unit.myHUD.targetArrowParent.activeSelf);

        // The view gone far to the left: the widgets go, and the arrow at the right edge points at the unit.
        Ui("CameraControlManager.PanCamera 5000.0,0.0");
        Assert.False(unit.myHUD.nameLabel.enabled);
        Assert.True(unit.myHUD.targetArrowParent.activeSelf);
        // An x above 0 lies in the right half of the HUD camera's space.
        Assert.True(unit.myHUD.targetArrowParent.transform.position.x > 0f);
    }

    [Fact]
    public void AimControlsFollowTheUnitWhileItsOrderIsAimed()
    {
        QuickBattle();
        ObjectManager unit = PlayersTurn();
        Transform controls = View<AimControlsHUD>().controls;
        Ui("BattleManager.MoveMode");
        // In move mode, the aim controls take the unit's transform as their target.
        Assert.Contains("target = " + unit.transform, Ui("AimControlsHUD"));
        Vector3 aimed = controls.position;
        Ui("CameraControlManager.PanCamera 200.0,100.0");
        Assert.NotEqual(aimed, controls.position);

        // The unit far off to the right: they wait at the right limit.
        Ui("CameraControlManager.PanCamera 5000.0,0.0");
        // The controls stay on the right side when the unit is out of view there.
        Assert.True(controls.position.x > 0f);

        // Cancelled, they stay where they were.
        Ui("BattleManager.CancelOrder");
        aimed = controls.position;
        Ui("CameraControlManager.PanCamera 200.0,100.0");
        // After the order is cancelled, panning no longer moves the controls.
        Assert.Equal(aimed, controls.position);
    }

    [Fact]
    public void WaterIsChosenByQualityAndGivesWayToTheOceanGrid()
    {
        Boot();
        Ui("BFMainMenu.OpenOptions");
        // The water quality is set in the options before the battle loads, which shows the quality
        // is read when the battle is set up.
        Ui("BFOptionsMenu.WaterQuality High");
        Ui("BFOptionsMenu.Close");
        OpenQuickBattle(300);
        Ui("BFLevelMenu.Continue");
        WaterManager water = View<WaterManager>();
        Assert.True(water.highResWater.activeSelf);
        Assert.False(water.lowResWater.activeSelf);

        // Showing the grid hides the high-resolution water, and hiding the grid brings it back.
        Ui("OceanGridController.ToggleGrid");
        Assert.True(View<OceanGridController>().GridShown);
        Assert.False(water.highResWater.activeSelf);
        Ui("OceanGridController.ToggleGrid");
        Assert.False(View<OceanGridController>().GridShown);
        Assert.True(water.highResWater.activeSelf);
    }

    [Fact]
    public void AShellOnTheIslandDigsACrater()
    {
        QuickBattle();
        Fire(PlayersTurn(), GameObject.Find("Island"));
        Settle();
        // The ground where the shell landed, as the shot's impact line shows it, is lowered.
        System.Text.RegularExpressions.Match impact = System.Text.RegularExpressions.Regex.Match(Shown(), @"Impact at \((-?\d+), (-?\d+)\)");
        // If no impact line was shown, the groups are empty and float.Parse throws, failing the
        // test.
        Assert.True(Terrain.activeTerrain.SampleHeight(new Vector3(float.Parse(impact.Groups[1].Value), 0f, float.Parse(impact.Groups[2].Value))) < 0f);
    }

    [Fact]
    public void DebugCommandsWorkWhileABattleLivesAndGoWithIt()
    {
        // At 400 prestige, the computer's frigate moves first.
        QuickBattle(400);
        ObjectManager unit = PlayersTurn();
        int index = unit.myObjectStats.objectIndex;
        // This is a half-power move straight ahead.
        Move(0f, 0.5f);
        Assert.True(unit.objectHasMoved);
        // ship.edit clears the unit's moved flag, so it may move again this turn.
        Assert.Contains("Edited", Enter("ship.edit " + index));
        Assert.False(unit.objectHasMoved);
        Assert.Contains("added index", Enter("ship.index"));
        // ship.index adds each unit's index to the end of its name label.
        Assert.EndsWith(" " + index, unit.myHUD.nameLabel.text);

        WaterManager water = View<WaterManager>();
        // water.toggle answers with the new state, which here turns the low-resolution water off.
        Assert.Contains("False", Enter("water.toggle"));
        Assert.False(water.lowResWater.activeSelf);
        // water.cycle brings the high-resolution water on.
        Enter("water.cycle");
        Assert.True(water.highResWater.activeSelf);

        // An enemy sunk on the player's turn counts toward the achievements.
        ObjectManager enemy = Units(1)[0];
        Assert.Contains("Sunk", Enter("ship.sink " + enemy.myObjectStats.objectIndex));
        Assert.Equal(ObjectStatusType.Destroyed, enemy.myObjectStatus);
        // The achievement name is built from the ship class: class Cruiser gives SINK_CRUISERS_10.
        // Enum.Parse throws if no such achievement exists.
        AchievementType sunk = (AchievementType)Enum.Parse(typeof(AchievementType), "SINK_" + enemy.myObjectStats.shipClass.ToString().ToUpperInvariant() + "S_10");
        Assert.Equal(1, AchievementManager.Instance.Progress(sunk));
        Assert.Contains("reset", Enter("achievements.reset"));
        Assert.Equal(0, AchievementManager.Instance.Progress(sunk));

        // The rest of the computer's fleet sunk: its team loses, and the game over is shown once.
        Assert.Contains("Sunk", Enter("fleet.sink 1"));
        Assert.All(Units(1), u => Assert.Equal(ObjectStatusType.Destroyed, u.myObjectStatus));
        // Four seconds let the game over appear, and Count checks that it is shown only once.
        Assert.Equal(1, Count(Enter("wait 4"), Text("hVictory")));
        Assert.True(Battle.gameOver);

        Ui("BattleManager.ReturnToMainMenu");
        // After returning to the menu, every debug command must be gone. The split keeps only the
        // command word for the message.
        foreach (string command in new[] { "ship.edit 0", "ship.sink 0", "fleet.sink 0", "ship.index", "achievements.reset", "water.cycle", "water.toggle" })
            Assert.Contains("Unrecognized command: " + command.Split(' ')[0], Enter(command));
    }

    // Rules: moving

    [Fact]
    public void MoveIntoAShipJustAheadIsRefusedAndTheUnitKeepsItsMove()
    {
        QuickBattle();
        ObjectManager unit = PlayersTurn();
        // The enemy lies across the bow, clear of the hull but within the 20 the order looks ahead of it.
        ObjectManager other = Units(1)[0];
        Vector3 start = unit.transform.position;
        // Half the capsule's height reaches the bow, and 15 more places the enemy there. Turning
        // it 90 degrees lays it across the unit's path.
        other.transform.position = start + unit.transform.forward * (unit.GetComponent<CapsuleCollider>().height / 2f + 15f);
        other.transform.rotation = Quaternion.Euler(0f, unit.transform.eulerAngles.y + 90f, 0f);

        Ui("BattleManager.MoveMode");
        Ui("BattleManager.PowerChanged 1");
        // Engage answers with the blocked-path message, and nothing moves.
        Assert.Contains(Text("mPathBlocked"), Ui("BattleManager.Engage"));
        Assert.Equal(start, unit.transform.position);
        Assert.False(unit.objectHasMoved);
    }

    [Fact]
    public void UnitRunningAgroundStopsThereAndTakesDamage()
    {
        QuickBattle();
        ObjectManager unit = PlayersTurn();
        Transform island = GameObject.FindWithTag("Island").transform;
        // The unit starts 700 short of the island's centre along its own heading, at sea level, so
        // a full move runs straight at the island.
        unit.transform.position = new Vector3(island.position.x, 0f, island.position.z) - unit.transform.forward * 700f;
        Vector3 start = unit.transform.position;
        int hull = unit.myObjectStats.objectCurrentHullHP;

        Move(0f, 1f);

        // The island's slope is met some 260 on, short of the full move; running aground at full
        // power costs a quarter of the unit's own hull.
        Assert.InRange(Flat(unit.transform.position - start), 200f, 350f);
        // A quarter is taken in integer division: a maximum of 90 costs 22.
        Assert.Equal(hull - unit.myObjectStats.objectMaxHullHP / 4, (int)unit.myObjectStats.objectCurrentHullHP);
        Assert.True(unit.objectHasMoved);
    }

    [Fact]
    public void UnitReversingIntoAShipDamagesBoth()
    {
        QuickBattle();
        ObjectManager unit = PlayersTurn();
        // The enemy lies across the stern, beyond the 20 the order looks behind it.
        ObjectManager other = Units(1)[0];
        // Placing the enemy 60 beyond the stern keeps the reverse order from being refused, so the
        // collision happens during the move.
        other.transform.position = unit.transform.position - unit.transform.forward * (unit.GetComponent<CapsuleCollider>().height / 2f + 60f);
        other.transform.rotation = Quaternion.Euler(0f, unit.transform.eulerAngles.y + 90f, 0f);
        int[] hulls = { unit.myObjectStats.objectCurrentHullHP, other.myObjectStats.objectCurrentHullHP };

        // Angle 0 with slider 0 is the reversing move.
        Move(0f, 0f);

        Assert.True(unit.myObjectStats.objectCurrentHullHP < hulls[0] && other.myObjectStats.objectCurrentHullHP < hulls[1]);
    }

    // Rules: firing and damage

    /// <summary>Hits (5 each, as shells landing on it) one of the unit's systems until it is destroyed, at most that many times.</summary>
    private static ComponentStats Hit(ObjectManager unit, ComponentTypes system, int times)
    {
        // First throws if the unit has no component of that system.
        ComponentManager part = unit.components.Select(c => c.GetComponent<ComponentManager>()).First(c => c.myComponentStats.componentType == system);
        // Each hit is aimed at the part's own position, so that part takes the damage. The loop
        // ends as soon as the part is destroyed.
        for (int i = 0; i < times && part.myComponentStats.componentStatus != ComponentStatus.Destroyed; i++)
            Battle.SendDamage(new DamagePackage { damageObject = unit.gameObject, damageAmount = 5, damagePosition = part.transform.position, damagedBasicType = BasicType.Objects, allowDamageMessage = true, shellType = ShellType.Shell });
        return part.myComponentStats;
    }

    [Fact]
    public void HitsOnEngineRudderAndBridgeSlowTheShipLockItsRudderAndCostItsNextTurn()
    {
        QuickBattle();
        ObjectManager unit = PlayersTurn();
        ObjectManager enemy = Units(1)[0];
        int speed = enemy.myObjectStats.shipMaxSpeed;

        // One 5-point hit leaves the engine working but halves the top speed, in integer division:
        // 25 becomes 12.
        Assert.Equal(ComponentStatus.Functional, Hit(enemy, ComponentTypes.Engine, 1).componentStatus);
        Assert.Equal(speed / 2, (int)enemy.myObjectStats.shipMaxSpeed);
        Assert.Equal(ComponentStatus.Destroyed, Hit(enemy, ComponentTypes.Rudder, 10).componentStatus);
        // A destroyed rudder sets the turning radius to 0.
        Assert.Equal(0, (int)enemy.myObjectStats.shipTurningRadius);
        Assert.Equal(ComponentStatus.Destroyed, Hit(enemy, ComponentTypes.Bridge, 10).componentStatus);
        Assert.Equal(ObjectStatusType.BridgeDisabled, enemy.myObjectStatus);

        // The round goes by: the enemy's turn is skipped once, and then it is active again.
        for (int i = 0; i < 5 && (int)Battle.currentTurnNumber == 0; i++)
        {
            PlayersTurn();
            Ui("BattleManager.EndTurn");
        }
        // Round 1 begins with the player's unit again. The enemy is Active again, but it has
        // already used up its availability for this round.
        Assert.Equal(1, (int)Battle.currentTurnNumber);
        Assert.Same(unit.gameObject, Battle.currentTurnObject);
        Assert.Equal(ObjectStatusType.Active, enemy.myObjectStatus);
        Assert.False(enemy.objectAvailableThisTurn);
    }

    [Fact]
    public void ShellOnTheIslandLeavesACraterSizedByItsDamage()
    {
        QuickBattle();
        ObjectManager unit = PlayersTurn();
        TerrainDeformer island = View<TerrainDeformer>();
        Assert.Equal(0f, island.craterSize);

        Fire(unit, island.gameObject);
        Settle();

        // A hit below 20 is taken down by 5 (a deck gun's 15 makes 10), and a crater is 7 wide a point.
        TurretManager turret = unit.myTurrets.Single(t => t.shotsLeft < t.myTurretStats.turretShotsPerTurn);
        // Damage less 5, at least 1, times 7, capped at 200. Damage 3 gives 1 × 7 = 7, and damage
        // 40 gives 35 × 7 = 245, cut to 200.
        Assert.Equal(Mathf.Min(200f, Mathf.Max(1f, (int)turret.myTurretStats.turretDamage - 5f) * 7f), island.craterSize);
    }

    // Rules: the computer

    [Fact]
    public void ComputerOutOfReachMovesTowardTheEnemyThenHandsOn()
    {
        QuickBattle(400);
        ObjectManager ai = Battle.currentTurnObject.GetComponent<ObjectManager>();
        // Pulling the computer's frigate back 2000 along its heading puts the nearest player unit
        // more than 4000 away.
        ai.transform.position -= ai.transform.forward * 2000f;
        Func<float> nearest = () => Units(0).Min(u => Flat(u.transform.position - ai.transform.position));
        float before = nearest();
        Assert.True(before > 4000f);
        // With no flights, the only way it can close in is a move.
        Assert.Empty(ai.myFlights);

        PlayersTurn();
        Assert.True(ai.objectHasMoved);
        // It closes by at least a fifth of its top speed and no more than its top speed plus 1.
        Assert.InRange(before - nearest(), ai.myObjectStats.shipMaxSpeed * 0.2f, ai.myObjectStats.shipMaxSpeed + 1f);
    }

    // The faults issue 4 names

    [Fact]
    public void TurnLimitEndsTheBattleOnPrestigeOnceAndALaterQuitDoesNotEndItAgain()
    {
        QuickBattle(400);
        // The battle is limited to one round.
        Ui("Globals.battleTurnLimit 1");
        PlayersTurn();
        ObjectManager enemy = Units(1)[0];
        Enter("ship.sink " + enemy.myObjectStats.objectIndex);
        string shown = string.Empty;
        for (int i = 0; i < 6 && !Battle.gameOver; i++)
        {
            // && binds tighter than ||, so the wait ends on game over or on a player's turn that
            // is fully ready.
            Until(() => Battle.gameOver || Battle.isLocalPlayersTurn && !Battle.waitingForTurnToStart && !Battle.waitingForAnimationToComplete);
            shown += Shown() + (Battle.gameOver ? string.Empty : Ui("BattleManager.EndTurn"));
        }
        shown += Shown();

        // Only the player earned prestige (a tenth of the sunk unit's): the player's team wins at the limit.
        Assert.True(Battle.gameOver);
        Assert.Equal(1, (int)Battle.currentTurnNumber);
        Assert.Equal(enemy.myObjectStats.objectPrestigeValue / Globals.Instance.prestigeValueDivider, (int)Battle.prestigePointsEarnedByPlayer[0]);
        Assert.Equal(1, Count(shown, Text("hVictory") + "\n" + Text("mUSVictory")));

        // After the battle has ended, a quit and four more seconds show neither message.
        shown = Ui("BattleManager.QuitMission") + Enter("wait 4");
        Assert.DoesNotContain(Text("hVictory"), shown);
        Assert.DoesNotContain(Text("hDefeat"), shown);
    }

    [Fact]
    public void RetreatingPastTheMapEdgeEndsTheUnitsTurnOnceAndTheNextUnitKeepsIt()
    {
        QuickBattle();
        ObjectManager unit = PlayersTurn();
        GameObject next = NextByExperience();
        // Near the map's edge (4000), heading out: the first move past it warns, the next one leaves.
        unit.transform.position = unit.transform.forward * 3900f;

        // The position is the heading direction scaled to 3900, measured from the world origin.
        Move(0f, 1f);
        Assert.Contains(Text("mMapEdge"), Shown());
        // ship.edit gives the unit back its move, so it can order the second one in the same turn.
        Assert.Contains("Edited", Enter("ship.edit " + unit.myObjectStats.objectIndex));
        Move(0f, 1f);

        Assert.Contains(Text("mYourShipLeftBattle"), Shown());
        Assert.Equal(ObjectStatusType.LeftBattle, unit.myObjectStatus);
        Assert.False(unit.gameObject.activeSelf);
        Assert.Same(next, Battle.currentTurnObject);
        // Still round 0: leaving the battle handed the turn on without ending the round.
        Assert.Equal(0, (int)Battle.currentTurnNumber);
        Assert.True(next.GetComponent<ObjectManager>().objectAvailableThisTurn);
    }

    [Fact]
    public void MissionShipSetToChaseKeepsChaseOnceItStarts()
    {
        Boot();
        OpenQuickBattle(300);
        ContinueIntoMission(marker =>
        {
            // The computer's fleet is the mission's own: a destroyer sent to the island.
            Globals.Instance.currentMission.usePositionMarkerShipsForPlayer[1] = true;
            marker.custom = true;
            marker.shipClass = ShipClassType.Destroyer;
            marker.playerIndex = 1;
            marker.objectStats = StatsManager.Instance.CreateShipStats(ShipClassType.Destroyer, true, FactionType.JP);
            marker.objectStats.objectOwnerIndex = 1;
            marker.objectStats.aiMissionTargetPositionName = "Island";
        });

        ShipManager ship = Assert.IsType<ShipManager>(Units(1).Single());
        Assert.NotNull(ship.mySelectionPackage.availableModes);   // its Start has run
        Assert.Equal(AIMoveType.Chase, ship.myAIMoveMode);
        Assert.Equal("Island", ship.myAIChaseTarget.name);
    }

    /// <summary>A quick battle whose player's fleet is the mission's own: a tank (a marker's tank is a Sherman, whatever class it names).</summary>
    private TankManager TankBattle()
    {
        Boot();
        OpenQuickBattle(300);
        ContinueIntoMission(marker =>
        {
            Globals.Instance.currentMission.usePositionMarkerShipsForPlayer[0] = true;
            marker.objectType = ObjectType.Tank;
            marker.shipClass = ShipClassType.Frigate;
            marker.playerIndex = 0;
            // A ground force marker for tanks places no second one.
            GameObject.FindWithTag("GroundForceMarker").GetComponent<ObjectPositionMarker>().objectType = ObjectType.Tank;
        });
        // IsType throws unless the player's first unit to act is a TankManager.
        return Assert.IsType<TankManager>(PlayersTurn());
    }

    [Fact]
    public void TankKeepsTheTerrainsHeightWhenItMoves()
    {
        TankManager tank = TankBattle();
        Assert.Same(tank, Assert.Single(Units(0)));
        // The map's terrain lies at the sea floor, below 0.
        float ground = Terrain.activeTerrain.transform.position.y + Terrain.activeTerrain.SampleHeight(tank.transform.position);
        Assert.True(ground < 0f);
        Assert.Equal(ground, tank.transform.position.y);
        Vector3 start = tank.transform.position;

        Move(0f, 1f);

        Assert.InRange(Flat(tank.transform.position - start), tank.myObjectStats.shipMaxSpeed * 0.97f, tank.myObjectStats.shipMaxSpeed + 1f);
        // After the move, the tank's height matches the ground to 3 decimals.
        Assert.Equal(ground, tank.transform.position.y, 3);
    }

    [Fact]
    public void TankReversingIntoAShipDamagesIt()
    {
        TankManager tank = TankBattle();
        ObjectManager other = Units(1)[0];
        // The ship is placed 40 beyond the tank's rear, across its path.
        other.transform.position = tank.transform.position - tank.transform.forward * (tank.GetComponent<CapsuleCollider>().height / 2f + 40f);
        other.transform.rotation = Quaternion.Euler(0f, tank.transform.eulerAngles.y + 90f, 0f);
        int hull = other.myObjectStats.objectCurrentHullHP;

        Move(0f, 0f);

        Assert.True(other.myObjectStats.objectCurrentHullHP < hull);
    }

    [Fact]
    public void MissionWithoutMarkerShipFlagsIsSetUpFromTheFleets()
    {
        Boot();
        OpenQuickBattle(300);
        ContinueIntoMission(marker => Globals.Instance.currentMission.usePositionMarkerShipsForPlayer = null);
        // With the flags gone, the fleets bought with the prestige are used: two units for the
        // player and one for the computer.
        Assert.Equal(new[] { 2, 1 }, new[] { Units(0).Length, Units(1).Length });
    }
}
