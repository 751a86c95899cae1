using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the computer's units. When an AI unit is selected for its turn, it waits for the turn to
/// start and then acts through the BattleManager members a player's buttons use: it fires the
/// turret that reaches a visible enemy (fog of war: only what its team sees), else sends a flight
/// on an air strike, else moves toward the enemy (or its chase target, or the map's centre) and
/// fires after the move if a turret then reaches. EndMove, EndShot and EndFlight end its turn.
/// Aim errors come from Globals.difficultyAimModifiers (degrees, distance) for the difficulty and
/// shrink with each miss in a row (numberOfAIShotsMissed, which a hit resets); a unit that has hit
/// a ship (zeroedIn, zeroedInTargetShip) aims at it without error until it misses.
/// </summary>
public class AIControlManager : MonoBehaviour
{
    private const float ThinkTime = 1f;
    private const float StallTime = 10f;
    private const float TurnTimeLimit = 90f;

    public static AIControlManager Instance;
    public bool zeroedIn;
    public int numberOfAIShotsMissed;

    private ObjectManager unit;
    private int unitTurn;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private static BattleManager Battle
    {
        get { return Singleton<BattleManager>.Instance; }
    }

    /// <summary>True while it is still this unit's turn, given to the AI.</summary>
    private bool Playing(ObjectManager manager)
    {
        return manager != null && manager == unit && !Battle.gameOver && !Battle.isLocalPlayersTurn
            && Battle.currentTurnObject == manager.gameObject && (int)Battle.currentTurnNumber == unitTurn;
    }

    public void ShipSelected(ObjectSelectionPackage package)
    {
        ObjectManager manager = package.selectedObjectManager;
        if (manager == null || Battle.gameOver || Battle.isLocalPlayersTurn || Battle.currentTurnObject != package.selectedObject)
            return;
        // Selecting the unit again in its own turn does not start a second turn.
        if (manager == unit && (int)Battle.currentTurnNumber == unitTurn)
            return;
        unit = manager;
        unitTurn = (int)Battle.currentTurnNumber;
        StartCoroutine(PlayTurn(manager));
    }

