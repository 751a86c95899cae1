/*
 * Builds the campaign map scene in a fixed order: it makes sure a ShipCreator exists, builds the
 * UI and fills CampaignUIManager's fields, instantiates the fleet setup, then adds the campaign
 * managers and lays the territories out on a grid. CampaignUI writes every object it creates into
 * a field of the UI manager, and switches each window off before moving to the next block, so only
 * the map panels, resources and options button start visible. The fleet setup prefab lives in a
 * static field: it is built on the first call and only instantiated again on later ones.
 */
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The campaign map scene: the campaign's UI (CampaignUIManager with its panels, windows, grids
/// and the items it fills them with), the fleet setup for building at a base, the campaign's
/// managers and one territory for each of the campaign's territories, laid out in rows, each with
/// its outline points and a renderer. Buttons call the manager that is live when they are clicked.
/// </summary>
public static partial class SceneSetup
{
    /// <summary>The territories StatsManager.CreateTerritoryStats knows, 0 to 29.</summary>
    private const int CampaignTerritories = 30;

    /// <summary>
    /// Built on the first CampaignMap call and reused by later ones, so FleetSetupPrefab runs once
    /// while the static field keeps its value.
    /// </summary>
    private static GameObject campaignFleetSetupPrefab;

    /// <summary>
    /// The territory array is filled so that each TerritoryManager's ID equals its index in
    /// campaign.territories.
    /// </summary>
    private static void CampaignMap()
    {
        Globals globals = Globals.Instance;

        // The scene's ShipCreator (it keeps itself across loads): the fleet setup finds it by this
        // name, and it has the battle's ground forces.
        if (GameObject.Find("ShipCreator") == null)
        {
            // BattlePrefabs is called here for shipCreatorPrefab. The Find check means a later
            // load, where the kept ShipCreator is still present, builds no second one.
            BattlePrefabs();
            // Renamed because Instantiate gives the copy a "(Clone)" suffix, and the fleet setup
            // looks the object up by this exact name.
            Object.Instantiate(shipCreatorPrefab).name = "ShipCreator";
        }

        // The UI first: its Start makes the lists the map's panels go into.
        CampaignUI();
        if (campaignFleetSetupPrefab == null)
            campaignFleetSetupPrefab = FleetSetupPrefab();
        Object.Instantiate(campaignFleetSetupPrefab);

        // One GameObject carries both CampaignManager and CampaignControlManager.
        GameObject managers = new GameObject("CampaignManager");
        CampaignManager campaign = managers.AddComponent<CampaignManager>();
        managers.AddComponent<CampaignControlManager>();
        campaign.reconTotal = 3;
        campaign.territoryOutlineMaterial = new Material { name = "TerritoryOutline" };

        // With no campaignMap in Globals the count falls back to CampaignTerritories, so 30
        // territories are built. Otherwise there is one per map entry, and the array is sized to
        // match.
        int count = globals.campaignMap != null ? globals.campaignMap.Length : CampaignTerritories;
        campaign.territories = new TerritoryManager[count];
        GameObject map = new GameObject("Map");
        for (int i = 0; i < count; i++)
        {
            GameObject territory = Child(map, "Territory" + i);
            territory.layer = globals.layerObjectSelector;
            // Six territories per row: i % 6 picks the column and i / 6 the row, 1000 units apart,
            // with columns centred on x = 0 and rows running from z = 2000 toward negative z. For
            // i = 7, column 1 gives x = (1 - 2.5) * 1000 = -1500 and row 1 gives z = (2 - 1) *
            // 1000 = 1000.
            territory.transform.position = new Vector3((i % 6 - 2.5f) * 1000f, 0f, (2 - i / 6) * 1000f);
            territory.AddComponent<Renderer>();
            // The outline's corners, joined in name order.
            for (int p = 0; p < 4; p++)
            {
                GameObject point = Child(territory, "Point" + p);
                // The tag marks these children as outline points, and the names Point0 to Point3
                // give their joining order.
                point.tag = "VectorLinePoint";
                // p = 0 gives (-450, 450), p = 1 (450, 450), p = 2 (450, -450) and p = 3 (-450,
                // -450). Joined in order they go round a 900-unit square without crossing, leaving
                // 100 units between neighbouring territories.
                point.transform.localPosition = new Vector3(p == 0 || p == 3 ? -450f : 450f, 0f, p < 2 ? 450f : -450f);
            }
            // ID is set right after AddComponent and the manager is stored at the same index, so
            // campaign.territories[ID] finds the territory with that ID.
            TerritoryManager manager = territory.AddComponent<TerritoryManager>();
            manager.ID = i;
            campaign.territories[i] = manager;
        }
    }

