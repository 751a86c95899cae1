/*
 * Builds the battle map's scene: one shared set of prefabs, then the managers, cameras, HUD, ship
 * markers, water and island that every battle load needs. Battle calls BattlePrefabs first,
 * because the level setup, aircraft managers and units all take those prefab fields. The effect
 * prefabs are made before the shell, turret, unit and aircraft builders that copy them. UnitPrefab
 * and ShipPrefab lay out hull colliders, weapon slots and system children. SystemComponent later
 * looks those children up by name, so the child names and the order of the steps must stay in
 * step.
 */
using System;
using UnityEngine;

/// <summary>
/// The battle scene: one setup for every battle map. The prefabs (units, turrets, flights, shells,
/// effects, the unit HUD, powerups, aircraft) are assets built once and kept across loads.
/// </summary>
public static partial class SceneSetup
{
    // By ShipClassType: hull length and half beam, AA gun mounts, and the turret and flight slots
    // StatsManager.CreateShipStats fills.
    private static readonly float[] hullLengths = { 0f, 90f, 110f, 180f, 250f, 260f, 95f, 140f };
    /// <summary>
    /// These arrays are indexed by the ShipClassType value and hold eight entries. Index 0 is never
    /// read, because the shipPrefabs loop starts at 1. A class value of 8 or more would run past
    /// the end of the arrays in ShipPrefab.
    /// </summary>
    private static readonly float[] hullRadii = { 0f, 6f, 6f, 9f, 16f, 16f, 5f, 9f };
    private static readonly int[] aaGunSlots = { 0, 1, 2, 2, 4, 4, 0, 1 };
    private static readonly int[] turretSlots = { 0, 4, 6, 7, 10, 3, 4, 1 };
    private static readonly int[] flightSlots = { 0, 0, 0, 2, 0, 4, 0, 0 };

    /// <summary>
    /// The number of markers in each group, laid out as 4 rows of 6 by the `i % 6` and `i / 6`
    /// split below.
    /// </summary>
    private const int MarkersPerGroup = 24;
    /// <summary>
    /// The same limit is used on both camera axes.
    /// </summary>
    private const float MapLimit = 4000f;

    /// <summary>
    /// These stay null until the first BattlePrefabs call. After that they are reused by every
    /// later Battle call.
    /// </summary>
    private static GameObject shipCreatorPrefab, powerupPrefab, objectHUDPrefab, planePrefab, airstrikePathPrefab, downedPathPrefab, reconPrefab;
    private static GameObject explosionPrefab, splashPrefab, smokePrefab, flakPrefab;

