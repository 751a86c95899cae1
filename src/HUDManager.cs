/*
 * Turns battle events into text and state on screen. Awake builds one hidden label per entry in
 * Names, and every public method then shows, hides or rewrites those labels through Say. Most
 * methods are driven from outside by the BattleManager flow (select a unit, pick a turret or
 * flight, aim, engage or cancel). Later calls depend on state left by earlier ones: the
 * SelectedObject label's visibility, shownDistance, the orderList pairs and the component lines.
 */
using System.Collections.Generic;
using System.Linq;
using Mvvm;
using UnityEngine;

/// <summary>
/// The battle's screen. Every window, button and readout is an NGUI label made in Awake as a child
/// of this object and named after it ("MessageWindow", "NextTurnWindow", "TurretButtons", ...); the
/// screen prints a label's text when it changes while shown, and a window shown again prints again.
/// What has no text (selection highlight, power bar, impact markers, map border) is kept as state in
/// the properties below.
/// </summary>
public class HUDManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only when it still points to this object, so a newer
    /// screen is not unset by an older one being destroyed.
    /// </summary>
    public static HUDManager Instance;
    public bool objectOrderListMinimized;
    /// <summary>
    /// Used by AnchorAimControls to follow the selected unit and by EngageOrder to turn the aim
    /// controls off; it must be assigned before either runs.
    /// </summary>
    public AimControlsHUD aimControls;

    public bool SelectionHighlightShown { get; private set; }
    public Color SelectionHighlightColor { get; private set; }
    public Vector3 SelectionHighlightPosition { get; private set; }
    public float PowerBar { get; private set; }
    public bool PowerBarHighlighted { get; private set; }
    /// <summary>
    /// Each AddImpactLocation adds one entry, and nothing in this class removes them.
    /// </summary>
    public List<Vector3> ImpactLocations { get; } = new List<Vector3>();
    public Rect MapBorder { get; private set; }
    public bool MultiplayerTimerShown { get; private set; }
    public bool OptionsWindowShown { get; private set; }

    /// <summary>
    /// Each name becomes one child label in Awake and is the key Say looks up; a name missing here
    /// makes the dictionary lookup throw.
    /// </summary>
    private static readonly string[] Names =
    {
        "NextTurnWindow", "MessageWindow", "DisconnectWindow", "GameOverWindow", "OptionsWindow",
        "SelectedObject", "DetailStats", "ComponentStats", "LastShot", "TurretButtons", "FlightButtons",
        "OrderControls", "Angle", "Power", "Rangefinder", "SalvoButton", "DepthButton", "DamageText", "ImpactLocation",
        "Prestige", "ObjectOrderList", "PowerupButton", "PowerupCards", "PowerupWindow", "PowerupControls",
        "MultiplayerTimer", "EndTurnButton"
    };
    /// <summary>
    /// The labels hidden together when an order is engaged or cancelled, or when the selection is
    /// cleared.
    /// </summary>
    private static readonly string[] OrderControls = { "OrderControls", "Angle", "Power", "Rangefinder", "SalvoButton", "TurretButtons", "FlightButtons", "PowerupControls", "PowerupCards" };

    private readonly Dictionary<string, UILabel> labels = new Dictionary<string, UILabel>();
    /// <summary>
    /// Pairs each listed unit with its line, so UpdateObjectOrderList can rewrite the lines in
    /// place without rebuilding the order.
    /// </summary>
    private readonly List<KeyValuePair<ObjectManager, UILabel>> orderList = new List<KeyValuePair<ObjectManager, UILabel>>();
    // The distance the selected unit was last given (the turret's range caps it), the one it will travel.
    private float shownDistance;

    private void Awake()
    {
        Instance = this;
        // All labels start hidden; only Prestige is shown at once, and the others wait for their
        // own Show or Say calls.
        foreach (string name in Names)
        {
            labels[name] = AddLabel(transform, name);
            labels[name].gameObject.SetActive(false);
        }
        labels["Prestige"].gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void Update()
    {
        // The label keeps its last text while the timer is hidden or while the turn has not
        // started yet.
        if (!MultiplayerTimerShown || Singleton<BattleManager>.Instance.waitingForTurnToStart)
            return;
        // Tens of seconds, then each of the last ten.
        float left = Mathf.Max(0f, (float)SingletonPersistent<Globals>.Instance.multiplayerTimerLimit - Singleton<BattleManager>.Instance.multiplayerTimer);
        labels["MultiplayerTimer"].text = "Time left: " + (left > 10f ? System.Math.Ceiling(left / 10f) * 10 : System.Math.Ceiling(left));
    }

    /// <summary>Shows (the text, printed again even when unchanged) or hides a label.</summary>
    private void Say(string name, bool show, string text = null)
    {
        // Throws for a name that is not in Names, because labels is a plain Dictionary.
        UILabel label = labels[name];
        label.gameObject.SetActive(show);
        // With no text the label only changes visibility and keeps what it last held;
        // ShowMultiplayerTimer and the list labels rely on this.
        if (show && text != null)
        {
            // Clearing first makes the following assignment a real change even when the text
            // repeats, so the same message prints again.
            label.text = string.Empty;
            label.text = text;
        }
    }

    private static UILabel AddLabel(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.layer = parent.gameObject.layer;
        return go.AddComponent<UILabel>();
    }

    private UILabel AddLine(string list, string text, Color color)
    {
        // Lines are children of the list's label, so ClearLines finds them through that label's
        // transform.
        UILabel line = AddLabel(labels[list].transform, list + "Line");
        line.color = color;
        line.text = text;
        return line;
    }

    private void ClearLines(string list)
    {
        // ToList takes a snapshot first, because destroying children while walking the transform
        // would change the collection being walked.
        foreach (Transform line in labels[list].transform.Cast<Transform>().ToList())
        {
            // Unity's Destroy takes effect at the end of the frame, so the line is also
            // deactivated to hide it at once.
            line.gameObject.SetActive(false);
            Destroy(line.gameObject);
        }
    }

    private static string Get(string key)
    {
        return LocalizationService.Instance.Get(key);
    }

    private static bool LocalTurn
    {
        get { return Singleton<BattleManager>.Instance.isLocalPlayersTurn; }
    }

    private static PlayerStats Owner(ObjectManager manager)
    {
        // The owner index must be a valid position in playerList.
        return SingletonPersistent<Globals>.Instance.playerList[manager.myObjectStats.objectOwnerIndex];
    }

    /// <summary>Name, owner, class and hull, e.g. "Yamato (JP) - Battleship - Hull: 300/400".</summary>
    private static string Describe(ObjectManager manager)
    {
        ObjectStats stats = manager.myObjectStats;
        // Ships are looked up by class key, for example "ship" plus the class; everything else by
        // "ground" plus the object type.
        string kind = stats.objectType == ObjectType.Ship ? Get("ship" + stats.shipClass) : Get("ground" + stats.objectType);
        string state = manager.myObjectStatus == ObjectStatusType.Destroyed ? Get("damageDestroyed")
            : manager.myObjectStatus == ObjectStatusType.LeftBattle ? Get("mPlayerLeftBattle")
            : Get("statsHP") + " " + Mathf.Max(0, stats.objectCurrentHullHP) + "/" + stats.objectMaxHullHP;
        return stats.objectName + " (" + Owner(manager).playerName + ") - " + kind + " - " + state;
    }

    private static string Angle(float angle)
    {
        return "Angle: " + Mathf.RoundToInt(angle) + "°";
    }

    private static string Distance(float distance)
    {
        return "Distance: " + Mathf.RoundToInt(distance);
    }

    private static string Point(Vector3 position)
    {
        // Only x and z are printed, because the map is read as a plane; for example (12.6, 3,
        // -4.4) prints "(13, -4)".
        return "(" + Mathf.RoundToInt(position.x) + ", " + Mathf.RoundToInt(position.z) + ")";
    }

    private void ShowAim(string order)
    {
        OrderPackage current = Singleton<BattleManager>.Instance.currentOrderPackage;
        // Picking an order replaces the turret and flight lists with the aim readouts.
        Say("TurretButtons", false);
        Say("FlightButtons", false);
        // The aim readouts appear only on the local player's turn; on other turns they are hidden.
        Say("OrderControls", LocalTurn, order);
        Say("Angle", LocalTurn, Angle(current.angle));
        Say("Power", LocalTurn, Distance(shownDistance));
        string landing = Landing(current.angle, shownDistance);
        // Landing returns null unless a turret is firing and the unit has the advanced
        // rangefinder, which keeps the readout hidden.
        Say("Rangefinder", LocalTurn && landing != null, landing);
        AnchorAimControls();
    }

    /// <summary>The aim controls follow the selected unit while its order is aimed at this screen.</summary>
    private void AnchorAimControls()
    {
        aimControls.target = Singleton<BattleManager>.Instance.currentSelectedObject.transform;
        // The aim controls stay attached to the unit but are enabled only on the local turn.
        aimControls.ChangeEnabled(LocalTurn);
    }

    /// <summary>
    /// The advanced rangefinder's reading while a turret of its unit is aimed: where the shells will
    /// land, at the aimed angle (from the unit's heading) and distance from the unit.
    /// </summary>
    private static string Landing(float angle, float distance)
    {
        BattleManager battle = Singleton<BattleManager>.Instance;
        // Only Fire orders have a turret to measure from; Move orders get no rangefinder reading.
        GameObject turret = battle.currentOrderPackage.orderMode == ObjectModeType.Fire ? battle.currentSelectedTurret : null;
        if (turret == null || !battle.currentObjectHasAdvancedRangefinder)
            return null;
        // The unit is the turret's root transform, so the turret must sit under the unit in the
        // hierarchy.
        Transform unit = turret.transform.root;
        // Example: a unit at (0,0,0) with heading 0, angle 90 and distance 100 gives forward
        // turned 90° about y, which is (1,0,0)*100, so the reading is "Lands at (100, 0)".
        return "Lands at " + Point(unit.position + Quaternion.Euler(0f, unit.eulerAngles.y + angle, 0f) * Vector3.forward * distance);
    }

    // Turn and messages

    public void NextTurnWindow(bool show, string text, FactionType faction)
    {
        Say("NextTurnWindow", show, faction + " - " + text);
    }

    public void HideNextTurnWindow()
    {
        Say("NextTurnWindow", false);
    }

    public void ShowMessageWindow(bool show, string key)
    {
        Say("MessageWindow", show, Get(key));
    }

    public void ShowMessageWindowText(bool show, string text)
    {
        Say("MessageWindow", show, text);
    }

    public void ShowDisconnectWindow(bool show, string titleKey, string messageKey)
    {
        Say("DisconnectWindow", show, Get(titleKey) + "\n" + Get(messageKey));
    }

    public void ShowEndTurnButton(bool show)
    {
        Say("EndTurnButton", show, "End turn");
    }

    public void ShowMultiplayerTimer(bool show)
    {
        MultiplayerTimerShown = show;
        // No text is given here; Update fills the label in every frame while the flag is set.
        Say("MultiplayerTimer", show);
    }

    public void ToggleOptionsWindow()
    {
        // Each call flips visibility, so calls must come in pairs to open and then close the
        // window.
        OptionsWindowShown = !OptionsWindowShown;
        Say("OptionsWindow", OptionsWindowShown, "Options - game speed " + (float)SingletonPersistent<Globals>.Instance.gameSpeed + "x");
    }

    /// <summary>
    /// The winner's side: victory or defeat for the player at this screen (a human on the winning
    /// team), with the winning faction's line; team -1 is a draw.
    /// </summary>
    public void GameOver(int winningTeam)
    {
        // Everything is hidden except prestige, the order list and the last damage line, which
        // stay visible under the result.
        foreach (string name in Names.Where(n => n != "Prestige" && n != "ObjectOrderList" && n != "DamageText"))
            Say(name, false);
        List<PlayerStats> winners = SingletonPersistent<Globals>.Instance.playerList.Where(p => p.playerInMission && p.playerTeam == winningTeam).ToList();
        string text = "Draw";
        // A draw shows only when no player in the mission is on winningTeam. Victory shows when
        // any winner is a human Player, and the faction line comes from the first winner in
        // playerList order.
        if (winners.Count > 0)
            text = Get(winners.Any(p => p.playerType == OwnerType.Player) ? "hVictory" : "hDefeat") + "\n" + Get("m" + winners[0].playerFaction + "Victory");
        Say("GameOverWindow", true, text);
    }

    // The selected unit

    public void ObjectSelected(ObjectSelectionPackage package)
    {
        if (!package.isSelected || package.selectedObjectManager == null)
        {
            // Deselection also hides the whole order panel and the highlight, so no controls stay
            // behind for a unit that is gone.
            foreach (string name in OrderControls.Concat(new[] { "SelectedObject", "DetailStats", "ComponentStats", "LastShot", "DepthButton" }))
                Say(name, false);
            SelectionHighlightShown = false;
            return;
        }
        // Available modes are appended only when the list exists and is non-empty, for example " -
        // Move, Fire".
        string modes = package.availableModes != null && package.availableModes.size > 0 ? " - " + string.Join(", ", package.availableModes.ToArray()) : string.Empty;
        Say("SelectedObject", true, Describe(package.selectedObjectManager) + modes);
    }

    public void ShowDetailStats()
    {
        ObjectManager manager = Singleton<BattleManager>.Instance.currentSelectedObjectManager;
        if (manager == null)
            return;
        ObjectStats stats = manager.myObjectStats;
        string text = Describe(manager) + "\n" + Get("statsMaxSpeed") + " " + stats.shipMaxSpeed + "  " + Get("statsTurningRadius") + " " + stats.shipTurningRadius + "  " + Get("statsTurrets") + " " + (manager.myTurrets != null ? manager.myTurrets.Length : 0);
        if (stats.objectHasCaptain && stats.objectCaptain != null)
            text += "\n" + stats.objectCaptain.captainName + " (" + stats.objectCaptain.captainExperience + " XP)";
        // Old component lines are removed here, so AddComponentStat calls for the new unit must
        // come after this method.
        ClearLines("ComponentStats");
        Say("DetailStats", true, text);
        Say("ComponentStats", true);
    }

    public void HideDetailStats()
    {
        Say("DetailStats", false);
        Say("ComponentStats", false);
    }

    public void AddComponentStat(GameObject component, string label, Color color)
    {
        // The line is added under ComponentStats in the given color; the component argument is not
        // read.
        AddLine("ComponentStats", label, color);
    }

    private bool Selected
    {
        // Selection is read from the SelectedObject label's visibility, which ObjectSelected sets.
        // The highlight and last-shot readouts therefore depend on that call having come first.
        get { return labels["SelectedObject"].gameObject.activeSelf; }
    }

    public void SetLastShotDisplay(float angle, float powerDistance)
    {
        // A distance of 0 is taken as no shot yet, and the label stays hidden.
        Say("LastShot", Selected && LocalTurn && powerDistance != 0f, "Last shot: " + Angle(angle) + ", " + Distance(powerDistance));
    }

    public void ShowSelectionHighlight(bool show, Color color)
    {
        // The color is stored even when the highlight is not shown, so it stays ready for the next
        // show.
        SelectionHighlightShown = show && Selected;
        SelectionHighlightColor = color;
    }

    public void MoveSelectionHighlight(Vector3 position)
    {
        SelectionHighlightPosition = position;
    }

    // Orders: the index before each turret, flight or powerup is the one to select it by

    public void AddTurretButtons(TurretManager[] turrets)
    {
        // Each line's index is the number to select the turret by. Status is checked in order:
        // destroyed comes first, then fired (shown as reloading), then ready.
        string text = string.Join("\n", turrets.Select((t, i) => i + ". " + Get("turret" + t.myTurretStats.turretClass) + " (" + (t.myTurretStats.turretOrientation == TurretOrientationType.Fore ? "Fore" : t.myTurretStats.turretOrientation.ToString()) + ", " + Get("statsRange") + " " + t.myTurretStats.turretRange + "): "
            + (t.myTurretStats.componentStatus == ComponentStatus.Destroyed ? Get("damageDestroyed") : t.turretHasFired ? "reloading" : "ready")));
        Say("TurretButtons", LocalTurn && turrets.Length > 0, text);
    }

    public void AddFlightButtons(FlightManager[] flights, bool canLaunch)
    {
        string text = string.Join("\n", flights.Select((f, i) => i + ". " + Get("componentFlight") + " " + (f.myFlightStats != null ? f.myFlightStats.flightClass.ToString() : string.Empty) + ": "
            + (f.myComponentStats.componentStatus == ComponentStatus.Destroyed ? Get("damageDestroyed") : canLaunch && f.myFlightStatus == FlightStatus.Ready ? "ready" : "not available")));
        Say("FlightButtons", LocalTurn && flights.Length > 0, text);
    }

    public void TurretSelected(GameObject turret)
    {
        TurretManager manager = turret.GetComponent<TurretManager>();
        // When the object has no TurretManager, the GameObject name stands in as the order text.
        ShowAim("Fire: " + (manager != null ? Get("turret" + manager.myTurretStats.turretClass) : turret.name));
    }

    public void FlightSelected(FlightManager flight)
    {
        Say("TurretButtons", false);
        Say("FlightButtons", false);
        // This shows the flight order text without the angle, power and rangefinder readouts that
        // ShowAim adds for turrets and moves.
        Say("OrderControls", true, Get("componentFlight") + " " + (flight != null && flight.myFlightStats != null ? flight.myFlightStats.flightClass.ToString() : string.Empty) + ": air strike, recon or air defense");
        AnchorAimControls();
    }

    public void FlightAirstrikeSelected()
    {
        Say("OrderControls", true, "Air strike: aim at the target, then engage");
    }

    public void FlightReconSelected()
    {
        Say("OrderControls", true, "Recon: aim at the area, then engage");
    }

    public void FlightDefendSelected()
    {
        Say("OrderControls", true, "Air defense");
    }

    public void MoveModeSelected()
    {
        ShowAim(Get("bMove"));
    }

    public void SalvoToggled(bool salvo)
    {
        Say("SalvoButton", LocalTurn, "Salvo: " + (salvo ? "on" : "off"));
    }

    public void ToggleDepthButton()
    {
        Say("DepthButton", true, "Depth: " + Singleton<BattleManager>.Instance.currentOrderPackage.depth);
    }

    public void AngleChanged(float angle)
    {
        // This writes the text directly rather than through Say, so the readout's visibility stays
        // as ShowAim left it.
        labels["Angle"].text = Angle(angle);
        labels["Rangefinder"].text = Landing(angle, shownDistance);
    }

    public void PowerChanged(float power)
    {
        PowerBarHighlighted = false;
        // The stored distance is reused by ShowAim and AngleChanged, so a later angle change still
        // measures the landing point from the latest power.
        shownDistance = power;
        labels["Power"].text = Distance(power);
        labels["Rangefinder"].text = Landing(Singleton<BattleManager>.Instance.currentOrderPackage.angle, power);
    }

    public void UpdatePowerBarSlider(float value)
    {
        PowerBar = value;
    }

    public void HighlightPowerBar()
    {
        PowerBarHighlighted = true;
    }

    public void EngageOrder()
    {
        // This hides every order control, including the powerup ones, whatever kind of order was
        // being given.
        foreach (string name in OrderControls)
            Say(name, false);
        aimControls.ChangeEnabled(false);
    }

    public void CancelOrder()
    {
        EngageOrder();
        // Same as engaging, but also drops the power bar highlight; EngageOrder leaves the
        // highlight as it was.
        PowerBarHighlighted = false;
    }

    // Results

    public void ShowDamageText(string text, GameObject target)
    {
        ObjectManager manager = target != null ? target.GetComponent<ObjectManager>() : null;
        // The name comes from the ObjectManager first, then from the GameObject's name. With no
        // target the line starts with ": ".
        Say("DamageText", true, (manager != null ? manager.myObjectStats.objectName : target != null ? target.name : string.Empty) + ": " + text);
    }

    public void AddImpactLocation(Vector3 position, float spreadRange, float fireDistance)
    {
        ImpactLocations.Add(position);
        Say("ImpactLocation", true, "Impact at " + Point(position) + ", " + Mathf.RoundToInt(fireDistance) + " away");
    }

    /// <summary>The prestige each player in the battle has earned in it.</summary>
    public void UpdatePrestigePoints()
    {
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] earned = Singleton<BattleManager>.Instance.prestigePointsEarnedByPlayer;
        if (earned == null)
            return;
        List<PlayerStats> players = SingletonPersistent<Globals>.Instance.playerList;
        // Only players in the mission with an index inside the earned array are listed; with three
        // players and two earned entries, the third is left out.
        labels["Prestige"].text = "Prestige: " + string.Join(", ", Enumerable.Range(0, players.Count).Where(i => players[i].playerInMission && i < earned.Length).Select(i => players[i].playerName + " " + earned[i]));
    }

    // The order list: one line a unit, in turn order (highest captain experience first)

    public void CreateObjectOrderList()
    {
        BattleManager battle = Singleton<BattleManager>.Instance;
        // Rebuilding clears both the child lines and the pairs, so calling this again never
        // doubles the list.
        ClearLines("ObjectOrderList");
        orderList.Clear();
        Say("ObjectOrderList", true);
        // Indices without an experience entry count as 0. OrderByDescending is stable, so units
        // with equal experience keep their mission order.
        IEnumerable<int> order = Enumerable.Range(0, battle.objectsInMission.Count).OrderByDescending(i => i < battle.objectsInMissionByExperience.Count ? battle.objectsInMissionByExperience[i] : 0);
        foreach (int i in order)
        {
            // Null objects and objects without an ObjectManager get no line.
            ObjectManager manager = battle.objectsInMission[i] != null ? battle.objectsInMission[i].GetComponent<ObjectManager>() : null;
            if (manager != null)
                orderList.Add(new KeyValuePair<ObjectManager, UILabel>(manager, AddLine("ObjectOrderList", Describe(manager), Owner(manager).playerColor)));
        }
        UpdatePrestigePoints();
    }

    public void UpdateObjectOrderList()
    {
        foreach (KeyValuePair<ObjectManager, UILabel> entry in orderList)
            entry.Value.text = Describe(entry.Key);
    }

    public void UpdateObjectOrderListHealthBar(int objectIndex, float value)
    {
        // The hull figure is part of each line's description, so this rewrites every line rather
        // than just the one at objectIndex.
        UpdateObjectOrderList();
    }

    public void CreateMapBorderLines()
    {
        CameraControlManager cameraControl = CameraControlManager.Instance;
        if (cameraControl != null)
            MapBorder = new Rect(-cameraControl.gameMapXLimit, -cameraControl.gameMapZLimit, cameraControl.gameMapXLimit * 2f, cameraControl.gameMapZLimit * 2f);
    }

    // Powerups

    public void ShowPowerupButton(bool show)
    {
        Say("PowerupButton", show, "Powerups");
    }

    public void AddPowerupCards(BetterList<PowerupManager> powerups)
    {
        // Each card is listed with its index, and the label is hidden when there are no powerups.
        Say("PowerupCards", powerups.size > 0, string.Join("\n", powerups.ToArray().Select((p, i) => i + ". " + p.myPowerupType)));
    }

    public void ClearPowerupCards()
    {
        Say("PowerupCards", false);
    }

    public void PowerupWindow(bool show, PowerupType type)
    {
        Say("PowerupWindow", show, "Powerup: " + type);
    }

    /// <summary>The controls to use a powerup: with the angle when it is laid in a direction (minefield).</summary>
    public void ShowPowerupControls(bool withAngle, bool flag)
    {
        // Only withAngle is read here; flag does not change what is shown.
        Say("PowerupControls", true, withAngle ? "Set the angle, then engage" : "Engage to use the powerup");
        if (withAngle)
            Say("Angle", true, Angle(Singleton<BattleManager>.Instance.currentOrderPackage.angle));
    }

    public void HidePowerupControls()
    {
        Say("PowerupControls", false);
        // Angle is hidden here too, because ShowPowerupControls may have shown it.
        Say("Angle", false);
    }
}
