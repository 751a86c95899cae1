/*
 * Drives the main menu, level menu and options menu through UI commands and checks the panels,
 * selections and settings they leave behind. The visual state follows each button, and Back
 * returns one panel up. A battle starts only from a battle panel, and the options survive a
 * restart.
 */
using System.Linq;
using Foundation;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void MainMenuPanelsFollowTheButtons()
    {
        Boot();
        BFMainMenu menu = View<BFMainMenu>();

        Ui("BFMainMenu.ToggleSinglePlayer");
        Assert.Equal(MainMenuVisualStates.SingleToggle, menu.VisualState);
        Ui("BFMainMenu.OpenQuickBattle");
        Assert.Equal(MainMenuVisualStates.QuickBattle, menu.VisualState);
        // Back from a battle panel returns to the toggle panel it was opened from.
        Ui("BFMainMenu.Back");
        Assert.Equal(MainMenuVisualStates.SingleToggle, menu.VisualState);
        Ui("BFMainMenu.ToggleMultiplayer");
        Ui("BFMainMenu.OpenHotSeat");
        Ui("BFMainMenu.Back");
        Assert.Equal(MainMenuVisualStates.MultiToggle, menu.VisualState);

        Ui("BFMainMenu.ToggleSelectCampaign");
        Assert.Equal(MainMenuVisualStates.CampaignSelectToggle, menu.VisualState);
        // Choosing a campaign stores it in Globals and moves on to the difficulty panel.
        Ui("BFMainMenu.ToggleCampaign PacificCleanSlate");
        Assert.Equal(MainMenuVisualStates.CampaignDifficultyToggle, menu.VisualState);
        Assert.Equal(CampaignType.PacificCleanSlate, Globals.Instance.currentCampaignType);

        Ui("BFMainMenu.ToggleDifficulty Captain");
        Ui("BFMainMenu.ToggleFaction JP");
        // Ui with only the view name returns the view's state as text, which includes the chosen
        // difficulty.
        Assert.Contains("Difficulty = Captain", Ui("BFMainMenu"));
        Assert.Equal(FactionType.JP, menu.Faction);
    }

    [Fact]
    public void StartBattleOutsideABattlePanelIsRefused()
    {
        Boot();
        // From the first panel, StartBattle only posts the invalid-selection notice.
        Ui("BFMainMenu.StartBattle");
        Assert.Contains(View<BFNoticeView>().Notices, n => n.Message.Contains("Invalid selection."));
    }

    [Fact]
    public void LevelMenuPicksAMapAndContinuesToIt()
    {
        Boot();
        Ui("BFMainMenu.OpenQuickBattle");
        Ui("BFMainMenu.PrestigePoints 800");
        Ui("BFMainMenu.StartBattle");
        BFLevelMenu levels = View<BFLevelMenu>();
        Assert.True(levels.IsOpen);
        // Without a filter, the level menu lists every battle map.
        Assert.Equal(SceneSetup.BattleMaps.Length, levels.LevelsFiltered.Length);

        Ui("BFLevelMenu.Random");
        // Random picks one of the listed levels, and LoadLevel then replaces it with the chosen
        // one.
        Assert.Contains(levels.LevelInfo, levels.LevelsFiltered);
        Ui("BFLevelMenu.LoadLevel MapMidway");
        Assert.Equal("MapMidway", levels.LevelInfo.Id);
        Ui("BFLevelMenu.Close");

        Assert.Equal("MapMidway", Application.loadedLevelName);
        // A quick battle gives every player a generated fleet within the 800 prestige.
        foreach (PlayerStats player in Globals.Instance.playerList)
        {
            Assert.True(player.playerShips.size > 0);
            Assert.InRange(player.playerShips.ToArray().Sum(s => (int)s.objectPrestigeValue), 1, 800);
        }
        Assert.False(View<BFMainMenu>().IsOpen);
    }

    [Fact]
    public void OptionsAreAppliedStoredAndReadBackAtTheNextStart()
    {
        Boot();
        Ui("BFMainMenu.OpenOptions");
        // Each option takes effect at once, as the fog-of-war flag and the music volume show
        // before the menu is closed.
        Ui("BFOptionsMenu.FowEffect false");
        Ui("BFOptionsMenu.WaterQuality Low");
        Ui("BFOptionsMenu.Quality Fast");
        Ui("BFOptionsMenu.Music 0.25");
        Ui("BFOptionsMenu.Language German");
        Assert.False(Globals.Instance.useFOWEffect);
        Assert.Equal(0.25f, MasterAudio.PlaylistMasterVolume);
        Ui("BFOptionsMenu.Close");
        Assert.False(View<BFMainMenu>().IsHidden);

        // Restart boots again, so the values below come from what the options menu stored.
        Restart();

        Globals globals = Globals.Instance;
        Assert.False(globals.useFOWEffect);
        // Water quality Low is stored as 0.
        Assert.Equal(0, globals.waterQuality);
        Assert.Equal((int)GraphicsQuality.Fast, globals.deviceQualityLevel);
        Assert.Equal(0.25f, globals.musicVolume);
        Assert.Equal("German", View<BFOptionsMenu>().Language);
        Assert.Equal("OK", Mvvm.LocalizationService.Instance.Get("bOk"));
    }
}