    /// <summary>
    /// Builds one battle scene's objects. The prefab fields must already be set, and the first line
    /// makes sure of that.
    /// </summary>
    private static void Battle()
    {
        // Must come first: every field read below, up to Aircraft and the level setup, is filled
        // here.
        BattlePrefabs();
        Globals globals = Globals.Instance;

        GameObject managers = new GameObject("GameManagers");
        managers.AddComponent<BattleManager>();
        managers.AddComponent<AIControlManager>();
        managers.AddComponent<ControlManager>();
        LevelSetupManager levelSetup = managers.AddComponent<LevelSetupManager>();
        levelSetup.shipCreatorPrefab = shipCreatorPrefab;
        levelSetup.powerupPrefab = powerupPrefab;
        levelSetup.objectHUDPrefab = objectHUDPrefab;
        // The level setup's single flight prefab is the bomber entry of the creator's
        // flightPrefabs. That array is indexed by FlightClassType.
        levelSetup.flightPrefab = shipCreatorPrefab.GetComponent<ShipCreator>().flightPrefabs[(int)FlightClassType.Bomber];
        levelSetup.availableTerrainNames = new[] { "Island" };
        // These names must match the two ShipMarkerGroup objects built in the loop below
        // ("ShipMarkerGroup" + g for g = 0 and 1).
        levelSetup.availablePositionMarkerNames = new[] { "ShipMarkerGroup0", "ShipMarkerGroup1" };
        new GameObject("FOWSystem").AddComponent<FOWSystem>();
        new GameObject("PowerupTargetTracker");
        new GameObject("TargetPlaceholder");
        // Each manager is given its own component but shares the same plane, path and effect
        // prefabs.
        Aircraft("AirstrikeManager");
        Aircraft("AirReconManager");

        // The manager places the camera looking down at the offset, the point on the sea in view.
        GameObject rig = new GameObject("CameraControlManager");
        CameraControlManager cameraControl = rig.AddComponent<CameraControlManager>();
        cameraControl.gameMapXLimit = MapLimit;
        cameraControl.gameMapZLimit = MapLimit;
        cameraControl.cameraOffsetTransform = Child(rig, "CameraOffset").transform;
        GameObject mainCamera = Child(rig, "MainCamera");
        mainCamera.tag = "MainCamera";
        // A far clip of 20000 keeps the whole map in view: it spans ±4000 on x and z, plus the
        // camera's height.
        mainCamera.AddComponent<Camera>().farClipPlane = 20000f;

        GameObject uiCamera = new GameObject("UICamera");
        // Placed on the UI2D layer so this camera draws only the 2D HUD, apart from the main
        // camera.
        uiCamera.layer = globals.layerUI2D;
        uiCamera.AddComponent<Camera>();
        uiCamera.AddComponent<UICamera>();
        HUDManager hud = Child(uiCamera, "HUDManager").AddComponent<HUDManager>();
        AimControlsHUD aimControls = Child(uiCamera, "AimControls").AddComponent<AimControlsHUD>();
        aimControls.controls = Child(aimControls.gameObject, "Controls").transform;
        hud.aimControls = aimControls;

        // Two facing groups of markers, rows going back from the front line.
        for (int g = 0; g < 2; g++)
        {
            // For g = 0 the group sits at z −1000 facing +z. For g = 1 it sits at z +1000 and is
            // turned 180°. Each group's rows therefore run back away from the centre line.
            GameObject group = new GameObject("ShipMarkerGroup" + g);
            group.tag = "ShipMarkerGroup";
            MarkerGroup markerGroup = group.AddComponent<MarkerGroup>();
            markerGroup.positionMarkers = new Transform[MarkersPerGroup];
            for (int i = 0; i < MarkersPerGroup; i++)
            {
                ObjectPositionMarker marker = Child(group, "Marker" + i).AddComponent<ObjectPositionMarker>();
                marker.objectType = ObjectType.Ship;
                marker.playerIndex = g;
                // x = (i % 6 − 2.5) × 200 puts six columns at −500, −300, −100, 100, 300 and 500.
                // z = −(i / 6) × 300 puts rows at 0, −300, −600 and −900. For example, marker 13
                // lands at (−300, 0, −600) in local space.
                marker.transform.localPosition = new Vector3((i % 6 - 2.5f) * 200f, 0f, -(i / 6) * 300f);
                markerGroup.positionMarkers[i] = marker.transform;
            }
            group.transform.position = new Vector3(0f, 0f, g == 0 ? -1000f : 1000f);
            group.transform.rotation = Quaternion.Euler(0f, g * 180f, 0f);
        }

        GameObject water = new GameObject("Water");
        WaterManager waterManager = water.AddComponent<WaterManager>();
        waterManager.lowResWater = Child(water, "LowResWater");
        waterManager.highResWater = Child(water, "HighResWater");
        // Both water children get a Renderer before they are listed as availableWatersObjects.
        waterManager.lowResWater.AddComponent<Renderer>();
        waterManager.highResWater.AddComponent<Renderer>();
        waterManager.availableWatersObjects = new[] { waterManager.lowResWater, waterManager.highResWater };
        // The two sea-floor textures are empty and identified only by name.
        waterManager.lowResSeaFloor = new Texture2D { name = "SeaFloorLow" };
        waterManager.highResSeaFloor = new Texture2D { name = "SeaFloorHigh" };
        levelSetup.waterShoreline = Child(water, "WaterShoreline");
        OceanGridController oceanGrid = new GameObject("OceanGrid").AddComponent<OceanGridController>();
        oceanGrid.grid = Child(oceanGrid.gameObject, "Grid");
        GameObject seaFloor = new GameObject("SeaFloor");
        // Sits at y −50, the same depth as the island's base below.
        seaFloor.transform.position = new Vector3(0f, -50f, 0f);
        seaFloor.AddComponent<Renderer>();

        // The island is the terrain (flat, at the sea floor) with the land on the terrain layer: the
        // cap of a sunken sphere, 350 wide at the waterline and 20 high, so shells fly over it.
        GameObject island = new GameObject("Island");
        island.tag = "Island";
        island.layer = globals.layerTerrain;
        island.transform.position = new Vector3(2500f, -50f, 0f);
        island.AddComponent<Terrain>();
        CapsuleCollider land = island.AddComponent<CapsuleCollider>();
        // This is the sphere radius for a cap of height h = 20 over a base of a = 350, (a² + h²) /
        // 2h = (122500 + 400) / 40 = 3072.5. With height 0 the capsule is a plain sphere.
        land.radius = (350f * 350f + 20f * 20f) / 40f;
        land.height = 0f;
        // The centre is set through PlayerLoop.Set. It sits at local y 70 − R, so the sphere's top
        // is at local 70, which is world y −50 + 70 = 20.
        PlayerLoop.Set(land, "center", new Vector3(0f, 70f - land.radius, 0f));
        island.AddComponent<IslandManager>();
        island.AddComponent<TerrainDeformer>();
        // A campaign territory's airfield and artillery stand on top of it.
        for (int i = 0; i < 5; i++)
        {
            // Marker 0 is the airfield at (2500, 20, 0), the island's top. Markers 1 to 4 are
            // artillery at x 2620, with z = (i − 2.5) × 80, giving −120, −40, 40 and 120.
            GameObject marker = new GameObject("GroundForceMarker" + i);
            marker.tag = "GroundForceMarker";
            marker.AddComponent<ObjectPositionMarker>().objectType = i == 0 ? ObjectType.Airfield : ObjectType.Artillery;
            marker.transform.position = new Vector3(2500f + (i == 0 ? 0f : 120f), 20f, i == 0 ? 0f : (i - 2.5f) * 80f);
        }
    }

