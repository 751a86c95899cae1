using System;
using UnityEngine;

/// <summary>
/// The fleet setup, which BFFleetMenu instantiates: FleetSetupMenuManager with the places the
/// bought ships stand on, the camera over them, the touch input and the menu (FleetSetupUIManager
/// with its windows, the selection items it fills the grids with and the buttons over the ship).
/// Buttons call the manager that is live when they are clicked.
/// </summary>
public static partial class SceneSetup
{
    /// <summary>FleetSetupMenuManager's maxShipCount: one place for each ship.</summary>
    private const int FleetPlaces = 10;

    private static GameObject FleetSetupPrefab()
    {
        GameObject shipCreator = FleetShipCreatorPrefab();
        GameObject shipItem = Item("ShipSelection", "ShipTexture", 0, "NameSection/ShipClassLabel", "PrestigePointsSection/ShipPrestigeValueLabel",
            "StatsSection/SpeedLabel", "StatsSection/HPLabel", "StatsSection/TurningRadiusLabel", "StatsSection/WeaponsLabel", "StatsSection/NotesLabel");
        GameObject turretItem = Item("TurretSelection", "TurretTexture", 1, "NameSection/TurretClassLabel", "StatsSection/DamageLabel",
            "StatsSection/ExplosiveRadiusLabel", "StatsSection/RangeLabel", "StatsSection/ShellsLabel", "StatsSection/ShotsPerTurnLabel");
        GameObject captainItem = PlayerLoop.Prefab("CaptainSelection", go =>
        {
            At(go, "NameSection/NameLabel").AddComponent<UILabel>();
            At(go, "StatsSection/XPLabel").AddComponent<UILabel>();
            At(go, "ButtonSection/SelectButton");
            PlayerLoop.Set(At(go, "ButtonSection/Toggle").AddComponent<UIToggle>(), "group", 2);
        });
        GameObject turretButton = PlayerLoop.Prefab("TurretButton", go =>
        {
            Child(go, "TurretArc").AddComponent<UISprite>();
            Child(go, "TurretSecondaryArc").AddComponent<UISprite>();
            Child(go, "TurretIcon").AddComponent<UISprite>();
        });

        return PlayerLoop.Prefab("FleetManager", go =>
        {
            FleetSetupMenuManager manager = go.AddComponent<FleetSetupMenuManager>();
            manager.shipCreatorPrefab = shipCreator;
            manager.selectedFleetTransforms = new Transform[FleetPlaces];
            for (int i = 0; i < FleetPlaces; i++)
            {
                // Two rows of five, side by side, bows forward.
                manager.selectedFleetTransforms[i] = Child(go, "FleetPosition" + i).transform;
                manager.selectedFleetTransforms[i].localPosition = new Vector3((i % 5 - 2) * 100f, 0f, -(i / 5) * 300f);
            }

            // The main menu has no camera rig or touch input of its own: the fleet setup brings them.
            GameObject rig = Child(go, "CameraControlManager");
            CameraControlManager cameraControl = rig.AddComponent<CameraControlManager>();
            cameraControl.cameraOffsetTransform = Child(rig, "CameraOffset").transform;
            GameObject mainCamera = Child(cameraControl.cameraOffsetTransform.gameObject, "MainCamera");
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>();
            Child(go, "EasyTouch").AddComponent<EasyTouch>();

            GameObject ui = Child(go, "FleetSetupUI");
            manager.fleetUICamera = ui.AddComponent<Camera>();
            ui.AddComponent<UICamera>();
            FleetSetupUIManager view = ui.AddComponent<FleetSetupUIManager>();
            view.shipSelectionPrefab = shipItem;
            view.turretSelectionPrefab = turretItem;
            view.captainSelectionPrefab = captainItem;
            view.turretButtonPrefab = turretButton;
            view.backButton = Button(ui, "BackButton", b => FleetSetupMenuManager.Instance.BackButtonPressed());
            view.pointsSection = Child(ui, "PointsSection");
            view.prestigePointsValueLabel = Child(view.pointsSection, "PrestigePointsValueLabel").AddComponent<UILabel>();
            view.xpPointsSection = Child(ui, "XPPointsSection");
            view.xpPointsValueLabel = Child(view.xpPointsSection, "XPPointsValueLabel").AddComponent<UILabel>();

            // The ship list, which the turret list reuses.
            view.shipSelectionWindow = Child(ui, "ShipSelectionWindow");
            view.shipSelectionGrid = Child(view.shipSelectionWindow, "Grid").AddComponent<UIGrid>();
            view.shipSelectionScrollBar = Child(view.shipSelectionWindow, "ScrollBar").AddComponent<UIScrollBar>();
            view.shipSelectionWindow.SetActive(false);

            // Over the tapped ship: edit (turrets and captain) or delete it.
            view.shipEditSelectorAnchor = Child(ui, "ShipEditSelector").AddComponent<AnchorToObject>();
            Button(view.shipEditSelectorAnchor.gameObject, "EditButton", b => FleetSetupMenuManager.Instance.EditShipButtonSelected());
            Button(view.shipEditSelectorAnchor.gameObject, "DeleteButton", b => FleetSetupMenuManager.Instance.DeleteShipButtonSelected());
            view.shipEditSelectorAnchor.gameObject.SetActive(false);
            view.turretSelectorAnchor = Child(ui, "TurretSelector").AddComponent<AnchorToObject>();
            view.turretSelectorAnchor.gameObject.SetActive(false);
            view.shipEditCloseButton = Button(ui, "ShipEditCloseButton", b => FleetSetupMenuManager.Instance.ShowShipSelectionStage());

            view.captainSelectionWindow = Child(ui, "CaptainSelectionWindow");
            view.captainSelectionGrid = Child(view.captainSelectionWindow, "Grid").AddComponent<UIGrid>();
            view.captainCuztomizeButton = Button(view.captainSelectionWindow, "CustomizeButton", b => FleetSetupMenuManager.Instance.CaptainCustomizeButtonPressed());
            Button(view.captainSelectionWindow, "HelpButton", b => FleetSetupMenuManager.Instance.CaptainHelpButtonSelected());
            view.captainSelectionWindow.SetActive(false);

            GameObject customize = view.captainCustomizeWindow = Child(ui, "CaptainCustomizeWindow");
            view.captainCustomizeNameLabel = Child(customize, "NameLabel").AddComponent<UILabel>();
            view.captainCustomizePrestigeCostLabel = Child(customize, "PrestigeCostLabel").AddComponent<UILabel>();
            view.captainCustomizeXPLabel = Child(customize, "XPLabel").AddComponent<UILabel>();
            view.captainCustomizeXPSlider = Child(customize, "XPSlider").AddComponent<UISlider>();
            view.captainCustomizeXPSlider.onChange.Add(new EventDelegate(() => FleetSetupMenuManager.Instance.CaptainCuztomizeXPSliderChanged()));
            view.captainCustomizePerkGrid = Child(customize, "PerkGrid").AddComponent<UIGrid>();
            // A toggle for each perk, named by its CaptainPerkType value.
            for (int perk = 1; perk < Enum.GetValues(typeof(CaptainPerkType)).Length; perk++)
                Button(view.captainCustomizePerkGrid.gameObject, perk.ToString(), p => FleetSetupMenuManager.Instance.SelectCaptainPerk(p)).AddComponent<UIToggle>();
            Button(customize, "ConfirmButton", b => FleetSetupMenuManager.Instance.CaptainCustomizeConfirmButtonPressed());
            customize.SetActive(false);
        });
    }

