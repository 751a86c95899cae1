/*
 * Drives the fleet-setup screen through its UI commands and checks the prestige, experience and
 * fleet rules that screen enforces. Each test boots the game, goes through the main menu and the
 * level menu to MapMidway, and takes the FleetSetupMenuManager singleton. It then buys ships by
 * button index, edits captains and turrets, and reads the fleet back from selectedShips. Refusals
 * are checked against localized notice text, and leaving the screen is checked through the loaded
 * level and the open views.
 */
using System.Linq;
using Foundation;
using Mvvm;
using UnityEngine;
using Xunit;

public class FleetTests : GameTest
{
    /// <summary>From the main menu through the map choice to the first fleet setup.</summary>
    private FleetSetupMenuManager OpenFleetSetup(int prestige, params string[] menu)
    {
        // The menu commands run before the prestige is set and the battle is started, so a panel
        // such as custom battle or hot seat is already open when StartBattle is sent.
        Boot();
        foreach (string line in menu)
            Ui("BFMainMenu." + line);
        Ui("BFMainMenu.PrestigePoints " + prestige);
        Ui("BFMainMenu.StartBattle");
        Ui("BFLevelMenu.LoadLevel MapMidway");
        // Closing the level menu after MapMidway is loaded is what opens fleet setup, so the
        // singleton is read only after this step.
        Ui("BFLevelMenu.Close");
        return FleetSetupMenuManager.Instance;
    }

    // The add buttons by ship class: 0 Frigate 100, 1 Destroyer 200, 2 Submarine 200, 3 Cruiser 300, 4 Carrier 400, 5 Battleship 500.
    private string Buy(int button)
    {
        // Some tests search the returned UI output for the prestige that is left.
        return Ui("FleetSetupMenuManager.ShipSelectionAddButtonPressed " + button);
    }

    private static ObjectStats[] Fleet(FleetSetupMenuManager fleet)
    {
        // selectedShips keeps empty slots as nulls, so only the bought ships are counted.
        return fleet.selectedShips.Where(s => s != null).ToArray();
    }

    private static bool Noticed(string key)
    {
        // The key goes through LocalizationService, so the check holds in whatever language is
        // loaded.
        return View<BFNoticeView>().Notices.Any(n => n.Message.Contains(LocalizationService.Instance.Get(key)));
    }

    [Fact]
    public void CustomBattleFleetIsBoughtThenTheEnemyFleetIsRandom()
    {
        FleetSetupMenuManager fleet = OpenFleetSetup(800, "OpenCustomBattle");
        // The 500 battleship leaves 300, and deleting it refunds the 500. The 200 destroyer and
        // the 300 cruiser then leave 800 - 500 = 300, which the cruiser's output already shows.
        Buy(5);
        Ui("FleetSetupMenuManager.DeleteShipButtonSelected");
        Buy(1);
        Assert.Contains("300", Buy(3));
        Assert.Equal(300, fleet.availablePrestigePoints);

        Ui("BFFleetMenu.Done");
        // Done opens the custom-AI confirm dialog. Cancelling it is expected to go straight to the
        // map with an AI fleet the player did not build.
        Assert.Equal(LocalizationService.Instance.Get("dCustomAiTitle"), View<BFConfirmDialogView>().Model.Title);
        Ui("BFConfirmDialogView.Cancel");

        Assert.Equal("MapMidway", Application.loadedLevelName);
        PlayerStats player = Globals.Instance.playerList[0], ai = Globals.Instance.playerList[1];
        Assert.Equal(new[] { ShipClassType.Destroyer, ShipClassType.Cruiser }, player.playerShips.ToArray().Select(s => s.shipClass));
        Assert.True(ai.playerShips.size > 0);
        // The AI fleet's total prestige stays within the 800 the player was given.
        Assert.InRange(ai.playerShips.ToArray().Sum(s => (int)s.objectPrestigeValue), 1, 800);
    }

    [Fact]
    public void HotSeatPlayersBuildTheirFleetsInTurn()
    {
        // TimeLimmit 30 sets the hot-seat timer, which is checked once the map has loaded.
        FleetSetupMenuManager fleet = OpenFleetSetup(400, "ToggleMultiplayer", "TimeLimmit 30", "OpenHotSeat");
        Assert.Contains(View<BFNoticeView>().Notices, n => n.Message.Contains("Player 1 Fleet Setup"));
        Assert.Equal(FactionType.US, fleet.currentFaction);
        Buy(0);
        Ui("BFFleetMenu.Done");

        // Done for player 1 hands the same screen to player 2 with the JP faction, so each
        // purchase lands in that player's own playerList entry.
        Assert.Contains(View<BFNoticeView>().Notices, n => n.Message.Contains("Player 2 Fleet Setup"));
        Assert.Equal(FactionType.JP, FleetSetupMenuManager.Instance.currentFaction);
        Buy(2);
        Ui("BFFleetMenu.Done");

        Assert.Equal("MapMidway", Application.loadedLevelName);
        Assert.Equal(GameType.MultiPlayerHotseat, Globals.Instance.currentGameType);
        Assert.Equal(30f, (float)Globals.Instance.multiplayerTimerLimit);
        Assert.Equal(ShipClassType.Frigate, Globals.Instance.playerList[0].playerShips[0].shipClass);
        Assert.Equal(ShipClassType.Submarine, Globals.Instance.playerList[1].playerShips[0].shipClass);
    }