    /// <summary>
    /// Creates one aircraft manager with the given name. The plane, path and effect prefabs must
    /// already be built, because their fields are read here.
    /// </summary>
    private static void Aircraft(string name)
    {
        AircraftManager aircraft = new GameObject(name).AddComponent<AircraftManager>();
        aircraft.bombExplosionPrefab = explosionPrefab;
        aircraft.planeExplosionPrefab = explosionPrefab;
        aircraft.flakPrefab = flakPrefab;
        aircraft.damageSmokePrefab = smokePrefab;
        aircraft.waterSplashPrefab = splashPrefab;
        aircraft.reconPositionPrefab = reconPrefab;
        aircraft.planeModel = planePrefab;
        // planeCount and the two planeOffsets entries go together: one offset per plane.
        aircraft.planeCount = 2;
        aircraft.planeOffsets = new[] { new Vector3(-30f, 0f, 0f), new Vector3(30f, 0f, 20f) };
        aircraft.airstrikePaths = new[] { airstrikePathPrefab };
        // The failed and shot-down variants reuse the level path and the downed path.
        aircraft.airstrikeFailedPaths = new[] { airstrikePathPrefab };
        aircraft.airstrikeDestroyedPaths = new[] { downedPathPrefab };
        aircraft.airstrikeFailedDestroyedPaths = new[] { downedPathPrefab };
    }