    private IEnumerator PlayTurn(ObjectManager manager)
    {
        for (float waited = 0f; Playing(manager) && (Battle.waitingForTurnToStart || Battle.waitingForAnimationToComplete) && waited < StallTime; waited += Time.deltaTime)
            yield return null;
        yield return new WaitForSeconds(ThinkTime);
        if (!Playing(manager))
            yield break;
        if (Battle.currentSelectedObject != manager.gameObject)
            manager.gameObject.SendMessage("ObjectSelected", true, SendMessageOptions.DontRequireReceiver);
        try
        {
            if (!(ChaseFirst(manager) && Move(manager)) && !Fire(manager) && !LaunchAirstrike(manager) && !Move(manager))
                Battle.EndTurn();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        // Ends a turn that no move, shot or flight ends (an order refused, an animation lost).
        float idle = 0f, total = 0f;
        while (Playing(manager))
        {
            yield return null;
            total += Time.deltaTime;
            idle = Battle.waitingForAnimationToComplete ? 0f : idle + Time.deltaTime;
            if (Playing(manager) && (idle > StallTime || total > TurnTimeLimit))
            {
                Debug.LogWarning("AI turn of " + manager.myObjectStats.objectName + " ended: no order finished it");
                Battle.EndTurn();
            }
        }
    }

    private IEnumerator EndTurnAfter(ObjectManager manager, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (Playing(manager))
            Battle.EndTurn();
    }

    /// <summary>The unit has moved (or could not): it fires if a turret now reaches, else its turn ends.</summary>
    public IEnumerator EndMove()
    {
        ObjectManager manager = unit;
        yield return new WaitForSeconds(0.5f);
        if (!Playing(manager))
            yield break;
        bool fired = false;
        try
        {
            fired = Fire(manager);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        if (!fired)
            Battle.EndTurn();
    }

    public void EndShot()
    {
        // The shot counted as a miss unless a hit reset the count.
        if (numberOfAIShotsMissed > 0)
            zeroedIn = false;
        StartCoroutine(EndTurnAfter(unit, 0.5f));
    }

    public void EndFlight()
    {
        StartCoroutine(EndTurnAfter(unit, 0.5f));
    }

    // What the unit sees and where things are

    private static int Team(ObjectManager manager)
    {
        return SingletonPersistent<Globals>.Instance.playerList[(int)manager.myObjectStats.objectOwnerIndex].playerTeam;
    }

    private static bool InBattle(ObjectManager manager)
    {
        return manager != null && manager.gameObject.activeInHierarchy && manager.myObjectStatus != ObjectStatusType.Destroyed && manager.myObjectStatus != ObjectStatusType.LeftBattle;
    }

    private static float Flat(Vector3 offset)
    {
        return new Vector2(offset.x, offset.z).magnitude;
    }

    private static float Yaw(Vector3 offset)
    {
        return Mathf.Atan2(offset.x, offset.z) * Mathf.Rad2Deg;
    }

    /// <summary>The turn from one heading to another, -180 to 180 degrees.</summary>
    private static float Turn(float from, float to)
    {
        return Mathf.Repeat(to - from + 180f, 360f) - 180f;
    }

    /// <summary>
    /// The enemies the unit's team sees, the one it is zeroed in on first, then its mission targets,
    /// then the nearest.
    /// </summary>
    private List<ObjectManager> VisibleEnemies(ObjectManager manager)
    {
        int team = Team(manager);
        return Battle.objectManagersInMission.ToArray()
            .Where(e => InBattle(e) && Team(e) != team && (!e.hasFOWRenderers || e.myFOWRenderers.isVisible))
            .OrderBy(e => zeroedIn && manager.zeroedInTargetShip == e.gameObject ? 0 : manager.aiMissionTargets != null && manager.aiMissionTargets.Contains(e) ? 1 : 2)
            .ThenBy(e => Flat(e.transform.position - manager.transform.position))
            .ToList();
    }

    // Fire

    private static bool CanHit(ObjectManager manager, TurretManager turret, ObjectManager target)
    {
        TurretStats stats = turret.myTurretStats;
        if (stats == null || turret.turretHasFired || stats.componentStatus != ComponentStatus.Functional || stats.turretIsAutomatic || stats.turretClass == TurretClassType.AA)
            return false;
        if (manager.submergedStatus == SubmergedStatusType.Periscope && stats.turretClass != TurretClassType.Torpedo && stats.turretClass != TurretClassType.TorpedoTube)
            return false;
        // Depth charges only reach a diving target, which nothing else reaches.
        if ((target.submergedStatus == SubmergedStatusType.Submerged) != (stats.shellType == ShellType.DepthCharge) && target.submergedStatus != SubmergedStatusType.Periscope)
            return false;
        if (target.myObjectStats.objectType != ObjectType.Ship && !stats.turretCanTargetGroundForces)
            return false;
        float power = AimDistance(turret, target.transform.position) / (stats.turretRange * SingletonPersistent<Globals>.Instance.distanceMultiplier);
        return power > 0f && power <= 1f && turret.IsTargetWithinAngle(AimAngle(manager, turret, target.transform.position)) && turret.IsTargetInLOS(target.transform);
    }

    /// <summary>The turret's angle to the point, from the unit's heading (0 to 360), as the turret takes it.</summary>
    private static float AimAngle(ObjectManager manager, TurretManager turret, Vector3 point)
    {
        return Mathf.Repeat(Yaw(point - turret.transform.position) - manager.transform.eulerAngles.y, 360f);
    }

    /// <summary>How far the shells fly to the point: they leave from the barrel's end.</summary>
    private static float AimDistance(TurretManager turret, Vector3 point)
    {
        return Flat(point - turret.transform.position) - turret.barrelLength;
    }

    private bool Fire(ObjectManager manager)
    {
        if (manager.objectHasFiredAllTurrets || manager.submergedStatus == SubmergedStatusType.Submerged || manager.myTurrets == null)
            return false;
        foreach (ObjectManager target in VisibleEnemies(manager))
        {
            TurretManager turret = manager.myTurrets.Where(t => CanHit(manager, t, target)).OrderByDescending(t => (int)t.myTurretStats.turretDamage).FirstOrDefault();
            if (turret != null)
                return FireAt(manager, turret, target);
        }
        return false;
    }

    private bool FireAt(ObjectManager manager, TurretManager turret, ObjectManager target)
    {
        Globals globals = SingletonPersistent<Globals>.Instance;
        TurretStats stats = turret.myTurretStats;
        int difficulty = (int)globals.difficulty;
        float error = zeroedIn && manager.zeroedInTargetShip == target.gameObject ? 0f : 1f / (1 + numberOfAIShotsMissed);
        float angle = Mathf.Repeat(AimAngle(manager, turret, target.transform.position) + UnityEngine.Random.Range(-1f, 1f) * globals.difficultyAimModifiers[difficulty, 0] * error, 360f);
        float distance = AimDistance(turret, target.transform.position) + UnityEngine.Random.Range(-1f, 1f) * globals.difficultyAimModifiers[difficulty, 1] * error;
        float power = Mathf.Clamp(distance / (stats.turretRange * globals.distanceMultiplier), 0.01f, 1f);
        // A salvo when another salvo turret reaches the target too.
        bool salvo = stats.turretCanSalvo && manager.myTurrets.Count(t => t.myTurretStats != null && t.myTurretStats.turretCanSalvo && CanHit(manager, t, target)) > 1;

        Debug.Log("AI: " + manager.myObjectStats.objectName + " fires " + stats.turretClass + " at " + target.myObjectStats.objectName + (salvo ? " (salvo)" : string.Empty));
        Battle.FireMode();
        Battle.TurretSelected(Array.IndexOf(manager.myTurrets, turret));
        if (Battle.currentSelectedTurret == null)
            return false;
        if (salvo != (bool)Battle.currentOrderPackage.salvoFire)
            Battle.SalvoMode();
        Battle.SendAngle(angle);
        Battle.PowerChanged(power);
        // Counted as a miss until a hit resets it.
        numberOfAIShotsMissed++;
        Battle.Engage();
        if (Battle.waitingForAnimationToComplete)
            return true;
        numberOfAIShotsMissed--;
        Battle.currentOrderPackage.salvoFire = false;
        return false;
    }

    // Air strike

    private bool LaunchAirstrike(ObjectManager manager)
    {
        if (manager.myFlights == null || manager.objectFlightsLaunched >= manager.myObjectStats.objectFlightsPerTurnLimit || manager.submergedStatus == SubmergedStatusType.Submerged
            || (manager.flightDeckComponent != null && manager.flightDeckComponent.myComponentStats.componentStatus != ComponentStatus.Functional))
            return false;
        int flight = Array.FindIndex(manager.myFlights, f => f.myFlightStatus == FlightStatus.Ready && f.turnsUntilAvailable <= 0 && f.myFlightStats != null && f.myFlightStats.componentStatus == ComponentStatus.Functional);
        ObjectManager target = VisibleEnemies(manager).FirstOrDefault();
        if (flight < 0 || target == null)
            return false;
        Vector3 position = new Vector3(target.transform.position.x, 0f, target.transform.position.z);
        Debug.Log("AI: " + manager.myObjectStats.objectName + " sends an air strike at " + target.myObjectStats.objectName);
        Battle.FlightSelected(flight);
        Battle.AirStrikeSelected();
        Battle.TargetSet(position);
        Battle.SendAngle(Mathf.Repeat(Yaw(position - manager.transform.position), 360f));
        Battle.Engage();
        return Battle.waitingForAnimationToComplete;
    }

    // Move

    private static AIMoveType MoveMode(ObjectManager manager, out Transform chaseTarget)
    {
        ShipManager ship = manager as ShipManager;
        TankManager tank = manager as TankManager;
        chaseTarget = ship != null ? ship.myAIChaseTarget : tank != null ? tank.myAIChaseTarget : null;
        return ship != null ? ship.myAIMoveMode : tank != null ? tank.myAIMoveMode : AIMoveType.None;
    }

    /// <summary>A unit chasing a destination moves before it fires, until it gets there.</summary>
    private static bool ChaseFirst(ObjectManager manager)
    {
        Transform chaseTarget;
        return MoveMode(manager, out chaseTarget) == AIMoveType.Chase && chaseTarget != null && Flat(chaseTarget.position - manager.transform.position) > 100f;
    }

    private bool Move(ObjectManager manager)
    {
        if (!(manager is ShipManager || manager is TankManager) || manager.objectHasMoved || !manager.mySelectionPackage.availableModes.Contains(ObjectModeType.Move))
            return false;
        float maxSpeed = manager.myObjectStats.shipMaxSpeed;
        if (maxSpeed <= 0f)
            return false;

        // Where to: the chase destination, the enemy in sight, or the map's centre. An enemy within a
        // gun's range but outside its arc is turned to (a short move) until the gun bears.
        Transform chaseTarget;
        ObjectManager enemy = VisibleEnemies(manager).FirstOrDefault();
        Vector3 position = manager.transform.position;
        float heading = manager.transform.eulerAngles.y;
        float multiplier = SingletonPersistent<Globals>.Instance.distanceMultiplier;
        float wantedHeading = Yaw(-position);
        string goal = "the centre";
        float wanted = Flat(position);
        if (MoveMode(manager, out chaseTarget) == AIMoveType.Chase && chaseTarget != null)
        {
            wantedHeading = Yaw(chaseTarget.position - position);
            goal = chaseTarget.name;
            wanted = Flat(chaseTarget.position - position);
        }
        else if (enemy != null)
        {
            float bearing = Yaw(enemy.transform.position - position);
            float distance = Flat(enemy.transform.position - position);
            TurretManager[] guns = manager.myTurrets.Where(t => t.myTurretStats != null && !t.myTurretStats.turretIsAutomatic && t.myTurretStats.turretClass != TurretClassType.AA && t.myTurretStats.componentStatus == ComponentStatus.Functional).ToArray();
            TurretManager inRange = guns.Where(t => t.myTurretStats.turretRange * multiplier >= distance).OrderByDescending(t => (int)t.myTurretStats.turretDamage).FirstOrDefault();
            goal = enemy.myObjectStats.objectName;
            wantedHeading = bearing;
            if (inRange != null)
            {
                // The gun's mount (fore 0, starboard 90, aft 180, port 270; centerline either beam) toward the enemy.
                int mount = (int)inRange.myTurretStats.turretOrientation % 360;
                if (inRange.myTurretStats.turretOrientation == TurretOrientationType.Centerline)
                    mount = Mathf.Abs(Turn(heading, bearing - 90f)) < Mathf.Abs(Turn(heading, bearing - 270f)) ? 90 : 270;
                wantedHeading = bearing - mount;
                wanted = maxSpeed * 0.25f;
            }
            else
            {
                // Into the reach of its longest gun, with some to spare.
                wanted = distance - guns.Select(t => (float)t.myTurretStats.turretRange).DefaultIfEmpty(0f).Max() * 0.7f;
            }
        }
        if (wanted < maxSpeed * 0.25f)
            wanted = maxSpeed * 0.25f;

        // The turn is limited to half the turning radius either way; a move that would end near the
        // map's edge (where a computer's unit leaves the battle) heads for the centre instead, and
        // shorter if need be.
        float half = manager.myObjectStats.shipTurningRadius / 2f;
        float turn = Mathf.Clamp(Turn(heading, wantedHeading), -half, half);
        float power = Mathf.Clamp(wanted / maxSpeed, 0f, 1f);
        if (!InsideMap(position, heading + turn, power * maxSpeed * multiplier))
        {
            turn = Mathf.Clamp(Turn(heading, Yaw(-position)), -half, half);
            foreach (float shorter in new[] { 1f, 0.75f, 0.5f, 0.25f, 0.1f })
            {
                power = shorter;
                if (InsideMap(position, heading + turn, power * maxSpeed * multiplier))
                    break;
            }
        }

        Debug.Log("AI: " + manager.myObjectStats.objectName + " moves " + Mathf.RoundToInt(power * maxSpeed) + " toward " + goal);
        Battle.MoveMode();
        Battle.SendAngle(Mathf.Repeat(turn, 360f));
        // The move slider: its lowest quarter is reverse, the rest forward power 0 to 1.
        Battle.PowerChanged(0.25f + 0.75f * Mathf.Max(power, 0.05f));
        Battle.Engage();
        return true;
    }

    private static bool InsideMap(Vector3 position, float heading, float distance)
    {
        CameraControlManager map = CameraControlManager.Instance;
        Vector3 end = position + Quaternion.Euler(0f, heading, 0f) * Vector3.forward * distance;
        return map == null || (Mathf.Abs(end.x) < map.gameMapXLimit * 0.9f && Mathf.Abs(end.z) < map.gameMapZLimit * 0.9f);
    }
}