    /// <summary>
    /// Creates the 2D UI root on the UI layer with its own Camera and UICamera, then fills the
    /// CampaignUIManager fields block by block. Each window gets its children attached while active
    /// and is deactivated at the end of its block.
    /// </summary>
    private static void CampaignUI()
    {
        GameObject root = new GameObject("CampaignUI");
        root.layer = Globals.Instance.layerUI2D;
        root.AddComponent<Camera>();
        root.AddComponent<UICamera>();
        CampaignUIManager ui = root.AddComponent<CampaignUIManager>();

        // A territory's panel over it, and the items of the territory's and the fleet movement's lists.
        ui.campaignFleetIconContainer = Child(root, "TerritoryPanels");
        // The panel, list item and fleet move item are built through PlayerLoop.Prefab, whose
        // callback attaches the named children each copy carries.
        ui.campaignFleetIconPrefab = PlayerLoop.Prefab("TerritoryPanel", go =>
        {
            go.AddComponent<UIWidget>();
            Widget<UISprite>(go, "Flag");
            Widget<UILabel>(go, "NameLabel");
            Widget<UILabel>(go, "PrestigePointsValueLabel");
            Widget<UILabel>(go, "ShipCounterLabel");
            Widget<UISprite>(go, "ShipProfile");
            Widget<UISprite>(go, "HQIcon");
            Widget<UISprite>(go, "AirfieldIcon");
            Widget<UISprite>(go, "SelectedGlow").gameObject.AddComponent<TweenAlpha>();
        });
        ui.territoryObjectItemPrefab = PlayerLoop.Prefab("TerritoryObjectItem", go =>
        {
            Widget<UILabel>(go, "NameLabel");
            Widget<UILabel>(go, "ClassLabel");
            Widget<UILabel>(go, "StatusLabel");
            Widget<UISprite>(go, "ShipProfile");
            Widget<UISprite>(go, "Flag");
            Widget<UISlider>(go, "HealthBar");
        });
        ui.fleetMoveSelectionItemPrefab = PlayerLoop.Prefab("FleetMoveSelectionItem", go =>
        {
            Widget<UISprite>(go, "Background");
            Widget<UILabel>(go, "ShipName");
            Widget<UILabel>(go, "ShipStatusLabel");
            Widget<UISprite>(go, "ShipProfile");
            Widget<UISprite>(go, "Flag");
            Widget<UISlider>(go, "HealthBar");
            // One label per turret position, named ForeTurretsLabel, PortTurretsLabel and so on up
            // to AftTurretsLabel.
            foreach (string side in new[] { "Fore", "Port", "Starboard", "Mid", "Aft" })
                Widget<UILabel>(go, side + "TurretsLabel");
        });

        // The modes of the selected territory.
        ui.territoryModeSelector = Widget<UIWidget>(root, "TerritoryModeSelector");
        GameObject selector = ui.territoryModeSelector.gameObject;
        // All five mode buttons go through the single ModeSelected entry point and differ only in
        // the TerritoryModeType they pass.
        ui.territoryAttackButton = Button(selector, "AttackButton", b => CampaignManager.Instance.ModeSelected(TerritoryModeType.Attack));
        ui.territoryMoveButton = Button(selector, "MoveButton", b => CampaignManager.Instance.ModeSelected(TerritoryModeType.Move));
        ui.territoryBuildButton = Button(selector, "BuildButton", b => CampaignManager.Instance.ModeSelected(TerritoryModeType.Build));
        ui.territoryReconButton = Button(selector, "ReconButton", b => CampaignManager.Instance.ModeSelected(TerritoryModeType.Recon));
        // The recon label is a child of the recon button, so its text can be set apart from the
        // button.
        ui.territoryReconLabel = Widget<UILabel>(ui.territoryReconButton, "Label");
        ui.territoryRepairButton = Button(selector, "RepairButton", b => CampaignManager.Instance.ModeSelected(TerritoryModeType.Repair));
        // The selector starts hidden, like the lists and windows below.
        selector.SetActive(false);

        ui.territoryObjectList = Child(root, "TerritoryObjectList");
        ui.territoryObjectListEnemyForceLabel = Widget<UILabel>(ui.territoryObjectList, "EnemyForceLabel");
        ui.territoryObjectListGrid = Widget<UIGrid>(ui.territoryObjectList, "Grid");
        ui.territoryObjectList.SetActive(false);

        GameObject resources = Child(root, "Resources");
        ui.prestigePointsLabel = Widget<UILabel>(resources, "PrestigePointsLabel");
        ui.reconFlightsLabel = Widget<UILabel>(resources, "ReconFlightsLabel");
        // End Turn and Done sit directly on the root rather than under Resources, and both start
        // hidden.
        ui.endTurnButton = Button(root, "EndTurnButton", b => CampaignManager.Instance.EndTurn());
        ui.endTurnButton.SetActive(false);
        ui.doneButton = Button(root, "DoneButton", b => CampaignManager.Instance.FleetSetupDone());
        ui.doneButton.SetActive(false);

        ui.nextTurnWindow = Child(root, "NextTurnWindow");
        ui.nextTurnWindowLabel = Widget<UILabel>(ui.nextTurnWindow, "Label");
        // OK calls NextTurnWindow(false) on the UI manager rather than going through
        // CampaignManager.
        Button(ui.nextTurnWindow, "OkButton", b => CampaignUIManager.Instance.NextTurnWindow(false));
        ui.nextTurnWindow.SetActive(false);

        // Origin and destination each get a scroll view, with a Grid nested under the scroll
        // view's own object.
        GameObject move = ui.fleetMoveSelectionWindow = Child(root, "FleetMoveSelectionWindow");
        ui.fleetMoveSelectionOriginScrollView = Widget<UIScrollView>(move, "OriginScrollView");
        ui.fleetMoveSelectionOriginGrid = Widget<UIGrid>(ui.fleetMoveSelectionOriginScrollView.gameObject, "Grid");
        ui.fleetMoveSelectionDestinationScrollView = Widget<UIScrollView>(move, "DestinationScrollView");
        ui.fleetMoveSelectionDestinationGrid = Widget<UIGrid>(ui.fleetMoveSelectionDestinationScrollView.gameObject, "Grid");
        ui.fleetMoveSelectionWindowOriginNameLabel = Widget<UILabel>(move, "OriginNameLabel");
        ui.fleetMoveSelectionWindowDestinationNameLabel = Widget<UILabel>(move, "DestinationNameLabel");
        ui.fleetMoveSelectionWindowEnemyForceLabel = Widget<UILabel>(move, "EnemyForceLabel");
        // Engage's label and icon are stored in fields; Cancel's object is not kept.
        GameObject engage = Button(move, "EngageButton", b => CampaignManager.Instance.Engage());
        ui.fleetMoveSelectionEngageButtonLabel = Widget<UILabel>(engage, "Label");
        ui.fleetMoveSelectionWindowEngageIcon = Widget<UISprite>(engage, "Icon");
        Button(move, "CancelButton", b => CampaignManager.Instance.CancelMoveOrder());
        move.SetActive(false);

        Button(root, "OptionsButton", b => CampaignUIManager.Instance.ShowOptionsMenu());
        ui.optionsMenu = Child(root, "OptionsMenu");
        ui.musicVolumeSlider = Widget<UISlider>(ui.optionsMenu, "MusicVolumeSlider");
        Button(ui.optionsMenu, "HelpButton", b => CampaignUIManager.Instance.ShowHelpWindow(true));
        // Unlike the other handlers, this one passes the clicked button b on to ReturnToMainMenu.
        Button(ui.optionsMenu, "MainMenuButton", b => CampaignManager.Instance.ReturnToMainMenu(b));
        ui.optionsMenu.SetActive(false);

        ui.confirmationWindow = Child(root, "ConfirmationWindow");
        ui.confirmationMessageLabel = Widget<UILabel>(ui.confirmationWindow, "MessageLabel");
        // Cancel hides the window through ShowConfirmationWindow(false, null).
        Button(ui.confirmationWindow, "CancelButton", b => CampaignUIManager.Instance.ShowConfirmationWindow(false, null));
        ui.confirmationWindow.SetActive(false);

        ui.aiAttackWindow = Child(root, "AIAttackWindow");
        ui.aiAttackMessageLabel = Widget<UILabel>(ui.aiAttackWindow, "MessageLabel");
        // Defend is the AI attack window's one button, routed to CampaignManager.DefendTerritory.
        Button(ui.aiAttackWindow, "DefendButton", b => CampaignManager.Instance.DefendTerritory());
        ui.aiAttackWindow.SetActive(false);

        ui.messageWindow = Child(root, "MessageWindow");
        ui.messageWindowLabel = Widget<UILabel>(ui.messageWindow, "MessageLabel");
        // The message window has a label and no button.
        ui.messageWindow.SetActive(false);

        GameObject over = ui.gameOverWindow = Child(root, "GameOverWindow");
        ui.gameOverCloseButton = Child(over, "CloseButton");
        ui.gameOverTitleLabel = Widget<UILabel>(over, "TitleLabel");
        ui.gameOverSubTitleLabel = Widget<UILabel>(over, "SubTitleLabel");
        ui.gameOverFlag = Widget<UISprite>(over, "Flag");
        ui.gameOverDescriptionLabel = Widget<UILabel>(over, "DescriptionLabel");
        ui.gameOverTurnsLabel = Widget<UILabel>(over, "TurnsLabel");
        ui.gameOverPointsLabel = Widget<UILabel>(over, "PointsLabel");
        ui.gameOverShipGrid = Widget<UIGrid>(over, "ShipGrid");
        ui.gameOverShipPrefab = PlayerLoop.Prefab("GameOverShip", go =>
        {
            Widget<UILabel>(go, "ShipClassLabel");
            Widget<UISprite>(go, "Icon");
            Widget<UILabel>(go, "ShipCounterLabel");
        });
        over.SetActive(false);

        ui.helpWindow = Child(root, "HelpWindow");
        ui.helpWindowTable = Widget<UITable>(ui.helpWindow, "Table");
        Button(ui.helpWindow, "CloseButton", b => CampaignUIManager.Instance.ShowHelpWindow(false));
        ui.helpWindowItemPrefab = PlayerLoop.Prefab("HelpItem", go =>
        {
            Widget<UILabel>(go, "TitleLabel");
            Widget<UILabel>(go, "DescriptionLabel");
            Child(go, "ImageContainer");
        });
        // The array length sets how many help image prefabs exist. Each is named HelpImage plus
        // its index, from HelpImage0 upward, and is built with no callback.
        ui.helpWindowImagePrefabs = new GameObject[10];
        for (int i = 0; i < ui.helpWindowImagePrefabs.Length; i++)
            ui.helpWindowImagePrefabs[i] = PlayerLoop.Prefab("HelpImage" + i, null);
        ui.helpWindow.SetActive(false);
    }
}