    /// <summary>
    /// Builds every battle prefab on the first call only. Later calls return at once because
    /// shipCreatorPrefab is already set.
    /// </summary>
    private static void BattlePrefabs()
    {
        // shipCreatorPrefab is assigned after the effect and shell prefabs, so that is the field
        // this check tests.
        if (shipCreatorPrefab != null)
            return;
        explosionPrefab = PlayerLoop.Prefab("Explosion", null);
        splashPrefab = PlayerLoop.Prefab("WaterSplash", null);
        flakPrefab = PlayerLoop.Prefab("Flak", null);
        smokePrefab = PlayerLoop.Prefab("DamageSmoke", go => go.AddComponent<ParticleSystem>());
        GameObject muzzleFlash = PlayerLoop.Prefab("MuzzleFlash", null);
        GameObject wreck = PlayerLoop.Prefab("Wreck", null);

        // These three shell variants are shared by all turret prefabs built below.
        GameObject shell = ShellPrefab("Shell", false);
        GameObject torpedo = ShellPrefab("Torpedo", true);
        GameObject depthCharge = ShellPrefab("DepthCharge", false);

        shipCreatorPrefab = PlayerLoop.Prefab("ShipCreator", go =>
        {
            ShipCreator creator = go.AddComponent<ShipCreator>();
            creator.shipPrefabs = new GameObject[Enum.GetValues(typeof(ShipClassType)).Length];
            // Starts at 1, so shipPrefabs[0] stays null for the enum's first value.
            for (int i = 1; i < creator.shipPrefabs.Length; i++)
                creator.shipPrefabs[i] = ShipPrefab((ShipClassType)i);
            creator.turretPrefabs = new GameObject[Enum.GetValues(typeof(TurretClassType)).Length];
            for (int i = 1; i < creator.turretPrefabs.Length; i++)
            {
                TurretClassType type = (TurretClassType)i;
                // Both torpedo turret types fire the torpedo prefab and the DepthCharges type
                // fires depth charges. Every other turret type fires the plain shell.
                GameObject shellPrefab = type == TurretClassType.Torpedo || type == TurretClassType.TorpedoTube ? torpedo : type == TurretClassType.DepthCharges ? depthCharge : shell;
                creator.turretPrefabs[i] = PlayerLoop.Prefab("Turret" + type, turret =>
                {
                    TurretManager manager = turret.AddComponent<TurretManager>();
                    manager.myComponentStats = new ComponentStats { componentType = ComponentTypes.Turret };
                    manager.shellPrefab = shellPrefab;
                    manager.muzzleFlashPrefab = muzzleFlash;
                    manager.damageSmokePrefab = smokePrefab;
                });
            }
            creator.flightPrefabs = new GameObject[Enum.GetValues(typeof(FlightClassType)).Length];
            // Unlike ships and turrets, this loop starts at 0, so every FlightClassType value,
            // Bomber included, gets a flight prefab.
            for (int i = 0; i < creator.flightPrefabs.Length; i++)
                creator.flightPrefabs[i] = PlayerLoop.Prefab("Flight" + (FlightClassType)i, flight =>
                {
                    FlightManager manager = flight.AddComponent<FlightManager>();
                    manager.myComponentStats = new ComponentStats { componentType = ComponentTypes.Flight };
                    manager.planeModels = Child(flight, "PlaneModels");
                    manager.damageSmokePrefab = smokePrefab;
                });
            // The wake and AA gun particle systems start with emission turned off.
            creator.shipWakePrefab = PlayerLoop.Prefab("Wake", wake => wake.AddComponent<ParticleSystem>().enableEmission = false);
            creator.aaGunPrefab = PlayerLoop.Prefab("AAGun", gun => gun.AddComponent<ParticleSystem>().enableEmission = false);
            // Tanks are units with one turret and an engine system. The finish step links that
            // engine through SystemComponent, which finds the "Engine" child that UnitPrefab
            // creates.
            creator.tankPrefab = UnitPrefab<TankManager>("Tank", 8f, 3f, 1, 0, 0, new[] { ComponentTypes.Engine },
                tank => tank.engineComponent = SystemComponent(tank, ComponentTypes.Engine));
            creator.artilleryPrefab = UnitPrefab<GroundForceManager>("Artillery", 20f, 8f, 1, 0, 0, new ComponentTypes[0],
                artillery => artillery.destroyedVersion = wreck);
            // The airfield has no turrets, has four flight slots, and swaps to the wreck prefab
            // when destroyed, as the artillery does.
            creator.airfieldPrefab = UnitPrefab<GroundForceManager>("Airfield", 300f, 30f, 0, 0, 4, new ComponentTypes[0],
                airfield => airfield.destroyedVersion = wreck);
        });

        powerupPrefab = PlayerLoop.Prefab("Powerup", go =>
        {
            go.tag = "Powerup";
            PowerupManager powerup = go.AddComponent<PowerupManager>();
            // randomPowerup is set on the prefab, so every powerup spawned from it has it on.
            powerup.randomPowerup = true;
            powerup.minefieldPrefab = PlayerLoop.Prefab("Minefield", minefield =>
            {
                minefield.AddComponent<MinefieldManager>().explosionPrefab = explosionPrefab;
                // The minefield's capsule radius of 150 is five times the powerup's own radius of
                // 30 set below.
                minefield.AddComponent<CapsuleCollider>().radius = 150f;
            });
            go.AddComponent<CapsuleCollider>().radius = 30f;
        });

        // The faction models fly in the "Plane" child, which a plane shot down hides; the manager
        // that picks them stays on the root, where the next flight finds it.
        planePrefab = PlayerLoop.Prefab("Plane", go =>
        {
            // The "Plane" child holds every faction model, so hiding it hides whichever model is
            // showing.
            GameObject model = Child(go, "Plane");
            AircraftModelManager models = go.AddComponent<AircraftModelManager>();
            models.modelsByFaction = new GameObject[Enum.GetValues(typeof(FactionType)).Length];
            // Starts at 1, leaving modelsByFaction[0] empty. The other models are children of
            // "Plane" named by their faction.
            for (int i = 1; i < models.modelsByFaction.Length; i++)
                models.modelsByFaction[i] = Child(model, ((FactionType)i).ToString());
        });
        // The planes' paths, points in the plane's space (heading +z, the flight's height at 0): a
        // level pass over the target as far as the flight goes (800), and one shot down into the sea.
        airstrikePathPrefab = PathPrefab("AirstrikePath", Vector3.zero, new Vector3(0f, 0f, 400f), new Vector3(0f, 0f, 800f));
        // The downed path drops 20 over the first 300 forward and reaches −150 by 600.
        downedPathPrefab = PathPrefab("AirstrikeDownedPath", Vector3.zero, new Vector3(0f, -20f, 300f), new Vector3(0f, -150f, 600f));
        reconPrefab = PlayerLoop.Prefab("ReconPosition", go =>
        {
            // The revealer on each recon position is given the range (2, 1500).
            go.AddComponent<FOWRevealer>().range = new Vector2(2f, 1500f);
            go.AddComponent<ReconManager>();
        });
        objectHUDPrefab = ObjectHUDPrefab();
    }