    [Fact]
    public void FleetHoldsAtMostTenShips()
    {
        FleetSetupMenuManager fleet = OpenFleetSetup(1200, "OpenCustomBattle");
        // Eleven frigates at 100 each: ten fill the fleet for 1000 and leave 200. The eleventh is
        // therefore refused by the fleet cap, not by prestige.
        for (int i = 0; i < 11; i++)
            Buy(0);
        Assert.Equal(10, Fleet(fleet).Length);
        Assert.Equal(200, fleet.availablePrestigePoints);
        Assert.True(Noticed("mFleetLimit"));
    }

    [Fact]
    public void ShipsAndPerksBeyondThePrestigeAreRefused()
    {
        FleetSetupMenuManager fleet = OpenFleetSetup(800, "OpenCustomBattle");
        // The 500 battleship and the 300 cruiser spend all 800, so the 100 frigate is refused.
        Buy(5);
        Buy(3);
        Buy(0);
        Assert.Equal(2, Fleet(fleet).Length);
        Assert.True(Noticed("mFleetPrestigeLimit"));

        // Tapping slot 1 selects the cruiser so that its captain can be edited.
        Ui("EasyTouch.Tap /1");
        Ui("FleetSetupMenuManager.EditShipButtonSelected");
        Ui("FleetSetupMenuManager.CaptainCustomizeButtonPressed");
        Ui("FleetSetupMenuManager.SelectCaptainPerk " + (int)CaptainPerkType.Recon);
        Ui("FleetSetupMenuManager.CaptainCustomizeConfirmButtonPressed");
        // With no prestige left, the Recon perk is not added and nothing is charged.
        Assert.Empty(fleet.selectedShips[1].objectCaptain.captainPerks);
        Assert.Equal(0, fleet.availablePrestigePoints);
    }

    [Fact]
    public void CaptainsAreChosenWithinTheExperienceBudget()
    {
        // 800 prestige give 100 XP; US captains by XP: Generic 0, 10, 20, 30, 50, 80.
        FleetSetupMenuManager fleet = OpenFleetSetup(800, "OpenCustomBattle");
        Buy(0);
        Ui("FleetSetupMenuManager.EditShipButtonSelected");
        // Captain 5 costs 80 of the 100 XP, so the output shows 20 left.
        Assert.Contains("20", Ui("FleetSetupMenuManager.CaptainSelectButtonPressed 5"));
        Ui("FleetSetupMenuManager.BackButtonPressed");
        Buy(0);
        Ui("FleetSetupMenuManager.EditShipButtonSelected");
        // Captain 3 needs 30 XP against the 20 left, so it is refused and the second frigate keeps
        // its 0 XP captain.
        Ui("FleetSetupMenuManager.CaptainSelectButtonPressed 3");
        Assert.True(Noticed("mXPLimit"));
        Assert.Equal(0, (int)fleet.selectedShips[1].objectCaptain.captainExperience);
        // Captain 2 costs exactly the 20 left, which brings the XP budget to 0.
        Ui("FleetSetupMenuManager.CaptainSelectButtonPressed 2");
        Assert.Equal(new[] { 80, 20 }, Fleet(fleet).Select(s => (int)s.objectCaptain.captainExperience));
        Assert.Equal(0, fleet.availableXPPoints);
    }

    [Fact]
    public void CaptainEditorConfirmedUntouchedKeepsTheExperience()
    {
        FleetSetupMenuManager fleet = OpenFleetSetup(800, "OpenCustomBattle");
        Buy(0);
        Ui("FleetSetupMenuManager.EditShipButtonSelected");
        Ui("FleetSetupMenuManager.CaptainSelectButtonPressed 4");
        Ui("FleetSetupMenuManager.CaptainCustomizeButtonPressed");
        // Confirming the customizer without changes keeps the 50 XP captain and charges nothing
        // more: 800 - 100 for the frigate leaves 700.
        Ui("FleetSetupMenuManager.CaptainCustomizeConfirmButtonPressed");
        Assert.Equal(50, (int)fleet.selectedShips[0].objectCaptain.captainExperience);
        Assert.Equal(700, fleet.availablePrestigePoints);
    }