    /// <summary>
    /// The fleet setup's ShipCreator, with the battle's hulls. It is made with the lobby, before
    /// Globals wakes, so it is not the battle's own: those hulls take their layers from Globals.
    /// </summary>
    private static GameObject FleetShipCreatorPrefab()
    {
        return PlayerLoop.Prefab("ShipCreator", go =>
        {
            ShipCreator creator = go.AddComponent<ShipCreator>();
            creator.shipPrefabs = new GameObject[Enum.GetValues(typeof(ShipClassType)).Length];
            for (int i = 1; i < creator.shipPrefabs.Length; i++)
                creator.shipPrefabs[i] = ShipPrefab((ShipClassType)i);
            creator.turretPrefabs = new GameObject[Enum.GetValues(typeof(TurretClassType)).Length];
            for (int i = 1; i < creator.turretPrefabs.Length; i++)
                creator.turretPrefabs[i] = PlayerLoop.Prefab("Turret" + (TurretClassType)i,
                    turret => turret.AddComponent<TurretManager>().myComponentStats = new ComponentStats { componentType = ComponentTypes.Turret });
            creator.flightPrefabs = new GameObject[Enum.GetValues(typeof(FlightClassType)).Length];
            for (int i = 0; i < creator.flightPrefabs.Length; i++)
                creator.flightPrefabs[i] = PlayerLoop.Prefab("Flight" + (FlightClassType)i,
                    flight => flight.AddComponent<FlightManager>().myComponentStats = new ComponentStats { componentType = ComponentTypes.Flight });
            creator.shipWakePrefab = PlayerLoop.Prefab("Wake", wake => wake.AddComponent<ParticleSystem>());
            creator.aaGunPrefab = PlayerLoop.Prefab("AAGun", gun => gun.AddComponent<ParticleSystem>());
        });
    }

    /// <summary>An item of a selection list: its labels, its picture, its add button and its toggle (in the group, if any).</summary>
    private static GameObject Item(string name, string texture, int toggleGroup, params string[] labels)
    {
        return PlayerLoop.Prefab(name, go =>
        {
            foreach (string label in labels)
                At(go, label).AddComponent<UILabel>();
            At(go, texture).AddComponent<UITexture>();
            At(go, "AddButton");
            if (toggleGroup != 0)
                PlayerLoop.Set(At(go, "Toggle").AddComponent<UIToggle>(), "group", toggleGroup);
        });
    }

    /// <summary>The object at the path under root, made with each missing level.</summary>
    private static GameObject At(GameObject root, string path)
    {
        Transform t = root.transform;
        foreach (string name in path.Split('/'))
        {
            Transform next = t.Find(name);
            t = next != null ? next : Child(t.gameObject, name).transform;
        }
        return t.gameObject;
    }

    private static GameObject Button(GameObject parent, string name, UIEventListener.VoidDelegate click)
    {
        GameObject button = Child(parent, name);
        UIEventListener.Get(button).onClick += click;
        return button;
    }
}