    /// <summary>
    /// Adds one "Point" child per given position, in order (Point0, Point1, and so on), on a
    /// GameObject that carries an AirplanePath.
    /// </summary>
    private static GameObject PathPrefab(string name, params Vector3[] points)
    {
        return PlayerLoop.Prefab(name, go =>
        {
            go.AddComponent<AirplanePath>();
            for (int i = 0; i < points.Length; i++)
                Child(go, "Point" + i).transform.localPosition = points[i];
        });
    }

    /// <summary>
    /// Builds one shell prefab. It uses the explosion for all three impact kinds and the splash for
    /// water hits, so explosionPrefab and splashPrefab must be set before this runs.
    /// </summary>
    private static GameObject ShellPrefab(string name, bool torpedo)
    {
        return PlayerLoop.Prefab(name, go =>
        {
            ShellManager shell = go.AddComponent<ShellManager>();
            shell.torpedo = torpedo;
            shell.shipExplosionWithDebrisPrefab = explosionPrefab;
            shell.shipExplosionPrefab = explosionPrefab;
            shell.islandExplosionPrefab = explosionPrefab;
            shell.waterSplashPrefab = splashPrefab;
            go.AddComponent<CapsuleCollider>().radius = 2f;
        });
    }

    /// <summary>
    /// The carrier alone gets a flight deck system. Every class takes its hull size and slot counts
    /// from the arrays indexed by its enum value.
    /// </summary>
    private static GameObject ShipPrefab(ShipClassType shipClass)
    {
        int c = (int)shipClass;
        ComponentTypes[] systems = shipClass == ShipClassType.Carrier
            ? new[] { ComponentTypes.Engine, ComponentTypes.Bridge, ComponentTypes.Rudder, ComponentTypes.AmmoStorage, ComponentTypes.FlightDeck }
            : new[] { ComponentTypes.Engine, ComponentTypes.Bridge, ComponentTypes.Rudder, ComponentTypes.AmmoStorage };
        return UnitPrefab<ShipManager>(shipClass.ToString(), hullLengths[c], hullRadii[c], turretSlots[c], aaGunSlots[c], flightSlots[c], systems, ship =>
        {
            // This works only because UnitPrefab calls finish after it has created the system
            // children. Looking up a system missing from the systems array would fail to find its
            // child.
            ship.engineComponent = SystemComponent(ship, ComponentTypes.Engine);
            if (shipClass == ShipClassType.Carrier)
                ship.flightDeckComponent = SystemComponent(ship, ComponentTypes.FlightDeck);
            // The dive tween sits on a "Model" child, so it moves the model and not the root or
            // its colliders.
            ship.diveTweenPosition = Child(ship.gameObject, "Model").AddComponent<TweenPosition>();
            Child(ship.gameObject, "ShipWake");
        });
    }