    [Fact]
    public void CaptainPerksAndExperienceTogetherStayWithinThePrestigeAndPerksShowOnReopening()
    {
        FleetSetupMenuManager fleet = OpenFleetSetup(160, "OpenCustomBattle");
        // The frigate leaves 60 of the 160. Airstrike and Sabotage together take 50 of those,
        // leaving 10.
        Buy(0);
        Ui("FleetSetupMenuManager.EditShipButtonSelected");
        Ui("FleetSetupMenuManager.CaptainCustomizeButtonPressed");
        Ui("FleetSetupMenuManager.SelectCaptainPerk " + (int)CaptainPerkType.Airstrike);
        Ui("FleetSetupMenuManager.SelectCaptainPerk " + (int)CaptainPerkType.Sabotage);
        Ui("FleetSetupMenuManager.CaptainCustomizeConfirmButtonPressed");
        Assert.Equal(10, fleet.availablePrestigePoints);

        Ui("FleetSetupMenuManager.CaptainCustomizeButtonPressed");
        // On reopening, the perk grid's toggle named 1 is on, so the chosen perks are shown again.
        Assert.True(FleetSetupUIManager.Instance.captainCustomizePerkGrid.transform.Find("1").GetComponent<UIToggle>().value);
        Ui("FleetSetupMenuManager.SelectCaptainPerk " + (int)CaptainPerkType.Airstrike);
        Ui("FleetSetupMenuManager.SelectCaptainPerk " + (int)CaptainPerkType.Recon);
        Ui("UISlider.value 0.9");
        // After Airstrike is selected again, Recon is added and the slider is moved to 0.9,
        // confirming is expected to spend all of the 60 and set the captain to 80 XP.
        Ui("FleetSetupMenuManager.CaptainCustomizeConfirmButtonPressed");
        Assert.Equal((0, 80), (fleet.availablePrestigePoints, (int)fleet.selectedShips[0].objectCaptain.captainExperience));
    }

    [Fact]
    public void TurretsFitTheSlotAndTubesAndDeckGunsKeepTheirIcons()
    {
        FleetSetupMenuManager fleet = OpenFleetSetup(800, "OpenCustomBattle");
        Buy(2);
        Ui("FleetSetupMenuManager.EditShipButtonSelected");
        FleetSetupUIManager menu = FleetSetupUIManager.Instance;
        // The submarine's slot 2 offers two turret choices, while slot 0 offers one.
        Ui("FleetSetupMenuManager.TurretSlotSelected 2");
        Assert.Equal(2, menu.shipSelectionGrid.transform.childCount);
        Ui("FleetSetupMenuManager.TurretSelectionAddButtonPressed 0");
        Ui("FleetSetupMenuManager.TurretSelectionAddButtonPressed 1");
        Ui("FleetSetupMenuManager.TurretSlotSelected 0");
        Assert.Equal(1, menu.shipSelectionGrid.transform.childCount);
        // Adding option 1 after option 0 leaves slot 2 holding a DeckGun.
        Ui("FleetSetupMenuManager.TurretSelectionAddButtonPressed 0");

        Assert.Equal(TurretClassType.DeckGun, fleet.selectedShips[0].turretClasses[2]);
        // Each slot's icon is read from the TurretIcon sprite under its selector: the DeckGun in
        // slot 2 shows the standard icon, and slot 0 shows the torpedo icon.
        Assert.Equal("HUD_Icon_Standard", menu.turretSelectorAnchor.transform.Find("2/TurretIcon").GetComponent<UISprite>().spriteName);
        Assert.Equal("HUD_Icon_Torpedo", menu.turretSelectorAnchor.transform.Find("0/TurretIcon").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void DoneWithoutAShipIsRefused()
    {
        OpenFleetSetup(800, "OpenCustomBattle");
        Ui("BFFleetMenu.Done");
        // With no ship bought, Done only posts the notice and the fleet menu stays open.
        Assert.True(Noticed("mNoShips"));
        Assert.True(View<BFFleetMenu>().IsOpen);
    }

    [Fact]
    public void BackAsksToStayOrExit()
    {
        OpenFleetSetup(800, "OpenCustomBattle");
        Buy(0);
        Ui("BFFleetMenu.Back");
        // The Back dialog's OK button means stay, so OK keeps the fleet menu while Cancel leaves
        // it.
        Assert.Equal(LocalizationService.Instance.Get("bStayInGame"), View<BFConfirmDialogView>().Model.OkLabel);
        Ui("BFConfirmDialogView.Ok");
        Assert.True(View<BFFleetMenu>().IsOpen);

        Ui("BFFleetMenu.Back");
        Ui("BFConfirmDialogView.Cancel");
        Assert.False(View<BFFleetMenu>().IsOpen);
        // Leaving destroys the FleetSetupManager object and returns to the MainMenu scene with the
        // main menu shown.
        Assert.Null(GameObject.Find("FleetSetupManager"));
        Assert.False(View<BFMainMenu>().IsHidden);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
