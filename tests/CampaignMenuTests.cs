/*
 * Drives the campaign menus and checks three paths: a blank save slot is refused with a notice and
 * no campaign starts, a save marked with an older SaveGameVersion keeps its changed turret classes
 * when written into Globals, and a new campaign plays its intro cutscene with timed subtitles and
 * can be skipped. Each test calls Boot first, so every scenario starts from a fresh game.
 */
using System.Linq;
using Foundation;
using Mvvm;
using UnityEngine;
using Xunit;

public class CampaignMenuTests : GameTest
{
    [Fact]
    public void AnEmptySlotIsRefused()
    {
        Boot();
        Ui("BFMainMenu.ContinueCampaign");
        // Slot 0 is expected to hold no save here, so the tap must raise the notice rather than
        // start a game.
        Ui("BFLoadCampaignMenu.Select 0");
        Assert.Contains(View<BFNoticeView>().Notices, n => n.Message.Contains("Invalid selection."));
        Assert.NotEqual(GameType.SinglePlayerCampaign, Globals.Instance.currentGameType);
    }

    [Fact]
    public void AnOlderSaveKeepsTheTurretsOfShipsWhoseSlotsMatch()
    {
        Boot();
        ObjectStats saved = StatsManager.Instance.CreateShipStats(ShipClassType.Destroyer, false, FactionType.US);
        // Every occupied turret slot becomes AA and every None slot stays None, so the layout
        // matches a fresh Destroyer while the turrets differ from the defaults.
        saved.turretClasses = saved.turretClasses.Select(t => t == TurretClassType.None ? t : TurretClassType.AA).ToArray();
        CampaignSave save = new CampaignSave
        {
            PlayerStats = Globals.Instance.playerList.ToArray(),
            TerritoryStats = new TerritoryStats[0],
            CampaignFleet = new[] { saved },
            SaveGameVersion = 1.0f,
        };

        // The save sets no campaign type, yet the loaded campaign type is expected to be
        // PacificHistorical.
        save.WriteToGlobals();

        Assert.Equal(saved.turretClasses, Globals.Instance.campaignFleet[0].turretClasses);
        Assert.Equal(CampaignType.PacificHistorical, Globals.Instance.currentCampaignType);
    }

    [Fact]
    public void NewCampaignPlaysTheIntroSubtitlesInTurn()
    {
        Boot();
        Ui("BFMainMenu.ToggleSelectCampaign");
        Ui("BFMainMenu.ToggleCampaign PacificHistorical");
        Ui("BFMainMenu.StartBattle");
        Ui("BFLoadCampaignMenu.Select 1");
        Assert.Equal("CampaignCutsceneIntro", Application.loadedLevelName);

        // After 2.5 seconds the first subtitle is up. Six seconds later the second one shows, and
        // four seconds after that the message window is hidden.
        PlayerLoop.RunSeconds(2.5f);
        Assert.Contains("The Pacific, 1941.", Shown());
        GameObject window = GameObject.Find("CutsceneManager").transform.Find("MessageWindow").gameObject;
        Assert.True(window.activeSelf);
        PlayerLoop.RunSeconds(6f);
        Assert.Contains("Two great navies", Shown());
        PlayerLoop.RunSeconds(4f);
        Assert.False(window.activeSelf);

        Assert.Contains("Loading...", Ui("CutsceneManager.SkipCutscene"));
    }
}