    /// <summary>
    /// A unit: the root carries the manager, fog of war and the selection capsule (ObjectManager
    /// moves the root to the selector layers); the "Hull" child carries the capsule on the object
    /// layer that shells, aircraft, recon and sonar look for. Slots and systems lie along the hull.
    /// </summary>
    private static GameObject UnitPrefab<T>(string name, float length, float radius, int turrets, int aaGuns, int flights, ComponentTypes[] systems, Action<T> finish) where T : ObjectManager
    {
        // Both the root and the "Hull" child are tagged "Ship", whatever the unit is. Tanks and
        // ground forces carry the tag too.
        return PlayerLoop.Prefab(name, go =>
        {
            go.tag = "Ship";
            go.layer = Globals.Instance.layerObjectSelector;
            T unit = go.AddComponent<T>();
            go.AddComponent<FOWRevealer>();
            go.AddComponent<FOWRenderers>();
            // The root and the hull get matching capsules. Only their layers differ, along with
            // the HullCollision component on the hull.
            HullCapsule(go, length, radius);
            GameObject hull = Child(go, "Hull");
            hull.tag = "Ship";
            hull.layer = Globals.Instance.layerObject;
            HullCapsule(hull, length, radius);
            hull.AddComponent<HullCollision>();
            unit.destroyedText = "damageDestroyed";
            // Turrets are spread over the full length on the centre line. AA guns cover half the
            // length at ±0.6 of the beam, and flights half the length at ∓0.5 of the beam.
            unit.turretPositions = Slots(go, "Turret", turrets, length, 0f);
            unit.aaGunPositions = Slots(go, "AAGun", aaGuns, length * 0.5f, radius * 0.6f);
            unit.flightPositions = Slots(go, "Flight", flights, length * 0.5f, -radius * 0.5f);
            // Along the hull by ComponentTypes: engine aft, bridge forward, rudder at the stern, then
            // ammunition, flight deck and fire control amidships.
            float[] places = { -0.25f, 0.15f, -0.45f, 0.05f, 0f, 0.2f };
            // places is indexed by the type's value minus one, so every system type must have a
            // value from 1 to 6. Each system sits at y 3 and z = place × length: a 90-long ship's
            // engine goes to z −22.5.
            foreach (ComponentTypes type in systems)
            {
                ComponentManager system = Child(go, type.ToString()).AddComponent<ComponentManager>();
                system.myComponentStats = new ComponentStats { componentType = type };
                system.damageSmokePrefab = smokePrefab;
                system.transform.localPosition = new Vector3(0f, 3f, places[(int)type - 1] * length);
            }
            // Runs last, so finish can find every child made above.
            finish(unit);
        });
    }

    /// <summary>
    /// The collider's direction is set through PlayerLoop.Set. The value 2 is the z axis, so the
    /// capsule lies along the hull's forward axis, with its full length as height.
    /// </summary>
    private static void HullCapsule(GameObject go, float length, float radius)
    {
        CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
        PlayerLoop.Set(capsule, "direction", 2);
        capsule.height = length;
        capsule.radius = radius;
    }

    /// <summary>Slots spread from bow to stern over 80% of span, x to alternate sides.</summary>
    private static Transform[] Slots(GameObject unit, string name, int count, float span, float x)
    {
        // A count of 0 gives an empty array and no children.
        Transform[] slots = new Transform[count];
        for (int i = 0; i < count; i++)
        {
            slots[i] = Child(unit, name + i).transform;
            // This interpolates from +0.4 × span to −0.4 × span. For 4 turrets over span 90 the z
            // values are 36, 12, −12 and −36. A single slot sits at 0, which also avoids dividing
            // by zero.
            float z = count > 1 ? span * (0.4f - 0.8f * i / (count - 1)) : 0f;
            // Even-numbered slots take x and odd-numbered slots take −x, so with x = 0 everything
            // stays on the centre line.
            slots[i].localPosition = new Vector3(i % 2 == 0 ? x : -x, 5f, z);
        }
        return slots;
    }

    /// <summary>
    /// Finds the system by the child name UnitPrefab gave it (the type's ToString). The type must
    /// have been in that unit's systems list.
    /// </summary>
    private static ComponentManager SystemComponent(ObjectManager unit, ComponentTypes type)
    {
        return unit.transform.Find(type.ToString()).GetComponent<ComponentManager>();
    }

    /// <summary>A unit's HUD: the name, health and status over it, its detailed stats and the arrow at the screen's edge.</summary>
    private static GameObject ObjectHUDPrefab()
    {
        // The HUD's fields point at children built here. The detailed stats panel starts hidden.
        return PlayerLoop.Prefab("ObjectHUD", go =>
        {
            ObjectHUD hud = go.AddComponent<ObjectHUD>();
            go.AddComponent<AnchorToObject>();
            hud.standardUI = Child(go, "StandardUI");
            hud.outline = Widget<UISprite>(hud.standardUI, "Outline");
            hud.outlineTween = hud.outline.gameObject.AddComponent<TweenScale>();
            hud.shipIcon = Widget<UISprite>(hud.standardUI, "ShipIcon");
            hud.healthBar = Widget<UISlider>(hud.standardUI, "HealthBar");
            hud.nameLabel = Widget<UILabel>(hud.standardUI, "NameLabel");
            hud.classLabel = Widget<UILabel>(hud.standardUI, "ClassLabel");
            hud.statusLabel = Widget<UILabel>(hud.standardUI, "StatusLabel");
            hud.detectedIcon = Widget<UISprite>(hud.standardUI, "DetectedIcon");
            hud.depthIcon = Widget<UISprite>(hud.standardUI, "DepthIcon");
            hud.detailedStatsUI = Child(go, "DetailedStatsUI");
            hud.speedValueLabel = Widget<UILabel>(hud.detailedStatsUI, "SpeedValueLabel");
            hud.turningRadiusValueLabel = Widget<UILabel>(hud.detailedStatsUI, "TurningRadiusValueLabel");
            hud.prestigeValueLabel = Widget<UILabel>(hud.detailedStatsUI, "PrestigeValueLabel");
            hud.flightsPerTurnValueLabel = Widget<UILabel>(hud.detailedStatsUI, "FlightsPerTurnValueLabel");
            hud.sonarRangeLabel = Widget<UILabel>(hud.detailedStatsUI, "SonarRangeLabel");
            hud.sonarRangeValueLabel = Widget<UILabel>(hud.detailedStatsUI, "SonarRangeValueLabel");
            hud.captainNameLabel = Widget<UILabel>(hud.detailedStatsUI, "CaptainNameLabel");
            hud.captainXPValueLabel = Widget<UILabel>(hud.detailedStatsUI, "CaptainXPValueLabel");
            hud.detailedStatsUI.SetActive(false);
            hud.targetArrowParent = Child(go, "TargetArrow");
            hud.targetArrowInner = Widget<UISprite>(hud.targetArrowParent, "Inner");
        });
    }

    /// <summary>
    /// Creates a child with the given name under parent and returns the new component of type T on
    /// it.
    /// </summary>
    private static T Widget<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name).AddComponent<T>();
    }
}
